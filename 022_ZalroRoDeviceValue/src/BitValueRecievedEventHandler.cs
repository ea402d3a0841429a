namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// ビット値受信イベントのデリゲートです。
    /// </summary>
    public delegate void BitValueRecievedEventHandler(object sender, BitValueRecievedEventArgs e);
}

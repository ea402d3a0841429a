namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// ロング値受信イベントのデリゲートです。
    /// </summary>
    public delegate void LongValueRecievedEventHandler(object sender, LongValueRecievedEventArgs e);
}

namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// 受信イベントのデリゲートです。
    /// </summary>
    public delegate void WordValueRecievedEventHandler(object sender, WordValueRecievedEventArgs e);
}

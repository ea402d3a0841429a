namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// ワード値送信イベントのデリゲートです。
    /// </summary>
    public delegate void WordValueSendEventHandler(object sender, WordValueSendEventArgs e);
}

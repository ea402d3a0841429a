namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// ロング値送信イベントのデリゲートです。
    /// </summary>
    public delegate void LongValueSendEventHandler(object sender, LongValueSendEventArgs e);
}

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// ロギングエラーイベントのハンドラデリゲート
    /// </summary>
    public delegate void LoggingErrorEventHandler(object sender, LoggingErrorEventArgs e);
}

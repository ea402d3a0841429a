namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// ロギング停止イベントのハンドラデリゲート
    /// </summary>
    public delegate void LoggingStoppedEventHandler(object sender, LoggingStoppedEventArgs e);
}

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// オシロスコープエラーイベントのハンドラデリゲート
    /// </summary>
    public delegate void OscilloErrorEventHandler(object sender, OscilloErrorEventArgs e);
}

namespace ZalroRo.Application.Windows.View
{
    /// <summary>
    /// オシロスコープウィンドウ(ウィンドウの種類の判定に使う)
    /// </summary>
    public interface IOscilloscopeWindow : IFileViewableWindow
    {
    }
}

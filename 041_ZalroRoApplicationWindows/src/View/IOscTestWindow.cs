namespace ZalroRo.Application.Windows.View
{
    /// <summary>
    /// OscTestウィンドウ(ウィンドウの種類の判定に使う)
    /// </summary>
    public interface IOscTestWindow
    {
    }
}

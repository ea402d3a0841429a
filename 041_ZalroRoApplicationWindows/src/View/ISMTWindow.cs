namespace ZalroRo.Application.Windows.View
{
    /// <summary>
    /// SMTウィンドウ(ウィンドウの種類の判定に使う)
    /// </summary>
    public interface ISMTWindow
    {
    }
}

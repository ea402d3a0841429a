namespace ZalroRo.Application.Windows.View
{
    /// <summary>
    /// ステータス表示ウィンドウ(ウィンドウの種類の判定に使う)
    /// </summary>
    public interface IStatusDisplayWindow
    {
    }
}

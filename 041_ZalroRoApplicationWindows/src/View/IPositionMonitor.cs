namespace ZalroRo.Application.Windows.View
{
    /// <summary>
    /// 位置モニタウィンドウ(ウィンドウの種類の判定に使う)
    /// </summary>
    public interface IPositionMonitor
    {
    }
}

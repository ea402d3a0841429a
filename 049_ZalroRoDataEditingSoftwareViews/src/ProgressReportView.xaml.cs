namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>
    /// 進捗表示ウィンドウ。DataContext の ProgressReportViewModel が表示されてから作業を始め、
    /// 作業が終わると閉じる。
    /// </summary>
    public partial class ProgressReportView : ZalroRo.Common.Mvvm.View.WindowBase
    {
        public ProgressReportView()
        {
            this.InitializeComponent();
        }
    }
}

using System.Linq.Expressions;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Service;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// オシロ測定開始タイミングコンボボックス用アイテム
    /// </summary>
    public class OrderViewItem
    {
        /// <summary>
        /// Initializes a new instance of the OrderViewItem class.
        /// </summary>
        /// <param name="caption">表示値</param>
        /// <param name="chNo">タイミングパルスのch番号</param>
        public OrderViewItem(string caption, int chNo)
        {
            this.Caption = caption;
            // ChNo names the channel of the timing pulse chosen as the start timing.
            this.ChNo = chNo;
        }

        /// <summary>
        /// Gets or sets 表示値を表すプロパティ。
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        ///  Gets or sets タイミングパルスのch番号を表すプロパティ。
        /// </summary>
        public int ChNo { get; set; }
    }
}

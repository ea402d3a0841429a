/*
 * Describes one encoder choice in a bound list. Caption, tooltip, display order and encoder kind
 * are plain properties that raise no change notification, while IsSelected raises PropertyChanged
 * on every set so the view can track selection.
 */
namespace ZalroRo.Application.Windows.ViewModel
{
    using System.Linq.Expressions;
    using ZalroRo.Common;
    using ZalroRo.Common.Log;
    using ZalroRo.Common.Mvvm;
    using ZalroRo.Application.Data;
    using System.Windows;

    /// <summary>
    /// エンコーダ表示項目クラス
    /// </summary>
    public class EncoderViewItem : NotificationBase
    {
        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// ツールチップ
        /// </summary>
        public string Tooltip { get; set; }
        /// <summary>
        /// 表示順
        /// </summary>
        public int No { get; set; }
        /// <summary>
        /// エンコーダ種別
        /// </summary>
        public EncoderKinds Kind { get; set; }

        /// <summary>
        /// 選択されているか
        /// </summary>
        private bool isSelected_;
        /// <summary>
        /// 選択されているか
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected_; }
            set
            {
                // Notification fires even when the new value equals the old one, because nothing
                // compares the values before raising it.
                this.isSelected_ = value;
                this.RaisePropertyChanged(() => this.IsSelected);
            }
        }
    }
}

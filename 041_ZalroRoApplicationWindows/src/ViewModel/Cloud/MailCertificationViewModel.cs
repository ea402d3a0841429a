/*
 * Holds the mail-certification window's title, mail address, agreement flag and position, plus a
 * static close delegate shared by all instances. Only WindowTop and WindowLeft raise change
 * notifications, so a bound view updates only when the position changes.
 */
using System;

namespace ZalroRo.Application.Windows.ViewModel.Cloud
{
    /// <summary>
    /// MailCertificationViewModel（メール認証）を表します。
    /// </summary>
    internal class MailCertificationViewModel : ViewModelBase
    {
        /// <summary>
        /// ウィンドウを閉じるアクション
        /// </summary>
        public static Action CloseWindowAction
        {
            get;
            set;
        }

        /// <summary>
        /// Plain auto-properties like this one and the two below do not refresh a bound view when
        /// they are set from code.
        /// </summary>
        public string WindowTitle { get; set; }

        public string MailAddressValue { get; set; }

        public bool IsCheckedAgree { get; set; }

        private double windowTop_;
        /// <summary>
        /// ウィンドウ表示位置（上）
        /// </summary>
        public double WindowTop
        {
            get { return windowTop_; }
            set
            {
                // The notification is raised on every set, even when the value is unchanged.
                windowTop_ = value;
                RaisePropertyChanged(() => WindowTop);
            }
        }

        private double windowLeft_;
        /// <summary>
        /// ウィンドウ表示位置（左）
        /// </summary>
        public double WindowLeft
        {
            get { return windowLeft_; }
            set
            {
                windowLeft_ = value;
                RaisePropertyChanged(() => WindowLeft);
            }
        }
    }
}

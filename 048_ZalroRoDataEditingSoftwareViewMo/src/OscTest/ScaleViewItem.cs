/*
 * Pairs a display caption with a numeric value as a bindable item. Each setter stores its value
 * and raises a change notification. The constructor goes through those setters, so notifications
 * fire during construction too.
 */
#region Using

using ZalroRo.Common.Mvvm;
#endregion //Using

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class ScaleViewItem : NotificationBase
    {
        #region Public Properties
        /// <summary>
        /// 表示文字列
        /// </summary>
        public string Caption
        {
            get
            {
                return this.caption_;
            }
            set
            {
                this.caption_ = value;
                // Raised on every assignment, even when the caption has not changed.
                RaisePropertyChanged(() => Caption);
            }
        }

        /// <summary>
        /// 値
        /// </summary>
        public double Value
        {
            get
            {
                return this.value_;
            }
            set
            {
                this.value_ = value;
                RaisePropertyChanged(() => Value);
            }
        }
        #endregion //Public Properties

        #region Private
        /// <summary>
        /// 名称
        /// </summary>
        private string caption_ = string.Empty;

        private double value_;
        #endregion //Private

        #region Constructor

        public ScaleViewItem(string caption, double value)
        {
            this.Caption = caption;
            this.Value = value;
        }
        #endregion //Constructor
    }
}

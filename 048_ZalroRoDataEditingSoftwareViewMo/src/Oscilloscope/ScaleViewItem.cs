/*
 * Caption and value pair for one scale choice; setting either property raises a change
 * notification.
 */
using ZalroRo.Common.Mvvm;
using System;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// 表示列MD用表示項目行クラス
    /// </summary>
    public class ScaleViewItem : NotificationBase
    {
        /// <summary>キャプション</summary>
        private string caption_ = string.Empty;

        /// <summary>値</summary>
        private double value_;

        /// <summary>
        /// キャプション文字列を取得または設定します。
        /// </summary>
        public string Caption
        {
            get
            {
                return caption_;
            }
            set
            {
                caption_ = value;
                RaisePropertyChanged(() => Caption);
            }
        }

        /// <summary>
        /// 値を取得または設定します。
        /// </summary>
        public Double Value
        {
            get
            {
                return value_;
            }
            set
            {
                // Any double is stored as given, with no range check.
                value_ = value;
                RaisePropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="caption">キャプション</param>
        /// <param name="value">値</param>
        public ScaleViewItem(string caption, double value)
        {
            // The constructor goes through the property setters, so notifications fire even during
            // construction, before anything can have subscribed.
            Caption = caption;
            Value = value;
        }
    }
}

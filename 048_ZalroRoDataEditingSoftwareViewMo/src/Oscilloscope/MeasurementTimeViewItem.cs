using ZalroRo.Common.Mvvm.ViewModel;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// 制御時間クラス<para/>
    /// キャプションと内部ステップ数
    /// </summary>
    public class MeasurementTimeViewItem : ViewModel
    {
        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption
        {
            get { return this.caption_; }
            set
            {
                this.caption_ = value;
                RaisePropertyChanged(() => this.Caption);
            }
        }

        /// <summary>
        /// 測定時間
        /// </summary>
        public double Value
        {
            get { return this.value_; }
            set
            {
                this.value_ = value;
                RaisePropertyChanged(() => this.Value);
            }
        }

        /// <summary>
        /// キャプション
        /// </summary>
        private string caption_ = string.Empty;

        /// <summary>
        /// 測定時間
        /// </summary>
        private double value_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MeasurementTimeViewItem()
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="value"></param>
        public MeasurementTimeViewItem(string caption, double value)
        {
            this.Caption = caption;
            this.Value = value;
        }

        /// <summary>
        /// Equality depends only on Caption, so two items with the same caption and different
        /// Values compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            MeasurementTimeViewItem target = obj as MeasurementTimeViewItem;
            if (target == null)
            {
                return false;
            }
            return target.Caption == this.Caption;
        }

        /// <summary>
        /// The hash is based on Caption, so it agrees with the caption-based Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Caption == null ? 0 : this.Caption.GetHashCode();
        }

        /// <summary>
        /// 測定時間条件値のコピーを取得する。
        /// コピーは参照渡しでないため、コピー元の値を書き換えても、
        /// コピー先には影響を及ぼさない。
        /// </summary>
        /// <returns>コピーした測定時間条件値クラス</returns>
        public MeasurementTimeViewItem Copy()
        {
            // The new item has its own fields, and the string and double values carry no shared
            // mutable state, so changing either item later does not affect the other.
            return new MeasurementTimeViewItem(this.Caption, this.Value);
        }
    }
}

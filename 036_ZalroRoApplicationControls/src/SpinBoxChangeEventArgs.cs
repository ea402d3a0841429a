namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// SpinBoxのボタンが押下された時に
    /// 呼び出されるイベントハンドラのイベント引数
    /// </summary>
    public class SpinBoxChangeEventArgs: System.ComponentModel.CancelEventArgs
    {
        // 制御値変更前の制御値
        private double oldValue_;
        // 制御値変更後の制御値
        private double newValue_;
        // upボタン/downボタン押下
        private ChangeCases changeCase_;

        /// <summary>
        /// cCase に upボタン/downボタン押下
        /// が指定されていない場合に呼ばれるコンストラクタ
        /// </summary>
        /// <param name="cCase">旧値、新値が確定できないイベントに使われる</param>
        public SpinBoxChangeEventArgs(ChangeCases cCase)
        {
            // OldValue and NewValue stay at 0 here, so handlers should check ChangeCase before
            // reading them.
            changeCase_ = cCase;
        }

        /// <summary>
        /// cCase に upボタン/downボタン押下
        /// が指定されていない場合に呼ばれるコンストラクタ
        /// </summary>
        /// <param name="oldVal">変更前</param>
        /// <param name="newVal">変更後</param>
        /// <param name="cCase">新値が確定できないイベントに使われる</param>
        public SpinBoxChangeEventArgs(double oldVal, double newVal, ChangeCases cCase = ChangeCases.None)
        {
            // ChangeCase defaults to None when the caller gives only the two values.
            oldValue_ = oldVal;
            newValue_ = newVal;
            changeCase_ = cCase;
        }

        /// <summary>
        /// 変更する前の旧値
        /// </summary>
        public double OldValue { get { return oldValue_; } }

        /// <summary>
        /// 変更された後の新値
        /// </summary>
        public double NewValue { get { return newValue_; } }

        /// <summary>
        /// ユーザの操作情報
        /// </summary>
        public ChangeCases ChangeCase { get { return changeCase_; } }
    }

    /// <summary>
    /// ユーザの操作情報
    /// </summary>
    public enum ChangeCases
    {
        None
    }

    /// <summary>
    /// SpinBoxの値が確定する前に呼び出されるイベントハンドラ
    /// </summary>
    public delegate void SpinBoxChangeEventHandler(object sender, SpinBoxChangeEventArgs e);

}

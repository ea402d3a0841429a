/*
 * Wraps one notch-filter parameter for data binding. Initialize copies the limits and the initial
 * value from the window settings into a new NotchFilterParameter model, translates the caption and
 * stores the messenger. It then raises change notifications so the view reads Caption, IsReadOnly
 * and Value. Text assigned to Value is parsed and checked against the model's range before it is
 * stored; rejected input shows an error and leaves the model unchanged. Reflect re-publishes Value
 * after the model has been changed through Model.
 */
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm;
using ZalroRo.Service.Frequency;

namespace ZalroRo.Application.Windows.ViewModel.Frequency
{
    /// <summary>
    /// ノッチフィルター設定画面に表示するためのパラメータ設定単位画面に関する項目のViewModelです。
    /// </summary>
    public class NotchFilterParameterViewItem : NotificationBase
    {
        /// <summary>
        /// The Value setter uses this to report bad input, so Initialize must run before Value is
        /// assigned.
        /// </summary>
        private IShowMessage messenger_;                    //通知モジュール

        private NotchFilterParameter model_;                //モデル（ピットハンド実データとのJumpテーブル）

        /// <summary>
        /// ピットハンド実データとのJumpテーブルを返します。
        /// </summary>
        public NotchFilterParameter Model
        {
            get { return model_; }
        }

        /// <summary>
        /// このノッチフィルターのパラメータ設定表示用ラベルを取得します。
        /// </summary>
        public string Caption
        {
            get;
            private set;
        }

        /// <summary>
        /// このノッチフィルターのパラメータ設定表示用テキストを取得設定します。
        /// </summary>
        public string Value
        {
            get
            {
                // Before Initialize there is no model, so the view gets an empty text rather than
                // a number.
                if (model_ == null) { return string.Empty; }
                return model_.Value.ToString();
            }
            set
            {
                int num = 0;
                // Non-numeric text such as "12a" or "" fails here. The message is looked up by
                // key, and the setter returns without touching the model or raising a
                // notification.
                if (!int.TryParse(value, out num))
                {
                    messenger_.ShowErrorMessage("commonNotIntegerMessage");
                    return;
                }

                // The limits are the MinValue and MaxValue copied in Initialize. For example, with
                // limits 10 to 500, an entry of 600 fails this check.
                if (!model_.IsInRange(num))
                {
                    var errMsgTemplate = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage_Limit");
                    // The template receives the maximum as {0} and the minimum as {1}, so with
                    // limits 10 to 500 it is formatted with 500 and then 10.
                    var errMsg = string.Format(errMsgTemplate, MaxValue, MinValue);
                    messenger_.ShowErrorMessageText(errMsg);
                    return;
                }

                model_.Value = num;
                RaisePropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// 入力可能な最小値を取得します。
        /// </summary>
        public int MinValue
        {
            get
            {
                if (model_ == null) { return 0; }
                return model_.MinValue;
            }
        }

        /// <summary>
        /// 入力可能な最大値を取得します。
        /// </summary>
        public int MaxValue
        {
            get
            {
                if (model_ == null) { return 0; }
                return model_.MaxValue;
            }
        }

        /// <summary>
        /// このノッチフィルターを変更不可にするかどうかを取得します。
        /// </summary>
        public bool IsReadOnly
        {
            get;
            private set;
        }

        /// <summary>
        /// VMクラスのインスタンスを初期化するための空のコンストラクタです。
        /// </summary>
        public NotchFilterParameterViewItem()
        {
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="parameter">ノッチフィルターパラメータ情報</param>
        /// <param name="messenger">使用するメッセージボックス</param>
        /// <param name="isReadOnly">読み取り専用かどうか</param>
        public void Initialize(DataEditingSoftware.WindowSettings.Frequency.NotchFilterParameter parameter, IShowMessage messenger, bool isReadOnly)
        {
            this.messenger_ = messenger;

            // A fresh model is built on every call, so a Model reference taken before this call no
            // longer affects what this item shows. InitValue becomes the starting Value.
            model_ = new NotchFilterParameter()
            {
                StartDigit = parameter.StartDigit,
                EndDigit = parameter.EndDigit,
                MinValue = parameter.MinValue,
                MaxValue = parameter.MaxValue,
                Value = parameter.InitValue
            };

            this.Caption = LanguageXmlSettings.getTranslatedValue(parameter.Caption);
            this.IsReadOnly = isReadOnly;
            RaisePropertyChanged(() => Caption);
            RaisePropertyChanged(() => IsReadOnly);
            RaisePropertyChanged(() => Value);
        }

        /// <summary>
        /// 対象の項目の変更を通知します（UIレイヤーへの通知用）
        /// </summary>
        public void Reflect()
        {
            // Raises a notification only; the value itself comes from the model, so call this
            // after changing Model.Value directly.
            RaisePropertyChanged(() => Value);
        }
    }
}

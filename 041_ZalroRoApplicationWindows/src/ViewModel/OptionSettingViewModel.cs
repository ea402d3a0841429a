/*
 * Backs the option settings dialog by passing its two check-box states and the status-file path
 * through to a private OptionSettingModel. It re-raises that model's PropertyChanged events under
 * the same names. On initialization it asks the model to check the status and language files. If
 * the check fails, or the user declines the confirmation that follows, the window is closed;
 * otherwise the stored setting is loaded and shown as one checked box. OK writes the box state
 * back to the model before closing, Cancel only closes, and every teardown ends with the model's
 * SaveAppconfig.
 */
using ZalroRo.Application.Data.Files;
using ZalroRo.Common.Log;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.ViewModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.ComponentModel;
using System.Windows;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// ViewModel
    /// </summary>
    internal class OptionSettingViewModel : ZalroRo.Common.Mvvm.ViewModel.ViewModel
    {
        #region "プロパティ"

        /// <summary>
        /// 動作状況を表すファイルのパス
        /// </summary>
        public string VisibilityFilePath
        {
            get
            {
                // Comes from the model, and OnInitialize calls GetVisibilityFilePath before
                // showing the confirmation; a bound view learns of a new value only through the
                // relayed PropertyChanged event.
                return optionSettingModelInstance.VisibilityFilePath;
            }

        }

        /// <summary>
        /// 配置Validチェックボックスのチェック状態
        /// </summary>
        public bool ValidCheck
        {
            get
            {
                return optionSettingModelInstance.ValidCheck;
            }
            set
            {
                // The setter raises no notification itself, so a bound view sees the change only
                // if the model raises PropertyChanged for it, which the constructor relays.
                optionSettingModelInstance.ValidCheck = value;
            }
        }

        /// <summary>
        /// 配置Invalidチェックボックスのチェック状態
        /// </summary>
        public bool InvalidCheck
        {
            get
            {
                return optionSettingModelInstance.InvalidCheck;
            }
            set
            {
                optionSettingModelInstance.InvalidCheck = value;
            }
        }
        #endregion
        #region "ボタンClickコマンド"

        private DelegateCommand okButtonCommand_;
        /// <summary>
        /// OKボタンが押されたときに動作するメソッド
        /// </summary>
        public DelegateCommand OkButtonCommad
        {
            get
            {
                // Created on first read and then reused, so the view always binds to the same
                // command; it is built without a CanExecute delegate, so OK is always enabled.
                if (this.okButtonCommand_ == null)
                {
                    this.okButtonCommand_ = new DelegateCommand(
                        this.OkButtonExecute);
                }
                return this.okButtonCommand_;
            }
        }

        /// <summary>
        /// OKボタンのClickイベントが発生したときの処理
        /// </summary>
        private void OkButtonExecute()
        {
            // Commits the check-box state to the model first, so the model is up to date before
            // the window is asked to close.
            this.optionSettingModelInstance.SetAbsDataCheckIsValid();
            this.CloseAction();
        }

        private DelegateCommand cancelButtonCommand_;
        /// <summary>
        /// CANCELボタンが押されたときに動作するメソッド
        /// </summary>
        public DelegateCommand CancelButtonCommad
        {
            get
            {
                if (this.cancelButtonCommand_ == null)
                {
                    this.cancelButtonCommand_ = new DelegateCommand(
                        this.CancelButtonExecute);
                }
                return this.cancelButtonCommand_;
            }
        }

        /// <summary>
        /// CANCELボタンのClickイベントが発生したときの処理
        /// </summary>
        private void CancelButtonExecute()
        {
            // Leaves the model's check state as it is, but OnUninitialize still calls
            // SaveAppconfig on this path too.
            this.CloseAction();
        }


        #endregion
        #region 通知"


        private InteractionRequest<CloseWindowNotification> closeRequest_;
        /// <summary>
        /// Windowを閉じる
        /// </summary>
        public IInteractionRequest CloseRequest
        {
            get
            {
                // CloseAction uses the backing field directly rather than this property, so this
                // getter must have run before any close is requested.
                if (this.closeRequest_ == null)
                {
                    this.closeRequest_ = new InteractionRequest<CloseWindowNotification>();
                }
                return this.closeRequest_;
            }
        }

        private InteractionRequest<ShowMessageCustumNotification> showMessageRequest_;
        /// <summary>
        /// メッセージボックスを使用するコマンド
        /// </summary>
        public IInteractionRequest ShowMessageRequest
        {
            get
            {
                if (this.showMessageRequest_ == null)
                {
                    this.showMessageRequest_ = new InteractionRequest<ShowMessageCustumNotification>();
                }
                return this.showMessageRequest_;
            }
        }

        /// <summary>
        /// Raised only from OnInitialize, which reads the field directly, so the
        /// VisibilityFileReflectRequest getter must have run first.
        /// </summary>
        private InteractionRequest<Confirmation> visibilityFileReflectRequest_;

        /// <summary>
        /// 動作状況ファイルの読込結果を通知し確認メッセージを表示する
        /// </summary>
        public IInteractionRequest VisibilityFileReflectRequest
        {
            get
            {
                if (this.visibilityFileReflectRequest_ == null)
                {
                    this.visibilityFileReflectRequest_ = new InteractionRequest<Confirmation>();
                }
                return this.visibilityFileReflectRequest_;
            }
        }


        #endregion
        /// <summary>
        /// モデルインスタンス
        /// </summary>
        private OptionSettingModel optionSettingModelInstance = new OptionSettingModel();

        #region 初期化処理関連

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OptionSettingViewModel()
        {
            // Relays every model change so the view model's pass-through properties, which raise
            // nothing themselves, still refresh their bindings.
            this.optionSettingModelInstance.PropertyChanged += new PropertyChangedEventHandler(this.optionSettingModelInstance_PropertyChanged);
        }
        /// <summary>
        /// optionSettingModelインスタンスのプロパティが変更された通知
        /// </summary>
        /// <param name="sender">この通知を発加した通知者</param>
        /// <param name="e">オブジェクトプロパティの値が変化したときに発生する通知</param>
        private void optionSettingModelInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raised with the model's property name unchanged, so the model's names must match
            // the ones declared here for bindings such as ValidCheck to refresh.
            this.RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// View初期化
        /// </summary>
        /// <param name="parameter"></param>
        protected override void OnInitialize(object parameter)
        {
            base.OnInitialize(parameter);
            // A false result closes the window at once without any prompt.
            if (this.optionSettingModelInstance.CheckVisibilityAndLanguageFile())
            {
                // Runs before the confirmation is raised, so whatever the model derives here is in
                // place while the question is shown.
                optionSettingModelInstance.GetVisibilityFilePath();
                var temp = new Confirmation();
                visibilityFileReflectRequest_.Raise(temp, n =>
                {
                    // OKボタンが選択された場合動作状況を反映するそうでない場合閉じる
                    if (n.Confirmed)
                    {
                        optionSettingModelInstance.LoadAppconfig();
                        // Only one box is set to true; the other keeps whatever the model already
                        // holds, e.g. a valid result sets ValidCheck and leaves InvalidCheck as it
                        // was.
                        if (this.optionSettingModelInstance.GetAbsDataCheckIsValid())
                        {
                            this.ValidCheck = true;
                        }
                        else
                        {
                            this.InvalidCheck = true;
                        }
                    }
                    else
                    {
                        // Declining loads nothing and just closes the window.
                        this.CloseAction();
                    }
                });
            }
            else
            {
                this.CloseAction();
            }
        }
        #endregion
        /// <summary>
        /// 呼び元ウィンドウを閉じる
        /// </summary>
        private void CloseAction()
        {
            var messageInfo = new CloseWindowNotification();
            // The empty callback means nothing further happens here once the close request has
            // been handled.
            this.closeRequest_.Raise(
                messageInfo,
                CloseWindowConfirmation =>
                {
                });
        }

        #region 終了処理関連

        /// <summary>
        /// ウィンドウの終了
        /// </summary>
        /// <param name="parameter"></param>
        protected override void OnUninitialize(object parameter)
        {
            // Saves before the base teardown, and does so on every close path, whether it came
            // from OK, Cancel or a declined confirmation.
            this.optionSettingModelInstance.SaveAppconfig();
            base.OnUninitialize(parameter);
        }
        #endregion
    }
}

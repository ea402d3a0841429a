/*
 * Imports model data by passing the user's model ID and password to the device connect service
 * when the import command runs, with a wait cursor shown during the call. A ServiceException is
 * logged, and a message picked by its message key is shown before the method returns. On success
 * the user is asked whether to import another model. No sets IsNeedRestart and closes the view
 * with false; Yes clears both fields so the view can take the next entry.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Common.Utility;
using ZalroRo.Service;
using System.Windows;
using System.Windows.Input;
namespace ZalroRo.DataEditingSoftware.ViewModels.Import
{
    /// <summary>
    /// モデルデータ取込み画面
    /// </summary>
    public class ImportModelDataViewModel : ViewModelBase
    {
        /// <summary>
        /// ログのイベントID
        /// </summary>
        private const int LOG_EVENT_ID = 11111;

        /// <summary>
        /// 再起動が必要か
        /// </summary>
        private bool isNeedRestart_ = false;

        /// <summary>
        /// 取込みコマンド
        /// </summary>
        private DelegateCommand onImportModelDataCommand_;

        /// <summary>
        /// モデルID
        /// </summary>
        private string modelId_ = string.Empty;
        /// <summary>
        /// パスワード
        /// </summary>
        private string password_ = string.Empty;

        public ImportModelDataViewModel()
        {
        }

        /// <summary>
        /// モデルID
        /// </summary>
        public string ModelId
        {
            get { return this.modelId_; }
            set
            {
                // The value is stored as given, without trimming or checks, and ImportModelData
                // reads it only when the command runs.
                this.modelId_ = value;
                // Notifies bindings so a bound text box shows the value when the field is cleared
                // after a successful import.
                this.RaisePropertyChanged(() => this.ModelId);
            }
        }
        /// <summary>
        /// パスワード
        /// </summary>
        public string Password
        {
            get { return this.password_; }
            set
            {
                this.password_ = value;
                this.RaisePropertyChanged(() => this.Password);
            }
        }

        /// <summary>
        /// 再起動が必要か
        /// </summary>
        public bool IsNeedRestart
        {
            get { return this.isNeedRestart_; }
            set
            {
                this.isNeedRestart_ = value;
                base.RaisePropertyChanged(() => this.IsNeedRestart);
            }
        }

        /// <summary>
        /// モデルデータ取込みのコマンド
        /// </summary>
        public ICommand ImportModelDataCommand
        {
            get
            {
                if (this.onImportModelDataCommand_ == null)
                {
                    // The command is created on the first get and cached, so later gets return the
                    // same instance.
                    this.onImportModelDataCommand_ = new DelegateCommand(
                        () => { ImportModelData(); });
                }
                return this.onImportModelDataCommand_;
            }
        }

        /// <summary>
        /// モデルデータを取込む
        /// </summary>
        private void ImportModelData()
        {
            // The wait cursor is reset on both the success path and the ServiceException path
            // before any message box is shown.
            Mouse.OverrideCursor = Cursors.Wait;
            string msgKey = string.Empty;
            try
            {
                //モデルデータ取込み
                ServiceFactory.Instance.DeviceConnectService.ImportDevice(this.ModelId, this.Password);
                // Reset before ConfirmContinuouslyModelImport opens its dialog, so the dialog does
                // not appear under the wait cursor.
                Mouse.OverrideCursor = null;
            }
            catch (ServiceException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                Mouse.OverrideCursor = null;
                msgKey = ex.MessageKey;
                // Only these three keys show a message; any other key is logged and the method
                // returns with no dialog.
                switch (msgKey)
                {
                    case "notIdentifyModelMessage":
                        this.ShowMessage(MessageBoxButton.OK, MessageBoxImage.Warning, msgKey);
                        break;
                    case "importedModelIDMessage":
                        this.ShowMessage(MessageBoxButton.OK, MessageBoxImage.Information, msgKey);
                        break;
                    case "modelImportFailedError":
                        // Unlike the other two cases, this message also gets the exception's
                        // MessageArgs.
                        this.ShowErrorMessage(msgKey, ex.MessageArgs);
                        break;
                    default:
                        break;
                }
                // Returning here skips the confirmation, so ModelId and Password keep their values
                // for another try.
                return;
            }

            //連続でモデルデータを取込むか確認
            this.ConfirmContinuouslyModelImport();
        }

        /// <summary>
        /// 連続でモデルデータを取込むか確認する
        /// </summary>
        private void ConfirmContinuouslyModelImport()
        {
            //モデルデータ取込み完了メッセージを表示(連続で取込むか？)
            if (this.ShowMessage(
                MessageBoxButton.YesNo,
                MessageBoxImage.Information,
                "confirmContinuouslyModelImportMessage") == MessageBoxResult.No)
            {
                // The flag is set before CloseView so it already reads true when the view closes.
                this.IsNeedRestart = true;
                //モデルデータ取込み画面を終了
                this.CloseView(false);
                return;
            }
            //テキストボックス初期化
            this.ModelId = string.Empty;
            // Clearing both fields leaves the view open and empty for the next model.
            this.Password = string.Empty;
        }
    }
}

/*
 * Backs a dialog that holds two save-mode flags, with "all" selected by default, and ends by
 * confirming or cancelling. The two flags are stored independently as plain properties without
 * change notification. The Confirm and Cancel commands each record the outcome in Confirmed before
 * closing the view, so a caller reads Confirmed and the flags once the dialog has closed.
 */
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Windows.ViewModel;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class SelectSaveModeViewModel : ViewModelBase
    {
        /// <summary>
        /// 上書き保存モードの選択
        /// </summary>
        public bool IsSaveModeAll
        {
            get
            {
                return isSaveModeAll_;
            }
            set
            {
                isSaveModeAll_ = value;
            }
        }
        /// <summary>
        /// 上書き保存モードの選択
        /// </summary>
        public bool IsSaveModeBetweenCursors
        {
            get
            {
                return isSaveModeBetweenCursors_;
            }
            set
            {
                isSaveModeBetweenCursors_ = value;
            }
        }

        /// <summary>
        /// 確認ボタンの押下状態
        /// </summary>
        public bool Confirmed
        {
            get
            {
                return confirmed_;
            }
            set
            {
                confirmed_ = value;
            }
        }

        #region Command
        /// <summary>
        /// 確認ボタン押下時に実行されるコマンドです。
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                // Created lazily on first read and then reused, so every binding gets the same
                // command instance.
                if (onConfirmCommand_ == null)
                {
                    this.onConfirmCommand_ =
                        new DelegateCommand(Confirm);
                }

                return this.onConfirmCommand_;
            }
        }
        /// <summary>
        /// 確認ボタン押下
        /// </summary>
        private void Confirm()
        {
            // Set before CloseView so that Confirmed already holds the outcome when the view
            // closes.
            confirmed_ = true;
            base.CloseView(false);
        }

        /// <summary>
        /// キャンセルボタン押下時に実行されるコマンドです。
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (onCancelCommand_ == null)
                {
                    this.onCancelCommand_ =
                        new DelegateCommand(Cancel);
                }

                return this.onCancelCommand_;
            }
        }
        /// <summary>
        /// キャンセルボタン押下
        /// </summary>
        private void Cancel()
        {
            // Resets Confirmed to false even if an earlier confirm had set it.
            confirmed_ = false;
            base.CloseView(false);
        }
        #endregion
        #region Private

        /// <summary>
        /// Defaults to saving all, so a dialog confirmed without changes still reports that mode.
        /// </summary>
        private bool isSaveModeAll_ = true;

        private bool isSaveModeBetweenCursors_;

        private bool confirmed_;

        private DelegateCommand onConfirmCommand_;

        private DelegateCommand onCancelCommand_;
        #endregion
    }
}

/*
 * Backs a dialog that chooses whether oscilloscope waveform data is saved in full or only between
 * the cursors. The two mode flags and Confirmed are plain fields without change notifications, and
 * they start in all-data mode and not confirmed. The OK and Cancel commands each record the
 * outcome in Confirmed and close the view, so the result is read from Confirmed and the mode
 * flags.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Xml;
using System.Windows.Input;
using ZalroRo.Common.Mvvm.ViewModel;


namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// Oscilloscope波形データ保存モード指定画面ViewModel
    /// </summary>
    public class SelectSaveModeViewModel : ViewModelBase
    {
        /// <summary>
        /// 全データモード
        /// </summary>
        private bool isSaveModeAll_ = true;

        /// <summary>
        /// カーソル間データモード
        /// </summary>
        private bool isSaveModeBetweenCursors_ = false;

        /// <summary>
        /// OKフラグ
        /// </summary>
        private bool confirmed_ = false;

        /// <summary>
        /// OKボタン押下イベント
        /// </summary>
        private DelegateCommand onConfirmCommand_ = null;

        /// <summary>
        /// キャンセルボタン押下イベント
        /// </summary>
        private DelegateCommand onCancelCommand_ = null;

        /// <summary>
        /// 全データモードプロパティ
        /// </summary>
        public bool IsSaveModeAll
        {
            get
            {
                return isSaveModeAll_;
            }
            set
            {
                // The two modes are stored separately; nothing here clears one when the other is
                // set.
                isSaveModeAll_ = value;
            }
        }

        /// <summary>
        /// カーソル間データモードプロパティ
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
        /// OKフラグプロパティ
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

        /// <summary>
        /// OKボタン押下イベントプロパティ
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                if (onConfirmCommand_ == null)
                {
                    // The command is created on first access and then reused, so every binding
                    // gets the same instance.
                    onConfirmCommand_ = new DelegateCommand(Confirm);
                }
                return onConfirmCommand_;
            }
        }

        /// <summary>
        /// OKボタン押下処理
        /// </summary>
        private void Confirm()
        {
            // Confirmed must be set before CloseView, because both buttons close the view the same
            // way and only this flag tells them apart.
            confirmed_ = true;
            CloseView(false);
        }

        /// <summary>
        /// キャンセルボタン押下プロパティ
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (onCancelCommand_ == null)
                {
                    onCancelCommand_ = new DelegateCommand(Cancel);
                }
                return onCancelCommand_;
            }
        }

        /// <summary>
        /// キャンセルボタン押下処理
        /// </summary>
        private void Cancel()
        {
            // Setting false explicitly makes a reused dialog report a cancel even after an earlier
            // OK.
            confirmed_ = false;
            CloseView(false);
        }
    }
}

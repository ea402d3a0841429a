/*
 * A dialog lets the user choose what the predictive adjustment saves, and writes that choice into
 * the shared ObdeLorData singleton. The two bound properties start at "save RL results" and full
 * save (2). OK copies both values and clears SelectCancel. Cancel only sets SelectCancel. Each
 * then closes the view, so the caller learns the outcome from ObdeLorData alone.
 */
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// NiEAT予兆データ取得画面のViewModel。
    /// 予兆調整で保存する内容を選ばせ、ObdeLorData.RLsaveflag（RL同調結果を保存する）と
    /// ObdeLorData.PredictiveSaveRequest（0：保存しない、1：日時・通電時間・ノッチのみ、2：位置決め条件と結果も）
    /// に返す。キャンセルはObdeLorData.SelectCancel。
    /// </summary>
    public class ObdeLorGetPredictiveViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns a fresh view model on every call; no instance is kept or shared.
        /// </summary>
        public static ObdeLorGetPredictiveViewModel CreateInstance()
        {
            return new ObdeLorGetPredictiveViewModel();
        }

        /// <summary>
        /// Defaults to saving the RL tuning results when the dialog opens.
        /// </summary>
        private bool rlSave_ = true;
        /// <summary>
        /// RL同調結果を保存する
        /// </summary>
        public bool RLSave
        {
            get { return rlSave_; }
            set
            {
                rlSave_ = value;
                RaisePropertyChanged(() => RLSave);
            }
        }

        /// <summary>
        /// Starts at 2, the fullest save option, so a plain OK keeps the positioning conditions and
        /// results.
        /// </summary>
        private int predictiveSaveRequest_ = 2;
        /// <summary>
        /// 保存内容（ObdeLorData.PredictiveSaveRequestの値）
        /// </summary>
        public int PredictiveSaveRequest
        {
            get { return predictiveSaveRequest_; }
            set
            {
                predictiveSaveRequest_ = value;
                RaisePropertyChanged(() => PredictiveSaveRequest);
            }
        }

        private DelegateCommand okCommand_;
        public ICommand OKCommand
        {
            // The command is built on first read and the same object is reused afterwards.
            get { return okCommand_ = okCommand_ ?? new DelegateCommand(OK); }
        }

        private DelegateCommand cancelCommand_;
        public ICommand CancelCommand
        {
            get { return cancelCommand_ = cancelCommand_ ?? new DelegateCommand(Cancel); }
        }

        private void OK()
        {
            ObdeLorData nd = ObdeLorData.Instance;
            nd.RLsaveflag = RLSave;
            nd.PredictiveSaveRequest = PredictiveSaveRequest;
            // Cleared explicitly, because an earlier Cancel may have left it true in the shared
            // singleton.
            nd.SelectCancel = false;
            CloseView();
        }

        private void Cancel()
        {
            // RLsaveflag and PredictiveSaveRequest are left untouched, so they keep whatever an
            // earlier OK wrote.
            ObdeLorData.Instance.SelectCancel = true;
            CloseView();
        }
    }
}

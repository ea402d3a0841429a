/*
 * Runs one background job on a BackgroundWorker when the view model is initialized and passes the
 * worker's events on to outside subscribers. The work itself is supplied through the DoWork event,
 * which runs on the worker thread. When the job finishes, RunWorkCompleted subscribers run first
 * and then the view is closed. Subscribers must attach before initialization, because the worker
 * starts right away. Progress text, indeterminate mode and progress value are bindable properties
 * that raise change notifications.
 */
using System;
using System.ComponentModel;
using ZalroRo.Common.Mvvm.ViewModel;

namespace ZalroRo.DataEditingSoftware.ViewModels
{
    public class ProgressReportViewModel : ViewModel
    {
        /// <summary>
        /// 作業実行のイベント.
        /// </summary>
        public event DoWorkEventHandler DoWork;

        /// <summary>
        /// 作業終了のイベント.
        /// </summary>
        public event RunWorkerCompletedEventHandler RunWorkCompleted;

        /// <summary>
        /// 進捗メッセージ.
        /// </summary>
        public string ProgressMessage
        {
            get { return progressMessage_; }
            set
            {
                progressMessage_ = value;
                RaisePropertyChanged(() => ProgressMessage);
            }
        }
        private String progressMessage_ = string.Empty; 

        /// <summary>
        /// 例外.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// 不定かどうか.
        /// </summary>
        public bool IsIndeterminate
        {
            get { return isIndeterminate_; }
            set
            {
                isIndeterminate_ = value;
                RaisePropertyChanged(() => IsIndeterminate);
            }
        }
        private bool isIndeterminate_;

        /// <summary>
        /// 進捗状態.
        /// </summary>
        public double ProgressValue
        {
            get { return progressValue_; }
            set
            {
                progressValue_ = value;
                RaisePropertyChanged(() => ProgressValue);
            }
        }
        private double progressValue_;

        /// <summary>
        /// 進捗メッセージを持っているかどうか.
        /// </summary>
        public bool HasMessage
        {
            get { return !string.IsNullOrEmpty(ProgressMessage); }
        }

        /// <summary>
        /// One worker per view model, started once in OnInitialize.
        /// </summary>
        private BackgroundWorker worker_ = new BackgroundWorker();

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public ProgressReportViewModel()
        {
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        protected override void OnInitialize(object parameter)
        {
            worker_.DoWork += OnDoWork;
            worker_.RunWorkerCompleted += OnRunWorkCompleted;
            // Starts the job immediately. Calling this again while the worker is still busy makes
            // BackgroundWorker throw InvalidOperationException.
            worker_.RunWorkerAsync();
        }

        /// <summary>
        /// 解放.
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        protected override void OnUninitialize(object parameter)
        {
            // Only detaches the handlers. It does not cancel a job that is still running.
            worker_.DoWork -= OnDoWork;
            worker_.RunWorkerCompleted -= OnRunWorkCompleted;
        }


        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread, so handlers must not touch UI objects directly. Results
            // and exceptions flow through e to the completed event.
            if(DoWork != null) { DoWork(sender, e); }
        }

        private void OnRunWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (RunWorkCompleted != null) { RunWorkCompleted(sender, e); }
            // Runs after the completion handlers, so they still see the view model before its view
            // closes.
            CloseView(false);
        }
    }
}

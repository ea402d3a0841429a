/*
 * Delays an action and drops it if a newer request arrives during the wait. Each DelayUpdate call
 * bumps the shared counter updateId_ and keeps its own value. It then sleeps on a pool task and
 * continues on the caller's synchronization context. The action runs only if that value is still
 * the latest and the token has not been cancelled. Dispose cancels the shared token, so waits
 * still pending end without running their actions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZalroRo.Common.Controls
{
    public class AsyncUpdater : IDisposable
    {
        #region フィールド

        /// <summary>
        /// 更新ID
        /// </summary>
        /// <remarks>
        /// 複数更新があるごとに連番で付与(遅延処理中に更新があった場合は、遅延処理が終わっても更新処理を実行せずに破棄する事で、無駄な更新処理を実行しない様にする)
        /// </remarks>
        private int updateId_ = 0;

        /// <summary>
        /// Task処理のキャンセル及びタスクの状態を確認する為のトークン
        /// </summary>
        /// <remarks>
        /// 画面が閉じられて、何もしていないのに非同期通知の受付けが動き起動してしまう為、対応を行う
        /// </remarks>
        private CancellationTokenSource cts_ = new CancellationTokenSource();

        #endregion

        #region メソッド

        /// <summary>
        /// 遅延更新を開始する
        /// </summary>
        /// <param name="action">遅延処理内容</param>
        /// <param name="interval">遅延時間(msec)</param>
        /// <remarks>本クラスに置いて遅延とは、遅延処理中に更新が来た場合に、指定のActionを実行しない状態を指す</remarks>
        public void DelayUpdate(Action action, int interval = 1000)
        {
            //IDを更新して自身のIDとして保持する
            this.updateId_++;
            // Example with an interval of 1000: calls at 0 ms and 300 ms capture 1 and 2, so at
            // 1000 ms the first sees updateId_ at 2 and skips, and at 1300 ms the second runs.
            int curUpdaterId = updateId_;
            // Captured now so the continuation can still check it after Dispose has set cts_ to
            // null.
            CancellationToken token = cts_.Token;

            // 指定時間待ち後、タスクの状態を確認し画面が閉じていなければ
            Task
                .Factory
                .StartNew(() =>
                {
                    // Blocks a pool thread for the whole interval.
                    System.Threading.Thread.Sleep(interval);
                }, cts_.Token, TaskCreationOptions.AttachedToParent, TaskScheduler.Default)
                .ContinueWith(task =>
                {
                    // 指定時間待ち中に自身が最新の更新でなければ、何もしない
                    if(!token.IsCancellationRequested && curUpdaterId == updateId_)
                    {
                        // 指定時間待ち中に更新がされていなければ、指定処理を呼ぶ
                        action.Invoke();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        #endregion

        #region Dispose

        /// <summary>
        /// リソースを開放する
        /// </summary>
        public void Dispose()
        {
            if (cts_ != null)
            {
                // Cancel comes before Dispose so any wait still pending sees the request and skips
                // its action.
                cts_.Cancel();
                cts_.Dispose();
                cts_ = null;
            }
        }
        #endregion
    }


}

/*
 * Extends the application view model base with helpers that marshal work to the UI thread, run
 * code under a per-instance lock, and report communication errors. The synchronization context is
 * captured when the object is constructed, so AsyncExecute and SyncExecute target the thread that
 * created the view model.
 */
using System.Linq.Expressions;
using System.Threading;
using ZalroRo.Application.Xml;
using ZalroRo.DeviceControlTask;
using ZalroRo.SystemCommon;
using ZalroRo.Application.Windows.ViewModel;
using System;
using System.Windows;

namespace ZalroRo.DataEditingSoftware.ViewModels
{
    public class ViewModelBase : ZalroRo.Application.Windows.ViewModel.ViewModelBase
    {
        /// <summary>
        /// Captured from the constructing thread; it is null if that thread has no synchronization
        /// context.
        /// </summary>
        protected SynchronizationContext syncContext_ = SynchronizationContext.Current;
        /// <summary>
        /// The lock shared by both ExclusiveExecute overloads, so state guarded through either
        /// overload is serialized per instance.
        /// </summary>
        protected object lockObject_ = new object();

        public ViewModelBase()
        {

        }

        /// <summary>
        /// 通信エラー時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント情報</param>
        public virtual void OnConnectionError(object sender, ConnectionErrorEventArgs e)
        {
            // 既にエラー通知済の場合は処理しない
            if (e.IsReported)
            {
                return;
            }

            // The error is queued for display on the captured context and then marked reported, so
            // other handlers for the same args skip it.
            ShowAsyncTaskModalErrorMessage(e.Exception);
            e.IsReported = true;
        }


        //プロパティ値変更通知を非同期にするメソッド
        protected void AsyncRaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // The change notice is queued to the captured context instead of being raised on the
            // calling thread.
            AsyncExecute(() => RaisePropertyChanged(propertyExpression));
        }

        /// <summary>
        /// 処理を同期して実行します。
        /// </summary>
        /// <param name="action">実行する処理</param>
        protected void SyncExecute(Action action)
        {
            // Send blocks the caller until the action has run on the captured context.
            syncContext_.Send((s) =>
            {
                action.Invoke();
            }, null);
        }

        /// <summary>
        /// 処理を非同期で実行します。
        /// </summary>
        /// <param name="action">実行する処理</param>
        protected void AsyncExecute(Action action)
        {
            // Post returns at once, and the action runs later on the captured context.
            syncContext_.Post((p) =>
            {
                action.Invoke();
            }, null);
        }

        /// <summary>
        /// タスクエラー画面を表示する。
        /// </summary>
        /// <param name="e">例外オブジェクト</param>
        public void ShowAsyncTaskModalErrorMessage(ZalroRoException e)
        {
            AsyncExecute(() => ShowTaskModalErrorMessage(e.MessageKey, e.MessageArgs));
        }

        public void ShowTaskModalErrorMessage(string messageKey, params object[] messageArgs)
        {
            // Looks up the message format by key in the language settings and fills its
            // placeholders from messageArgs. The result is shown as a modal error under the common
            // dialog title.
            string format = LanguageXmlSettings.getValue(messageKey);
            string message = string.Format(format, messageArgs);
            ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 通信エラーの時のエラーメッセージを表示する
        /// </summary>
        protected void ShowConnectionErrorMessage()
        {
            string messageKey = "commonUsbAccessError";
            // A connection to a device of a different series gets its own message instead of the
            // generic access error.
            if (Connection.IsConnnectingDifferentDevice)
            {
                messageKey = "commonDifferentSeriesError";
            }
            ShowErrorMessage(messageKey);
        }

        /// <summary>
        /// 処理を排他実行する
        /// </summary>
        /// <param name="action">実行する処理</param>
        protected void ExclusiveExecute(Action action)
        {
            lock (lockObject_)
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// 処理を排他実行する
        /// </summary>
        /// <param name="processing">実行する処理</param>
        protected T ExclusiveExecute<T>(Func<T> processing)
        {
            lock (lockObject_)
            {
                return processing.Invoke();
            }
        }
    }
}

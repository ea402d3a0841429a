/*
 * Base view model that exposes lazily created Prism commands for initialize, uninitialize, close,
 * closing, file drop and cell check, plus interaction requests through which it asks the view to
 * close, activate or show a message box. Closing has two paths, CloseCommand and ClosingCommand,
 * which takes the CancelEventArgs of a closing event; both consult the overridable CanClose, and
 * isForceClose_, shared between them, lets a forced close bypass that check. Validation messages
 * live in a dictionary keyed by property name and are surfaced through IDataErrorInfo and
 * HasError. Derived classes change behavior by overriding the On... and Can... hooks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Linq.Expressions;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Interactivity;

namespace ZalroRo.Common.Mvvm.ViewModel
{
    /// <summary>
    /// ViewModel 基底クラス
    /// </summary>
    public abstract class ViewModel : NotificationBase, IDataErrorInfo
    {
        protected bool isDataChanged_;

        /// <summary>
        /// Written only by CloseView; while true, both CanCloseCommand and ClosingCommandExecute
        /// let the close through without asking CanClose. It keeps its last value until the next
        /// CloseView call.
        /// </summary>
        private bool isForceClose_ = false;
        private bool isForcedQuit_ = false;
        public bool IsForcedQuit
        {
            get { return isForcedQuit_; }
            set { isForcedQuit_ = value; }
        }

        #region ◇ エラー情報取得 ◇
        /// <summary>
        /// Validation messages keyed by property member name; at most one message per property,
        /// because SetError assigns by key.
        /// </summary>
        private Dictionary<string, string> errors = new Dictionary<string, string>();
        #endregion エラー情報取得 ◇
        public ViewModel()
        {
        }

        /// <summary>
        /// Runs the OnInitialize hook; InitializeCommand routes through here too, so overriding
        /// OnInitialize covers both entry points.
        /// </summary>
        public void Initialize(Object parameter)
        {
            this.OnInitialize(parameter);
        }

        /// <summary>
        /// Calls OnUninitialize; UninitializeCommand calls the same hook directly, so both paths
        /// reach identical behavior.
        /// </summary>
        public void Uninitialize(Object parameter)
        {
            this.OnUninitialize(parameter);
        }


        #region ◇ プロパティ名取得用メソッド ◇
        /// <summary>
        /// Returns the member name from a lambda, e.g. () =&gt; this.Title gives "Title"; the body
        /// must be a plain member access, otherwise the cast to MemberExpression throws
        /// InvalidCastException.
        /// </summary>
        public static string GetName<T>(Expression<Func<T>> e)
        {
            return ((MemberExpression)e.Body).Member.Name;
        }
        #endregion ◇ プロパティ名取得用メソッド ◇

        #region ◇ InitializeCommand ◇
        private DelegateCommand<object> initialozeCommand;

        /// <summary>
        /// Built on first read and reused afterwards, so every binding gets the same command
        /// instance; CanExecute defers to CanExecuteInitializeCommand, which allows it by default.
        /// </summary>
        public ICommand InitializeCommand
        {
            get
            {
                if (this.initialozeCommand == null)
                {
                    this.initialozeCommand = new DelegateCommand<object>(this.ExecuteInitializeCommand, this.CanExecuteInitializeCommand);
                }
                return this.initialozeCommand;
            }
        }

        private void ExecuteInitializeCommand(object parameter)
        {
            this.Initialize(parameter);
        }


        protected virtual void OnInitialize(object parameter)
        {
        }
        protected virtual bool CanExecuteInitializeCommand(object parameter)
        {
            return true;
        }
        #endregion ◇ InitializeCommand ◇

        #region ◇ UninitializeCommand ◇
        private DelegateCommand<object> uninitializeCommand;
        /// <summary>
        /// Same lazy pattern as InitializeCommand; CanExecute comes from
        /// UninitializeCommandCanExecute, true by default.
        /// </summary>
        public ICommand UninitializeCommand
        {
            get
            {
                if (this.uninitializeCommand == null)
                {
                    this.uninitializeCommand = new DelegateCommand<object>(this.UninitializeCommandExecute, this.UninitializeCommandCanExecute);
                }
                return this.uninitializeCommand;
            }
        }

        private void UninitializeCommandExecute(object parameter)
        {
            this.OnUninitialize(parameter);
        }

        /// <summary>
        /// Reached from both Uninitialize and UninitializeCommand with the same parameter.
        /// </summary>
        protected virtual void OnUninitialize(object parameter)
        {
        }

        protected virtual bool UninitializeCommandCanExecute(object parameter)
        {
            return true;
        }
        #endregion ◇ UninitializeCommand ◇

        #region ◇ CloseWindowRequest ◇
        /// <summary>
        /// Created only by the CloseWindowRequest getter; CloseView tests it for null before
        /// raising.
        /// </summary>
        private InteractionRequest<CloseWindowNotification> closeWindowRequest;

        /// <summary>
        /// Lazily created; until something reads this property the backing field stays null and
        /// CloseView sends nothing.
        /// </summary>
        public IInteractionRequest CloseWindowRequest
        {
            get
            {
                this.closeWindowRequest = this.closeWindowRequest ?? new InteractionRequest<CloseWindowNotification>();

                return this.closeWindowRequest;
            }
        }
        #endregion ◇ CloseWindowRequest ◇

        #region ◇ CloseCommand ◇
        private DelegateCommand<object> closeCommand_;

        /// <summary>
        /// Its CanExecute is CanCloseCommand, so the command reports it cannot run while CanClose
        /// returns false, unless a forced close is pending.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (this.closeCommand_ == null)
                {
                    this.closeCommand_ = new DelegateCommand<object>(this.CloseCommandExecute, this.CanCloseCommand);
                }
                return this.closeCommand_;
            }
        }

        private void CloseCommandExecute(object parameter)
        {
            this.OnClose(parameter);
        }


        private bool CanCloseCommand(object parameter)
        {
            // A forced close wins over CanClose; e.g. after CloseView(true) this returns true even
            // when an override of CanClose returns false.
            return (isForceClose_ == true) || this.CanClose(parameter);
        }

        /// <summary>
        /// CloseCommandのCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected virtual bool CanClose(object parameter)
        {
            return true;
        }

        /// <summary>
        /// CloseCommandのCanExecuteをRaise
        /// </summary>
        protected void RaiseCanCloseChanged()
        {
            // Before CloseCommand is first read no command exists, so nothing can be listening for
            // a CanExecute change and returning is enough.
            if (this.closeCommand_ == null)
                return;

            this.closeCommand_.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// CloseCommands Execute
        /// </summary>
        /// <param name="parameter"></param>
        protected virtual void OnClose(object parameter)
        {
            // Default behavior sends a non-forced close request; overrides can do extra work
            // before or instead of CloseView.
            this.CloseView();
        }

        /// <summary>
        /// 画面クローズを行うリクエストを処理する
        /// </summary>
        protected void CloseView(bool forceClose = false)
        {
            // The flag is set only when a request exists, so a call made before CloseWindowRequest
            // was read leaves isForceClose_ unchanged and sends no request.
            if (this.closeWindowRequest != null)
            {
                // Stored before Raise so any CanCloseCommand or ClosingCommandExecute call
                // triggered while the request is handled already sees the forced state.
                isForceClose_ = forceClose;

                //Notificationインスタンスを作成
                var closeWindowInfo = new CloseWindowNotification();
                //InteractionRequestにNotificationを送る
                this.closeWindowRequest.Raise(closeWindowInfo);
            }
        }
        #endregion ◇ CloseCommand ◇

        #region ◇ ClosingCommand ◇
        private DelegateCommand<object> closingCommand;

        public ICommand ClosingCommand
        {
            // Created on first read without a CanExecute delegate, so it can always run.
            get { return this.closingCommand = this.closingCommand ?? new DelegateCommand<object>(this.ClosingCommandExecute); }
        }

        /// <summary>
        /// ClosingCommand Execute
        /// </summary>
        /// <param name="parameter"></param>
        private void ClosingCommandExecute(object parameter)
        {
            // The parameter is expected to be a CancelEventArgs; setting Cancel to true keeps the
            // window open.
            var eventParameter = parameter as System.ComponentModel.CancelEventArgs;

            //未クローズをされた場合   =>   処理中断にしないで、クローズを押された経路が「CanCloseCommand」なのか「ClosingCommandExecute」なのか
            //F4やタスクマネージャーからの強制的Exit時　処理クローズ判定に利用する。
            //環境依存で、「CanCloseCommand」、「ClosingCommandExecute」の処理順番が変わってしまう。

            if (isForceClose_)
            {
                // Forced close: cancellation is cleared so the window closes even if CanClose or
                // OnClosing would refuse.
                eventParameter.Cancel = false;
                return;
            }

            // Here CanClose receives the CancelEventArgs itself, while CloseCommand passes its
            // command parameter, so overrides must accept either kind of argument.
            if (!this.CanClose(parameter))
            {
                eventParameter.Cancel = true;
                return;
            }

            // OnClosing is asked only after CanClose allowed the close; returning false from it
            // cancels the close.
            eventParameter.Cancel = !this.OnClosing();
        }

        //quit時の処理判定
        protected virtual bool OnClosing()
        {
            // Default lets the window close.
            return true;
        }

        #endregion

        #region ◇ DropCommand ◇
        private DelegateCommand<DragEventArgs> dropCommand;

        public ICommand DropCommand
        {
            // Created on first read without a CanExecute delegate.
            get { return this.dropCommand = this.dropCommand ?? new DelegateCommand<DragEventArgs>(this.DropCommandExecute); }
        }

        private void DropCommandExecute(DragEventArgs parameter)
        {
            // The as cast yields null when the dropped data holds no file list.
            var files = parameter.Data.GetData(DataFormats.FileDrop) as string[];

            //リボン経由の場合はshellident以外だけの指定にしたかったが、Filepath指定がpublicがないので不可能のためshellident以外受付禁止は無し
            if (!this.CheckInputFile(files)) return;

            // Only the first dropped path is passed on, so CheckInputFile must return true only
            // for a non-null, non-empty array or this indexing throws.
            this.OnDropFile(files[0]);
        }

        protected virtual void OnDropFile(String dropFile)
        {
        }

        /// <summary>
        /// Returns false by default, so drops are ignored until a derived class overrides this to
        /// accept the paths.
        /// </summary>
        public virtual bool CheckInputFile(string[] filePath) {
            return false;
        }

        #endregion ◇ DropCommand ◇

        #region ◇ ShowMessageRequest ◇
        private InteractionRequest<ShowMessageNotification> showMessageRequest_;

        /// <summary>
        /// Created on first read and reused; the ShowMessage helpers below use
        /// ShowMessageBaseRequest instead of this request.
        /// </summary>
        public IInteractionRequest ShowMessageRequest
        {
            get
            {
                return this.showMessageRequest_ ??
                    (this.showMessageRequest_ = new InteractionRequest<ShowMessageNotification>());
            }
        }
        #endregion ◇ ShowMessageRequest ◇

        #region ◇ ShowMessageBaseRequest ◇
        private InteractionRequest<ShowMessageCustumNotification> showMessageBaseRequest_;

        /// <summary>
        /// Request used by all four ShowMessage helpers; they raise on the backing field directly,
        /// so this getter must have been read before any of them is called.
        /// </summary>
        public IInteractionRequest ShowMessageBaseRequest
        {
            get
            {
                return this.showMessageBaseRequest_ ??
                    (this.showMessageBaseRequest_ = new InteractionRequest<ShowMessageCustumNotification>());
            }
        }
        #endregion ◇ ShowMessageBaseRequest ◇

        #region ◇ CellCheckCommand ◇
        private DelegateCommand<RoutedEventArgs> cellcheckCommand;

        public ICommand CellCheckCommand
        {
            get { return this.cellcheckCommand = this.cellcheckCommand ?? new DelegateCommand<RoutedEventArgs>(this.CellCheckCommandExecute); }
            set { }
        }

        /// <summary>
        /// CellCheckCommand Execute
        /// </summary>
        /// <param name="parameter"></param>
        private void CellCheckCommandExecute(RoutedEventArgs parameter)
        {
            // Forwards the routed event args to OnCellCheck, whose default does nothing.
            this.OnCellCheck(parameter);
        }

        /// <summary>
        /// CellCheckCommand Execute
        /// </summary>
        /// <param name="Cell"></param>
        protected virtual void OnCellCheck(RoutedEventArgs Cell)
        {
        }
        #endregion ◇ CellCheckCommand ◇

        #region ◇ ActivateWindowRequest ◇
        private InteractionRequest<InteractionRequestNotification> activateWindowRequest_;

        public IInteractionRequest ActivateWindowRequest
        {
            get
            {
                return this.activateWindowRequest_ ??
                    (this.activateWindowRequest_ = new InteractionRequest<InteractionRequestNotification>());
            }
        }

        /// <summary>
        /// Raises with a null context; the backing field is created only by the
        /// ActivateWindowRequest getter, so that getter must have been read first.
        /// </summary>
        public void Activate()
        {
            this.activateWindowRequest_.Raise(null);
        }
        #endregion ◇ ActivateWindowRequest ◇

        #region ◇ IDataErrorInfo ◇
        /// <summary>
        /// エラー情報が存在するかを取得
        /// </summary>
        public bool HasError
        {
            // True while at least one property has a message; SetError, ClearError and ClearErrors
            // raise change notification for it.
            get { return this.errors.Count != 0; }
        }

        /// <summary>
        /// エラー情報ディクショナリ
        /// キー：プロパティ名
        /// 値　：エラーコンテキスト
        /// </summary>
        public Dictionary<string, string> Errors
        {
            // Returns the live dictionary, so edits made through it show up in the indexer but
            // raise no HasError notification.
            get { return this.errors; }
        }

        /// <summary>
        /// エラー文字列 (IDataError用)
        /// </summary>
        public string Error
        {
            // Always null, so no object-level error is reported; only per-property messages are.
            get { return null; }
        }

        /// <summary>
        /// エラー文字列 (IDataError用)
        /// </summary>
        /// <param name="columnName">プロパティ名</param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                // Returning null for a property without an entry reports that property as valid to
                // IDataErrorInfo consumers.
                if (this.errors.ContainsKey(columnName) == true)
                {
                    return this.errors[columnName];
                }
                return null;
            }
        }

        /// <summary>
        /// エラー設定
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression"></param>
        /// <param name="errorMessage"></param>
        protected void SetError<T>(Expression<Func<T>> propertyExpression, string errorMessage)
        {
            // エラー設定
            this.errors[((MemberExpression)propertyExpression.Body).Member.Name] = errorMessage;

            // The assignment above adds or replaces, so setting twice for one property keeps only
            // the latest message; HasError is notified each time, even when only the text changed.
            this.RaisePropertyChanged(() => this.HasError);
        }

        /// <summary>
        /// エラークリア
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression"></param>
        protected void ClearError<T>(Expression<Func<T>> propertyExpression)
        {
            // エラー設定
            if (this.errors.ContainsKey(((MemberExpression)propertyExpression.Body).Member.Name))
            {
                // Removal and notification happen only when an entry existed, so HasError is
                // raised only when the error set actually changed.
                this.errors.Remove(((MemberExpression)propertyExpression.Body).Member.Name);

                this.RaisePropertyChanged(() => this.HasError);
            }
        }

        /// <summary>
        /// エラー情報破棄
        /// </summary>
        protected void ClearErrors()
        {
            // エラー破棄
            this.errors.Clear();

            // Notifies HasError even if the dictionary was already empty.
            this.RaisePropertyChanged(() => this.HasError);
        }
        #endregion IDataErrorInfo

        #region ◇ ShowMessage ◇
        #region ◇ USE_DOT_NET_MESSAGE_BOX ◇
        /// <summary>
        /// メッセージ出力
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        protected MessageBoxResult ShowMessage(string message, string title, MessageBoxButton button, MessageBoxImage icon)
        {
            // Starts as OK so the method returns OK if the view's handler never invokes the
            // callback; when it does, messageInfo.Result must hold a value or .Value throws
            // InvalidOperationException.
            MessageBoxResult result = MessageBoxResult.OK;

            ShowMessageCustumNotification messageInfo = new ShowMessageCustumNotification();
            // Requests the .NET message box with application modality; the view reads these fields
            // to decide how to show it.
            messageInfo.MessageBoxType = ShowMessageCustumNotification.MessageBoxCustumType.TYPE_DOTNET;
            messageInfo.ModalType  = ShowMessageCustumNotification.MessageBoxModalType.APPLMODAL;
            messageInfo.Message = message;
            messageInfo.Title = title;
            messageInfo.ButtonStyle = button;
            messageInfo.IconStyle = icon;

            // The callback copies the view's answer into result, which is returned only if the
            // handler invokes it before Raise returns.
            this.showMessageBaseRequest_.Raise(messageInfo,
                                               n => { result = messageInfo.Result.Value; });

            return result;
        }

        /// <summary>
        /// Same flow as the four-argument overload, but also passes defaultButton; null leaves
        /// DefaultButton unset exactly as in that overload.
        /// </summary>
        protected MessageBoxResult ShowMessage(string message, string title, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult? defaultButton)
        {
            MessageBoxResult result = MessageBoxResult.OK;

            ShowMessageCustumNotification messageInfo = new ShowMessageCustumNotification();
            messageInfo.MessageBoxType = ShowMessageCustumNotification.MessageBoxCustumType.TYPE_DOTNET;
            messageInfo.ModalType = ShowMessageCustumNotification.MessageBoxModalType.APPLMODAL;
            messageInfo.Message = message;
            messageInfo.Title = title;
            messageInfo.ButtonStyle = button;
            messageInfo.IconStyle = icon;
            messageInfo.DefaultButton = defaultButton;

            this.showMessageBaseRequest_.Raise(messageInfo,
                                               n => { result = messageInfo.Result.Value; });

            return result;
        }
        #endregion ◇ USE_DOT_NET_MESSAGE_BOX ◇

        #region ◇ USE_WIN32_MESSAGE_BOX ◇
        /// <summary>
        /// メッセージ出力
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        protected MessageBoxResult ShowTaskModalMessage(string message, string title, MessageBoxButton button, MessageBoxImage icon)
        {
            MessageBoxResult result = MessageBoxResult.OK;

            ShowMessageCustumNotification messageInfo = new ShowMessageCustumNotification();
            // Same flow as ShowMessage, but requests the Win32 message box with task modality.
            messageInfo.MessageBoxType = ShowMessageCustumNotification.MessageBoxCustumType.TYPE_WIN32;
            messageInfo.ModalType = ShowMessageCustumNotification.MessageBoxModalType.TASKMODAL;
            messageInfo.Message = message;
            messageInfo.Title = title;
            messageInfo.ButtonStyle = button;
            messageInfo.IconStyle = icon;

            // As in ShowMessage, the returned value is OK unless the handler calls back with a
            // result before Raise returns.
            this.showMessageBaseRequest_.Raise(messageInfo,
                                               n => { result = messageInfo.Result.Value; });

            return result;
        }

        /// <summary>
        /// Task-modal variant that also passes defaultButton; null leaves DefaultButton unset.
        /// </summary>
        protected MessageBoxResult ShowTaskModalMessage(string message, string title, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult? defaultButton)
        {
            MessageBoxResult result = MessageBoxResult.OK;

            ShowMessageCustumNotification messageInfo = new ShowMessageCustumNotification();
            messageInfo.MessageBoxType = ShowMessageCustumNotification.MessageBoxCustumType.TYPE_WIN32;
            messageInfo.ModalType = ShowMessageCustumNotification.MessageBoxModalType.TASKMODAL;
            messageInfo.Message = message;
            messageInfo.Title = title;
            messageInfo.ButtonStyle = button;
            messageInfo.IconStyle = icon;
            messageInfo.DefaultButton = defaultButton;

            // The callback reads messageInfo.Result.Value, so the handler must fill Result before
            // invoking it.
            this.showMessageBaseRequest_.Raise(messageInfo,
                                               n => { result = messageInfo.Result.Value; });

            return result;
        }
        #endregion ◇ USE_WIN32_MESSAGE_BOX ◇
        #endregion ◇ ShowMessage ◇
    }
}

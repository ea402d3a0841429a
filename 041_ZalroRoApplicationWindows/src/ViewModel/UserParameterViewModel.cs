/*
 * Serves as the view model for a user-parameter window. It exposes the serial number, creation
 * date, version and file name held by a private UserParameterModel. Typed text is checked through
 * the model's Check methods before it is stored, and when a check fails the model's language key
 * is shown through a message request. Model PropertyChanged events are passed on to the view, with
 * the model's CreateDate surfacing as both the formatted DisplayCreateDate and SelectedDate.
 * Dialogs, window closing and opening another window all go through Prism interaction requests,
 * and the public file and device methods near the end call the same model directly.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.ViewModel;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// ユーザパラメータViewModel
    /// </summary>
    public class UserParameterViewModel : ZalroRo.Common.Mvvm.ViewModel.ViewModel
    {
        #region 定数

        //YYYY/MM/DD表記を表す定数
        private const string YYYYMMDD_FORMAT = "{0:0000}/{1:00}/{2:00}";
        //作成日
        private const string CREATE_DATE_PROPERTY = "CreateDate";

        #endregion

        #region ユーザパラメータを開いた時の動作モード

        /// <summary>
        /// Defaults to NEW_MODE, the enum's zero value; only FILE_MODE changes what OnInitialize
        /// does, so it has to be set before initialization, as UserParameterFileOpenExecute does
        /// for the window it opens.
        /// </summary>
        private START_MODE startMode;
        /// <summary>
        /// ユーザパラメータを開いた時の動作モード
        /// </summary>
        public START_MODE StartMode
        {
            get { return this.startMode; }
            set { this.startMode = value; }
        }

        #endregion

        #region ボタンの有効/無効

        /// <summary>
        /// The constructor starts it at true; ReadDeviceExecute sets it false for the duration of
        /// the device read and true again afterwards on both the success and failure paths.
        /// </summary>
        public bool IsEnabled { get; set; }

        #endregion

        #region カレンダーポップアップ表示用パス

        public string VisibilityFilePath => userParameterModelInstance.VisibilityFilePath;

        #endregion

        #region カレンダーポップアップ開閉用

        /// <summary>
        /// カレンダーポップアップ開閉用
        /// </summary>
        public bool CalenderPopupIsOpen
        {
            // The popup state is stored in the model and this view model raises no change event
            // for it itself, so the view only sees changes the model announces, passed on by
            // UserParameterModelPropertyChanged.
            get { return userParameterModelInstance.CalenderPopupIsOpen; }
            set { userParameterModelInstance.CalenderPopupIsOpen = value; }
        }

        #endregion

        #region 作成日画面表示用

        /// <summary>
        /// Set to true by each rejected serial number, creation date or version entry; nothing in
        /// this class sets it back to false, so only a write through ErrorFlg clears it.
        /// </summary>
        private bool errorFlg;
        /// <summary>
        /// 作成日画面表示用
        /// </summary>
        public string DisplayCreateDate
        {
            // Formats the model date, for example 5 January 2024 gives "2024/01/05"; any time of
            // day held in the DateTime is dropped from the display.
            get { return ConvertToYYYYMMDDFormat(userParameterModelInstance.CreateDate); }
            set
            {
                // The model check parses the text and reports failure through a language key
                // rather than by throwing; if the parsed date is stored and the model announces
                // the CreateDate change, UserParameterModelPropertyChanged refreshes both
                // DisplayCreateDate and SelectedDate.
                string dispCreateDateKey;
                DateTime inputCreateDate;

                //フォーマット変換して入力した日付をチェック
                if (userParameterModelInstance.CheckCreateDate(value, out inputCreateDate, out dispCreateDateKey))
                    //入力した日付をInstanceにセット
                    userParameterModelInstance.CreateDate = inputCreateDate;
                else
                {
                    errorFlg = true;
                    // On rejection the model date is left as it was, and the change notification
                    // that follows makes the text box read the old formatted date back over the
                    // rejected text.
                    ShowErrorMessageBox(LanguageXmlSettings.getValue(dispCreateDateKey));
                    //表示内容を強制復元
                    RaisePropertyChanged(() => DisplayCreateDate);
                }
            }
        }
        /// <summary>
        /// 入力した日付をフォーマットして返す
        /// </summary>
        /// <param name="date">入力した日付</param>
        /// <returns>フォーマットされた作成日</returns>
        private string ConvertToYYYYMMDDFormat(DateTime date)
        {
            int year = date.Year;
            int month = date.Month;
            int day = date.Day;
            // The slashes are literal text in YYYYMMDD_FORMAT, not the culture's date separator,
            // and the format pads the year to four digits and the month and day to two.
            return string.Format(YYYYMMDD_FORMAT, year, month, day);
        }

        #endregion

        #region カレンダーで選択された日付

        /// <summary>
        /// カレンダーで選択された日付
        /// </summary>
        public DateTime SelectedDate
        {
            get { return userParameterModelInstance.CreateDate; }
            set
            {
                // Writes the calendar's date straight to the model without the text check used by
                // DisplayCreateDate, then refreshes DisplayCreateDate so the text box shows it in
                // YYYY/MM/DD form.
                userParameterModelInstance.CreateDate = value;
                RaisePropertyChanged(() => DisplayCreateDate);
            }
        }

        #endregion

        #region シリアル番号

        /// <summary>
        /// シリアル番号
        /// </summary>
        public string SerialNumberText
        {
            get { return userParameterModelInstance.SerialNumberText; }
            set
            {
                string serialNumberKey;
                string serialNumber;

                // Unlike the version setter, this stores the converted form the model returns in
                // serialNumber, not the typed text, so the getter may show a different layout from
                // what was typed.
                if (userParameterModelInstance.CheckSerialNumber(value, out serialNumber, out serialNumberKey))
                    userParameterModelInstance.SerialNumberText = serialNumber;
                else
                {
                    // The model's serial number stays unchanged; the failure key from the check is
                    // translated into the text of the error box.
                    errorFlg = true;
                    ShowErrorMessageBox(LanguageXmlSettings.getValue(serialNumberKey));
                    //表示内容を強制復元             
                    userParameterModelInstance.SerialNumberText = userParameterModelInstance.SerialNumberText;
                }
            }
        }

        #endregion

        #region バージョン

        /// <summary>
        /// バージョン
        /// </summary>
        public string VersionText
        {
            get { return userParameterModelInstance.VersionText; }
            set
            {
                string versionKey;

                // The version check returns only a pass flag and an error key, so on success the
                // typed text itself is stored unchanged.
                if (userParameterModelInstance.CheckVersion(value, out versionKey))
                {
                    userParameterModelInstance.VersionText = value;
                }
                else
                {
                    errorFlg = true;
                    ShowErrorMessageBox(LanguageXmlSettings.getValue(versionKey));
                    //表示内容を強制復元
                    userParameterModelInstance.VersionText = userParameterModelInstance.VersionText;
                }

            }
        }
        #endregion

        #region ユーザパラメータファイル

        /// <summary>
        /// ユーザパラメータファイル
        /// </summary>
        public string UserParameterFileName
        {
            // CheckUserParameterFile and ReadUserParameterFile take no path argument, so
            // SelectFile and ReadCorrectionData set this name before calling them.
            get { return userParameterModelInstance.UserParameterFileName; }
            set { userParameterModelInstance.UserParameterFileName = value; }
        }

        #endregion

        #region ポップアップ(確認)表示フラグ

        public bool IsWriteDevicePopupMessage
        {
            get { return userParameterModelInstance.IsWriteDevicePopupMessage; }
            set { userParameterModelInstance.IsWriteDevicePopupMessage = value; }
        }

        #endregion

        #region SoftwareName

        public string SoftwareName => this.userParameterModelInstance.SoftwareName;

        #endregion

        #region IsDirty

        /// <summary>
        /// Checked in OnClosing to decide whether to ask about unsaved edits before the window may
        /// close.
        /// </summary>
        public bool IsDirty => this.userParameterModelInstance.IsDirty;

        #endregion

        /// <summary>
        /// エラーフラグ
        /// </summary>
        public bool ErrorFlg
        {
            get { return errorFlg; }
            set { errorFlg = value; }
        }

        /// <summary>
        /// モータ区分の英語名のゲッター・セッター
        /// </summary>
        public string MotorClassificationEng
        {
            get { return userParameterModelInstance.MotorClassificationEng; }
            set { userParameterModelInstance.MotorClassificationEng = value; }
        }

        #region "User Definition Parameters Open"ボタンイベント

        private DelegateCommand userParameterFileOpenCommand_;
        /// <summary>
        /// "User Definition Parameters Open"ボタンコマンド
        ///
        /// メインウィンドウの"User Definition Parameters Open"ボタンを押下した場合
        /// </summary>
        public DelegateCommand UserParameterFileOpenCommand
        {
            // Created on first read and reused afterwards, so the view always binds to one command
            // instance; the other commands below follow the same pattern.
            get { return userParameterFileOpenCommand_ ?? (userParameterFileOpenCommand_ = new DelegateCommand(UserParameterFileOpenExecute)); }
        }
        /// <summary>
        /// "User Definition Parameters Open"ボタンコマンド実行
        /// </summary>
        private void UserParameterFileOpenExecute()
        {
            // A separate view model, with its own new UserParameterModel, is handed to the new
            // window, so edits made there do not touch this window's model.
            UserParameterViewModel wndVM = new UserParameterViewModel();
            // FILE_MODE makes the new instance's OnInitialize ask for a file and read it, or raise
            // its close request if that fails.
            wndVM.StartMode = START_MODE.FILE_MODE;

            OpenNewWindowNotification con = new OpenNewWindowNotification();
            con.DataContext = wndVM;
            // The empty callback means nothing is read back from the opened window.
            userParameterWindowOpenRequest_.Raise(con, n => { });
        }

        #endregion

        #region "User Definition Parameters Save"ボタンイベント

        private DelegateCommand userParameterFileSaveCommand_;
        /// <summary>
        /// "User Definition Parameters Save"ボタンコマンド
        /// </summary>
        public DelegateCommand UserParameterFileSaveCommand
        {
            get { return userParameterFileSaveCommand_ ?? (userParameterFileSaveCommand_ = new DelegateCommand(UserParameterFileSaveExecute)); }
        }

        /// <summary>
        /// "User Difinition Parameters Save"ボタンコマンド実行     
        /// </summary>
        private void UserParameterFileSaveExecute()
        {
            // CheckAllUserParameter pulls the typed values from the view and stops the save,
            // before any confirmation prompt, when any of them fails.
            if (!CheckAllUserParameter())
                return;
             
            ShowMessageCustumNotification con = new ShowMessageCustumNotification();
            con.Message = LanguageXmlSettings.getTranslatedValue("_@_commonDialogSaveMessage");

            con.ButtonStyle = System.Windows.MessageBoxButton.OKCancel;
            con.IconStyle = MessageBoxImage.Question;
            // con.Result is read right after Raise, so the view's handler must show the dialog and
            // set the result before Raise returns.
            showMessageRequest_.Raise(con, n => { });

            if (con.Result == System.Windows.MessageBoxResult.Cancel)
            {
                // On Cancel the toolbar's language selection is set back to its current culture
                // and no file is written.
                MainToolBarModel.Instance.LanguageSelectedIndex = MainToolBarModel.Instance.CurrentCulture;
                return;
            }
            
            // Overwrites the file currently named in the model, with isAppend false as in the Save
            // As path.
            userParameterModelInstance.SaveUserParameterFile(userParameterModelInstance.UserParameterFileName, false);
        }

        #endregion

        #region "User Definition Parameters Save As"ボタンイベント

        private DelegateCommand userParameterFileSaveAsCommand_;
        /// <summary>
        /// "User Definition Parameters Save As"ボタンコマンド
        /// </summary>
        public DelegateCommand UserParameterFileSaveAsCommand
        {
            get { return userParameterFileSaveAsCommand_ ?? (userParameterFileSaveAsCommand_ = new DelegateCommand(UserParameterFileSaveAsExecute)); }
        }
        /// <summary>
        /// "User Difinition Parameters Save As"ボタンコマンド実行        
        /// </summary>
        private void UserParameterFileSaveAsExecute()
        {
            if (!CheckAllUserParameter())
                return;

            SelectSaveFileNotification con = new SelectSaveFileNotification();

            // The filter text comes from the language file, while the default extension is fixed
            // at ud0.
            con.Filter = LanguageXmlSettings.getValue("userParameterFileFilter");
            con.DefaultExt = "*.ud0";
            con.RestoreDirectory = true;
            // The dialog opens in the directory last stored under "currentdirectory", the same key
            // SelectFile reads and writes.
            con.InitialDirectory = Settings.GetValue("currentdirectory").ToString();
            saveFileDialogRequest_.Raise(con, n => { });

            // If the dialog is dismissed nothing is saved and the stored directory is left as it
            // was.
            if (!con.Confirmed)
                return;

            userParameterModelInstance.SaveUserParameterFile(con.FileName, false);

            // The folder of the file just saved becomes the starting directory for the next Open
            // or Save As dialog.
            Settings.SetValue("currentdirectory", Path.GetDirectoryName(con.FileName), true);
        }

        #endregion

        #region シリアル番号テキストボックスのエンターキーコマンド

        private DelegateCommand<object> serialNumberEnterCommand_;
        /// <summary>
        /// シリアル番号テキストボックスのエンターキーコマンド
        /// </summary>
        public DelegateCommand<object> SerialNumberEnterCommand
        {
            // Enter and losing focus build separate command objects but both run
            // SerialNumberEnterExecute, so either route checks the text the same way.
            get { return serialNumberEnterCommand_ = serialNumberEnterCommand_ ?? new DelegateCommand<object>(SerialNumberEnterExecute); }
        }

        private DelegateCommand<object> serialNumberLostFocusCommand_;
        /// <summary>
        /// シリアル番号テキストボックスのフォーカス喪失コマンド
        /// </summary>
        public DelegateCommand<object> SerialNumberLostFocusCommand
        {
            get { return serialNumberLostFocusCommand_ = serialNumberLostFocusCommand_ ?? new DelegateCommand<object>(SerialNumberEnterExecute); }
        }

        private void SerialNumberEnterExecute(object serialText)
        {
            // A parameter that is not a string becomes null through the as cast and reaches the
            // setter and its model check as null.
            SerialNumberText = serialText as String;
        }

        #endregion

        #region 作成日テキストボックスのエンターキーコマンド

        private DelegateCommand<object> createDateEnterCommand_;
        /// <summary>
        /// 作成日テキストボックスのエンターキーコマンド
        /// </summary>
        public DelegateCommand<object> CreateDateEnterCommand
        {
            get { return createDateEnterCommand_ = createDateEnterCommand_ ?? new DelegateCommand<object>(CreateDateEnterExecute); }
        }

        private void CreateDateEnterExecute(object createDateText)
        {
            // Sends the box text through the DisplayCreateDate setter, so a bad date shows an
            // error and the box is reset to the stored date.
            DisplayCreateDate = createDateText as String;
        }

        #endregion

        #region バージョンテキストボックスのエンターキーコマンド

        private DelegateCommand<object> versionEnterCommand_;
        /// <summary>
        /// バージョンテキストボックスのエンターキーコマンド
        /// </summary>
        public DelegateCommand<object> VersionEnterCommand
        {
            get { return versionEnterCommand_ = versionEnterCommand_ ?? new DelegateCommand<object>(VersionEnterExecute); }
        }

        private void VersionEnterExecute(object versionText)
        {
            // Sends the box text through the VersionText setter, so a rejected version shows an
            // error and leaves the stored version unchanged.
            VersionText = versionText as String;
        }

        #endregion

        #region カレンダーポップアップ開くボタンイベント

        private DelegateCommand calenderPopUpCommand_;
        /// <summary>
        /// カレンダーポップアップ開くボタンコマンド
        /// </summary>
        public DelegateCommand CalenderPopupCommand
        {
            get { return calenderPopUpCommand_ ?? (calenderPopUpCommand_ = new DelegateCommand(CalenderPopupExecute)); }
        }

        /// <summary>
        /// カレンダーポップアップ開くボタンコマンド実行
        /// 
        /// 作成日テキストボックスから作成日データ取得し,カレンダーポップアップを開ける。
        /// </summary>
        private void CalenderPopupExecute()
        {
            // Gives the calendar a usable date before opening it: a valid date in the text box is
            // parsed into the model, while an invalid one, or any exception from the check, puts
            // the current date and time into the model instead.
            try
            {
                DateTime createDate;
                String dateKey;

                //フォーマット変更して入力した日付をチェック
                if (userParameterModelInstance.CheckCreateDate(DisplayCreateDate, out createDate, out dateKey))
                    //入力した日付をInstanceにセット
                    userParameterModelInstance.CreateDate = createDate;
                else
                    userParameterModelInstance.CreateDate = DateTime.Now; 
            }
            catch
            {
                userParameterModelInstance.CreateDate = DateTime.Now;
            }
            // The popup opens whichever path the date took above.
            userParameterModelInstance.CalenderPopupIsOpen = true;
        }

        #endregion

        #region カレンダーを閉じるボタンイベント

        private DelegateCommand calenderPopupCloseCommand_;
        /// <summary>
        /// カレンダーを閉じるボタンコマンド
        /// </summary>
        public DelegateCommand CalenderPopupCloseCommand
        {
            get { return calenderPopupCloseCommand_ ?? (calenderPopupCloseCommand_ = new DelegateCommand(CalenderPopupCloseExecute)); }
        }

        /// <summary>
        /// カレンダーを閉じるボタンコマンド実行
        /// </summary>
        /// <remarks>カレンダーポップアップを閉じる動作</remarks>
        private void CalenderPopupCloseExecute()
        {
            // Closes the popup without touching the model's date.
            userParameterModelInstance.CalenderPopupIsOpen = false;
        }

        #endregion

        #region カレンダー日付選択時イベント
        private DelegateCommand<object> calenderSelectedDatesChanged_;
        /// <summary>
        /// カレンダー日付選択時イベントコマンド
        /// </summary>
        public DelegateCommand<object> CalenderSelectedDatesChanged
        {
            get { return calenderSelectedDatesChanged_ = calenderSelectedDatesChanged_ ?? new DelegateCommand<object>(CalenderSelectedDatesChangedExecute); }
        }
        /// <summary>
        /// カレンダー日付選択時イベントコマンド実行
        /// </summary>
        /// <param name="dates">カレンダーにより選択された日付</param>
        private void CalenderSelectedDatesChangedExecute(object dates)
        {
            // The parameter must be a Collection<DateTime>; any other type makes this cast throw.
            // With an empty collection no date changes and the popup still closes.
            var date = (Collection<DateTime>)dates;
            if (date.Count > 0)
            {
                //シングル選択モードを前提とするので,日付取得は初めの要素のみ
                DateTime selectedDate = date[0];
                // Going through SelectedDate rather than the model directly also refreshes
                // DisplayCreateDate.
                SelectedDate = selectedDate;
            }
            userParameterModelInstance.CalenderPopupIsOpen = false;
        }

        #endregion

        #region デバイスからの読みだしボタンイベント

        private DelegateCommand readDeviceCommand_;
        /// <summary>
        /// デバイスからの読みだしボタンコマンド
        /// 
        /// メインウィンドウのデバイスからの読み出しボタンを押下した場合にコマンド発火
        /// </summary>
        public DelegateCommand ReadDeviceCommnad
        {
            get { return readDeviceCommand_ ?? (readDeviceCommand_ = new DelegateCommand(ReadDeviceExecute)); }
        }

        /// <summary>
        /// デバイスからの読みだしボタンのコマンド
        /// 
        /// 装置からユーザパラメータを読み出し、失敗した場合はエラーメッセージを表示する。
        /// </summary>
        private void ReadDeviceExecute()
        {
            IsEnabled = false;

            string msg;
            int correctionRangeData;
            int scaleResolutionData;
            int startPointOffsetData;

            // On failure the model returns a language key in msg, which is translated for the
            // error box.
            if (!userParameterModelInstance.UserParameterReadDevice(out correctionRangeData, out scaleResolutionData,out startPointOffsetData, out msg))
            {
                ShowMessageCustumNotification showNoti = new ShowMessageCustumNotification();

                showNoti.Message = LanguageXmlSettings.getValue(msg);
                showNoti.ButtonStyle = System.Windows.MessageBoxButton.OK;
                showNoti.IconStyle = MessageBoxImage.Error;
                showNoti.MessageBoxType = ShowMessageCustumNotification.MessageBoxCustumType.TYPE_DOTNET;
                // Unlike ShowErrorMessageBox, this box asks for the .NET message box type and
                // application-modal display.
                showNoti.ModalType = ShowMessageCustumNotification.MessageBoxModalType.APPLMODAL;

                showMessageRequest_.Raise(showNoti, n => { });
            }
            IsEnabled = true;
        }
        #endregion

        #region "閉じる"ボタンイベント

        private DelegateCommand closeCommand_;
        /// <summary>
        /// "閉じる"ボタンコマンド
        /// </summary>
        public DelegateCommand CloseCommnad
        {
            get { return closeCommand_ ?? (closeCommand_ = new DelegateCommand(CloseExecute)); }
        }

        /// <summary>
        /// "閉じる"ボタンコマンド実行
        /// </summary>
        private void CloseExecute()
        {
            // Only raises the close request; the closing itself is carried out by whatever handles
            // CloseRequest in the view.
            CloseAction();
        }

        /// <summary>
        /// ウインドウ"×"ボタン押下時の処理
        /// </summary>
        protected override bool OnClosing()
        {
            // Returning false keeps the window open; when IsSafety fails it stays open with no
            // message from this class.
            if (!this.userParameterModelInstance.IsSafety())
            {
                return false;
            }

            // Yes lets the window close without saving the edits and No keeps it open; when
            // nothing is dirty the window closes with no prompt.
            if (userParameterModelInstance.IsDirty)
            {
                ShowMessageCustumNotification con = new ShowMessageCustumNotification();
 
                con.Message = LanguageXmlSettings.getValue("userParameterWindowEdittingQuestion");
                con.ButtonStyle = System.Windows.MessageBoxButton.YesNo;
                con.IconStyle = MessageBoxImage.Question;
                
                this.showMessageRequest_.Raise(con, n => { });

                if (con.Result == MessageBoxResult.No)
                    return false;
            }
            return true;
        }

        #endregion

        #region SystemViewが設定するPresentationの実装
        /// <summary>
        /// Each request field below is created only by its property getter, yet methods in this
        /// class call Raise on the fields directly, so the view must have read the matching
        /// property before any of those methods runs.
        /// </summary>
        private InteractionRequest<CloseWindowNotification> closeRequest_;
        /// <summary>
        /// ウインドウクローズリクエスト
        /// </summary>
        public IInteractionRequest CloseRequest
        {
            get
            {
                if (this.closeRequest_ == null)
                {
                    this.closeRequest_ = new InteractionRequest<CloseWindowNotification>();
                }
                return this.closeRequest_;
            }
        }

        private InteractionRequest<ShowMessageCustumNotification> showMessageRequest_;
        /// <summary>
        /// メッセージダイアログ表示リクエスト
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
        /// SelectFile raises this request with a SelectOpenFileNotification, and Save As raises the
        /// save request with a SelectSaveFileNotification, both under the SelectFileNotification
        /// type.
        /// </summary>
        private InteractionRequest<SelectFileNotification> selectFileDialogRequest_;
         
        /// <summary>
        /// ファイルオープンダイアログ表示リクエスト
        /// </summary>
        public IInteractionRequest SelectFileDialogRequest
        {
            get
            {
                if (this.selectFileDialogRequest_ == null)
                {
                    this.selectFileDialogRequest_ = new InteractionRequest<SelectFileNotification>();
                }
                return this.selectFileDialogRequest_;
            }
        }

        private InteractionRequest<SelectFileNotification> saveFileDialogRequest_;
        /// <summary>
        /// セーブファイルダイアログ表示リクエスト
        /// </summary>
        public IInteractionRequest SaveFileDialogRequest
        {
            get
            {
                if (this.saveFileDialogRequest_ == null)
                {
                    this.saveFileDialogRequest_ = new InteractionRequest<SelectFileNotification>();
                }
                return this.saveFileDialogRequest_;
            }
        }

        private InteractionRequest<OpenNewWindowNotification> userParameterWindowOpenRequest_;
        /// <summary>
        /// ユーザパラメータウィンドウを開くのリクエスト
        /// </summary>
        public IInteractionRequest UserParameterWindowOpenRequest
        {
            get
            {

                if (this.userParameterWindowOpenRequest_ == null)
                {
                    this.userParameterWindowOpenRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.userParameterWindowOpenRequest_;
            }
        }

        /// <summary>
        /// CheckAllUserParameter raises this to collect the serial number, creation date and
        /// version as currently typed in the view.
        /// </summary>
        private InteractionRequest<UserParameterConfirmation> getUserParameterRequest_;
        /// <summary>
        /// ユーザパラメータリクエスト
        /// </summary>
        public IInteractionRequest GetUserParameterRequest
        {
            get
            {
                if (this.getUserParameterRequest_ == null) 
                {
                    this.getUserParameterRequest_ = new InteractionRequest<UserParameterConfirmation>();
                }
                return this.getUserParameterRequest_;
            }
        }

        /// <summary>
        /// Raised in OnInitialize; a confirmed answer loads the personal configuration and a
        /// declined one closes the window.
        /// </summary>
        private InteractionRequest<Microsoft.Practices.Prism.Interactivity.InteractionRequest.Confirmation> visibilityFileReflectRequest_;
        /// <summary>
        /// 可視性ファイルリフレクトのリクエスト
        /// </summary>
        public IInteractionRequest VisibilityFileReflectRequest
        {
            get
            {
                if (this.visibilityFileReflectRequest_ == null)
                {
                    this.visibilityFileReflectRequest_ = new InteractionRequest<Microsoft.Practices.Prism.Interactivity.InteractionRequest.Confirmation>();
                }
                return this.visibilityFileReflectRequest_;
            }
        }
        #endregion

        #region 初期化

        /// <summary>
        /// Each view model owns its own model instance, created with the object; the constructor
        /// subscribes to its change events.
        /// </summary>
        private UserParameterModel userParameterModelInstance = new UserParameterModel();
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UserParameterViewModel()
        {
            userParameterModelInstance.PropertyChanged += new PropertyChangedEventHandler(UserParameterModelPropertyChanged);

            IsEnabled = true;
        }
        #endregion

        #region オーバーライドディスパッチャ

        /// <summary>
        /// 初期化時に独自の処理を実施オーバーライド
        /// </summary>
        protected override void OnInitialize(object parameter)
        {
            // Steps run in a fixed order and each failure raises the close request and returns, so
            // later steps never run for a closing window: file presence check, setting file read,
            // visibility path, confirmation, then file selection in FILE_MODE.
            base.OnInitialize(parameter);

            //設定ファイル、可視性ファイル、言語設定ファイルの存在チェック
            if (!userParameterModelInstance.CheckVisibilityAndLanguageFile())
            {
                // No message is shown here when the presence check fails.
                CloseAction();
                return;
            }

            //設定ファイル読み込み
            if (!userParameterModelInstance.ReadSettingFile())
            {
                // Unlike the presence check, a setting file failure shows the translated error
                // before closing.
                ShowErrorMessageBox(LanguageXmlSettings.getValue("commonControlSettingFileError"));
                CloseAction();
                return;
            }

            //プロジェクト可視性ファイルのパス設定
            userParameterModelInstance.GetVisibilityFilePath();
            // No title or content is set on this confirmation here; the view's handler decides
            // what it shows.
            Microsoft.Practices.Prism.Interactivity.InteractionRequest.Confirmation con = new Microsoft.Practices.Prism.Interactivity.InteractionRequest.Confirmation();
            // In the decline branch, return only leaves the callback; the check of declined after
            // Raise ends the method, so no file is chosen or read for a closing window.
            bool declined = false;
            // declined only holds the answer when it is read after Raise if the view invokes this
            // callback before Raise returns.
            visibilityFileReflectRequest_.Raise(con, n => {
                if (n.Confirmed)
                {
                    //個人設定ファイルを読み込み
                    userParameterModelInstance.LoadAppconfig();
                }
                else
                {
                    CloseAction();
                    declined = true;
                    return;
                }
                });
            if (declined)
            {
                return;
            }

            //モードファイルの場合は、ファイルを選択
            if (StartMode == START_MODE.FILE_MODE)
            {
                // SelectFile shows its own error for an unsuitable file before returning false, so
                // that case and a cancelled dialog both close here without a further message.
                if (this.SelectFile())
                {
                    // Reads the file whose name SelectFile has just stored; a read failure shows
                    // an error and closes.
                    if (!userParameterModelInstance.ReadUserParameterFile()) 
                    {
                        ShowErrorMessageBox(LanguageXmlSettings.getValue("userParameterFileReadError"));
                        CloseAction();
                        return;
                    }
                }
                else
                {
                    CloseAction();
                    return;
                }
            }
        }

        private void CloseAction()
        {
            var con = new CloseWindowNotification();
            // The empty callback ignores any answer the view returns.
            this.closeRequest_.Raise(con, CloseWindowConfirmation =>
            {

            });
        }

        /// <summary>
        /// 終了時に独自の処理を実施オーバーライド
        /// </summary>
        protected override void OnUninitialize(object parameter)
        {
            //アプリケーション構成情報保存
            userParameterModelInstance.SaveAppconfig();
            // The personal configuration is saved before the base class runs its own
            // uninitialization.
            base.OnUninitialize(parameter);
        }

        /// <summary>
        /// Instanceのプロパティ変更を通知
        /// </summary>
        private void UserParameterModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // CreateDate has no property of the same name here, so it is passed on as the two
            // properties built from it; every other name is forwarded unchanged, which refreshes
            // bindings only where it matches a view-model property such as SerialNumberText,
            // VersionText or IsDirty.
            if (e.PropertyName == CREATE_DATE_PROPERTY)
            {
                RaisePropertyChanged(() => DisplayCreateDate);
                RaisePropertyChanged(() => SelectedDate);
            }
            else
                RaisePropertyChanged(e.PropertyName);
        }
        #endregion

        /// <summary>
        /// ファイル選択する処理
        /// </summary>
        /// <returns>true:OK、false:NG</returns>
        public bool SelectFile()
        {
            SelectOpenFileNotification con = new SelectOpenFileNotification();

            con.Filter = LanguageXmlSettings.getValue("userParameterFileFilter");
            con.RestoreDirectory = true;
            // Starts in the directory stored under "currentdirectory", which Save As also updates.
            con.InitialDirectory = Settings.GetValue("currentdirectory").ToString();
            selectFileDialogRequest_.Raise(con, n => { });
            if (!con.Confirmed)
                return false;
            // The file name and stored directory are updated before the file is checked, so a
            // rejected file still becomes the model's file name and sets the next starting
            // directory.
            UserParameterFileName = con.FileName;

            Settings.SetValue("currentdirectory", Path.GetDirectoryName(UserParameterFileName), true);

            if (!userParameterModelInstance.CheckUserParameterFile())
            {
                // The file name is appended to the translated message, so the box shows which file
                // was rejected.
                ShowErrorMessageBox(LanguageXmlSettings.getValue("commonNonUserParameterFileError") + UserParameterFileName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// エラーメッセージを表示する処理
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        private void ShowErrorMessageBox(string message)
        {
            ShowMessageCustumNotification con = new ShowMessageCustumNotification();

            con.Message = message;
            con.ButtonStyle = System.Windows.MessageBoxButton.OK;
            con.IconStyle = MessageBoxImage.Error;

            showMessageRequest_.Raise(con, n => { });
        }

        /// <summary>
        /// シリアル番号、作成日、バージョンの値のチェック
        /// </summary>
        /// <returns>チェック結果</returns>
        private bool CheckAllUserParameter()
        {
            // Values come from the view rather than from the bound properties, so text never
            // committed by Enter or focus loss is still checked.
            UserParameterConfirmation con = new UserParameterConfirmation();
            getUserParameterRequest_.Raise(con, n => { });
            
            SerialNumberText = con.SerialNumber;
            // The setter only stores the value when the model check accepts it and has already
            // shown the error message otherwise, so the save stops when that check rejects the
            // typed text; a valid number in a shorter layout (for example "AB123") is saved in its
            // converted form ("AAB00123").
            string serialNumber;
            string serialNumberKey;
            // Running the model check again is how this method learns whether the setter accepted
            // the text, since the setter reports only through the message box and ErrorFlg.
            if (!userParameterModelInstance.CheckSerialNumber(con.SerialNumber, out serialNumber, out serialNumberKey))
                return false;

            // A rejected date leaves the model date unchanged and the setter has already shown the
            // error, so the save stops when the model check rejects the typed text; a valid date in
            // another layout (for example "2024/1/5") is saved as YYYY/MM/DD.
            DisplayCreateDate = con.CreateDate;
            DateTime createDate;
            string createDateKey;
            if (!userParameterModelInstance.CheckCreateDate(con.CreateDate, out createDate, out createDateKey))
                return false;

            // After the setter runs, VersionText holds the typed text if accepted or the earlier
            // value if rejected; both strings are parsed as doubles in the current culture and
            // compared, so typed "1.10" stored as "1.10" gives 1.1 on both sides and passes, while
            // "abc" fails at the first parse.
            VersionText = con.Version;
            {
                double VersionText_tmp;
                if (!Double.TryParse(VersionText, out VersionText_tmp))
                    return false;

                double Version_tmp;
                if (!Double.TryParse( con.Version, out Version_tmp))
                    return false;
                if (VersionText_tmp != Version_tmp)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// INIファイル読み込み
        /// </summary>
        /// <param name="filePath">INIファイルフルパス</param>
        /// <returns>true:正常 false:失敗</returns>
        public bool ReadSettingFile(string filePath)
        {
            // The model overload taking a path returns 0 on success; any other value shows the
            // setting file error and makes this return false.
            bool result = true;

            // 設定ファイル読み込み
            if (userParameterModelInstance.ReadSettingFile(filePath) == 0)
            {
                // 個人設定ファイル読み込み
                userParameterModelInstance.LoadAppconfig();
                // On success the personal configuration is also loaded, as on the confirmed path
                // in OnInitialize.
                result = true;
            }
            else
            {
                ShowErrorMessageBox(LanguageXmlSettings.getValue("commonControlSettingFileError"));
                result = false;
            }          
            
            return result;
        }

        /// <summary>
        /// Indexデータファイル出力
        /// </summary>
        /// <param name="filePath">Indexデータファイルフルパス</param>
        public void WriteCorrectionData(string filePath, bool isAppend = false)
        {
            // Passes straight to the model's save; isAppend defaults to false, the same value both
            // Save commands use.
            userParameterModelInstance.SaveUserParameterFile(filePath, isAppend);
        }

        /// <summary>
        /// Indexデータ読み込み
        /// </summary>
        /// <param name="filePath">Indexデータファルフルパス</param>
        /// <returns>true:正常 false:失敗</returns>
        public bool ReadCorrectionData(string filePath)
        {
            bool ret = true;

            // Sets the model's file name before checking, so the name stays set even when the
            // check fails; unlike SelectFile, no message is shown and the stored directory is not
            // touched.
            UserParameterFileName = filePath;

            ret = userParameterModelInstance.CheckUserParameterFile();

            if (ret == false)
            {
                return ret;
            }
            else
            {
                // The model's read result is returned only when the file has passed the check.
                return userParameterModelInstance.ReadUserParameterFile();
            }
        }

        /// <summary>
        /// デバイスから設定を読み込む
        /// </summary>
        /// <param name="correctionRange"></param>
        /// <param name="scaleResolution"></param>
        /// <param name="startPointOffset"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool CorrectionDataReadDevice(out int correctionRange, out int scaleResolution, out int startPointOffset ,out string message)
        {
            message = "";
            
            // The model supplies all four out values; ReadDeviceExecute treats the same message
            // output as a language key.
            return userParameterModelInstance.UserParameterReadDevice(out correctionRange, out scaleResolution, out startPointOffset, out message);
        }

        /// <summary>
        /// デバイスに設定を書き込む（円盤）
        /// </summary>
        /// <param name="messege"></param>
        /// <returns></returns>
        public bool CorrectionDataWriteDeviceForDisc(bool absDataWriteFlg, out string messege)
        {
            messege = "";
            // Passes the disc write and absDataWriteFlg straight to the model and returns its
            // result and message.
            return userParameterModelInstance.UserParameterWriteDeviceForDisc(absDataWriteFlg, out messege);
        }

        /// <summary>
        /// デバイスに設定を書き込む（直動）
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="messege"></param>
        /// <returns></returns>
        public bool CorrectionDataWriteDeviceForLinear(UserParameterWriteConditionForLinear condition, out string messege)
        {
            messege = "";
            // Passes the linear write condition straight to the model and returns its result and
            // message.
            return userParameterModelInstance.UserParameterWriteDeviceForLinear(condition, out messege);
        }

        /// <summary>
        /// Uses the same model check as the SerialNumberText setter, but a failure only returns
        /// false: no message box is shown and ErrorFlg is left alone.
        /// </summary>
        public bool UpdateSerialNumber(string serialNumber)
        {
            string isOk;
            string serialNumberOut;

            if (!userParameterModelInstance.CheckSerialNumber(serialNumber, out serialNumberOut, out isOk))
            {              
                return false;
            }

            // Stores the model's converted form, as the setter does.
            userParameterModelInstance.SerialNumberText = serialNumberOut;
            return true;
        }

        /// <summary>
        /// NEW_MODE is the zero value and so the default for StartMode; OnInitialize tests only for
        /// FILE_MODE.
        /// </summary>
        public enum START_MODE
        {
            NEW_MODE,
            FILE_MODE
        }
    }
}

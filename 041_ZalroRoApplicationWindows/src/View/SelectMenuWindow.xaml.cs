/*
 * Reads a device's parameter memory over USB from a selection menu and hands the result to a new
 * parameter-setting window. In the parameter edit mode, the read button checks that no other
 * editing window is busy and that the USB link is open. It then builds a read task whose memory
 * ranges come from that window's grid items and starts the task behind a progress window. The
 * task's status events fill a shared address-to-value dictionary, convert long values into grid
 * cell values, and queue progress updates through the dispatcher. Out-of-range values are
 * collected per grid item, and the first batch that contains one pauses the read to ask whether to
 * continue. A normal stop applies motor and filter checks, reports invalid values, shows the
 * parameter window and closes this menu, while a connection error clears the read state and
 * re-enables the menu.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Common.Config;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Resource;
using ZalroRo.Service;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.DeviceValue;
using ZalroRo.DeviceControlTask;
using System.IO;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.SystemCommon;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Xml;
using DataGridItem = ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem;

namespace ZalroRo.Application.Windows.View
{
    using Usb = ZalroRo.Application.Usb.Usb;

    /// <summary>
    /// SelectMenuWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectMenuWindow : ZalroRo.Common.Mvvm.View.WindowBase
    {
        #region フィールド
        private const string ABSOLUTE_HIDDEN_CONTENT = "128";           // Visiblityを隠すコンテンツ数値
        /// <summary>
        /// Appended to a choice caption when the raw value is at or above the item's signal logic
        /// boundary, after the boundary has been subtracted.
        /// </summary>
        private const string SUFFIX_NEGATIVE = "*";
        /// <summary>
        /// Used, together with INIT_RUSH_INTERVAL, only when reading the user settings file in
        /// CreateReadParameterTask throws; both intervals are then reset together.
        /// </summary>
        private const int INIT_QUIET_INTERVAL = 30;               // quiet_interval値初期値
        private const int INIT_RUSH_INTERVAL = 150;               // rush_interval値初期値
        private const int UNSETUP_MOTOR = 0;
        /// <summary>
        /// Requested after all grid addresses as a Word value; ReadTaskStopped copies its received
        /// value into the parameter window's filter selection.
        /// </summary>
        private const string FBFILTER_DEVICE_ADDRESS = "R7518";   // FBフィルタ設定機械デバイスアドレス

        /// <summary>
        /// These localized texts are looked up from the language file when the window instance is
        /// constructed.
        /// </summary>
        private readonly string DIALOG_TITLE = LanguageXmlSettings.getValue("commonDialogTitle"); // ダイアログタイトルメッセージ
        private readonly string SEND_UNSETUP_MOTOR_MESSAGE = LanguageXmlSettings.getValue("parameterSettingSendUnsetupMotor");
        private readonly string USB_ACCESS_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError"); // デバイスアクセスエラーメッセージ
        private readonly string RECEIVE_UNSETUP_MOTOR_MESSAGE = LanguageXmlSettings.getValue("parameterSettingReceiveUnsetupMotor"); 
        private readonly string RECEIVE_PARAMETER_DIFFERENCE_MESSAGE = LanguageXmlSettings.getValue("parameterSettingReceivedParameterDifference");
        private readonly string CANT_CHANGE_SELECTION_MESSAGE = LanguageXmlSettings.getValue("parameterSettingCantChangeSelection");
        private readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError"); // 装置情報取得時にエラーメッセージ（異シリーズ）
        /// <summary>
        /// exclusiveCheck picks among these messages when the matching editing window reports an
        /// unsafe state.
        /// </summary>
        private readonly string CANT_RECEIVE_PARAMETER = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Paramter");
        private readonly string CANT_RECEIVE_PROGRAM = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Program");
        private readonly string CANT_RECEIVE_INDIRECT = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Indirect");
        private readonly string CANT_RECEIVE_FREECURVE = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Freecurve");
        private readonly string CANT_RECEIVE_BULKDATA = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Bulkdata");
        private readonly string CANT_RECEIVE_AUTO_TUNING = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Autotuning");

        /// <summary>
        /// Shared USB object fetched in the constructor; usbReOpen checks its open state and
        /// ReadTaskStopped asks it for the motor number.
        /// </summary>
        private Usb usb;
        /// <summary>
        /// Holds every received address and value from both word and long batches. Its Count drives
        /// the progress bar, and ReadTaskStopped reads the filter value from it. Dictionary.Add
        /// throws on an address already present, so ResetReadMembar clears it between reads.
        /// </summary>
        private Dictionary<string, int> recievedDataList = new Dictionary<string, int>();
        /// <summary>
        /// Created for each read and closed either by ReadTaskStopped or by ConnectionError.
        /// </summary>
        private ProgressReportWindow progress;
        /// <summary>
        /// Created by CreateReadParameterTask before the task exists. The status handlers write
        /// into its data set, and it is shown when the read finishes.
        /// </summary>
        private ParameterSettingWindow paramsWin;
        /// <summary>
        /// Number of memory ranges requested, counted up in CreateReadParameterTask and used as the
        /// progress denominator. ResetReadMembar sets it back to zero so a later read does not add
        /// onto the old count.
        /// </summary>
        private int totalReceivedParameterNum = 0;

        // パラメータ取得時のエラーを格納するためのディクショナリ
        private Dictionary<DataGridItem, string> errorItemDic = new Dictionary<DataGridItem, string>();
        /// <summary>
        /// Set when the device reports motor number zero; copied into the parameter window after it
        /// is shown.
        /// </summary>
        private bool unsetupMotorFlg = false;
        
        /// <summary>
        /// IReadParameterTaskインスタンス
        /// </summary>
        public IReadParameterTask ReadParameterTask { get { return readParameterTask_; } }
        /// <summary>
        /// Replaced on each read; the long status handler calls Suspend, Start and Stop on it.
        /// </summary>
        protected IReadParameterTask readParameterTask_;
        /// <summary>
        /// Key for this window's WindowManager entry; it starts at -1 and nothing shown here
        /// changes it.
        /// </summary>
        protected int serialNumber_ = -1;

        /// <summary>
        /// Win32 MessageBox style flags and the IDYES return code, combined by
        /// ShowTaskModalMessage. IDYES is 6, the same number as MessageBoxResult.Yes, so
        /// LongStatusRecieved can compare the native result against (int)MessageBoxResult.Yes.
        /// </summary>
        protected const uint MB_OK = 0x00000000;
        protected const uint MB_YESNO = 0x00000004;
        protected const int IDYES = 6;
        protected const uint MB_ICONERROR = 0x00000010;
        protected const uint MB_ICONWARNING = 0x00000030;
        /// <summary>
        /// Makes the native box modal to the calling thread's top-level windows even though no
        /// owner handle is passed.
        /// </summary>
        protected const uint MB_TASKMODAL = 0x00002000;

        // デバイスからパラメータを受信した時に、
        // 設定できない時に出すメッセージ
        private readonly string DIALOG_RECEIVE_DATA_OUT_OF_RANGE = LanguageXmlSettings.getValue("commonReceiveDataOutofRange");
        private readonly string DIALOG_INIT_VAL_SET_SETTING_VAL = LanguageXmlSettings.getValue("commonInitValSetSettingVal");

        #endregion

        /// <summary>
        /// Native message box, called with a null owner so it can be shown without a WPF owner
        /// window.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        private static extern int MessageBoxW(IntPtr hWnd, String lpText, String lpCaption, uint uType);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectMenuWindow()
        {
            InitializeComponent();
            // The USB object is obtained once here, and the read button checks it before every
            // read.
            this.usb = Usb.GetUsbObjet();
        }

        /// <summary>
        /// デバイスより次の起動を行うボタンのクリックイベントです。
        /// </summary>
        private void readFromDeviceValueButton_Click(object sender, RoutedEventArgs e)
        {
            // 装置情報 読込
            SelectMenuViewModel viewModel = this.DataContext as SelectMenuViewModel;

            #region 協調動作
            // 協調の場合はモデルに委譲
            if(viewModel.StartMode != SelectMenuViewModel.START_MODE.PARAMETER_EDIT_MODE)
            {
                // Modes other than parameter edit hand the whole read to the view model and skip
                // everything below.
                viewModel.ReadFromDeviceValueExecute();
                return;
            }
            #endregion

            #region 通常動作
            // 通常の場合はBeforParameterWindow.csのdeviceRunButton_Clickを参考に行う
            {
                // 排他をチェック
                //受信：1 送信：0
                String msg_exclusiveCheck = exclusiveCheck(1);
                // A non-empty string names the editing window that blocks a receive; the read ends
                // here before any USB access.
                if (!String.IsNullOrEmpty(msg_exclusiveCheck))
                {
                    MessageBox.Show(msg_exclusiveCheck, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // usbReOpen shows its own error dialog, so a silent return is enough here.
                if (!this.usbReOpen())
                {
                    return;
                }

                // デバイス通信中変数をTRUEに設定
                SetCommunicationState();
                // Errors and the out-of-range flag are reset for each read, so each read asks its
                // question at most once and reports only its own invalid values.
                errorItemDic.Clear();
                OutRangeRead = false;

                // 読込処理
                readParameterTask_ = CreateReadParameterTask(viewModel.Connection);

                // Handlers are attached before Start so no event is missed. ResetReadMembar later
                // detaches the connection error, long status and stop handlers.
                readParameterTask_.WordStatusRecieved += WordStatusRecieved;
                readParameterTask_.LongStatusRecieved += LongStatusRecieved;
                readParameterTask_.TaskStopped += ReadTaskStopped;
                readParameterTask_.ConnectionError += ConnectionError;

                // The progress window starts at zero and is owned by this menu; the status
                // handlers advance it.
                progress = new ProgressReportWindow(this, Visibility.Collapsed);
                progress.ProgressMessagge = "";
                progress.Value = 0;
                progress.Show();
                // The menu stays disabled during the read. ConnectionError re-enables it, while a
                // normal stop closes it instead.
                this.IsEnabled = false; 
                // Start returns without waiting; all further work happens in the event handlers.
                readParameterTask_.Start();
            }
            #endregion
        }

        /// <summary>
        /// 読込処理ワードステータス受信(long_only_flg:0)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void WordStatusRecieved(object sender, StatusRecievedEventArgs<short> args)
        {
            // Each status value is paired with the address at the same index of the address list.
            for (int i = 0; i < args.statusList.Count; i++)
            {
                string address = args.addressList[i].Address;
                int status = args.statusList[i];

                recievedDataList.Add(address, status);
            }

            // Counts are copied to locals before queuing, so the deferred update uses this batch's
            // numbers. Example: 45 of 90 received with a progress maximum of 100 gives 45 * 100 /
            // 90 = 50. The total includes the filter address, so it is at least 1 after
            // CreateReadParameterTask.
            int recievedParameterNum = recievedDataList.Count;
            int totalParameterNum = totalReceivedParameterNum;
            // BeginInvoke queues the update on the UI thread without blocking the caller.
            base.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.progress.Value = (recievedParameterNum * this.progress.Maximum) / totalParameterNum;
            }), null);
        }

        /// <summary>
        /// メッセージ表示
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        protected int ShowTaskModalMessage(string message, string title, uint status)
        {
            // Passes a null owner, adds MB_TASKMODAL to the caller's button and icon flags, and
            // returns the native button code, for example IDYES (6) for Yes.
            return MessageBoxW(IntPtr.Zero, message, title, MB_TASKMODAL | status);
        }
        /// <summary>
        /// The window argument is not used. The message text comes from the language file by key,
        /// and the title is the software name.
        /// </summary>
        protected static int ShowTaskModalMessage(Window window, string messageKey, uint status)
        {
            string message = LanguageXmlSettings.getValue(messageKey);

            // オーナースレッドではないメッセージボックスから呼ばれた場合は window が取得できない
            return MessageBoxW(IntPtr.Zero, message, VPH_COMMON_DIALOGTITLE, MB_TASKMODAL | status);
        }
        /// <summary>
        /// Static field, so its value is set before any call to the static overload.
        /// </summary>
        private static readonly string VPH_COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("softwereNameInfomation");

        /// <summary>
        /// Shows one error dialog that lists every item collected during the read; an empty
        /// dictionary shows nothing.
        /// </summary>
        private void InputInvalidDataMessage(Dictionary<DataGridItem, string> errorItemDic)
        {
            if (errorItemDic.Count <= 0)
            {
                return;
            }

            // 範囲外読み込み時に表示するメッセージを作成
            string errMessage = DIALOG_RECEIVE_DATA_OUT_OF_RANGE;
            foreach (var pair in errorItemDic)
            {
                // Each entry adds the item's error property name for the stored raw value,
                // followed by "/"; GetErrorDetailMessage then splits and trims these separators.
                errMessage += pair.Key.GetErrorPropertyName(pair.Value) + "/";
            }
            // Line breaks are applied before the closing question text is appended.
            errMessage = GetErrorDetailMessage(errMessage);
            // 初期値と合わせるか表示する
            errMessage += DIALOG_INIT_VAL_SET_SETTING_VAL;

            // 範囲外読み込み時のエラー表示
            ShowTaskModalMessage(errMessage, DIALOG_TITLE, MB_ICONERROR);
        }
        
        // 10個ごとにデータ名を区切って表示する
        private string GetErrorDetailMessage(string message)
        {
            // Walks the slashes from left to right, turns every tenth one into a line break, and
            // drops a slash that is the last character. Example: "A/B/C/" becomes "A/B/C". With
            // twelve names, the tenth slash becomes "\r\n" and the trailing twelfth is removed,
            // giving ten names on the first line and two on the second.
            string errorMessage = message;

            int slashCount = 0;
            int slashIndex = 0;

            while (true)
            {
                slashIndex = errorMessage.IndexOf("/", slashIndex);
                if (slashIndex == -1)
                {
                    break;
                }

                slashCount++;
                // If the tenth slash is also the end of the text, it is removed rather than
                // replaced, so no trailing break is left.
                if (slashCount % 10 == 0)
                {
                    // ループの最後
                    if (slashIndex == errorMessage.Length - 1)
                    {
                        errorMessage = errorMessage.Remove(slashIndex, 1);
                        break;
                    }

                    errorMessage = errorMessage.Remove(slashIndex, 1);
                    // After the insertion, slashIndex points at "\r"; the increment below moves
                    // past it, and the next IndexOf skips the "\n".
                    errorMessage = errorMessage.Insert(slashIndex, "\r\n");
                }
                // ループの最後
                else if (slashIndex == errorMessage.Length - 1)
                {
                    errorMessage = errorMessage.Remove(slashIndex, 1);
                    break;
                }

                // Searching resumes one character after the current slash, so the same slash is
                // never counted twice.
                slashIndex++;
            }

            return errorMessage;
        }
        /// <summary>
        /// 読込処理ロングステータス受信(long_only_flg:1)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void LongStatusRecieved(object sender, StatusRecievedEventArgs<int> args)
        {
            // longStatusList holds only this batch, so grid conversion below runs just for the
            // addresses received now, while recievedDataList keeps everything received.
            Dictionary<string, int> longStatusList = new Dictionary<string, int>();
            // This is the data set of the parameter window created for the current read.
            ParameterSettingDataSet dataSet = this.paramsWin.GetDataSet() as ParameterSettingDataSet;

            for (int i = 0; i < args.statusList.Count; i++)
            {
                string address = args.addressList[i].Address;
                int status = args.statusList[i];

                recievedDataList.Add(address, status);
                longStatusList.Add(address, status);
            }            
            int recievedParameterNum = recievedDataList.Count;
            int totalParameterNum = totalReceivedParameterNum;
            base.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.progress.Value = (recievedParameterNum * this.progress.Maximum) / totalParameterNum;
            }), null);

            // デバイスアドレスごとにValue設定を行う
            foreach (var pair in longStatusList)
            {
                // デバイスからデータを受け取る
                int startStatus;
                // Addresses are compared by their number without the first character, for example
                // "R7518" gives 7518; a key that does not parse leaves 0.
                int.TryParse(pair.Key.Substring(1), out startStatus);

                // デバイスアドレスが一致したらデータの設定を行う
                for (int j = 0; j < dataSet.DataGridItemList.Count; j++)
                {
                    // グリッド側からデータを受け取る
                    int startPos;
                    // Grid device numbers are reduced the same way, so a received address matches
                    // an item by number alone.
                    int.TryParse(dataSet.DataGridItemList[j].DeviceNo.Substring(1), out startPos);

                    // デバイスアドレスが一致したらリードデバイス値の値を取得する
                    if (startPos == startStatus)
                    {
                        // Only the first matching index is passed. The converter itself walks over
                        // the following items with the same address, which is why the loop breaks
                        // after this call.
                        ConvertDeviceDataToGridData(dataSet.DataGridItemList, pair, j, errorItemDic);
                        
                        // errorItemDic accumulates across batches. Once OutRangeRead is set, later
                        // errors are only collected and are listed after the read ends.
                        if (errorItemDic.Count > 0
                            && !OutRangeRead    // 2回目以降はダイアログを表示しない
                            )
                        {
                            OutRangeRead = true;

                            // 設定できない値を読み込んだ場合は継続するかを確認する
                            readParameterTask_.Suspend();

                            // The question runs on the UI thread at Background priority while the
                            // task stays suspended; this handler returns without waiting for the
                            // answer.
                            base.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                var answer = MessageBoxResult.Yes;

                                // 継続しない場合は変えた情報をクリアする
                                string message = "commonReceiveDataOutofRangeContinueQuestion";
                                // The native return code is compared with 6, the value shared by
                                // MessageBoxResult.Yes and IDYES.
                                if ((int)MessageBoxResult.Yes != ShowTaskModalMessage(this, message, MB_YESNO | MB_ICONWARNING))
                                {
                                    // Declining discards the collected errors, so ReadTaskStopped
                                    // shows no invalid-value list afterward.
                                    errorItemDic.Clear();
                                    answer = MessageBoxResult.No;
                                }
                                // 継続する場合は再開する
                                if (answer == MessageBoxResult.Yes)
                                {
                                    // Start resumes the task that was suspended above.
                                    readParameterTask_.Start();
                                }
                                else
                                {
                                    // 読み込みを終了する場合はウィンドウを閉じる前に終了メッセージを表示する
                                    readParameterTask_.Stop();

                                    message = "commonStopedReceiveParameterData";
                                    ShowTaskModalMessage(this, message, MB_ICONERROR);
                                }
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                        
                        // Each received value is applied from the first grid index that matches
                        // its number.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 読込処理通信エラー発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ConnectionError(object sender, ConnectionErrorEventArgs args)
        {
            //プロパティで中断/続行を設定する
            args.Stop = true;  

            // Handlers are detached and the received state is cleared before the UI work is
            // queued.
            ResetReadMembar();

            // On this path the menu is re-enabled and stays open, unlike after a normal stop, so
            // the user can start another read.
            base.Dispatcher.BeginInvoke((Action)(() =>
            {
                //進捗状況ダイアログを閉じる
                this.progress.Close();

                //ダイアログを表示する
                MessageBox.Show(this.USB_ACCESS_ERROR, this.DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                // デバイス通信中変数をFALSEに設定
                ReleaseCommunicationState();
                this.IsEnabled = true;
            }), null);
        }

        /// <summary>
        /// 読込処理停止イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadTaskStopped(object sender, TaskStoppedEventArgs e)
        {
            // All stop handling runs on the UI thread because it shows dialogs and windows and
            // changes the parameter window.
            base.Dispatcher.BeginInvoke((Action)(() =>
            {
                ParameterSettingDataSet parameterSettingDataSet = this.paramsWin.GetDataSet() as ParameterSettingDataSet;
                // TaskStoppedからbaseを呼ぶとIsDirtyフラグをリセットしてしまうので、
                // ここでTrueにしておく。
                parameterSettingDataSet.IsDirty = true;

                // Every grid item is registered with the parameter window's global settings using
                // the values just received.
                foreach (ParameterSettingDataSet.DataGridItem item in parameterSettingDataSet.DataGridItemList)
                {
                    //モーター・エンコーダー・ポジション番号に値都市をよみこませた状態で登録しておく。
                    this.paramsWin.setGlobalVariableSettings(item, true);
                }

                //モーング/エンコーダー情報を更新する
                this.paramsWin.LoadParameterNameFromDevice();
                
                // 機械番号が0の場合は receive_unsetup_motor_message メッセージを表示して遷移
                // 機械番号が0以外でデバイスから情報を取得した結果設定した機械番号と一致しない場合は 
                // パラメーター真理値確認で指示、機械パラメーター設定で機械番号フレーム変更を実行
                if (usb.GetMotorNo(Usb.AccessModeCheck.NOCHECK) != 0)
                {
                    // A nonzero motor number clears the unset flag; the received motor and encoder
                    // parameters are then checked against the current selection.
                    this.unsetupMotorFlg = false;
                    // デバイスから受け取った機械番号が、設定した機械番号と一致するか確認
                    if (!this.paramsWin.CheckMotorEncoderParameters())
                    {
                        // Choosing Yes reselects the motor on the parameter window and updates the
                        // global motor and encoder values. Choosing No keeps the current
                        // selection.
                        MessageBoxResult result = MessageBox.Show(RECEIVE_PARAMETER_DIFFERENCE_MESSAGE,
                            DIALOG_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Any exception from reselection or from updating the global values is
                            // shown as a USB access error instead of leaving the dispatcher
                            // callback.
                            try
                            {
                                //機械設定を再選択
                                if (!this.paramsWin.DeviceMotorReSelect())
                                {
                                    MessageBox.Show(CANT_CHANGE_SELECTION_MESSAGE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                                //グローバル情報を選択したモーター・エンコーダー・ポジション番号に変更する
                                this.paramsWin.UpdateGlobalMotorEncoderParameters();
                            }
                            catch
                            {
                                ShowTaskModalMessage(this.USB_ACCESS_ERROR, DIALOG_TITLE, MB_ICONERROR);
                            }
                        }
                    }
                }
                else
                {
                    // 機械未設定のメッセージを表示
                    MessageBox.Show(RECEIVE_UNSETUP_MOTOR_MESSAGE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Motor number zero only shows a warning; the read result is still opened in
                    // the parameter window.
                    this.unsetupMotorFlg = true;
                }

                // The filter address is absent if no value arrived for it, and then the window
                // keeps its current filter selection.
                if (recievedDataList.ContainsKey(FBFILTER_DEVICE_ADDRESS))
                {
                    int value = recievedDataList[FBFILTER_DEVICE_ADDRESS];
                    this.paramsWin.FBFilterSettingSelection = value;
                }

                // ResetReadMembar must run after the filter value is read, because it clears
                // recievedDataList.
                ResetReadMembar();

                // Invalid values are reported before the parameter window appears, unless the user
                // declined to continue, which emptied the dictionary.
                if (errorItemDic.Count > 0)
                {
                    InputInvalidDataMessage(errorItemDic);
                }

                // The parameter window is shown before this menu closes, and unsetupMotorFlg_ is
                // assigned right after Show.
                paramsWin.Show();
                paramsWin.unsetupMotorFlg_ = unsetupMotorFlg;

                //デバイスとの通信評価
                ReleaseCommunicationState();
             
                this.progress.Close();
                // Closing the menu ends the read flow; the parameter window stays open.
                this.Close();

            }), null);
        }

        /// <summary>
        /// 読込処理インスタンス作成
        /// </summary>
        /// <returns></returns>
        private IReadParameterTask CreateReadParameterTask(ConnectingDevice connection)
        {
            // The parameter window is built first because its grid items decide which device
            // addresses are read.
            paramsWin = new ParameterSettingWindow(connection, false, false, false, false, false);
            ParameterSettingDataSet dataSet = this.paramsWin.GetDataSet() as ParameterSettingDataSet;

            // IProvideUnitServiceインスタンスを作成
            IProvideUnitService unitSetting
                = ServiceFactory.Instance.GetService<IProvideUnitService>(connection);

            // ※メモリ情報生成処理
            List<MemoryRange> memoryList = new List<MemoryRange>();
            // An address is skipped only if it equals the previous item's address, so duplicates
            // are merged only when adjacent. Example: R100, R100, R102 gives two ranges and adds 2
            // to the count.
            string tempDeviceNo = "";
            for (int i = 0; i < dataSet.DataGridItemList.Count; i++)
            {
                ParameterSettingDataSet.DataGridItem item = dataSet.DataGridItemList[i];

                string DeviceNo = item.DeviceNo;

                // 同じデバイスアドレスの時は生成しない
                if (DeviceNo == tempDeviceNo)
                {
                    continue;
                }

                // MemoryRange生成
                MemoryRange range 
                    = new MemoryRange(new DeviceAddress(DeviceNo), DeviceValueTypes.LongWordSigned);
                // Every grid address is requested as a signed long word, which LongStatusRecieved
                // later matches back to grid items.
                memoryList.Add(range);
                tempDeviceNo = item.DeviceNo;

                totalReceivedParameterNum++;
            }

            // FBフィルタ設定
            MemoryRange FBFilterRange
                    = new MemoryRange(new DeviceAddress(FBFILTER_DEVICE_ADDRESS), DeviceValueTypes.Word);
            // The filter range is added last, as a Word, and is counted too, so the total is the
            // number of grid ranges plus one.
            memoryList.Add(FBFilterRange);
            totalReceivedParameterNum++;
            IReadParameterService devicePositionService 
                = ServiceFactory.Instance.GetService<IReadParameterService>(connection);

            // ユーザー設定を読み込む
            int quietInterval = 0;
            int rushInterval = 0;
            // Any exception during path lookup, file loading or parsing falls into the catch and
            // sets both intervals to their defaults.
            try
            {
                // ユーザー設定ファイルのパスを取得する
                string serise = ResourceUtility.MOTORCLS_ALL;
                GlobalVariableSet globalVariableSet = GlobalVariableSet.Instance;
                string serialNo = string.Empty;
                // The series name is used only when it is stored as a string; otherwise an empty
                // value goes into the file name.
                if (globalVariableSet.Contains(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) &&
                    globalVariableSet.GetValueType(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) == typeof(string))
                {
                    serialNo = globalVariableSet.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
                }
                string baseName = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, 
                                                            serialNo,
                                                            ResourceUtility.FUNCTION_AUTO, 
                                                            ResourceUtility.FileType.GUI_EditParameter, 
                                                            serise, 
                                                            string.Empty, 
                                                            true);
                string userFileDivision = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(
                                                                    GlobalVariableSet.getDataVersion());
                string userPath = Path.Combine(userFileDivision, baseName);
                System.Xml.XmlDocument userData = XmlDocuments.GetXmlDocument(userPath);

                // Every communication_speed element is read, so a later one overrides an earlier
                // one. If no such element exists, both intervals stay 0 and no default is applied.
                var TagNameList = userData.GetElementsByTagName("communication_speed");

                foreach (System.Xml.XmlNode node in TagNameList)
                {
                    System.Xml.XmlAttributeCollection atts = node.Attributes;
                    CommandsItem cItem = new CommandsItem();
                    foreach (System.Xml.XmlAttribute attribute in atts)
                    {
                        if (attribute.Name == "quiet_interval")
                        {
                            // int.Parse throws on non-numeric text, which sends both intervals to
                            // their defaults.
                            quietInterval = int.Parse(LanguageXmlSettings.getTranslatedValue(attribute));
                        }
                        else if (attribute.Name == "rush_interval")
                        {
                            rushInterval = int.Parse(LanguageXmlSettings.getTranslatedValue(attribute));
                        }
                    }
                }

            }
            catch(Exception)
            {
                // 失敗した場合は初期値を入れておく
                quietInterval = INIT_QUIET_INTERVAL;
                rushInterval = INIT_RUSH_INTERVAL;

            }
            
            // The task receives both intervals, the number of ranges, the unit memory from the
            // unit service, and the range list.
            return devicePositionService.CreateTask(
                quietInterval,
                rushInterval,
                memoryList.Count,   // 要求ステータス数の間隔
                unitSetting.CreateUnitMemory(),
                memoryList
                );
        }

        /// <summary>
        /// 受信装置値をグリッド値に変換する
        /// </summary>
        private void ConvertDeviceDataToGridData(List<ParameterSettingDataSet.DataGridItem> ParameterItemList,
                                                KeyValuePair<string,int> pair,
                                                int firstIndex,
                                                Dictionary<DataGridItem, string> errorItemDic)
        {
            double converseValue = 0;

            DataGridItem firstItem = ParameterItemList[firstIndex];

            string DataBuffer = "";

            // Both positions must be nonzero to split the value across consecutive items sharing
            // this address; if either is zero, the whole value goes to the first item alone.
            int StartPos = firstItem.StartPos;
            int EndPos = firstItem.EndPos;
            if ((StartPos !=0) && (EndPos != 0))
            {
                int DataGridItemCounter = 0; // カウンター、最終項目までの増やす
                string currentData = firstItem.DeviceNo; // カレントデータ
                string nextData = currentData; // 次のデータ
                // loop
                do
                {
                    // Runs over consecutive items while the next item's address equals the first
                    // one's. Example: indexes 4 to 6 at R200 and index 7 at R202 handle 4, 5 and
                    // 6, then stop.
                    DataGridItem item = ParameterItemList[firstIndex + DataGridItemCounter];

                    // The raw value is passed as decimal text together with each item's own start
                    // and end positions.
                    int resolutValue = StringManipulations.ResolutValue(pair.Value.ToString(), item.StartPos, item.EndPos);
                    // Candidate not empty
                    if (!string.IsNullOrEmpty(item.Candidate))
                    {
                        // The signal logic is set only when a boundary is configured.
                        if (item.SignalLogicBoundary != 0) // SignalLogicBoundary is not 0
                        {
                            item.SetSignalLogic(resolutValue);
                        }

                        // Values at or above a nonzero boundary are shifted down and marked.
                        // Example: boundary 100 and raw 103 gives the caption for 3 plus "*". If
                        // that lookup fails, the value becomes "*" alone.
                        if (resolutValue >= item.SignalLogicBoundary &&(item.SignalLogicBoundary != 0))
                        {
                            item.Value = GetCoiceItem(item, resolutValue - item.SignalLogicBoundary, errorItemDic) + SUFFIX_NEGATIVE;
                        }
                        else
                        {
                            // Below the boundary, a failed lookup returns "" and leaves the item's
                            // existing value.
                            DataBuffer = GetCoiceItem(item, resolutValue,errorItemDic);
                            if (DataBuffer != "")
                            {
                                item.Value = DataBuffer;
                            }
                        }
                    }
                    else// Candidate is empty
                    {
                        if (!string.IsNullOrEmpty(item.Precision))
                        {
                            double doubleValue = 0;
                            // An unparsable precision ends the whole conversion, leaving later
                            // items with the same address unconverted.
                            if (!double.TryParse(item.Precision, out doubleValue))
                            {
                                return;
                            }

                            // Example: raw 250 with precision "0.01" gives 2.5.
                            converseValue = resolutValue * doubleValue;
                        }
                        else
                        {
                            converseValue = resolutValue;
                        }

                        // SetDeviceValueToItem gets the scaled text, the raw value, and the error
                        // dictionary that records out-of-range items.
                        ParameterSettingWindow.SetDeviceValueToItem(item, converseValue.ToString(),resolutValue,errorItemDic);
                    }

                    // フィールドを指定
                    nextData = (firstIndex + DataGridItemCounter + 1 < ParameterItemList.Count)
                        ? ParameterItemList[firstIndex + DataGridItemCounter + 1].DeviceNo : null;
                    DataGridItemCounter++;
                } while (currentData == nextData);
                // loop end
            }
            else // both EndPos and StartPos are 0
            {
                // Without positions, the whole raw value is scaled by the precision when one is
                // set.
                if (!string.IsNullOrEmpty(firstItem.Precision))
                {
                    double doubleValue = 0;
                    if (!double.TryParse(firstItem.Precision, out doubleValue))
                    {
                        return;
                    }

                    converseValue = pair.Value * doubleValue;

                    ParameterSettingWindow.SetDeviceValueToItem(firstItem, converseValue.ToString(), pair.Value, errorItemDic);
                   
                }
                else
                {
                    // Current Value select hex
                    if (firstItem.ValueType == "hex")
                    {
                        // Hex text is uppercase with no prefix, for example 255 becomes "FF"; a
                        // negative value shows all 32 bits, so -1 becomes "FFFFFFFF".
                        string hexValueString = pair.Value.ToString("X");
                        // SetDeviceValueToItem runs only when the hex text differs from the
                        // current value.
                        if (firstItem.Value != hexValueString)
                        {
                            firstItem.Value = hexValueString;

                            ParameterSettingWindow.SetDeviceValueToItem(firstItem, hexValueString, pair.Value, errorItemDic);
                        }

                    }
                    else if (firstItem.CandidatePairDic.Count == 0)
                    {
                        // Items with no candidates and no hex type get the plain decimal value.
                        ParameterSettingWindow.SetDeviceValueToItem(firstItem, pair.Value.ToString(), pair.Value, errorItemDic);
                    }
                    // This check is separate from the branches above, so a hex item that has
                    // candidates also goes through the caption lookup, which then sets its value.
                    if (firstItem.CandidatePairDic.Count != 0)
                    {
                        if (firstItem.SignalLogicBoundary != 0) // SignalLogicBoundary is not 0
                        {
                            firstItem.SetSignalLogic(pair.Value);
                        }

                        if (pair.Value >= firstItem.SignalLogicBoundary && (firstItem.SignalLogicBoundary != 0))
                        {
                            firstItem.Value = GetCoiceItem(firstItem, pair.Value - firstItem.SignalLogicBoundary,errorItemDic) + SUFFIX_NEGATIVE;
                        }
                        else
                        {
                            DataBuffer = GetCoiceItem(firstItem, pair.Value, errorItemDic);
                            if (DataBuffer != "")
                            {
                                firstItem.Value = DataBuffer;

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 文字列を置き換える
        /// </summary>
        private string GetCoiceItem(ParameterSettingDataSet.DataGridItem item, int value, Dictionary<DataGridItem, string> errorItemDic)
        {
            string resolutValue = "";
            
            string caption = string.Empty;
            // Returns the caption on success. On failure it returns "" and records the item with
            // the value text; Dictionary.Add accepts each item only once in errorItemDic.
            if (item.GetCandidateCaption(value,out caption, null, -1) == StringManipulations.CandidateResults.Success)
            {
                resolutValue = caption;
            }
            else
            {
                errorItemDic.Add(item, value.ToString());
            }

            return resolutValue;
        }      

        /// <summary>
        /// 読込処理メンバー初期化
        /// </summary>
        private void ResetReadMembar()
        {

            // Detaching stops these handlers from running again for this task object. Clearing the
            // received data and the total lets the next read start its progress and filter lookup
            // from zero.
            readParameterTask_.ConnectionError -= ConnectionError;
            readParameterTask_.LongStatusRecieved -= LongStatusRecieved;
            readParameterTask_.TaskStopped -= ReadTaskStopped;
            recievedDataList.Clear();
            totalReceivedParameterNum = 0;
        }

        private void SetCommunicationState()
        {
            //デバイスとの通信開始フラグの評価
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SelectMenuWindow, false);
            CommunicationToDeviceOn();
        }
        private void ReleaseCommunicationState()
        {
            //デバイスとの通信開始フラグの評価
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SelectMenuWindow, true);
            CommunicationToDeviceOff();
        }
        /// <summary>
        /// ユーザ操作可/不可設定
        /// </summary>
        protected void CommunicationToDeviceOn()
        {
            this.SetCommunicationToDevice(true);
        }

        protected void CommunicationToDeviceOff()
        {
            this.SetCommunicationToDevice(false);
        }

        private void SetCommunicationToDevice(bool isDuringCommunication)
        {
            // If WindowManager has no entry for this type and serial number, the flag is left
            // unchanged.
            WindowStatus windowStatus =
                    WindowManager.Instance.GetManagedWindow(
                        WindowManager.Types.SelectMenu, this.serialNumber_);
            if (windowStatus != null)
            {
                windowStatus.IsDuringCommunication = isDuringCommunication;
            }
        }

        /// <summary>
        /// Exclusiveチェック
        /// </summary>
        /// <param name="send_receive_val"></param>
        /// <returns></returns>
        private String exclusiveCheck(byte send_receive_val)
        {
            String returnStr = "";
            //受信
            if (send_receive_val == 1)
            {
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow))
                {
                    returnStr = CANT_RECEIVE_PARAMETER;
                }
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ProgramSettingWindow))
                {
                    returnStr = CANT_RECEIVE_PROGRAM;
                }
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.IndirectDataSettingWindow))
                {
                    returnStr = CANT_RECEIVE_INDIRECT;
                }
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.SetFreeCurvePatternWindow))
                {
                    returnStr = CANT_RECEIVE_FREECURVE;
                }
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
                {
                    returnStr = CANT_RECEIVE_BULKDATA;
                }
            }
            return returnStr;
        }
        private Boolean usbReOpen()
        {
            Boolean result = true;
            // Only the current state is checked; nothing is reopened here. ERROR_12 shows the
            // different-series message, and every other reason shows the access error.
            if (!this.usb.IsOpen)
            {

                if (this.usb.IsOpenReason == Usb.USBCloseReason.WRONG_HANDLE)
                {
                    MessageBox.Show(USB_ACCESS_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (this.usb.IsOpenReason == Usb.USBCloseReason.ERROR_12)
                {
                    MessageBox.Show(COMMON_DIFF_SERIES_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(USB_ACCESS_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                result = false;
            }

            return result;
        }

        // デバイスからパラメータを受信した時に、
        // 範囲外だった場合は継続して取得するかを確認する
        // 2回目以降はダイアログを出さずに初期値を設定する
        private bool OutRangeRead = false;
    }
}

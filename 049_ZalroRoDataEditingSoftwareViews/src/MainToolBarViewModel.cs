/*
 * Runs the main toolbar window of the servo data editing tool. It mirrors display state from the
 * MainToolBarModel singleton for binding, and turns toolbar commands into actions: opening
 * setting, monitoring and tuning windows, comparing files, bulk data transfers, switching the USB
 * connection, and resetting or restarting the device. Some windows are shown directly as WPF
 * windows; others open by raising InteractionRequest objects that the view handles. Those request
 * fields are created lazily by their property getters, so the view must have read a property
 * before a command raises its field. Before risky actions the code checks shared safety flags in
 * GlobalVariableSet and the window manager. OnInitialize, OnClosing and OnUninitialize tie the
 * model, the device connection and the isGoBack flag together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Bulk;
using static ZalroRo.Application.Data.Const.Status;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Windows.FileControl;
using ZalroRo.Application.Windows.Interactivity.InteractionRequest;
using ZalroRo.Application.Windows.View;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.DataEditingSoftware.ViewModels.SelectDevice;
using ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay;
using ZalroRo.DataEditingSoftware.ViewModels.SwitchLanguage;
using ZalroRo.Service;
using ZalroRo.Service.DeviceConnection;
using MessageBox = System.Windows.MessageBox;
using DrivingWindowManager = ZalroRo.Application.Windows.WindowManager;
using OpenNewWindowNotification = ZalroRo.Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification;
using ConnectionWindowNotification = ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OpenNewWindowNotification;
using ZalroRoException = ZalroRo.SystemCommon.ZalroRoException;

namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>
    /// メインツールバーのビューモデルです。
    /// </summary>
    public class MainToolBarViewModel : ViewModels.ViewModelBase, 
        ViewModels.MainToolbar.IMainToolbarViewModel
    {
        #region 各画面オープンで使用する定義　一旦ここで定義する
        /// <summary>
        /// 開いていると終了できないウィンドウ種別
        /// </summary>
        static readonly DrivingWindowManager.Types[] NOT_CLOSABLE_WINDOW = new DrivingWindowManager.Types[] { 
            DrivingWindowManager.Types.ParameterSetting, 
            DrivingWindowManager.Types.ProgramSetting,
            DrivingWindowManager.Types.MANAGEMENT_DATA_SETTING,
            DrivingWindowManager.Types.IndirectDataSetting,
            DrivingWindowManager.Types.POSITIONING_TABLE_SETTING,
            DrivingWindowManager.Types.POINT_DATA_TEACHING
        };

        /// <summary>
        /// コモンダイアログ
        /// コモンダイアログのすべてのファイルフィルターです。
        /// </summary>
        private static readonly string ALL_FILE_FILTER = string.Format("{0}(*.*)|*.*", LanguageXmlSettings.getValue("commonAllFileFilter"));


        #endregion 各画面オープンで使用する定義　一旦ここで定義する

        /// <summary>
        /// Shared global value store, read here for the motor classification that gates the auto
        /// adjustment and wizard commands. The bulk send and receive methods declare a local with
        /// the same name, which shadows this field inside them.
        /// </summary>
        private ZalroRo.Application.Data.GlobalVariableSet global = ZalroRo.Application.Data.GlobalVariableSet.Instance;
        //排他制御通譲受信時
        private readonly string PARAMETER_SENDRECEIVE_CAN_NOT_SEND = LanguageXmlSettings.getValue("commonWarnningParameterSendReceive_CanNotSend");
        /// <summary>
        /// Like its neighbours, this is looked up once per instance from the language file.
        /// ExclusiveCheckSend returns it when the window type it checks reports an unsafe state.
        /// </summary>
        private readonly string PROGRAM_SENDRECEIVE_CAN_NOT_SEND = LanguageXmlSettings.getValue("commonWarnningProgramSendReceive_CanNotSend");
        private readonly string INDIRECT_SENDRECEIVE_CAN_NOT_SEND = LanguageXmlSettings.getValue("commonWarnningIndirectSendReceive_CanNotSend");
        private readonly string FREECURVE_SENDRECEIVE_CAN_NOT_SEND = LanguageXmlSettings.getValue("commonWarnningFreeCurveSendReceive_CanNotSend");
        /// <summary>
        /// The receive messages mirror the send ones above and are returned by ExclusiveCheckReceve
        /// under the same window-type order.
        /// </summary>
        private readonly string PARAMETER_SENDRECEIVE_CAN_NOT_RECEIVE = LanguageXmlSettings.getValue("commonWarnningParameterSendReceive_CanNotReceive");
        private readonly string PROGRAM_SENDRECEIVE_CAN_NOT_RECEIVE = LanguageXmlSettings.getValue("commonWarnningProgramSendReceive_CanNotReceive");
        private readonly string INDIRECT_SENDRECEIVE_CAN_NOT_RECEIVE = LanguageXmlSettings.getValue("commonWarnningIndirectSendReceive_CanNotReceive");
        private readonly string FREECURVE_SENDRECEIVE_CAN_NOT_RECEIVE = LanguageXmlSettings.getValue("commonWarnningFreeCurveSendReceive_CanNotReceive");

        //排他制御戻る時
        private readonly string BULKDATA_SENDRECEIVE_NON_RETURN = LanguageXmlSettings.getValue("commonWarnningBulkDataSendReceive_SendReceive");
        /// <summary>
        /// ExclusiveCheckGoback chooses among these messages when going back is blocked. The
        /// oscilloscope window and the OscTest window both map to the oscilloscope message.
        /// </summary>
        private readonly string PARAMETER_SENDRECEIVE_NON_RETURN = LanguageXmlSettings.getValue("commonWarnningParameterSendReceive_SendReceive");
        private readonly string PROGRAM_SENDRECEIVE_NON_RETURN = LanguageXmlSettings.getValue("commonWarnningProgramSendReceive_SendReceive");
        private readonly string INDIRECT_SENDRECEIVE_NON_RETURN = LanguageXmlSettings.getValue("commonWarnningIndirectSendReceive_SendReceive");
        private readonly string FREECURVE_SENDRECEIVE_NON_RETURN = LanguageXmlSettings.getValue("commonWarnningFreeCurveSendReceive_SendReceive");
        private readonly string OSCILLO_SENDRECEIVE_NON_RETURN = LanguageXmlSettings.getValue("commonWarnningOscilloscopeSendReceive_SendReceive");
        private readonly string FREQSPEC_SENDRECEIVE_NON_RETURN = LanguageXmlSettings.getValue("commonWarnningFrequencySpectrumSendReceive_SendReceive");
        private readonly string AUTONOTCH_SENDRECEIVE_NON_RETURN = LanguageXmlSettings.getValue("commonWarnningAutoNotchSendReceive_SendReceive");

        //サーボドライバデータ送受信で使用
        private readonly string DEVICE_CONNECTION_ERROR_MESSAGE = LanguageXmlSettings.getValue("selectDeviceConectionErrorMessage");
        /// <summary>
        /// First Yes/No question in the receive confirmation chain, asked before
        /// BULK_DATARECEIVE_MESSAGE asks a second time.
        /// </summary>
        private readonly string READ_FROM_DEVICE_MESSAGE = LanguageXmlSettings.getValue("commonDialogReadFromDevice");
        private readonly string BULK_DATARECEIVE_MESSAGE = LanguageXmlSettings.getValue("mainToolBarReceiveQuestionMessage");
        /// <summary>
        /// The only Yes/No question in the send confirmation chain; answering No stops the bulk
        /// send before the safety flag is touched.
        /// </summary>
        private readonly string WRITE_TO_DEVICE_MESSAGE = LanguageXmlSettings.getValue("commonDialogWriteToDevice");
        /// <summary>
        /// Shown whenever a data file cannot be read. This covers a failed OpenFile in the open and
        /// compare paths, a failed bulk file read, and an XmlException during parameter conversion.
        /// </summary>
        private readonly string READ_XML_ERROR_MESSAGE = LanguageXmlSettings.getValue("commonDialogErrorReadXml");

        //ヘルプボタンクリック時
        private readonly string NOT_EXISTS_HELP_FILE_MESSAGE = LanguageXmlSettings.getValue("commonDialogNotExistsHelpFileMessage");

        /// <summary>
        /// Event id passed with every log entry this class writes, both the error entries and the
        /// debug line written after the back command.
        /// </summary>
        private const int LOG_EVENT_ID = 1080703;

        private readonly string COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");
        /// <summary>
        /// Used when CheckMotorNo reports that the motor type and motor number do not match, which
        /// stops a bulk receive before any question is asked.
        /// </summary>
        private readonly string CONNECTED_UNSETUPMOTOR_MESSAGE = LanguageXmlSettings.getValue("mainToolBarConnectedUnsetupMotor");

        /// <summary>
        /// Shown only when OpenFileByUpdate throws an IOException during parameter conversion; XML
        /// errors use READ_XML_ERROR_MESSAGE instead.
        /// </summary>
        private readonly string READ_PARAMETER_FILE_ERROR = LanguageXmlSettings.getValue("commonReadParameterFileError");
        /// <summary>
        /// OK/Cancel question asked before parameter conversion starts; any answer but OK skips the
        /// file dialog and the conversion entirely.
        /// </summary>
        private readonly string PARAMETERDATA_UPDATE_QUES_MESSAGE = LanguageXmlSettings.getValue("parameterSettingParameterDataUpdateQuesMessage");
        /// <summary>
        /// Shown for a UsbException during reset, restart or network mode handling, and when the
        /// network mode button is pressed while USB is not open.
        /// </summary>
        private readonly string USB_ACCESS_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");
        /// <summary>
        /// Shown by both the auto adjustment and wizard commands when the MotorClassification
        /// global is not the string DISC.
        /// </summary>
        private readonly string NOT_SUPPORT_AUTO_ADJUST_FUNC_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCurrentMotorNotSupportAutoAdjustmentFuncMessage");
        /// <summary>
        /// This message and the two below are chosen by FunctionalModeSwitchExecute from the
        /// model's network mode index. Index 1 or 4 gives this one, index 5 the next one, and index
        /// 6 the last one.
        /// </summary>
        private readonly string CANT_SWITCHING_MAINTENANCE_MODE_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCantSwitchMaintenanceModeMessage");
        private readonly string CANT_SWITCHING_COMMUNICATION_MODE_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCantSwitchCommunicationModeMessage");
        private readonly string CANT_SWITCHING_COMMUNICATION_MODE_MTON_SIGNAL_ON_MESSAGE = LanguageXmlSettings.getValue("mainToolBarCantSwitchCommunicationModeMTONSignalOnMessage");


        /// <summary>
        /// Backing field of IsDifferentDevice. It is copied from the model's
        /// IsConnectingDifferentDevice whenever that model property changes.
        /// </summary>
        private bool isDifferentDevice_;


        /// <summary>
        /// True only while the back command runs. While it is set, OnClosing skips its
        /// confirmations, ShowExclusiveMessage uses the go-back checks, and OnUninitialize destroys
        /// the model instead of shutting the application down.
        /// </summary>
        private bool isGoBack = false;
        /// <summary>
        /// Read once from the model at the end of OnInitialize. It is passed to the parameter
        /// setting windows opened from the toolbar; the compare command passes false in its place.
        /// </summary>
        private bool isSpMode_;

        /// <summary>
        /// ステータス提供
        /// </summary>
        private ViewModels.StatusProvider statusProvider_;

        #region 初期化・終了

        /// <summary>
        /// Creates the model singleton before any property can read it, then subscribes so that
        /// every model change notification is forwarded to the view through ModelPropertyChanged.
        /// </summary>
        public MainToolBarViewModel()
        {
            MainToolBarModel.CreateInstance();
            MainToolBarModel.Instance.PropertyChanged += new PropertyChangedEventHandler(ModelPropertyChanged);
        }

        /// <summary>
        /// 指定ファイルをドロップされたファイルとして開きます。
        /// </summary>
        public void OpenFile(string filePath)
        {
            // Goes through the same extension, series and function checks as a drag and drop, so a
            // file opened this way is validated and routed identically.
            OnDropFile(filePath);
        }

        protected override void OnInitialize(object parameter)
        {
            // The base initialization runs first. The connection setup that follows happens only
            // if the visibility/language file check and the setting file read both succeed and the
            // user confirms.
            base.OnInitialize(parameter);

            // When the visibility and language file check fails, the view closes without a message
            // of its own. A failing setting file read shows an error first.
            if (MainToolBarModel.Instance.CheckVisibilityAndLanguageFile())
            {
                if (MainToolBarModel.Instance.ReadSettingFile())
                {
                    // Resolves the visibility file path on the model, which VisibilityFilePath
                    // exposes to the view, before the confirmation is raised.
                    MainToolBarModel.Instance.GetVisibilityFilePath();

                    // The view answers this confirmation. On Confirmed, the status provider is
                    // built and the model gets the connection, the restart failure callback and
                    // USB polling; otherwise the toolbar closes. The private field is raised
                    // directly, so the view must already have read VisibilityFileReflectRequest.
                    visibilityFileReflectRequest_.Raise(
                        new Confirmation(),
                        n =>
                        {
                            if (n.Confirmed)
                            {
                                try
                                {
                                    // If building or initializing the status provider throws a
                                    // ZalroRoException, it is only logged and the model setup
                                    // below still runs. statusProvider_ stays null if the
                                    // constructor threw, and the model's StatusProvider is not set
                                    // in either case.
                                    statusProvider_ = new ViewModels.StatusProvider(Connection);
                                    statusProvider_.Initialize();
                                    MainToolBarModel.Instance.StatusProvider = statusProvider_;
                                }
                                catch (ZalroRoException ex)
                                {
                                    Logger.ErrorException(LOG_EVENT_ID, ex);
                                }

                                // The model receives the same connection object this view model
                                // passes to the windows it opens.
                                MainToolBarModel.Instance.Connection = Connection;
                                // Hands the model a delegate to RestartDeviceFailed, so the model
                                // can make this view model show the task-modal restart error.
                                MainToolBarModel.Instance.RestartDeviceFailed = new RestartDeviceFailed(RestartDeviceFailed);
                                // Starts with no device mismatch. Later changes of this model
                                // property reach ModelPropertyChanged, which opens or closes the
                                // mismatch tooltip.
                                MainToolBarModel.Instance.IsConnectingDifferentDevice = false;
                                // USB polling starts last, after the connection and callback are
                                // in place; OnUninitialize stops it before disconnecting.
                                MainToolBarModel.Instance.StartUsbCheckTimer();
                                return;
                            }

                            // Reached only when the user declines the visibility file reflection;
                            // the toolbar closes without connecting.
                            CloseView(false);
                        });
                }
                else
                {
                    // The setting file could not be read: an error dialog appears and then the
                    // toolbar closes.
                    ShowMessage(LanguageXmlSettings.getTranslatedValue("_@_commonControlSettingFileError"),
                        VPH_COMMON_DIALOGTITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    CloseView(false);
                }
            }
            else
            {
                CloseView(false);
            }

            // These model updates and the SP mode read run after every branch above, including the
            // branches that called CloseView.
            MainToolBarModel.Instance.InitDeviceStatus();
            MainToolBarModel.Instance.UpdateGlobalValuesFromParameter();
            MainToolBarModel.Instance.UpdateSelectedMotorAndEncoder();
            MainToolBarModel.Instance.SetMenuVisibilities();
            MainToolBarModel.Instance.DecideWindowTitle();
            // isSpMode_ is assigned only here, so any parameter window created before this line
            // would get false.
            isSpMode_ = MainToolBarModel.Instance.IsSpMode();
        }

        protected override void OnUninitialize(object parameter)
        {
            // Polling stops before the connection is released, and Connection is cleared after the
            // disconnect call.
            MainToolBarModel.Instance.StopUsbCheckTimer();

            // Disconnects through the device connect service and sets Connection to null, so later
            // code sees no connection.
            if (Connection != null)
            {
                ServiceFactory.Instance.DeviceConnectService.DisconnectDevice(Connection);
                Connection = null;
            }

            // A close without the back command ends the whole WPF application and returns before
            // the model is destroyed or the base cleanup runs.
            if (!isGoBack)
            {
                System.Windows.Application.Current.Shutdown();
                return;
            }

            // Back navigation: the flag is reset, the model singleton is destroyed so the next
            // toolbar creates a fresh one, and the base cleanup runs last.
            isGoBack = false;
            MainToolBarModel.DestroyInstance();
            base.OnUninitialize(parameter);
        }

        protected override bool OnClosing()
        {
            // Each check below returns false to keep the window open. The first failing check
            // decides which message, if any, the user sees.
            bool canClose = true;

            // IsOpenNotClosableWindow shows its own error listing the titles of the open windows
            // before this returns false.
            if (IsOpenNotClosableWindow())
            {
                return false;
            }

            // These two GlobalVariableSet flags refuse the close with no dialog from this method.
            if (!GlobalVariableSet.IsAllWindowsSafety)
            {
                return false;
            }

            if (!GlobalVariableSet.IsAllWindowsUnedited)
            {
                return false;
            }

            // During back navigation both confirmations are skipped and the close goes ahead.
            if (!isGoBack)
            {
                // The OK/Cancel close question comes first; the forced-quit confirmation is raised
                // only after OK.
                if (MessageBoxResult.Cancel == ShowTaskModalMessage(
                        LanguageXmlSettings.getTranslatedValue("_@_commonWindowCloseMessage"),
                        VPH_COMMON_DIALOGTITLE,
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Question))
                {
                    canClose = false;
                }
                else
                {
                    //強制的に終了するかユーザに確認を行う
                    forcedQuitRequest_.Raise(
                        new Confirmation { Confirmed = true },
                        n =>
                        {
                            // The notification starts with Confirmed true, so canClose stays true
                            // unless the view invokes this callback with Confirmed false.
                            canClose = n.Confirmed;
                        });
                }
            }

            return canClose;
        }

        /// <summary>
        /// ドロップされたファイルを種類に応じた画面で開きます。
        /// </summary>
        protected override void OnDropFile(string dropFile)
        {
            // Before dispatch, the extension must pass three checks: registered at all, registered
            // for the connected series, and allowed for the current function. Then each file-type
            // group is tried in turn.
            string fileName = System.IO.Path.GetFileName(dropFile);
            string extension = System.IO.Path.GetExtension(dropFile);
            // Both values come from GetGlobalKeyValue, which returns boolean false for a missing
            // key, so the as-string cast then yields null.
            string series = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DEVICE_SERIES) as string;
            string func = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.FUNCTION) as string;

            // The full set of data file types that can be dropped, used for the combined check.
            // The same list is later cleared and refilled with one group at a time.
            List<ResourceUtility.FileType> fileTypes = new List<ResourceUtility.FileType>
            {
                ResourceUtility.FileType.DAT_Parameter,
                ResourceUtility.FileType.DAT_Program,
                ResourceUtility.FileType.DAT_IndirectData,
                ResourceUtility.FileType.DAT_Oscilloscope,
                ResourceUtility.FileType.DAT_OscilloscopeLog,
                ResourceUtility.FileType.DAT_FrequencySpectrum,
                ResourceUtility.FileType.DAT_FrequencyResponse,
                ResourceUtility.FileType.DAT_UserParameterData
            };

            // 拡張子が登録されていなければエラー
            ExtensionTableData tableData = ResourceUtility.GetExtensionTableData(extension);
            // Unknown extension: a warning with the file name appended, and nothing opens.
            if (tableData == null)
            {
                MessageBox.Show(LanguageXmlSettings.getValue("commonFileSelectErrorMessage") + fileName,
                    VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 接続機種の拡張子でなければエラー
            tableData = ResourceUtility.GetExtensionTableData(series, extension);
            // The extension is known but not registered for the connected device series, so the
            // motor setting warning is shown.
            if (tableData == null)
            {
                MessageBox.Show(LanguageXmlSettings.getValue("commonInputFileMotorSettingErrorMessage") + fileName,
                    VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 機能によらず開けるファイル
            if (tableData.Type == ResourceUtility.FileType.DAT_FrequencyResponse.ToString() ||
                tableData.Type == ResourceUtility.FileType.DAT_FrequencySpectrum.ToString() ||
                tableData.Type == ResourceUtility.FileType.DAT_Oscilloscope.ToString() ||
                tableData.Type == ResourceUtility.FileType.DAT_OscilloscopeLog.ToString() ||
                tableData.Type == ResourceUtility.FileType.DAT_UserParameterData.ToString())
            {
                // Frequency response, frequency spectrum, oscilloscope, oscilloscope log and user
                // parameter files are checked with function ALL, so they open whatever function is
                // selected. The override also applies to every group check below.
                func = "ALL";
            }

            // Filled by CheckExtension; on failure it decides which warning, if any, appears.
            ResourceUtility.ExtCheckReason reason;
            if (!ResourceUtility.CheckExtension(extension, ResourceUtility.TYPE_DAT, series, func, fileTypes, out reason))
            {
                // Model-type and function mismatches share the motor setting warning. ERR_FileType
                // gets the file type warning with the name formatted in. Any other failure reason
                // returns without a message.
                if (reason == ResourceUtility.ExtCheckReason.ERR_ModelType ||
                    reason == ResourceUtility.ExtCheckReason.ERR_Function ||
                    reason == ResourceUtility.ExtCheckReason.ERR_ModelType)
                {
                    MessageBox.Show(LanguageXmlSettings.getValue("commonInputFileMotorSettingErrorMessage") + fileName,
                        VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (reason == ResourceUtility.ExtCheckReason.ERR_FileType)
                {
                    MessageBox.Show(string.Format(LanguageXmlSettings.getValue("commonInputFileTypeErrorMessage"), fileName),
                        VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                return;
            }

            // パラメータファイル
            fileTypes.Clear();
            // Each group check re-runs CheckExtension on the same extension with only that group's
            // types. Only the indirect data branch returns, so after the other branches the later
            // groups are still checked.
            fileTypes.Add(ResourceUtility.FileType.DAT_Parameter);
            fileTypes.Add(ResourceUtility.FileType.DAT_UserParameterData);
            if (ResourceUtility.CheckExtension(extension, ResourceUtility.TYPE_DAT, series, func, fileTypes, out reason))
            {
                // Created with the SP mode read at initialization. OpenParameterWindow closes this
                // window again if it could not be shown.
                ParameterSettingWindow paramWin = new ParameterSettingWindow(
                    Connection, false, false, false, false, isSpMode_);
                OpenParameterWindow(paramWin, dropFile);
            }

            // プログラムファイル
            fileTypes.Clear();
            fileTypes.Add(ResourceUtility.FileType.DAT_Program);
            if (ResourceUtility.CheckExtension(extension, ResourceUtility.TYPE_DAT, series, func, fileTypes, out reason))
            {
                // A program file loads through the same load, show or close helper that the menu
                // command uses.
                ProgramSettingWindow programWin = new ProgramSettingWindow();
                OpenProgramWindow(programWin, dropFile);
            }

            // 間接データファイル
            fileTypes.Clear();
            fileTypes.Add(ResourceUtility.FileType.DAT_IndirectData);
            if (ResourceUtility.CheckExtension(extension, ResourceUtility.TYPE_DAT, series, func, fileTypes, out reason))
            {
                IndirectDataSettingWindow indirectWin = new IndirectDataSettingWindow();
                OpenIndirectDataWindow(indirectWin, dropFile);
                // Returns here, so no later group is checked once an indirect data file has been
                // handled.
                return;
            }

            // オシロスコープファイル
            fileTypes.Clear();
            fileTypes.Add(ResourceUtility.FileType.DAT_Oscilloscope);
            fileTypes.Add(ResourceUtility.FileType.DAT_OscilloscopeLog);
            if (ResourceUtility.CheckExtension(extension, ResourceUtility.TYPE_DAT, series, func, fileTypes, out reason))
            {
                // OnDropOscFile checks the file with OscilloscopeViewModel and loads it behind a
                // progress window.
                OnDropOscFile(dropFile);
            }

            // 周波数スペクトラムファイル
            fileTypes.Clear();
            fileTypes.Add(ResourceUtility.FileType.DAT_FrequencySpectrum);
            if (ResourceUtility.CheckExtension(extension, ResourceUtility.TYPE_DAT, series, func, fileTypes, out reason))
            {
                // Same viewer path as the menu command, but with the dropped path in place of a
                // file dialog.
                FrequencySpectrumViewer frqSpcViewerWin = new FrequencySpectrumViewer();
                OpenFrequencySpectrumFile(frqSpcViewerWin, dropFile);
            }

            // 周波数応答測定ファイル
            fileTypes.Clear();
            fileTypes.Add(ResourceUtility.FileType.DAT_FrequencyResponse);
            if (ResourceUtility.CheckExtension(extension, ResourceUtility.TYPE_DAT, series, func, fileTypes, out reason))
            {
                // The response viewer takes the current connection, unlike the spectrum viewer.
                FrequencyResponseMeasurementViewer frqRspMsrVewerWin = new FrequencyResponseMeasurementViewer(Connection);
                OpenFrequencyResponseFile(frqRspMsrVewerWin, dropFile);
            }
        }

        /// <summary>
        /// ドロップされたファイルが1つだけか確認します。
        /// </summary>
        public override bool CheckInputFile(string[] dropFiles)
        {
            // A null array is rejected without a message; more than one file shows a warning. An
            // empty array passes this check.
            if (dropFiles == null)
            {
                return false;
            }

            if (dropFiles.Length > 1)
            {
                ShowMessage(LanguageXmlSettings.getTranslatedValue("_@_commonMultiFilesSelectingErrorMessage"),
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every model property change is raised again under the same name, which keeps all
        /// pass-through properties current. Only IsConnectingDifferentDevice needs extra handling.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);

            if (e.PropertyName == GetName(() => MainToolBarModel.Instance.IsConnectingDifferentDevice))
            {
                // The mismatch tooltip opens only when a mismatch is reported and the window is
                // not minimized. A minimized window or a cleared mismatch closes it.
                WindowState windowState = MainToolBarWindow.MainToolBarWindow_.WindowState;
                IsDifferentDevice = MainToolBarModel.Instance.IsConnectingDifferentDevice;

                if (IsDifferentDevice && windowState != WindowState.Minimized)
                {
                    OpenDifferenceDeviceToolTip();
                    return;
                }

                CloseDifferenceDeviceToolTip();
            }
        }

        /// <summary>
        /// グローバル変数の値を取得します。存在しない場合はfalseを返します。
        /// </summary>
        public object GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
        {
            // Defaults to boolean false. A missing key, or a value of a type other than string,
            // bool or int, returns false, so callers that cast with as string get null.
            object value = false;
            GlobalVariableSet globalSet = GlobalVariableSet.Instance;

            if (globalSet.Contains(key))
            {
                // Strings and ints are recognised by the declared value type, bools by the runtime
                // type of the stored value.
                if (globalSet.GetValueType(key) == typeof(string))
                {
                    value = globalSet.GetValue(key) as string;
                }
                else if (globalSet.GetValue(key).GetType() == typeof(bool))
                {
                    value = (bool)globalSet.GetValue(key);
                }
                else if (globalSet.GetValueType(key) == typeof(int))
                {
                    value = (int)globalSet.GetValue(key);
                }
            }

            return value;
        }

        #endregion 初期化・終了

        #region メイン

        /// <summary>
        /// The pass-through properties from here down read the model singleton; their change
        /// notifications arrive through ModelPropertyChanged.
        /// </summary>
        public bool UsbIsOpen { get { return MainToolBarModel.Instance.UsbIsOpen; } }

        /// <summary>
        /// The setter writes straight to the model. Connect and ForceDisconnect set the model
        /// property directly instead of going through here.
        /// </summary>
        public CommunicationStatus CommunicationStatus
        {
            get { return MainToolBarModel.Instance.CommunicationStatus; }
            set { MainToolBarModel.Instance.CommunicationStatus = value; }
        }

        /// <summary>
        /// Backing text of DifferentDeviceTooltip, filled by OpenDifferenceDeviceToolTip.
        /// </summary>
        private string differentDeviceTooltip_ = string.Empty;

        #region Parameter Status
        /// <summary>
        /// パラメータステータス
        /// バインド用
        /// </summary>
        public BitmapImage ParamStatusImage { get { return MainToolBarModel.Instance.ParamStatusImage; } }

        public string ParamToolTip { get { return MainToolBarModel.Instance.ParamToolTip; } }
        #endregion Parameter Status

        #region Alarm Status
        /// <summary>
        /// アラーム警告ステータス画像
        /// </summary>
        public BitmapImage AlarmWarningStatusImage { get { return MainToolBarModel.Instance.AlarmWarningStatusImage; } }

        public string AlarmWarningStatusToolTip { get { return MainToolBarModel.Instance.AlarmWarningStatusToolTip; } }
        #endregion Alarm Status
        #region CommandUnit

        /// <summary>
        /// コマンド単位
        /// </summary>
        public string CommandUnit { get { return MainToolBarModel.Instance.CommandUnit; } }

        #endregion

        #region SettingUnit

        /// <summary>
        /// 設定単位
        /// </summary>
        public string SettingUnit { get { return MainToolBarModel.Instance.SettingUnit; } }

        #endregion

        #region Network Status

        /// <summary>
        /// ネットワークモード用ステータス
        /// </summary>
        public BitmapSource NetworkModeImage { get { return MainToolBarModel.Instance.NetworkModeImage; } }

        /// <summary>
        /// ネットワークモード用ツールチップ
        /// </summary>
        public string NetworkModeTooltip { get { return MainToolBarModel.Instance.NetworkModeTooltip; } }

        #endregion Network Status

        //2013/6/4 ABS情報文言追加（追加開発3.50対応）
        #region ABS情報文言

        /// <summary>
        /// ABSオプション文言
        /// </summary>
        public string AbsOption { get { return MainToolBarModel.Instance.AbsOption; } }

        /// <summary>
        /// ABSデータ文言
        /// </summary>
        public string AbsData { get { return MainToolBarModel.Instance.AbsData; } }
        #endregion ABS情報文言
        #region Selected Motor
        /// <summary>
        /// 選択モータ名
        /// </summary>
        public string SelectedMotor { get { return MainToolBarModel.Instance.SelectedMotor; } }
        /// <summary>
        /// 選択エンコーダ名
        /// </summary>
        public string SelectedEncoder { get { return MainToolBarModel.Instance.SelectedEncoder; } }
        /// <summary>
        /// 選べシリーズ名
        /// </summary>
        public string SelectedDeviceSeries { get { return MainToolBarModel.Instance.SelectedDeviceSeries; } }

        /// <summary>
        /// ACリニア、DDともサーボドライバ接続時のみ表示する。
        /// ACDISCリニアはDDと共通でMTYPE=3として扱えるのでこれを条件とする。
        /// 
        /// ※ AC縦型、ACXYステージはACドライバ接続時表示。
        /// ※ 標準、標準2型、ACリニアはACDriver。
        ///    ACDISCリニア、DDは同じ。
        /// </summary>
        public string MotorType { get { return MainToolBarModel.Instance.MotorType; } }

        /// <summary>
        /// Set only from OpenDifferenceDeviceToolTip, with text formatted from the setting driver
        /// info, the selected motor, and the connected driver and motor.
        /// </summary>
        public string DifferentDeviceTooltip
        {
            get { return differentDeviceTooltip_; }
            set
            {
                differentDeviceTooltip_ = value;
                this.RaisePropertyChanged(() => DifferentDeviceTooltip);
            }
        }

        /// <summary>
        /// Mirrors the model's mismatch flag for binding; ModelPropertyChanged sets it before
        /// deciding on the tooltip.
        /// </summary>
        public bool IsDifferentDevice
        {
            get { return isDifferentDevice_; }
            set
            {
                isDifferentDevice_ = value;
                this.RaisePropertyChanged(() => IsDifferentDevice);
            }
        }

        #endregion Selected Motor

        #region VisibilityFilePath

        /// <summary>
        /// 表示設定ファイルパス
        /// </summary>
        public string VisibilityFilePath { get { return MainToolBarModel.Instance.VisibilityFilePath; } }

        #endregion VisibilityFilePath

        #region UserParameterFileMenuVisibility

        /// <summary>
        /// ユーザーパラメータファイルメニュー表示設定
        /// </summary>
        public Visibility UserParameterFileMenuVisibility
        {
            get { return MainToolBarModel.Instance.UserParameterFileMenuVisibility; }
            set { MainToolBarModel.Instance.UserParameterFileMenuVisibility = value; }
        }

        #endregion UserParameterFileMenuVisibility

        #region OptionMenuVisibility

        /// <summary>
        /// オプションメニュー表示設定
        /// </summary>
        public Visibility OptionMenuVisibility
        {
            get { return MainToolBarModel.Instance.OptionMenuVisibility; }
            set { MainToolBarModel.Instance.OptionMenuVisibility = value; }
        }

        #endregion OptionMenuVisibility

        #region IWindowManager

        #region WindowTitle

        /// <summary>
        /// ViewModelのタイトルを取得する時に利用します。
        /// </summary>
        public string WindowTitle
        {
            get { return MainToolBarModel.Instance.WindowTitle; }
            set { MainToolBarModel.Instance.WindowTitle = value; }
        }

        #endregion WindowTitle

        #region SoftwareName

        /// <summary>
        /// ソフトウェア名を取得する時に利用します。
        /// </summary>
        public string SoftwareName
        {
            get { return MainToolBarModel.Instance.SoftwareName; }
        }

        #endregion SoftwareName

        #endregion IWindowManager

        #region WindowIsEnable

        private bool windowIsEnable_ = true;

        /// <summary>
        /// Set to false while a bulk send or receive runs, and back to true on each exit path of
        /// those commands after the busy state began.
        /// </summary>
        public bool WindowIsEnable
        {
            get { return windowIsEnable_; }
            set
            {
                windowIsEnable_ = value;
                this.RaisePropertyChanged(() => WindowIsEnable);
            }
        }

        #endregion

        #region NetworkModeVisibility

        /// <summary>
        /// ネットワークモード表示制御フラグ
        /// </summary>
        public Visibility NetworkModeVisibility
        {
            get
            {
                // NETWORK_FUNCTION must hold a NetworkFunction value, because it is unboxed
                // directly to that enum.
                NetworkFunction networkFunc =
                    (NetworkFunction)GlobalVariableSet.Instance.GetValue(
                        GlobalVariableSet.GlobalKeys.NETWORK_FUNCTION);

                Visibility visiFlag = Visibility.Visible;

                // INVALID gives Hidden, which keeps the element's layout space; every other value
                // shows the element.
                if (networkFunc == NetworkFunction.INVALID)
                {
                    visiFlag = Visibility.Hidden;
                }

                return visiFlag;
            }
        }

        #endregion NetworkModeVisibility

        #region logo
        //ロゴ画像のリソースパス
        private string obdelorLogoImagesource_ = "/ZalroRo.Application.Windows;component/img/obdelor_logo.png";
        /// <summary>
        /// imagesanので使用しているファイルパスを表示用に生成して保持
        /// レイアウト修正時はViewModelもConverterも両方確認が必要です。
        /// </summary>
        public string obdelorLogoImagesource
        {
            // Holds a pack URI to an image resource in ZalroRo.Application.Windows; setting it
            // notifies the view.
            get { return obdelorLogoImagesource_; }
            set
            {
                obdelorLogoImagesource_ = value;
                this.RaisePropertyChanged(() => obdelorLogoImagesource);
            }
        }

        //ロゴ画像のリソースパス
        private string obdelorLogoOverImagesource_ = "/ZalroRo.Application.Windows;component/img/obdelor_logo_over.png";
        /// <summary>
        /// imagesanので使用しているファイルパスを表示用に生成して保持
        /// レイアウト修正時はViewModelもConverterも両方確認が必要です。
        /// </summary>
        public string obdelorLogoOverImagesource
        {
            // Hover version of the logo, stored and notified the same way as the normal logo path.
            get { return obdelorLogoOverImagesource_; }
            set
            {
                obdelorLogoOverImagesource_ = value;
                this.RaisePropertyChanged(() => obdelorLogoOverImagesource);
            }
        }
        #endregion  logo

        #region Request

        /// <summary>
        /// Every InteractionRequest in this class is created lazily by its property getter, while
        /// the commands raise the private field directly. The view therefore has to read the
        /// property before the command runs, or the field is still null.
        /// </summary>
        private InteractionRequest<Confirmation> visibilityFileReflectRequest_;
        public IInteractionRequest VisibilityFileReflectRequest
        {
            get
            {
                if (visibilityFileReflectRequest_ == null)
                {
                    this.visibilityFileReflectRequest_ = new InteractionRequest<Confirmation>();
                }
                return this.visibilityFileReflectRequest_;
            }
        }

        /// <summary>
        /// Raised by OnClosing after the close question was accepted; the view's answer becomes the
        /// close decision.
        /// </summary>
        private InteractionRequest<Confirmation> forcedQuitRequest_;
        public IInteractionRequest ForcedQuitRequest
        {
            get
            {
                if (forcedQuitRequest_ == null)
                {
                    this.forcedQuitRequest_ = new InteractionRequest<Confirmation>();
                }
                return this.forcedQuitRequest_;
            }
        }

        /// <summary>
        /// Raised by GoBackExecute; its answer decides whether the device selection window opens
        /// and the toolbar closes.
        /// </summary>
        private InteractionRequest<Confirmation> goBackForcedQuitRequest_;
        public IInteractionRequest GoBackForcedQuitRequest
        {
            get
            {
                if (goBackForcedQuitRequest_ == null)
                {
                    this.goBackForcedQuitRequest_ = new InteractionRequest<Confirmation>();
                }
                return this.goBackForcedQuitRequest_;
            }
        }


        /// <summary>
        /// 画面オープン要求Reqest
        /// </summary>
        private InteractionRequest<GetAlreadyOpenedWindowNotification> getAlreadyOpenedWindowOnGobackRequest_;
        /// <summary>
        /// The view answers with the windows that block going back, and ExclusiveCheckGoback reads
        /// DetectedWindow right after Raise.
        /// </summary>
        public IInteractionRequest GetAlreadyOpenedWindowOnGobackRequest
        {
            get
            {
                if (getAlreadyOpenedWindowOnGobackRequest_ == null)
                {
                    this.getAlreadyOpenedWindowOnGobackRequest_ = new InteractionRequest<GetAlreadyOpenedWindowNotification>();
                }
                return this.getAlreadyOpenedWindowOnGobackRequest_;
            }
        }

        /// <summary>
        /// 画面オープン要求Reqest
        /// </summary>
        private InteractionRequest<GetAlreadyOpenedWindowNotification> getAlreadyOpenedWindowRequest_;
        /// <summary>
        /// Used by ShowBulkDataMessage to find windows that block a bulk send or receive.
        /// </summary>
        public IInteractionRequest GetAlreadyOpenedWindowRequest
        {
            get
            {
                if (getAlreadyOpenedWindowRequest_ == null)
                {
                    this.getAlreadyOpenedWindowRequest_ = new InteractionRequest<GetAlreadyOpenedWindowNotification>();
                }
                return this.getAlreadyOpenedWindowRequest_;
            }
        }

        /// <summary>
        /// Receive side of the bulk transfer. The handler fills the notification's Confirmed,
        /// BulkData and ErrorMessage, and the callback passes it to OutputBulkDataFile.
        /// </summary>
        private InteractionRequest<CommunicateBulkDataNotification> readDeviceValueRequest_;
        public IInteractionRequest ReadDeviceValueRequest
        {
            get
            {
                if (readDeviceValueRequest_ == null)
                {
                    this.readDeviceValueRequest_ = new InteractionRequest<CommunicateBulkDataNotification>();
                }
                return this.readDeviceValueRequest_;
            }
        }

        /// <summary>
        /// Send side of the bulk transfer. The notification carries the BulkData read from file,
        /// and the callback shows ErrorMessage when Confirmed is false.
        /// </summary>
        private InteractionRequest<CommunicateBulkDataNotification> writeDeviceValueRequest_;
        public IInteractionRequest WriteDeviceValueRequest
        {
            get
            {
                if (writeDeviceValueRequest_ == null)
                {
                    this.writeDeviceValueRequest_ = new InteractionRequest<CommunicateBulkDataNotification>();
                }
                return this.writeDeviceValueRequest_;
            }
        }


        /// <summary>
        /// 自動チューニング画面オープン要求Reqest
        /// </summary>
        private InteractionRequest<GetAlreadyOpenedWindowNotification> getAlreadyOpenedWindowOnAutoTuningRequest_;
        /// <summary>
        /// Asked before auto tuning opens; the first detected window names the blocking screen in
        /// the error message.
        /// </summary>
        public IInteractionRequest GetAlreadyOpenedWindowOnAutoTuningRequest
        {
            get
            {
                if (getAlreadyOpenedWindowOnAutoTuningRequest_ == null)
                {
                    this.getAlreadyOpenedWindowOnAutoTuningRequest_ = new InteractionRequest<GetAlreadyOpenedWindowNotification>();
                }
                return this.getAlreadyOpenedWindowOnAutoTuningRequest_;
            }
        }

        /// <summary>
        /// 現地調整画面オープン要求Reqest
        /// </summary>
        private InteractionRequest<GetAlreadyOpenedWindowNotification> getAlreadyOpenedWindowOnAutoAdjustmentRequest_;
        /// <summary>
        /// Same detected-window query for the auto adjustment window, through its own request
        /// object.
        /// </summary>
        public IInteractionRequest GetAlreadyOpenedWindowOnAutoAdjustmentRequest
        {
            get
            {
                if (getAlreadyOpenedWindowOnAutoAdjustmentRequest_ == null)
                {
                    this.getAlreadyOpenedWindowOnAutoAdjustmentRequest_ = new InteractionRequest<GetAlreadyOpenedWindowNotification>();
                }
                return this.getAlreadyOpenedWindowOnAutoAdjustmentRequest_;
            }
        }

        /// <summary>
        /// ウィザード画面オープン要求Reqest
        /// </summary>
        private InteractionRequest<GetAlreadyOpenedWindowNotification> getAlreadyOpenedWindowOnWizardRequest_;
        /// <summary>
        /// Same detected-window query for the wizard window, through its own request object.
        /// </summary>
        public IInteractionRequest GetAlreadyOpenedWindowOnWizardRequest
        {
            get
            {
                if (getAlreadyOpenedWindowOnWizardRequest_ == null)
                {
                    this.getAlreadyOpenedWindowOnWizardRequest_ = new InteractionRequest<GetAlreadyOpenedWindowNotification>();
                }
                return this.getAlreadyOpenedWindowOnWizardRequest_;
            }
        }

        /// <summary>
        /// 任意ボタンメッセージ表示要求Reqest
        /// </summary>
        private InteractionRequest<ShowMessageCustumNotification> showMessageCustumRequest_;
        /// <summary>
        /// Request for message boxes with custom buttons, created lazily like the others.
        /// </summary>
        public IInteractionRequest ShowMessageCustumRequest
        {
            get
            {
                if (showMessageCustumRequest_ == null)
                {
                    this.showMessageCustumRequest_ = new InteractionRequest<ShowMessageCustumNotification>();
                }
                return this.showMessageCustumRequest_;
            }
        }

        #endregion Request

        #region EditParameterDataCommand

        private DelegateCommand editParameterDataCommand_;
        public DelegateCommand EditParameterDataCommand
        {
            get
            {
                if (editParameterDataCommand_ == null)
                {
                    this.editParameterDataCommand_ = new DelegateCommand(EditParameterDataExecute);
                }
                return this.editParameterDataCommand_;
            }
        }

        /// <summary>
        /// The three edit commands differ only in the StartMode given to the select menu view
        /// model. Each passes the current connection along and ignores the callback.
        /// </summary>
        private void EditParameterDataExecute()
        {
            ConnectionWindowNotification openNewWindowNote = new ConnectionWindowNotification
            {
                Connection = this.Connection,
                DataContext = new SelectMenuViewModel()
                {
                    StartMode = SelectMenuViewModel.START_MODE.PARAMETER_EDIT_MODE
                }
            };

            // openSelectMenuWindowRequest_ must already exist through OpenSelectMenuWindowRequest.
            // The empty callback means nothing happens here after the menu closes.
            openSelectMenuWindowRequest_.Raise(
                openNewWindowNote, n =>
                {
                });
        }
        #endregion EditParameterDataCommand

        #region EditProgramDataCommand
        private DelegateCommand editProgramDataCommand_;
        public DelegateCommand EditProgramDataCommand
        {
            get
            {
                if (editProgramDataCommand_ == null)
                {
                    this.editProgramDataCommand_ = new DelegateCommand(EditProgramDataExecute);
                }
                return this.editProgramDataCommand_;
            }
        }

        /// <summary>
        /// Same as the parameter edit command, but starting the select menu in program edit mode.
        /// </summary>
        private void EditProgramDataExecute()
        {
            ConnectionWindowNotification openNewWindowNote = new ConnectionWindowNotification
            {
                Connection = this.Connection,
                DataContext = new SelectMenuViewModel()
                {
                    StartMode = SelectMenuViewModel.START_MODE.PROGRAM_EDIT_MODE
                }
            };

            openSelectMenuWindowRequest_.Raise(
                openNewWindowNote, n =>
                {

                });
        }
        #endregion EditProgramDataCommand

        #region EditIndirectDataCommand
        private DelegateCommand editIndirectDataCommand_;
        public DelegateCommand EditIndirectDataCommand
        {
            get
            {
                if (editIndirectDataCommand_ == null)
                {
                    this.editIndirectDataCommand_ = new DelegateCommand(EditIndirectDataExecute);
                }
                return this.editIndirectDataCommand_;
            }
        }

        /// <summary>
        /// Same as the parameter edit command, but starting the select menu in indirect data edit
        /// mode.
        /// </summary>
        private void EditIndirectDataExecute()
        {
            ConnectionWindowNotification openNewWindowNote = new ConnectionWindowNotification
            {
                Connection = this.Connection,
                DataContext = new SelectMenuViewModel()
                {
                    StartMode = SelectMenuViewModel.START_MODE.INDIRECT_EDIT_MODE
                }
            };

            openSelectMenuWindowRequest_.Raise(
                openNewWindowNote, n =>
                {

                });
        }
        #endregion EditIndirectDataCommand

        #region NewParameterFileCommand
        /// <summary>
        /// 新規作成コマンドを定義
        /// </summary>
        private DelegateCommand newParameterFileCommand_;

        /// <summary>
        /// 新規作成コマンドを取得します。
        /// </summary>
        public DelegateCommand NewParameterFileCommand
        {
            get
            {
                if (newParameterFileCommand_ == null)
                {
                    this.newParameterFileCommand_ = new DelegateCommand(NewParameterFileExecute);
                }
                return this.newParameterFileCommand_;
            }
        }

        /// <summary>
        /// パラメータの新規作成を実行します。
        /// </summary>
        private void NewParameterFileExecute()
        {
            //新規のパラメータ設定Window作成＆表示
            ParameterSettingWindow paramWin = new ParameterSettingWindow(
                Connection,
                false, //更新不要
                false,
                true, //ファイルを指定せず新規作成する
                false, //UVW検出試運転支援ツール注記表示を表示しない
                isSpMode_
                );
            // This pattern recurs for the directly shown windows in this class: an exception from
            // Show closes the half-created window and is otherwise swallowed, so no error reaches
            // the user.
            try
            {
                paramWin.Show();
            }
            catch (System.Exception)
            {
                paramWin.Close();
            }

        }
        #endregion NewParameterFileCommand

        #region NewProgramFileCommand
        /// <summary>
        /// 新規作成コマンドを定義
        /// </summary>
        private DelegateCommand newProgramFileCommand_;

        /// <summary>
        /// 新規作成コマンドを取得します。
        /// </summary>
        public DelegateCommand NewProgramFileCommand
        {
            get
            {
                if (newProgramFileCommand_ == null)
                {
                    this.newProgramFileCommand_ = new DelegateCommand(NewProgramFileExecute);
                }
                return this.newProgramFileCommand_;
            }
        }

        /// <summary>
        /// プログラムの新規作成を実行します。
        /// </summary>
        private void NewProgramFileExecute()
        {
            //新規のプログラム設定Window作成＆表示
            ProgramSettingWindow programWin = new ProgramSettingWindow();
            // Same show-or-close handling as the new parameter window.
            try
            {
                programWin.Show();
            }
            catch (System.Exception)
            {
                programWin.Close();
            }

        }
        #endregion NewProgramFileCommand

        #region NewIndirectFileCommand
        /// <summary>
        /// 新規作成コマンドを定義
        /// </summary>
        private DelegateCommand newIndirectFileCommand_;

        /// <summary>
        /// 新規作成コマンドを取得します。
        /// </summary>
        public DelegateCommand NewIndirectFileCommand
        {
            get
            {
                if (newIndirectFileCommand_ == null)
                {
                    this.newIndirectFileCommand_ = new DelegateCommand(NewIndirectFileExecute);
                }
                return this.newIndirectFileCommand_;
            }
        }

        /// <summary>
        /// 間接データの新規作成を実行します。
        /// </summary>
        private void NewIndirectFileExecute()
        {
            //新規の間接データ設定Window作成＆表示
            IndirectDataSettingWindow indirectWin = new IndirectDataSettingWindow();
            // Same show-or-close handling as the new parameter window.
            try
            {
                indirectWin.Show();
            }
            catch (System.Exception)
            {
                indirectWin.Close();
            }
        }
        #endregion NewIndirectFileCommand

        #region OpenParameterFileCommand
        private DelegateCommand openParameterFileCommand_;
        public DelegateCommand OpenParameterFileCommand
        {
            get
            {
                if (openParameterFileCommand_ == null)
                {
                    this.openParameterFileCommand_ = new DelegateCommand(OpenParameterFileExecute);
                }
                return this.openParameterFileCommand_;
            }
        }

        /// <summary>
        /// Uses the parameterless OpenParameterWindow, which shows a file dialog first; its bool
        /// result is not used here.
        /// </summary>
        private void OpenParameterFileExecute()
        {
            this.OpenParameterWindow();
        }
        #endregion OpenParameterFileCommand

        #region OpenProgramFileCommand
        private DelegateCommand openProgramFileCommand_;
        public DelegateCommand OpenProgramFileCommand
        {
            get
            {
                if (openProgramFileCommand_ == null)
                {
                    this.openProgramFileCommand_ = new DelegateCommand(OpenProgramFileExecute);
                }
                return this.openProgramFileCommand_;
            }
        }

        private void OpenProgramFileExecute()
        {
            this.OpenProgramWindow();
        }
        #endregion OpenProgramFileCommand

        #region OpenIndirectFileCommand
        private DelegateCommand openIndirectFileCommand_;
        public DelegateCommand OpenIndirectFileCommand
        {
            get
            {
                if (openIndirectFileCommand_ == null)
                {
                    this.openIndirectFileCommand_ = new DelegateCommand(OpenIndirectFileExecute);
                }
                return this.openIndirectFileCommand_;
            }
        }

        private void OpenIndirectFileExecute()
        {
            this.OpenIndirectDataWindow();
        }
        #endregion OpenIndirectFileCommand

        #region CompareParameterCommand
        private DelegateCommand compareParameterCommand_;
        public DelegateCommand CompareParameterCommand
        {
            get
            {
                if (compareParameterCommand_ == null)
                {
                    this.compareParameterCommand_ = new DelegateCommand(CompareParameterExecute);
                }
                return this.compareParameterCommand_;
            }
        }

        /// <summary>
        /// Compare uses a throwaway parameter window. The user picks a file, it is loaded and
        /// compared, and the window is closed in finally however the steps end. Unlike the open
        /// paths, the last constructor argument is false rather than isSpMode_.
        /// </summary>
        private void CompareParameterExecute()
        {
            //新規のパラメータ設定Window作成＆表示
            ParameterSettingWindow paramWin = new ParameterSettingWindow(
                Connection,
                false,
                false,
                true,
                false,
                false);
            string filePath = "";

            try
            {
                filePath = paramWin.SelectFile();

                // A cancelled dialog yields null or an empty string, which skips the compare
                // without a message.
                if (filePath != null && filePath != "")
                {
                    //ファイル指定で新規のパラメータ設定Window作成＆表示
                    paramWin.SetFile(filePath);

                    // A load that returns false shows the XML read error instead of comparing.
                    if (paramWin.OpenFile())
                    {
                        paramWin.CompareFile();
                    }
                    else
                    {
                        // 読込エラーダイアログ表示
                        ShowMessage(READ_XML_ERROR_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
            }
            catch (System.Exception)
            {
                // 不定なエラーが発生したら、比較せずに戻る
            }
            finally
            {
                // Runs after CompareFile returns or after any swallowed exception, so the helper
                // window never stays open.
                paramWin.Close();
            }
        }
        #endregion CompareParameterCommand

        #region CompareProgramCommand
        /// <summary>
        /// 比較ボタン（プログラムデータ）押下コマンド
        /// </summary>
        private DelegateCommand compareProgramCommand_;
        public DelegateCommand CompareProgramCommand
        {
            get
            {
                if (compareProgramCommand_ == null)
                {
                    this.compareProgramCommand_ = new DelegateCommand(CompareProgramExecute);
                }
                return this.compareProgramCommand_;
            }
        }

        /// <summary>
        /// Same select, load, compare and close sequence as CompareParameterExecute, using a
        /// program setting window.
        /// </summary>
        private void CompareProgramExecute()
        {
            //新規のプログラム設定Window作成＆表示
            ProgramSettingWindow programWin = new ProgramSettingWindow();
            string filePath = "";

            try
            {
                filePath = programWin.SelectFile();

                if (filePath != null && filePath != "")
                {
                    //ファイル指定で新規のプログラム設定Window作成＆表示
                    programWin.SetFile(filePath);

                    if (programWin.OpenFile())
                    {
                        programWin.CompareFile();
                    }
                    else
                    {
                        // 読込エラーダイアログ表示
                        ShowMessage(READ_XML_ERROR_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
            }
            catch (System.Exception)
            {
                // 不定なエラーが発生したら、比較せずに戻る
            }
            finally
            {
                programWin.Close();
            }
        }
        #endregion CompareProgramCommand

        #region CompareIndirectDataFileCommand

        /// <summary>
        /// 比較
        /// </summary>
        private DelegateCommand compareIndirectDataCommand_;
        public DelegateCommand CompareIndirectDataFileCommand
        {
            get
            {
                if (compareIndirectDataCommand_ == null)
                {
                    this.compareIndirectDataCommand_ = new DelegateCommand(CompareIndirectDataExecute);
                }
                return this.compareIndirectDataCommand_;
            }
        }

        /// <summary>
        /// Same select, load, compare and close sequence as CompareParameterExecute, using an
        /// indirect data setting window.
        /// </summary>
        private void CompareIndirectDataExecute()
        {
            //新規の間接データ設定Window作成＆表示
            IndirectDataSettingWindow indirectWin = new IndirectDataSettingWindow();
            string filePath = "";

            try
            {
                filePath = indirectWin.SelectFile();

                if (filePath != null && filePath != "")
                {
                    //ファイル指定で新規の間接データ設定Window作成＆表示
                    indirectWin.SetFile(filePath);

                    if (indirectWin.OpenFile())
                    {
                        indirectWin.CompareFile();
                    }
                    else
                    {
                        // 読込エラーダイアログ表示
                        ShowMessage(READ_XML_ERROR_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
            }
            catch (System.Exception)
            {
                // 不定なエラーが発生したら、比較せずに戻る
            }
            finally
            {
                indirectWin.Close();
            }
        }
        #endregion CompareIndirectDataFileCommand

        #region IOStatusViewCommand
        private DelegateCommand iOStatusViewCommand_;
        public DelegateCommand IOStatusViewCommand
        {
            get
            {
                if (iOStatusViewCommand_ == null)
                {
                    this.iOStatusViewCommand_ = new DelegateCommand(IOStatusViewExecute);
                }
                return this.iOStatusViewCommand_;
            }
        }

        /// <summary>
        /// Opens the IO status window with the shared show-or-close handling and no connection
        /// argument.
        /// </summary>
        private void IOStatusViewExecute()
        {
            //IOステータスWindow作成＆表示
            IOStatusViewWindowVPH iosWin = new IOStatusViewWindowVPH();
            try
            {
                iosWin.Show();
            }
            catch (System.Exception)
            {
                iosWin.Close();
            }
        }
        #endregion IOStatusViewCommand

        #region StatusViewCommand
        private DelegateCommand statusViewCommand_;
        public DelegateCommand StatusViewCommand
        {
            get
            {
                if (statusViewCommand_ == null)
                {
                    this.statusViewCommand_ = new DelegateCommand(StatusViewExecute);
                }
                return this.statusViewCommand_;
            }
        }

        /// <summary>
        /// The status display is a single instance. CreateInstance reports through isActive whether
        /// it already exists, and if so the existing window is only brought forward.
        /// </summary>
        private void StatusViewExecute()
        {
            bool isActive = false;
            var statusDisVm = StatusDisplayViewModel.CreateInstance(out isActive);

            if (isActive)
            {
                statusDisVm.Activate();

                return;
            }

            // Connection is set before Initialize runs.
            statusDisVm.Connection = Connection;

            try
            {
                statusDisVm.Initialize(null);
            }
            catch (ZalroRoException ex)
            {
                // If Initialize throws ZalroRoException, the singleton is cleared before the error
                // is shown, so the failed view model is not kept, and no window opens.
                StatusDisplayViewModel.ClearInstance();

                ShowErrorMessage(ex.MessageKey, ex.MessageArgs);

                return;
            }

            var notification = new OpenNewWindowNotification
            {
                DataContext = statusDisVm
            };

            // Raised without a callback; the view is expected to create the window with
            // statusDisVm as its DataContext.
            openStatusViewWindowRequest_.Raise(notification);
        }

        #endregion StatusViewCommand

        #region DeviceMonitorViewCommand
        private DelegateCommand deviceMonitorViewCommand_;
        public DelegateCommand DeviceMonitorViewCommand
        {
            get
            {
                if (deviceMonitorViewCommand_ == null)
                {
                    this.deviceMonitorViewCommand_ = new DelegateCommand(DeviceMonitorViewExecute);
                }
                return this.deviceMonitorViewCommand_;
            }
        }

        /// <summary>
        /// Opens the device monitor window with the shared show-or-close handling.
        /// </summary>
        private void DeviceMonitorViewExecute()
        {
            //データモニタWindow作成＆表示
            DeviceMonitorWindow dmWin = new DeviceMonitorWindow();
            try
            {
                dmWin.Show();
            }
            catch (System.Exception)
            {
                dmWin.Close();
            }
        }
        #endregion DeviceMonitorViewCommand

        #region OscilloscopeCommand
        private DelegateCommand oscilloscopeCommand_;
        public DelegateCommand OscilloscopeCommand
        {
            get
            {
                if (oscilloscopeCommand_ == null)
                {
                    this.oscilloscopeCommand_ = new DelegateCommand(OpenOscilloscopeWindow);
                }
                return this.oscilloscopeCommand_;
            }
        }

        private void OpenOscilloscopeWindow()
        {
            // The oscilloscope refuses to open beside frequency response measurement, the ObdeLor
            // top window, or a running bulk data transfer.
            if (!CheckCanOpenOscWindow())
            {
                return;
            }

            // Like the status display, the oscilloscope view model is a single instance that is
            // only activated if it already exists.
            bool isActive = false;
            var oscScopeVm = OscilloscopeViewModel.CreateInstance(out isActive);

            if (isActive)
            {
                oscScopeVm.Activate();

                return;
            }

            oscScopeVm.Connection = Connection;

            try
            {
                oscScopeVm.Initialize(null);
            }
            catch (ZalroRoException ex)
            {
                // On an Initialize failure the instance is destroyed and the exception's message
                // key is shown.
                OscilloscopeViewModel.DestroyInstance();

                ShowErrorMessage(ex.MessageKey, ex.MessageArgs);

                return;
            }

            var oscscopeWin = new OpenNewWindowNotification
            {
                DataContext = oscScopeVm
            };
            openOscWindowRequest_.Raise(oscscopeWin);
        }

        /// <summary>
        /// オシロスコープウィンドウを開けるか
        /// </summary>
        /// <returns></returns>
        private bool CheckCanOpenOscWindow()
        {
            // Checks in this order: the frequency response measurement window, the ObdeLor top
            // window, then the bulk transfer safety flag. The first hit shows its message and
            // returns false.
            Type type = typeof(FrequencyResponseMeasurementWindow);

            if (CommonMethods.IsWindowDisplayed(type) != null)
            {
                string message = CommonMethods.GetMessageAlreadyOpend(type);
                ShowErrorMessageText(message);
                return false;
            }

            type = typeof(IObdeLorTopWindow);

            if (CommonMethods.IsWindowDisplayed(type) != null)
            {
                string message = CommonMethods.GetMessageAlreadyOpend(type);
                ShowErrorMessageText(message);
                return false;
            }

            // GetSafetyStatus returns false while a bulk send or receive has cleared the
            // BulkDataSendRecv flag.
            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
            {
                string message = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");
                ShowErrorMessageText(message);
                return false;
            }

            return true;
        }

        private DelegateCommand openOscilloscopeFileCommand_;
        public DelegateCommand OpenOscilloscopeFileCommand
        {
            get
            {
                if (openOscilloscopeFileCommand_ == null)
                {
                    this.openOscilloscopeFileCommand_ = new DelegateCommand(OpenOscilloscopeFile);
                }
                return this.openOscilloscopeFileCommand_;
            }
        }

        /// <summary>
        /// Menu path to an oscilloscope file. The open dialog offers oscilloscope, log and all-file
        /// filters and starts in the oscilloscope's initial directory.
        /// </summary>
        private void OpenOscilloscopeFile()
        {
            var defaltExt = OscilloscopeViewModel.CreateOscExtention();

            var filterOsc = OscilloscopeViewModel.CreateOscFileFilter(defaltExt);
            var filterLog = ViewModels.Oscilloscope.OscilloscopeSettingViewModel.CreateLogFileFilter();

            // Each part is itself a description|pattern pair, so the joined filter holds three
            // pairs. The last one is ALL_FILE_FILTER: the translated label followed by (*.*)|*.*.
            var filter = string.Format(
                "{0}|{1}|{2}",
                filterOsc,
                filterLog,
                ALL_FILE_FILTER);

            var selectOpenFileNot = new SelectOpenFileNotification
            {
                DefaultExt = defaltExt,
                Filter = filter,
                RestoreDirectory = true,
                InitialDirectory = OscilloscopeViewModel.CreateInitialDirecotyPath(),
            };

            // openFileRequest_ is shared with the bulk send dialog. The view writes Confirmed and
            // FileName back into this same notification.
            openFileRequest_.Raise(
                selectOpenFileNot);

            if (!selectOpenFileNot.Confirmed)
            {
                return;
            }

            var filePath = selectOpenFileNot.FileName;

            // CheckInputFile returns a non-empty message for a problem file. The warning is shown,
            // but the method carries on, stores the directory and loads the file.
            var result = OscilloscopeViewModel.CheckInputFile(filePath);

            if (!string.IsNullOrEmpty(result))
            {
                ShowMessage(
                    result,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            var currentDir = System.IO.Path.GetDirectoryName(filePath);

            // Saves the folder under the currentdirectory setting, the same key the bulk transfers
            // write.
            Settings.SetValue("currentdirectory", currentDir, true);

            OpenOscilloscopeFile(filePath);
        }

        /// <summary>
        /// オシロスコープファイルを進捗表示付きで読み込み、オシロスコープ画面で表示します。
        /// </summary>
        private void OpenOscilloscopeFile(string filePath)
        {
            // A new file-viewer instance is used, not the single live oscilloscope instance, and
            // it gets the current connection.
            var oscViewerVm = OscilloscopeViewModel.CreateFileViewer();
            oscViewerVm.Connection = Connection;

            // The load runs behind a progress view model. The progress window is raised next, and
            // its Exception is checked after that raise returns.
            var progressVm = oscViewerVm.OpenOscFileWithProgressReport(filePath);

            var progressNote = new OpenNewWindowNotification
            {
                DataContext = progressVm
            };
            openProgressReportWindowRequest_.Raise(progressNote);

            // Exception is read as soon as the progress request returns. A ZalroRoException is
            // shown through its message key, and any other exception through its raw text. In
            // either case no viewer opens.
            Exception exception = progressVm.Exception;
            var appException = exception as ZalroRoException;
            if (appException != null)
            {
                ShowErrorMessage(appException.MessageKey, appException.MessageArgs);
                return;
            }

            if (exception != null)
            {
                ShowErrorMessageText(exception.Message);
                return;
            }

            var oscscopeWin = new OpenNewWindowNotification
            {
                DataContext = oscViewerVm
            };
            openOscWindowRequest_.Raise(oscscopeWin);
        }

        /// <summary>
        /// Backing field for OscTestCommand, created on first read.
        /// </summary>
        DelegateCommand osctestCommand_;

        /// <summary>
        /// 診断機能の機能選択画面を開くコマンド
        /// </summary>
        public DelegateCommand OscTestCommand
        {
            get
            {
                if (osctestCommand_ == null)
                {
                    osctestCommand_ = new DelegateCommand(
                    OpenOscTestWindow);
                }

                return osctestCommand_;
            }
        }

        /// <summary>
        /// 診断機能の機能選択画面を開く
        /// </summary>
        private void OpenOscTestWindow()
        {
            bool isActive = false;
            // Follows the single-instance pattern with a second argument of false: activate if it
            // exists, otherwise set Connection, run Initialize, and destroy the instance on a
            // ZalroRoException.
            OscTestViewModel oscTestVm = OscTestViewModel.CreateInstance(out isActive, false);
            if (isActive)
            {
                oscTestVm.Activate();
                return;
            }

            oscTestVm.Connection = Connection;

            try
            {
                oscTestVm.Initialize(null);
            }
            catch (ZalroRoException exep)
            {
                OscTestViewModel.DestroyInstance();

                ShowErrorMessage(exep.MessageKey, exep.MessageArgs);
                return;
            }

            OpenNewWindowNotification openNewWindowNote = new OpenNewWindowNotification();
            openNewWindowNote.DataContext = oscTestVm;

            // Raised without a callback; the view opens the OscTest window with this view model.
            openOscTestWindowRequest_.Raise(openNewWindowNote);
        }

        /// <summary>
        /// NiEAT画面を開けるか
        /// </summary>
        /// <returns>true:開ける false:開けない</returns>
        private bool CheckCanOpenObdeLorWindow()
        {
            // Each listed window type blocks the ObdeLor window, and the first one found sets the
            // message. A bulk data transfer also blocks it.
            Type type = typeof(IOscilloscopeWindow);

            //既に開かれていたら
            if (CommonMethods.IsWindowDisplayed(type) != null)
            {
                // GetMessageAlreadyOpend turns the blocking window type into its already-open
                // message.
                string message = CommonMethods.GetMessageAlreadyOpend(type);
                ShowErrorMessageText(message);
                return false;
            }
            type = typeof(FrequencySpectrumWindow);

            if (CommonMethods.IsWindowDisplayed(type) != null)
            {
                string message = CommonMethods.GetMessageAlreadyOpend(type);
                ShowErrorMessageText(message);
                return false;
            }
            type = typeof(FrequencyResponseMeasurementWindow);
            if (CommonMethods.IsWindowDisplayed(type) != null)
            {
                string message = CommonMethods.GetMessageAlreadyOpend(type);
                ShowErrorMessageText(message);
                return false;
            }
            type = typeof(SelfDiagWindow);
            if (CommonMethods.IsWindowDisplayed(type) != null)
            {
                string message = CommonMethods.GetMessageAlreadyOpend(type);
                ShowErrorMessageText(message);
                return false;
            }
            type = typeof(ZalroRo.Application.Windows.View.AutoTuningWindow);
            if (CommonMethods.IsWindowDisplayed(type) != null)
            {
                string message = CommonMethods.GetMessageAlreadyOpend(type);
                ShowErrorMessageText(message);
                return false;
            }
            type = typeof(RealTimeGainAdjustmentWindow);
            if (CommonMethods.IsWindowDisplayed(type) != null)
            {
                string message = CommonMethods.GetMessageAlreadyOpend(type);
                ShowErrorMessageText(message);
                return false;
            }
            type = typeof(PositioningTestOperationWindow);
            if (CommonMethods.IsWindowDisplayed(type) != null)
            {
                string message = CommonMethods.GetMessageAlreadyOpend(type);
                ShowErrorMessageText(message);
                return false;
            }
            type = typeof(SwitchBoxWindowVPH);
            if (CommonMethods.IsWindowDisplayed(type) != null)
            {
                string message = CommonMethods.GetMessageAlreadyOpend(type);
                ShowErrorMessageText(message);
                return false;
            }

            //一括データ送受信が開いていたらNG
            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
            {
                string message = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");
                ShowErrorMessageText(message);
                return false;
            }

            return true;
        }
        #endregion OscilloscopeCommand

        #region FrequencySpectrumCommand
        private DelegateCommand frequencySpectrumCommand_;
        public DelegateCommand FrequencySpectrumCommand
        {
            get
            {
                if (frequencySpectrumCommand_ == null)
                {
                    this.frequencySpectrumCommand_ = new DelegateCommand(FrequencySpectrumViewExecute);
                }
                return this.frequencySpectrumCommand_;
            }
        }

        /// <summary>
        /// Passes the status provider built in OnInitialize, which is null if its constructor threw
        /// there.
        /// </summary>
        private void FrequencySpectrumViewExecute()
        {
            //周波数スペクトラムWindow作成＆表示
            FrequencySpectrumWindow frqSpcWin = new FrequencySpectrumWindow(Connection, statusProvider_);
            try
            {
                frqSpcWin.Show();
            }
            catch (System.Exception)
            {
                frqSpcWin.Close();
            }
        }
        #endregion FrequencySpectrumCommand

        #region OpenFreqSpectrumFileCommand
        private DelegateCommand openFrequencySpectrumFileCommand_;
        public DelegateCommand OpenFreqSpectrumFileCommand
        {
            get
            {
                if (openFrequencySpectrumFileCommand_ == null)
                {
                    this.openFrequencySpectrumFileCommand_ = new DelegateCommand(OpenFrequencySpectrumFileExecute);
                }
                return this.openFrequencySpectrumFileCommand_;
            }
        }

        /// <summary>
        /// The viewer window shows its own file dialog. A cancelled dialog leads
        /// OpenFrequencySpectrumFile to close the unused window.
        /// </summary>
        private void OpenFrequencySpectrumFileExecute()
        {
            FrequencySpectrumViewer frqSpcViewerWin = new FrequencySpectrumViewer();
            string filePath = "";
            filePath = frqSpcViewerWin.SelectFile();
            OpenFrequencySpectrumFile(frqSpcViewerWin, filePath);
        }

        /// <summary>
        /// Shows the viewer only for a non-empty path, then closes it if it is not visible. This
        /// covers a cancelled dialog and a Show that did not display it. Every exception is
        /// swallowed.
        /// </summary>
        private void OpenFrequencySpectrumFile(FrequencySpectrumViewer frqSpcViewerWin, string filePath)
        {
            try
            {
                if (filePath != null && filePath != "")
                {
                    frqSpcViewerWin.SetFile(filePath);
                    frqSpcViewerWin.Show();
                }
                if (!frqSpcViewerWin.IsVisible)
                {
                    frqSpcViewerWin.Close();
                }
            }
            catch (System.Exception)
            {

            }
        }
        #endregion OpenFreqSpectrumFileCommand

        #region FrequencyResponseMesurementCommand
        private DelegateCommand frequencyResponseMesurementCommand_;
        public DelegateCommand FrequencyResponseMesurementCommand
        {
            get
            {
                if (frequencyResponseMesurementCommand_ == null)
                {
                    this.frequencyResponseMesurementCommand_ = new DelegateCommand(FrequencyResponseMesurementViewExecute);
                }
                return this.frequencyResponseMesurementCommand_;
            }
        }

        /// <summary>
        /// Opens the measurement window with the current connection and the shared show-or-close
        /// handling.
        /// </summary>
        private void FrequencyResponseMesurementViewExecute()
        {
            //周波数応答測定Window作成＆表示
            FrequencyResponseMeasurementWindow frqRspMsrWin = new FrequencyResponseMeasurementWindow(Connection);
            try
            {
                frqRspMsrWin.Show();
            }
            catch (System.Exception)
            {
                frqRspMsrWin.Close();
            }
        }
        #endregion FrequencyResponseMesurementCommand

        #region OpenFreqResponseFileCommand
        private DelegateCommand openFreqResponseFileCommand_;
        public DelegateCommand OpenFreqResponseFileCommand
        {
            get
            {
                if (openFreqResponseFileCommand_ == null)
                {
                    this.openFreqResponseFileCommand_ = new DelegateCommand(OpenFrequencyResponseFileExecute);
                }
                return this.openFreqResponseFileCommand_;
            }
        }

        private void OpenFrequencyResponseFileExecute()
        {
            FrequencyResponseMeasurementViewer frqRspMsrVewerWin = new FrequencyResponseMeasurementViewer(Connection);
            string filePath = "";
            filePath = frqRspMsrVewerWin.SelectFile();
            OpenFrequencyResponseFile(frqRspMsrVewerWin, filePath);
        }

        /// <summary>
        /// Same show-then-close-if-hidden rule as the spectrum viewer, with exceptions swallowed.
        /// </summary>
        private void OpenFrequencyResponseFile(FrequencyResponseMeasurementViewer frqRspMsrVewerWin, string filePath)
        {
            try
            {
                if (filePath != null && filePath != "")
                {
                    frqRspMsrVewerWin.SetFile(filePath);
                    frqRspMsrVewerWin.Show();
                }

                if (!frqRspMsrVewerWin.IsVisible)
                {
                    frqRspMsrVewerWin.Close();
                }
            }
            catch (System.Exception)
            {

            }
        }
        #endregion OpenFreqResponseFileCommand

        #region AutoTuningLebelSettingCommand

        private DelegateCommand autoTuningLebelSettingCommand_;
        public DelegateCommand AutoTuningLebelSettingCommand
        {
            get
            {
                if (autoTuningLebelSettingCommand_ == null)
                {
                    this.autoTuningLebelSettingCommand_ = new DelegateCommand(AutoTuningLebelSettingExecute);
                }
                return this.autoTuningLebelSettingCommand_;
            }
        }

        /// <summary>
        /// Opens the auto tuning level window with the shared show-or-close handling.
        /// </summary>
        private void AutoTuningLebelSettingExecute()
        {
            //自動で調整するレベルの設定Window作成＆表示
            AutoTuningLevelSettingWindow atlsWin = new AutoTuningLevelSettingWindow();
            try
            {
                atlsWin.Show();
            }
            catch (System.Exception)
            {
                atlsWin.Close();
            }
        }
        #endregion AutoTuningLebelSettingCommand

        #region SelfDiagnosisCommand

        private DelegateCommand selfDiagnosisCommand_;
        public DelegateCommand SelfDiagnosisCommand
        {
            get
            {
                if (selfDiagnosisCommand_ == null)
                {
                    this.selfDiagnosisCommand_ = new DelegateCommand(SelfDiagnosisExecute);
                }
                return this.selfDiagnosisCommand_;
            }
        }

        /// <summary>
        /// Opens the self diagnosis window with the current connection; an open self diagnosis
        /// window blocks the ObdeLor window check.
        /// </summary>
        private void SelfDiagnosisExecute()
        {
            //自己診断Window作成＆表示
            SelfDiagWindow sdgWin = new SelfDiagWindow(Connection);
            try
            {
                sdgWin.Show();
            }
            catch (System.Exception)
            {
                sdgWin.Close();
            }
        }
        #endregion SelfDiagnosisCommand

        #region SwitchBoxCommand
        private DelegateCommand switchBoxCommand_;
        public DelegateCommand SwitchBoxCommand
        {
            get
            {
                if (switchBoxCommand_ == null)
                {
                    this.switchBoxCommand_ = new DelegateCommand(SwitchBoxViewExecute);
                }
                return this.switchBoxCommand_;
            }
        }

        /// <summary>
        /// Opens the switch box window with the shared show-or-close handling.
        /// </summary>
        private void SwitchBoxViewExecute()
        {
            //切換ボックスWindow作成＆表示
            SwitchBoxWindowVPH sbxWin = new SwitchBoxWindowVPH();
            try
            {
                sbxWin.Show();
            }
            catch (System.Exception)
            {
                sbxWin.Close();
            }
        }
        #endregion SwitchBoxCommand

        #region RealTimeGainSettingCommand
        private DelegateCommand realTimeGainSettingCommand_;
        public DelegateCommand RealTimeGainSettingCommand
        {
            get
            {
                if (realTimeGainSettingCommand_ == null)
                {
                    this.realTimeGainSettingCommand_ = new DelegateCommand(RealTimeGainSettingExecute);
                }
                return this.realTimeGainSettingCommand_;
            }
        }

        /// <summary>
        /// Shares the status provider built in OnInitialize with the real-time gain window.
        /// </summary>
        private void RealTimeGainSettingExecute()
        {
            //実時間ゲイン調整Window作成＆表示
            RealTimeGainAdjustmentWindow rtgWin = new RealTimeGainAdjustmentWindow(Connection, statusProvider_);
            try
            {
                rtgWin.Show();
            }
            catch (System.Exception)
            {
                rtgWin.Close();
            }
        }
        #endregion RealTimeGainSettingCommand

        #region TestRunCommand

        private DelegateCommand testRunCommand_;
        public DelegateCommand TestRunCommand
        {
            get
            {
                if (testRunCommand_ == null)
                {
                    this.testRunCommand_ = new DelegateCommand(TestRunExecute);
                }
                return this.testRunCommand_;
            }
        }

        /// <summary>
        /// Opens the positioning test operation window with the current connection.
        /// </summary>
        private void TestRunExecute()
        {
            PositioningTestOperationWindow ptoWin = new PositioningTestOperationWindow(Connection);
            try
            {
                ptoWin.Show();
            }
            catch (System.Exception)
            {
                ptoWin.Close();
            }
        }
        #endregion TestRunCommand

        #region AutoTuningWindowCommand

        private DelegateCommand autoTuningWindowCommand_;
        public DelegateCommand AutoTuningWindowCommand
        {
            get
            {
                if (autoTuningWindowCommand_ == null)
                {
                    this.autoTuningWindowCommand_ = new DelegateCommand(AutoTuningWindowExecute);
                }
                return this.autoTuningWindowCommand_;
            }
        }

        private void AutoTuningWindowExecute()
        {
            // NiEATトップ画面が開いているかどうかチェック
            Type obdeLorTopType = typeof(IObdeLorTopWindow);
            // The ObdeLor top window is checked directly, before the request-based check for other
            // open windows.
            if (CommonMethods.IsWindowDisplayed(obdeLorTopType) != null)
            {
                // 開いていたら自動チューニング画面を開くのを止める
                string msg = CommonMethods.GetMessageAlreadyOpend(obdeLorTopType);
                ShowErrorMessageText(msg);
                return;
            }

            // Confirmed is set to true before the raise. DetectedWindow is read right after Raise
            // returns and the callback is empty, so the view's handler has to fill it during the
            // call.
            GetAlreadyOpenedWindowNotification notification =
                new GetAlreadyOpenedWindowNotification();
            notification.Confirmed = true;
            // オシロスコープの開いているか確認する
            getAlreadyOpenedWindowOnAutoTuningRequest_.Raise(notification,
                n =>
                {
                });

            // 開いていたらメッセージ表示して終わり
            if (notification.DetectedWindow.Count > 0)
            {
                // Only the first detected window names the message. ConvertToType maps
                // oscilloscope and status windows to their shared interface types for the lookup.
                string msg = CommonMethods.GetMessageAlreadyOpend(
                    ConvertToType(notification.DetectedWindow[0]));
                ShowTaskModalMessage(
                    msg,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // 開いていなかったら自動チューニング画面を開く
            ConnectionWindowNotification openNewWindowNote = new ConnectionWindowNotification
            {
                Connection = Connection,
            };
            // The view opens auto tuning with the current connection; the empty callback means
            // nothing follows here.
            openAutoTuningWindowRequest_.Raise(
               openNewWindowNote, n =>
               {

               });
        }
        #endregion AutoTuningWindowCommand

        #region AutoAdjustmentWindowCommand

        private DelegateCommand autoAdjustmentWindowCommand_;
        public DelegateCommand AutoAdjustmentWindowCommand
        {
            get
            {
                if (autoAdjustmentWindowCommand_ == null)
                {
                    this.autoAdjustmentWindowCommand_ = new DelegateCommand(AutoAdjustmentWindowExecute);
                }
                return this.autoAdjustmentWindowCommand_;
            }
        }

        /// <summary>
        /// Auto adjustment requires the MotorClassification global to be the string DISC. Any other
        /// value, including a non-string, shows the unsupported message.
        /// </summary>
        private void AutoAdjustmentWindowExecute()
        {
            //VPHの場合はディスパラに限定する。
            if (global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string != "DISC")
            {
                // エラーダイアログ表示
                ShowMessage(NOT_SUPPORT_AUTO_ADJUST_FUNC_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                return;
            }

            // Same detected-window check as auto tuning, but through the auto adjustment request
            // object.
            GetAlreadyOpenedWindowNotification notification =
                new GetAlreadyOpenedWindowNotification();
            notification.Confirmed = true;
            // オシロスコープの開いているか確認する
            getAlreadyOpenedWindowOnAutoAdjustmentRequest_.Raise(notification,
                n =>
                {
                });

            // 開いていたらメッセージ表示して終わり
            if (notification.DetectedWindow.Count > 0)
            {
                string msg = CommonMethods.GetMessageAlreadyOpend(
                    ConvertToType(notification.DetectedWindow[0]));
                ShowTaskModalMessage(
                    msg,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return;
            }

            // 開いていなかったら現地調整画面を開く
            ConnectionWindowNotification openNewWindowNote = new ConnectionWindowNotification
            {
                Connection = Connection,
            };
            // The view opens auto adjustment with the current connection; nothing follows in the
            // callback.
            openAutoAdjustmentWindowRequest_.Raise(
               openNewWindowNote, n =>
               {

               });

        }
        #endregion AutoAdjustmentWindowCommand

        #region WizardWindowCommand
        private DelegateCommand wizardWindowCommand_;
        public DelegateCommand WizardWindowCommand
        {
            get
            {
                if (wizardWindowCommand_ == null)
                {
                    this.wizardWindowCommand_ = new DelegateCommand(WizardWindowExecute);
                }
                return this.wizardWindowCommand_;
            }
        }

        /// <summary>
        /// The wizard has the same DISC restriction and detected-window check as auto adjustment. A
        /// single-instance wizard view model is then connected and initialized before the view
        /// opens it.
        /// </summary>
        private void WizardWindowExecute()
        {
            //VPHの場合はディスパラに限定する。
            if (global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string != "DISC")
            {
                // エラーダイアログ表示
                ShowMessage(NOT_SUPPORT_AUTO_ADJUST_FUNC_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                return;
            }


            GetAlreadyOpenedWindowNotification notification =
                new GetAlreadyOpenedWindowNotification() { Confirmed = true };

            // オシロスコープ（周波数応答測定、周波数スペクトラム、現地調整、自己診断）が
            // 開いているか場合はメッセージ表示して終わり
            getAlreadyOpenedWindowOnWizardRequest_.Raise(notification, n => { });
            if (notification.DetectedWindow.Count > 0)
            {
                string msg = CommonMethods.GetMessageAlreadyOpend(
                    ConvertToType(notification.DetectedWindow[0]));
                ShowTaskModalMessage(
                    msg,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            //ウィザード画面をオープンしていない場合
            bool isCreated = false;
            var wizardVm = ViewModels.ObdeLor.WizardViewModel.CreateInstance(out isCreated);

            // Connection is set and Initialize is called on the returned instance before the
            // window request is raised.
            wizardVm.Connection = Connection;

            try
            {
                wizardVm.Initialize(null);
            }
            catch (ZalroRoException ex)
            {
                // On an initialization failure the wizard instance is destroyed, the exception's
                // message key is shown, and no window opens.
                ViewModels.ObdeLor.WizardViewModel.DestroyInstance();

                ShowErrorMessage(ex.MessageKey, ex.MessageArgs);

                return;
            }

            ConnectionWindowNotification openNewWindowNote = new ConnectionWindowNotification
            {
                Connection = Connection,
                DataContext = wizardVm
            };
            openWizardWindowRequest_.Raise(
               openNewWindowNote, n =>
               {

               });
        }

        #endregion WizardWindowCommand

        #region ParameterConversionCommand

        /// <summary>
        /// パラメータ変換コマンド
        /// </summary>
        private DelegateCommand parameterConversionCommand_;

        /// <summary>
        /// パラメータ変換コマンドを取得します。
        /// </summary>
        public DelegateCommand ParameterConversionCommand
        {
            get
            {
                if (parameterConversionCommand_ == null)
                {
                    this.parameterConversionCommand_ = new DelegateCommand(ParameterConversionExecute);
                }
                return this.parameterConversionCommand_;
            }
        }

        /// <summary>
        /// パラメータ変換を行います。
        /// </summary>
        private void ParameterConversionExecute()
        {
            // データを更新します。よろしいですか。
            if (MessageBoxResult.OK == ShowMessage(PARAMETERDATA_UPDATE_QUES_MESSAGE,
                VPH_COMMON_DIALOGTITLE,
                MessageBoxButton.OKCancel,
                MessageBoxImage.Information))
            {
                // Conversion runs only after OK; its bool result is not needed here.
                OpenParameterConversion();
            }
        }

        #endregion ParameterConversionCommand

        #region GoBackCommand
        private DelegateCommand goBackCommand_;
        public DelegateCommand GoBackCommand
        {
            get
            {
                if (goBackCommand_ == null)
                {
                    this.goBackCommand_ = new DelegateCommand(GoBackExecute);
                }
                return this.goBackCommand_;
            }
        }

        /// <summary>
        /// Goes back to device selection. isGoBack is set first so that the exclusive check uses
        /// the go-back rules and the later close skips its confirmations.
        /// </summary>
        private void GoBackExecute()
        {

            isGoBack = true;
            // Mode 2 selects ExclusiveCheckGoback. A blocking message resets the flag and stops
            // the command.
            if (!ShowExclusiveMessage(2))
            {
                isGoBack = false;
                return;
            }

            //強制的に終了するかユーザに確認を行う
            bool isClosed = true;
            // isClosed starts true, so the view must answer Confirmed false to stop the back
            // navigation.
            this.goBackForcedQuitRequest_.Raise(
                new Confirmation { Confirmed = true },
                n =>
                {
                    if (n.Confirmed)
                    {
                        isClosed = true;
                    }
                    else
                    {
                        isClosed = false;
                    }
                });

            //OKだったら状態を保持した状態で、機能選択に戻る
            if (isClosed)
            {
                // A fresh language view model is initialized and handed to the device selection
                // view model with RestoreSelection set. That window is raised before this toolbar
                // closes.
                var viewModel = new SwitchLanguageViewModel();
                viewModel.Initialize(null);
                var newVm = new SelectDeviceMotorViewModel()
                {
                    RestoreSelection = true,
                    SwitchLangVm = viewModel
                };
                OpenNewWindowNotification openNewWindowNote = new OpenNewWindowNotification
                {
                    DataContext = newVm
                };

                openSelectDeviceMonitorWindowRequest_.Raise(
                    openNewWindowNote);

                // Closes while isGoBack is still true, so OnClosing skips its confirmations and
                // OnUninitialize keeps the application alive and destroys the model.
                CloseView(false);
            }
            // Reset on both paths, so a later normal close asks for confirmation again.
            isGoBack = false;
            Logger.Debug(LOG_EVENT_ID, "MainToolBarViewModel/GoBackExecute");
        }
        #endregion GoBackCommand


        #region SendBulkDataCommand
        private DelegateCommand sendBulkDataCommand_;
        public DelegateCommand SendBulkDataCommand
        {
            get
            {
                if (sendBulkDataCommand_ == null)
                {
                    this.sendBulkDataCommand_ = new DelegateCommand(SendBulkDataExecute);
                }
                return this.sendBulkDataCommand_;
            }
        }

        /// <summary>
        /// Bulk send: the checks run first. The BulkDataSendRecv safety flag is then cleared and
        /// the window disabled for the whole operation, and each return path after that sets both
        /// back.
        /// </summary>
        private void SendBulkDataExecute()
        {
            //一括データ送信
            //排他制御チェック
            if (!CheckCanSendBulkData())
            {
                return;
            }

            // With this flag cleared, the oscilloscope and ObdeLor checks refuse to open and
            // ExclusiveCheckGoback reports the bulk data message.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv, false);
            WindowIsEnable = false;

            // A local with the same name as the field, used only for the file dialog parameters.
            GlobalVariableSet global = GlobalVariableSet.Instance;

            string equals, func, suffix;
            // equals receives the device series. Only series and function reach the open dialog;
            // the suffix is used by the receive path.
            GetFileDialogParameters(global, out equals, out func, out suffix);

            // ファイル選択ダイアログを表示
            string filepath;
            // A cancel, or a file whose extension is not registered, restores the flag and window
            // state and stops.
            if (!this.ShowOpenFileDialog(equals, func, out filepath))
            {
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv, true);     //排他フラグをフリー状態
                WindowIsEnable = true;
                return;
            }

            string filename = "";
            string directory = "";

            // 入力ファイルのディレクトリパスを取得
            filename = System.IO.Path.GetFileName(filepath);       // フォルダ名除く
            // Removes the file name to leave the folder with its trailing separator; for example
            // C:\work\backup.dat gives C:\work\.
            directory = filepath.Replace(filename, "");     // ファイル名除く：ディレクトリパスに編集

            // Stored as the current directory before the file is read, so it is kept even if
            // reading fails.
            Settings.SetValue("currentdirectory", directory, true);

            // Filled by ReadFile, which also receives the connection.
            BulkData bd = null;

            // 一括データ読込
            BulkDataFileControl bdfc = new BulkDataFileControl();
            // ファイルの読込
            if (!bdfc.ReadFile(filepath, Connection, out bd))
            {
                // 読込エラーダイアログ表示
                ShowTaskModalMessage(
                   READ_XML_ERROR_MESSAGE,
                   VPH_COMMON_DIALOGTITLE,
                   MessageBoxButton.OK,
                   MessageBoxImage.Error);
                // Read failure: a task-modal error, then the flag and window state are restored.
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv, true);      //排他フラグをフリー状態
                WindowIsEnable = true;
                return;
            }

            // 読み込んだ一括データをサーボドライバへ書き込む
            writeDeviceValueRequest_.Raise(
                new CommunicateBulkDataNotification(bd) { Connection = Connection }, n =>
                {
                    // Errors reported by the write handler are shown here; a successful write
                    // shows nothing from this method.
                    if (!n.Confirmed)
                    {
                        ShowMessage(n.ErrorMessage, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                });

            // Restored after Raise returns, whatever the write outcome.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv, true);        //排他フラグをフリー状態
            WindowIsEnable = true;
        }


        #endregion SendBulkDataCommand

        #region ReceiveBulkDataCommand
        private DelegateCommand receiveBulkDataCommand_;
        public DelegateCommand ReceiveBulkDataCommand
        {
            get
            {
                if (receiveBulkDataCommand_ == null)
                {
                    this.receiveBulkDataCommand_ = new DelegateCommand(ReceiveBulkDataExecute);
                }
                return this.receiveBulkDataCommand_;
            }
        }
        /// <summary>
        /// 一括データ受信
        /// </summary>
        private void ReceiveBulkDataExecute()
        {
            // 一括データ受信
            if (!this.CheckCanReceiveBulkData())
            {
                return;
            }

            // A local with the same name as the field, also passed on to OutputBulkDataFile
            // through the callback.
            GlobalVariableSet global = GlobalVariableSet.Instance;

            string equals, func, suffix;
            GetFileDialogParameters(global, out equals, out func, out suffix);

            // Receive checks run before the save dialog. The busy state begins only once a file
            // name is confirmed, so a cancelled dialog leaves nothing to restore.
            string filePath = "";

            // ファイル選択ダイアログを表示
            if (ShowSaveFileDialog(equals,
                            func,
                            suffix,
                            out filePath))
            {
                // 排他フラグをストップ状態
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv, false);
                // From here until the request returns, other transfers and the windows checked
                // against the flag are blocked.
                WindowIsEnable = false;
            }
            else
            {
                return;
            }

            string filename = System.IO.Path.GetFileName(filePath);
            // Same folder extraction as the send path, saved as the current directory before
            // reading from the device.
            string directory = filePath.Replace(filename, "");

            Settings.SetValue("currentdirectory", directory, true);

            // 一括データをサーボドライバから受信してファイルに書き込む
            CommunicateBulkDataNotification readDeviceValueNote = new CommunicateBulkDataNotification();
            // The handler reads the device and calls back with this notification, and its BulkData
            // is written to the chosen file.
            readDeviceValueNote.Connection = Connection;
            readDeviceValueRequest_.Raise(
                readDeviceValueNote, n =>
                {
                    OutputBulkDataFile(filePath, global, n);
                });

            // 排他フラグをフリー状態
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv, true);
            // Restored after Raise returns, whether or not the file was written.
            WindowIsEnable = true;
        }


        /// <summary>
        /// Writes received bulk data to filePath. A failed receive only shows its ErrorMessage;
        /// otherwise the file is overwritten, and any exception is logged and reported as a write
        /// error.
        /// </summary>
        public void OutputBulkDataFile(string filePath, GlobalVariableSet global, CommunicateBulkDataNotification cbdn)
        {
            BulkData data = null;
            if (cbdn.Confirmed)
            {
                data = cbdn.BulkData;
            }
            else
            {
                ShowMessage(cbdn.ErrorMessage,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return;
            }

            try
            {
                // UTF8Encoding(false) writes no byte order mark, and a StreamWriter with append
                // false replaces an existing file.
                System.Text.Encoding UTF8N = new UTF8Encoding(false);
                // 出力write
                using (StreamWriter sw = new StreamWriter(filePath, false, UTF8N))
                {
                    // 一括データファイルへの書き込みを行う
                    BulkDataFileControl fileControl = new BulkDataFileControl();
                    // The global value set is handed to WriteFile together with the received data.
                    fileControl.WriteFile(sw, global, data);
                }
            }
            catch (System.Exception ex)
            {
                // ログ
                Logger.ErrorException(LOG_EVENT_ID, ex);

                // エラーダイアログ表示 
                string message = LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage");
                ShowMessage(message,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        #endregion ReceiveBulkDataCommand

        #region EndCommand

        private DelegateCommand endCommand_;
        public DelegateCommand EndCommand
        {
            get
            {
                if (endCommand_ == null)
                {
                    this.endCommand_ = new DelegateCommand(EndExecute);
                }
                return this.endCommand_;
            }
        }

        /// <summary>
        /// Closes with isGoBack false, so OnClosing asks for confirmation and OnUninitialize shuts
        /// the application down.
        /// </summary>
        private void EndExecute()
        {
            //強制的に終了するかユーザに確認を行う。
            this.CloseView(false);
        }
        #endregion EndCommand

        #region VersioninfoCommand
        private DelegateCommand versioninfoCommand_;
        public DelegateCommand VersioninfoCommand
        {
            get
            {
                if (versioninfoCommand_ == null)
                {
                    this.versioninfoCommand_ = new DelegateCommand(VersioninfoExecute);
                }
                return this.versioninfoCommand_;
            }
        }

        /// <summary>
        /// Raises the version information request with an empty notification and an empty callback.
        /// </summary>
        private void VersioninfoExecute()
        {
            OpenNewWindowNotification openNewWindowNote = new OpenNewWindowNotification();

            openVersionInfoRequest_.Raise(
                openNewWindowNote, n =>
                {
                });
        }
        #endregion VersioninfoCommand

        #region SwitchConnectCommand

        /// <summary>
        /// 接続切替コマンド
        /// </summary>
        private DelegateCommand switchConnectCommand_;

        /// <summary>
        /// 接続切替コマンドを取得します。
        /// </summary>
        public ICommand SwitchConnectCommand
        {
            get
            {
                if (switchConnectCommand_ == null)
                {
                    this.switchConnectCommand_ =
                        new DelegateCommand(SwitchConnect);
                }
                return this.switchConnectCommand_;
            }
        }

        /// <summary>
        /// Toggles the connection. When the model reports ForceClose, the user is asked to reopen
        /// and Connect runs; for any other status, the user is asked to close and ForceDisconnect
        /// runs. Any answer but Yes does nothing.
        /// </summary>
        private void SwitchConnect()
        {
            MainToolBarModel mainToolbarModel = MainToolBarModel.Instance;

            if (mainToolbarModel.CommunicationStatus == CommunicationStatus.
                ForceClose)
            {
                if (ShowMessage(
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning,
                        "mainToolBarConfirmUsbOpenMessage")
                    != MessageBoxResult.Yes)
                {
                    return;
                }

                Connect();
            }
            else
            {
                if (ShowMessage(
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning,
                        "mainToolBarConfirmUsbCloseMessage")
                    != MessageBoxResult.Yes)
                {
                    return;
                }

                ForceDisconnect();
            }
        }

        private void Connect()
        {
            IDeviceConnectService connection
                = ServiceFactory.Instance.DeviceConnectService;

            MainToolBarModel model = MainToolBarModel.Instance;
            try
            {
                // 再接続する
                connection.ResumeDevice(Connection);
                // The status becomes Open only after ResumeDevice returns. A ServiceException is
                // logged and sets Close, without a dialog.
                model.CommunicationStatus = CommunicationStatus.Open;

            }
            catch (ServiceException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                model.CommunicationStatus = CommunicationStatus.Close;
            }
        }

        private void ForceDisconnect()
        {
            IDeviceConnectService connection
                = ServiceFactory.Instance.DeviceConnectService;

            try
            {
                // On success the status becomes ForceClose, which SwitchConnect later reads to
                // offer reconnection. On failure the status is left as it was and an error is
                // shown.
                connection.SusppendDevice(Connection);
                MainToolBarModel.Instance.CommunicationStatus =
                    CommunicationStatus.ForceClose;
            }
            catch (ServiceException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);

                ShowErrorMessage("mainToolBarUsbCloseErrorMessage");
            }
        }

        #endregion SwitchConnectCommand

        #region ResetRestartCommand

        /// <summary>
        /// ドライバリセットコマンド
        /// </summary>
        private DelegateCommand resetRestartCommand_;

        /// <summary>
        /// ドライバリセットコマンドを取得します。
        /// </summary>
        public DelegateCommand ResetRestartCommand
        {
            get
            {
                if (resetRestartCommand_ == null)
                {
                    this.resetRestartCommand_ =
                        new DelegateCommand(ResetRestartExecute);
                }
                return this.resetRestartCommand_;
            }
        }

        private void ResetRestartExecute()
        {
            try
            {
                MainToolBarModel mainToolBar = MainToolBarModel.Instance;

                // IsNeedReset chooses between reset and restart, and the communication mode
                // chooses the variant of each. A UsbException from any of them becomes the USB
                // access error.
                RestartNecessities restartNecessity = mainToolBar.RestartNecessity;
                bool isCommunicationMode =
                    mainToolBar.IsCommunicationMode();

                if (mainToolBar.IsNeedReset)
                {
                    if (isCommunicationMode)
                    {
                        ResetDeviceForCommunicationMode();
                    }
                    else
                    {
                        ResetDevice();
                    }
                }
                else
                {
                    if (isCommunicationMode)
                    {
                        RestartDeviceForCommunicationMode();
                    }
                    else
                    {
                        RestartDevice();
                    }
                }
            }
            catch (UsbException)
            {
                ShowTaskModalMessage(USB_ACCESS_ERROR,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Restart sequence: refuse while the motor is energized, ask for the confirmation that
        /// matches the restart reason, and run CheckDeviceRestart. The motor check then repeats,
        /// because its state can change while the dialogs are open, before the service restarts the
        /// device.
        /// </summary>
        private void RestartDevice()
        {
            MainToolBarModel mainToolBar = MainToolBarModel.Instance;
            if (CheckEnergizedMotor())
            {
                return;
            }

            if (!ConfirmRestartDevice())
            {
                return;
            }

            if (!CheckDeviceRestart())
            {
                return;
            }

            if (CheckEnergizedMotor())
            {
                return;
            }

            try
            {
                ServiceFactory factory = ServiceFactory.Instance;
                IDeviceConnectService service = factory.DeviceConnectService;
                // A RestartException is only logged, with no dialog from this method.
                service.Restart(Connection);
            }
            catch (RestartException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }
        }

        /// <summary>
        /// Returns true after showing the cannot-restart error when the MTON signal is on; false
        /// lets the caller continue.
        /// </summary>
        private bool CheckEnergizedMotor()
        {
            bool isEnergize = MainToolBarModel.Instance.IsMtonSignalOn();
            if (isEnergize)
            {
                ShowErrorMessage("mainToolBarCantRestartMessage");
            }

            return isEnergize;
        }

        private bool ConfirmRestartDevice()
        {
            MainToolBarModel mainToolBar = MainToolBarModel.Instance;
            string message = string.Empty;

            // Maps the reason for the pending restart to a message key; for example,
            // ForReflectParameter asks with mainToolBarCheckRestartMessage. Any other reason
            // returns false at once, so neither a dialog nor a restart happens.
            switch (mainToolBar.RestartNecessity)
            {
                case RestartNecessities.ForSwitchNormalMode:
                    message = "mainToolBarSwitchToNormalModeMessage";
                    break;
                case RestartNecessities.ForReflectParameter:
                    message = "mainToolBarCheckRestartMessage";
                    break;
                case RestartNecessities.ForReflectAPCData:
                    message = "mainToolBarCheckRestartForReflectAPCDataMessage";
                    break;
                default:
                    return false;
            }

            // Only OK counts as consent; Cancel or closing the dialog returns false.
            return ShowMessage(MessageBoxButton.OKCancel,
                MessageBoxImage.Warning,
                message) == MessageBoxResult.OK;
        }

        /// <summary>
        /// Communication mode variant: the network check replaces the motor check and repeats after
        /// the dialogs, and the device is switched to communication mode instead of restarted.
        /// </summary>
        private void RestartDeviceForCommunicationMode()
        {
            if (CheckCommunicatingNetwork())
            {
                return;
            }

            if (!ConfirmRestartDevice())
            {
                return;
            }

            if (!CheckDeviceRestart())
            {
                return;
            }

            if (CheckCommunicatingNetwork())
            {
                return;
            }
            try
            {
                ServiceFactory factory = ServiceFactory.Instance;
                IDeviceConnectService service = factory.DeviceConnectService;
                service.SwitchToCommunicationMode(Connection);
            }
            catch (RestartException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }
        }

        private bool CheckCommunicatingNetwork()
        {
            // IsAvailableReboot returning false counts as communicating and refuses the restart.
            bool communicating =
                !(MainToolBarModel.Instance.IsAvailableReboot());

            if (communicating)
            {
                ShowErrorMessage("mainToolBarNetWorkModeCantRestartMessage");
            }

            return communicating;
        }

        /// <summary>
        /// Reset in normal mode uses the same energized-motor guard before and after the OK/Cancel
        /// dialog, then the model sends the reset signal. Unlike restart, there is no
        /// CheckDeviceRestart step.
        /// </summary>
        private void ResetDevice()
        {
            MainToolBarModel mainToolBar = MainToolBarModel.Instance;
            if (CheckEnergizedMotorForReset())
            {
                return;
            }

            if (!ConfirmResetDevice())
            {
                return;
            }

            if (CheckEnergizedMotorForReset())
            {
                return;
            }

            mainToolBar.SendResetSignal();
        }

        private bool CheckEnergizedMotorForReset()
        {
            // Same MTON test as CheckEnergizedMotor, with the reset-specific message.
            bool isEnergize = MainToolBarModel.Instance.IsMtonSignalOn();
            if (isEnergize)
            {
                ShowErrorMessage("mainToolBarCantRSTSignalMessage");
            }

            return isEnergize;
        }

        private bool ConfirmResetDevice()
        {
            return ShowMessage(MessageBoxButton.OKCancel,
                MessageBoxImage.Warning,
                "mainToolBarCheckRSTSignalMessage") == MessageBoxResult.OK;
        }

        /// <summary>
        /// Reset in communication mode uses the reset messages for its checks and confirmation, but
        /// ends with the same SwitchToCommunicationMode call as the restart variant.
        /// </summary>
        private void ResetDeviceForCommunicationMode()
        {
            if (CheckCommunicatingNetworkForReset())
            {
                return;
            }

            if (!ConfirmResetDevice())
            {
                return;
            }

            if (!CheckDeviceRestart())
            {
                return;
            }

            if (CheckCommunicatingNetworkForReset())
            {
                return;
            }
            try
            {
                var factory = ServiceFactory.Instance;
                var service = factory.DeviceConnectService;
                service.SwitchToCommunicationMode(Connection);
            }
            catch (RestartException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }
        }

        /// <summary>
        /// Same test as CheckCommunicatingNetwork, with the reboot-specific message key.
        /// </summary>
        private bool CheckCommunicatingNetworkForReset()
        {
            bool communicating =
                !(MainToolBarModel.Instance.IsAvailableReboot());

            if (communicating)
            {
                ShowErrorMessage("mainToolBarNetworkModeCantRebootMessage");
            }

            return communicating;
        }



        /// <summary>
        /// Target of the RestartDeviceFailed delegate given to the model in OnInitialize.
        /// </summary>
        private void RestartDeviceFailed()
        {
            ShowTaskModalErrorMessage("commonRestartErrorMsg");
        }
        #endregion ResetRestartCommand

        #region TestNetworkModeCommand

        private DelegateCommand testNetworkModeCommand_;
        public DelegateCommand TestNetworkModeCommand
        {
            get
            {
                if (testNetworkModeCommand_ == null)
                {
                    this.testNetworkModeCommand_ = new DelegateCommand(TestFunctionalModeSwitchExecute);
                }
                return this.testNetworkModeCommand_;
            }
        }

        private void TestFunctionalModeSwitchExecute()
        {
            try
            {
                // The returned index is not used. A UsbException while reading it shows the USB
                // error and skips opening the window.
                MainToolBarModel.Instance.GetNetworkModeIndex();
                OpenFunctionalModeSwitchingWindow();
            }
            catch (UsbException)
            {
                ShowTaskModalMessage(USB_ACCESS_ERROR,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        #endregion TestNetworkModeCommand

        #region NetworkModeCommand
        /// <summary>
        /// ネットワークモードボタンへバインドするコマンド
        /// </summary>
        private DelegateCommand networkModeCommand_;
        public DelegateCommand NetworkModeCommand
        {
            get
            {
                if (networkModeCommand_ == null)
                {
                    this.networkModeCommand_ =
                        new DelegateCommand(FunctionalModeSwitchExecute);
                }
                return this.networkModeCommand_;
            }
        }

        /// <summary>
        /// Network mode button: USB must be open, and then the model's network mode index decides
        /// what happens.
        /// </summary>
        private void FunctionalModeSwitchExecute()
        {
            try
            {
                // USB 切断の場合は抜ける
                if (!MainToolBarModel.Instance.UsbIsOpen)
                {
                    ShowTaskModalMessage(
                        USB_ACCESS_ERROR,
                        VPH_COMMON_DIALOGTITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);

                    return;
                }

                // Index 2 or 3 opens the switching window; 1 or 4 shows the maintenance mode
                // message; 6 shows the MTON signal message; 5 shows the communication mode
                // message. Any other index does nothing.
                switch (MainToolBarModel.Instance.GetNetworkModeIndex())
                {
                    case 2:
                    case 3:
                        OpenFunctionalModeSwitchingWindow();
                        break;
                    case 1:
                    case 4:
                        ShowMessage(CANT_SWITCHING_MAINTENANCE_MODE_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        break;
                    case 6:
                        ShowMessage(CANT_SWITCHING_COMMUNICATION_MODE_MTON_SIGNAL_ON_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        break;
                    case 5:
                        ShowMessage(CANT_SWITCHING_COMMUNICATION_MODE_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        break;
                }
            }
            catch (UsbException)
            {
                ShowTaskModalMessage(USB_ACCESS_ERROR,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void OpenFunctionalModeSwitchingWindow()
        {
            // Window exclusion is checked before communication exclusion, and each shows its own
            // message on failure.
            if (!CheckFunctionalModeExclusion())
            {
                return;
            }

            ConnectionWindowNotification functionalModeSwitchingWindow =
                new ConnectionWindowNotification
                {
                    Connection = Connection,
                };
            // The switching window receives only the connection, and its result is not used.
            openFunctionalModeSwitchingWindowRequest_.Raise(
                functionalModeSwitchingWindow,
                n => { });
        }

        #endregion NetworkModeCommand

        #region Request

        /// <summary>
        /// 機能選択画面表示要求Reqest
        /// </summary>
        private InteractionRequest<OpenNewWindowNotification> openSelectDeviceMonitorWindowRequest_;
        public IInteractionRequest OpenSelectDeviceMonitorWindowRequest
        {
            get
            {
                if (openSelectDeviceMonitorWindowRequest_ == null)
                {
                    this.openSelectDeviceMonitorWindowRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.openSelectDeviceMonitorWindowRequest_;
            }
        }

        /// <summary>
        /// 共通メニュー画面表示要求Reqest
        /// </summary>
        private InteractionRequest<DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OpenNewWindowNotification> openSelectMenuWindowRequest_;
        /// <summary>
        /// Typed with the DataEditingSoftware notification, which carries a Connection, unlike the
        /// common OpenNewWindowNotification.
        /// </summary>
        public IInteractionRequest OpenSelectMenuWindowRequest
        {
            get
            {
                if (openSelectMenuWindowRequest_ == null)
                {
                    this.openSelectMenuWindowRequest_ = new InteractionRequest<DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OpenNewWindowNotification>();
                }
                return this.openSelectMenuWindowRequest_;
            }
        }

        /// <summary>
        /// 戻る画面表示要求Reqest
        /// </summary>
        private InteractionRequest<OpenNewWindowNotification> goBackRequest_;
        public IInteractionRequest GoBackRequest
        {
            get
            {
                if (goBackRequest_ == null)
                {
                    this.goBackRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.goBackRequest_;
            }
        }

        /// <summary>
        /// バージョン情報画面表示要求Reqest
        /// </summary>
        private InteractionRequest<OpenNewWindowNotification> openVersionInfoRequest_;
        public IInteractionRequest OpenVersionInfoRequest
        {
            get
            {
                if (openVersionInfoRequest_ == null)
                {
                    this.openVersionInfoRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.openVersionInfoRequest_;
            }
        }

        /// <summary>
        /// ファイル保存画面表示要求Reqest
        /// </summary>
        private InteractionRequest<SelectSaveFileNotification> saveFileRequest_;
        /// <summary>
        /// Raised by ShowSaveFileDialog for the bulk receive target file.
        /// </summary>
        public IInteractionRequest SaveFileRequest
        {
            get
            {
                if (saveFileRequest_ == null)
                {
                    this.saveFileRequest_ = new InteractionRequest<SelectSaveFileNotification>();
                }
                return this.saveFileRequest_;
            }
        }

        /// <summary>
        /// ファイルオープン画面表示要求Reqest
        /// </summary>
        private InteractionRequest<SelectOpenFileNotification> openFileRequest_;
        /// <summary>
        /// Shared by the oscilloscope file command and ShowOpenFileDialog for bulk send.
        /// </summary>
        public IInteractionRequest OpenFileRequest
        {
            get
            {
                if (openFileRequest_ == null)
                {
                    this.openFileRequest_ = new InteractionRequest<SelectOpenFileNotification>();
                }
                return this.openFileRequest_;
            }
        }

        /// <summary>
        /// 自動チューニング画面表示要求Reqest
        /// </summary>
        private InteractionRequest<ConnectionWindowNotification> openAutoTuningWindowRequest_;
        public IInteractionRequest OpenAutoTuningWindowRequest
        {
            get
            {
                if (openAutoTuningWindowRequest_ == null)
                {
                    this.openAutoTuningWindowRequest_ = new InteractionRequest<ConnectionWindowNotification>();
                }
                return this.openAutoTuningWindowRequest_;
            }
        }



        private InteractionRequest<ConnectionWindowNotification>
            openAutoAdjustmentWindowRequest_;
        public IInteractionRequest OpenAutoAdjustmentWindowRequest
        {
            get
            {
                if (openAutoAdjustmentWindowRequest_ == null)
                {
                    this.openAutoAdjustmentWindowRequest_ =
                        new InteractionRequest<ConnectionWindowNotification>();
                }
                return this.openAutoAdjustmentWindowRequest_;
            }
        }

        /// <summary>
        /// ウィザード画面表示要求Reqest
        /// </summary>
        private InteractionRequest<ConnectionWindowNotification> openWizardWindowRequest_;
        public IInteractionRequest OpenWizardWindowRequest
        {
            get
            {
                if (openWizardWindowRequest_ == null)
                {
                    this.openWizardWindowRequest_ =
                        new InteractionRequest<ConnectionWindowNotification>();
                }
                return this.openWizardWindowRequest_;
            }
        }


        /// <summary>
        /// 機能切り替え画面表示要求Reqest
        /// </summary>
        private InteractionRequest<ConnectionWindowNotification> openFunctionalModeSwitchingWindowRequest_;
        public IInteractionRequest OpenFunctionalModeSwitchingWindowRequest
        {
            get
            {
                if (openFunctionalModeSwitchingWindowRequest_ == null)
                {
                    this.openFunctionalModeSwitchingWindowRequest_ = new InteractionRequest<ConnectionWindowNotification>();
                }
                return this.openFunctionalModeSwitchingWindowRequest_;
            }
        }

        private InteractionRequest<OpenNewWindowNotification> openStatusViewWindowRequest_;
        public IInteractionRequest OpenStatusViewWindowRequest
        {
            get
            {
                if (openStatusViewWindowRequest_ == null)
                {
                    this.openStatusViewWindowRequest_ =
                        new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.openStatusViewWindowRequest_;
            }
        }

        private InteractionRequest<OpenNewWindowNotification> openOscWindowRequest_;
        public IInteractionRequest OpenOscilloscopeWindowRequest
        {
            get
            {
                if (openOscWindowRequest_ == null)
                {
                    this.openOscWindowRequest_ =
                        new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.openOscWindowRequest_;
            }
        }

        private InteractionRequest<OpenNewWindowNotification> openOscTestWindowRequest_;
        public IInteractionRequest OpenOscTestWindowRequest
        {
            get
            {
                if (openOscTestWindowRequest_ == null)
                {
                    this.openOscTestWindowRequest_ =
                        new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.openOscTestWindowRequest_;
            }
        }

        private InteractionRequest<OpenNewWindowNotification> ObdeLorWindowRequest_;
        public IInteractionRequest ObdeLorWindowRequest
        {
            get
            {
                if (ObdeLorWindowRequest_ == null)
                {
                    this.ObdeLorWindowRequest_ =
                        new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.ObdeLorWindowRequest_;
            }
        }

        /// <summary>
        /// 進捗表示要求Request
        /// </summary>
        private InteractionRequest<OpenNewWindowNotification> openProgressReportWindowRequest_;
        /// <summary>
        /// Used by OpenOscilloscopeFile to show loading progress for an oscilloscope file.
        /// </summary>
        public IInteractionRequest OpenProgressReportWindowRequest
        {
            get
            {
                if (openProgressReportWindowRequest_ == null)
                {
                    this.openProgressReportWindowRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.openProgressReportWindowRequest_;
            }
        }

        /// <summary>
        /// 異なる装置接続ツールチップ表示要求
        /// </summary>
        InteractionRequest<OpenToolTipNotification> openDifferentDeviceToolTipRequest_;
        /// <summary>
        /// The notification's Duration comes from the model's DifferentDeviceToolTipInitShowTime.
        /// </summary>
        public IInteractionRequest OpenDifferentDeviceToolTipRequest
        {
            get
            {
                if (openDifferentDeviceToolTipRequest_ == null)
                {
                    this.openDifferentDeviceToolTipRequest_ = new InteractionRequest<OpenToolTipNotification>();
                }
                return this.openDifferentDeviceToolTipRequest_;
            }
        }

        /// <summary>
        /// ツールチップクローズ要求
        /// </summary>
        InteractionRequest<InteractionRequestNotification> closeDifferentDeviceToolTipRequest_;
        /// <summary>
        /// Raised with an empty notification whenever the mismatch clears or the window is
        /// minimized.
        /// </summary>
        public IInteractionRequest CloseDifferentDeviceToolTipRequest
        {
            get
            {
                if (closeDifferentDeviceToolTipRequest_ == null)
                {
                    this.closeDifferentDeviceToolTipRequest_ = new InteractionRequest<InteractionRequestNotification>();
                }
                return this.closeDifferentDeviceToolTipRequest_;
            }
        }
        #endregion Request

        #endregion メイン


        /// <summary>
        /// Bulk receive checks, in order: blocking windows, receive exclusivity, then USB, the
        /// motor number and two questions. The first failure stops the chain after showing its own
        /// message.
        /// </summary>
        public bool CheckCanReceiveBulkData()
        {
            bool isCheckOk = true;

            //排他制御：一括受信可能チェック
            if (!ShowBulkDataMessage()) { isCheckOk = false; }
            //排他制御：通信排他エラーの場合に、メッセージを表示して戻ります。
            else if (!ShowExclusiveMessage(1)) { isCheckOk = false; }
            //最終確認：通信排他エラーの場合に、メッセージを表示して戻ります。
            else if (!ShowFinalConfirmationReceiveMessage(this.UsbIsOpen)) { isCheckOk = false; };

            return isCheckOk;
        }

        /// <summary>
        /// Bulk send checks: the same window and exclusivity checks with mode 0, then USB and a
        /// single write confirmation.
        /// </summary>
        public bool CheckCanSendBulkData()
        {
            bool isCheckOk = true;

            //排他制御：一括送信可能チェック
            if (!ShowBulkDataMessage()) { isCheckOk = false; }
            //排他制御：通信排他エラーの場合に、メッセージを表示して戻ります。
            else if (!ShowExclusiveMessage(0)) { isCheckOk = false; }
            //最終確認：通信排他エラーの場合に、メッセージを表示して戻ります。
            else if (!ShowFinalConfirmationSendMessage(this.UsbIsOpen)) { isCheckOk = false; };

            return isCheckOk;
        }

        /// <summary>
        /// Asks the view for open windows that block a bulk transfer; the first one found is named
        /// in a task-modal error.
        /// </summary>
        private bool ShowBulkDataMessage()
        {
            bool isCheckOk = true;

            // ObdeLor（オシロスコープ、周波数スペクトラム、周波数応答測定）のどれかが開いているか確認する
            GetAlreadyOpenedWindowNotification notification
               = new GetAlreadyOpenedWindowNotification();
            // Confirmed starts true. DetectedWindow is read right after Raise returns, so the
            // view's handler has to fill it during the call.
            notification.Confirmed = true;
            getAlreadyOpenedWindowRequest_.Raise(
                notification,
                n =>
                {
                });

            // 開いていたらメッセージ表示して終わり
            if (notification.DetectedWindow.Count > 0)
            {
                string msg = CommonMethods.GetMessageAlreadyOpend(
                    ConvertToType(notification.DetectedWindow[0]));
                ShowTaskModalMessage(
                    msg,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                isCheckOk = false;
            }

            return isCheckOk;
        }


        /// <summary>
        /// 排他ロックチェック
        /// </summary>
        /// <param name="mode">送信：0 受信：1 戻る：2</param>
        /// <returns></returns>
        private bool ShowExclusiveMessage(int mode)
        {
            // A non-empty message from ExclusiveCheck means a blocking state. It is shown
            // task-modal and false is returned.
            bool isCheckOk = true;

            string message;
            message = ExclusiveCheck(mode); //送信：0 受信：1 戻る：2

            //排他制御：一括送受信可能チェック
            if (!string.IsNullOrEmpty(message))
            {
                ShowTaskModalMessage(
                    message,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                isCheckOk = false;
            }

            return isCheckOk;
        }

        /// <summary>
        /// 排他ロックチェック
        /// </summary>
        /// <param name="send_receive_val"></param>
        /// <returns></returns>
        private string ExclusiveCheck(int send_receive_val)
        {
            // Any mode other than 0, 1 or 2 yields an empty message, which callers treat as no
            // conflict.
            string message = "";

            if (send_receive_val == 0)
            {
                message = ExclusiveCheckSend();
            }
            else if (send_receive_val == 1)
            {
                message = ExclusiveCheckReceve();
            }
            else if (send_receive_val == 2)//戻る
            {
                message = ExclusiveCheckGoback();
            }

            return message;
        }

        /// <summary>
        /// Checks the parameter, program, indirect data and free curve windows in that order. The
        /// first window type not in a safe state picks the message.
        /// </summary>
        private string ExclusiveCheckSend()
        {
            string message = "";

            if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.
                    WindowType.ParameterSettingWindow))
            {
                message = PARAMETER_SENDRECEIVE_CAN_NOT_SEND;
            }
            else if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.
                    WindowType.ProgramSettingWindow))
            {
                message = PROGRAM_SENDRECEIVE_CAN_NOT_SEND;
            }
            else if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.
                    WindowType.IndirectDataSettingWindow))
            {
                message = INDIRECT_SENDRECEIVE_CAN_NOT_SEND;
            }
            else if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.
                    WindowType.SetFreeCurvePatternWindow))
            {
                message = FREECURVE_SENDRECEIVE_CAN_NOT_SEND;
            }

            return message;
        }

        /// <summary>
        /// Same order and else-if structure as the send check, returning the receive messages.
        /// </summary>
        private string ExclusiveCheckReceve()
        {
            string message = "";

            if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.WindowType.
                    ParameterSettingWindow))
            {
                message = PARAMETER_SENDRECEIVE_CAN_NOT_RECEIVE;
            }
            else if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.WindowType.
                    ProgramSettingWindow))
            {
                message = PROGRAM_SENDRECEIVE_CAN_NOT_RECEIVE;
            }
            else if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.WindowType.
                    IndirectDataSettingWindow))
            {
                message = INDIRECT_SENDRECEIVE_CAN_NOT_RECEIVE;
            }
            else if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.WindowType.
                    SetFreeCurvePatternWindow))
            {
                message = FREECURVE_SENDRECEIVE_CAN_NOT_RECEIVE;
            }

            return message;
        }

        /// <summary>
        /// These are separate if statements, so each later failing check overwrites the message and
        /// the last one wins. A window found by the go-back request then replaces them all. For
        /// example, an unsafe parameter window plus an active bulk transfer gives the bulk data
        /// message.
        /// </summary>
        private string ExclusiveCheckGoback()
        {
            string message = "";

            if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.WindowType.
                    ParameterSettingWindow))
            {
                message = PARAMETER_SENDRECEIVE_NON_RETURN;
            }

            if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.WindowType.
                    ProgramSettingWindow))
            {
                message = PROGRAM_SENDRECEIVE_NON_RETURN;
            }

            if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.WindowType.
                    IndirectDataSettingWindow))
            {
                message = INDIRECT_SENDRECEIVE_NON_RETURN;
            }

            if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.WindowType.
                    OscilloscopeWindow))
            {
                message = OSCILLO_SENDRECEIVE_NON_RETURN;
            }

            if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.WindowType.
                    OscTestWindow))
            {
                message = OSCILLO_SENDRECEIVE_NON_RETURN;
            }

            if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.WindowType.
                    FrequencySpectrumWindow))
            {
                message = FREQSPEC_SENDRECEIVE_NON_RETURN;
            }

            if (!GlobalVariableSet.
                GetSafetyStatus(
                    GlobalVariableSet.WindowType.
                    BulkDataSendRecv))
            {
                message = BULKDATA_SENDRECEIVE_NON_RETURN;
            }
            GetAlreadyOpenedWindowNotification notification =
               new GetAlreadyOpenedWindowNotification();
            notification.Confirmed = true;
            // Uses the go-back request, whose DetectedWindow is read immediately after Raise.
            getAlreadyOpenedWindowOnGobackRequest_.Raise(notification,
                n =>
                {
                });

            // 開いていたらメッセージ表示して終わり
            if (notification.DetectedWindow.Count > 0)
            {
                // Uses the go-back form of the already-open message for the first detected window.
                message = CommonMethods.GetMessageAlreadyOpendOnGoback(
                    ConvertToType(notification.DetectedWindow[0]));
            }


            return message;
        }

        /// <summary>
        /// Receive confirmation: USB must be open, the motor number must match the motor type, and
        /// then two Yes/No questions are asked; No to either stops the receive.
        /// </summary>
        private bool ShowFinalConfirmationReceiveMessage(bool isUsbOpen)
        {
            bool isCheckOk = true;
            var notification = new ShowMessageCustumNotification();
            notification.MessageBoxType = ShowMessageCustumNotification.MessageBoxCustumType.TYPE_WIN32;
            notification.ModalType = ShowMessageCustumNotification.MessageBoxModalType.TASKMODAL;

            // USBが開いていなかったら
            if (!isUsbOpen)
            {
                // USB closed: the connection error is shown and the questions are skipped.
                ShowTaskModalMessage(
                    DEVICE_CONNECTION_ERROR_MESSAGE,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }
            //MTYPEとモータNoの整合性を見る
            if (!MainToolBarModel.Instance.CheckMotorNo())
            {
                // ドライバで未設定のモータを接続するエラー
                ShowTaskModalMessage(
                    CONNECTED_UNSETUPMOTOR_MESSAGE,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }

            // First question, about reading from the device; the second below confirms the bulk
            // receive itself.
            if (MessageBoxResult.No ==
                ShowTaskModalMessage(
                    this.READ_FROM_DEVICE_MESSAGE,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question))
            {
                return false;
            }

            // よろしいですか
            if (MessageBoxResult.No ==
                ShowTaskModalMessage(
                    this.BULK_DATARECEIVE_MESSAGE,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question))
            {
                return false;
            }

            return isCheckOk;
        }

        /// <summary>
        /// Send confirmation: USB must be open and one Yes/No write question is asked.
        /// </summary>
        private bool ShowFinalConfirmationSendMessage(bool isUsbOpen)
        {

            bool isCheckOk = true;
            //USBが開いていなかったら
            if (!isUsbOpen)
            {
                ShowTaskModalMessage(
                    DEVICE_CONNECTION_ERROR_MESSAGE,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }

            if (MessageBoxResult.No ==
                ShowTaskModalMessage(
                    this.WRITE_TO_DEVICE_MESSAGE,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question))
            {
                return false;
            }


            return isCheckOk;
        }

        /// <summary> 
        /// 保存ファイルダイアログ設定用パラメータを取得します。
        /// </summary>
        /// <param name="global"></param>
        /// <returns></returns>
        public void GetFileDialogParameters(GlobalVariableSet global, out string series, out string func, out string suffix)
        {
            // Series and function pick the extension and filter text for the dialogs; the suffix
            // is added to names only in the save dialog.
            series = global.GetValue(GlobalVariableSet.GlobalKeys.DEVICE_SERIES) as string;
            func = global.GetValue(GlobalVariableSet.GlobalKeys.FUNCTION) as string;
            suffix = global.GetValue(GlobalVariableSet.GlobalKeys.SUFFIX_NAME) as string;
            // A non-empty suffix gets an underscore prefix, so ABC becomes _ABC; an empty one
            // stays empty. SUFFIX_NAME is expected to hold a string.
            if (suffix.Length > 0)
            {
                suffix = "_" + suffix;
            }
        }

        /// <summary> 
        /// [保存ダイアログ]を表示します。 
        /// </summary> 
        public bool ShowSaveFileDialog(
            string dev,
            string func,
            string suffix,
            out string filepath)
        {
            // The extension for entirely-backup data of this series and function, across all motor
            // classes.
            string ser = ZalroRo.Application.Windows.ResourceUtility.GetExtension(
                        dev,
                        func,
                        ZalroRo.Application.Windows.ResourceUtility.FileType.DAT_EntirelyBackupData,
                            ZalroRo.Application.Windows.ResourceUtility.MOTORCLS_ALL,
                        "",
                        true
                        );
            // The translated format receives the function, then extension plus suffix twice, as
            // its three arguments.
            string filter = string.Format(
                    LanguageXmlSettings.getValue("mainToolBarExtFilterAdb"),
                    func,
                    ser + suffix,
                    ser + suffix);


            // DefaultExt is the bare extension without the suffix, and FileName starts empty.
            SelectSaveFileNotification saveFileNote =
                new SelectSaveFileNotification
                {
                    FileName = "",      // ファイル名
                    DefaultExt = ser,//拡張子
                    Filter = filter,
                    RestoreDirectory = true,    //ディレクトリを保存するかどうか
                };

            saveFileRequest_.Raise(
                saveFileNote,
                n =>
                {

                });

            // filepath is copied from the notification whatever the answer; callers use it only
            // when Confirmed is true.
            filepath = saveFileNote.FileName;

            return saveFileNote.Confirmed;
        }

        /// <summary> 
        /// [ファイル選択ダイアログ]を表示します。 
        /// 拡張子から絞り込みを行う
        /// </summary> 
        public bool ShowOpenFileDialog(
            string dev,
            string func,
            out string filepath)
        {
            // Same extension as the save dialog, but the filter uses the
            // mainToolBarExtFilterAdbWild format and no suffix.
            string ser = ZalroRo.Application.Windows.ResourceUtility.GetExtension(
                                dev,
                                func,
                                ZalroRo.Application.Windows.ResourceUtility.FileType.DAT_EntirelyBackupData,
                                    ZalroRo.Application.Windows.ResourceUtility.MOTORCLS_ALL,
                                "",
                                true
                                );

            string filter = string.Format(
                    LanguageXmlSettings.getValue("mainToolBarExtFilterAdbWild"),
                    func,
                    ser,
                    ser);

            // filepath stays null unless a file with a registered extension is confirmed.
            filepath = null;

            var selectOpenFileNotification = new SelectOpenFileNotification
            {
                FileName = "",      // ファイル名
                Filter = filter,
                RestoreDirectory = true    //ディレクトリを保存するかどうか
            };

            openFileRequest_.Raise(
                selectOpenFileNotification,
                n =>
                {

                });

            //拡張子が登録済みのファイルであるか確認する
            if (selectOpenFileNotification.Confirmed)
            {
                // Only the extension is checked against the registered table, not the series or
                // function.
                if (ZalroRo.Application.Windows.ResourceUtility.GetExtensionTableData(System.IO.Path.GetExtension(selectOpenFileNotification.FileName)) != null)
                {
                    filepath = selectOpenFileNotification.FileName;
                }
                else
                {
                    string message = LanguageXmlSettings.getValue("commonFileSelectErrorMessage");
                    // 選択したファイルの名前だけ取得
                    var choseFileName = System.IO.Path.GetFileName(selectOpenFileNotification.FileName);
                    //　（取得したファイル名＋Error文挿入）通知しました。
                    System.Windows.MessageBox.Show(message + choseFileName, VPH_COMMON_DIALOGTITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    // A rejected file turns the result into a cancel, so the caller restores its
                    // state.
                    selectOpenFileNotification.Confirmed = false;
                }
            }

            return selectOpenFileNotification.Confirmed;
        }





        /// <summary>
        /// パラメータフォームを開きます。※ファイル指定なし
        /// </summary>
        private bool OpenParameterWindow()
        {
            //新規のパラメータ設定Window作成＆表示
            ParameterSettingWindow paramWin = new ParameterSettingWindow(
                Connection,
                false,//更新不要
                true, //ファイル選択
                false,
                false, //UVW検出試運転支援ツール注記表示を表示しない
                isSpMode_ //パラメータ設定画面起動モード（サーボドライバ未接続時専用）
                );
            // The window created with the file-select flag shows its own file dialog.
            string filePath = "";

            filePath = paramWin.SelectFile();
            return OpenParameterWindow(paramWin, filePath);
        }

        /// <summary>
        /// パラメータフォームを開きます。
        /// </summary>
        /// <returns>パラメータフォームを開けた場合はtrue</returns>
        private bool OpenParameterWindow(ParameterSettingWindow paramWin, string filePath)
        {
            // Returns true only when a non-empty path loads and the window is shown. An empty
            // path, a failed load or any exception returns false, and a window that is not visible
            // afterwards is closed.
            bool retFlg = true;
            try
            {
                if (filePath != null && filePath != "")
                {
                    //ファイル指定で新規のパラメータ設定Window作成＆表示
                    paramWin.SetFile(filePath, true);

                    // OpenFile reports a load failure by returning false, which shows the read
                    // error.
                    if (paramWin.OpenFile())
                    {
                        paramWin.Show();
                        retFlg = true;
                    }
                    else
                    {
                        // 読込エラーダイアログ表示
                        ShowMessage(READ_XML_ERROR_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        retFlg = false;
                    }
                }
                else
                {
                    retFlg = false;
                }
                if (!paramWin.IsVisible)
                {
                    paramWin.Close();
                }
            }
            catch (System.Exception)
            {
                retFlg = false;
            }

            return retFlg;
        }

        /// <summary>
        /// パラメータフォーム（パラメータデータ更新用）を開きます。※ファイル指定なし
        /// </summary>
        private bool OpenParameterConversion()
        {
            //新規のパラメータ設定Window作成＆表示
            ParameterSettingWindow paramWin = new ParameterSettingWindow(
                Connection,
                false,//更新不要
                true, //ファイル選択
                true,
                false, //UVW検出試運転支援ツール注記表示を表示しない
                isSpMode_ //パラメータ設定画面起動モード（サーボドライバ未接続時専用）
                );
            // Same dialog step as OpenParameterWindow but with the third flag set; the file is
            // then loaded by OpenFileByUpdate.
            string filePath = "";

            filePath = paramWin.SelectFile();
            return OpenParameterConversion(paramWin, filePath);
        }

        /// <summary>
        /// パラメータフォーム（パラメータデータ更新用）を開きます。※ファイル指定あり
        /// </summary>
        /// <returns>パラメータフォームを開けた場合はtrue</returns>
        private bool OpenParameterConversion(ParameterSettingWindow paramWin, string filePath)
        {
            // Same result rules as OpenParameterWindow. The inner catches pick a message for each
            // failure kind, and the outer catch swallows anything else.
            bool retFlg = true;
            try
            {
                if (filePath != null && filePath != "")
                {
                    //ファイル指定で新規のパラメータ設定Window作成＆表示
                    paramWin.SetFile(filePath, true);

                    try
                    {
                        // OpenFileByUpdate reports failures as exceptions rather than a return
                        // value. A ZalroRoException shows its own message key, XML errors the
                        // read error and IO errors the parameter file error.
                        paramWin.OpenFileByUpdate();
                        // Show runs only when OpenFileByUpdate returned without throwing.
                        paramWin.Show();
                        retFlg = true;
                    }
                    catch (ZalroRo.Common.Utility.ZalroRoException nDEx)
                    {
                        // バージョンエラー
                        ShowMessage(LanguageXmlSettings.getValue(nDEx.MessageKey),
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        // The exception's message key is looked up in the language file to build
                        // the dialog text.
                        retFlg = false;
                    }
                    catch (System.Xml.XmlException)
                    {
                        // 読込エラーダイアログ表示
                        ShowMessage(READ_XML_ERROR_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        retFlg = false;
                    }
                    catch (System.IO.IOException)
                    {
                        // 読込エラーダイアログ表示
                        ShowMessage(READ_PARAMETER_FILE_ERROR,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        retFlg = false;
                    }
                }
                else
                {
                    retFlg = false;
                }
                // A window that was never shown, because of an empty path or any caught failure,
                // is closed here.
                if (!paramWin.IsVisible)
                {
                    paramWin.Close();
                }
            }
            catch (System.Exception)
            {
                retFlg = false;
            }

            return retFlg;
        }

        /// <summary>
        /// プログラムフォームを開きます。
        /// </summary>
        private bool OpenProgramWindow()
        {
            //新規のプログラム設定Window作成＆表示
            ProgramSettingWindow programWin = new ProgramSettingWindow();
            string filePath = "";

            // ProgramSettingWindow opens its own file dialog; an empty result is handled by the
            // overload.
            filePath = programWin.SelectFile();
            return OpenProgramWindow(programWin, filePath);
        }

        /// <summary>
        /// プログラムフォームを開きます。
        /// </summary>
        /// <returns>プログラムフォームを開けた場合はtrue</returns>
        private bool OpenProgramWindow(ProgramSettingWindow programWin, string filePath)
        {
            // Same load, show or close rules as OpenParameterWindow, for program files.
            bool retFlg = true;
            try
            {
                if (filePath != null && filePath != "")
                {
                    //ファイル指定で新規のプログラム設定Window作成＆表示
                    programWin.SetFile(filePath);

                    if (programWin.OpenFile())
                    {
                        programWin.Show();
                        retFlg = true;
                    }
                    else
                    {
                        // 読込エラーダイアログ表示
                        ShowMessage(READ_XML_ERROR_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        retFlg = false;
                    }
                }
                else
                {
                    retFlg = false;
                }
                if (!programWin.IsVisible)
                {
                    programWin.Close();
                }
            }
            catch (System.Exception)
            {
                retFlg = false;
            }

            return retFlg;
        }

        /// <summary>
        /// 間接データ設定フォームを開きます。
        /// </summary>
        private bool OpenIndirectDataWindow()
        {
            //新規の間接データ設定Window作成＆表示
            IndirectDataSettingWindow indirectDataWin = new IndirectDataSettingWindow();
            string filePath = "";

            // IndirectDataSettingWindow opens its own file dialog; an empty result is handled by
            // the overload.
            filePath = indirectDataWin.SelectFile();
            return OpenIndirectDataWindow(indirectDataWin, filePath);
        }

        /// <summary>
        /// 間接データ設定フォームを開きます。
        /// </summary>
        /// <returns>間接データ設定フォームを開けた場合はtrue</returns>
        private bool OpenIndirectDataWindow(IndirectDataSettingWindow indirectDataWin, string filePath)
        {
            // Same load, show or close rules as OpenParameterWindow, for indirect data files.
            bool retFlg = true;
            try
            {
                if (filePath != null && filePath != "")
                {
                    //ファイル指定で間接データ設定Window作成＆表示
                    indirectDataWin.SetFile(filePath);

                    if (indirectDataWin.OpenFile())
                    {
                        indirectDataWin.Show();
                        retFlg = true;
                    }
                    else
                    {
                        // 読込エラーダイアログ表示
                        ShowMessage(READ_XML_ERROR_MESSAGE,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        retFlg = false;
                    }
                }
                else
                {
                    retFlg = false;
                }
                if (!indirectDataWin.IsVisible)
                {
                    indirectDataWin.Close();
                }
            }
            catch (System.Exception)
            {
                retFlg = false;
            }
            return retFlg;
        }

        /// <summary>
        /// Dropped oscilloscope files get the same check and progress load as the menu command,
        /// without a file dialog or saving the current directory. A warning from CheckInputFile
        /// does not stop the load.
        /// </summary>
        private void OnDropOscFile(string filePath)
        {
            var resut = OscilloscopeViewModel.CheckInputFile(filePath);


            if (!string.IsNullOrEmpty(resut))
            {
                ShowMessage(
                    resut,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
            OpenOscilloscopeFile(filePath);
        }

        /// <summary>
        /// 開いていたら閉じれないウィンドウが開いていないかチェックする
        /// </summary>
        /// <returns></returns>
        private bool IsOpenNotClosableWindow()
        {
            // Collects the titles of every managed window whose type is listed in
            // NOT_CLOSABLE_WINDOW.
            List<string> openedWindows = new List<string>();
            foreach (var type in NOT_CLOSABLE_WINDOW)
            {
                if (WinMng.HasManagedWindows(type))
                {
                    openedWindows.Add(WinMng.GetWindowTitle(type));
                }
            }

            if (0 < openedWindows.Count)
            {
                // The message is the base text followed by one line per window; windows A and B
                // give the text, then [A] and a newline, then [B] and a newline.
                StringBuilder message = new StringBuilder();
                message.Append(
                    LanguageXmlSettings.getValue(
                    "commonCantExitForChildrenOpenMessage"));

                foreach (string windowTitle in openedWindows)
                {
                    message.Append(string.Format("[{0}]", windowTitle)).
                        Append(Environment.NewLine);
                }

                ShowErrorMessageText(message.ToString());
                // true means a blocking window exists, which OnClosing turns into a refused close.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 機能切替画面を開けるか（画面排他・通信排他）チェックします。
        /// </summary>
        private bool CheckFunctionalModeExclusion()
        {
            if (!CheckWindowExclusion())
            {
                return false;
            }

            if (!CheckCommunicationExclusion())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 排他対象の画面が開いていないかチェックします。
        /// </summary>
        private bool CheckWindowExclusion()
        {
            // Checks window types in a fixed order. The first type with a managed window picks the
            // error message, and finding none means OK.
            bool isOk = false;
            string message = string.Empty;
            DrivingWindowManager manager = DrivingWindowManager.Instance;

            if (manager.HasManagedWindows(DrivingWindowManager.Types.ParameterSetting))
            {
                message = GetWindowExclusionMessage(DrivingWindowManager.Types.ParameterSetting);
            }
            else if (manager.HasManagedWindows(DrivingWindowManager.Types.ProgramSetting))
            {
                message = GetWindowExclusionMessage(DrivingWindowManager.Types.ProgramSetting);
            }
            else if (manager.HasManagedWindows(DrivingWindowManager.Types.FreeCurvePattern))
            {
                message = GetWindowExclusionMessage(DrivingWindowManager.Types.FreeCurvePattern);
            }
            else if (manager.HasManagedWindows(DrivingWindowManager.Types.MANAGEMENT_DATA_SETTING))
            {
                message = GetWindowExclusionMessage(DrivingWindowManager.Types.MANAGEMENT_DATA_SETTING);
            }
            else if (manager.HasManagedWindows(DrivingWindowManager.Types.IndirectDataSetting))
            {
                message = GetWindowExclusionMessage(DrivingWindowManager.Types.IndirectDataSetting);
            }
            else if (manager.HasManagedWindows(DrivingWindowManager.Types.SYSTEM_PARAMETER_SETTING))
            {
                message = GetWindowExclusionMessage(DrivingWindowManager.Types.SYSTEM_PARAMETER_SETTING);
            }
            else if (manager.HasManagedWindows(DrivingWindowManager.Types.USER_PARAMETER_SETTING))
            {
                message = GetWindowExclusionMessage(DrivingWindowManager.Types.USER_PARAMETER_SETTING);
            }
            else if (manager.HasManagedWindows(DrivingWindowManager.Types.POSITIONING_TABLE_SETTING))
            {
                message = GetWindowExclusionMessage(DrivingWindowManager.Types.POSITIONING_TABLE_SETTING);
            }
            else if (manager.HasManagedWindows(DrivingWindowManager.Types.POINT_DATA_SETTING))
            {
                message = GetWindowExclusionMessage(DrivingWindowManager.Types.POINT_DATA_SETTING);
            }
            else
            {
                isOk = true;
            }

            if (!isOk)
            {
                ShowMessage(message,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

            return isOk;
        }

        /// <summary>
        /// 通信中の画面がないかチェックします。
        /// </summary>
        private bool CheckCommunicationExclusion()
        {
            bool isOk = false;
            string message = string.Empty;
            DrivingWindowManager manager = DrivingWindowManager.Instance;

            // Looks at windows that are communicating, in the order parameter, program, indirect
            // data, bulk data, free curve; the first match picks the message.
            if (manager.HasDuringCommunicationWindow(DrivingWindowManager.Types.ParameterSetting) ||
                manager.HasDuringCommunicationWindow(DrivingWindowManager.Types.ParameterSetting))
            {
                message = GetCommunicationExclusionMessage(DrivingWindowManager.Types.ParameterSetting);
            }
            else if (manager.HasDuringCommunicationWindow(DrivingWindowManager.Types.ProgramSetting) ||
                manager.HasDuringCommunicationWindow(DrivingWindowManager.Types.ProgramSetting))
            {
                message = GetCommunicationExclusionMessage(DrivingWindowManager.Types.ProgramSetting);
            }
            else if (manager.HasDuringCommunicationWindow(DrivingWindowManager.Types.IndirectDataSetting) ||
                manager.HasDuringCommunicationWindow(DrivingWindowManager.Types.IndirectDataSetting))
            {
                message = GetCommunicationExclusionMessage(DrivingWindowManager.Types.IndirectDataSetting);
            }
            else if (manager.HasDuringCommunicationWindow(DrivingWindowManager.Types.BULK_DATA_COMMUNICATION))
            {
                message = GetCommunicationExclusionMessage(DrivingWindowManager.Types.BULK_DATA_COMMUNICATION);
            }
            else if (manager.HasDuringCommunicationWindow(DrivingWindowManager.Types.FreeCurvePattern))
            {
                message = GetCommunicationExclusionMessage(DrivingWindowManager.Types.FreeCurvePattern);
            }
            else
            {
                isOk = true;
            }

            if (!isOk)
            {
                ShowMessage(message,
                    VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

            return isOk;
        }

        /// <summary>
        /// 異なる装置に接続している旨のツールチップを表示します。
        /// </summary>
        private void OpenDifferenceDeviceToolTip()
        {
            string format = LanguageXmlSettings.getValue("mainToolBarDifferentDeviceToolTip");
            MainToolBarModel model = MainToolBarModel.Instance;

            // The format is filled with the setting driver info, the selected motor, then the
            // connected driver and motor, in that order.
            DifferentDeviceTooltip = string.Format(
                format,
                model.GetSettingDriverInfo(),
                model.SelectedMotor,
                model.ConnectingServoDriver,
                model.ConnectingServoMotor);

            // Duration is the model's initial show time for this tooltip.
            OpenToolTipNotification notification = new OpenToolTipNotification
            {
                Duration = MainToolBarModel.Instance.DifferentDeviceToolTipInitShowTime
            };
            openDifferentDeviceToolTipRequest_.Raise(notification);
        }

        /// <summary>
        /// 異なる装置接続ツールチップを閉じます。
        /// </summary>
        private void CloseDifferenceDeviceToolTip()
        {
            // Closing needs no data, so an empty notification is raised.
            InteractionRequestNotification notification = new InteractionRequestNotification();
            closeDifferentDeviceToolTipRequest_.Raise(notification);
        }

        /// <summary>
        /// メッセージ取得用にウィンドウの型を変換します。
        /// </summary>
        private Type ConvertToType(Window window)
        {
            // Oscilloscope windows map to IOscilloscopeWindow and status windows to
            // IStatusDisplayWindow, so the message lookup works on a shared type; any other window
            // keeps its runtime type.
            Type type = window.GetType();

            if (CommonMethods.IsOscilloscopeWindow(window))
            {
                type = typeof(IOscilloscopeWindow);
            }
            else if (window is IStatusDisplayWindow)
            {
                type = typeof(IStatusDisplayWindow);
            }

            return type;
        }
    }
}

/*
 * Runs the ObdeLor wizard window's lifecycle: opening, closing and dropped files. On open it
 * registers the window, loads the wizard settings file once, and reads notch filter information.
 * On close it decides by the current wizard tab whether the window may close, asks the user
 * through OK/Cancel or Yes/No/Cancel prompts, and on the main tab may restart the device
 * connection or switch it to LAN mode first. A dropped file is matched against extensions derived
 * from global settings, then goes through staged steps (open, build the parameter list, send the
 * FB setting, write) whose progress is reported through SpecialProgress. Several members share
 * state with other parts of the class: WizardTabIndex, OnCloseflag, paramsWin, SpecialProgress and
 * the NiEATlog trace string.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Common;
using ZalroRo.Common.Config;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.DeviceControlTask;
using ZalroRo.Resource;
using ZalroRo.Service;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;
using System;
using System.IO;
using System.IO.Compression;
using System.Windows;
using GlobalKeys = ZalroRo.Application.Data.GlobalVariableSet.GlobalKeys;
using Wizard = ZalroRo.DataEditingSoftware.WindowSettings.Wizard;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// NiEATウィザード用ViewModel
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
    {
        #region プロパティ
        /// <summary>
        /// Bindable flag whose setter always raises change notification, even when the value is
        /// unchanged, so bound views refresh on every assignment.
        /// </summary>
        public bool WriteGainCommandColor
        {
            get
            {
                return this.WriteGainCommandColor_;
            }
            set
            {
                this.WriteGainCommandColor_ = value;
                // The lambda form lets Prism take the property name from the expression, so
                // renaming the property keeps the notification in step.
                base.RaisePropertyChanged(() => this.WriteGainCommandColor);
            }
        }
        #endregion

        #region ウインドウ初期化イベント

        protected override WindowManager.Types WindowType => WindowManager.Types.ObdeLor;

        /// <summary>
        /// ウインドウ表示時処理
        /// </summary>
        /// <param name="parameter"></param>
        protected override void OnInitialize(object parameter)
        {
            // The window is registered with the manager before any settings load, so it is tracked
            // even if loading the settings file fails.
            this.AddManagedWindow();

            // Settings are read only when none are held yet, so reopening the wizard keeps the
            // WizData already loaded instead of reading the file again.
            if (this.WizData == null)
            {
                string path = MakeSettingFilePath();
                this.WizData = Wizard.WizardReader.LoadSettingsFile(path);
            }
            // ノッチフィルタ情報読み込み(グローバル変数読込完了後)
            this.SetNotchFilterInfo();
        }
        #endregion

        #region ウインドウ終了前イベント
        // ２段階目操作
        protected override bool CanClose(object parameter)
        {
            // Closing is refused outright while IsRunning is set, before OnClosing's prompts are
            // reached.
            return !this.IsRunning;
        }

        /// <summary>
        /// 結果を保存せず終了する場合の処理
        /// </summary>
        protected override bool OnClosing()
        {
            NiEATlog = "OnClosing_Call";
            // CheckPositionViewModelインスタンスが空でない場合は、終了しない
            var checkPositionInstance = ObdeLorCheckPositionViewModel.Instance;
            // While a check-position window instance exists, the close is refused silently, with
            // no prompt shown.
            if (checkPositionInstance != null)
            {
                return false;
            }
            string message;
            // Only tab 0 and tab 12 with SMTflag set can return true. Every other tab returns
            // false, and at most it sends the wizard back to tab 0 through OnClosingMessage.
            switch (this.WizardTabIndex)
            {
                // 1：メイン画面
                case 0:
                    // SWマウントかつUSBモード
                    if (usb.CheckDevice())
                    {
                        // With a device present, IO switch types go through the restart-flag
                        // checks. Every other switch type goes through the network-mode checks.
                        if (this.SwitchType == switchtype.io)
                        {
                            // グローバル変数消すかどうか、モニタされているか及びUSB通信での自己診断モードであるかチェックし、終了時処理未対応の場合は、OnClosingCheckCancelMessageにて終了確認メッセージ。
                            if (!OnClosingMainCheckIO())
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (!OnClosingMainCheckNet())
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Without a device there is nothing to restart or switch, so only a plain
                        // confirmation is asked.
                        if (!OnClosingCheckCancelMessage(this.WIZARD_OBDELOR_END_CHECK))
                        { // 「モニタを終了しますか？」
                            return false;
                        }
                    }
                    // Reached only after the user has confirmed. The parameter-difference window
                    // and the parameter window are closed, and paramsWin is cleared so it is not
                    // closed a second time.
                    ObdeLorParaDiffViewModel npdiff = ObdeLorParaDiffViewModel.Instance;
                    if (npdiff != null)
                    {
                        npdiff.CloseWindow();
                    }
                    if (this.paramsWin != null)
                    {
                        this.paramsWin.Close();
                        this.paramsWin = null;
                    }

                    NiEATlog = "OnClosing_Done";
                    ObdeLorFirstOpen = true;

                    // The log folder name is set before LogSave and LogDirectoryFileDelete run, so
                    // both use a timestamp suffixed with "_CloseWizard".
                    nd.LogDateFolderName = System.DateTime.Now.ToString(DATE_TIME) + "_CloseWizard";
                    LogSave();
                    nd.LogDirectoryFileDelete();
                    return true;
                // 9：Parameter Setting
                case 9:
                    // The message depends on whether parameters were written. Either way the
                    // window stays open, and OK only returns the wizard to the main tab.
                    if (WroteParameters)
                    {
                        message = this.WIZARD_RETURN_OBDELOR_MAIN;
                    }
                    else
                    {
                        message = this.WIZARD_INTERRUPT_RESULT_TO_MAIN;
                    }
                    this.OnClosingMessage(message);
                    return false;
                // 13 Write GAIN
                case 13:
                    if (this.WriteGainEnable)
                    {
                        message = this.WIZARD_DATA_COPY_RETURN;
                    }
                    else
                    {
                        message = this.WIZARD_RETURN_OBDELOR_MAIN;
                    }
                    this.OnClosingMessage(message);
                    return false;
                // 12 Finish
                case 12:
                    // SMTflag is cleared first, so the SMT handoff runs at most once per setting.
                    // Logs are saved before OpenSMT, so they are kept even if OpenSMT fails and
                    // the close is refused.
                    if (SMTflag)
                    {
                        SMTflag = false;
                        if (this.paramsWin != null)
                        {
                            this.paramsWin.Close();
                            this.paramsWin = null;
                        }

                        NiEATlog = "OnClosing_Done_CallSMT";
                        ObdeLorFirstOpen = true;

                        nd.LogDateFolderName = System.DateTime.Now.ToString(DATE_TIME) + "_CloseWizard";
                        LogSave();
                        nd.LogDirectoryFileDelete();

                        if (!OpenSMT()) return false;

                        // OnCloseflag is raised only for the moment of the tab reset, the same
                        // pattern OnClosingMessage uses.
                        this.OnCloseflag = true;
                        this.WizardTabIndex = 0;
                        this.OnCloseflag = false;
                        return true;
                    }
                    this.OnClosingMessage(this.WIZARD_RETURN_OBDELOR_MAIN);
                    return false;
                default:
                    this.OnClosingMessage(this.WizardInterruptObdeLorMain);
                    return false;
            }
        }

        /// <summary>
        /// IOマウント時のNiEATModeおよび、USB通信での自己診断モードであるかチェックし、終了時処理未対応の場合は、OnClosingCheckCancelMessageにて終了確認メッセージを表示します。
        /// </summary>
        /// <returns></returns>
        private bool OnClosingMainCheckIO()
        {
            // 自己診断モードのボードで調整している場合は終了確認メッセージ表示後、再スタートし調整を終了します。
            // 自己診断モードのチェックは、AD調整時や出荷時調整のように、違う画面でUSBの通信モード切替が出来るボードでのIOボードに対応してます。
            //「自己診断モードになっています。モニタ終了後、自己診断モードを終了します。」
            //「設定が変更されています。変更を反映するには、ECU再起動が必要です。」
            if (usb.SelfDiagnosisMode != Usb.SelfDiagnosisModes.invalid)
            {
                // In self-diagnosis mode the user confirms, then the connection is restarted. A
                // restart failure shows the USB error and refuses the close.
                if (!OnClosingCheckCancelMessage(WIZARD_OBDELOR_END_CHECK_SELFMODE))
                { // 「モニタを終了しますか？」
                    return false;
                }
                try
                {
                    ServiceFactory.Instance.DeviceConnectService.Restart(Connection);
                }
                catch
                {
                    ShowTaskModalMessageUSB_Error();
                    NiEATlog = "OnClosing_USB_ERROR";
                    return false;
                }
                return true;
            }
            else
            {
                bool ObdeLorRestart;
                try
                {
                    // Restart flags for unit codes 3 and 4 are OR-ed. For example, false for 3 and
                    // true for 4 gives true, which selects the restart message. Any exception
                    // while reading counts as no restart needed.
                    ObdeLorRestart = usb.GetObdeLorRestartFlag(3);   //ユニットコード:3 機種切り替え
                    ObdeLorRestart |= usb.GetObdeLorRestartFlag(4);  //ユニットコード:4 マップ切り替え
                }
                catch { ObdeLorRestart = false; }

                if (ObdeLorRestart)
                {
                    if (!OnClosingCheckCancelMessage(WIZARD_OBDELOR_END_CHECK_RESTART))
                    { // 「モニタを終了しますか？」
                        return false;
                    }
                    try
                    {
                        ServiceFactory.Instance.DeviceConnectService.Restart(Connection);
                    }
                    catch
                    {
                        ShowTaskModalMessageUSB_Error();
                        NiEATlog = "OnClosing_USB_ERROR";
                        return false;
                    }
                    return true;
                }
            }
            // Reached only when not in self-diagnosis mode and neither restart flag is set, so a
            // plain confirmation decides.
            if (!OnClosingCheckCancelMessage(this.WIZARD_OBDELOR_END_CHECK))
            { // 「モニタを終了しますか？」
                return false;
            }
            return true;
        }

        /// <summary>
        /// 自己診断モードのボードで調整している場合は終了確認メッセージ表示後、USB通信モードに切替後ボードを再スタートし調整を終了します。
        /// 自己診断モードのチェックは、AD調整時や出荷時調整のように、違う画面でUSBの通信モード切替が出来るボードでのIOボードに対応してます。
        /// </summary>
        /// <returns></returns>
        private bool OnClosingMainCheckNet()
        {
            // coderead starts at 0 so that a failed read still leads into a defined case.
            int coderead = 0;
            try
            {
                // Reads the word at address 224 of DeviceD. The value chooses the branch below: 0,
                // 1 or any other value.
                coderead = this.usb.ReadWordData(Usb.DeviceTypes.DeviceD, 224, Usb.AccessModeCheck.AccessFollow);
            }
            catch
            {
                // When the read throws and the user confirms, coderead stays 0, so case 0 runs
                // next and may ask again.
                if (!OnClosingCheckCancelMessage(WIZARD_OBDELOR_END_CHECK))
                { // 「モニタを終了しますか？」
                    return false;
                }
            }
            switch (coderead)
            {
                case 0:
                    // For value 0, a board not in self-diagnosis mode only needs a confirmation. A
                    // board in self-diagnosis mode is also restarted after the confirmation.
                    if (this.usb.SelfDiagnosisMode == Usb.SelfDiagnosisModes.invalid)
                    {
                        if (!OnClosingCheckCancelMessage(WIZARD_OBDELOR_END_CHECK))
                        { // 「モニタを終了しますか？」
                            return false;
                        }
                    }
                    else
                    {
                        //「自己診断モードになっています。モニタ終了後、自己診断モードを終了します。」
                        if (!OnClosingCheckCancelMessage(this.WIZARD_OBDELOR_END_CHECK_SELFMODE))
                        { // 「モニタを終了しますか？」
                            return false;
                        }
                        IDeviceConnectService DCS = ServiceFactory.Instance.DeviceConnectService;
                        try
                        {
                            DCS.Restart(this.Connection);
                        }
                        catch
                        {
                            ShowTaskModalMessageUSB_Error();
                            NiEATlog = "Restart";
                            return false;
                        }
                    }
                    return true;
                case 1:
                    if (!OnClosingCheckCancelMessage(WIZARD_OBDELOR_END_CHECK))
                    { // 「モニタを終了しますか？」
                        return false;
                    }
                    return true;
                // Any value other than 0 or 1 leads to the communication-mode prompt, which can
                // switch the board to LAN mode.
                default:
                    if (!OnClosingNetworkChangeMode())
                    { // 切り替え通信モード
                        return false;
                    }
                    return true;
            }
        }

        /// <summary>
        /// 通信モード変更
        /// </summary>
        /// <returns></returns>
        private bool OnClosingNetworkChangeMode()
        {
            MessageBoxResult r;
            if (this.usb.SelfDiagnosisMode == Usb.SelfDiagnosisModes.invalid)
            {
                // Yes/No/Cancel prompt that defaults to Cancel. Cancel refuses the close, Yes
                // switches to LAN mode, and No closes without changing the mode.
                r = base.ShowTaskModalMessage(this.WIZARD_OBDELOR_END_CHECK_MACMODE, SOFTWARE_NAME, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
                if (r == MessageBoxResult.Cancel)
                {
                    NiEATlog = "Cancel";
                    return false;
                }
                else if (r == MessageBoxResult.Yes)
                {
                    try
                    {
                        this.ChangeNetWorkMode(true);  //LANモードに切り替え
                    }
                    catch
                    {
                        ShowTaskModalMessageUSB_Error();
                        NiEATlog = "ChangeNetWorkMode_Error";
                        return false;
                    }
                }
            }
            else
            {
                // In self-diagnosis mode, No is not a plain close: it restarts the connection,
                // which ends the self-diagnosis adjustment in USB mode.
                r = ShowTaskModalMessage(WIZARD_OBDELOR_END_CHECK_SELFMODE_MACMODE, SOFTWARE_NAME, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
                if (r == MessageBoxResult.Cancel)
                {
                    NiEATlog = "OnClosingCancel";
                    return false;
                }
                else if (r == MessageBoxResult.Yes)
                {
                    try
                    {
                        this.ChangeNetWorkMode(true);  //LANモードに切り替え
                    }
                    catch
                    {
                        ShowTaskModalMessageUSB_Error();
                        NiEATlog = "ChangeNetWorkMode_Error";
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        //USBモードで再起動（自己診断での調整を終了する場合は本処理を実行）
                        ServiceFactory.Instance.DeviceConnectService.Restart(Connection);
                    }
                    catch
                    {
                        ShowTaskModalMessageUSB_Error();
                        NiEATlog = "OnClosing_USB_ERROR";
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Cancelが選択された場合は処理終了し、OKが選択された場合はSoftwareを終了します。
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool OnClosingCheckCancelMessage(string message)
        {
            // 「モニタを終了しますか？」
            MessageBoxResult r = base.ShowTaskModalMessage(message, SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
            // Any result other than OK is treated as a cancel, including a dismissed dialog,
            // because the default result is Cancel.
            if (r != MessageBoxResult.OK)
            {
                NiEATlog = "OnClosingCancel";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wizard終了確認メッセージ有りの場合、OKが選択された場合はSoftwareを終了後処理します。
        /// </summary>
        /// <param name="message"></param>
        private void OnClosingMessage(string message)
        {
            // This helper never closes the window; callers always return false afterwards. OK only
            // sends the wizard back to tab 0, with OnCloseflag raised during the change.
            MessageBoxResult r = base.ShowTaskModalMessage(message, this.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
            if (r == MessageBoxResult.OK)
            {
                OnCloseflag = true;
                this.WizardTabIndex = 0;
                OnCloseflag = false;
            }
        }

        #endregion

        #region ウインドウ終了処理
        /// <summary>
        /// ウインドウ終了処理
        /// </summary>
        /// <param name="parameter"></param>
        protected override void OnUninitialize(object parameter)
        {
            // Counterpart of AddManagedWindow in OnInitialize.
            this.RemoveManagedWindow();
        }
        #endregion

        #region ドロップ処理
        /// <summary>
        /// ドロップ時処理
        /// </summary>
        /// <param name="dropFile"></param>
        protected override void OnDropFile(string dropFile)
        {
            NiEATlog = "OnDropFile";
            string errorMessage;
            // On the main screen the file is only validated. It then opens the check-position
            // window or shows the validation error, and none of the parameter steps below run.
            if (MainDropEnable)// 1：メイン画面
            {
                errorMessage = CheckInputFile(dropFile);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ShowMessage(errorMessage, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    OpenObdeLorCheckPositionWindowRequest(dropFile);
                }
                return;
            }

            // Every other drop path talks to the device, so a missing device stops processing with
            // the USB error.
            if (!usb.CheckDevice()) { ShowTaskModalMessageUSB_Error(); return; }// 機能未対応

            // On the Advanced tab, input is disabled and the path is stored before the extension
            // is parsed, so the error paths below can re-enable the input and clear the path.
            if (this.WizardTabIndex == 2) //2：Advanced
            {
                this.SpecialParaEnable(false);
                this.SpecialParafilepath = dropFile;
            }

            string filex;
            try
            {
                // 基本機能で「.」以下の拡張子で比較している為、「.」は除去する
                filex = Path.GetExtension(dropFile).Substring(1);
            }
            catch
            {
                //インディケーターを消す処理も追加
                NiEATlog = "dropFile_Error";
                string errorMessage1 = string.Format(COMMON_INPUT_FILETYPE_ERROR_MESSAGE, SpecialParafilepath);
                this.ShowTaskModalMessage_OK_Warning(errorMessage1);

                // Progress and the stored path are reset only on tab 2, the only tab where input
                // was disabled above.
                if (WizardTabIndex == 2)
                {
                    SpecialProgress = 0;
                    SpecialParafilepath = "";
                    this.SpecialParaEnable(true);
                }
                return;
            }

            // The three accepted extensions come from the device series. The Advanced text format
            // also depends on the copy source, while the backup and CSV formats use MOTORCLS_ALL.
            string SelectedMotor = GetGlobalKeyValue(GlobalKeys.DeviceSeries) as string;
            string CopySource = GetGlobalKeyValue(GlobalKeys.FBAutoSetting_CopySource) as string;
            string filexAE = ZalroRo.Application.Windows.ResourceUtility.GetExtension(
                SelectedMotor,
                ZalroRo.Application.Windows.ResourceUtility.FUNCTION_AUTO,
                ResourceUtility.FileType.DAT_Parameter_Special, CopySource, "", true
);
            string filexAll = ZalroRo.Application.Windows.ResourceUtility.GetExtension(
                 SelectedMotor,
                 ZalroRo.Application.Windows.ResourceUtility.FUNCTION_ALL,
                 ResourceUtility.FileType.DAT_EntirelyBackupData, ZalroRo.Application.Windows.ResourceUtility.MOTORCLS_ALL, "", true
);
            string filex6 = ZalroRo.Application.Windows.ResourceUtility.GetExtension(
                SelectedMotor,
                ZalroRo.Application.Windows.ResourceUtility.FUNCTION_ALL,
                ResourceUtility.FileType.DAT_ParameterCsv, ZalroRo.Application.Windows.ResourceUtility.MOTORCLS_ALL, "", true
);

            // Advanced専用
            if (WizardTabIndex == 2 && filex == filexAE) // Advanced & 拡張子番号2番目専用
            {  // txtファイルのドロップ処理(Special Parameter)フォーマット1．Advanced
                // Progress goes through 5, 15 and 20 as opening, list building and FB setting
                // complete.
                SpecialProgress = 5;
                if (!OpenFile(dropFile))
                {
                    // Both grid lists are cleared on failure, so no partly loaded parameters are
                    // left for later steps.
                    dataSet.DataGridItemList = null;
                    dataSet.DataGridViewList = null;
                    this.SpecialParaEnable(true);
                    NiEATlog = "OpenFile_Error" + filex;
                    this.ShowTaskModalMessage_OK_Warning(this.COMMON_OPEN_FILEERROR);
                    SpecialProgress = 0;
                    return;
                }
            }
            else if (WizardTabIndex == 2 && filex == filexAll) // Advanced & xlsm専用
            {  // excelファイルのドロップ処理(Special Parameter)フォーマット2．フル・コマンド一覧
                SpecialProgress = 5;
                if (!OpenFileExcel(dropFile))
                {
                    dataSet.DataGridItemList = null;
                    dataSet.DataGridViewList = null;
                    this.SpecialParaEnable(true);
                    NiEATlog = "OpenFile_Error" + filex;
                    this.ShowTaskModalMessage_OK_Warning(this.COMMON_OPEN_FILEERROR);
                    SpecialProgress = 0;
                    return;
                }
            }
            else if (this.WizardTabIndex == 8 && filex == filex6) // Gain Calc. & zr6専用
            {  // csvファイルのドロップ処理 (GainCalc zr6)
                SpecialProgress = 5;
                if (!OpenFilecsvforObdeLor(dropFile)) // open zr6 function
                {
                    NiEATlog = "OpenFile_Error" + filex;
                    this.ShowTaskModalMessage_OK_Warning(this.COMMON_OPEN_FILEERROR);
                    return;
                }
                return;
            }
            else
            {
                NiEATlog = "filext_Error" + filex;
                string errorMessage1 = string.Format(COMMON_INPUT_FILETYPE_ERROR_MESSAGE, SpecialParafilepath);
                this.ShowTaskModalMessage_OK_Warning(errorMessage1);
                //インディケーターを消す処理も追加
                SpecialProgress = 0;
                this.SpecialParafilepath = "";
                this.SpecialParaEnable(true);
                return;
            }

            // Only the two Advanced formats reach this point and share the remaining steps.
            SpecialProgress = 15;
            if (!CheckSpecialPara()) // パラメータリスト作成
            {
                dataSet.DataGridItemList = null;
                dataSet.DataGridViewList = null;
                NiEATlog = "CheckSpecialPara_Error";
                SpecialProgress = 0;
                this.SpecialParaEnable(true);
                return;
            }

            // ドロップファイルの選択及び励磁方法の比較処理フォーマット1及び2共通
            if (!SendFBAutoSetting()) // set FB
            {
                NiEATlog = "SendFBAutoSetting_Error";
                ShowTaskModalMessageUSB_Error();
                SpecialProgress = 0;
                this.SpecialParaEnable(true);
                return;
            }
            SpecialProgress = 20;

            // A failed write shows no message here. The method only resets progress and re-enables
            // input.
            if (!WriteParameterwithTask()) // write
            {
                NiEATlog = "WriteParameterwithTask_Error";
                SpecialProgress = 0;
                this.SpecialParaEnable(true);
            }
        }
        #endregion
    }
}

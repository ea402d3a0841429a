/*
 * Handles the parameter setting window's user events: close and quit guards,
 * new/open/drop/save/print commands, editing the unit and electronic gear ratio parameters through
 * a modal dialog, keyboard-driven editing of the parameter grid, and showing a per-parameter HTML
 * guide with a stored zoom level. The new, open and drop commands create a separate
 * ParameterSettingWindow instance rather than reusing this one, while saves write this window's
 * data and clear the data set's IsDirty flag, which OnClosing and ForcedQuit check before
 * prompting. Grid editing is coordinated through shared fields such as inputValueFlg, cellInfo,
 * selectIndex and isBeginningEdit, set in one handler and read in another. Selecting a row
 * restarts a timer whose tick asks a loader for the guide HTML. The loaded events then fall back
 * from the per-parameter page to the common page and finally to a not-found page, each request
 * tagged by a document type number.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using System.Windows.Interop;
using System.Linq;
using mshtml;
using SHDocVw;
namespace ZalroRo.Application.Windows
{
    using ZalroRo;
    using ZalroRo.Application.Data;
    using ZalroRo.Application.Windows.View;
    using ZalroRo.Application.Windows.ViewModel;
    using ZalroRo.DataEditingSoftware.IOData;
    using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
    using ZalroRo.Common.Utility;
    using ZalroRo.Common.Windows;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using ZalroRo.Application.Data.Files.ParameterSetting;

    using MessageBox = System.Windows.MessageBox;
    using UserControl = System.Windows.Controls.UserControl;
    using ZalroRo.SystemCommon;
    using System.Windows.Forms;
    using static ZalroRo.Application.Data.ParameterSettingDataSet;
    using ZalroRo.Common.Config;
    using DataGrid = System.Windows.Controls.DataGrid;
    using Row = ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem;
    using WebBrowser = System.Windows.Forms.WebBrowser;
    using KeyEventArgs = System.Windows.Input.KeyEventArgs;
    using System.Windows.Interop;
    using System.Security.Policy;
    using Application = System.Windows.Application;
    using static ZalroRo.Application.Data.ParameterSettingDataSet.DataGridItem;
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile
    {
        protected override void OnClosing(CancelEventArgs e)
        {
            // base.OnClosing runs first, so a cancellation already requested by the base class
            // stops the checks below and no dialog is shown.
            base.OnClosing(e);
            if (e.Cancel) { return; }

            var dataSource = Data as ParameterSettingDataSet;
            try
            {
                // When the global safety status for this window type is false, the close is
                // refused silently, without any message.
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow))
                {
                    e.Cancel = true;
                    return;
                }
                // While any comparison window is still open this window cannot close; their titles
                // are appended after the warning text, one per line, e.g. two windows "A" and "B"
                // add "A" and "B" on separate lines.
                if (compareWindows.Count > 0)
                {
                    string exitsOpenDialog = "";
                    for (int i = 0; i < compareWindows.Count; i++)
                    {
                        exitsOpenDialog += compareWindows[i].Title + Environment.NewLine;
                    }
                    MessageBox.Show(
                      WNG_DATACOMPARE_OPEN + exitsOpenDialog,
                      DIALOG_TITLE,
                      MessageBoxButton.OK,
                      MessageBoxImage.Exclamation);
                    e.Cancel = true;
                    return;
                }
                if (dataSource.IsDirty)
                {
                    // The unedited status is set false only for the duration of the prompt and set
                    // back to true afterwards, whatever the user answers.
                    GlobalVariableSet.SetUneditedStatus(GlobalVariableSet.WindowType.ParameterSettingWindow, false);
                    // 49: OK/キャンセル + 警告アイコン、2: キャンセル
                    if (ShowTaskModalMessage(PARAMETER_EDIT_FILE, DIALOG_TITLE, 49u) == 2)
                    {
                        // Only cancel keeps the window open; OK lets it close without saving.
                        e.Cancel = true;
                    }
                    GlobalVariableSet.SetUneditedStatus(GlobalVariableSet.WindowType.ParameterSettingWindow, true);
                }
            }
            catch
            {
                // 一時しのぎ対策
            }
        }

        void newFileButton_Click(object sender, RoutedEventArgs e)
        {
            // A fresh window is created instead of clearing this one, so the current data stays
            // open; connection_, isMechatroLink3 and isSpMode_ are carried over to it.
            ParameterSettingWindow newWindow
                = new ParameterSettingWindow(connection_, isMechatroLink3, false, true, false, isSpMode_);
            newWindow.Show();
        }

        void openFileButton_Click(object sender, RoutedEventArgs e)
        {
            ParameterSettingWindow newWindow
                = new ParameterSettingWindow(connection_, isMechatroLink3, true, false, false, isSpMode_);

            // SelectFile returns null when no file was chosen; then the new window is never shown
            // and nothing is reported.
            string file = newWindow.SelectFile();
            if (file != null)
            {
                newWindow.SetFile(file);
                // The new window is shown only when OpenFile succeeds; otherwise the read error is
                // shown and this window's data is untouched.
                if (newWindow.OpenFile())
                {
                    newWindow.Show();
                }
                else
                {
                    MessageBox.Show(
                        SCREEN_SETTING_FILE_READ_ERROR,
                        DIALOG_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// ファイル D&Dでオープン
        /// </summary>
        protected override void OnDropFile(string file)
        {
            ParameterSettingWindow newWindow
                = new ParameterSettingWindow(connection_, isMechatroLink3, true, false, false, isSpMode_);

            // Unlike the open button, the dropped path goes straight to SetFile with the second
            // argument true, without a file dialog.
            newWindow.SetFile(file, true);
            if (newWindow.OpenFile())
            {
                newWindow.Show();
            }
            else
            {
                MessageBox.Show(
                   SCREEN_SETTING_FILE_READ_ERROR,
                   DIALOG_TITLE,
                   MessageBoxButton.OK,
                   MessageBoxImage.Hand);
            }
        }

        void saveButton_Click(object sender, RoutedEventArgs e)
        {
            //csvロード後
            if (unsetupMotorFlg_)
            {
                // While unsetupMotorFlg_ is set, every save is refused before any dialog or file
                // check.
                MessageBox.Show(
                    SAVE_UNSETUP_MOTOR_MESSAGE,
                    DIALOG_TITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }

            var dataSource = Data as ParameterSettingDataSet;
            // Overwriting needs both a known file path and IsOverwriteEnable passing for the DAT
            // parameter file type; a window with no file path always takes the save-as branch
            // below.
            if (!string.IsNullOrEmpty(filePath) && ResourceUtility.IsOverwriteEnable(filePath, ResourceUtility.FileType.DAT_Parameter.ToString(), true))
            {
                // 上書き保存可能
                //VC系での.datファイルへの上書き保存不可
                if ((GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.ModelType) as string) == "VC2")
                {
                    // With model type "VC2", a file for which checkFileType returns 1 may not be
                    // overwritten; other results fall through to the normal confirmation.
                    if (checkFileType(filePath) == 1)
                    {
                        MessageBox.Show(
                        SETTING_FILE_VCPARAMETER_NOT_SAVEAS,
                        DIALOG_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                        return;
                    }
                }
                // If the user cancels the confirmation nothing is written and IsDirty stays set.
                if (MessageBox.Show(
                    SAVE_MESSAGE,
                    DIALOG_TITLE,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    // CsvWriter.IsCsvFile on the target path chooses between CSV export and the
                    // normal parameter format.
                    if (ZalroRo.Common.Utility.CsvWriter.IsCsvFile(filePath))
                    {
                        SaveCsvParameterFile(filePath);
                    }
                    else
                    {
                        // 通常Parameter保存
                        isControlerInfoSaveEnable = true;
                        // isControlerInfoSaveEnable is set before SaveParameterFile is called:
                        // true when overwriting the current file, but false when isUpdateParamFile
                        // is set.
                        if (isUpdateParamFile)
                        {
                            isControlerInfoSaveEnable = false;
                        }
                        SaveParameterFile(filePath);
                    }
                    // SetFile is called with the path just written, and IsDirty is cleared so
                    // OnClosing and ForcedQuit no longer prompt.
                    SetFile(filePath);
                    dataSource.IsDirty = false;
                }
            }
            else
            {
                // 上書き保存不可(名前を付けて保存と同じ処理)
                string file = fileSaveDialog();
                // A null from fileSaveDialog means no target was chosen; nothing is saved and
                // IsDirty is unchanged.
                if (file != null)
                {
                    if (ZalroRo.Common.Utility.CsvWriter.IsCsvFile(file))
                    {
                        SaveCsvParameterFile(file);
                    }
                    else
                    {
                        // 通常保存
                        isControlerInfoSaveEnable = false;
                        // In this branch the controller information flag is false regardless of
                        // isUpdateParamFile.
                        SaveParameterFile(file);
                    }
                    SetFile(file);
                    dataSource.IsDirty = false;
                }
            }
        }

        void saveAsButton_Click(object sender, RoutedEventArgs e)
        {
            // csvロード後
            if (unsetupMotorFlg_)
            {
                MessageBox.Show(
                    SAVE_UNSETUP_MOTOR_MESSAGE,
                    DIALOG_TITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }

            var dataSource = Data as ParameterSettingDataSet;
            // Save-as always asks for a target path, after the same unset-motor guard as the save
            // button.
            string file = fileSaveDialog();
            if (file != null)
            {
                if (ZalroRo.Common.Utility.CsvWriter.IsCsvFile(file))
                {
                    SaveCsvParameterFile(file);
                }
                else
                {
                    // 通常保存
                    isControlerInfoSaveEnable = false;
                    // Choosing the current file's path restores the overwrite behaviour: the flag
                    // becomes true unless isUpdateParamFile is set. E.g. current "a.dat" and
                    // chosen "a.dat" give true, chosen "b.dat" gives false; the comparison is
                    // exact, so paths differing only in letter case count as different.
                    if (filePath == file)
                    {
                        isControlerInfoSaveEnable = true;
                        if (isUpdateParamFile)
                        {
                            isControlerInfoSaveEnable = false;
                        }
                    }
                    SaveParameterFile(file);
                }
                SetFile(file);
                dataSource.IsDirty = false;
            }
        }

        void printButton_Click(object sender, RoutedEventArgs e)
        {
            // The grid selection is copied into each item's IsSelected flag, the header's file
            // name and date are filled, and then either the whole list or, on request, only the
            // selection is printed.
            var dataSource = Data as ParameterSettingDataSet;

            // 印刷時に選択行を取得し分類
            foreach (Row pDGI in dataSource.DataGridItemList)
            {
                // Every row is cleared first so rows marked for an earlier print do not stay
                // marked.
                pDGI.IsSelected = false;
            }

            foreach (Row pDGI in parameterSettingDataGrid.SelectedItems)
            {
                pDGI.IsSelected = true;
            }

            // File name and last-write time are printed only for a saved, unmodified file; a new
            // or edited window prints with both empty, so the printout never names a file whose
            // contents differ from it.
            dataSource.FileName = "";
            var lastWriteDate = "";
            if (!string.IsNullOrEmpty(filePath) && !dataSource.IsDirty)
            {
                dataSource.FileName = Path.GetFileName(filePath);
                lastWriteDate = File.GetLastWriteTime(filePath).ToString();
            }

            // 選択行がある場合は印刷モード選択画面を表示
            // 選択行がない場合は全体を印刷する
            var dataGridViewItemCnt = 0;
            // The loop stops at the first selected entry in DataGridViewList, so the count is only
            // ever 0 or 1 and acts as an any-selected flag.
            for (var i = 0; i < dataSource.DataGridViewList.Count; i++)
            {
                if (dataSource.DataGridViewList[i].IsSelected)
                {
                    dataGridViewItemCnt += 1;
                    break;
                }
            }
            if (dataGridViewItemCnt == 1)
            {
                PrinterModeSelectionWindow dialog = new PrinterModeSelectionWindow();
                // Closing the mode dialog without confirming prints nothing.
                if (dialog.ShowDialog() == true)
                {
                    // The third Printer argument is true for the whole list and false for the
                    // selected rows only.
                    if (dialog.RadioButtonAllAreaIsChecked())
                    {
                        Printer printOut = new Printer(dataSource, lastWriteDate, true);
                        printOut.PrintOut();
                    }
                    else
                    {
                        Printer printOut = new Printer(dataSource, lastWriteDate, false);
                        printOut.PrintOut();
                    }
                }
            }
            else
            {
                // With nothing selected the whole list is printed without asking.
                Printer printOut = new Printer(dataSource, lastWriteDate, true);
                printOut.PrintOut();
            }
        }

        /// <summary>
        /// 単軸用電子ギア比パラメータ設定ボタン押下時のイベントハンドラ
        /// </summary>
        void unitElectronicGearSettingButton_Click(object sender, RoutedEventArgs e)
        {
            OpenUnitElectronicGearSetting();
        }

        /// <summary>
        /// 単軸用電子ギア比パラメータリストの行ダブルクリック時のハンドラ
        /// </summary>
        private void ParameterSettingDataGridMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            //現在選択している行のオブジェクトを取得する
            DataGridCellInfo cellInfo = this.parameterSettingDataGrid.CurrentCell;
            // The row is taken from the grid's CurrentCell, so the double click acts on the
            // current row.
            ParameterSettingDataSet.DataGridItem rowInfo = cellInfo.Item as ParameterSettingDataSet.DataGridItem;

            //読み取り限定 && 対象パラメータをクリックした時
            if (rowInfo != null
                && rowInfo.IsReadOnly == true
                && this.unitElectricParameters_.Contains(rowInfo.ParameterNo) == true
                && this.unitElectronicGearSettingButton.IsEnabled == true
                && this.unitElectronicGearSettingButton.Visibility == Visibility.Visible)
            {
                OpenUnitElectronicGearSetting();
            }
        }

        /// <summary>
        /// 単軸用電子ギア比設定ウィンドウを開きます。
        /// </summary>
        private void OpenUnitElectronicGearSetting()
        {
            // Nine grid items are gathered into a GearSettingParamData; "P161" is read twice, with
            // position pairs 2–2 and 3–3, matching the StartPos/EndPos pairs used when the results
            // are written back.
            ParameterSettingDataSet paramDs = Data as ParameterSettingDataSet;

            //引数として渡す単軸用電子ギア比データクラスの作成
            ParameterSettingDataSet.DataGridItem settingMode = paramDs.GetDataGridItem(SETTING_MODE, 0, 0);
            ParameterSettingDataSet.DataGridItem settingUnit = paramDs.GetDataGridItem("P161", 2, 2);
            ParameterSettingDataSet.DataGridItem settingDecimalUnit = paramDs.GetDataGridItem("P161", 3, 3);
            ParameterSettingDataSet.DataGridItem counterDistance = paramDs.GetDataGridItem(COUNTER_DISTANCE, 0, 0);
            ParameterSettingDataSet.DataGridItem numerator = paramDs.GetDataGridItem(GEAR_NUMERATOR, 0, 0);
            ParameterSettingDataSet.DataGridItem denominator = paramDs.GetDataGridItem(GEAR_DENOMINATOR, 0, 0);
            ParameterSettingDataSet.DataGridItem machineMovement = paramDs.GetDataGridItem(MACHINE_MOVEMENT, 0, 0);
            ParameterSettingDataSet.DataGridItem positionRange = paramDs.GetDataGridItem(ROTATING_POSITION_RANGE, 0, 0);
            ParameterSettingDataSet.DataGridItem codeSwitchPosition = paramDs.GetDataGridItem(CODE_SWITCHING_POSITION, 0, 0);

            GearSettingParamData gearParam = new GearSettingParamData(
                settingMode, settingUnit, settingDecimalUnit, counterDistance, numerator, denominator, machineMovement, positionRange, codeSwitchPosition);
            UnitAndElectronicGearSettingViewModel gearSetVM =
                new UnitAndElectronicGearSettingViewModel(gearParam);

            // The dialog is kept in gearSetWin and given its view model as DataContext before
            // ShowWinModalDialog receives it with the write-back callback.
            this.gearSetWin = new UnitAndElectronicGearSettingWindow();
            this.gearSetWin.DataContext = gearSetVM;

            ShowWinModalDialog(gearSetWin, dialog =>
            {
                try
                {
                    // IsValueUpdate is set on every item before writing and cleared on every item
                    // in finally, so the flag is true only while the dialog's results are applied.
                    foreach (DataGridItem dpm in paramDs.DataGridItemList)
                    {
                        // 未操作パラメータへの値設定防止
                        dpm.IsValueUpdate = true;
                    }

                    GearSettingParamData newDSWP = gearSetVM.GetNewGearSettingParameter();
                    // A null result from GetNewGearSettingParameter leaves the grid unchanged, but
                    // the finally steps still run.
                    if (newDSWP != null)
                    {
                        //移動量、位置範囲、切替位置をDataGridItemクラスのOrgValue値を保持する
                        double tempMachineMovement = newDSWP.MachineMovement.OrgValue;
                        double tempPositionRange = newDSWP.PositionRange.OrgValue;
                        double tempCodeSwitching = newDSWP.CodeSwitching.OrgValue;
                        newDSWP.MachineMovement.Value = "0";
                        newDSWP.PositionRange.Value = "0";
                        newDSWP.CodeSwitching.Value = "0";
                        //書き込み値の確定
                        SetDataGridItem(paramDs, newDSWP.SettingMode);//モード
                        SetDataGridItem(paramDs, newDSWP.SettingUnit, 2, 2);//単位
                        SetDataGridItem(paramDs, newDSWP.SettingDecimalUnit, 3, 3);//小数単位
                        SetDataGridItem(paramDs, newDSWP.GearNumerator);//電子ギア分子
                        SetDataGridItem(paramDs, newDSWP.GearDenominator);//電子ギア分母
                        newDSWP.MachineMovement.OrgValue = tempMachineMovement;
                        SetDataGridItem(paramDs, newDSWP.MachineMovement);//機械移動量
                        newDSWP.PositionRange.OrgValue = tempPositionRange;
                        SetDataGridItem(paramDs, newDSWP.PositionRange);//位置範囲
                        newDSWP.CodeSwitching.OrgValue = tempCodeSwitching;
                        SetDataGridItem(paramDs, newDSWP.CodeSwitching);//切替え位置
                        // firstStr is refreshed from the current row after the write-back so it
                        // matches the value now in the grid.
                        DataGridCellInfo cellInfo = this.parameterSettingDataGrid.CurrentCell;
                        ParameterSettingDataSet.DataGridItem rowInfo = cellInfo.Item as ParameterSettingDataSet.DataGridItem;
                        if (rowInfo != null)
                        {
                            firstStr = rowInfo.Value;
                        }
                    }

                    // The finally block below runs on every path, including this return after a
                    // successful write.
                    return;
                }

                catch (InvalidOperationException)
                {
                }
                finally
                {
                    //単軸用電子ギア比設定画面での入力チェック異常時のメッセージ出力とデータ回復処理
                    InputInvalidDataMessage(DIALOG_READ_DATA_OUT_OF_RANGE, DIALOG_INIT_VAL_SET_SETTING_VAL);
                    // After the out-of-range message, InputInvalidDataRecovery runs and
                    // errParameterNoList is emptied, so entries collected here do not carry over
                    // into the next use.
                    InputInvalidDataRecovery();
                    errParameterNoList.Clear();

                    // 未操作パラメータへの値設定防止
                    foreach (DataGridItem dgpm in paramDs.DataGridItemList)
                    {
                        dgpm.IsValueUpdate = false;
                    }
                }
            });
        }

        /// <summary>
        /// Closeボタン押下時のイベント処理
        /// </summary>
        void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public override bool CheckInputFile(string filePath)
        {
            // Delegates to the base overload with this window's model type, function and file type
            // checks and its dialog title; the string key and the final false are passed through
            // as they are.
            return CheckInputFile(
              filePath,
              extCheckModelType,
              extCheckFunction,
              extCheckFileTypes,
              VPH_COMMON_DIALOGTITLE,
              "commonNonParameterFileError",
             false);
        }

        /// <summary>
        /// データグリッドの情報の設定
        /// </summary>
        public void SetDataGridItem(ParameterSettingDataSet paramDs, DataGridItem newItem, int startPos = 0, int endPos = 0)
        {
            //10進数表示の場合、桁数を戻すための値
            double decimalPrecisionDigit = 0;

            // Only the first item matching ParameterNo, StartPos and EndPos is updated before the
            // method returns; with no match nothing changes. Callers that omit the positions match
            // only items whose StartPos and EndPos are both 0.
            foreach (DataGridItem item in paramDs.DataGridItemList)
            {
                //項目が一致する物を探して、その場所に情報を設定する
                //パラメータの開始番地も比較し、書き込み値の反映を正しく行えるようにする
                if (item.ParameterNo == newItem.ParameterNo
                    && item.StartPos == startPos
                    && item.EndPos == endPos)
                {
                    //Candidateがない項目
                    if (item.Candidate.Equals(""))
                    {
                        double valueData = 0;
                        // Precision is used as a multiplier: OrgValue 12.5 with Precision "10"
                        // gives Value "125"; when Precision does not parse, Value is simply
                        // OrgValue.
                        if (double.TryParse(item.Precision, out decimalPrecisionDigit)) //Precisionがある項目
                        {
                            item.OrgValue = newItem.OrgValue;
                            valueData = newItem.OrgValue * decimalPrecisionDigit;
                        }
                        else //Precisionがない項目
                        {
                            item.OrgValue = newItem.OrgValue;
                            valueData = newItem.OrgValue;
                        }

                        //16進数の場合16進数に変換する
                        if (item.ValueType == "hex")
                        {
                            // A "hex" item ignores Precision and shows the truncated integer of
                            // OrgValue in uppercase hexadecimal, e.g. 255.9 becomes "FF".
                            string valueHexadecimal = ((int)newItem.OrgValue).ToString("X");
                            item.Value = valueHexadecimal;
                        }
                        else
                        {
                            string strValue = valueData.ToString();
                            item.Value = strValue;
                        }
                    }
                    else //Candidateがある項目の場合
                    {
                        item.OrgValue = newItem.OrgValue;
                        // Math.Round uses banker's rounding by default, so 2.5 selects candidate 2
                        // and 3.5 selects 4; the rounded integer is handed to SetCandidateCaption.
                        int intValue = (int)Math.Round(newItem.OrgValue);
                        item.SetCandidateCaption(intValue);
                    }
                    return;
                }
            }
        }
        #region ICreateWithNewFileメンバー
        public IInteractionRequest OpenUnitAndElectronicSettingRequest
        {
            get
            {
                // The request object is created on first access and the same instance is returned
                // afterwards.
                return this.openUnitAndElectronicSettingRequest_ ??
                    (this.openUnitAndElectronicSettingRequest_ = new InteractionRequest<OpenNewWindowNotification>());
            }
        }
        #endregion
        /// <summary>
        /// ウィンドウクローズイベント
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // The four grid handlers are detached first, so grid events raised during teardown no
            // longer reach this window's handlers.
            this.parameterSettingDataGrid.PreviewKeyDown -= this.parameterSettingDataGrid_PreviewKeyDown;
            this.parameterSettingDataGrid.CurrentCellChanged -= this.parameterSettingDataGrid_CurrentCellChanged;
            this.parameterSettingDataGrid.PreparingCellForEdit -= this.parameterSettingDataGrid_PreparingCellForEdit;
            this.parameterSettingDataGrid.CellEditEnding -= this.parameterSettingDataGrid_CellEditEnding;
            // The zoom level is read from the browser's current document here, before
            // UninitializeZipHtmlLoader and base.OnClosed; the window is then removed from
            // WindowManager under its serialNumber_.
            SaveParameterDetailsZoomSize();
            UninitializeZipHtmlLoader();
            WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.ParameterSetting, serialNumber_);
            base.OnClosed(e);
        }

        /// <summary>
        /// アプリMainWindowの終了処理ショートカットキー処理を上書きして、PD変更確認ダイアログを表示する。
        /// どうしてもウィンドウを終了したくない場合、このメソッドはfalseを返す。
        /// </summary>
        /// <returns>正常</returns>
        public override bool ForcedQuit()
        {
            var dataSource = Data as ParameterSettingDataSet;
            // After OK, IsDirty is cleared so OnClosing, which checks the same flag, does not ask
            // a second time if the window then closes.
            if (dataSource.IsDirty)
            {
                // 49: OK/キャンセル + 警告アイコン、2: キャンセル
                if (ShowTaskModalMessage(PARAMETER_EDIT_FILE, DIALOG_TITLE, 49u) == 2)
                {
                    // On cancel the window is brought to the front and false is returned without
                    // calling base.ForcedQuit.
                    Activate();
                    return false;
                }
                dataSource.IsDirty = false;
            }

            return base.ForcedQuit();
        }

        /// <summary>データグリッドの選択値取得</summary>
        /// <remarks>Candidate値を取得する</remarks>
        private void parameterSettingDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Candidateを取得
            DataGridItem item = parameterSettingDataGrid.SelectedItem as DataGridItem;

            // HTML読み込みタイマーキャンセル
            if (htmlLoadTimer_.IsEnabled == true)
            {
                // A pending load for the previous row is cancelled and the browser cleared, then
                // the timer is restarted for the new row, so moving quickly through rows loads the
                // guide only for the row where the selection rests for the timer's interval.
                htmlLoadTimer_.Stop();
            }
            // HTML表示クリア
            parameterDetailsBrowser.DocumentText = null;
            if (item != null)
            {

                parameterNumberTextBlock.Text = item.ParameterNo;
                parameterNameTextBlock.Text = item.Name;
                maxTextBlock.Text = item.MaxValue;
                minTextBlock.Text = item.MinValue;
                // Reflection is shown through configData_'s caption lookup rather than as the raw
                // value.
                reflectionTextBlock.Text = configData_.GetReflectionCaption(item.Reflection);

                // HTMLの読み込み
                htmlLoadTimer_.Start();
            }
            else
            {
                parameterNumberTextBlock.Text = string.Empty;
                parameterNameTextBlock.Text = string.Empty;
                maxTextBlock.Text = string.Empty;
                minTextBlock.Text = string.Empty;
                reflectionTextBlock.Text = string.Empty;
            }
            // DisplayDigitRange and DisplayIndexNo are called even when item is null, e.g. after
            // the selection is cleared.
            DisplayDigitRange(item);

            DisplayIndexNo(item);
        }

        /// <summary>データグリッド選択手動開始イベント</summary>
        /// <remarks>選択セルの初期化</remarks>
        private void parameterSettingDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The cell info pairs the current row with the settingValueTextBlock column; together
            // with selectIndex it is what SelectedCellsChanged restores when inputValueFlg is set.
            cellInfo = new DataGridCellInfo(parameterSettingDataGrid.CurrentItem, settingValueTextBlock);

            // 入力イベントからBeginningEditイベントを呼ぶ場合(inputValueFlg == true)がある
            DataGridItem rowInfo = cellInfo.Item as DataGridItem;
            selectIndex = parameterSettingDataGrid.SelectedIndex;

            // Read-only rows never enter edit mode; cellInfo and selectIndex are still updated for
            // them.
            if (rowInfo.IsReadOnly)
            {
                // 入力無効にする
                e.Cancel = true;
                return;
            }
            else
            {
                // isBeginningEdit stays true until the dispatcher reaches Background priority,
                // i.e. after pending input, layout and render work queued at higher priorities has
                // run.
                isBeginningEdit = true;

                // 値確定、次行編集が呼ばれてからパラメータ更新処理ガードは解除
                this.Dispatcher.BeginInvoke(
                    (Action)(() =>
                    {
                        isBeginningEdit = false;
                    }),
                    DispatcherPriority.Background);
            }
        }

        /// <summary>データグリッド選択切換時イベント</summary>
        /// <remarks>編集セルのコントロール(セカンド)</remarks>
        private void parameterSettingDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // 値セット、候補選択では以降処理しない
            if (inputValueFlg)
            {
                // When inputValueFlg is set, the current cell, row index and edit mode saved in
                // BeginningEdit are put back and the flag is cleared, so a selection change caused
                // by a value set or candidate pick does not end the edit.
                parameterSettingDataGrid.CurrentCell = cellInfo;
                parameterSettingDataGrid.SelectedIndex = selectIndex;
                parameterSettingDataGrid.BeginEdit();

                DataGridItem rowInfo = cellInfo.Item as DataGridItem;
                if (rowInfo != null)
                {
                    rowInfo.IsEditMode = true;
                }
                inputValueFlg = false;
            }
            else
            {
                // Otherwise the settingValueTextBlock column is given a fixed width and then Auto,
                // so its Auto width is worked out afresh, and column index 4 fills the remaining
                // space as one star.
                settingValueTextBlock.Width = 120;
                settingValueTextBlock.Width = DataGridLength.Auto;
                parameterSettingDataGrid.Columns[4].Width = new DataGridLength(1.0, DataGridLengthUnitType.Star);
            }
        }
        #region HTML表示用関数
        /// <summary>共通パラメータHTMLファイル読み込み完了時のイベント</summary>
        private void ParameterGuideFileLoader_CommonParameterLoaded(
            object sender, ParameterGuideLoadedEventArgs e)
        {
            // A result with neither text nor URL counts as a failed load.
            if ((e.DocumentText != null)
                || (e.DocumentUrl != null))
            {
                // 個別HTMLが表示中か検索中の場合
                if ((SelectedParameterDetailsHtmlPath() == e.DocumentPath)
                    || (2 == e.DocumentType))
                {
                    UpdateParameterDetailsBrowser(e);
                    // The stored zoom is applied only once per window, after the first page
                    // actually shown by either loader.
                    if (!isLoadedParameterDetailsZoomSize_)
                    {
                        LoadParameterDetailsZoomSize();
                        isLoadedParameterDetailsZoomSize_ = true;
                    }
                }
            }
            else
            {
                // 共通パラメータHTMLファイル読み込み失敗／404 Not Foundの場合
                if (e.DocumentType == 1)
                {
                    // Only a failed type-1 request, the fallback made by ParameterGuideLoaded,
                    // leads to the not-found page; a failed type-0 or type-2 request leaves the
                    // browser empty.
                    commonHtmlLoader_.LoadParameterGuid(notfoundHtmlPath_, 2);
                }
            }
        }

        /// <summary>HTMLファイル読み込み完了時のイベント</summary>
        private void ParameterGuideFileLoader_ParameterGuideLoaded(
            object sender, ParameterGuideLoadedEventArgs e)
        {
            if ((e.DocumentText != null)
                || (e.DocumentUrl != null))
            {
                // 対象のパラメータのHTMLが表示中か検索中の場合
                if (SelectedParameterDetailsHtmlPath() == e.DocumentPath)
                {
                    UpdateParameterDetailsBrowser(e);
                    if (!isLoadedParameterDetailsZoomSize_)
                    {
                        LoadParameterDetailsZoomSize();
                        isLoadedParameterDetailsZoomSize_ = true;
                    }
                }
            }
            else
            {
                // パラメータ別HTMLがない場合、共通パラメータ設定書のHTMLを検索する
                commonHtmlLoader_.LoadParameterGuid(
                    SelectedParameterDetailsHtmlPath(), 1);
            }
        }

        /// <summary>ブラウザの更新処理</summary>
        private void UpdateParameterDetailsBrowser(ParameterGuideLoadedEventArgs e)
        {
            // Text takes precedence over URL; with neither, both are cleared.
            if (e.DocumentText != null)
            {
                parameterDetailsBrowser.DocumentText = e.DocumentText;
            }
            else if (e.DocumentUrl != null)
            {
                parameterDetailsBrowser.Url = e.DocumentUrl;
            }
            else
            {
                parameterDetailsBrowser.DocumentText = null;
                parameterDetailsBrowser.Url = null;
            }
        }

        /// <summary>パラメータ詳細用HTMLタイマー起動時のイベント</summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // キャンセルしないと選択中のパラメータの詳細HTML以外も表示される
            htmlLoadTimer_.Stop();

            try
            {
                // HasZipFile chooses the loader: the zip loader when true, otherwise the common
                // loader directly; both requests use document type 0.
                if (htmlLoader_.HasZipFile())
                {
                    // zipファイルあり
                    // ParameterGuideFileLoader.CreateHtmlFilePathは
                    // "パラメータ設定書バージョン\\モデル名\\パラメータ番号.html"を返却する
                    htmlLoader_.LoadParameterGuid(
                        SelectedParameterDetailsHtmlPath(), 0);
                }
                else
                {
                    commonHtmlLoader_.LoadParameterGuid(
                        SelectedParameterDetailsHtmlPath(), 0);
                }
            }
            catch (Exception ex)
            {
                // zipの解凍先のフォルダが開けない時
                MessageBox.Show(
                    ex.Message,
                    COMMON_DIALOGTITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>コンテキストメニュー初期化</summary>
        private void InitializeParamterDetailsContextMenu()
        {
            // One menu item per ZoomList entry, in list order, with a translated caption and its
            // Size stored in Tag; all items share the same click handler.
            foreach (Zoom zoomData
                in configData_.ParameterDetail.ZoomList)
            {
                ToolStripMenuItem menu = new ToolStripMenuItem(
                    ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(zoomData.Caption),
                    null,
                    new EventHandler(ParameterDetailsMenuItem_Click));
                menu.Tag = zoomData.Size;
                parameterDetailsContextMenu.Items.Add(menu);
            }
        }

        /// <summary>コンテキストメニュー項目クリック時のイベント</summary>
        private void ParameterDetailsMenuItem_Click(object sender, EventArgs e)
        {
            // Tag is read as int?, so a Tag that is not a boxed int yields null and the click does
            // nothing.
            var zoomSize = ((ToolStripMenuItem)sender).Tag as int?;
            if (!zoomSize.HasValue)
            {
                return;
            }

            ZoomParameterDetails(zoomSize.Value);
        }

        /// <summary>拡大率設定</summary>
        private void ZoomParameterDetails(int zoomSize)
        {
            try
            {
                // 範囲がInternetExplorer_ServerとInternet_Explorer_Serverの二つあるため
                // 取得したHtmlDocumentのwindow.execCommandをやると完全に固まってしまう。
                SHDocVw.IWebBrowser2 webBrowser
                    = (SHDocVw.IWebBrowser2)parameterDetailsBrowser.ActiveXInstance;

                // The percentage is boxed into an object because ExecWB takes its input by ref;
                // e.g. 150 requests 150% optical zoom. Failures are only logged.
                object zoomSizeTmp = zoomSize;
                object missing = Type.Missing;
                webBrowser.ExecWB(
                    OLECMDID.OLECMDID_OPTICAL_ZOOM,
                    OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT,
                    ref zoomSizeTmp,
                    ref missing);
            }
            catch (Exception ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }
        }

        /// <summary>拡大率取得</summary>
        private int GetParameterDetailsZoomSize()
        {
            // HtmlDocumentを取得
            HtmlDocument document = parameterDetailsBrowser.Document;

            if (document == null)
            {
                // -1 stands for no document and makes SaveParameterDetailsZoomSize skip saving.
                return -1;
            }
            var tmpScreen = (IHTMLWindow2)document.Window.DomWindow;
            // The screen's horizontal DPI is turned into a percentage of 96 DPI with integer
            // division: 144 gives 150, 120 gives 125, 96 gives 100.
            return ((IHTMLScreen2)tmpScreen.screen).deviceXDPI * 100 / 96;
        }

        /// <summary>拡大率読み込み</summary>
        private void LoadParameterDetailsZoomSize()
        {
            // データがない場合には読み込まない
            var value = Settings.GetValue("ParameterDetailsZoomSize") as int?;
            // Nothing is applied when no value was stored or the stored object is not an int.
            if (!value.HasValue)
            {
                return;
            }

            // ズーム範囲外なら拡大しない
            if (!IsInZoomRange(value.Value))
            {
                return;
            }

            ZoomParameterDetails(value.Value);
        }

        /// <summary>拡大率保存</summary>
        private void SaveParameterDetailsZoomSize()
        {
            int zoomSize = GetParameterDetailsZoomSize();

            // データがなければ保存しない
            if (zoomSize == -1)
            {
                return;
            }

            // ズーム範囲外なら保存しない
            if (!IsInZoomRange(zoomSize))
            {
                return;
            }

            // The zoom is saved under the same "ParameterDetailsZoomSize" key that
            // LoadParameterDetailsZoomSize reads.
            Settings.SetValue("ParameterDetailsZoomSize", zoomSize, true);
        }

        /// <summary>
        /// ズーム範囲内か判定する
        /// </summary>
        /// <param name="zoomSize">拡大率</param>
        /// <returns>範囲内:true 範囲外:false</returns>
        private bool IsInZoomRange(int zoomSize)
        {
            // Starts false, so any exception from the browser makes the value count as out of
            // range, and it is then neither applied nor saved.
            bool isInZoomRange = false;
            try
            {
                // 範囲がInternetExplorer_ServerとInternet_Explorer_Serverの二つあるため
                // 取得したHtmlDocumentのwindow.execCommandをやると完全に固まってしまう。
                SHDocVw.IWebBrowser2 webBrowser
                    = (SHDocVw.IWebBrowser2)parameterDetailsBrowser.ActiveXInstance;

                object lower = null;
                object upper = null;
                webBrowser.ExecWB(
                    OLECMDID.OLECMDID_OPTICAL_GETZOOMRANGE,
                    OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER,
                    ref lower,
                    ref upper);

                // The range arrives packed in the upper argument; on little-endian Windows bytes
                // 2–3 hold the high 16 bits and bytes 0–1 the low 16 bits. E.g. a packed value
                // whose halves are 1000 and 10 gives upperSize 1000 and lowerSize 10.
                byte[] upperBytes = BitConverter.GetBytes((int)upper);
                //上位2バイト = 上限
                int upperSize = BitConverter.ToInt16(upperBytes, 2);
                //下位2バイト = 下限
                int lowerSize = BitConverter.ToInt16(upperBytes, 0);

                // Both bounds are inclusive: with 10 and 1000, zooms 10 and 1000 pass while 5 and
                // 1001 fail.
                isInZoomRange = ((lowerSize <= zoomSize) && (!(zoomSize > upperSize)));
            }
            catch (Exception ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }

            return isInZoomRange;
        }
        #endregion HTML表示用関数

        #region パラメータ設定一覧制御
        /// <summary>キー押下時のイベント</summary>
        /// <remarks>
        /// パラメータ編集の場合の制御
        /// ・データグリッド
        /// </remarks>
        private void parameterSettingDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((Key.Return == e.Key) || (Key.Tab == e.Key))
            {
                // A held-down Return or Tab is swallowed after the first press, so auto-repeat
                // cannot run through many cells.
                if (e.IsRepeat)
                {
                    e.Handled = true;
                    return;
                }
            }

            DataGridCellInfo cellInfo = parameterSettingDataGrid.CurrentCell;
            DataGridItem rowInfo = cellInfo.Item as DataGridItem;

            // セルが選択されていないとき以下を実行しない。
            if (rowInfo != null)
            {
                // All of the key handling below is skipped while Control is held.
                if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0)
                {
                    // ShiftKeyが押下されているかどうか
                    bool isShiftKeyOn = (Keyboard.GetKeyStates(Key.LeftShift) & KeyStates.Down) > 0 || (Keyboard.GetKeyStates(Key.RightShift) & KeyStates.Down) > 0;

                    if (Key.Return == e.Key)
                    {
                        // エンター押下
                        // セル編集中
                        if (rowInfo.IsEditMode)
                        {
                            // コミット
                            parameterSettingDataGrid.CommitEdit();
                            // Enter in edit mode commits, leaves edit mode and then moves with
                            // moveNextCell.
                            if (rowInfo != null)
                            {
                                rowInfo.IsEditMode = false;
                            }

                            moveNextCell(isShiftKeyOn);
                        }
                        else
                        {
                            // Outside edit mode Enter picks the first column whose IsReadOnly is
                            // false, makes it current on the selected row and starts editing; with
                            // no such column nothing starts.
                            int firstVisibleColumnIndex = -1;
                            for (int columnIndex = 0; columnIndex < parameterSettingDataGrid.Columns.Count; columnIndex++)
                            {
                                if (parameterSettingDataGrid.Columns[columnIndex].IsReadOnly == false)
                                {
                                    firstVisibleColumnIndex = columnIndex;
                                    break;
                                }
                            }

                            if (firstVisibleColumnIndex >= 0)
                            {
                                parameterSettingDataGrid.CurrentCell = new DataGridCellInfo(parameterSettingDataGrid.SelectedItem, parameterSettingDataGrid.Columns[firstVisibleColumnIndex]);
                                parameterSettingDataGrid.BeginEdit();
                                if (rowInfo != null)
                                {
                                    rowInfo.IsEditMode = true;
                                }
                            }
                        }

                        // ビープ音対策のためHandled
                        e.Handled = true;
                    }
                    else if (Key.Tab == e.Key)
                    {
                        // タブ押下
                        // セル編集中
                        if (rowInfo.IsEditMode)
                        {
                            // コミット
                            parameterSettingDataGrid.CommitEdit();
                            if (rowInfo != null)
                            {
                                rowInfo.IsEditMode = false;
                            }
                        }

                        // Tab always moves, committing first only if a cell was being edited.
                        moveNextCell(isShiftKeyOn);
                        e.Handled = true;
                    }
                    else if (Key.F2 == e.Key)
                    {
                        // F2押下
                        // セル編集中
                        if (rowInfo.IsEditMode)
                        {
                            // コミット
                            parameterSettingDataGrid.CommitEdit();
                            if (rowInfo != null)
                            {
                                // cccLock is held true while the current item is cleared and the
                                // current cell set back, then released; if inputValueFlg is set by
                                // then, editing restarts on the restored cell and the flag is
                                // cleared.
                                cccLock = true;

                                parameterSettingDataGrid.CommitEdit();
                                parameterSettingDataGrid.CurrentItem = null;
                                rowInfo.IsEditMode = false;

                                parameterSettingDataGrid.CurrentCell = cellInfo;
                                cccLock = false;
                                if (inputValueFlg)
                                {
                                    parameterSettingDataGrid.BeginEdit();
                                    rowInfo.IsEditMode = true;
                                    inputValueFlg = false;
                                }
                            }

                            // Only F2 in edit mode is marked handled; outside edit mode F2 just
                            // sets IsEditMode and the key goes on to the grid.
                            e.Handled = true;
                        }
                        else
                        {
                            // セル未編集中
                            rowInfo.IsEditMode = true;
                        }
                    }
                    else if (Key.Escape == e.Key)
                    {
                        // Escape押下
                        // 編集内容取消
                        parameterSettingDataGrid.CancelEdit();

                        // 編集中ではなかったらEditableTextBlockのバインドの値が変更されないため
                        // ここで更新
                        if (!rowInfo.IsEditMode)
                        {
                            DataGridItem derectDbItem = parameterSettingDataGrid.SelectedValue as DataGridItem;
                            rowInfo.Value = derectDbItem.Value;
                        }

                        // Escape always ends edit mode, whether or not a cell was being edited.
                        rowInfo.IsEditMode = false;
                    }

                    // コンボコントロール(CCC)表示対象か否か？
                    if (string.IsNullOrEmpty(rowInfo.Candidate) && !rowInfo.IsEditMode)
                    {
                        //Parameter1行目表示崩れ対応
                        Key convKey = e.Key;
                        // An IME-processed key is mapped to its underlying key and the IME is
                        // closed on this window's handle, so the typed character starts an edit
                        // instead of an IME composition.
                        if (e.Key == Key.ImeProcessed)
                        {
                            convKey = e.ImeProcessedKey;
                            e.Handled = true;
                            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
                            Ime.ImeClose(source.Handle);
                        }

                        // コンボコントロール対象外
                        // 数、0～9
                        if (convKey >= Key.D0 && convKey <= Key.D9)
                        {
                            // The first key is kept in firstStr with firstStrKeyInFlg set before
                            // BeginEdit, so the edit can start from that character; digits,
                            // letters and keypad digits go through KeyToChar.
                            firstStr = KeyToChar(convKey).ToString();
                            firstStrKeyInFlg = true;

                            // データグリッド編集開始
                            parameterSettingDataGrid.BeginEdit();
                            rowInfo.IsEditMode = true;
                        }

                        // 数、A～Z
                        else if (convKey >= Key.A && convKey <= Key.Z)
                        {
                            firstStr = KeyToChar(convKey).ToString();
                            firstStrKeyInFlg = true;

                            // データグリッド編集開始
                            parameterSettingDataGrid.BeginEdit();
                            rowInfo.IsEditMode = true;
                        }

                        // 数、テンキー0～9
                        else if (convKey >= Key.NumPad0 && convKey <= Key.NumPad9)
                        {
                            firstStr = KeyToChar(convKey).ToString();
                            firstStrKeyInFlg = true;

                            // データグリッド編集開始
                            parameterSettingDataGrid.BeginEdit();
                            rowInfo.IsEditMode = true;
                        }

                        // 数、ハイフン
                        else if (convKey == Key.Subtract || convKey == Key.OemMinus)
                        {
                            // Both the keypad minus and the main minus key give "-"; any other key
                            // leaves edit mode unchanged here.
                            firstStr = "-";
                            firstStrKeyInFlg = true;

                            // データグリッド編集開始
                            parameterSettingDataGrid.BeginEdit();
                            rowInfo.IsEditMode = true;
                        }
                    }
                }
            }
        }
        #endregion パラメータ設定一覧制御
    }
}

/*
 * Handles keyboard navigation, in-place editing, clipboard commands, input-error messages and
 * group filtering for the parameter grid of the parameter setting window, and starts the write of
 * edited parameters to the device. Cell moves run through moveNextCell and the CurrentCellChanged
 * handler, which share the cccLock flag so that re-setting CurrentCell from inside one of them
 * does not repeat the commit-and-reset step. An edit opens in PreparingCellForEdit, which strips a
 * trailing "*" from signal items and hooks CommitEditKeyDown, and closes in CellEditEnding, which
 * unhooks it and writes the editor's value back. SignalLogicCommit runs on a cancelled edit and
 * after a value change, and re-applies the "*" that marks negative signal logic. The category
 * radio buttons fill groupComboBox, whose selection sets currentGroup and regroups the grid, while
 * the write button runs a chain of checks and confirmations before it starts the send task with a
 * progress window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.DeviceControlTask;
using ZalroRo.GraphDataConverter;
using ZalroRo.Service;
using ZalroRo.Service.Parameter;
using ZalroRo.SystemCommon;
using ZalroRo.Resource;

namespace ZalroRo.Application.Windows {
    /// <summary>
    /// ParameterSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {

        /// <summary>
        /// Moves the current cell to the next editable column of the selected row, or to the
        /// previous one when bBackward is true. When the row has no editable column left, it wraps
        /// to the neighbouring row, and it then reopens editing on the new cell. The column is
        /// captured first, so the search starts from the cell that was being edited. The found
        /// index comes from DisplayIndex and is used directly on Columns, so the display order and
        /// the column order are taken to be the same.
        /// </summary>
        private void moveNextCell(bool bBackward) {
            var column = this.parameterSettingDataGrid.CurrentColumn;
            this.parameterSettingDataGrid.CommitEdit();

            // IsEditMode is cleared here so the item's flag matches the committed edit; it is set
            // back to true after BeginEdit at the end.
            if (this.parameterSettingDataGrid.CurrentItem != null) {
                (this.parameterSettingDataGrid.CurrentItem as ParameterSettingDataSet.DataGridItem).IsEditMode = false;
            }

            var nextLogicalIndex = -1;
            if (bBackward) {// ← 
                // Scans leftward, starting at the column just before the current one, and stops at
                // the first column that is not read-only.
                for (var logicalIndex = column.DisplayIndex - 1;
                    logicalIndex >= 0;
                    --logicalIndex) {
                    if (parameterSettingDataGrid.Columns[logicalIndex].IsReadOnly) {
                        continue;
                    }

                    nextLogicalIndex = logicalIndex;
                    break;
                }

                // Wraps only when a previous row exists; on the first row nextLogicalIndex stays
                // -1 and the cell does not move. preRowEnter also changes SelectedIndex, so the
                // SelectedItem used below is already the previous row.
                if (nextLogicalIndex == -1 && parameterSettingDataGrid.SelectedIndex > 0) {
                    nextLogicalIndex = this.preRowEnter();
                }
            } else {// → 
                // Scans rightward for the first column that is not read-only. With columns 0 and 1
                // read-only, column 2 editable and column 3 read-only, a scan starting from column
                // 2 checks only column 3, finds nothing, and leaves -1 for the row wrap.
                for (var logicalIndex = column.DisplayIndex + 1;
                    logicalIndex < this.parameterSettingDataGrid.Columns.Count;
                    ++logicalIndex) {
                    if (this.parameterSettingDataGrid.Columns[logicalIndex].IsReadOnly)
                        continue;

                    nextLogicalIndex = logicalIndex;
                    break;
                }

                // Wraps unless the selection is already on the last row, where SelectedIndex
                // equals Items.Count - 1. Continuing the example above, nextRowEnter selects the
                // next row and returns 2.
                if (nextLogicalIndex == -1 && parameterSettingDataGrid.SelectedIndex < this.parameterSettingDataGrid.Items.Count -1) {
                    nextLogicalIndex = this.nextRowEnter();
                }
            }


            if (nextLogicalIndex >= 0) {
                // SelectedItem is used rather than CurrentItem because the row helpers move only
                // the selection.
                this.parameterSettingDataGrid.CurrentCell =
                    new DataGridCellInfo(
                    this.parameterSettingDataGrid.SelectedItem,
                    this.parameterSettingDataGrid.Columns[nextLogicalIndex]);
            } else {
                // With no target, the same cell is set again through a null CurrentItem, so the
                // grid leaves the cell and enters it again. cccLock makes the CurrentCellChanged
                // handler skip its own commit-and-reset while this happens.
                cccLock = true;
                var c = this.parameterSettingDataGrid.CurrentCell;
                this.parameterSettingDataGrid.CurrentItem = null;
                this.parameterSettingDataGrid.CurrentCell = c;
                cccLock = false;
            }

            // Editing reopens on whichever cell is now current, including the unchanged cell on
            // the first or last row.
            this.parameterSettingDataGrid.BeginEdit();
            if (parameterSettingDataGrid.CurrentItem != null) {
                (this.parameterSettingDataGrid.CurrentItem as ParameterSettingDataSet.DataGridItem).IsEditMode = true;
            }
        }

        /// <summary>
        /// カレント編集セルをさらに行末端に移動して編集モード終了
        /// </summary>
        /// <returns></returns>
        private int nextRowEnter() {
            // Selects the row below and returns the first column that is not read-only, or 0 when
            // every column is read-only. It does not check the row bound itself; moveNextCell
            // calls it only when a following row exists.
            this.parameterSettingDataGrid.SelectedIndex = this.parameterSettingDataGrid.SelectedIndex + 1;
            var preLogicalIndex = 0;

            // ← 
            for (var logicalIndex = 0;
                logicalIndex < parameterSettingDataGrid.Columns.Count;
                ++logicalIndex) {
                if (parameterSettingDataGrid.Columns[logicalIndex].IsReadOnly) {
                    continue;
                }

                preLogicalIndex = logicalIndex;
                break;
            }
            return preLogicalIndex;
        }

        /// <summary>
        /// カレント編集セルをさらに行先端に移動して編集モード終了
        /// </summary>
        /// <returns></returns>
        private int preRowEnter() {
            // Selects the row above and returns an editable column for it. The loop has no break,
            // so it keeps overwriting the result and ends on the last column that is not
            // read-only. With only columns 2 and 4 editable out of 0 to 5 it returns 4, and it
            // returns 0 when no column is editable. moveNextCell calls it only when SelectedIndex
            // is above 0.
            parameterSettingDataGrid.SelectedIndex = parameterSettingDataGrid.SelectedIndex - 1;
            var nextLogicalIndex = 0;

            // → 
            for (var logicalIndex = 0;
                logicalIndex < parameterSettingDataGrid.Columns.Count;
                ++logicalIndex) {
                if (parameterSettingDataGrid.Columns[logicalIndex].IsReadOnly)
                    continue;

                nextLogicalIndex = logicalIndex;
            }
            return nextLogicalIndex;
        }

        /// <summary>
        /// 通常の編集モードステータスによるタブ機能を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void parameterSettingDataGrid_CurrentCellChanged(object sender, System.EventArgs e) {

            var c = this.parameterSettingDataGrid.CurrentCell;

            // A null CurrentItem comes from the resets in this file that set CurrentItem to null,
            // so those intermediate changes are ignored here.
            if (this.parameterSettingDataGrid.CurrentItem == null) {
                return;
            }

            DataGridCellInfo cellInfo = parameterSettingDataGrid.CurrentCell;
            var item = cellInfo.Item as ParameterSettingDataSet.DataGridItem;
            // firstStr keeps the value shown when the cell was entered; PreparingCellForEdit
            // passes it to the editor as its starting text.
            firstStr = item.Value;

            // On each change of current cell, any open edit is committed and the cell is set again
            // through a null CurrentItem, so it ends up selected but not editing. Setting
            // CurrentCell raises this event again, and cccLock makes that nested call skip this
            // block. The lock is cleared afterwards so that the next user move is handled.
            if (!this.cccLock) {
                this.cccLock = true;

                this.parameterSettingDataGrid.CommitEdit();
                this.parameterSettingDataGrid.CurrentItem = null;
                item.IsEditMode = false;

                this.parameterSettingDataGrid.CurrentCell = cellInfo;

                // inputValueFlg is cleared for the new cell; the two input-error handlers set it
                // back to true.
                inputValueFlg = false;

                this.cccLock = false;
            }

            // Editing reopens on the new cell only when the move was made with Tab held down. Tab
            // therefore walks through the cells in edit mode, while clicks and arrow keys leave
            // the cell selected.
            if ((Keyboard.GetKeyStates(Key.Tab) & KeyStates.Down) > 0) {
                parameterSettingDataGrid.BeginEdit();
                item.IsEditMode = true;
            }
        }

        /// <summary>
        /// DataGridにセルが編集モードに入る時、イベント処理を追加する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void parameterSettingDataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e) {
            // Acts only on template columns whose editor contains an element named multiEdit of
            // type MultiInputUserControl; other editors get no key hook.
            if (e.Column is DataGridTemplateColumn && e.EditingElement is ContentPresenter) {
                var content = e.EditingElement as ContentPresenter;
                var c1 = content.ContentTemplate.FindName("multiEdit", content) as MultiInputUserControl;
                if (c1 != null) {
                    // This subscription pairs with the unsubscription in CellEditEnding, so the
                    // editor carries one CommitEditKeyDown handler for each open edit.
                    c1.KeyDown += CommitEditKeyDown;
                    c1.First_text = firstStr;
                    // firstStrKeyInFlg is passed on once and then cleared, so it affects only the
                    // edit that starts next.
                    c1.First_text_KeyInFlg = firstStrKeyInFlg;
                    firstStrKeyInFlg = false;
                    ParameterSettingDataSet.DataGridItem gridItem;
                    gridItem = this.parameterSettingDataGrid.CurrentItem as ParameterSettingDataSet.DataGridItem;
                    // For signal items a trailing "*" is removed so the editor works on the bare
                    // value, and signalLogicEditMode is cleared only in that case. Value must not
                    // be empty here, because its last character is read with Substring(Length -
                    // 1). multiEdit_CheckedEnable lets the logic radio buttons change SignalLogic
                    // while this edit is open.
                    if (!string.IsNullOrEmpty(gridItem.SignalType)) {
                        if (gridItem.Value.Substring(gridItem.Value.Length - 1) == "*") {
                            this.signalLogicEditMode = false;
                            gridItem.Value = gridItem.Value.Substring(0, gridItem.Value.Length - 1);
                        }
                        this.multiEdit_CheckedEnable = true;
                    }
                    // firstStr is updated after the strip, so it holds the value without "*"; the
                    // editor has already received the earlier firstStr above.
                    firstStr = gridItem.Value;
                    c1.Focus();
                }
            }
        }

        /// <summary>
        /// DataGridにセルが編集モードを抜ける時、イベント処理を追加する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void parameterSettingDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {
            // Undoes the setup that PreparingCellForEdit made for the multiEdit editor. The key
            // hook is removed, signalLogicEditMode goes back to true, and the radio buttons stop
            // changing SignalLogic.
            if (e.Column is DataGridTemplateColumn && e.EditingElement is ContentPresenter) {
                var content = e.EditingElement as ContentPresenter;
                var c1 = content.ContentTemplate.FindName("multiEdit", content) as MultiInputUserControl;
                if (c1 != null) {
                    c1.KeyDown -= CommitEditKeyDown;
                    // The editor's value is read before the flags are reset, and it may be null.
                    var v = c1.GetMultiInputComboboxItemValue();
                    signalLogicEditMode = true;
                    multiEdit_CheckedEnable = false;
                    ParameterSettingDataSet.DataGridItem gridItem =
                        (ParameterSettingDataSet.DataGridItem)e.Row.Item;
                    // A cancelled edit or a null editor value leaves the item's Value unchanged; a
                    // cancel only puts back the "*" removed for editing.
                    if (v != null && e.EditAction == DataGridEditAction.Commit) {
                        gridItem.Value = v;
                    } else if (e.EditAction == DataGridEditAction.Cancel) {
                        // Because signalLogicEditMode was just set to true, this call adds or
                        // removes the "*" according to the item's SignalLogic.
                        SignalLogicCommit(gridItem);
                    }
                }
            }
        }

        /// <summary>
        /// 編集モードを抜ける時のキーイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommitEditKeyDown(object sender, KeyEventArgs e) {

            // F2 commits the edit and sets the same cell again through a null CurrentItem under
            // cccLock, the same sequence as the CurrentCellChanged handler uses, so the cell stays
            // selected without editing. Escape discards the edit instead. Both keys are marked
            // handled so the grid does not act on them too.
            var item = this.parameterSettingDataGrid.CurrentItem as ParameterSettingDataSet.DataGridItem;
            if (e.Key == Key.F2) {

                this.cccLock = true;

                var c = this.parameterSettingDataGrid.CurrentCell;

                this.parameterSettingDataGrid.CommitEdit();
                this.parameterSettingDataGrid.CurrentItem = null;
                item.IsEditMode = false;

                this.parameterSettingDataGrid.CurrentCell = c;

                this.cccLock = false;

                e.Handled = true;
            } else if (e.Key == Key.Escape) {
                this.parameterSettingDataGrid.CancelEdit();
                item.IsEditMode = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// DataGridにきーイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void parameterSettingDataGrid_KeyDown(object sender, KeyEventArgs e) {
            // The modifier test is an equality, so Ctrl+V pastes but Ctrl+Shift+V does not.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.V) {
                paste();
            }
        }

        private void parameterSettingDataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e) {
            // The grid raises this event for each row being copied, and each time it calls copy().
            copy();
        }

        /// <summary>
        /// 右クリックコピー機能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contextCopy_Click(object sender, RoutedEventArgs e) {
            this.copy();
        }

        /// <summary>
        /// 右クリックペースト機能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contextPaste_Click(object sender, RoutedEventArgs e) {
            // Pasting from the context menu uses the same paste() as Ctrl+V in the grid.
            this.paste();
        }

        /// <summary>
        /// 未定義AgingIDの範囲入った時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void multiEdit_InputOutOfValueChangedHandler(object sender, PropertyChangedEventArgs e) {

            // errParameterNo decides how the error is reported. When it is empty, a dialog is
            // shown at once. When it is set, the property name is queued in errParameterNoList for
            // a combined message from InputInvalidDataMessage. It is emptied after every error, so
            // only the first error after it is set gets queued, and later errors show a dialog.
            if (string.IsNullOrEmpty(errParameterNo)) {
                MessageBox.Show(DIALOG_OUT_OF_VALUE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            } else {
                errParameterNoList.Add(e.PropertyName);
            }
            errParameterNo = "";
            inputValueFlg = true;
        }

        /// <summary>
        /// 文字列禁止の制限入った時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void multiEdit_InputInaccurateValueHandler(object sender, PropertyChangedEventArgs e) {

            // Uses the same reporting rule as the out-of-range handler, with the forbidden-string
            // text for the immediate dialog.
            if (string.IsNullOrEmpty(errParameterNo)) {
                MessageBox.Show(DIALOG_FORBIDDEN_STR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            } else {
                errParameterNoList.Add(e.PropertyName);
            }
            errParameterNo = "";
            inputValueFlg = true;

        }

        /// <summary>
        /// 不正データの警告メッセージ
        /// </summary>
        /// <param name="msg1"></param>
        /// <param name="msg2"></param>
        private void InputInvalidDataMessage(string msg1, string msg2) {
            // Does nothing when no error was queued. Otherwise it puts msg1 first, then each
            // queued name followed by "/", and msg2 last, after GetErrorDetailMessage has dropped
            // the final "/" and broken the list every ten names.
            if (errParameterNoList.Count > 0) {
                string message = msg1;
                foreach (string caption in errParameterNoList) {

                    message += caption + "/";
                }
                message = GetErrorDetailMessage(message);
                message += msg2;
                this.ShowTaskModalMessage(message, DIALOG_TITLE, 16u);
            }
        }

        /// <summary>
        /// 不正データの警告メッセージ
        /// </summary>
        /// <param name="errorItemDic"></param>
        private void InputInvalidDataMessage(Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic) {
            // The text for each entry comes from the key item's GetErrorPropertyName, called with
            // the entry's string. The list sits between the out-of-range heading and the note that
            // initial values were set, and it is shown through the same modal call.
            if (errorItemDic.Count <= 0) {
                return;
            }

            string message = DIALOG_RECEIVE_DATA_OUT_OF_RANGE;
            foreach (var item in errorItemDic) {
                message += item.Key.GetErrorPropertyName(item.Value) + "/";
            }
            message = GetErrorDetailMessage(message);
            message += DIALOG_INIT_VAL_SET_SETTING_VAL;
            this.ShowTaskModalMessage(message, DIALOG_TITLE, 16u);

        }

        /// <summary>
        /// Walks through every "/" in order and counts them. Every tenth one is replaced with CRLF
        /// unless it is the final character, and a "/" at the very end is removed, which ends the
        /// walk. For "A/B/C/" the third slash is the last character and is removed, giving "A/B/C".
        /// For twelve names each followed by "/", the tenth slash becomes CRLF and the twelfth is
        /// dropped. Slashes inside the heading text or inside the names are counted too.
        /// </summary>
        private string GetErrorDetailMessage(string message) {
            string strReturn = message;
            int cnt = 0;
            int index = 0;

            while (true) {
                index = strReturn.IndexOf("/", index);
                if (index == -1) {
                    break;
                }
                cnt++;
                if ((cnt % 10) == 0) { //以下項目名称が10個を超えたら10個ごとに改行
                    if (index == strReturn.Length - 1)  //項目名の最後の改行は削除
                    {
                        strReturn = strReturn.Remove(index, 1);
                        break;
                    } else {
                        strReturn = strReturn.Remove(index, 1);
                        strReturn = strReturn.Insert(index, CRLF);
                    }
                } else if (index == strReturn.Length - 1)  //項目名の最後の改行は削除
                  {
                    strReturn = strReturn.Remove(index, 1);
                    break;
                }
                index += 1;
            }
            return strReturn;
        }

        /// <summary>
        /// パラメータ不正データの回復もどし
        /// </summary>
        private void InputInvalidDataRecovery() {
            // Each queued entry is split on '=' and its first part is compared with ParameterNo;
            // the first matching grid item has its Value reset to InitValue. An entry with no '='
            // is compared whole, and an entry with no match changes nothing.
            var set = (ParameterSettingDataSet)this.Data;
            foreach (string a in errParameterNoList) {
                string[] Caption = a.Split('=');
                foreach (ParameterSettingDataSet.DataGridItem gridItem in set.DataGridItemList) {
                    if (Caption[0] == gridItem.ParameterNo) {
                        gridItem.Value = gridItem.InitValue;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// パラメータ不正データの回復もどし
        /// </summary>
        private void InputInvalidDataRecovery(Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic) {
            // Resets every item reported as out of range to its InitValue; the dictionary's string
            // values are not used here.
            foreach (var item in errorItemDic) {
                var gridItem = item.Key;
                gridItem.Value = gridItem.InitValue;
            }
        }

        /// <summary>
        /// パラメータ設定値変化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void multiEdit_InputValueChangedHandler(object sender, EventArgs e) {
            // Raised with the changed grid item as sender. When that item is the parameter named
            // by the caption of the first AllContent entry, the grid is regrouped with the motor
            // classification and currentGroup. This happens whether or not the value equals
            // SPECIAL_MOTOR. The selected row index is saved and then set back, so the same row
            // position stays selected.
            var set = (ParameterSettingDataSet)this.Data;
            string parameter_no = @global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            var gridItem = sender as ParameterSettingDataSet.DataGridItem;
            if ((gridItem.ParameterNo == set.AllContent.ItemList[0].Caption) && gridItem.Value == SPECIAL_MOTOR) {
                var index = parameterSettingDataGrid.SelectedIndex;
                set.ChangeDataGridGroup(parameterSettingDataGrid, parameter_no, currentGroup);
                parameterSettingDataGrid.SelectedIndex = index;
            } else if (gridItem.ParameterNo == set.AllContent.ItemList[0].Caption) {
                var index = parameterSettingDataGrid.SelectedIndex;
                set.ChangeDataGridGroup(parameterSettingDataGrid, parameter_no, currentGroup);
                parameterSettingDataGrid.SelectedIndex = index;
            }
            // The "*" suffix is applied again before the data set is marked dirty. When the
            // window's safety status is set, the change is also passed to
            // setGlobalVariableSettings.
            SignalLogicCommit(gridItem);
            set.IsDirty = true;
            if (GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow)) {
                setGlobalVariableSettings(gridItem, true);
            }

            // A change to the motor number updates the servo unit of every item, using
            // select_motor_no and motorTypePoleNo.
            if (gridItem.ParameterNo == MOTOR_NO) {
                foreach (var item in set.DataGridItemList) {
                    item.SetServoCompassUnit(select_motor_no, motorTypePoleNo);
                }
            }
        }

        /// <summary>
        /// パラメータ設定値変化後の信号信号割り付けの処理
        /// </summary>
        /// <param name="commitItem"></param>
        private void SignalLogicCommit(ParameterSettingDataSet.DataGridItem commitItem) {
            // Runs only while signalLogicEditMode is true, and it clears that flag at the end, so
            // the suffix is applied once per edit. For a signal item, a trailing "*" marks
            // negative logic. It is removed when SignalLogic is true and added when it is false,
            // so repeated calls never produce "**". Value must not be empty.
            if (!signalLogicEditMode) return;
            if (!String.IsNullOrEmpty(commitItem.SignalType)) {
                if (commitItem.SignalLogic) {
                    if (commitItem.Value.Substring(commitItem.Value.Length - 1) == "*") {
                        commitItem.Value = commitItem.Value.Substring(0, commitItem.Value.Length - 1);
                    }
                } else {
                    if (commitItem.Value.Substring(commitItem.Value.Length - 1) != "*") {
                        commitItem.Value = commitItem.Value + "*";
                    }
                }
                Logger.Debug(LOG_EVENT_ID, "信号信号割り付けの文字設定:{0}", commitItem.Value);
            }
            this.signalLogicEditMode = false;
        }

        /// <summary>
        /// モータタイプ変化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void motorTypeChangedHandler(object sender, EventArgs e) {
            var set = (ParameterSettingDataSet)this.Data;
            // A change of motor type makes the data set show all properties in the grid again.
            set.ShowAllProperties(parameterSettingDataGrid);
        }

        /// <summary>
        /// 信号信号割り付けの論理変化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void multiEdit_CheckedHandler(object sender, EventArgs e) {
            // Applies the checked radio button to every selected row that has a signal type. This
            // happens only while multiEdit_CheckedEnable is set, which is from
            // PreparingCellForEdit to CellEditEnding. The button named
            // MultiInputPositiveLogicRadioButton sets positive logic, and any other checked button
            // sets SignalLogic to false. A sender that is not checked changes nothing, so the
            // unchecking of the old button is ignored.
            var radioButtonCheck = sender as RadioButton;
            var temp = radioButtonCheck.Name.ToString();
            foreach (object a in this.parameterSettingDataGrid.SelectedItems) {
                var gridItem = a as ParameterSettingDataSet.DataGridItem;
                if (gridItem.SignalType != "") {
                    if (radioButtonCheck.IsChecked == true && multiEdit_CheckedEnable) {
                        if (radioButtonCheck.Name == "MultiInputPositiveLogicRadioButton") {
                            gridItem.SignalLogic = true;
                        } else {
                            gridItem.SignalLogic = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// パラメータ設定画面をリサイズする時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void parameterSettingDataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            // While isBeginningEdit is set, the scroll event is swallowed and the edit is left
            // alone.
            if (isBeginningEdit) {
                e.Handled = true;
                return;
            }

            DataGridCellInfo cellInfo = this.parameterSettingDataGrid.CurrentCell;
            var item = cellInfo.Item as ParameterSettingDataSet.DataGridItem;
            if (item != null) {
                // Only a real scroll of the grid's own scroll viewer ends an open edit; the
                // templated parent of the event source shows which viewer moved. The edit is
                // committed, and the current cell is set again through a null CurrentItem under
                // cccLock, so it stays selected.
                if (Math.Abs(e.VerticalChange) > 0 || Math.Abs(e.HorizontalChange) > 0) {
                    if (item.IsEditMode && ((FrameworkElement)e.OriginalSource).TemplatedParent.GetType() == typeof(DataGrid)) {
                        this.parameterSettingDataGrid.CommitEdit();

                        if (item != null) {
                            this.cccLock = true;

                            this.parameterSettingDataGrid.CommitEdit();
                            this.parameterSettingDataGrid.CurrentItem = null;
                            item.IsEditMode = false;

                            this.parameterSettingDataGrid.CurrentCell = cellInfo;

                            this.cccLock = false;
                        }
                    }
                }
            }
            // The event is marked handled on every path, so it does not bubble further.
            e.Handled = true;
        }

        /// <summary>
        /// ラジオボタンを選択するの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemCheckedEventHandler(object sender, RoutedEventArgs e) {

            // Returns without touching the combo box when Data is not a ParameterSettingDataSet.
            var paraSet = this.Data as ParameterSettingDataSet;
            if (paraSet == null) {
                return;
            }

            //指定された組合せの一覧が表示され選択された項目のパラメータだけが一覧表示される
            this.groupComboBox.Items.Clear();
            // Each category branch lists the captions of its ItemList in order, so an index in the
            // combo box matches the same index in ItemList, which groupComboBox_SelectionChanged
            // relies on. Items.Clear and then setting SelectedIndex to 0 raise SelectionChanged,
            // which updates currentGroup. The combo box is hidden when the category has one entry
            // or none, except in the system setting branch, which always shows it.
            if (this.motorSettingRadioButton.IsChecked == true) {
                foreach (ParameterSettingItem item in paraSet.MotorSetting.ItemList) {
                    this.groupComboBox.Items.Add(item.Caption);
                }
                this.groupComboBox.SelectedIndex = 0;
                if (paraSet.MotorSetting.ItemList.Count <= 1) {
                    this.groupComboBox.Visibility = Visibility.Collapsed;
                } else {
                    this.groupComboBox.Visibility = Visibility.Visible;
                }
            } else if (this.adjustmentRadioButton.IsChecked == true) {
                foreach (ParameterSettingItem item in paraSet.Adjustment.ItemList) {
                    this.groupComboBox.Items.Add(item.Caption);
                }
                this.groupComboBox.SelectedIndex = 0;
                if (paraSet.Adjustment.ItemList.Count <= 1) {
                    this.groupComboBox.Visibility = Visibility.Collapsed;
                } else {
                    this.groupComboBox.Visibility = Visibility.Visible;
                }
            } else if (this.ioSettingRadioButton.IsChecked == true) {
                foreach (ParameterSettingItem item in paraSet.IoSetting.ItemList) {
                    this.groupComboBox.Items.Add(item.Caption);
                }
                this.groupComboBox.SelectedIndex = 0;
                if (paraSet.IoSetting.ItemList.Count <= 1) {
                    this.groupComboBox.Visibility = Visibility.Collapsed;
                } else {
                    this.groupComboBox.Visibility = Visibility.Visible;
                }
            } else if (this.movementSettingRadioButton.IsChecked == true) {
                foreach (ParameterSettingItem item in paraSet.MovementSetting.ItemList) {
                    this.groupComboBox.Items.Add(item.Caption);
                }
                this.groupComboBox.SelectedIndex = 0;
                if (paraSet.MovementSetting.ItemList.Count <= 1) {
                    this.groupComboBox.Visibility = Visibility.Collapsed;
                } else {
                    this.groupComboBox.Visibility = Visibility.Visible;
                }
            } else if (this.viewAndCommunicationRadioButton.IsChecked == true) {
                foreach (ParameterSettingItem item in paraSet.ViewAndCommunication.ItemList) {
                    this.groupComboBox.Items.Add(item.Caption);
                }
                this.groupComboBox.SelectedIndex = 0;
                if (paraSet.ViewAndCommunication.ItemList.Count <= 1) {
                    this.groupComboBox.Visibility = Visibility.Collapsed;
                } else {
                    this.groupComboBox.Visibility = Visibility.Visible;
                }
            } else if (this.systemSettingRadioButton.IsChecked == true) {
                foreach (ParameterSettingItem item in paraSet.SystemSetting.ItemList) {
                    this.groupComboBox.Items.Add(item.Caption);
                }
                this.groupComboBox.SelectedIndex = 0;
                this.groupComboBox.Visibility = Visibility.Visible;
            } else if (this.exclusiveAndSpecialRadioButton.IsChecked == true) {
                foreach (ParameterSettingItem item in paraSet.ExclusiveAndSpecial.ItemList) {
                    this.groupComboBox.Items.Add(item.Caption);
                }
                this.groupComboBox.SelectedIndex = 0;
                if (paraSet.ExclusiveAndSpecial.ItemList.Count <= 1) {
                    this.groupComboBox.Visibility = Visibility.Collapsed;
                } else {
                    this.groupComboBox.Visibility = Visibility.Visible;
                }
            } else {
                foreach (ParameterSettingItem item in paraSet.AllContent.ItemList) {
                    this.groupComboBox.Items.Add(item.Caption);
                }
                this.groupComboBox.SelectedIndex = 0;
                if (paraSet.AllContent.ItemList.Count <= 1) {
                    this.groupComboBox.Visibility = Visibility.Collapsed;
                } else {
                    this.groupComboBox.Visibility = Visibility.Visible;
                }
            }
            string parameter_no;
            parameter_no = @global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            // The grid is regrouped with currentGroup, which the selection change above has
            // already set to the first group of the chosen category.
            paraSet.ChangeDataGridGroup(parameterSettingDataGrid, parameter_no, currentGroup);
        }

        /// <summary>
        /// コンポボックスの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void groupComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // An index of -1, which occurs when the combo box is cleared, is ignored.
            int selectIndex = ((ComboBox)sender).SelectedIndex;
            if (selectIndex == -1) {
                return;
            }
            var paraSet = (ParameterSettingDataSet)this.Data;
            // The checked radio button picks the category, and the index is looked up in that
            // category's ItemList to get the group; the last branch covers the all-contents
            // choice.
            if (this.motorSettingRadioButton.IsChecked == true) {
                currentGroup = paraSet.MotorSetting.ItemList[selectIndex].Group;
            } else if (this.adjustmentRadioButton.IsChecked == true) {
                currentGroup = paraSet.Adjustment.ItemList[selectIndex].Group;
            } else if (this.ioSettingRadioButton.IsChecked == true) {
                currentGroup = paraSet.IoSetting.ItemList[selectIndex].Group;
            } else if (this.movementSettingRadioButton.IsChecked == true) {
                currentGroup = paraSet.MovementSetting.ItemList[selectIndex].Group;
            } else if (this.viewAndCommunicationRadioButton.IsChecked == true) {
                currentGroup = paraSet.ViewAndCommunication.ItemList[selectIndex].Group;
            } else if (this.systemSettingRadioButton.IsChecked == true) {
                currentGroup = paraSet.SystemSetting.ItemList[selectIndex].Group;
            } else if (this.exclusiveAndSpecialRadioButton.IsChecked == true) {
                currentGroup = paraSet.ExclusiveAndSpecial.ItemList[selectIndex].Group;
            } else {
                currentGroup = paraSet.AllContent.ItemList[selectIndex].Group;
            }
            string parameter_no;
            parameter_no = @global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            paraSet.ChangeDataGridGroup(parameterSettingDataGrid, parameter_no, currentGroup);
        }

        /// <summary>
        ///「すべてのパラメータ」が選択された時、パラメータ一覧にも該当のパラメータが自動的に選択される
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void allContentsIndexComboBox_DropDownClosed(object sender, EventArgs e) {
            // Works only in the all-contents view. The ParameterNo of the selected combo entry is
            // looked up with selectIndexRow. When a row is found, it is scrolled into view and
            // selected, the grid gets focus, and the current cell moves to the
            // settingValueTextBlock column of that row. Nothing happens when no row matches.
            if (allContentsRadioButton.IsChecked == false) {
                return;
            }

            ParameterSettingDataSet.DataGridItem data = null;
            var paraSet = (ParameterSettingDataSet)this.Data;
            int selectIndex = this.groupComboBox.SelectedIndex;
            int parameterNo = paraSet.AllContent.ItemList[selectIndex].ParameterNo;
            data = selectIndexRow(parameterNo);

            if (data != null) {
                this.parameterSettingDataGrid.ScrollIntoView(data);
                this.parameterSettingDataGrid.SelectedItem = data;
                var dataCellInfo = new DataGridCellInfo(data, this.settingValueTextBlock);
                this.parameterSettingDataGrid.Focus();
                this.parameterSettingDataGrid.CurrentCell = dataCellInfo;
            }

        }

        /// <summary>
        /// 「比較」ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void compareButton_Click(object sender, RoutedEventArgs e) {
            var paraSet = (ParameterSettingDataSet)this.Data;
            // The file name is stored on the data set before the window check, so it is set even
            // when an open compare window is only brought forward.
            paraSet.FileName = fileName;

            // Only one compare window is kept; when one is already open, it is activated instead
            // of creating another.
            if (compareWindows.Count > 0) {
                compareWindows[0].Activate();
                return;
            }

            var initInfo = CreateCompareWindowInitInfo();
            var window = new CompareWindow(connection_, initInfo);
            compareWindows.Add(window);
            // cmp_Closed removes the window from compareWindows, so the next click creates a new
            // one.
            window.Closed += cmp_Closed;
            window.Show();
        }

        /// <summary>
        /// パラメータ比較画面閉じる時のイベント
        /// </summary>
        private void cmp_Closed(object sender, System.EventArgs e) {
            var window = sender as CompareWindow;


            if (window != null && this.compareWindows.Contains(window)) {
                this.compareWindows.Remove(window);
            }
        }

        /// <summary>
        /// データ転送ボタン、正常な動作処理は下記となります
        /// １）不正ファイルのチェック．不正な場合は、データ転送ボタンは押下しても、下記処理実施になりません。
        /// ２）。プレーンホストの通信フラグをチェック．１が場合は、データ転送、通信タイムアウトは継続になります。
        /// ３）FBフィルター(設定値)のROM→RAM転送
        /// ４）ROM→RAM転送結果送付
        /// ５）操作工程チェック
        /// ６）絶対位置補正配のチェック
        /// ７）パラメータは、画面から送付メモリ（単精度浮動小数や文字）の配列に変換
        /// ８）送付メモリの第一ブロック送付開始
        /// ９）送付メモリのブロック送付中
        /// 10）送付メモリのブロック送付終了と送付メモリ初期化
        /// ここまでデータ転送ボタンの処理になります。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void writeToDeviceButton_Click(object sender, RoutedEventArgs e) {
            //ボタンがEnabled場合、処理だります 
            if (!writeToDeviceButton.IsEnabled) {
                // Returns when the button is disabled or a send task still exists, so a second
                // click cannot start a second send.
                return;
            }

            //タスク状態はなし場合、処理だります 
            if (sendParameterTask_ != null) {
                return;
            }

            //モータ不正ファイル読込む場合、処理だります 
            if (this.unsetupMotorFlg_) {
                // A file with an unset-up motor blocks the write with an error dialog.
                MessageBox.Show(SEND_UNSETUP_MOTOR_MESSAGE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // ExclusiveCheck(0) returns a message when the write is blocked; any non-empty message
            // is shown and stops the write.
            string exclusiveMessage = ExclusiveCheck(0);
            if (!string.IsNullOrEmpty(exclusiveMessage)) {
                MessageBox.Show(exclusiveMessage, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // These guards run before SetCommunicationState, so their returns need no cleanup.
            // From SetCommunicationState onward, every early exit calls ReleaseCommunicationState
            // and sets IsWriting back to false, and any new exit must keep that pairing.
            usb = Usb.Usb.GetUsbObjet();
            // conncection start
            if (!usbReOpen()) {
                return;
            }

            //ウインドウがアクティブ場合
            SetCommunicationState();

            //データ書込み中
            IsWriting = true;


            // check plain status
            var status_key = GlobalVariableSet.GlobalKeys.ServoStatusKeyBase;
            // The servo status string read from the global values is what CheckSendAndReceive uses
            // to decide whether sending can go ahead.
            var value = GetGlobalKeyValue(status_key) as string;

            //デフォルト値はなしを設定する処理
            selWithFileCheckFlg = false;
            // All three check flags start false, so a path that skips the checks leaves them
            // false.
            motorEncCheckFlg = false;
            testDriveCheckFlg = false;

            //非同期通信を実施するかどうかをチェックして、プレーンホストの通信フラグをチェック
            if (!CheckSendAndReceive(value)) {
                //通信不可場合、通信状態を初期化する
                ReleaseCommunicationState();
                IsWriting = false;  //データ書込み停止
                return;
            }

            var set = (ParameterSettingDataSet)this.Data;

            int result;

            //モータ番号0 をパラメータセット設定の場合
            ParameterSettingDataSet.DataGridItem motornogriditem;
            // The motor number item decides which confirmation is shown. An OrgValue of 0 gives
            // the motor-number-zero warning, a missing item gives the plain write confirmation,
            // and in all other cases the file comparison checks choose the message.
            motornogriditem = set.GetDataGridItem(MOTOR_NO, 0, 0);
            if (motornogriditem != null) {
                if (motornogriditem.OrgValue == 0) {
                    result = this.ShowTaskModalMessage(MOTOR_NO_ZERO_MESSAGE, DIALOG_TITLE, 52);
                } else {

                    try {
                        // The motor/encoder and test-operation checks run only when the selection
                        // matches the file. A USB exception in any of them shows the common USB
                        // error and undoes the communication state.
                        selWithFileCheckFlg = CompareSelectionWithFile();
                        if (selWithFileCheckFlg) {
                            motorEncCheckFlg = CheckMotorEncoderParameters();
                            testDriveCheckFlg = CheckTestOperationParameters();
                        }
                    } catch (ZalroRo.Application.Usb.UsbException) {
                        ShowCommonUsbAccessErrorMessage(this);
                        ReleaseCommunicationState();
                        IsWriting = false;
                        return;
                    }

                    bool testWindowOpenFlg = false;
                    //位置決め試験動作画面用の処理
                    foreach (Window myWindow in System.Windows.Application.Current.Windows) {
                        if (myWindow.GetType() == typeof(PositioningTestOperationWindow)) {
                            testWindowOpenFlg = ((PositioningTestOperationWindow)myWindow).bExecuteTest;
                            break;
                        }
                    }

                    //試験動作のパラメータが（一覧）とファイルの値が異なります。
                    if (!testDriveCheckFlg && testWindowOpenFlg != false) {
                        result = this.ShowTaskModalMessage(TEST_PARAMETER_DIFFERENCE_MESSAGE, DIALOG_TITLE, 305);
                        //モータ／エンコーダ設定パラメータが（一覧）とファイルの値が異なる場合
                    } else if (selWithFileCheckFlg && motorEncCheckFlg) {
                        result = this.ShowTaskModalMessage(WRITE_TO_DEVICE, DIALOG_TITLE, 33);
                    } else {
                        result = this.ShowTaskModalMessage(SEND_PARAMETER_DIFFERENCE_MESSAGE, DIALOG_TITLE, 49);
                    }
                }
            } else {
                result = this.ShowTaskModalMessage(WRITE_TO_DEVICE, DIALOG_TITLE, 33);
            }
            // A result of 6 or 1 goes on to the send; any other result releases the communication
            // state and clears IsWriting.
            if (result == 6 || result == 1) {
                // The FB filter ROM-to-RAM write comes first, and if it fails nothing is sent.
                bool sendResult = WriteFBFilterToRomRam();

                if (!sendResult) {
                    //通信不可場合、通信状態を初期化する
                    ReleaseCommunicationState();
                    IsWriting = false;  //データ書込み停止
                    return;
                }

                //更に絶対位置調整値チェク処理
                sendResult = CheckParaAbsPosCorrection(set);
                // When CheckParaAbsPosCorrection returns false, the encoder check chooses which
                // absolute-position setting to test, motor or VPH. If that setting exists, the
                // user is asked, and only a result of 6 applies ValidABSPosCorrection before the
                // send.
                if (sendResult == false) {
                    //エンコーダ切替位置決有無確認
                    sendResult = CheckABSEncoder();
                    if (sendResult) {
                        //モータ位置決ありチェック
                        sendResult = CheckMotorAbsPosSet();
                    } else {
                        //VPH位置決ありチェック
                        sendResult = CheckVPHAbsPosSet();
                    }

                    if (sendResult) {
                        result = this.ShowTaskModalMessage(ASK_APCData_CHANGE, DIALOG_TITLE, 36);
                        if (result == 6) {
                            ValidABSPosCorrection(set);
                        }
                    }
                }

                //再度初期化する
                result = 1;

                // The handlers are attached and the parameters are set before Start, so no status,
                // error or stop notification from the task is missed. On this path the
                // communication state and IsWriting stay set after the method returns.
                this.sendParameterTask_ = this.CreateSendParameterTask();
                this.sendParameterTask_.LongStatusSend += this.LongStatusSend;
                this.sendParameterTask_.ConnectionError += this.SendTaskError;
                this.sendParameterTask_.TaskStopped += this.SendTaskStopped;

                var paraValues = this.ConvertGridDataToDeviceData();
                this.sendParameterTask_.SetSendParameter(paraValues);

                // The progress window starts at 0 with an empty message, and its owner is disabled
                // before the task starts.
                progress = new ProgressReportWindow(this, System.Windows.Visibility.Collapsed);
                progress.ProgressMessagge = "";
                progress.Value = 0;
                progress.Show();
                progress.Owner.IsEnabled = false;
                this.sendParameterTask_.Start();

            } else {
                //通信不可場合、通信状態を初期化する
                ReleaseCommunicationState();
                IsWriting = false;  //データ書込み停止
            }
        }
    }
}

/*
 * Moves parameter values between a device and the parameter grid over USB, and supplies helpers
 * for units, precision and the STD XML files. ReadDeviceValue and WriteDatasetValue walk a row
 * list in blocks of USB_MAX_GET_COUNT words that start at the device number of the block's first
 * row. Each word maps either to one row, or to a run of consecutive rows with the same ParameterNo
 * whose StartPos and EndPos name parts of that one word. Reading fills Value and OrgValue and
 * collects rejected rows in errorItemDic, while writing merges each run back into one integer per
 * word. The updateRefParams overloads and changeMasterRefParams take selections from the
 * GlobalVariableSet singleton, and can detach multiEdit_InputOutOfValueChangedHandler while they
 * change a row's Precision.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Service;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Xml;
using ZalroRo.Common.Data;

namespace ZalroRo.Application.Windows
{
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile
    {
        /// <summary>
        /// Win32 MessageBox style flags and the IDYES result, combined with bitwise OR when passed
        /// to ShowTaskModalMessage or MessageBoxW; for example MB_YESNO | MB_ICONWARNING is 0x34, a
        /// Yes/No box with a warning icon.
        /// </summary>
        private const uint MB_YESNO = 0x04;
        private const uint MB_ICONERROR = 0x10;
        private const uint MB_ICONWARNING = 0x30;
        private const uint MB_TASKMODAL = 0x2000;
        private const int IDYES = 6;

        #region パラメータデータの受取処理
        /// <summary>
        /// デバイスからデータの受取りを行う
        /// </summary>
        /// <typeparam name="T">propertyからさらに派生したクラス</typeparam>
        /// <param name="win">対象Window</param>
        /// <param name="paramItemList">対象のparamItemList</param>
        /// <param name="usb">インスタンス</param>
        /// <param name="isConfirmContinue">メッセージボックスを出すかどうか</param>
        /// <param name="recvContinueFlg">メッセージボックスの結果</param>
        /// <param name="errorItemDic"></param>
        /// <returns></returns>
        public static bool ReadDeviceValue<T>(Window win, List<T> paramItemList, Usb.Usb usb, bool isConfirmContinue, out bool recvContinueFlg, out Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic, string progressMessage = "", bool isRom = true) where T : ParameterSettingDataSet.DataGridItem
        {
            // Nothing in the body sets ret to false, so only a UsbException returns false; with
            // isConfirmContinue set, a stop after range errors is seen as recvContinueFlg false
            // with errorItemDic not empty.
            bool ret = true;
            Usb.Usb.DeviceTypes deviceType;
            int deviceNo = 0;
            int deviceNoInt = 0;
            // One block of raw words; each block reads up to USB_MAX_GET_COUNT consecutive device
            // numbers in a single USB call.
            int[] receiveData = new int[USB_MAX_GET_COUNT];
            int i = 0;
            double devValue = 0d;
            double val = 0d;

            // Rows whose received value fails validation or matches no candidate are added here
            // with the raw value as text, and each call starts with a new dictionary.
            errorItemDic = new Dictionary<ParameterSettingDataSet.DataGridItem, string>();

            // The progress text is shown only when a message is given; the window itself is shown
            // only when win is not null, but it is created and closed in either case.
            Visibility visibility = Visibility.Collapsed;
            if (!String.IsNullOrEmpty(progressMessage))
            {
                visibility = Visibility.Visible;
            }

            ProgressReportWindow progressReportWinow = new ProgressReportWindow(win, visibility);
            progressReportWinow.ProgressMessagge = progressMessage;
            progressReportWinow.Value = 0;
            if (win != null) progressReportWinow.Show();

            // Each processed row advances the bar by this step, e.g. 40 rows give 2.5 per row; an
            // empty list gives an infinite step in double arithmetic, but the loop below never
            // runs.
            double progressStep = 100.0 / paramItemList.Count;

            recvContinueFlg = false;

            try
            {
                // index is the first row of the current block; each while pass reads one block and
                // moves index past every row that block filled.
                int index = 0;
                while (paramItemList.Count > index)
                {
                    // Refilled with -1 so that a block whose DeviceNo does not parse, and so skips
                    // the read, assigns -1 to its rows instead of the previous block's words.
                    for (int n = 0; n < receiveData.Length; n++)
                    {
                        receiveData[n] = -1;
                    }

                    // 表示デバイスの種類とデバイスNO取得（デバイスの設定以外）
                    if (int.TryParse(paramItemList[index].DeviceNo.Remove(0, 1), out deviceNoInt))
                    {
                        // DeviceNo is a one-letter device code followed by digits, e.g. "D1234":
                        // Remove(0, 1) gives "1234" for the number and Remove(1, 4) keeps "D" for
                        // the code, so the text needs at least five characters.
                        Usb.Usb.ConvertDeviceCode(paramItemList[index].DeviceNo.Remove(1, 4), deviceNoInt, out deviceType, out deviceNo);

                        // Reading from RAM shifts the device number, see ConvertToRamDeviceNo.
                        if (!isRom)
                        {
                            deviceNo = ConvertToRamDeviceNo(deviceNo);
                        }
                        // Fills receiveData with USB_MAX_GET_COUNT words starting at deviceNo.
                        usb.ReadLongData(deviceType, deviceNo, USB_MAX_GET_COUNT, receiveData, Usb.Usb.AccessModeCheck.None);
                    }

                    //データセットの行数オーバー分を補足
                    int j2 = 0;

                    // Word i belongs to row index + i + j2, where j2 counts the extra rows that
                    // earlier words in this block used as runs; when the loop ends, i is the
                    // number of words consumed.
                    for (i = 0; i < USB_MAX_GET_COUNT; i++)
                    {
                        //エラー出現時にUSER側に表示するか
                        if (!recvContinueFlg && isConfirmContinue && errorItemDic.Count > 0)
                        {
                            // 範囲オーバーのデータが有ります。処理を継続しますか。
                            string messageID = "commonReceiveDataOutofRangeContinueQuestion";
                            // Asked at the top of the iteration after a word raised the first
                            // error, and at most once per call: Yes sets recvContinueFlg so the
                            // test stays false afterwards, while No shows a stop message and
                            // returns, with finally still closing the progress window.
                            if (IDYES == ShowTaskModalMessage(win, messageID, MB_YESNO | MB_ICONWARNING))
                            {
                                recvContinueFlg = true;
                            }
                            else
                            {
                                // エラーが有ると中断します
                                messageID = "commonStopedReceiveParameterData";
                                ShowTaskModalMessage(win, messageID, MB_ICONERROR);

                                return ret;
                            }

                        }

                        //datasetの行数オーバーした場合を補足
                        if (paramItemList.Count <= index + i + j2) break;

                        // Nonzero StartPos and EndPos mark a row that holds only part of a word;
                        // such rows come as a run with the same ParameterNo and share
                        // receiveData[i].
                        int startPos = paramItemList[index + i + j2].StartPos;
                        int endPos = paramItemList[index + i + j2].EndPos;

                        //複数行の一文字割り当て
                        if (startPos != 0 && endPos != 0)
                        {
                            // The word is handled as its decimal text, and
                            // StringManipulations.ResolutValue takes from it the part that each
                            // row's StartPos and EndPos name.
                            string data = receiveData[i].ToString();
                            int count = 0;

                            //複数行がない場合は0
                            int j = 0;
                            // The loop condition has no bound on the list length. It stops at a row
                            // whose StartPos or EndPos is 0, or at the break below when the
                            // ParameterNo changes or the list ends.
                            for (int m = j2; paramItemList[index + i + m + count].StartPos != 0 && paramItemList[index + i + m + count].EndPos != 0; count++)
                            {
                                // Because m stays equal to j2, this is row index + i + j2 + count,
                                // the count-th row of the run.
                                int indexPosition = index + i + m + count;
                                ParameterSettingDataSet.DataGridItem datagridItem = paramItemList[indexPosition];
                                int value = StringManipulations.ResolutValue(data, datagridItem.StartPos, datagridItem.EndPos);

                                if (string.IsNullOrEmpty(datagridItem.Candidate))
                                {
                                    // Input-type field: OrgValue keeps the raw field and the shown
                                    // text is scaled when Precision parses, e.g. field 25 with
                                    // Precision "0.1" gives "2.5"; without a numeric Precision the
                                    // raw text is used.
                                    double precision = 0;
                                    double orgValue = value;
                                    string precisionValue = datagridItem.Precision;
                                    datagridItem.OrgValue = orgValue;
                                    string vs = orgValue.ToString();
                                    if (double.TryParse(precisionValue, out precision))
                                    {
                                        vs = (orgValue * precision).ToString();
                                    }
                                    SetDeviceValueToItem(datagridItem, vs, value, errorItemDic);
                                }
                                //select
                                else
                                {
                                    // This is the same row as datagridItem, since m equals j2.
                                    var candidateItem = (ParameterSettingDataSet.DataGridItem)paramItemList[index + i + j2 + count];
                                    string key;
                                    StringManipulations.CandidateResults result;
                                    // Rows with a SignalType look the caption up through the
                                    // signal-logic variant, and when it finds a match
                                    // SetSignalLogic is also called with the value.
                                    if (string.IsNullOrEmpty(candidateItem.SignalType))
                                    {
                                        result = candidateItem.GetCandidateCaption(value, out key);
                                    }
                                    else
                                    {
                                        result = candidateItem.GetCandidateCaptionWithSignalLogic(value, out key);
                                        if (result == StringManipulations.CandidateResults.None)
                                        {
                                            candidateItem.SetSignalLogic(value);
                                        }
                                    }
                                    // A result of None is the only case that stores the caption
                                    // key as Value; any other result records the raw field in
                                    // errorItemDic and leaves Value unchanged.
                                    if (result == StringManipulations.CandidateResults.None)
                                    {
                                        candidateItem.Value = key;
                                    }
                                    else
                                    {
                                        errorItemDic.Add(candidateItem, value.ToString());
                                    }
                                }

                                // Ends the run when the next row has another ParameterNo or the
                                // list ends, and adds the extra rows to j2. Example: rows index to
                                // index+2 share P010 and take word 0, so j reaches 2, j2 becomes
                                // 2, and word 1 maps to row index + 1 + 2 = index + 3.
                                int nextPosition = indexPosition + 1;
                                if (nextPosition != paramItemList.Count)
                                {
                                    if (datagridItem.ParameterNo == paramItemList[nextPosition].ParameterNo)
                                    {
                                        j++;
                                    }
                                    else
                                    {
                                        j2 += j;
                                        j = 0;
                                        break;
                                    }
                                }
                                else
                                {
                                    j2 += j;
                                    j = 0;
                                    break;
                                }

                            }
                        }
                        else //単体の見える化
                        {
                            // Row holding a whole word: one received word per row.
                            ParameterSettingDataSet.DataGridItem datagridItem = paramItemList[index + i + j2];

                            if (string.IsNullOrEmpty(datagridItem.Candidate))
                            {
                                // OrgValue gets the raw word on both paths; devValue is the word
                                // times Precision when that parses, e.g. 1500 with "0.01" gives
                                // 15, and otherwise the raw word.
                                int orgValue = receiveData[i];
                                if (double.TryParse(datagridItem.Precision, out val))
                                {
                                    datagridItem.OrgValue = orgValue;
                                    devValue = orgValue * val;
                                }
                                else
                                {
                                    datagridItem.OrgValue = orgValue;
                                    devValue = orgValue;
                                }

                                // Hex rows show the raw word in uppercase hexadecimal, e.g. 255 as
                                // "FF", and are written only when that text differs from Value.
                                if (datagridItem.ValueType == "hex")
                                {
                                    string value = orgValue.ToString("X");
                                    if (datagridItem.Value != value)
                                    {
                                        SetDeviceValueToItem(datagridItem, value, orgValue, errorItemDic);
                                    }
                                }
                                else
                                {
                                    // Rows whose Value already equals the raw word's decimal text
                                    // are left as they are; otherwise the scaled devValue text is
                                    // validated and stored.
                                    if (datagridItem.Value != receiveData[i].ToString())
                                    {
                                        SetDeviceValueToItem(datagridItem, devValue.ToString(), orgValue, errorItemDic);
                                    }
                                }
                            }
                            else
                            {
                                // Select-type row: GetCandidateCaption maps the raw word to a
                                // caption key; None stores the key, and any other result records
                                // the raw word as an error.
                                int orgValue = receiveData[i];
                                datagridItem.OrgValue = orgValue;
                                string key;
                                if (datagridItem.GetCandidateCaption(orgValue, out key) == StringManipulations.CandidateResults.None)
                                {
                                    datagridItem.Value = key;
                                }
                                else
                                {
                                    errorItemDic.Add(datagridItem, orgValue.ToString());
                                }
                            }
                        }
                    }

                    // Consumes i words plus j2 extra run rows, so the next block starts at the
                    // first unfilled row, and the progress bar moves by the same row count.
                    index += i + j2;
                    progressReportWinow.Value += progressStep * (i + j2);
                    j2 = 0;
                }
            }
            catch (ZalroRo.Application.Usb.UsbException)
            {
                // Only USB failures are caught here: they show the common error and return false,
                // while other exceptions pass to the caller after the finally block.
                ShowCommonUsbAccessErrorMessage(win);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early return after the user declines, and
                // blocks the calling thread for 200 ms before the progress window closes.
                Thread.Sleep(200);
                progressReportWinow.Close();
            }

            return ret;
        }

        /// <summary>
        /// RAM copies sit 5000 above their ROM device numbers, e.g. 100 is read from 5100.
        /// </summary>
        private static int ConvertToRamDeviceNo(int deviceNo)
        {
            // 数字DI RAM内データのデバイスNoは+5000される仕様
            return deviceNo + 5000;
        }

        /// <summary>
        /// Stores value only when GetValueStatus reports OK; otherwise Value is left unchanged and
        /// the raw device value is recorded, and Dictionary.Add throws if the same item is recorded
        /// twice in one dictionary.
        /// </summary>
        public static void SetDeviceValueToItem(ParameterSettingDataSet.DataGridItem item, string value, int deviceValue, Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic)
        {
            if (item.GetValueStatus(value) == ParameterSettingDataSet.DataGridItem.ValueStatuses.OK)
            {
                item.Value = value;
            }
            else
            {
                errorItemDic.Add(item, deviceValue.ToString());
            }
        }

        #endregion

        #region パラメータデータの送信処理

        /// <summary>
        /// パラメータデータセットの値をデバイスに送信する
        /// </summary>
        /// <param name="win">対象Window</param>
        /// <returns></returns>
        public bool WriteDatasetValue(Window win)
        {
            // Mirrors ReadDeviceValue for the whole DataGridItemList in Data: each block packs one
            // integer per word, with a run of same-ParameterNo rows merged into one word, then
            // writes the block in a single USB call starting at the first row's device number.
            bool ret = true;
            double val = 0d;
            double precision = 0d;
            ParameterSettingDataSet parameterSettingDataSet = Data as ParameterSettingDataSet;
            int i = 0;
            int index = 0;
            int index2 = 0;
            Usb.Usb.DeviceTypes type = default(Usb.Usb.DeviceTypes);
            int deviceNo = 0;
            int[] data = new int[USB_MAX_GET_COUNT];
            // Progress step per row, as in ReadDeviceValue.
            double progressStep = 100.0 / parameterSettingDataSet.DataGridItemList.Count;

            //Progress bar START
            ProgressReportWindow progressReportWinow = new ProgressReportWindow(win, Visibility.Collapsed);
            progressReportWinow.Value = 0;
            progressReportWinow.Show();
            // The window is disabled while sending and re-enabled in finally, whatever the
            // outcome.
            IsEnabled = false;

            try
            {
                while (parameterSettingDataSet.DataGridItemList.Count > index)
                {
                    for (int n = 0; n < data.Length; n++)
                    {
                        data[n] = -1;
                    }
                    // 表示デバイスの種類とデバイスNO取得（デバイスの設定以外）
                    string targetCode = parameterSettingDataSet.DataGridItemList[index].DeviceNo.Remove(1, 4);
                    string targetDeviceNo = parameterSettingDataSet.DataGridItemList[index].DeviceNo.Remove(0, 1);
                    int deviceTarNo = 0;
                    // An unparseable device number throws a plain Exception, which the last catch
                    // reports with type and deviceNo; at that point they still hold the previous
                    // block's values, or their defaults on the first block.
                    if (!int.TryParse(targetDeviceNo, out deviceTarNo))
                    {
                        throw new Exception();
                    }
                    Usb.Usb.ConvertDeviceCode(targetCode, deviceTarNo, out type, out deviceNo);
                    // i counts the words packed into data; index2, like j2 in ReadDeviceValue,
                    // counts the extra run rows in this block.
                    i = 0;

                    //datasetの行数オーバー分を補足
                    for (int j = 0; j < USB_MAX_GET_COUNT; j++)
                    {

                        //datasetの行数オーバーした場合を補足
                        if (parameterSettingDataSet.DataGridItemList.Count <= index + j + index2) break;

                        int startPos = parameterSettingDataSet.DataGridItemList[index + j + index2].StartPos;
                        int endPos = parameterSettingDataSet.DataGridItemList[index + j + index2].EndPos;

                        // CompensateStartPosEndPos receives the locals by ref and can replace them
                        // before the run test; the inner loop below still tests each row's stored
                        // positions.
                        CompensateStartPosEndPos(parameterSettingDataSet, ref startPos, ref endPos, index + j + index2);

                        if (startPos != 0 && endPos != 0)
                        {
                            int count = 0;
                            int indexAry = index2;
                            double sendDataValue = 0d;

                            // Each row of the run adds its part to sendDataValue through
                            // SplitParamInputType or SplitParamSelectType; the loop also stops at
                            // a row whose stored StartPos or EndPos is 0.
                            for (int m = index + j + indexAry; parameterSettingDataSet.DataGridItemList[m].StartPos != 0 && parameterSettingDataSet.DataGridItemList[m].EndPos != 0; m++)
                            {

                                // Rows without candidates are input fields; rows with candidates
                                // are selections.
                                if (parameterSettingDataSet.DataGridItemList[m].Candidate.Equals(""))
                                {
                                    SplitParamInputType(parameterSettingDataSet, m, ref sendDataValue);
                                }
                                else
                                {
                                    SplitParamSelectType(parameterSettingDataSet, m, ref sendDataValue);
                                }

                                // The end-of-list test uses m, so the group stops at the last row
                                // of the list.
                                if (m + 1 != parameterSettingDataSet.DataGridItemList.Count)
                                {
                                    // count counts the run rows after the first, e.g. three rows
                                    // with P010 give count 2, which index2 adds so that the next
                                    // word maps past the run.
                                    if (parameterSettingDataSet.DataGridItemList[m].ParameterNo != parameterSettingDataSet.DataGridItemList[m + 1].ParameterNo)
                                    {
                                        break;
                                    }
                                    count++;
                                }
                                else
                                {
                                    break;
                                }

                            }
                            val = sendDataValue;
                            index2 += count;
                        }
                        else
                        {
                            // A whole-word row is converted by OneParam; precision is still 0
                            // here.
                            val = OneParam(parameterSettingDataSet, 0, precision, index + j + index2);
                        }
                        // The cast truncates toward zero, e.g. 12.9 becomes 12.
                        data[j] = (int)val;
                        i++;

                    }

                    // Sends only the first i words of data, starting at the device number of the
                    // block's first row.
                    usb.WriteLongData(type, deviceNo, i, data);
                    index += i + index2;
                    progressReportWinow.Value += progressStep * (i + index2);
                    index2 = 0;
                }
            }
            catch (ZalroRo.Application.Usb.UsbException)
            {
                // USB failures show the access error; any other exception, including the one
                // thrown for a bad DeviceNo, shows the data-set failure message below. Both return
                // false.
                ShowTaskModalMessage(USB_ACCESS_ERROR, DIALOG_TITLE, MB_ICONERROR);
                ret = false;
            }
            catch
            {
                // The localized text is a format string filled with the device type and number.
                string message = string.Format(LanguageXmlSettings.getValue("parameterSettingWarnning_FailDataSet"), type, deviceNo);
                ShowTaskModalMessage(message, DIALOG_TITLE, MB_ICONERROR);
                ret = false;
            }
            finally
            {
                // Re-enables the window and pauses 200 ms before closing the progress window, on
                // success and failure alike.
                IsEnabled = true;
                Thread.Sleep(200);
                progressReportWinow.Close();
            }

            return ret;
        }
        #endregion

        #region パラメータ編集画面系の処理

        /// <summary>
        /// 各アイテムの反映ステータス（A=１、D＝０、S＝前回値）を取得する
        /// </summary>
        /// <param name="item">各アイテム</param>
        /// <param name="currentStatus">現在の反映ステータス</param>
        /// <returns>各アイテムの反映ステータス</returns>
        private int GetReflectionStatus(ParameterSettingDataSet.DataGridItem item, int currentStatus)
        {
            // Folds one item into the running status: D wins over everything, A replaces the
            // status only when it is not already D, and any other Reflection keeps the current
            // status. Starting from S, items A, S, D give A, A, D, and once the status is D a
            // later A leaves it at D.
            int calculatedStatus = currentStatus;

            //通信アルゴリズムと連携し、反映します。
            if ((item.Reflection == (int)ParameterReflectValues.ReflectionA) && (currentStatus != (int)ParameterReflectValues.ReflectionD))
            {
                calculatedStatus = (int)ParameterReflectValues.ReflectionA;
                Logger.Debug(LOG_EVENT_ID, "ReflectionStatus:{0}/パラメータ番号:{1}", calculatedStatus, item.ParameterNo);
            }
            else if (item.Reflection == (int)ParameterReflectValues.ReflectionD)
            {
                calculatedStatus = (int)ParameterReflectValues.ReflectionD;
                Logger.Debug(LOG_EVENT_ID, "ReflectionStatus:{0}/パラメータ番号:{1}", calculatedStatus, item.ParameterNo);
            }

            return calculatedStatus;
        }

        /// <summary>
        /// パラメータ番号からパラメータ番号を含むアイテムトを検索
        /// </summary>
        /// <param name="searchParameterNo"></param>
        /// <returns>検索したアイテム</returns>
        private ParameterSettingDataSet.DataGridItem selectIndexRow(int searchParameterNo)
        {
            // Returns the first grid row, in display order, whose ParameterNo after its first
            // character is at least searchParameterNo, or null when there is no grid or no such
            // row.
            ParameterSettingDataSet.DataGridItem item = null;
            if (parameterSettingDataGrid != null)
            {
                foreach (ParameterSettingDataSet.DataGridItem gridItem in parameterSettingDataGrid.Items)
                {
                    int targetParameterNo;
                    // Numbers are read as decimal first and as hexadecimal otherwise, e.g. "P0A1"
                    // gives 0xA1 = 161; text that is neither makes Int32.Parse throw.
                    if (!int.TryParse(gridItem.ParameterNo.Substring(1), out targetParameterNo))
                    {
                        targetParameterNo = Int32.Parse(gridItem.ParameterNo.Substring(1), NumberStyles.HexNumber);
                    }
                    if (targetParameterNo >= searchParameterNo)
                    {
                        item = gridItem;
                        break;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// 制御器のスイッチ種類を確認
        /// </summary>
        /// <returns>確認結果</returns>
        private bool checkSwitchType()
        {
            // True only when the USB connection reopens and, for a MechatroLink3 setup, the
            // extension board reports the Motion type; another board shows the function-limit
            // warning, and an exception while asking shows the USB error, both giving false.
            bool result = false;

            //mechatroの時、制御器のスイッチ種類を確認する
            if (usbReOpen())
            {
                if (isMechatroLink3)
                {
                    try
                    {
                        if (usb.ExtensionBordType() != ZalroRo.Application.Usb.Usb.ExtensionBordTypes.Motion)
                        {
                            this.ShowTaskModalMessage(ERROR_FUNCTION_LIMIT, DIALOG_TITLE, MB_ICONWARNING);
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                    catch
                    {
                        this.ShowTaskModalMessage(USB_ACCESS_ERROR, DIALOG_TITLE, MB_ICONWARNING);
                        result = false;
                    }
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 他の画面から本画面を開いた際、対象画面が起動されている場合はエラーを出す
        /// </summary>
        /// <param name="winName">対象の名前</param>
        /// <returns>事前チェック結果</returns>
        public static bool CheckSendAndReceive(string winName)
        {
            // RUNNING_NONE is the only name that passes; each listed busy window shows its
            // localized warning, and a name matching none of the cases also returns false and
            // shows the box with empty text.
            bool result = false;
            string message = "";
            if (winName == RUNNING_NONE)
            {
                result = true;
            }
            else if (winName == RUNNING_PROGRAM)
            {
                message = LanguageXmlSettings.getValue("parameterSettingOrReceiving_Program");
                result = false;
            }
            else if (winName == "parameter")
            {
                message = LanguageXmlSettings.getValue("parameterSettingOrReceiving_Parameter");
                result = false;
            }
            else if (winName == RUNNING_INDIRECT)
            {
                message = LanguageXmlSettings.getValue("parameterSettingOrReceiving_Indirect");
                result = false;
            }
            if (!result)
            {
                // Shown through MessageBoxW with no owner window, as a task-modal box with a
                // warning icon.
                ParameterSettingWindow.MessageBoxW(IntPtr.Zero, message, DIALOG_TITLE, MB_TASKMODAL | MB_ICONWARNING);
            }
            return result;
        }

        /// <summary>
        /// GlobalValiableSetから利用する
        /// </summary>
        /// <param name="key">GlobalValiableSet.GlobalKeys</param>
        /// <returns>取得した値object型</returns>
        public object GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
        {
            //no value　は False
            object value = false;

            GlobalVariableSet global = GlobalVariableSet.Instance;

            // Returns a boxed false when the key is absent or its value is neither a string nor a
            // bool; the string case is chosen by the declared value type, the bool case by the
            // runtime type of the stored value.
            if (global.Contains(key))
            {
                //stringで返す場合はTypeでFilterする
                if (global.GetValueType(key) == typeof(string))
                {
                    value = global.GetValue(key) as string;
                }
                else if (global.GetValue(key).GetType() == typeof(bool))
                {
                    value = (bool)global.GetValue(key);
                }

            }

            return value;
        }

        /// <summary>
        /// 選択機器の単位を変更する
        /// </summary>
        /// <param name="type">P001 or P005</param>
        private void updateRefParams(string type)
        {
            // For each row whose RefUnit or RefPrecision equals type, sets ViewUnit from the P001
            // selection and Precision from REF_TARGET_PREC, each only when its gating global
            // exists as a string.
            ParameterSettingDataSet dataSet = Data as ParameterSettingDataSet;

            GlobalVariableSet global = GlobalVariableSet.Instance;
            int ii = 0;

            foreach (ParameterSettingDataSet.DataGridItem datagridItem in dataSet.DataGridItemList)
            {

                //ref_unitのrefがP001の場合の表示単位は全部、選択したパラメータに変わる
                if (datagridItem.RefUnit.Equals(type) && global.Contains(GlobalVariableSet.GlobalKeys.P001_5_MREF_UNIT) && global.GetValueType(GlobalVariableSet.GlobalKeys.P001_5_MREF_UNIT) == typeof(string))
                {
                    // Unit lists display units separated by '|' and the index comes from P001's
                    // value, with 0 when it does not parse; e.g. Unit "mm|inch" with P001 "1"
                    // gives "inch", and an index past the list throws.
                    string[] itemList = datagridItem.Unit.Split('|');
                    int.TryParse(GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.P001) as string, out ii);
                    //P001からPは単位を固定
                    if (datagridItem.ViewUnit != itemList[ii])
                    {
                        datagridItem.ViewUnit = itemList[ii];
                    }
                }

                //ref_PrecisionのrefがP001の場合の表示精度は全部、選択したパラメータに変わる
                if (datagridItem.RefPrecision.Equals(type) && global.Contains(GlobalVariableSet.GlobalKeys.REF_TARGET_PREC) && global.GetValueType(GlobalVariableSet.GlobalKeys.REF_TARGET_PREC) == typeof(string))
                {
                    // When IsValueUpdate is false, the out-of-range handler is detached while
                    // Precision changes and reattached after, and errParameterNo names this row
                    // only during the change.
                    if (!datagridItem.IsValueUpdate)
                    {
                        datagridItem.InputOutOfValue -= new PropertyChangedEventHandler(multiEdit_InputOutOfValueChangedHandler);
                    }
                    errParameterNo = datagridItem.ParameterNo;
                    //P001からPは単位を固定
                    if (datagridItem.Precision != global.GetValue(GlobalVariableSet.GlobalKeys.REF_TARGET_PREC) as string)
                    {
                        datagridItem.Precision = global.GetValue(GlobalVariableSet.GlobalKeys.REF_TARGET_PREC) as string;
                    }
                    errParameterNo = "";
                    if (!datagridItem.IsValueUpdate)
                    {
                        datagridItem.InputOutOfValue += new PropertyChangedEventHandler(multiEdit_InputOutOfValueChangedHandler);
                    }
                }

            }
        }

        /// <summary>
        /// 値型ごとの参照精度を変更する
        /// </summary>
        /// <param name="type">P001 or P005</param>
        /// <param name="itemValue">型の値</param>
        /// <param name="isValueUpdate">型が一致するとき参照精度変更有無</param>
        private void updateRefParams(string type, string itemValue, bool isValueUpdate)
        {
            // Forces Precision to itemValue on every row whose RefPrecision equals type, with
            // IsValueUpdate set to the given flag only for the change and reset to false after it;
            // errParameterNo keeps the last matched row's number afterwards.
            ParameterSettingDataSet dataSet = Data as ParameterSettingDataSet;

            foreach (ParameterSettingDataSet.DataGridItem datagridItem in dataSet.DataGridItemList)
            {
                //ref_PrecisionのrefがP001の場合の表示精度は全部、選択したパラメータに変わる
                if (datagridItem.RefPrecision.Equals(type))
                {
                    datagridItem.IsValueUpdate = isValueUpdate;
                    if (!datagridItem.IsValueUpdate)
                    {
                        datagridItem.InputOutOfValue -= new PropertyChangedEventHandler(multiEdit_InputOutOfValueChangedHandler);
                    }
                    errParameterNo = datagridItem.ParameterNo;
                    datagridItem.Precision = itemValue;
                    if (!datagridItem.IsValueUpdate)
                    {
                        datagridItem.InputOutOfValue += new PropertyChangedEventHandler(multiEdit_InputOutOfValueChangedHandler);
                    }
                    datagridItem.IsValueUpdate = false;
                }
            }
        }

        /// <summary>
        /// MASTERの表示単位と参照精度を変更する
        /// </summary>
        /// <param name="type"></param>
        private void changeMasterRefParams(string type)
        {
            // Acts only when the DevFunction global passes SoftManage.IsSoftRule for this window
            // with rule "1"; the unit index then comes from REF_UNIT_SELECT and the precision from
            // UNIT_FROM_TO_PTSELECT_PRECISION, and the handler is detached around every precision
            // change in this block.
            ParameterSettingDataSet dataSet = Data as ParameterSettingDataSet;

            GlobalVariableSet global = GlobalVariableSet.Instance;
            int iii = 0;

            if (global.Contains(GlobalVariableSet.GlobalKeys.DevFunction) && SoftManage.IsSoftRule(ToString(), "1", global.GetValue(GlobalVariableSet.GlobalKeys.DevFunction) as string))
            {
                foreach (ParameterSettingDataSet.DataGridItem datagridItem in dataSet.DataGridItemList)
                {
                    //ref_unitのrefがP001の場合の表示単位は全部、選択したパラメータに変わる
                    if (datagridItem.RefUnit.Equals(type) && global.Contains(GlobalVariableSet.GlobalKeys.UNIT_FROM_TO_PTSELECT) && global.GetValueType(GlobalVariableSet.GlobalKeys.UNIT_FROM_TO_PTSELECT) == typeof(string))
                    {
                        string[] itemList = datagridItem.Unit.Split('|');

                        int.TryParse(GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.REF_UNIT_SELECT) as string, out iii);
                        datagridItem.ViewUnit = itemList[iii];
                    }

                    //ref_PrecisionのrefがP001の場合の表示精度は全部、選択したパラメータに変わる
                    if (datagridItem.RefPrecision.Equals(type) && global.Contains(GlobalVariableSet.GlobalKeys.UNIT_FROM_TO_PTSELECT_PRECISION) && global.GetValueType(GlobalVariableSet.GlobalKeys.UNIT_FROM_TO_PTSELECT_PRECISION) == typeof(string))
                    {
                        datagridItem.InputOutOfValue -= new PropertyChangedEventHandler(multiEdit_InputOutOfValueChangedHandler);

                        if (datagridItem.Precision != global.GetValue(GlobalVariableSet.GlobalKeys.UNIT_FROM_TO_PTSELECT_PRECISION) as string)
                        {
                            datagridItem.Precision = global.GetValue(GlobalVariableSet.GlobalKeys.UNIT_FROM_TO_PTSELECT_PRECISION) as string;
                        }
                        datagridItem.InputOutOfValue += new PropertyChangedEventHandler(multiEdit_InputOutOfValueChangedHandler);
                    }

                }
            }
        }

        private void changeMotorParam()
        {
            // For the two motor speed rows, picks the second unit from the '|' list when
            // SELECT_COMPOSE_TOOL is "SERVO COMPASS" and the first otherwise, so their Unit needs
            // two entries when that tool is selected.
            ParameterSettingDataSet dataSet = Data as ParameterSettingDataSet;

            GlobalVariableSet global = GlobalVariableSet.Instance;

            //項目名：使用最大速度、定格速度
            foreach (ParameterSettingDataSet.DataGridItem datagridItem in dataSet.DataGridItemList)
            {
                if (datagridItem.ParameterNo == MOTOR_USE_MAX_PEED || datagridItem.ParameterNo == MOTOR_RATED_SPEED)
                {
                    //SC Ver
                    string[] itemList = datagridItem.Unit.Split('|');
                    if (GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.SELECT_COMPOSE_TOOL) as string == "SERVO COMPASS")
                    {
                        datagridItem.ViewUnit = itemList[1];
                    }
                    else
                    {
                        datagridItem.ViewUnit = itemList[0];
                    }
                }
            }
        }

        /// <summary>
        /// STD FileからUnitListのインデックス値を探す
        /// </summary>
        /// <param name="deviceSeries">PS DP PX PRシリーズ</param>
        /// <param name="motorCls">motorCls なければ空""</param>
        /// <param name="parameterNo">パラメータ番号</param>
        /// <param name="caption">unit list captionの出力用</param>
        /// <param name="index">unit listのindex値</param>
        /// <returns>bool</returns>
        public static bool GetParameterValue(string deviceSeries, string motorCls, string parameterNo, out string caption, out int index, string startPos = "")
        {
            //初期化
            caption = string.Empty;
            index = -1;
            //GRPHデータからパラメータの値をを探す
            string stdPath = GetSTDFilePath(deviceSeries, motorCls, false);
            // Loads the STD file fresh and takes the first parameter node with the given number,
            // and also with the given start position when startPos is set; a missing file makes
            // Load throw.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(stdPath);


            XmlNodeList lstNode = xmlDoc.GetElementsByTagName("parameter");
            bool hasFound = false;

            string value = string.Empty;
            string candidate = string.Empty;
            string candidate_value = string.Empty;
            //探す
            foreach (XmlNode node in lstNode)
            {
                XmlAttributeCollection atts = node.Attributes;
                if (LanguageXmlSettings.getTranslatedValue(atts[PARAMETER_NO]) != parameterNo)
                    continue;

                if (!String.IsNullOrEmpty(startPos))
                {
                    if (LanguageXmlSettings.getTranslatedValue(atts[START_POSISION]) != startPos)
                        continue;
                }

                value = LanguageXmlSettings.getTranslatedValue(atts[VALUE]);
                candidate = LanguageXmlSettings.getTranslatedValue(atts[CANDIDATE]);
                candidate_value = LanguageXmlSettings.getTranslatedValue(atts[CANDIDATE_VALUE]);

                hasFound = true;
                break;
            }

            // Without a node the result is false with index -1; with a node it is true even when
            // index stays -1.
            if (hasFound is false) return false;

            List<string> values = null;
            StringManipulations.ToStringValueList(candidate_value, out values, '|');

            List<string> captions = null;
            StringManipulations.ToStringValueList(candidate, out captions, '|');

            // value is looked up among the '|'-separated candidate values and the caption at the
            // same position is returned, e.g. captions "Off|On", values "0|1" and value "1" give
            // index 1 and caption "On".
            index = values.IndexOf(value);
            if (0 <= index && index < captions.Count)
            {
                caption = captions[index];
            }

            return true;
        }

        /// <summary>
        /// STD Fileのパラメータノードを全て返す
        /// </summary>
        /// <param name="deviceSeries">PS DP PX PRシリーズ</param>
        /// <param name="motorCls">motorCls なければ空""</param>
        /// <returns>parameterノードのリスト</returns>
        public static XmlNodeList GetxmlParameter(string deviceSeries, string motorCls)
        {
            // Each call loads and parses the STD file again, and the returned nodes belong to that
            // new document.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(GetSTDFilePath(deviceSeries, motorCls, false));
            return xmlDoc.GetElementsByTagName("parameter");
        }

        /// <summary>
        /// STD FileからXmlNodeを探す
        /// </summary>
        /// <param name="deviceSeries">PS DP PX PRシリーズ</param>
        /// <param name="motorCls">motorCls なければ空""</param>
        /// <param name="parameterNo">パラメータ番号</param>
        /// <returns>Xml Node</returns>
        public static XmlNode GetParameterNode(string deviceSeries, string motorCls, string parameterNo, string dataVersion = null, string function = null, string startPos = "")
        {
            XmlNode node = null;

            //GRPHデータからパラメータの値をを探す
            string stdPath = "";

            // dataVersion and function are passed on to GetSTDFilePath along with the series and
            // motor class.
            stdPath = GetSTDFilePath(deviceSeries, motorCls, false, dataVersion, function);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(stdPath);
            XmlNodeList lstNode = xmlDoc.GetElementsByTagName("parameter");

            //探す
            foreach (XmlNode nd in lstNode)
            {
                if (LanguageXmlSettings.getTranslatedValue(nd.Attributes[PARAMETER_NO]) == parameterNo)
                {
                    // An empty or "0" startPos takes the first node with the number; otherwise
                    // START_POSISION must match too, and null is returned when no node matches.
                    if (string.IsNullOrEmpty(startPos) == true || startPos == "0")
                    {
                        node = nd;
                        break;
                    }
                    else if (LanguageXmlSettings.getTranslatedValue(nd.Attributes[START_POSISION]) == startPos)
                    {
                        node = nd;
                        break;
                    }


                }
            }
            return node;
        }


        /// <summary>
        /// パラメータの値を取得して、表示用の値にする
        /// </summary>
        /// <param name="node"></param>
        /// <param name="devValue"></param>
        /// <returns></returns>
        public static string GetParameterDeviceValue(XmlNode node, int devValue, double cmdUnit = 1.0, double mstCmdUnit = 1.0)
        {
            DataEditSoftLog logger = DataEditSoftLog.Instance;

            string displayValue = "";

            string strCandidate = "";
            string strCandidateValue = "";
            string strPrecision = "";
            string refPrecision = "";

            // Collects the four attributes used below; any that is absent stays empty.
            foreach (XmlAttribute att in node.Attributes)
            {
                if (att.Name == CANDIDATE)
                {
                    strCandidate = LanguageXmlSettings.getTranslatedValue(att);
                }
                else if (att.Name == CANDIDATE_VALUE)
                {
                    strCandidateValue = LanguageXmlSettings.getTranslatedValue(att);
                }
                else if (att.Name == PRECISION)
                {
                    strPrecision = LanguageXmlSettings.getTranslatedValue(att);
                }
                else if (att.Name == REF_PRECISION)
                {
                    refPrecision = LanguageXmlSettings.getTranslatedValue(att);
                }
            }

            if (string.IsNullOrEmpty(strCandidate))
            {
                if (string.IsNullOrEmpty(refPrecision))
                {
                    double precision = 0;
                    if (double.TryParse(strPrecision, out precision))
                    {
                        // The format is the precision text with each '1' turned into '0', e.g.
                        // "0.01" becomes "0.00", so devValue 1234 shows as "12.34"; a precision
                        // that does not parse shows the plain integer.
                        string precisionStr = strPrecision.Replace('1', '0');
                        displayValue = (devValue * precision).ToString(precisionStr);
                    }
                    else
                    {
                        displayValue = devValue.ToString("0");
                    }
                }
                else if (refPrecision == "P161") //指令単位、移動量単位が選択しているとき、、
                {
                    // P161 and MASTER_COMMAND_UNIT scale by the caller's unit in the same way,
                    // e.g. cmdUnit 0.001 gives format "0.000"; any other refPrecision leaves the
                    // result empty.
                    string precisionStr = cmdUnit.ToString().Replace('1', '0');
                    displayValue = (devValue * cmdUnit).ToString(precisionStr);
                }
                else if (refPrecision == MASTER_COMMAND_UNIT)
                {
                    string precisionStr = mstCmdUnit.ToString().Replace('1', '0');
                    displayValue = (devValue * mstCmdUnit).ToString(precisionStr);
                }
            }
            else //select
            {
                // Captions and candidate values pair by position, and the caption whose value
                // equals devValue is returned, the last one if several match and an empty string
                // if none do; candidateValiList needs at least as many entries as captionList.
                string[] captionList = strCandidate.Split('|');
                string[] candidateValiList = strCandidateValue.Split('|');

                int value = 0;
                for (int i = 0; i < captionList.Length; i++)
                {
                    if (int.TryParse(candidateValiList[i], out value))
                    {
                        if (devValue == value)
                        {
                            displayValue = captionList[i];
                        }
                    }
                }
            }
            return displayValue;
        }

        /// <summary>
        /// Reads the common STD device information file and copies its device elements into a list
        /// so the filters below can be applied to it.
        /// </summary>
        private List<XmlNode> GetDeviceInfoXmlNodeList()
        {

            //xmlからNodeを読み -> List<XmlNode>
            XmlNodeList lstNode = XmlDocuments.GetXmlDocument(Path.Combine(GlobalVariableSet.getCommonDataRelativePath(), ResourceUtility.GetFileName(ResourceUtility.FileName.Setting,
                ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_DeviceInformation, ResourceUtility.MOTORCLS_ALL, "", true))).GetElementsByTagName(XML_DEVICE_TAG);
            List<XmlNode> resultNodeList = new List<XmlNode>();
            foreach (XmlNode item in lstNode)
            {
                resultNodeList.Add(item);
            }
            return resultNodeList;
        }

        /// <summary>
        /// Same as GetDeviceInfoXmlNodeList for the motor information file and its motor elements.
        /// </summary>
        private List<XmlNode> GetMotorInfoXmlNodeList()
        {

            //xmlからNodeを読み -> List<XmlNode>
            XmlNodeList lstNode = XmlDocuments.GetXmlDocument(Path.Combine(GlobalVariableSet.getCommonDataRelativePath(), ResourceUtility.GetFileName(ResourceUtility.FileName.Setting,
                ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_MotorInformation, ResourceUtility.MOTORCLS_ALL, "", true))).GetElementsByTagName(XML_MOTOR_TAG);
            List<XmlNode> resultNodeList = new List<XmlNode>();
            foreach (XmlNode item in lstNode)
            {
                resultNodeList.Add(item);
            }
            return resultNodeList;

        }


        /// <summary>
        /// Keeps nodes whose single translated attribute equals any '|'-separated entry of
        /// attributeValue, e.g. "A|B" keeps nodes whose attribute is "A" or "B".
        /// </summary>
        private List<XmlNode> SearchedNodeListFrom(List<XmlNode> searchList, string attributeName, string attributeValue)
        {
            List<XmlNode> resultNodeList = new List<XmlNode>();
            //複数の候補値でそれぞれの称呼で探す
            string[] atrValList = attributeValue.Split('|');
            foreach (XmlNode node in searchList)
            {
                if (atrValList.Contains(LanguageXmlSettings.getTranslatedValue(node.Attributes[attributeName])))
                {
                    resultNodeList.Add(node);
                }
            }
            return resultNodeList;
        }

        /// <summary>
        /// The reverse match: each node's raw attribute is a '|' list and the node is kept when val
        /// is one of its entries, e.g. "A|B|C" with "B"; the break adds a node at most once, and a
        /// node without the attribute throws.
        /// </summary>
        private List<XmlNode> GetXmlNodeListContainsValue(List<XmlNode> lstNode, string attr, string val)
        {
            List<XmlNode> result = new List<XmlNode>();

            foreach (XmlNode tmpNode in lstNode)
            {
                string[] valArray = tmpNode.Attributes[attr].Value.Split('|');
                foreach (string tmpVal in valArray)
                {
                    if (tmpVal == val)
                    {

                        result.Add(tmpNode);
                        break;
                    }
                }
            }
            return result;
        }

        #region check devices

        private bool CompareSelectionWithFile()
        {
            // True when the motor number and every string-valued selection in
            // ParameterValuesInstance equal the dataset's parameter values; all keys are checked,
            // with no early exit after a mismatch.
            bool isMatch = true;

            Dictionary<string, string> selectInfo = new Dictionary<string, string>();

            var global = GlobalVariableSet.Instance;

            double cmdValue = 0;

            var ps = Data as ParameterSettingDataSet;
            var paramMotorCls = ps.GetParameterValue(MOTOR_NO);
            var motorNum = global.GetValue(GlobalVariableSet.GlobalKeys.SELECT_MOTOR_NO) as string;
            usb.GetMotorNo(Usb.Usb.AccessModeCheck.None);
            // When both the selection and the file use SPECIAL_MOTOR, the comparison ends at once
            // as a match; otherwise motorNum must be numeric, since Int32.Parse throws on other
            // text.
            if (motorNum == SPECIAL_MOTOR && paramMotorCls.ToString() == SPECIAL_MOTOR)
            { return true; }

            if (paramMotorCls != Int32.Parse(motorNum))
            {
                isMatch = false;
            }

            var keys = Enum.GetValues(typeof(GlobalVariableSet.ParameterValues.ParameterKeys));
            foreach (GlobalVariableSet.ParameterValues.ParameterKeys pkeys in keys)
            {
                if (global.ParameterValuesInstance.Contains(pkeys) && global.ParameterValuesInstance.GetValueType(pkeys) == typeof(string))
                {
                    var val = global.ParameterValuesInstance.GetValue(pkeys);
                    selectInfo.Add(pkeys.ToString(), val);
                }
            }

            foreach (var item in selectInfo)
            {
                double value = ps.GetParameterValue(item.Key.ToString());
                // A selection text that does not parse compares as 0.
                double.TryParse(item.Value, out cmdValue);
                if (cmdValue != value)
                {
                    isMatch = false;
                }
            }
            return isMatch;
        }
        #endregion
        #endregion

    }
}

/*
 * Reads parameter attributes from XML into data grid items, turns candidate lists into combobox
 * captions, and picks which items the grid shows. It checks a fixed set of special parameters,
 * both in the edited data and on the connected device, and writes the edited parameters to the
 * device through a background send task. WriteParameterwithTask first reads the device values and
 * compares them with the edits in CheckParameters, which sets reflectflag. It then converts the
 * grid into device words, sets the restart flags when needed, and starts the task. Progress moves
 * from 25 to 35, 40 and 45, then up to 100 as LongStatusSend events arrive. ReadL001 and ReadL002
 * are loaded by CheckSpecialParaSetting and later compared by CheckSpecialParaDetail and
 * CheckDriverSpecialPara.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.Service.Parameter;
using System.Windows.Threading;
using System.Diagnostics;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    public partial class WizardViewModel : ViewModelBase
    {
        /// <summary>
        /// 属性情報を指定したDataSetに設定
        /// </summary>
        private bool SetNodeListToDataSetAttribute(ParameterSettingDataSet.DataGridItem item, System.Xml.XmlAttributeCollection attributeCollection, ref string attr_value, ref string attr_init_value, ref string attr_sig_log_boundaty)
        {
            // Copies each known attribute of one XML node into the item and returns the raw value,
            // init value and signal boundary strings through the ref parameters. Each value passes
            // through LanguageXmlSettings.getTranslatedValue first. The result is true only when
            // every required attribute was present.
            int intValue;
            string attr_gr = "";

            double doubleValue;
            // Attribute names that match no case fall to the default branch and are ignored, so
            // unknown attributes never make the node fail.
            foreach (System.Xml.XmlAttribute attr in attributeCollection)
            {
                string name = attr.Name;
                switch (name)
                {
                    case PARAMETER_NO:
                        item.ParameterNo = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;

                    case DEVICE_NO: // D0000
                        item.DeviceNo = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;

                    case NAME: // 使用時間
                        item.Name = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;

                    case VALUE: // 1 
                        // The raw string is kept even when it is not numeric, because the
                        // required-field check and SetNodeListToDataSetCombobox both use it.
                        // OrgValue only changes when the text parses as a double.
                        attr_value = LanguageXmlSettings.getTranslatedValue(attr);

                        if (!double.TryParse(attr_value, out doubleValue))
                        {
                            continue;
                        }

                        item.OrgValue = doubleValue;

                        continue;

                    case INIT_VALUE: // 0
                        // Handled like VALUE: the raw text goes out through attr_init_value, and
                        // OrgInitValue is only overwritten when the text parses.
                        attr_init_value = LanguageXmlSettings.getTranslatedValue(attr);

                        if (!double.TryParse(attr_init_value, out doubleValue))
                        {
                            continue;
                        }

                        item.OrgInitValue = doubleValue;

                        continue;

                    case UNIT: // h
                        item.Unit = LanguageXmlSettings.getTranslatedValue(attr);
                        // Unit and ViewUnit both start from the same translated text.
                        item.ViewUnit = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                       
                    case REF_UNIT: // h(h)
                        item.RefUnit = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;

                    case PRECISION: // 0
                        item.Precision = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;

                    case REF_PRECISION: // 0
                        item.RefPrecision = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                        
                    case VALUE_TYPE: // UINT32
                        item.ValueType = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;

                    case MIN_VALUE: // 0
                        // The string form is stored even when it is not a number, and
                        // CompensateStartPosEndPos later reads it as text. OrgMinValue is only
                        // updated when the text parses.
                        item.MinValue = LanguageXmlSettings.getTranslatedValue(attr);

                        if (!double.TryParse(item.MinValue, out doubleValue))
                        {
                            continue;
                        }

                        item.OrgMinValue = doubleValue;

                        continue;

                    case MAX_VALUE: // 65535
                        // Same pattern as MIN_VALUE. The MaxValue text is kept, and later supplies
                        // the digit count for EndPos in CompensateStartPosEndPos.
                        item.MaxValue = LanguageXmlSettings.getTranslatedValue(attr);

                        if (!double.TryParse(item.MaxValue, out doubleValue))
                        {
                            continue;
                        }

                        item.OrgMaxValue = doubleValue;

                        continue;
                        
                    case CANDIDATE: // 使用時間リセット
                        item.Candidate = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                        
                    case CANDIDATE_VALUE: // 1
                        item.CandidateValue = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                        
                    case SIGNAL_TYPE: // warning
                        item.SignalType = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                        
                    case SIGNAL_LOGIC_BOUNDARY:
                        attr_sig_log_boundaty = LanguageXmlSettings.getTranslatedValue(attr);

                        // A non-integer boundary falls back to 50, so "abc" gives
                        // SignalLogicBoundary 50. SetNodeListToDataSetCombobox subtracts this
                        // number when a value does not directly match a candidate.
                        if (int.TryParse(attr_sig_log_boundaty, out intValue))
                        {
                            item.SignalLogicBoundary = intValue;
                            continue;
                        }
                        item.SignalLogicBoundary = 50;
                        continue;
                    case START_POSISION:
                        // When the text is not an integer, StartPos keeps whatever it held before.
                        // EndPos below follows the same rule.
                        if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out intValue))
                        {
                            continue;
                        }
                        item.StartPos = intValue;
                        continue;

                    case END_POSITION:
                        if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out intValue))
                        {
                            continue;
                        }
                        item.EndPos = intValue;
                        continue;

                    case HIDDEN: // 0
                        item.Hidden = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;

                    case EDITABLE: // 0
                        item.Editable = LanguageXmlSettings.getTranslatedValue(attr);
                        // "0" makes the row writable, while "1" and "2" make it read-only. Any
                        // other text leaves IsReadOnly as it was.
                        switch (item.Editable)
                        {
                            case "0":// Editable
                                item.IsReadOnly = false;
                                break;

                            case "1":
                                item.IsReadOnly = true;
                                break;

                            case "2":
                                item.IsReadOnly = true;
                                break;
                            default:
                                break;
                        }

                        continue;

                    case GROUP: // FLAG
                        item.GroupAttr = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;

                    case REFLECTION:
                        // A non-integer value becomes Reflection -1 and attr_gr "-1", so the
                        // required-field check still passes. attr_gr stays empty, and the node
                        // fails, only when the REFLECTION attribute is absent.
                        attr_gr = LanguageXmlSettings.getTranslatedValue(attr);
                        if (int.TryParse(attr_gr, out intValue))
                        {
                            item.Reflection = intValue;
                            continue;
                        }
                        item.Reflection = -1;
                        attr_gr = "-1";
                        continue;

                    case INDEX_NO: // P000_grp1
                        item.IndexNo = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;

                    default:
                        continue;
                }
            }
            // Min/max values, units, candidates and positions are not required. The item has
            // already been filled even when this returns false.
            if (string.IsNullOrEmpty(item.Name) || string.IsNullOrEmpty(item.ParameterNo) ||
                string.IsNullOrEmpty(item.DeviceNo) || string.IsNullOrEmpty(item.ValueType) ||
                string.IsNullOrEmpty(attr_value) || string.IsNullOrEmpty(attr_init_value) ||
                string.IsNullOrEmpty(item.Hidden) || string.IsNullOrEmpty(item.GroupAttr) ||
                string.IsNullOrEmpty(attr_gr))
            {
                return false;
            }

            return true;
        }
     
        /// <summary>
        /// 初期値、Valueの値をCandidateとして設定
        /// </summary>
        private bool SetNodeListToDataSetCombobox(ParameterSettingDataSet.DataGridItem item, string attr_value, string attr_init_value)
        {
            // Builds captions for a combobox parameter. The candidate lists must line up before
            // the key/value dictionary is made; then Value and InitValue are each resolved to a
            // caption. Any value that cannot be matched rejects the whole node.
            if (!CheckCandidateElementCount(item))
            {
                return false;
            }

            item.MakeKeyAndValueDictionary();

            int valueNoBoundary;
            int initvalueNoBoundary;

            // XmlのValueを数値にけるドライバ接続時の値を表示
            if (int.TryParse(attr_value, out valueNoBoundary))
            {
                // A direct match uses the caption as it is. Otherwise, for a signal parameter, the
                // boundary is subtracted and the value is tried again. For example, value 51 with
                // boundary 50 looks up 1, and a match is shown through
                // GetCaptionWithNegativeLogic.
                if (item.CandidatePairDic.ContainsValue(valueNoBoundary))
                {
                    item.SetCandidateCaption(valueNoBoundary);
                }
                else if (!string.IsNullOrEmpty(item.SignalType))
                {
                    // ドライバ接続でない場合に表示する値
                    valueNoBoundary = valueNoBoundary - item.SignalLogicBoundary;
                    if (item.CandidatePairDic.ContainsValue(valueNoBoundary))
                    {
                        string signalCaption = string.Empty;
                        item.GetCandidateCaption(valueNoBoundary, out signalCaption, string.Empty, 0);
                        item.Value = item.GetCaptionWithNegativeLogic(signalCaption);
                    }
                    else
                    {
                        // 矛盾があるExcel・XMLは採用しない
                        return false;
                    }
                }
                else
                {
                    // Without a signal type there is no boundary fallback, so a value missing from
                    // the candidates fails.
                    return false;
                }

            }
            else
            {
                // XMLのValueに文字が入ることはない
                return false;
            }

            // XmlのInitValueを数値にけるドライバ接続時の値を表示
            if (int.TryParse(attr_init_value, out initvalueNoBoundary))
            {
                // Mirrors the Value handling, but the direct match is assigned through
                // GetCandidateCaption into InitValue instead of through SetCandidateCaption.
                if (item.CandidatePairDic.ContainsValue(initvalueNoBoundary))
                {
                    string initCaption = string.Empty;
                    item.GetCandidateCaption(initvalueNoBoundary, out initCaption, string.Empty, 0);
                    item.InitValue = initCaption;
                }
                else if (!string.IsNullOrEmpty(item.SignalType))
                {
                    // ドライバ接続でない場合の表示値
                    initvalueNoBoundary = initvalueNoBoundary - item.SignalLogicBoundary;
                    // Same worked case as Value: init value 50 with boundary 50 looks up candidate
                    // 0.
                    if (item.CandidatePairDic.ContainsValue(initvalueNoBoundary))
                    {
                        string signalCaption = string.Empty;
                        item.GetCandidateCaption(initvalueNoBoundary, out signalCaption, string.Empty, 0);
                        item.InitValue = item.GetCaptionWithNegativeLogic(signalCaption);
                    }
                    else
                    {
                        // 矛盾があるExcel・XMLは採用しない
                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }
            else
            {
                // XMLのinit_valueに文字が入ることはない
                return false;
            }

            return true;
        }

        /// <summary>
        /// DataSetに格納されたデータをDataGridへ設定
        /// </summary>
        private void SetDataGrid(bool isFileOpen)
        {
            // Rebuilds the visible list from DataGridItemList. Only items whose Hidden is exactly
            // "0" are added, so any other text, such as "1", keeps a row off the grid while it
            // stays in the data set.
            dataSet.DataGridViewList.Clear();
            if (dataSet != null && dataSet.DataGridItemList != null)
            {
                foreach (ParameterSettingDataSet.DataGridItem item in dataSet.DataGridItemList)
                {
                    // 非表示属性の場合、GridViewには表示しない
                    if (item.Hidden.Equals("0"))
                    {
                        // DataGridにデータを表示
                        dataSet.DataGridViewList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 候補要素数のチェック
        /// </summary>
        private bool CheckCandidateElementCount(ParameterSettingDataSet.DataGridItem item)
        {
            // An empty CandidateValue makes the item unusable as a combobox.
            if (string.IsNullOrEmpty(item.CandidateValue))
            {
                return false;
            }

            string[] candidateArray = item.Candidate.Split('|');
            string[] candidateValueArray = item.CandidateValue.Split('|');
            // Only the counts of the '|'-separated parts are compared, not their contents. "A|B"
            // with "0|1" passes, while "A|B" with "0" fails.
            if (candidateArray.Length != candidateValueArray.Length)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 特殊パラメータの設定状態チェック
        /// </summary>
        private bool CheckSpecialPara()
        {
            // Turns the result of CheckSpecialParaDetail into a message. 0 passes. For 2, the
            // device L001 value and the edited value are shown divided by 1000.0, so 12345 becomes
            // 12.345 before formatting with F3. For 3, the values are shown raw. For 4, the user
            // already declined the P029 prompt, so no message follows. 1 and any other code show
            // the generic wrong-setting message.
            double specialValue = 0.0;
            switch (CheckSpecialParaDetail(ref specialValue))
            {
                case 0:
                    return true;

                case 2:
                    ShowTaskModalMessage_OK_Warning(
                        WIZARD_SPECIAL_PARA_INVALID + NEW_LINE +
                        string.Format(WIZARD_SPECIAL_PARA_L001, (ReadL001 / 1000.0).ToString(F3), (specialValue / 1000.0).ToString(F3)) + NEW_LINE +
                        WIZARD_SPECIAL_PARA_CHECK);
                    return false;

                case 3:
                    ShowTaskModalMessage_OK_Warning(
                        WIZARD_SPECIAL_PARA_INVALID + NEW_LINE +
                        string.Format(WIZARD_SPECIAL_PARA_L002, ReadL002, specialValue) + NEW_LINE +
                        WIZARD_SPECIAL_PARA_CHECK);
                    return false;

                case 4:
                    return false;

                default:
                    ShowTaskModalMessage_OK_Warning(WIZARD_SPECIAL_PARA_WRONG);
                    return false;
            }
        }
        private int CheckSpecialParaDetail(ref double value)
        {
            // 全項目をチェック
            int i = 0;
            // Scans DataGridItemList from index 0 in order and returns at the first failing item.
            // It returns 1 for a value outside its range, 2 when P006 differs from ReadL001, 3
            // when P007 differs from ReadL002 and 4 when the user declines the P029 prompt. It
            // returns 0 once item P063 is reached. The ref value is set only for codes 2 and 3.
            while (true)
            {
                switch (dataSet.DataGridItemList[i].ParameterNo)
                {
                    // 特殊パラメータ機能チェック
                    case "P000":    // P000
                        // P000 in the edited data must equal 19999 exactly.
                        if (dataSet.DataGridItemList[i].OrgValue != 19999)
                        {
                            CheckSpecialParaLog(i);
                            return 1;
                        }
                        break;
                    case "P006":    // P006
                        // ReadL001 must already hold the device value loaded by
                        // CheckSpecialParaSetting.
                        if (dataSet.DataGridItemList[i].OrgValue != ReadL001)
                        {
                            value = dataSet.DataGridItemList[i].OrgValue;
                            CheckSpecialParaLog(i);
                            // Assigned after CheckSpecialParaLog, so NiEATlog ends up holding this
                            // ReadL001 text.
                            NiEATlog = "CheckSpecialParaReadL001" + ReadL001.ToString();
                            return 2;
                        }
                        break;
                    case "P007":    // P007
                        if (dataSet.DataGridItemList[i].OrgValue != ReadL002)
                        {
                            value = dataSet.DataGridItemList[i].OrgValue;
                            CheckSpecialParaLog(i);
                            NiEATlog = "CheckSpecialParaReadL002" + ReadL002.ToString();
                            return 3;
                        }
                        break;
                    case "P012":    // P012
                    case "P060":    // P060
                        // P012 and P060 must be strictly positive.
                        if (dataSet.DataGridItemList[i].OrgValue <= 0)
                        {
                            CheckSpecialParaLog(i);
                            return 1;
                        }
                        break;
                    case "P029":
                        // A negative P029 fails outright. Zero asks the user, and answering Yes
                        // lets the scan go on to the next item.
                        if (dataSet.DataGridItemList[i].OrgValue < 0)
                        {
                            CheckSpecialParaLog(i);
                            return 1;
                        }
                        if (dataSet.DataGridItemList[i].OrgValue == 0)
                        {
                            CheckSpecialParaLog(i);
                            if (ShowTaskModalMessage(WIZARD_SPECIAL_PARA_P029 + NEW_LINE + WIZARD_WRITE_SPECIAL_PARA, SOFTWARE_NAME, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                            {
                                return 4;
                            }
                        }
                        break;

                    case "P011":
                    case "P014":
                    case "P015":
                    case "P018":
                    case "P019":
                    case "P020":
                        // 0～1の値は無効
                        if (dataSet.DataGridItemList[i].OrgValue <= 1)
                        {
                            CheckSpecialParaLog(i);
                            return 1;
                        }
                        break;

                    case "P016":    // Disc用の自動調整定数
                        // P016 and P061 are checked only for a DISC motor, and P017 and P062 only
                        // for a LINER motor. Other motor types skip all four.
                        if ((MotorType == DISC) && (dataSet.DataGridItemList[i].OrgValue <= 1))
                        {
                            CheckSpecialParaLog(i);
                            return 1;
                        }
                        break;

                    case "P017":    // Liner用の自動調整定数
                        if ((MotorType == LINER) && (dataSet.DataGridItemList[i].OrgValue <= 1))
                        {
                            CheckSpecialParaLog(i);
                            return 1;
                        }
                        break;                        
                    case "P061":    // Disc用の同定電流
                        if ((MotorType == DISC) && (dataSet.DataGridItemList[i].OrgValue <= 0))
                        {
                            CheckSpecialParaLog(i);
                            return 1;
                        }
                        break;

                    case "P062":    // Liner用の同定電流
                        if ((MotorType == LINER) && (dataSet.DataGridItemList[i].OrgValue <= 0))
                        {
                            CheckSpecialParaLog(i);
                            return 1;
                        }
                        break;

                    case "P063":    // まず次のパラメータで抜け
                        // Items after P063 are never examined.
                        return 0;

                    default:
                        break;
                }
                i++;
            }
        }

        private void CheckSpecialParaLog(int i)
        {
            // Produces text such as "CheckSpecialParaP006:12345" from the item's ParameterNo and
            // OrgValue.
            this.NiEATlog = "CheckSpecialPara" + dataSet.DataGridItemList[i].ParameterNo + ":" + dataSet.DataGridItemList[i].OrgValue.ToString();
        }


        /// <summary>
        /// 特殊パラメータ設定状態チェック
        /// </summary>
        private bool CheckSpecialParaSetting()
        {
            // Checks the special parameters as they are on the device. If the device P000 is not
            // 19999, this returns true at once without loading ReadL001 or ReadL002, which then
            // keep earlier values. A device P029 of 0 is an error. Otherwise L001 and L002 are
            // loaded and each parameter is compared against its limit.
            try
            {
                bool isPraInfoWrong = false;
                if (usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P000Devicenum, Usb.AccessModeCheck.ACCESS) != 19999)
                {
                    this.NiEATlog = "CheckSpecialParaSetting_Done";
                    return true;
                }
                //P029チェック
                if (usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P029Devicenum, Usb.AccessModeCheck.ACCESS) == 0)
                {
                    this.NiEATlog = "CheckSpecialParaSetting_Error";
                    ShowTaskModalMessage_OK_Hand(WIZARD_SPECIAL_PARA_P029);
                    return false;

                }
                // These two reads feed the P006/P007 comparisons here, in CheckSpecialParaDetail
                // and in CheckDriverSpecialPara.
                ReadL001 = usb.ReadLongData(Usb.DeviceTypes.L_TYPE, L001Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadL002 = usb.ReadLongData(Usb.DeviceTypes.L_TYPE, L002Devicenum, Usb.AccessModeCheck.ACCESS);

                if (usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P006Devicenum, Usb.AccessModeCheck.ACCESS) != ReadL001 ||
                    usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P007Devicenum, Usb.AccessModeCheck.ACCESS) != ReadL002 ||
                    usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P011Devicenum, Usb.AccessModeCheck.ACCESS) <= 1 ||
                    usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P012Devicenum, Usb.AccessModeCheck.ACCESS) <= 0 ||
                    usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P014Devicenum, Usb.AccessModeCheck.ACCESS) <= 1 ||
                    usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P015Devicenum, Usb.AccessModeCheck.ACCESS) <= 1 ||
                    usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P018Devicenum, Usb.AccessModeCheck.ACCESS) <= 1 ||
                    usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P019Devicenum, Usb.AccessModeCheck.ACCESS) <= 1 ||
                    usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P020Devicenum, Usb.AccessModeCheck.ACCESS) <= 1 ||
                    usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P060Devicenum, Usb.AccessModeCheck.ACCESS) <= 0)
                {
                    isPraInfoWrong = true;
                }
                // The DISC check needs P061 above 0, and the LINER check needs P017 of at least 1.
                // Any other motor type is reported as unsupported for auto adjustment.
                if (MotorType == DISC)
                {
                    if(usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P061Devicenum, Usb.AccessModeCheck.ACCESS) <= 0)
                    {
                        isPraInfoWrong = true;
                    }
                }
                else if (MotorType == LINER)
                {
                    if(usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P017Devicenum, Usb.AccessModeCheck.ACCESS) < 1)
                    {
                        isPraInfoWrong = true;
                    }
                }
                else
                {
                    this.NiEATlog = "CheckSpecialParaSetting_Error";
                    ShowTaskModalMessage_OK_Hand(NOT_SUPPORT_AUTO_ADJUST_FUNC_MESSAGE);
                    return false;
                }
                if (isPraInfoWrong)
                {
                    this.NiEATlog = "CheckSpecialParaSetting_Error";
                    ShowTaskModalMessage_OK_Hand(WIZARD_SPECIAL_PARA_WRONG);
                    return false;
                }
            }
            catch
            {
                // Any exception from a USB read ends here with the USB error message.
                this.NiEATlog = "CheckSpecialParaSetting_USB_ERROR";
                ShowTaskModalMessageUSB_Error();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 特殊パラメータ設定状態チェック
        /// </summary>
        private bool CheckDriverSpecialPara()
        {
            try
            {
                // Reads every special parameter from the device into the ReadPxxx fields. If any
                // read throws, the method returns false with no message or log entry.
                ReadP000 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P000Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP006 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P006Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP007 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P007Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP011 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P011Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP012 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P012Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP013 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P013Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP014 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P014Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP015 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P015Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP017 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P017Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP018 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P018Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP019 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P019Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP020 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P020Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP060 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P060Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP061 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P061Devicenum, Usb.AccessModeCheck.ACCESS);
                ReadP062 = usb.ReadLongData(Usb.DeviceTypes.D_TYPE, P062Devicenum, Usb.AccessModeCheck.ACCESS);
            }
            catch
            {
                return false;
            }

            // The limits match CheckSpecialParaSetting except for P017, which must exceed 1 here.
            // P062 is also required to be positive for a LINER motor. ReadL001 and ReadL002 must
            // already be loaded.
            if (ReadP000 != 19999 ||
                ReadP006 != ReadL001 ||
                ReadP007 != ReadL002 ||
                ReadP011 <= 1 ||
                ReadP012 <= 0 ||
                ReadP014 <= 1 ||
                ReadP015 <= 1 ||
                (ReadP017 <= 1 && MotorType == LINER) ||
                ReadP018 <= 1 ||
                ReadP019 <= 1 ||
                ReadP020 <= 1 ||
                ReadP060 <= 0 ||
                (ReadP061 <= 0 && MotorType == DISC) ||
                (ReadP062 <= 0 && MotorType == LINER))
            {
                this.NiEATlog = "CheckDriverSpecialPara_Error";

                ShowTaskModalMessage_OK_Hand(WIZARD_SPECIAL_PARA_NOT_WRITE);
                return false;
            }
            this.NiEATlog = "CheckDriverSpecialPara_Done";
            return true;
        }

        /// <summary>
        /// パラメータの書き込み
        /// </summary>
        private bool WriteParameterwithTask()
        {
            //ドライバが接続されていなければ実行しない
            if (!usb.CheckDevice())
            {
                return false;
            }


            try
            {
                // Exceptions from reading and comparing the device values are turned into false
                // here without a message.
                if (!CheckParameters())
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            

            // パラメータ名をデバイスに書き込み
            if (!SaveParameterNameToDevice())
            {
                ShowTaskModalMessageUSB_Error();
                return false;
            }

            // 書き込みデータを作成
            List<int> sendDatas = ConvertGridDataToDeviceData();
            // Null means a DeviceNo did not parse or the conversion threw.
            if (sendDatas == null)
            {
                ShowTaskModalMessageUSB_Error();
                return false;

            }

            // reflectflag 0, which CheckParameters sets when a changed item has Reflection 0, sets
            // both restart flags on the device before sending. The flag then becomes 2.
            if (reflectflag == 0)
            {
                try
                {
                    usb.SetObdeLorRestartFlag(3);
                    usb.SetRestartFlag();               
                    reflectflag= 2; 

                }
                catch 
                {
                    ShowTaskModalMessageUSB_Error();
                    return false;      
                }
            }

            // 送信開始
            Dispatcher_ = Dispatcher.CurrentDispatcher;
            // Creating the task also fills totalSendParameterNum, which LongStatusSend divides by,
            // so creation must come before Start.
            sendParameterTask_ = CreateSendParameterTask();
            sendParameterTask_.LongStatusSend += LongStatusSend;
            sendParameterTask_.ConnectionError += SendTaskError;
            sendParameterTask_.TaskStopped += SendTaskStopped;
            sendParameterTask_.SetSendParameter(sendDatas);
            // The send phase fills the progress range from 45 to 100.
            SpecialProgress = 45;
            sendParameterTask_.Start();

            // True only means the task has started. Completion and errors arrive later through
            // SendTaskStopped and SendTaskError.
            return true;
            }

        private bool CheckParameters()
        {
            bool ret = true;
            bool isStop = false;

            //データ比較用の準備
            CompareDataSet receiveParamTable = new CompareDataSet(dataSet.DataGridItemList);

            // Copies the comparison rows, then fills them with the values now on the device, so
            // each edited item can be compared with what it would overwrite.
            List<CompareDataSet.ParameterDataGridItem> originalTable = receiveParamTable.CompareParamDataListCopy(receiveParamTable.ParamDataGridItemList);

            string message = COMPARE_RECEIVE_PARAMETER;

            //デバイスからパラメータ値を取得
            Dictionary<ParameterSettingDataSet.DataGridItem, string> getRealValueDictionary = new Dictionary<ParameterSettingDataSet.DataGridItem, string>();

            SpecialProgress = 25;

            // A false result, for example when reading is stopped, ends the check before any
            // comparison.
            bool resultReadDevice = ParameterSettingWindow.ReadDeviceValue<CompareDataSet.ParameterDataGridItem>(
                null,
                originalTable,
                Usb.GetUsbObjet(),
                false,
                out isStop ,
                out getRealValueDictionary,
                message,
                true);

            SpecialProgress = 35;

            if (!resultReadDevice)
            {
                return resultReadDevice;
            }

            int beforeWriteIndex = 0;

            for (int dsIndex = 0; dsIndex < dataSet.DataGridItemList.Count; dsIndex++)
            {
                // "P012" becomes "012" and then 12. A ParameterNo that does not parse leaves
                // paramNo at 0.
                string paramNoStr = dataSet.DataGridItemList[dsIndex].ParameterNo.Substring(1);
                int paramNo = 0;
                int.TryParse(paramNoStr, out paramNo);

                beforeWriteIndex = dsIndex;

                for (int orgIndex = beforeWriteIndex; orgIndex < originalTable.Count; orgIndex++)
                {
                    // Rows that Equals reports as matching the edited item are skipped.
                    if (dataSet.DataGridItemList[dsIndex].Equals(originalTable[orgIndex]))
                    {
                        continue;
                    }

                    string orgParamNoStr = originalTable[orgIndex].ParameterNo.Substring(1);

                    int orgParamNo = 0;
                    int.TryParse(orgParamNoStr, out orgParamNo);

                    // Only a row with the same numeric parameter number and the same
                    // StartPos/EndPos range is compared.
                    if (paramNo != orgParamNo)
                    {
                        beforeWriteIndex++;
                        continue;
                    }
                    if (dataSet.DataGridItemList[dsIndex].StartPos != originalTable[orgIndex].StartPos ||
                        dataSet.DataGridItemList[dsIndex].EndPos != originalTable[orgIndex].EndPos)
                    {
                        continue;
                    }

                    // Both values are truncated to int before comparing, so 3.7 against 3.2 counts
                    // as unchanged.
                    int newParam = (int)dataSet.DataGridItemList[dsIndex].OrgValue;
                    int orgParam = (int)originalTable[orgIndex].OrgValue;

                    if (newParam == orgParam)
                    {
                        continue;
                    }
                    // A changed item with Reflection 1 sets the flag to 1 only while it is not
                    // already 0. Reflection 0 forces it to 0, so one such change cannot be undone
                    // by later items. Other Reflection values, such as -1, leave the flag alone.
                    if (dataSet.DataGridItemList[dsIndex].Reflection == 1 && reflectflag != 0)
                    {
                        reflectflag = 1;
                        Logger.Debug(LOG_EVENT_ID, "ReflectionStatus:{0}/パラメータ番号:{1}", reflectflag, dataSet.DataGridItemList[dsIndex].ParameterNo);
                    }
                    else if (dataSet.DataGridItemList[dsIndex].Reflection == 0)
                    {
                        reflectflag = 0;
                        Logger.Debug(LOG_EVENT_ID, "ReflectionStatus:{0}/パラメータ番号:{1}", reflectflag, dataSet.DataGridItemList[dsIndex].ParameterNo);
                    }

                    beforeWriteIndex++;
                    // After the first differing row, the search moves on to the next edited item.
                    break;
                }
            }

            SpecialProgress = 40;

            return ret;
        }

        #region パラメータ送受信タスク
        public ISendParameterTask SendParameterTask
        {
            // Null whenever no send is in progress, because ResetSendMembar clears it.
            get { return sendParameterTask_; }
        }
        /// <summary>
        /// パラメータ送信用タスク作成
        /// </summary>
        private ISendParameterTask CreateSendParameterTask()
        {
            // Builds one Long memory range for each run of consecutive items that share a
            // DeviceNo. D0001, D0001, D0002, D0001 gives three ranges, because only neighbouring
            // duplicates are merged. totalSendParameterNum is incremented per range and is only
            // reset by ResetSendMembar.
            var unitProvider = ZalroRo.Service.ServiceFactory.Instance.GetService<ZalroRo.Service.UnitSystem.IProvideUnitService>(Connection);

            List<ZalroRo.DeviceValue.MemoryRange> ranges = new List<ZalroRo.DeviceValue.MemoryRange>();

            string beforeDL = "";

            for (int i = 0; i < dataSet.DataGridItemList.Count; i++)
            {
                ParameterSettingDataSet.DataGridItem item = dataSet.DataGridItemList[i];

                // D000xとL000xは1回のみ登録する
                string nowDL = item.DeviceNo;
                if (nowDL != beforeDL)
                {
                    ZalroRo.DeviceValue.MemoryRange range = new ZalroRo.DeviceValue.MemoryRange(
                    new ZalroRo.DeviceValue.DeviceAddress(nowDL), ZalroRo.DeviceValue.DeviceValueTypes.Long);
                    ranges.Add(range);
                    beforeDL = item.DeviceNo;
                    totalSendParameterNum++;
                }
            }
            var service = ZalroRo.Service.ServiceFactory.Instance.GetService<ZalroRo.Service.Parameter.ISendParameterService>(Connection);
            int readTime = 0;
            int writeTime = 0;
            // The read and write time arguments are passed as 0, together with the range count and
            // a new unit memory.
            return service.CreateTask(readTime, writeTime, ranges.Count, unitProvider.CreateUnitMemory(), ranges);
        }
        
        private void LongStatusSend(object sender, ZalroRo.Service.Parameter.LongStatusSendEventArgs args)
        {
            int sendNum = args.sendStatusNum;
            // For example, with totalSendParameterNum 10 and sendNum 4, progress becomes 45 + 55 *
            // 4 / 10 = 67. The update is posted to the dispatcher because the event comes from the
            // task.
            Dispatcher_.BeginInvoke((Action)delegate { SpecialProgress = 45d + 55d * sendNum / totalSendParameterNum; });
        }
        #region
        //送信終了処理
        private void SendTaskStopped(object sender, ZalroRo.DeviceControlTask.TaskStoppedEventArgs e)
        {
            // Everything runs on the dispatcher. The send members are cleared first, and only then
            // do CheckSwitchSelect and MakeAdjustWindows run.
            Dispatcher_.BeginInvoke((Action)delegate
            {
                //Stop
                SpecialParaWrote = true;
                ResetSendMembar();
                CheckSwitchSelect();
                MakeAdjustWindows();
            });
        }
        #endregion
        #region
        private void SendTaskError(object sender, ZalroRo.DeviceControlTask.ConnectionErrorEventArgs args)
        {
            // Stop is set on the event args, and the reset and progress change run directly in the
            // handler. Only the error message is posted to the dispatcher.
            args.Stop = true;
            ResetSendMembar();
            SpecialProgress = 0;
            Dispatcher_.BeginInvoke((Action)delegate { ShowTaskModalMessageUSB_Error(); });
        }
        #endregion

       #region プログレスバーを元に戻す
        private void ResetSendMembar()
        {
            //Editableにする
            SpecialParaEnable(true);
            // Detaches all three handlers from the current task, so this must run while
            // sendParameterTask_ is still set.
            sendParameterTask_.LongStatusSend -= LongStatusSend;
            sendParameterTask_.ConnectionError -= SendTaskError;
            sendParameterTask_.TaskStopped -= SendTaskStopped;
            sendParameterTask_ = null;
            totalSendParameterNum = 0;
        }
        #endregion
        #region データセットのデータをデバイスデータに変換
        public List<int> ConvertGridDataToDeviceData()
        {
            // Converts every data set item into one device word, in list order. A DeviceNo such as
            // "D0000" is split into "D" by Remove(1, 4) and "0000" by Remove(0, 1), and the number
            // part must parse as an integer. Any exception makes the result null.
            double int_org_val = 0;
            double double_org_val = 0;
            ParameterSettingDataSet paramDs = dataSet;
            int i = 0;
            List<int> sendDatas = new List<int>();
            
            Usb.DeviceTypes dTypes = Usb.DeviceTypes.L_TYPE;
            int pCode = 0;

            try
            {
                for (; paramDs.DataGridItemList.Count > i; i++)
                {
                    //パラメータ番号を取得
                    string paramDevice = paramDs.DataGridItemList[i].DeviceNo.Remove(1, 4);
                    string paramNoStr = paramDs.DataGridItemList[i].DeviceNo.Remove(0, 1);
                    int paramNo = 0;
                    if (!int.TryParse(paramNoStr, out paramNo))
                        return null;

                    Usb.ConvertDeviceCode(paramDevice, paramNo, out dTypes, out pCode);

                    int start_pos = paramDs.DataGridItemList[i].StartPos;
                    int end_pos = paramDs.DataGridItemList[i].EndPos;
                    // May write derived StartPos/EndPos values back into the item before they are
                    // read here.
                    CompensateStartPosEndPos(paramDs, ref start_pos, ref end_pos, i);
                    

                    if (start_pos != 0 && end_pos != 0)
                    {
                        int prm_count = 0;
                        // SplitParam builds the value starting at item i and reports in prm_count
                        // how many further items it used. The index skips past them so they are
                        // not sent again.
                        int_org_val = SplitParam(paramDs, i, ref prm_count, start_pos, end_pos);
                        i += prm_count;
                    }
                    else
                    {
                        // Used when either position is 0. For example, StartPos 0 with EndPos 5
                        // still takes this path.
                        int_org_val = OneParam(paramDs, 0, double_org_val, i);
                    }
                    // Each value is truncated to int before it is queued.
                    sendDatas.Add((int)int_org_val);
                }
            }
            catch
            {
                return null; 
            }
            return sendDatas;
        }
        #region 
        private void CompensateStartPosEndPos(ParameterSettingDataSet paramDs, ref int start_pos, ref int end_pos, int writeCnt)
        {
            // Applies only when both positions are 0 and the next item has the same ParameterNo.
            // StartPos becomes the digit count of MinValue with '.' removed, and EndPos the digit
            // count of MaxValue. MinValue "0.5" gives "05", then 5, then 1, and MaxValue "65535"
            // gives 5. Text that does not parse counts as 0, which gives 1, and "-10" gives 3.
            if (start_pos == 0 && end_pos == 0 &&
                paramDs.DataGridItemList.Count > writeCnt + 1 &&
                paramDs.DataGridItemList[writeCnt].ParameterNo == paramDs.DataGridItemList[writeCnt + 1].ParameterNo)
            {
                int maxLength = 0;
                int.TryParse(paramDs.DataGridItemList[writeCnt].MinValue.Replace(".", ""),out maxLength);

                int minLength = 0;
                int.TryParse(paramDs.DataGridItemList[writeCnt].MaxValue.Replace(".", ""),out minLength);

                int start_pos_tmp = maxLength.ToString().Length;
                // The derived positions are stored on the item, so later conversions and
                // comparisons see them.
                paramDs.DataGridItemList[writeCnt].StartPos = start_pos_tmp;
                start_pos = start_pos_tmp;

                int end_pos_tmp = minLength.ToString().Length;
                paramDs.DataGridItemList[writeCnt].EndPos = end_pos_tmp;
                end_pos = end_pos_tmp;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}

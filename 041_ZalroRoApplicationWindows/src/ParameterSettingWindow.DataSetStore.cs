/*
 * Reads parameter rows from XML node lists into the window's ParameterSettingDataSet and shows
 * them in the grid. Both SetNodeListToDataSet overloads handle each node the same way: they copy
 * the known attributes into a new DataGridItem, check the required ones and parse the '|'
 * separated group list. They then turn candidate values into captions, where a value found only
 * after subtracting SignalLogicBoundary counts as negative logic. Only after the loop is the data
 * set's item list replaced and the change, range and input handlers attached, then the grid and
 * title are refreshed. The versioned overload also divides values by another row's value, calls
 * FileVersion3 and, unless comparing, setGlobalVariableSettings. errParameterNo holds the
 * parameter number of the node being read so error dialogs can name it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Linq;

using Microsoft.Win32;

using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;

using ZalroRo.Resource;
using ZalroRo.Application.Merge;

namespace ZalroRo.Application.Windows
{
    /// <summary><para>パラメータ設定ウィンドウ画面のサブクラス</para></summary>
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile
    {
        #region Methods
        #region DataSetStore

        /// <summary>
        /// XMLデータをDataSetに設定
        /// </summary>
        /// <param name="nodeList">項目設定ファイルから取得したノードリスト</param>
        /// <returns>bool 取込の成否</returns>
        public bool SetNodeListToDataSet(XmlNodeList nodeList)
        {
            // 宣言
            int signalLogicBoundary = 0;
            // These raw attribute strings are declared outside the node loop and are never reset
            // per node, so a node without VALUE, INIT_VALUE, SIGNAL_LOGIC_BOUNDARY or REFLECTION
            // keeps the previous node's text for them.
            string value = "";
            string initValue = "";
            string minValue = "";
            string maxValue = "";
            string IG_OnOff_boundary = "";
            string reflectionStr = "";
            // Result flag: true until a check fails. The early returns leave the data set
            // untouched, while the group failure only breaks the loop.
            bool xmlflg = true;

            // Scratch output for every double.TryParse below. It is only copied to the item when
            // the parse succeeds, so Org* fields keep their defaults for non-numeric text.
            double dValue = 0;

            // Items are collected here first, so a failing node that returns early leaves the
            // grid's existing rows in place.
            List<ParameterSettingDataSet.DataGridItem> itemList = new List<ParameterSettingDataSet.DataGridItem>();

            // DataSetを取得
            var parameterSettingDataSet = this.Data as ParameterSettingDataSet;

            // ファイル内の全てのノードについて繰り返し
            foreach (XmlNode node in nodeList)
            {
                #region XMLデータをDataSetに設定
                // DataSetに設定するデータ
                ParameterSettingDataSet.DataGridItem item = new ParameterSettingDataSet.DataGridItem();
                // Marks the item as being filled from the file. It is set back to false just
                // before the item is added to the list.
                item.ReadingFile = true;

                // ファイルの行から属性のコレクションを取得
                XmlAttributeCollection attributes = node.Attributes;

                // Sets ValueType first and the defaults Editable "0" and not read-only. Any
                // exception is swallowed, and the defaults are replaced if an EDITABLE attribute
                // follows in the loop.
                try
                {
                    item.ValueType = LanguageXmlSettings.getTranslatedValue(attributes[VALUE_TYPE]);
                    item.Editable = "0";
                    item.IsReadOnly = false;
                }
                catch
                {

                }

                // 全ての属性について繰り返し
                foreach (XmlAttribute attribute in attributes)
                {
                    // Dispatches on the attribute name. Names not listed here are ignored, and
                    // each value goes through LanguageXmlSettings.getTranslatedValue before use.
                    if (attribute.Name == PARAMETER_NO)
                    {
                        item.ParameterNo = LanguageXmlSettings.getTranslatedValue(attribute);
                        // Remembered so CheckCandidateElementCount can put the failing row's
                        // parameter number in its error dialog.
                        this.errParameterNo = item.ParameterNo;
                    }
                    else if (attribute.Name == DEVICE_NO)
                    {
                        item.DeviceNo = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == NAME)
                    {
                        item.Name = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == VALUE)
                    {
                        value = LanguageXmlSettings.getTranslatedValue(attribute);

                        // The numeric copy goes to OrgValue, while the text in value is what the
                        // candidate lookup and Value use later.
                        if (double.TryParse(value, out dValue))
                        {
                            item.OrgValue = dValue;
                        }
                    }
                    else if (attribute.Name == INIT_VALUE)
                    {
                        initValue = LanguageXmlSettings.getTranslatedValue(attribute);

                        if (double.TryParse(initValue, out dValue))
                        {
                            item.OrgInitValue = dValue;
                        }
                    }
                    else if (attribute.Name == UNIT)
                    {
                        // Unit and ViewUnit start out with the same text.
                        item.Unit = LanguageXmlSettings.getTranslatedValue(attribute);
                        item.ViewUnit = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == REF_UNIT)
                    {
                        item.RefUnit = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == PRECISION)
                    {
                        item.Precision = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == REF_PRECISION)
                    {
                        item.RefPrecision = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == VALUE_TYPE)
                    {
                        item.ValueType = LanguageXmlSettings.getTranslatedValue(attribute);

                    }
                    else if (attribute.Name == MIN_VALUE)
                    {
                        // MinValue keeps the raw text even when it is not a number. OrgMinValue is
                        // replaced only when the text parses.
                        minValue = LanguageXmlSettings.getTranslatedValue(attribute);

                        if (double.TryParse(minValue, out dValue))
                        {
                            item.OrgMinValue = dValue;
                        }
                        item.MinValue = minValue;
                    }
                    else if (attribute.Name == MAX_VALUE)
                    {
                        maxValue = LanguageXmlSettings.getTranslatedValue(attribute);

                        if (double.TryParse(maxValue, out dValue))
                        {
                            item.OrgMaxValue = dValue;
                        }
                        item.MaxValue = maxValue;
                    }
                    else if (attribute.Name == CANDIDATE)
                    {
                        item.Candidate = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == CANDIDATE_VALUE)
                    {
                        item.CandidateValue = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == SIGNAL_TYPE)
                    {
                        item.SignalType = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == SIGNAL_LOGIC_BOUNDARY)
                    {
                        IG_OnOff_boundary = LanguageXmlSettings.getTranslatedValue(attribute);

                        // Text that is not an integer falls back to a boundary of 50. When the
                        // attribute is missing entirely, the check after the candidate block sets
                        // 50.
                        if (Int32.TryParse(IG_OnOff_boundary, out signalLogicBoundary))
                        {
                            item.SignalLogicBoundary = signalLogicBoundary;
                        }
                        else
                        {
                            item.SignalLogicBoundary = 50;
                        }
                    }
                    else if (attribute.Name == START_POSISION)
                    {
                        // signalLogicBoundary is only reused here as a scratch output for the
                        // start and end positions.
                        if (Int32.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out signalLogicBoundary))
                        {
                            item.StartPos = signalLogicBoundary;
                        }
                    }
                    else if (attribute.Name == END_POSITION)
                    {
                        if (Int32.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out signalLogicBoundary))
                        {
                            item.EndPos = signalLogicBoundary;
                        }
                    }
                    else if (attribute.Name == HIDDEN)
                    {
                        item.Hidden = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == EDITABLE)
                    {
                        item.Editable = LanguageXmlSettings.getTranslatedValue(attribute);

                        // Both "1" and "2" make the row read-only. Any other text leaves
                        // IsReadOnly as it was, which is false from the defaults above.
                        switch (item.Editable)
                        {
                            case "0":
                                item.IsReadOnly = false;
                                break;
                            case "1":
                                item.IsReadOnly = true;
                                break;
                            case "2":
                                item.IsReadOnly = true;
                                break;
                        }
                    }
                    else if (attribute.Name == GROUP)
                    {
                        item.GroupAttr = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == GROUPS)
                    {
                        item.GroupsAttr = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == REFLECTION)
                    {
                        reflectionStr = LanguageXmlSettings.getTranslatedValue(attribute);
                        // A non-integer reflection, for example "abc", becomes Reflection -1.
                        // reflectionStr is also set to "-1" so the required-attribute check below
                        // still passes.
                        if (Int32.TryParse(reflectionStr, out signalLogicBoundary))
                        {
                            item.Reflection = signalLogicBoundary;
                        }
                        else
                        {
                            item.Reflection = -1;
                            reflectionStr = "-1";
                        }
                    }
                    else if (attribute.Name == INDEX_NO)
                    {
                        item.IndexNo = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                }
                #endregion

                #region 必須属性の確認
                // All of these must be non-empty. Otherwise a dialog is shown and false is
                // returned at once, so none of the items read so far reach the data set.
                if (string.IsNullOrEmpty(item.Name) ||
                    string.IsNullOrEmpty(item.ParameterNo) ||
                    string.IsNullOrEmpty(item.DeviceNo) ||
                    string.IsNullOrEmpty(item.ValueType) ||
                    string.IsNullOrEmpty(value) ||
                    string.IsNullOrEmpty(initValue) ||
                    string.IsNullOrEmpty(item.Hidden) ||
                    string.IsNullOrEmpty(item.GroupAttr) ||
                    string.IsNullOrEmpty(reflectionStr))
                {
                    // ファイルが破損している可能性があります。
                    System.Windows.MessageBox.Show(SETTING_FILE_NO_REQUIRED_ITEM_ERROR,
                        DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);

                    // 失敗表示。
                    xmlflg = false;

                    return xmlflg;
                }
                #endregion

                #region  「|」区切りのグループ属性を配列に格納
                // GROUPS, when present and non-empty, takes the place of GROUP as the source of
                // the group list.
                string xmlGroups = item.GroupAttr;
                if (!string.IsNullOrEmpty(item.GroupsAttr))
                {
                    xmlGroups = item.GroupsAttr;
                }
                List<int> groupList = null;
                // StringManipulations.ToIntValueList splits the text on '|' into integers. The
                // item gets the list only when this succeeds.
                if (StringManipulations.ToIntValueList(xmlGroups, out groupList, '|'))
                {
                    item.Group = groupList;
                }
                #endregion
                else
                {
                    // This is a break, not a return: the loop stops, the items read so far still
                    // replace the grid list, and the failure dialog is shown after the list is
                    // rebuilt.
                    xmlflg = false;
                    break;
                }

                #region 候補の有無で値を格納
                // A row with candidates stores captions instead of raw numbers. Both VALUE and
                // INIT_VALUE must be integers that match a candidate value, either directly or
                // after subtracting the boundary.
                if (!string.IsNullOrEmpty(item.Candidate))
                {
                    int valueint = 0;
                    int initvalueint = 0;

                    // Fails when CANDIDATE_VALUE is empty or the two lists differ in length. The
                    // helper shows its own dialog.
                    if (!CheckCandidateElementCount(item))
                    {
                        xmlflg = false;
                        return xmlflg;
                    }

                    // Builds CandidatePairDic, whose values are searched below to find a caption
                    // for each number.
                    item.MakeKeyAndValueDictionary();
                    if (Int32.TryParse(value, out valueint))
                    {
                        if (item.CandidatePairDic.ContainsValue(valueint))
                        {
                            // A direct match means positive logic: the caption for this number
                            // becomes the shown value.
                            item.SetCandidateCaption(valueint);
                        }
                        else if (string.IsNullOrEmpty(item.SignalType))
                        {
                            xmlflg = false;
                            return xmlflg;
                        }
                        else
                        {
                            // Negative logic: for example, VALUE 51 with boundary 50 gives 1. If 1
                            // is a candidate value, its caption is passed through
                            // GetCaptionWithNegativeLogic. Without a SIGNAL_TYPE no such fallback
                            // is tried and the load fails.
                            valueint -= item.SignalLogicBoundary;
                            if (item.CandidatePairDic.ContainsValue(valueint))
                            {
                                string valueString = string.Empty;
                                item.GetCandidateCaption(valueint, out valueString, string.Empty, 0);
                                item.Value = item.GetCaptionWithNegativeLogic(valueString);
                            }
                            else
                            {
                                xmlflg = false;
                                return xmlflg;
                            }
                        }
                    }
                    else
                    {
                        xmlflg = false;
                        return xmlflg;
                    }

                  // The initial value goes through the same direct-then-offset lookup as the value
                  // above. A direct match is stored as the plain caption.
                  if (Int32.TryParse(initValue, out initvalueint))
                    {
                        if (item.CandidatePairDic.ContainsValue(initvalueint))
                        {
                            string initValueString = string.Empty;
                            item.GetCandidateCaption(initvalueint, out initValueString, string.Empty, 0);
                            item.InitValue = initValueString;
                        }
                        else if (string.IsNullOrEmpty(item.SignalType))
                        {
                            xmlflg = false;
                            return xmlflg;
                        }
                        else
                        {
                           initvalueint -= item.SignalLogicBoundary;
                            if (item.CandidatePairDic.ContainsValue(initvalueint))
                            {
                                string initValueString = string.Empty;
                                item.GetCandidateCaption(initvalueint, out initValueString, string.Empty, 0);
                                item.InitValue = item.GetCaptionWithNegativeLogic(initValueString);
                            }
                            else
                            {
                                xmlflg = false;
                                return xmlflg;
                            }
                        }
                    }
                    else
                    {
                        xmlflg = false;
                        return xmlflg;
                    }

                }
                else
                {
                    // Without candidates the value stays as the raw text. The initial value is
                    // reformatted to the row's precision.
                    item.Value = value;
                    // The initial value must be numeric here. A non-numeric INIT_VALUE throws
                    // FormatException out of this method.
                    double initValueDouble = double.Parse(initValue);
                    if (string.IsNullOrEmpty(item.Precision))
                    {
                        // Missing precision defaults to "1", which becomes the format "0" below
                        // and rounds the initial value to a whole number, so 2.34 gives "2".
                        item.Precision = "1";
                    }
                    else
                    {
                        // Only checks that Precision is numeric. Text that is not a number throws
                        // FormatException.
                        double.Parse(item.Precision);
                    }
                    // Turns the precision into a format string by replacing each '1' with '0'. For
                    // example, precision "0.1" gives "0.0", so an initial value of 2.34 is shown
                    // as "2.3".
                    string initValueFormat = item.Precision.Replace("1", "0");
                    item.InitValue = initValueDouble.ToString(initValueFormat);
                }
                #endregion

                // With no boundary attribute the boundary is set to 50 and SignalLogic is not
                // touched. Otherwise a trailing "*" on the shown value means negative logic. An
                // empty Value would make Substring throw here.
                if (string.IsNullOrEmpty(IG_OnOff_boundary))
                {
                    item.SignalLogicBoundary = 50;
                }
                else if (item.Value.Substring(item.Value.Length - 1, 1) == "*")
                {
                    item.SignalLogic = false;
                }
                else
                {
                    item.SignalLogic = true;
                }


                // Only when RefPrecision is exactly the empty string: min and max are divided by
                // the precision step. Precision "0.1" and min 10 give 100, and unparsable
                // precision divides by 1.
                if (item.RefPrecision == "")
                {
                    double sValue = 1;
                    if (!double.TryParse(item.Precision, out sValue))
                    {
                        sValue = 1;
                    }
                    // OrgValue and OrgInitValue are not scaled in this overload, only the limits.
                    double clcValue = item.OrgMinValue / sValue;
                    item.OrgMinValue = clcValue;
                    clcValue = item.OrgMaxValue / sValue;
                    item.OrgMaxValue = clcValue;
                }

                item.ReadingFile = false;

                itemList.Add(item);
            }

            // The old rows are dropped only now, after every node was read or the loop stopped at
            // a bad group list.
            parameterSettingDataSet.ClearDataGridItemList();
            // Each item gets the window's change, out-of-range and bad-input handlers before it is
            // added as a grid row.
            foreach (ParameterSettingDataSet.DataGridItem item in itemList)
            {
                // 「多数項目」列の値が変更されたときのイベントを設定
                item.InputValueChanged += multiEdit_InputValueChangedHandler;

                // 推進種別が変更されたときのイベントを設定
                item.MotorTypeChanged += motorTypeChangedHandler;

                // 「多数項目」列の値が許容範囲外のときのイベントを設定
                item.InputOutOfValue += multiEdit_InputOutOfValueChangedHandler;
                // 「多数項目」列に不正な値が入力されたときのイベントを設定
                item.InputInaccurateValue += multiEdit_InputInaccurateValueHandler;

                // DataGridの行(DataGridItem)を追加
                parameterSettingDataSet.AddDataGridItem(item);
            }

            // The grid is refreshed and the file name is added to the title only on success. A
            // group failure instead shows the illegal-item dialog, with the partial list already
            // in the data set.
            if (xmlflg)
            {
                setDataGrid(true);
                this.Title = WINDOW_TITLE + this.fileName;

            }
            else
            {
                System.Windows.MessageBox.Show(SETTING_FILE_ILLEGAL_ITEM_ERROR,
                        DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }

            // An empty node list still reaches this point with no dialog, but returns false
            // because nothing was loaded.
            if (itemList.Count == 0)
            {
                xmlflg = false;
            }
            // Cleared here on normal exit. The required-attribute return above leaves it set to
            // the last parameter number read.
            this.errParameterNo = "";
            return xmlflg;
        }

        /// <summary>
        /// check to see if the candidate and candidate valus align with each other
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool CheckCandidateElementCount(ParameterSettingDataSet.DataGridItem item)
        {
            // Run before CandidatePairDic is built. A row with captions but no numeric list cannot
            // be mapped, so a dialog naming errParameterNo is shown.
            if (string.IsNullOrEmpty(item.CandidateValue))
            {
                // ファイルが破損している可能性があります。
                System.Windows.MessageBox.Show(SETTING_FILE_ILLEGAL_ITEM_ERROR + "\n\r" +
                        "\n\r\tParameter No = " + this.errParameterNo,
                        DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                this.errParameterNo = "";
                return false;
            }

            // Split keeps empty entries, so "OFF|ON|" counts as three captions. Against "0|1" the
            // counts 3 and 2 differ and the check fails.
            string[] candidate = item.Candidate.Split('|');
            string[] candidateValue = item.CandidateValue.Split('|');

            if (candidate.Length != candidateValue.Length)
            {
                // ファイルが破損している可能性があります。
                System.Windows.MessageBox.Show(SETTING_FILE_ILLEGAL_ITEM_ERROR + "\n\r" +
                        "\n\r\tParameter No = " + this.errParameterNo,
                        DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                this.errParameterNo = "";
                return false;
            }

            // Equal counts pass even if some values are not integers. Those entries are simply
            // left out of the later dictionary.
            return true;
        }

        /// <summary>
        /// Reads data from xml file by nodes
        /// </summary>
        /// <param name="nodeList"></param>
        /// <param name="fileVersion"></param>
        /// <param name="isCompare"></param>
        /// <returns></returns>
        public bool SetNodeListToDataSet(XmlNodeList nodeList, string fileVersion, bool isCompare = false)
        {
            // 宣言
            int signalLogicBoundary = 0;
            // Same per-node working state as the first overload. These strings are likewise not
            // reset between nodes.
            string value = "";
            string initValue = "";
            string minValue = "";
            string maxValue = "";
            string IG_OnOff_boundary = "";
            string reflectionStr = "";
            bool xmlflg = true;

            double dValue = 0;

            // preStr holds the PRECISION text when the node also has REF_PRECISION, so the
            // precision is assigned only after the group list is parsed. refPrecision is read
            // before the attribute loop.
            string preStr = "";
            string refPrecision = "";

            List<ParameterSettingDataSet.DataGridItem> itemList = new List<ParameterSettingDataSet.DataGridItem>();

            // DataSetを取得
            var parameterSettingDataSet = this.Data as ParameterSettingDataSet;

            // ファイル内の全てのノードについて繰り返し
            foreach (XmlNode node in nodeList)
            {
                #region XMLデータをDataSetに設定
                // DataSetに設定するデータ
                ParameterSettingDataSet.DataGridItem item = new ParameterSettingDataSet.DataGridItem();
                // Marks the item as being filled from the file. It is set back to false just
                // before the item is added to the list.
                item.ReadingFile = true;

                // ファイルの行から属性のコレクションを取得
                XmlAttributeCollection attributes = node.Attributes;

                // Sets ValueType first and the defaults Editable "0" and not read-only. Any
                // exception is swallowed, and EDITABLE in the loop replaces the defaults.
                try
                {
                    item.ValueType = LanguageXmlSettings.getTranslatedValue(attributes[VALUE_TYPE]);
                    item.Editable = "0";
                    item.IsReadOnly = false;
                }
                catch
                {

                }

                preStr = "";
                // REF_PRECISION is looked up by name before the loop, so the PRECISION branch
                // knows about it whatever the attribute order in the node is.
                refPrecision = LanguageXmlSettings.getTranslatedValue(attributes[REF_PRECISION]);

                // 全ての属性について繰り返し
                foreach (XmlAttribute attribute in attributes)
                {
                    // Dispatches on the attribute name, just as in the first overload. Unknown
                    // names are ignored.
                    if (attribute.Name == PARAMETER_NO)
                    {
                        item.ParameterNo = LanguageXmlSettings.getTranslatedValue(attribute);
                        this.errParameterNo = item.ParameterNo;
                    }
                    else if (attribute.Name == DEVICE_NO)
                    {
                        item.DeviceNo = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == NAME)
                    {
                        item.Name = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == VALUE)
                    {
                        value = LanguageXmlSettings.getTranslatedValue(attribute);

                        if (double.TryParse(value, out dValue))
                        {
                            item.OrgValue = dValue;
                        }
                    }
                    else if (attribute.Name == INIT_VALUE)
                    {
                        initValue = LanguageXmlSettings.getTranslatedValue(attribute);

                        if (double.TryParse(initValue, out dValue))
                        {
                            item.OrgInitValue = dValue;
                        }
                    }
                    else if (attribute.Name == UNIT)
                    {
                        item.Unit = LanguageXmlSettings.getTranslatedValue(attribute);
                        item.ViewUnit = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == REF_UNIT)
                    {
                        item.RefUnit = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == PRECISION)
                    {
                        // Either way Precision ends up with the PRECISION text. With a
                        // REF_PRECISION present it is only held in preStr for now.
                        if (string.IsNullOrEmpty(refPrecision))
                        {
                            item.Precision = LanguageXmlSettings.getTranslatedValue(attribute);
                        }
                        else
                        {
                            preStr = LanguageXmlSettings.getTranslatedValue(attribute);
                        }
                    }
                    else if (attribute.Name == REF_PRECISION)
                    {
                        item.RefPrecision = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == VALUE_TYPE)
                    {
                        item.ValueType = LanguageXmlSettings.getTranslatedValue(attribute);

                    }
                    else if (attribute.Name == MIN_VALUE)
                    {
                        minValue = LanguageXmlSettings.getTranslatedValue(attribute);

                        // MinValue keeps the raw text. OrgMinValue is replaced only when the text
                        // parses, and the version step below may rescale it.
                        if (double.TryParse(minValue, out dValue))
                        {
                            item.OrgMinValue = dValue;
                        }
                        item.MinValue = minValue;
                    }
                    else if (attribute.Name == MAX_VALUE)
                    {
                        maxValue = LanguageXmlSettings.getTranslatedValue(attribute);

                        if (double.TryParse(maxValue, out dValue))
                        {
                            item.OrgMaxValue = dValue;
                        }
                        item.MaxValue = maxValue;
                    }
                    else if (attribute.Name == CANDIDATE)
                    {
                        item.Candidate = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == CANDIDATE_VALUE)
                    {
                        item.CandidateValue = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == SIGNAL_TYPE)
                    {
                        item.SignalType = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == SIGNAL_LOGIC_BOUNDARY)
                    {
                        IG_OnOff_boundary = LanguageXmlSettings.getTranslatedValue(attribute);

                        // Text that is not an integer falls back to a boundary of 50. A missing
                        // attribute is handled after the candidate block.
                        if (Int32.TryParse(IG_OnOff_boundary, out signalLogicBoundary))
                        {
                            item.SignalLogicBoundary = signalLogicBoundary;
                        }
                        else
                        {
                            item.SignalLogicBoundary = 50;
                        }
                    }
                    else if (attribute.Name == START_POSISION)
                    {
                        if (Int32.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out signalLogicBoundary))
                        {
                            item.StartPos = signalLogicBoundary;
                        }
                    }
                    else if (attribute.Name == END_POSITION)
                    {
                        if (Int32.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out signalLogicBoundary))
                        {
                            item.EndPos = signalLogicBoundary;
                        }
                    }
                    else if (attribute.Name == HIDDEN)
                    {
                        item.Hidden = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == EDITABLE)
                    {
                        item.Editable = LanguageXmlSettings.getTranslatedValue(attribute);

                        // Both "1" and "2" make the row read-only. Other text leaves the default
                        // set before the loop.
                        switch (item.Editable)
                        {
                            case "0":
                                item.IsReadOnly = false;
                                break;
                            case "1":
                                item.IsReadOnly = true;
                                break;
                            case "2":
                                item.IsReadOnly = true;
                                break;
                        }
                    }
                    else if (attribute.Name == GROUP)
                    {
                        item.GroupAttr = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == GROUPS)
                    {
                        item.GroupsAttr = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                    else if (attribute.Name == REFLECTION)
                    {
                        reflectionStr = LanguageXmlSettings.getTranslatedValue(attribute);
                        // A non-integer reflection becomes -1, and reflectionStr is set to "-1" so
                        // the required check still passes.
                        if (Int32.TryParse(reflectionStr, out signalLogicBoundary))
                        {
                            item.Reflection = signalLogicBoundary;
                        }
                        else
                        {
                            item.Reflection = -1;
                            reflectionStr = "-1";
                        }
                    }
                    else if (attribute.Name == INDEX_NO)
                    {
                        item.IndexNo = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                }
                #endregion

                #region 必須属性の確認
                // All of these must be non-empty. Failing shows a dialog, clears errParameterNo
                // and returns before the data set is changed.
                if (string.IsNullOrEmpty(item.Name) ||
                    string.IsNullOrEmpty(item.ParameterNo) ||
                    string.IsNullOrEmpty(item.DeviceNo) ||
                    string.IsNullOrEmpty(item.ValueType) ||
                    string.IsNullOrEmpty(value) ||
                    string.IsNullOrEmpty(initValue) ||
                    string.IsNullOrEmpty(item.Hidden) ||
                    string.IsNullOrEmpty(item.GroupAttr) ||
                    string.IsNullOrEmpty(reflectionStr))
                {
                    // ファイルが破損している可能性があります。
                    System.Windows.MessageBox.Show(SETTING_FILE_NO_REQUIRED_ITEM_ERROR,
                        DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);

                    this.errParameterNo = "";

                    // 失敗表示。
                    xmlflg = false;

                    return xmlflg;
                }
                #endregion

                #region  「|」区切りのグループ属性を配列に格納
                // GROUPS overrides GROUP when non-empty. The text is split on '|' into integers.
                string xmlGroups = item.GroupAttr;
                if (!string.IsNullOrEmpty(item.GroupsAttr))
                {
                    xmlGroups = item.GroupsAttr;
                }
                List<int> groupList = null;
                if (StringManipulations.ToIntValueList(xmlGroups, out groupList, '|'))
                {
                    item.Group = groupList;
                }
                #endregion
                else
                {
                    // Stops reading but still rebuilds the grid from the items read so far. The
                    // read-error dialog follows.
                    xmlflg = false;
                    break;
                }

                // Applies the deferred PRECISION text, now that the group list has parsed.
                if (!string.IsNullOrEmpty(preStr))
                {
                    item.Precision = preStr;
                }

                #region 候補の有無で値を格納
                if (!string.IsNullOrEmpty(item.Candidate))
                {
                    // The same count check as CheckCandidateElementCount, done inline. Each
                    // failure shows a dialog naming errParameterNo and returns false.
                    if (string.IsNullOrEmpty(item.CandidateValue))
                    {
                        // ファイルが破損している可能性があります。
                        System.Windows.MessageBox.Show(SETTING_FILE_ILLEGAL_ITEM_ERROR + "\n\r" +
                                "\n\r\tParameter No = " + this.errParameterNo,
                                DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        this.errParameterNo = "";

                        // 失敗表示。
                        xmlflg = false;

                        return xmlflg;
                    }

                    string[] candidate = item.Candidate.Split('|');
                    string[] candidateValue = item.CandidateValue.Split('|');

                    if (candidate.Length != candidateValue.Length)
                    {
                        // ファイルが破損している可能性があります。
                        System.Windows.MessageBox.Show(SETTING_FILE_ILLEGAL_ITEM_ERROR + "\n\r" +
                                "\n\r\tParameter No = " + this.errParameterNo,
                                DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        this.errParameterNo = "";

                        // 失敗表示。
                        xmlflg = false;

                        return xmlflg;
                    }

                    // Fills CandidatePairDic with caption to number pairs at matching positions.
                    // Entries whose value is not an integer are left out.
                    for (int i = 0; i < candidate.Length; i++)
                    {
                        int valueInt = 0;

                        if (Int32.TryParse(candidateValue[i], out valueInt))
                        {
                            item.CandidatePairDic.Add(candidate[i], valueInt);
                        }
                    }

                    // The match is done on the text, not the number, so "01" does not match "1".
                    // With captions "OFF|ON" and values "0|1", a VALUE of "1" is shown as "ON".
                    int valueIndex = Array.IndexOf(candidateValue, value);
                    if (valueIndex >= 0)
                    {
                        item.Value = candidate[valueIndex];
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(item.SignalType))
                        {
                            xmlflg = false;
                            return xmlflg;
                        }

                        int valueint = 0;

                        // A VALUE that is not an integer parses as 0 here. For example, 51 with
                        // boundary 50 gives "1", shown as "ON*" with SignalLogic false.
                        Int32.TryParse(value, out valueint);
                        valueint -= item.SignalLogicBoundary;

                        valueIndex = Array.IndexOf(candidateValue, valueint.ToString());
                        if (valueIndex >= 0)
                        {
                            item.Value = candidate[valueIndex] + "*";
                            item.SignalLogic = false;
                        }
                        else
                        {
                            xmlflg = false;
                            return xmlflg;
                        }
                    }

                    // The initial value goes through the same text match and the same
                    // negative-logic fallback as the value, including the "*" suffix.
                    valueIndex = Array.IndexOf(candidateValue, initValue);
                    if (valueIndex >= 0)
                    {
                        item.InitValue = candidate[valueIndex];
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(item.SignalType))
                        {
                            xmlflg = false;
                            return xmlflg;
                        }

                        int initValueint = 0;

                        Int32.TryParse(initValue, out initValueint);
                        initValueint -= item.SignalLogicBoundary;

                        valueIndex = Array.IndexOf(candidateValue, initValueint.ToString());
                        if (valueIndex >= 0)
                        {
                            item.InitValue = candidate[valueIndex] + "*";
                            item.SignalLogic = false;
                        }
                        else
                        {
                            xmlflg = false;
                            return xmlflg;
                        }
                    }
                }
                else
                {
                    // Without candidates both strings are stored raw. Formatting is left to
                    // UpdateFormatOfValues when the list is rebuilt.
                    item.Value = value;
                    item.InitValue = initValue;
                }
                #endregion

                // A missing boundary becomes 50. Otherwise the trailing "*" added above decides
                // SignalLogic, and an empty Value would make Substring throw.
                if (string.IsNullOrEmpty(IG_OnOff_boundary))
                {
                    item.SignalLogicBoundary = 50;
                }
                else if (item.Value.Substring(item.Value.Length - 1, 1) == "*")
                {
                    item.SignalLogic = false;
                }
                else
                {
                    item.SignalLogic = true;
                }

                // 有効チェック
                if (SoftManage.VersionCheck(fileVersion, FILE_VERSION_2) == 1
                    && item.RefPrecision != "")
                {
                    // Finds the node whose first PARAMETER_NO attribute equals RefPrecision and
                    // uses its VALUE as the divisor. If no node matches, the divisor stays 1 and
                    // the values are only rewritten as number text.
                    int matchPreFlg = 0;
                    double preValue = 1;
                    foreach (XmlNode rNode in nodeList)
                    {
                        XmlAttributeCollection rAttributes = rNode.Attributes;

                        foreach (XmlAttribute rAttribute in rAttributes)
                        {
                            if (rAttribute.Name == PARAMETER_NO)
                            {
                                if (LanguageXmlSettings.getTranslatedValue(rAttribute) != item.RefPrecision)
                                {
                                    matchPreFlg = 0;
                                    break;
                                }

                                matchPreFlg = 1;
                                break;
                            }
                        }

                        if (matchPreFlg == 1)
                        {
                            // The referenced row's VALUE must be numeric. Otherwise Double.Parse
                            // throws out of this method.
                            preValue = Double.Parse(LanguageXmlSettings.getTranslatedValue(rAttributes[VALUE]));
                            break;
                        }
                    }

                    // The value, its limits and the initial value are all divided and written back
                    // as text. For example, a referenced value of 10 and an OrgValue of 250 give
                    // Value "25".
                    double clcValue = item.OrgValue / preValue;
                    item.OrgValue = clcValue;
                    item.Value = clcValue.ToString();

                    clcValue = item.OrgMinValue / preValue;
                    item.OrgMinValue = clcValue;
                    item.MinValue = clcValue.ToString();

                    clcValue = item.OrgMaxValue / preValue;
                    item.OrgMaxValue = clcValue;
                    item.MaxValue = clcValue.ToString();

                    clcValue = item.OrgInitValue / preValue;
                    item.OrgInitValue = clcValue;
                    item.InitValue = clcValue.ToString();
                }

                // Passes the row, its current Value, its candidate captions split on '|', its
                // start and end positions and the file version to FileVersion3.
                FileVersion3(item, item.Value, item.Candidate.Split('|'), item.StartPos, item.EndPos, fileVersion);

                item.ReadingFile = false;

                itemList.Add(item);
            }

            // DataSetから、DataGridItemのリストを削除
            parameterSettingDataSet = this.Data as ParameterSettingDataSet;

            // As in the first overload, the old rows are replaced only after the loop. Each item
            // gets its handlers before being added.
            parameterSettingDataSet.ClearDataGridItemList();
            foreach (ParameterSettingDataSet.DataGridItem item in itemList)
            {
                // 「多数項目」列の値が変更されたときのイベントを設定
                item.InputValueChanged += multiEdit_InputValueChangedHandler;

                // 推進種別が変更されたときのイベントを設定
                item.MotorTypeChanged += motorTypeChangedHandler;

                // 「多数項目」列の値が許容範囲外のときのイベントを設定
                item.InputOutOfValue += multiEdit_InputOutOfValueChangedHandler;
                // 「多数項目」列に不正な値が入力されたときのイベントを設定
                item.InputInaccurateValue += multiEdit_InputInaccurateValueHandler;

                // Formats the row's values after the handlers are attached and before the row
                // enters the data set.
                item.UpdateFormatOfValues();

                // DataGridの行(DataGridItem)を追加
                parameterSettingDataSet.AddDataGridItem(item);
            }

            // A compare load fills the grid but leaves global settings alone. Otherwise
            // setGlobalVariableSettings runs once for every row now in the list.
            if (!isCompare)
            {
                foreach (ParameterSettingDataSet.DataGridItem item in parameterSettingDataSet.DataGridItemList)
                {
                    setGlobalVariableSettings(item, true);
                }
            }

            // On success the grid is refreshed and the file name is added to the title. A stopped
            // loop shows the XML read error over the partial list.
            if (xmlflg)
            {
                setDataGrid(true);
                this.Title = WINDOW_TITLE + this.fileName;

            }
            else
            {
                System.Windows.MessageBox.Show(ERROR_READ_XML,
                        DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }

            // An empty node list returns false without a dialog.
            if (itemList.Count == 0)
            {
                xmlflg = false;
            }
            // Cleared on the normal exit so a later error dialog does not show a stale parameter
            // number.
            this.errParameterNo = "";
            return xmlflg;
        }
        #endregion
        /// <summary>
        /// 変数設定
        /// </summary>
        /// <param name="item"></param>
        public void setVariableSettings(ParameterSettingDataSet.DataGridItem item, bool globalUpdateFlag = true)
        {
            // Any exception while updating is swallowed, so a row with a null ParameterNo or
            // Candidate leaves the settings unchanged.
            try
            {
                // P161 rows change globals only when globalUpdateFlag is set. StartPos 2 and 3
                // select which global key is updated.
                if (item.ParameterNo.Equals("P161"))
                {
                    if (globalUpdateFlag)
                    {
                        if (item.StartPos == 2)
                        {
                            // Backward Compatibility of 分子ロジック
                            if (this.global.GetValue(GlobalVariableSet.GlobalKeys.INFO_ENABLE_ON_OFF) as string != item.Value)
                            {
                                // Stores the caption and, below, its position in the candidate
                                // list. For example, captions "OFF|ON" and Value "ON" store "1". A
                                // duplicate caption leaves the last index, and no match leaves the
                                // old index.
                                this.global.SetValue(GlobalVariableSet.GlobalKeys.INFO_ENABLE_ON_OFF, item.Value);

                                var info = item.Candidate.Split('|');
                                for (int i = 0; i < info.Length; i++)
                                {
                                    if (info[i] == item.Value)
                                    {
                                        this.global.SetValue(GlobalVariableSet.GlobalKeys.INFO_ENABLE_ON_OFF_NUM, i.ToString());
                                    }
                                }
                            }
                            // Runs on every StartPos 2 update, whether or not the global value
                            // changed.
                            updateRefParams("P161");
                        }
                        else if (item.StartPos == 3)
                        {
                            // Backward Compatibility of 分子初期状態
                            if (globalUpdateFlag && this.global.GetValue(GlobalVariableSet.GlobalKeys.INFO_INIT_ON_OFF) as string != item.Value)
                            {
                                // Stored only when the new caption differs from the current global
                                // text.
                                this.global.SetValue(GlobalVariableSet.GlobalKeys.INFO_INIT_ON_OFF, item.Value);
                            }
                            // Refreshes the rows that depend on P161, as the StartPos 2 case does.
                            updateRefParams("P161");
                        }
                    }
                }
                // 適用範囲位置粗調:P160
                else if (item.ParameterNo.Equals(RANGE_PRECISION) && item.StartPos == 1)
                {
                    // This branch does not check globalUpdateFlag. It passes the row's current
                    // Value with the flag true.
                    updateRefParams(RANGE_PRECISION, item.Value, true);
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}

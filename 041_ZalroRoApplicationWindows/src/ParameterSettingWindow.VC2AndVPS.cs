/*
 * Loads parameter values from comma-separated files into the window's ParameterSettingDataSet and
 * supplies the helpers that compare, save and show those values. checkFileType tells the two file
 * layouts apart by their DEF rows. setVCIIData builds a new DataGridItemList from 11-field rows,
 * taking candidates, limits, names and units from matching items already in the list and splitting
 * bit-field parameters into one row per field. readVPSData first loads the standard parameter
 * definition chosen by the file's extension and then writes values onto the existing items in
 * place, using a cursor that expects file order to match list order. Both readers keep the
 * parameter being processed in errParameterNo, clear it on exit, and turn any exception into a
 * false result.
 */
using ZalroRo.Application.Data;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace ZalroRo.Application.Windows
{
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile
    {
        /// <summary>
        /// Reads an 11-field DEF file at path and rebuilds DataGridItemList from it. The current
        /// list is used only as a source of metadata (candidates, bit positions, limits, units,
        /// names). The new items go into a separate list, and the data set is cleared and refilled
        /// only after the whole file has been read. Returns true on success. Any exception returns
        /// false and, if it happens before the final swap, leaves the current list untouched.
        /// </summary>
        private bool setVCIIData(string path)
        {
            // Changed only by the outer catch. Rows that don't fit the layout are skipped without
            // affecting the result.
            bool isResult = true;

            // The items already loaded are searched for every file row. They are replaced only at
            // the end of the method, so each lookup sees the old list and not the rows built so
            // far.
            ParameterSettingDataSet DataSet = this.Data as ParameterSettingDataSet;
            // Collects one item per ordinary DEF row, or one item per bit field for bit-field
            // parameters. It becomes the new DataGridItemList.
            List<ParameterSettingDataSet.DataGridItem> DataItems
                = new List<ParameterSettingDataSet.DataGridItem>();

            string[] dataArray;

            // 1行毎に読み出し
            string sParameterNo = "";
            string sDeviceNo = "";
            string sUnit = "";
            string sCandidate = "";
            string sMinValue = "";
            string sName = "";
            string sHidden = "";
            string sGroup = "";
            string sReflection = "";
            // Holds column 7, the file's initial value. For a parameter already in the list it is
            // later overwritten with that item's InitValue, after the bit-field slices have been
            // cut from the file's own text.
            string sFileMinValue = "";

            try
            {
                // Encoding.Default is the same encoding checkFileType and readVPSData use, so all
                // three readers decode a file the same way.
                using (StreamReader sr = new StreamReader(path, Encoding.Default))
                {
                    string strLine;

                    while ((strLine = sr.ReadLine()) != null)
                    {

                        dataArray = strLine.Split(',');
                        // Only rows that split into exactly 11 fields are read. Rows of any other
                        // width, such as the 9-field rows checkFileType looks for, are skipped
                        // without comment.
                        if (dataArray.GetLength(0) == 11)
                        {
                            if (dataArray[0] == "DEF")
                            {
                                // Column layout: 1 parameter number, 2 device number, 3 unit spec,
                                // 4 candidate list, 5 the stored value (kept in sMinValue), 6
                                // name, 7 initial value, 8 hidden flag, 9 group, 10 reflection.
                                sParameterNo = dataArray[1];
                                sDeviceNo = dataArray[2];
                                sUnit = dataArray[3];
                                sCandidate = dataArray[4];
                                sMinValue = dataArray[5];
                                sName = dataArray[6];
                                sFileMinValue = dataArray[7];
                                sHidden = dataArray[8];
                                sGroup = dataArray[9];
                                sReflection = dataArray[10];

                                ParameterSettingDataSet.DataGridItem DataItem
                                    = new ParameterSettingDataSet.DataGridItem();

                                // Every text property starts empty so that a row with no match in
                                // the current list still produces a complete item with blank
                                // candidates and limits.
                                DataItem.ParameterNo = "";
                                DataItem.DeviceNo = "";
                                DataItem.Unit = "";
                                DataItem.RefUnit = "";
                                DataItem.Precision = "";
                                DataItem.RefPrecision = "";
                                DataItem.Candidate = "";
                                DataItem.MinValue = "";
                                DataItem.MaxValue = "";
                                DataItem.Value = null;
                                DataItem.Name = "";
                                DataItem.InitValue = "";
                                DataItem.Hidden = "";
                                DataItem.Group = null;
                                DataItem.Reflection = -1;
                                DataItem.SignalLogicBoundary = 50;

                                DataItem.ParameterNo = sParameterNo;
                                DataItem.DeviceNo = sDeviceNo;
                                // Records the parameter in progress so it can be reported if a
                                // later step throws. It is reset to empty when the method ends.
                                errParameterNo = DataItem.ParameterNo;

                                // These seven lists run in parallel, one entry per bit field found
                                // for this parameter. They stay empty for ordinary parameters, and
                                // that emptiness is what later picks the single-item path.
                                List<string> minValueFileItems = new List<string>();
                                List<string> valueFileItems = new List<string>();
                                List<int> startPosItems = new List<int>();
                                List<int> endPosItems = new List<int>();
                                List<string> candidateItems = new List<string>();
                                List<string> candidateValueItems = new List<string>();
                                List<string> nameItems = new List<string>();

                                // Counts the items passed in DataGridItemList. When the match is
                                // found, i is the index of the first item with this ParameterNo,
                                // which is where the bit-field scan starts.
                                int i = 0;
                                string dataGridItemListValue = "";
                                string datgGridItem = "";

                                // 既に読み込んで設定された値があれば取得
                                foreach (var DataGridItem in DataSet.DataGridItemList)
                                {
                                    // Only the first item with this ParameterNo is used. The loop
                                    // breaks after handling it, so later duplicates in the list
                                    // are reached only through the bit-field scan.
                                    if (DataGridItem.ParameterNo == sParameterNo)
                                    {
                                        dataGridItemListValue = DataGridItem.Value;
                                        // For P001 the file's text is turned into a label from the
                                        // existing Candidate list. For example, with file
                                        // candidates "A|B|C", value "B" and existing candidates
                                        // "X|Y|Z": "B" is not among X|Y|Z, it sits at position 1
                                        // of the file list, so the value becomes "Y".
                                        if (sParameterNo == "P001")
                                        {
                                            int candidateIndex = -1;
                                            var DataGridCandidate = DataGridItem.Candidate.Split('|');
                                            var sValueFile = sCandidate.Split('|');

                                            // First tries to find the value directly among the
                                            // existing labels. If it is there, it keeps its own
                                            // position and maps to itself.
                                            for (int s1 = 0; s1 < DataGridCandidate.Length; s1++)
                                            {
                                                if (DataGridCandidate[s1] == sMinValue)
                                                {
                                                    candidateIndex = s1;
                                                    break;
                                                }
                                            }

                                            // If the value appears in neither list, the position
                                            // stays 0, so the first existing label is chosen.
                                            if (candidateIndex == -1)
                                            {
                                                candidateIndex = 0;
                                                for (int s1 = 0; s1 < sValueFile.Length; s1++)
                                                {
                                                    if (sValueFile[s1] == sMinValue)
                                                    {
                                                        candidateIndex = s1;
                                                        break;
                                                    }
                                                }
                                            }

                                            // Guards against the file list being longer than the
                                            // existing one. A position past the end leaves the
                                            // value as read.
                                            if (candidateIndex < DataGridCandidate.Length)
                                            {
                                                sMinValue = DataGridCandidate[candidateIndex];
                                            }
                                        }
                                        else
                                        {
                                            // Candidateの値がCandidateValueより大きい項目であればセットできない為補完
                                            if (DataGridItem.StartPos == 0 && DataGridItem.EndPos == 0)
                                            {
                                                // Only non-bit-field items reach this point. The
                                                // file's own candidate list (column 4) decides how
                                                // the stored value is interpreted.
                                                var sValueFile = sCandidate.Split('|');

                                                // With two or more file candidates the stored value
                                                // is a label from that list, and its position links
                                                // it to the existing candidates.
                                                if (sValueFile.Length >= 2)
                                                {
                                                    var DataGridCandidate = DataGridItem.Candidate.Split('|');
                                                    var DataGridCandidateValue = DataGridItem.CandidateValue.Split('|');
                                                    int candidateIndex = -1;

                                                    // The existing item has real candidate values, so
                                                    // the label at the same position in the existing
                                                    // Candidate list is used. For example, file
                                                    // "Off|On", value "On" and existing
                                                    // "Disabled|Enabled" give "Enabled".
                                                    if (DataGridCandidateValue.Length >= 2)
                                                    {
                                                        candidateIndex = -1;
                                                        for (int s1 = 0; s1 < sValueFile.Length; s1++)
                                                        {
                                                            if (sValueFile[s1] == sMinValue)
                                                            {
                                                                candidateIndex = s1;
                                                                break;
                                                            }
                                                        }

                                                        if (candidateIndex < DataGridCandidate.Length)
                                                        {
                                                            if (candidateIndex != -1)
                                                            {
                                                                sMinValue = DataGridCandidate[candidateIndex];
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The existing item has no usable candidate values,
                                                        // so the position itself becomes the value. For
                                                        // example, file "Off|On" with value "On" gives "1".
                                                        // An unmatched value is kept as read.
                                                        candidateIndex = -1;
                                                        for (int s1 = 0; s1 < sValueFile.Length; s1++)
                                                        {
                                                            if (sValueFile[s1] == sMinValue)
                                                            {
                                                                candidateIndex = s1;
                                                                break;
                                                            }
                                                        }

                                                        if (candidateIndex != -1)
                                                        {
                                                            sMinValue = candidateIndex.ToString();
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The file gives no candidate list, so the stored
                                                    // value is a raw candidate value. It is looked up in
                                                    // the existing CandidateValue list and replaced by
                                                    // the label at the same position.
                                                    var DataGridCandidate = DataGridItem.Candidate.Split('|');
                                                    var DataGridCandidateValue = DataGridItem.CandidateValue.Split('|');
                                                    int candidateIndex = -1;

                                                    if (DataGridCandidateValue.Length >= 2)
                                                    {
                                                        candidateIndex = -1;
                                                        for (int s1 = 0; s1 < DataGridCandidateValue.Length; s1++)
                                                        {
                                                            // For example, CandidateValue "0|1|2" with Candidate
                                                            // "Low|Mid|High" and a stored value of "2" gives
                                                            // "High".
                                                            if (DataGridCandidateValue[s1] == sMinValue)
                                                            {
                                                                candidateIndex = s1;
                                                                break;
                                                            }
                                                        }

                                                        if (candidateIndex < DataGridCandidate.Length && candidateIndex != -1)
                                                        {
                                                            sMinValue = DataGridCandidate[candidateIndex];
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // The type and candidate definitions always come from the
                                        // existing item, never from the file's row.
                                        DataItem.ValueType = DataGridItem.ValueType;
                                        DataItem.Candidate = DataGridItem.Candidate;
                                        DataItem.CandidateValue = DataGridItem.CandidateValue;

                                        // An item with both StartPos and EndPos non-zero marks a
                                        // bit-field parameter, whose single stored value holds
                                        // several fields as a string of digits.
                                        if (DataGridItem.StartPos != 0 && DataGridItem.EndPos != 0)
                                        {
                                            // Pads with leading zeros to eight characters so that
                                            // positions counted from the right line up. For
                                            // example, "101" becomes "00000101". A value that is
                                            // already eight characters or longer is left unpadded.
                                            if (sMinValue.Length < 8)
                                            {
                                                string adMinValue = "";

                                                for (int j = 0; j < 8 - sMinValue.Length; j++)
                                                {
                                                    adMinValue += "0";
                                                }

                                                sMinValue = adMinValue + sMinValue;
                                            }

                                            // The initial value is padded the same way so the same
                                            // slice positions can be cut from it.
                                            if (sFileMinValue.Length < 8)
                                            {
                                                string adMinValue = "";

                                                for (int j = 0; j < 8 - sFileMinValue.Length; j++)
                                                {
                                                    adMinValue += "0";
                                                }

                                                sFileMinValue = adMinValue + sFileMinValue;
                                            }

                                            while (true)
                                            {
                                                // Bit-field sub-items are expected to sit
                                                // contiguously in DataGridItemList, starting at
                                                // index i, and to share the ParameterNo. The loop
                                                // stops at the first row whose ParameterNo differs.
                                                // It also stops when the end of the list is
                                                // reached.
                                                if (i >= DataSet.DataGridItemList.Count || DataSet.DataGridItemList[i].ParameterNo != sParameterNo)
                                                { break; }

                                                string minValue = "";
                                                string minValueFile = "";

                                                try
                                                {
                                                    // Positions are 1-based and counted from the
                                                    // rightmost digit, with EndPos the leftmost digit of
                                                    // the field. For "00000101", StartPos 1 and EndPos 1
                                                    // give Substring(7,1) = "1". StartPos 2 and EndPos 3
                                                    // give Substring(5,2) = "10".
                                                    minValue = sMinValue.Substring(sMinValue.Length - DataSet.DataGridItemList[i].EndPos, DataSet.DataGridItemList[i].EndPos - DataSet.DataGridItemList[i].StartPos + 1);
                                                    minValueFile = sFileMinValue.Substring(sFileMinValue.Length - DataSet.DataGridItemList[i].EndPos, DataSet.DataGridItemList[i].EndPos - DataSet.DataGridItemList[i].StartPos + 1);
                                                }
                                                catch
                                                {
                                                    // If the slice does not fit the string, Substring
                                                    // throws, and both slices become zeros of the
                                                    // field's width (for example "00" for a 2-digit
                                                    // field) instead of failing the whole file.
                                                    for (int j = 0; j < DataSet.DataGridItemList[i].EndPos - DataSet.DataGridItemList[i].StartPos + 1; j++)
                                                    {
                                                        minValue += "0";
                                                        minValueFile += "0";
                                                    }
                                                }

                                                // One entry per bit-field item, in list order. The
                                                // extracted digits are later matched against that
                                                // item's own CandidateValue list.
                                                minValueFileItems.Add(minValue);
                                                valueFileItems.Add(minValueFile);
                                                startPosItems.Add(DataSet.DataGridItemList[i].StartPos);
                                                endPosItems.Add(DataSet.DataGridItemList[i].EndPos);
                                                candidateItems.Add(DataSet.DataGridItemList[i].Candidate);
                                                candidateValueItems.Add(DataSet.DataGridItemList[i].CandidateValue);
                                                nameItems.Add(DataSet.DataGridItemList[i].Name);
                                                // Advances past this bit-field item. The outer
                                                // foreach still breaks after the first match, so
                                                // these rows are not handled a second time.
                                                i++;
                                            }
                                        }

                                        // Name, initial value, limits and unit text are taken from
                                        // the existing item, so column 6 and the file's initial
                                        // value only take effect for parameters not found in the
                                        // list.
                                        sName = DataGridItem.Name;
                                        sFileMinValue = DataGridItem.InitValue;
                                        DataItem.MinValue = DataGridItem.MinValue;
                                        DataItem.MaxValue = DataGridItem.MaxValue;
                                        datgGridItem = DataGridItem.Unit;

                                        // Stops the search at the first match. Without it, i would
                                        // go on counting and dataGridItemListValue could come from
                                        // a later duplicate.
                                        break;
                                    }
                                    // Counts only non-matching items. After a full pass with no
                                    // match, i equals the list count, and no bit-field scan runs.
                                    i++;
                                }
                                // 入力不可項目はイベントを登録しない
                                if (minValueFileItems.Count == 0)
                                {
                                    // Range and accuracy handlers are attached only to ordinary
                                    // parameters. Bit-field items are shallow copies chosen from
                                    // candidate lists, so they are left without them.
                                    DataItem.InputOutOfValue += multiEdit_InputOutOfValueChangedHandler;
                                    DataItem.InputInaccurateValue += multiEdit_InputInaccurateValueHandler;
                                }

                                // モータタイプごとの選択可否判断用のモータサイズを保持
                                if (DataItem.ParameterNo == MOTOR_NO)          // モータサイズ取得
                                {
                                    // Keeps the motor size for later motor-type decisions.
                                    // Convert.ToInt32 throws on text that is not an integer, which
                                    // ends the read through the outer catch with false.
                                    select_motor_no = Convert.ToInt32(sMinValue);
                                }

                                // A unit spec of the form "left=right" carries a precision or a
                                // reference parameter after the '='. A spec without '=' just takes
                                // the unit text of the existing item.
                                if (sUnit.Contains("="))
                                {
                                    var ThisUnit = sUnit.Split('=');

                                    // When the left part lists alternatives with '|', the
                                    // displayed unit comes from the existing item and the right
                                    // part decides the scaling.
                                    if (ThisUnit[0].Contains("|"))
                                    {
                                        DataItem.Unit = datgGridItem;

                                        if (ThisUnit[1].Contains("P"))
                                        {
                                            // A P161 reference means the value is later scaled by
                                            // the global pulse-model precision. Both RefUnit and
                                            // RefPrecision are set to the same key.
                                            if (ThisUnit[1] == "P161")
                                            {
                                                DataItem.RefUnit = "P161";
                                                DataItem.RefPrecision = "P161";
                                            }
                                            else if (ThisUnit[1] == MASTER_SETTING_UNIT)
                                            {
                                                // The master setting unit takes its unit from one
                                                // key and its precision from MASTER_COMMAND_UNIT,
                                                // which selects the normal-model rate further down.
                                                DataItem.RefUnit = MASTER_SETTING_UNIT;
                                                DataItem.RefPrecision = MASTER_COMMAND_UNIT;
                                            }
                                            else
                                            {
                                                // Any other parameter reference sets only the view
                                                // unit, and no scaling is applied.
                                                DataItem.ViewUnit = datgGridItem;
                                            }
                                        }
                                        else
                                        {
                                            // A right part without 'P' is a literal precision mask
                                            // such as "0.01".
                                            DataItem.Precision = ThisUnit[1];
                                            // プリセット値用を考慮し独自補正値も計算
                                            if (sMinValue.IndexOf('.') == -1)
                                            {
                                                // Only a value with no decimal point is rescaled.
                                                // For example, Precision "0.01" and value "1234":
                                                // the mask has 2 decimals, so 1234 / 10^2 = 12.34,
                                                // which is formatted with "0.00" as "12.34". A
                                                // non-numeric value makes Double.Parse throw and the
                                                // read fail.
                                                double PulseResult = Double.Parse(sMinValue);
                                                int count = 0;
                                                int index = DataItem.Precision.IndexOf('.');
                                                if (index != -1)
                                                {
                                                    count = DataItem.Precision.Length - index - 1;
                                                    PulseResult = PulseResult / Math.Pow(10, count);
                                                }
                                                // Replacing '1' with '0' turns the precision mask
                                                // into a .NET custom format string with the same
                                                // number of decimals, for example "0.01" into
                                                // "0.00".
                                                sMinValue = PulseResult.ToString(DataItem.Precision.Replace("1", "0"));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        DataItem.Unit = datgGridItem;
                                        DataItem.ViewUnit = datgGridItem;
                                        // Makes sure the mask ends in a 1-step. For example,
                                        // "0.00" becomes "0.01". A mask already containing '1' is
                                        // used as is.
                                        if (ThisUnit[1].IndexOf('1') == -1)
                                        {
                                            ThisUnit[1] = ThisUnit[1].Substring(0, ThisUnit[1].Length - 1) + "1";
                                        }
                                        DataItem.Precision = ThisUnit[1];

                                        // プリセット値用を考慮し独自補正値も計算
                                        if (sMinValue.IndexOf('.') == -1)
                                        {
                                            double PulseResult = Double.Parse(sMinValue);
                                            int count = 0;
                                            int index = DataItem.Precision.IndexOf('.');
                                            if (index != -1)
                                            {
                                                count = DataItem.Precision.Length - index - 1;
                                                PulseResult = PulseResult / Math.Pow(10, count);
                                            }
                                            sMinValue = PulseResult.ToString(DataItem.Precision.Replace("1", "0"));
                                        }

                                        // Rewrites the initial value with as many decimals as the
                                        // precision mask. For example, InitValue "5" with
                                        // Precision "0.01" gives format "F2" and the text "5.00".
                                        double datum = double.Parse(sFileMinValue);
                                        var precisionIndex = DataItem.Precision.IndexOf('.');
                                        var precision = DataItem.Precision.Substring(precisionIndex + 1).Length;
                                        var format = "F" + precision.ToString();
                                        // Integer parameters are shown with no decimals whatever
                                        // the mask says.
                                        if (DataItem.ValueType == "int")
                                        {
                                            format = "F0";
                                        }
                                        sFileMinValue = datum.ToString(format);
                                    }
                                }
                                else
                                {
                                    DataItem.Unit = datgGridItem;
                                    DataItem.ViewUnit = datgGridItem;
                                }

                                // The hidden flag always comes from the file, unlike name and
                                // limits. setDataGrid later shows only items whose Hidden is "0".
                                DataItem.Hidden = sHidden;

                                string readMinValue = sMinValue;
                                // Stays 1 unless a reference precision applies. The Org* values
                                // below are divided by it, so unscaled items keep their numbers
                                // unchanged.
                                double rate = 1;
                                if (DataItem.ValueType == "double" || DataItem.ValueType == "int")
                                {
                                    if (DataItem.RefPrecision == "P161")
                                    {
                                        // Converts the raw value into display units with the
                                        // global pulse-model precision. For example, rate "0.001"
                                        // and value "2500" give 2.5, shown with 3 decimals as
                                        // "2.500".
                                        double data = double.Parse(readMinValue);
                                        var precision = this.global.GetValue(GlobalVariableSet.GlobalKeys.PulseModelPrecision) as string;
                                        rate = double.Parse(precision);
                                        var precisionCounter = precision.Substring(precision.IndexOf(".") + 1).Length;
                                        readMinValue = (data * rate).ToString("F" + precisionCounter.ToString());
                                    }
                                    else if (DataItem.RefPrecision == MASTER_COMMAND_UNIT)
                                    {
                                        // Same conversion for the master command unit, using the
                                        // normal-model precision from the global settings.
                                        double data = double.Parse(readMinValue);
                                        var precision = this.global.GetValue(GlobalVariableSet.GlobalKeys.NormalModelPrecision) as string;
                                        rate = double.Parse(precision);
                                        var precisionCounter = precision.Substring(precision.IndexOf(".") + 1).Length;
                                        readMinValue = (data * rate).ToString("F" + precisionCounter.ToString());
                                    }
                                }

                                // This first assignment goes through the item's Value handling
                                // with the converted text. Whether it leaves Value empty decides
                                // which branch follows.
                                DataItem.Value = readMinValue;

                                // Taken only when the converted value did not stick while the file
                                // did supply one. The item then falls back to the value the
                                // existing list held for this parameter.
                                if (string.IsNullOrEmpty(DataItem.Value) && !string.IsNullOrEmpty(sMinValue))
                                {
                                    // ファイルチェックでfalseになると、ユニット系で不正値になってしまうので、nullの場合のみ設定する。
                                    DataItem.Value = dataGridItemListValue;
                                }
                                else
                                {
                                    // ReadingFile is raised only around this assignment, and the
                                    // raw sMinValue (not the converted readMinValue) becomes the
                                    // final Value.
                                    DataItem.ReadingFile = true;
                                    DataItem.Value = sMinValue;
                                    DataItem.ReadingFile = false;
                                }

                                // For a matched parameter sName is the existing item's name.
                                // Otherwise it is column 6 of the row.
                                DataItem.Name = sName;
                                DataItem.InitValue = sFileMinValue;

                                int group = -1;
                                int.TryParse(sGroup, out group);
                                DataItem.Group = null;

                                int reflection = -1;
                                // int.TryParse writes 0 to its out argument when the text does not
                                // parse, so an empty or invalid reflection column gives 0.
                                int.TryParse(sReflection, out reflection);
                                DataItem.Reflection = reflection;

                                // OriginVal
                                double dataOpt;

                                // For scaled units the stored limits are in display units, so
                                // dividing by the rate gives raw units. For example, InitValue
                                // "2.5" with rate 0.001 gives OrgInitValue 2500. Limits that do
                                // not parse keep their previous Org values.
                                if (DataItem.RefPrecision == "P161" || DataItem.RefPrecision == MASTER_COMMAND_UNIT)
                                {
                                    if (Double.TryParse(DataItem.InitValue, out dataOpt))
                                    {
                                        DataItem.OrgInitValue = dataOpt / rate;
                                    }

                                    if (Double.TryParse(DataItem.MinValue, out dataOpt))
                                    {
                                        DataItem.OrgMinValue = dataOpt / rate;
                                    }

                                    if (Double.TryParse(DataItem.MaxValue, out dataOpt))
                                    {
                                        DataItem.OrgMaxValue = dataOpt / rate;
                                    }
                                }
                                else
                                {
                                    // Unscaled items keep their original numbers as they are.
                                    if (Double.TryParse(DataItem.InitValue, out dataOpt))
                                    {
                                        DataItem.OrgInitValue = dataOpt;
                                    }

                                    if (Double.TryParse(DataItem.MinValue, out dataOpt))
                                    {
                                        DataItem.OrgMinValue = dataOpt;
                                    }

                                    if (Double.TryParse(DataItem.MaxValue, out dataOpt))
                                    {
                                        DataItem.OrgMaxValue = dataOpt;
                                    }
                                }

                                // OrgValue comes from the final Value and is not divided by the
                                // rate.
                                if (Double.TryParse(DataItem.Value, out dataOpt))
                                {
                                    DataItem.OrgValue = dataOpt;
                                }

                                // Ordinary parameters produce exactly one item.
                                if (minValueFileItems.Count == 0)
                                {
                                    DataItems.Add(DataItem);
                                }
                                else
                                {
                                    // A bit-field parameter is expanded into one item per field,
                                    // each with its own candidate lists, positions and name, in
                                    // the order the fields appeared in the list.
                                    for (int j = 0; j < minValueFileItems.Count; j++)
                                    {
                                        // ShallowCopy shares the unit, limit and type settings of
                                        // the parent item. The per-field properties are then
                                        // overwritten on the copy only.
                                        ParameterSettingDataSet.DataGridItem dataItem = DataItem.ShallowCopy();
                                        dataItem.Candidate = candidateItems[j];
                                        dataItem.CandidateValue = candidateValueItems[j];

                                        var DataGridCandidate = dataItem.Candidate.Split('|');
                                        var DataGridCandidateValue = dataItem.CandidateValue.Split('|');

                                        // Defaults to the first label and then picks the label
                                        // whose candidate value equals the extracted digits. For
                                        // example, CandidateValue "0|1", Candidate "Off|On" and
                                        // digits "1" give "On". Digits with no match keep the
                                        // first label.
                                        dataItem.Value = DataGridCandidate[0];
                                        for (int l = 0; l < DataGridCandidate.Count<string>(); l++)
                                        {
                                            if (minValueFileItems[j] == DataGridCandidateValue[l])
                                            {
                                                dataItem.Value = DataGridCandidate[l];
                                                break;
                                            }
                                        }

                                        // The initial value is chosen the same way from the digits
                                        // cut from the file's initial value column.
                                        dataItem.InitValue = DataGridCandidate[0];
                                        for (int l = 0; l < DataGridCandidate.Count<string>(); l++)
                                        {
                                            if (valueFileItems[j] == DataGridCandidateValue[l])
                                            {
                                                dataItem.InitValue = DataGridCandidate[l];
                                                break;
                                            }
                                        }

                                        dataItem.StartPos = startPosItems[j];
                                        dataItem.EndPos = endPosItems[j];
                                        dataItem.Name = nameItems[j];

                                        DataItems.Add(dataItem);
                                    }
                                }
                            }
                        }
                    }

                    // Reached only when every row has been read. Parameters that were in the old
                    // list but not in the file are dropped here.
                    DataSet.ClearDataGridItemList();

                    foreach (var DataGridItem in DataItems)
                    {
                        // Value-change and motor-type handlers are attached to every new item,
                        // including the bit-field copies. The range handlers were attached earlier
                        // only to ordinary items.
                        DataGridItem.InputValueChanged += multiEdit_InputValueChangedHandler;
                        DataGridItem.MotorTypeChanged += motorTypeChangedHandler;
                        DataSet.AddDataGridItem(DataGridItem);
                    }
                }
            }
            catch
            {
                // Any parse, lookup or I/O exception ends the read. A failure before the clear
                // leaves the previous list in place.
                isResult = false;
            }

            // Cleared on success and on failure, so a stale parameter number is not reported
            // later.
            errParameterNo = "";

            return isResult;
        }

        /// <summary>
        /// Classifies a file by its DEF rows: 0 if none qualify or the file cannot be read, 2 if
        /// some 11-field DEF row has a parameter starting with 'P', and 1 if some 9-field DEF row
        /// does. The second pass runs even after a 2 is found, so a file containing both kinds of
        /// rows is reported as 1.
        /// </summary>
        public int checkFileType(string path)
        {
            int type = 0;

            try
            {
                using (StreamReader sr = new StreamReader(path, Encoding.Default))
                {
                    string strLine;

                    while ((strLine = sr.ReadLine()) != null)
                    {

                        var dataArray = strLine.Split(',');
                        if (dataArray.GetLength(0) == 11)
                        {
                            if (dataArray[0] == "DEF")
                            {
                                // IndexOf returning 0 means the parameter text starts with "P". A
                                // "P" found later in the text does not count.
                                if (dataArray[1].IndexOf("P") == 0)
                                {
                                    type = 2;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Reopens the file for a second, independent scan. A match here overrides the
                // result of the first pass.
                using (StreamReader sr = new StreamReader(path, Encoding.Default))
                {
                    string strLine;
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        var dataArray = strLine.Split(',');
                        if (dataArray.GetLength(0) == 9)
                        {
                            if (dataArray[0] == "DEF")
                            {
                                if (dataArray[1].IndexOf("P") == 0)
                                {
                                    type = 1;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // A missing or unreadable file is reported as type 0, the same as a file with no
                // qualifying rows.
                type = 0;
            }


            return type;
        }

        /// <summary>
        /// Applies the values of a DEF file to the existing items in place. The file's extension
        /// and the device series pick the standard parameter definition, which is loaded first.
        /// Each DEF row is then matched to an item by a moving cursor, and its value is converted
        /// through the candidate lists. It returns false on an unknown file kind, on a parameter it
        /// cannot place, or on any exception. Items updated before a failure keep their new values.
        /// </summary>
        private bool readVPSData(string path)
        {
            bool rtn = true;

            string[] data;

            string sParameterNo = "";
            string sName = "";
            string sIndex;

            // The device series from the global settings is part of both the file-kind lookup and
            // the internal definition file name.
            string sFileYear = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            var extension = System.IO.Path.GetExtension(path);
            string prefix;
            string model;
            string version;
            // An extension that does not resolve to a known kind returns false before anything in
            // the data set is touched.
            if (!ResourceUtility.GetFileKind(extension, ResourceUtility.TYPE_DAT, sFileYear, out prefix, out model, out version))
            {
                return false;
            }

            // The definition file name is built from the series, model and version that were
            // resolved from the extension, and is looked up under the merged standard folder for
            // the current data version.
            string sInternalFileName = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, sFileYear, model, ResourceUtility.FileType.STD_Parameter, version, "", true);
            string sInternalFilePath = System.IO.Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.getDataVersion()), sInternalFileName);

            try
            {
                XmlNodeList nodelist;

                // All "parameter" elements of the definition are handed to SetNodeListToDataSet
                // before any row is applied. The rows below are matched against the list as it
                // stands after that call.
                nodelist = XmlDocuments.GetXmlDocument(sInternalFilePath).GetElementsByTagName("parameter");
                SetNodeListToDataSet(nodelist);

                ParameterSettingDataSet DataSet = this.Data as ParameterSettingDataSet;

                using (StreamReader sr = new StreamReader(path, Encoding.Default))
                {
                    string strLine;
                    // File rows are expected in the same order as DataGridItemList. The cursor
                    // moves one item ahead per applied row, so a file in list order needs no
                    // searching.
                    int targetIndex = 0;
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        bool isAdditionalConversionTarget = false;

                        // Rows are split without a width check. Columns 1, 5 and 6 must exist on
                        // every DEF row that contains 'P'.
                        data = strLine.Split(',');

                        // 項目の取得
                        if (data[0] == "DEF" && data[1].Contains('P'))
                        {
                            // A parameter written as "Pxxx=..." is matched on the part before '='.
                            // A two-part form marks the row as an additional conversion target,
                            // which may be skipped if no item is found for it.
                            var parameterPair = data[1].Split('=');
                            sParameterNo = parameterPair[0];
                            if (parameterPair.Length == 2)
                            {
                                isAdditionalConversionTarget = true;
                            }
                            // Column 5 is the file's candidate list and column 6 is the value.
                            // sName holds the value, not a display name.
                            sIndex = data[5];
                            sName = data[6];

                            // When the cursor already points at the same parameter no search is
                            // needed. If the cursor has run past the last item, the indexer throws
                            // and the read ends with false.
                            if (DataSet.DataGridItemList[targetIndex].ParameterNo != sParameterNo)
                            {
                                bool find = false;

                                int oldIndex = targetIndex;
                                // Searches forward first. For example, with P001, P002, P003 and
                                // the cursor on P002, a row for P003 moves the cursor to index 2.
                                for (targetIndex++; targetIndex < DataSet.DataGridItemList.Count; targetIndex++)
                                {
                                    if (DataSet.DataGridItemList[targetIndex].ParameterNo == sParameterNo)
                                    {
                                        find = true;
                                        break;
                                    }
                                }
                                if (find == false)
                                {
                                    targetIndex = oldIndex;
                                    // An additional conversion target that is not ahead of the
                                    // cursor is skipped without moving the cursor and without
                                    // failing the read.
                                    if (isAdditionalConversionTarget)
                                    {
                                        continue;
                                    }
                                    // Otherwise searches backward from just before the old cursor,
                                    // so rows that come out of order can still be placed.
                                    for (targetIndex--; targetIndex >= 0; targetIndex--)
                                    {
                                        if (DataSet.DataGridItemList[targetIndex].ParameterNo == sParameterNo)
                                        {
                                            find = true;
                                            break;
                                        }
                                    }
                                }
                                // A parameter found nowhere in the list ends the read immediately
                                // with false. errParameterNo is not cleared on this path.
                                if (find == false)
                                {
                                    return false;
                                }
                            }

                            // Kept for error reporting while this row is applied.
                            errParameterNo = DataSet.DataGridItemList[targetIndex].ParameterNo;

                            bool reflect = false;
                            // ReadingFile is raised for this assignment only when the item
                            // currently holds "0" as both value and initial value and its hidden
                            // flag equals ABSOLUTE_HIDDEN_CONTENT. For every other item it is
                            // cleared.
                            if (DataSet.DataGridItemList[targetIndex].Value == "0" &&
                                DataSet.DataGridItemList[targetIndex].InitValue == "0" &&
                                DataSet.DataGridItemList[targetIndex].Hidden == ABSOLUTE_HIDDEN_CONTENT)
                            {
                                reflect = true;
                            }

                            // 候補値のindexから値（name）を引く
                            var cIndex = sIndex.Split('|');
                            // This uses the same candidate mapping as setVCIIData. With two or
                            // more file candidates, the value's position in the file list selects
                            // the label at the same position in the existing Candidate list.
                            if (cIndex.Length >= 2)
                            {
                                var Candidate = DataSet.DataGridItemList[targetIndex].Candidate.Split('|');
                                var candidateValue = DataSet.DataGridItemList[targetIndex].CandidateValue.Split('|');
                                int candidateIndex = -1;
                                if (candidateValue.Length >= 2 && Candidate.Length >= 2)
                                {
                                    candidateIndex = -1;
                                    for (int j = 0; j < cIndex.Length; j++)
                                    {
                                        if (cIndex[j] == sName)
                                        {
                                            candidateIndex = j;
                                            break;
                                        }
                                    }

                                    if (candidateIndex < Candidate.Length && candidateIndex != -1)
                                    {
                                        sName = Candidate[candidateIndex];
                                    }
                                }
                                else
                                {
                                    // If the existing item lacks a real candidate list, the
                                    // position itself becomes the value. For example, file
                                    // "Off|On" with value "On" gives "1".
                                    candidateIndex = -1;
                                    for (int j = 0; j < cIndex.Length; j++)
                                    {
                                        if (cIndex[j] == sName)
                                        {
                                            candidateIndex = j;
                                            break;
                                        }
                                    }

                                    if (candidateIndex != -1)
                                    {
                                        sName = candidateIndex.ToString();
                                    }
                                }
                            }
                            else
                            {
                                // Without a file candidate list, the value is a raw candidate
                                // value. It is matched against CandidateValue and replaced by the
                                // label at the same position, and left as read if there is no
                                // match.
                                var Candidate = DataSet.DataGridItemList[targetIndex].Candidate.Split('|');
                                var candidateValue = DataSet.DataGridItemList[targetIndex].CandidateValue.Split('|');
                                int candidateIndex = -1;

                                if (candidateValue.Length >= 2 && Candidate.Length >= 2)
                                {
                                    candidateIndex = -1;
                                    for (int j = 0; j < candidateValue.Length; j++)
                                    {
                                        if (candidateValue[j] == sName)
                                        {
                                            candidateIndex = j;
                                            break;
                                        }
                                    }

                                    if (candidateIndex < Candidate.Length && candidateIndex != -1)
                                    {
                                        sName = Candidate[candidateIndex];
                                    }
                                }
                            }

                            // ReadingFile is set before Value so the assignment sees the flag
                            // computed above.
                            DataSet.DataGridItemList[targetIndex].ReadingFile = reflect;
                            DataSet.DataGridItemList[targetIndex].Value = sName;

                            double result;

                            // OrgValue changes only when the final text is numeric. A label such
                            // as "On" leaves the previous OrgValue in place.
                            if (Double.TryParse(DataSet.DataGridItemList[targetIndex].Value, out result))
                            {
                                DataSet.DataGridItemList[targetIndex].OrgValue = result;
                            }

                            // For signal items a trailing '*' on the value sets SignalLogic to
                            // false, and any other ending sets it to true. For example, "IN1*"
                            // gives false and "IN1" gives true.
                            if (!string.IsNullOrEmpty(DataSet.DataGridItemList[targetIndex].SignalType))
                            {
                                if (DataSet.DataGridItemList[targetIndex].Value.Substring(DataSet.DataGridItemList[targetIndex].Value.Length - 1, 1) == "*")
                                {
                                    DataSet.DataGridItemList[targetIndex].SignalLogic = false;
                                }
                                else
                                {
                                    DataSet.DataGridItemList[targetIndex].SignalLogic = true;
                                }
                            }

                            // Moves the cursor one past the item just written, where the next row
                            // is expected.
                            targetIndex++;
                        }
                    }
                }
            }
            catch
            {
                // Any exception, including an unreadable definition or a short row, reports
                // failure. Items already updated stay updated.
                rtn = false;
            }

            errParameterNo = "";

            return rtn;
        }

        #region Command
        /// <summary>
        /// Marks the data set clean, tags it with the current file name, and opens the compare
        /// window on the current connection as a modal dialog built from
        /// CreateCompareWindowInitInfo.
        /// </summary>
        public void CompareFile()
        {
            ParameterSettingDataSet DataSet = this.Data as ParameterSettingDataSet;

            foreach (var item in DataSet.DataGridItemList)
            {
                item.Value = item.Value;
            }

            // Clearing IsDirty after the loop means the self-assignments above do not leave the
            // set marked as changed when the compare window opens.
            DataSet.IsDirty = false;
            DataSet.FileName = fileName;

            CompareWindowInitInfo initInfo = CreateCompareWindowInitInfo();
            CompareWindow dlg = new CompareWindow(connection_, initInfo);
            dlg.ShowDialog();
        }
        #endregion Command

        #region Methods
        /// <summary>
        /// Returns the window's data set itself, so changes made through the result affect the
        /// window.
        /// </summary>
        public DataSet GetDataSet()
        {
            return this.Data;
        }

        /// <summary>
        /// Takes over only DataGridItemList from the given set, and ignores its other members. If
        /// either set is not a ParameterSettingDataSet, the 'as' cast yields null and the member
        /// access throws.
        /// </summary>
        public void SetDataSet(DataSet dataSet)
        {
            ParameterSettingDataSet To = this.Data as ParameterSettingDataSet;
            ParameterSettingDataSet From = dataSet as ParameterSettingDataSet;

            To.DataGridItemList = From.DataGridItemList;
        }

        #endregion Methods

        /// <summary>
        /// Shows a save dialog and returns the chosen full path, or null when the user does not
        /// confirm it.
        /// </summary>
        private string fileSaveDialog()
        {
            string saveFilePath = null;
            string saveFileName = "";
            string path = "";
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            // Starts in the user's Personal folder and proposes the current fileName, fileExt and
            // saveFileFilter. RestoreDirectory puts the process's working directory back after the
            // dialog closes.
            dialog.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            dialog.FileName = fileName;
            dialog.DefaultExt = fileExt;
            dialog.Filter = saveFileFilter;
            dialog.RestoreDirectory = true;
            if (this.showFileDialog(dialog) == System.Windows.Forms.DialogResult.OK)
            {
                saveFilePath = dialog.FileName;
                saveFileName = System.IO.Path.GetFileName(saveFilePath);
                // The folder is taken by removing the file name text from the full path. It is
                // saved under "currentdirectory" only when the dialog is confirmed.
                path = saveFilePath.Replace(saveFileName, "");
                Settings.SetValue("currentdirectory", path, true);
            }

            return saveFilePath;
        }

        /// <summary>
        /// Rebuilds the visible rows from DataGridItemList and installs a new view model over the
        /// data set.
        /// </summary>
        private void setDataGrid(bool isFileOpen)
        {
            ParameterSettingDataSet DataSet = this.Data as ParameterSettingDataSet;

            // The visible list is emptied before refilling, so only items that pass the filter
            // below remain.
            DataSet.DataGridViewList.Clear();

            if (DataSet != null && DataSet.DataGridItemList != null)
            {
                foreach (var DataGridItem in DataSet.DataGridItemList)
                {
                    // Only items whose Hidden flag is exactly "0" are shown. Any other value,
                    // including an empty one, keeps the item out of the grid but leaves it in
                    // DataGridItemList.
                    if (DataGridItem.Hidden.Equals("0"))
                    {
                        DataSet.DataGridViewList.Add(DataGridItem);
                    }
                }

                // DataContext is cleared first so bindings let go of the old view model before the
                // new one is attached.
                this.DataContext = null;

                var viewModel = new ViewModel.Parameter.ParameterSettingViewModel(DataSet);

                this.DataContext = viewModel;
            }
        }
    }
}

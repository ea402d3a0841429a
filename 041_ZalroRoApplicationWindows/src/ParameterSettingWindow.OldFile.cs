/*
 * Loads parameter files in older formats into the window's ParameterSettingDataSet, which is
 * reached through Data. UpdateNodeListToDataSet merges an XML node list into a grid that is
 * already filled. It finds each item by parameter number, converts between the file's value type
 * and the grid item's type, and then passes each item to FileVersion3 for per-series fixes.
 * SetOldSaveFile instead rebuilds the whole grid from the XML attributes. SetOldFileToDataSet
 * picks a reader from checkFileType; the comma-separated VC reader maps each line onto the grid by
 * position through conversion rules. These paths write the parameter number being processed into
 * the shared errParameterNo field.
 */
using Microsoft.Win32;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Xml;
using ZalroRo.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Printing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// Parameter Setting Window
    /// </summary>
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile
    {
        #region Create Data For Old File

        /// <summary>
        /// Set XML data to Data Set
        /// </summary>
        /// <param name="nodeList">XML data</param>
        /// <returns>SUCCESS:True FAIL:False</returns>
        private bool UpdateNodeListToDataSet(XmlNodeList nodeList, string fileVersion)
        {
            // Only existing grid items are changed here: their Value and, through FileVersion3,
            // their Candidate and InitValue. No item is ever added, so the grid must already hold
            // the current parameter definitions before this is called.
            var dataSet = Data as ParameterSettingDataSet;

            // Exchange
            if ((GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string) == "VC2")
            {
                // For VC2 devices a first pass over the nodes copies two specific parameters by
                // number into every matching grid item, wherever they sit. This happens before,
                // and separately from, the positional matching done below.
                foreach (XmlNode node in nodeList)
                {
                    var parameterValue = "";
                    var value = "";
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (attr.Name == PARAMETER_NO)
                        {
                            parameterValue = LanguageXmlSettings.getTranslatedValue(attr);
                        }
                        else
                        if (attr.Name == VALUE)
                        {
                            value = LanguageXmlSettings.getTranslatedValue(attr);
                        }
                    }

                    // Every grid item numbered P161 gets the raw file value, with no type
                    // conversion, however many such items there are.
                    if (parameterValue == "P161")
                    {
                        foreach (var item in dataSet.DataGridItemList)
                        {
                            if (item.ParameterNo == "P161") item.Value = value;
                        }
                    }
                    // MASTER_COMMAND_UNIT is copied only when SoftManage.IsSoftRule accepts this
                    // window's ToString() with rule "1" and the DevFunction global value.
                    if (parameterValue == MASTER_COMMAND_UNIT &&
                        SoftManage.IsSoftRule(ToString(), "1", @global.GetValue(GlobalVariableSet.GlobalKeys.DevFunction) as string))
                    {
                        foreach (var item in dataSet.DataGridItemList)
                        {
                            if (item.ParameterNo == MASTER_COMMAND_UNIT) item.Value = value;
                        }
                    }
                }
            }

            // dataGridListNo is a cursor into DataGridItemList that normally moves forward by one
            // per node. keyFlagD0E0 and valueFlagD0E0 keep an 8-digit running total for
            // consecutive nodes that carry one digit field each of the same parameter number.
            var dataGridListNo = 0;
            var keyFlagD0E0 = "";
            var valueFlagD0E0 = "";

            // Each node is one file entry. Any failure return leaves the grid items already
            // written in their changed state.
            foreach (XmlNode node in nodeList)
            {
                var parameterNo = "";
                var value = "";
                var precision = "";
                var refPrecision = "";
                var valueType = "";
                string[] candidateList = null;
                string[] candidateValueList = null;
                var startPosInt = 0;
                var endPosInt = 0;
                bool isD0E0 = false;

                // Attributes are matched by name, and unknown names are ignored. A START_POSISION
                // or END_POSITION that is not an integer ends the whole method with false.
                foreach (XmlAttribute attr in node.Attributes)
                {
                    if (attr.Name == PARAMETER_NO)
                    {
                        parameterNo = LanguageXmlSettings.getTranslatedValue(attr);
                        // errParameterNo is updated before any conversion, so it names the entry
                        // being processed if a later step fails.
                        errParameterNo = parameterNo;
                    }
                    else
                    if (attr.Name == VALUE)
                    {
                        value = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == PRECISION)
                    {
                        precision = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == REF_PRECISION)
                    {
                        // refPrecision is used only as a flag. When it and precision are both
                        // present, value is multiplied by precision and formatted with precision's
                        // 1s turned into 0s. For example, value "25" with precision "0.1" gives
                        // 2.5, formatted with "0.0" as "2.5".
                        refPrecision = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == VALUE_TYPE)
                    {
                        valueType = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == CANDIDATE)
                    {
                        // The CANDIDATE and CANDIDATE_VALUE lists are parallel: the label at index
                        // i pairs with the value at index i.
                        candidateList = LanguageXmlSettings.getTranslatedValue(attr).Split('|');
                    }
                    else
                    if (attr.Name == CANDIDATE_VALUE)
                    {
                        candidateValueList = LanguageXmlSettings.getTranslatedValue(attr).Split('|');
                    }
                    else
                    if (attr.Name == START_POSISION)
                    {
                        if (int.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out startPosInt) == false) return false;
                    }
                    else
                    if (attr.Name == END_POSITION)
                    {
                        if (int.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out endPosInt) == false) return false;
                    }
                }

                // Apply precision
                if (!string.IsNullOrEmpty(refPrecision) && !string.IsNullOrEmpty(precision))
                    value = (double.Parse(value) * double.Parse(precision)).ToString(precision.Replace('1', '0'));

                // Only when both positions are non-zero is the entry treated as a digit field. A
                // new parameter number resets the running total to "00000000", while a repeated
                // number keeps adding to it.
                if (startPosInt != 0 && endPosInt != 0)
                {
                    isD0E0 = true;

                    if (keyFlagD0E0 != parameterNo)
                    {
                        keyFlagD0E0 = parameterNo;
                        valueFlagD0E0 = "00000000";
                    }
                }

                // Index Search
                if (dataGridListNo >= dataSet.DataGridItemList.Count || dataSet.DataGridItemList[dataGridListNo].ParameterNo != parameterNo)
                {
                    // When the item under the cursor does not carry this parameter number, the
                    // rest of the list is searched forward first. This keeps an in-order file
                    // cheap to match.
                    var keyCheck = false;
                    var def = dataGridListNo;
                    for (dataGridListNo++; dataGridListNo < dataSet.DataGridItemList.Count; dataGridListNo++)
                    {
                        if (dataSet.DataGridItemList[dataGridListNo].ParameterNo == parameterNo)
                        {
                            keyCheck = true;
                            break;
                        }
                    }
                    if (!keyCheck)
                    {
                        // If the forward search fails, the cursor goes back to where it was. A
                        // digit-field entry is then skipped with continue, which also skips the
                        // final increment, so the cursor stays put for the next node.
                        dataGridListNo = def;
                        if (isD0E0) continue;
                        // Other entries then search backward from just before the cursor, so the
                        // search also covers items that sit earlier in the list than the file
                        // entry.
                        for (dataGridListNo--; dataGridListNo >= 0; dataGridListNo--)
                        {
                            if (dataSet.DataGridItemList[dataGridListNo].ParameterNo == parameterNo)
                            {
                                keyCheck = true;
                                break;
                            }
                        }
                    }
                    // A parameter number found nowhere in the grid ends the load with false.
                    if (keyCheck == false) return false;
                }

                // For files at or above FILE_VERSION_4, an entry with two or more candidate labels
                // is read as a string, whatever valueType the file declares.
                if (SoftManage.VersionCheck(fileVersion, FILE_VERSION_4) >= 0 && candidateList.Length > 1 && valueType != "string")
                    valueType = "string";

                #region File Read Temporary Variable Definition

                // readType describes how the file stored the value, and displayType describes how
                // the current grid item expects it. Each of the sixteen pairs has its own
                // conversion below.
                var readType = InputValueType.UnKnown;
                var displayType = InputValueType.UnKnown;

                #endregion

                // Value Setting
                #region Initialization
                if (valueType == "string")
                {
                    // A string with no positions is a plain choice list. A string with positions
                    // is a digit field of a larger number.
                    if (startPosInt == 0 && endPosInt == 0)
                        readType = InputValueType.List;
                    else
                        readType = InputValueType.Division;
                }
                else
                if (valueType == "hex")
                {
                    readType = InputValueType.Hexadecimal;
                }
                else
                {
                    readType = InputValueType.Numeric;
                }

                // displayType uses the same mapping, applied to the grid item's own ValueType,
                // StartPos and EndPos.
                if (dataSet.DataGridItemList[dataGridListNo].ValueType == "string")
                {
                    if (dataSet.DataGridItemList[dataGridListNo].StartPos == 0 && dataSet.DataGridItemList[dataGridListNo].EndPos == 0)
                        displayType = InputValueType.List;
                    else
                        displayType = InputValueType.Division;
                }
                else
                if (dataSet.DataGridItemList[dataGridListNo].ValueType == "hex")
                {
                    displayType = InputValueType.Hexadecimal;
                }
                else
                {
                    displayType = InputValueType.Numeric;
                }
                #endregion

                #region Value Setting
                // Same numeric form on both sides, so the text is copied unchanged, including any
                // precision scaling done above.
                if (readType == InputValueType.Numeric && displayType == InputValueType.Numeric)
                {
                    dataSet.DataGridItemList[dataGridListNo].Value = value;
                }
                else
                if (readType == InputValueType.Numeric && displayType == InputValueType.Hexadecimal)
                {
                    // The decimal text becomes 8-digit uppercase hex, for example "255" becomes
                    // "000000FF".
                    dataSet.DataGridItemList[dataGridListNo].Value = int.Parse(value).ToString("X8");
                }
                else
                if (readType == InputValueType.Numeric && displayType == InputValueType.List)
                {
                    // The number is looked up in the item's CandidateValue list and the label at
                    // the same index is shown. If nothing matches, Value keeps its earlier
                    // content.
                    var tempCandidateList = dataSet.DataGridItemList[dataGridListNo].Candidate.Split('|');
                    var tempValueList = dataSet.DataGridItemList[dataGridListNo].CandidateValue.Split('|');
                    for (var i = 0; i < tempValueList.Length; i++)
                    {
                        if (tempValueList[i] == value)
                        {
                            dataSet.DataGridItemList[dataGridListNo].Value = tempCandidateList[i];
                            break;
                        }
                    }
                }
                else
                if (readType == InputValueType.Numeric && displayType == InputValueType.Division)
                {
                    // The number is padded to 8 digits and the item's digit range is cut out, with
                    // positions counted from the right. For example, 1203 becomes "00001203"; with
                    // StartPos 2 and EndPos 3 this is Substring(5, 2), which gives "20", and that
                    // is matched against CandidateValue.
                    value = int.Parse(value).ToString("00000000");
                    var checkValue = value.Substring(value.Length - dataSet.DataGridItemList[dataGridListNo].EndPos, dataSet.DataGridItemList[dataGridListNo].EndPos - dataSet.DataGridItemList[dataGridListNo].StartPos + 1);
                    var tempCandidateList = dataSet.DataGridItemList[dataGridListNo].Candidate.Split('|');
                    var tempValueList = dataSet.DataGridItemList[dataGridListNo].CandidateValue.Split('|');
                    for (var i = 0; i < tempValueList.Length; i++)
                    {
                        if (checkValue == tempValueList[i])
                        {
                            dataSet.DataGridItemList[dataGridListNo].Value = tempCandidateList[i];
                            break;
                        }
                    }

                    // Grid items that follow with the same parameter number each describe another
                    // digit range of the same number. Each one is decoded from the same padded
                    // value.
                    while (true)
                    {
                        dataGridListNo++;
                        // When the group ends, the cursor steps back onto its last item, so the
                        // increment at the end of the loop moves to the first item after the
                        // group.
                        if (dataGridListNo >= dataSet.DataGridItemList.Count || dataSet.DataGridItemList[dataGridListNo].ParameterNo != parameterNo) { dataGridListNo--; break; }
                        checkValue = value.Substring(value.Length - dataSet.DataGridItemList[dataGridListNo].EndPos, dataSet.DataGridItemList[dataGridListNo].EndPos - dataSet.DataGridItemList[dataGridListNo].StartPos + 1);
                        tempCandidateList = dataSet.DataGridItemList[dataGridListNo].Candidate.Split('|');
                        tempValueList = dataSet.DataGridItemList[dataGridListNo].CandidateValue.Split('|');
                        for (var i = 0; i < tempValueList.Length; i++)
                        {
                            if (checkValue == tempValueList[i])
                            {
                                dataSet.DataGridItemList[dataGridListNo].Value = tempCandidateList[i];
                                break;
                            }
                        }
                    }
                }
                else
                if (readType == InputValueType.Hexadecimal && displayType == InputValueType.Numeric)
                {
                    // A trailing H is removed and the rest is read as hex, for example "1AH" gives
                    // 26, which is stored as "26".
                    dataSet.DataGridItemList[dataGridListNo].Value = int.Parse(value.Replace("H", ""), System.Globalization.NumberStyles.HexNumber).ToString();
                }
                else
                if (readType == InputValueType.Hexadecimal && displayType == InputValueType.Hexadecimal)
                {
                    dataSet.DataGridItemList[dataGridListNo].Value = value;
                }
                else
                if (readType == InputValueType.Hexadecimal && displayType == InputValueType.List)
                {
                    var tempCandidateList = dataSet.DataGridItemList[dataGridListNo].Candidate.Split('|');
                    var tempValueList = dataSet.DataGridItemList[dataGridListNo].CandidateValue.Split('|');
                    for (var i = 0; i < tempValueList.Length; i++)
                    {
                        // Candidate values are decimal, so the hex value is converted before each
                        // comparison.
                        if (tempValueList[i] == int.Parse(value.Replace("H", ""), System.Globalization.NumberStyles.HexNumber).ToString())
                        {
                            dataSet.DataGridItemList[dataGridListNo].Value = tempCandidateList[i];
                            break;
                        }
                    }
                }
                else
                if (readType == InputValueType.Hexadecimal && displayType == InputValueType.Division)
                {
                    // The hex value becomes 8 decimal digits, for example "4D2H" gives 1234, then
                    // "00001234". It is then decoded in the same way as the numeric digit-field
                    // case.
                    value = int.Parse(value.Replace("H", ""), System.Globalization.NumberStyles.HexNumber).ToString("00000000");
                    var checkValue = value.Substring(value.Length - dataSet.DataGridItemList[dataGridListNo].EndPos, dataSet.DataGridItemList[dataGridListNo].EndPos - dataSet.DataGridItemList[dataGridListNo].StartPos + 1);
                    var tempCandidateList = dataSet.DataGridItemList[dataGridListNo].Candidate.Split('|');
                    var tempValueList = dataSet.DataGridItemList[dataGridListNo].CandidateValue.Split('|');
                    for (var i = 0; i < tempValueList.Length; i++)
                    {
                        if (checkValue == tempValueList[i])
                        {
                            dataSet.DataGridItemList[dataGridListNo].Value = tempCandidateList[i];
                            break;
                        }
                    }

                    // This handles the rest of the grid group in the same way as the numeric case:
                    // one digit range per item with the same number.
                    while (true)
                    {
                        dataGridListNo++;
                        if (dataSet.DataGridItemList[dataGridListNo].ParameterNo != parameterNo) { dataGridListNo--; break; }
                        checkValue = value.Substring(value.Length - dataSet.DataGridItemList[dataGridListNo].EndPos, dataSet.DataGridItemList[dataGridListNo].EndPos - dataSet.DataGridItemList[dataGridListNo].StartPos + 1);
                        tempCandidateList = dataSet.DataGridItemList[dataGridListNo].Candidate.Split('|');
                        tempValueList = dataSet.DataGridItemList[dataGridListNo].CandidateValue.Split('|');
                        for (var i = 0; i < tempValueList.Length; i++)
                        {
                            if (checkValue == tempValueList[i])
                            {
                                dataSet.DataGridItemList[dataGridListNo].Value = tempCandidateList[i];
                                break;
                            }
                        }
                    }
                }
                else
                if (readType == InputValueType.List && displayType == InputValueType.Numeric)
                {
                    // The file's own label and value lists are used here, not the grid item's. The
                    // label found in the file is replaced by its paired number.
                    for (var i = 0; i < candidateList.Length; i++)
                    {
                        if (value == candidateList[i])
                        {
                            dataSet.DataGridItemList[dataGridListNo].Value = candidateValueList[i];
                            break;
                        }
                    }
                }
                else
                if (readType == InputValueType.List && displayType == InputValueType.Hexadecimal)
                {
                    for (var i = 0; i < candidateList.Length; i++)
                    {
                        if (value == candidateList[i])
                        {
                            // The paired number from the file is shown as 8-digit hex, for example
                            // "10" becomes "0000000A".
                            dataSet.DataGridItemList[dataGridListNo].Value = int.Parse(candidateValueList[i]).ToString("X8");
                            break;
                        }
                    }
                }
                else
                if (readType == InputValueType.List && displayType == InputValueType.List)
                {
                    // A label is accepted only if the grid item's own candidate list contains it.
                    // Otherwise Value is left as it was.
                    var tempCandidateList = dataSet.DataGridItemList[dataGridListNo].Candidate.Split('|');
                    for (var i = 0; i < tempCandidateList.Length; i++)
                    {
                        if (value == tempCandidateList[i])
                        {
                            dataSet.DataGridItemList[dataGridListNo].Value = value;
                            break;
                        }
                    }
                }
                else
                if (readType == InputValueType.List && displayType == InputValueType.Division)
                {
                    // The file label is first turned into its paired number, and that number is
                    // then decoded into the grid's digit-field group.
                    for (var i = 0; i < candidateList.Length; i++)
                    {
                        if (value == candidateList[i])
                        {
                            // For example, the paired value "305" becomes "00000305", and each
                            // grid item then takes its own digit range from it.
                            value = int.Parse(candidateValueList[i]).ToString("00000000");
                            var checkValue = value.Substring(value.Length - dataSet.DataGridItemList[dataGridListNo].EndPos, dataSet.DataGridItemList[dataGridListNo].EndPos - dataSet.DataGridItemList[dataGridListNo].StartPos + 1);
                            var tempCandidateList = dataSet.DataGridItemList[dataGridListNo].Candidate.Split('|');
                            var tempValueList = dataSet.DataGridItemList[dataGridListNo].CandidateValue.Split('|');
                            for (var j = 0; j < tempValueList.Length; j++)
                            {
                                if (checkValue == tempValueList[j])
                                {
                                    dataSet.DataGridItemList[dataGridListNo].Value = tempCandidateList[j];
                                    break;
                                }
                            }

                            while (true)
                            {
                                dataGridListNo++;
                                if (dataSet.DataGridItemList[dataGridListNo].ParameterNo != parameterNo) { dataGridListNo--; break; }
                                checkValue = value.Substring(value.Length - dataSet.DataGridItemList[dataGridListNo].EndPos, dataSet.DataGridItemList[dataGridListNo].EndPos - dataSet.DataGridItemList[dataGridListNo].StartPos + 1);
                                tempCandidateList = dataSet.DataGridItemList[dataGridListNo].Candidate.Split('|');
                                tempValueList = dataSet.DataGridItemList[dataGridListNo].CandidateValue.Split('|');
                                for (var j = 0; j < tempValueList.Length; j++)
                                {
                                    if (checkValue == tempValueList[j])
                                    {
                                        dataSet.DataGridItemList[dataGridListNo].Value = tempCandidateList[j];
                                        break;
                                    }
                                }

                            }

                            // Once the matching label has been handled, the outer search stops.
                            break;
                        }
                    }
                }
                else
                if (readType == InputValueType.Division && displayType == InputValueType.Numeric)
                {
                    // The file entry is one digit field. Its label is first replaced by the file's
                    // paired value, and if no label matches, value keeps the file text.
                    for (var i = 0; i < candidateList.Length; i++)
                    {
                        if (value == candidateList[i])
                        {
                            value = candidateValueList[i];
                            break;
                        }
                    }
                    var tempString = "";
                    // An 8-character string is built from the left, with the value placed at index
                    // startPos-1 and the rest of the range left out. For example, start 2, end 3,
                    // value "12" gives "0"+"12"+"00000", which is "01200000".
                    for (var i = 0; i < 8; i++)
                    {
                        if (i >= (startPosInt - 1) && i <= (endPosInt - 1))
                        {
                            if (i == startPosInt - 1)
                                tempString += value;
                        }
                        else
                        {
                            tempString += "0";
                        }
                    }
                    // The field is added to the running total of earlier fields with the same
                    // number. The total is stored as 8 digits and becomes the new running total.
                    dataSet.DataGridItemList[dataGridListNo].Value = (int.Parse(valueFlagD0E0) + int.Parse(tempString)).ToString("00000000");
                    valueFlagD0E0 = dataSet.DataGridItemList[dataGridListNo].Value;
                    // Stepping back cancels the increment at the end of the loop. The next field
                    // entry with the same number then lands on this same grid item.
                    dataGridListNo--;
                }
                else
                if (readType == InputValueType.Division && displayType == InputValueType.Hexadecimal)
                {
                    for (var i = 0; i < candidateList.Length; i++)
                    {
                        if (value == candidateList[i])
                        {
                            value = candidateValueList[i];
                            break;
                        }
                    }
                    var tempString = "";
                    for (var i = 0; i < 8; i++)
                    {
                        if (i >= (startPosInt - 1) && i <= (endPosInt - 1))
                        {
                            if (i == startPosInt - 1)
                                tempString += value;
                        }
                        else
                        {
                            tempString += "0";
                        }
                    }
                    // The running total stays in decimal digits and only the shown Value is hex.
                    // For example, total 1200000 is shown as "00124F80".
                    valueFlagD0E0 = (int.Parse(valueFlagD0E0) + int.Parse(tempString)).ToString("00000000");
                    dataSet.DataGridItemList[dataGridListNo].Value = int.Parse(valueFlagD0E0).ToString("X8");
                    dataGridListNo--;
                }
                else
                if (readType == InputValueType.Division && displayType == InputValueType.List)
                {
                    for (var i = 0; i < candidateList.Length; i++)
                    {
                        if (value == candidateList[i])
                        {
                            value = candidateValueList[i];
                            break;
                        }
                    }
                    var tempString = "";
                    for (var i = 0; i < 8; i++)
                    {
                        if (i >= (startPosInt - 1) && i <= (endPosInt - 1))
                        {
                            if (i == startPosInt - 1)
                                tempString += value;
                        }
                        else
                        {
                            tempString += "0";
                        }
                    }

                    // This sum is plain decimal text without padding, for example "300". It is
                    // compared as-is against the item's CandidateValue entries.
                    tempString = (int.Parse(valueFlagD0E0) + int.Parse(tempString)).ToString();
                    var tempCandidateList = dataSet.DataGridItemList[dataGridListNo].Candidate.Split('|');
                    var tempValueList = dataSet.DataGridItemList[dataGridListNo].CandidateValue.Split('|');
                    for (var i = 0; i < tempValueList.Length; i++)
                    {
                        if (tempString == tempValueList[i])
                        {
                            dataSet.DataGridItemList[dataGridListNo].Value = tempCandidateList[i];
                            break;
                        }
                    }
                    // The running total keeps the merged number, so the next field entry with the
                    // same number adds to it.
                    valueFlagD0E0 = tempString;
                    dataGridListNo--;
                }
                else
                if (readType == InputValueType.Division && displayType == InputValueType.Division)
                {
                    // The label is kept only if the grid item's own candidate list contains it.
                    var tempCandidateList = dataSet.DataGridItemList[dataGridListNo].Candidate.Split('|');
                    for (var i = 0; i < tempCandidateList.Length; i++)
                    {
                        if (value == tempCandidateList[i])
                        {
                            dataSet.DataGridItemList[dataGridListNo].Value = value;
                            break;
                        }
                    }
                }
                #endregion

                // FileVersion3 receives value after any rewriting above, such as precision scaling
                // or 8-digit padding. It also receives the file's own candidate list and
                // positions.
                FileVersion3(dataSet.DataGridItemList[dataGridListNo], value, candidateList, startPosInt, endPosInt, fileVersion);

                // The cursor moves to the next grid item, so a file in the same order as the grid
                // needs no search.
                dataGridListNo++;
            }

            // Reaching the end means every entry either matched a grid item or was a skipped digit
            // field.
            return true;
        }

        /// <summary>
        /// Output file acquisition processing of version 1.0.0.4 or less
        /// </summary>
        /// <param name="item"> Processing item</param>
        /// <param name="fromValue"> Value before conversion</param>
        /// <param name="fromCandidate"> Options before conversion</param>
        /// <param name="fromStartPos"> Start position before conversion</param>
        /// <param name="fromEndPos"> End position before conversion</param>
        private void FileVersion3(ParameterSettingDataSet.DataGridItem item, string fromValue, string[] fromCandidate, int fromStartPos, int fromEndPos, string fileVersion)
        {
            // The fixes below apply only when SoftManage.VersionCheck compares fileVersion against
            // FILE_VERSION_3 and returns exactly 1.
            if (SoftManage.VersionCheck(fileVersion, FILE_VERSION_3) == 1)
            {
                // These fixes depend on the device series. They remap a value by its index in the
                // old candidate list rather than by its label text.
                var targetType = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;

                if (targetType == "VC2" && item.ParameterNo == "P505")
                {
                    // The index of the file value in the file's candidate list defaults to 0 when
                    // no label matches. For example, file candidates "A|B|C" with value "B" give
                    // index 1.
                    if (fromCandidate.Count() != 0)
                    {
                        var i = 0;
                        for (var j = 0; j < fromCandidate.Count(); j++)
                        {
                            if (fromCandidate[j] == fromValue)
                            {
                                i = j;
                                break;
                            }
                        }
                        var dataSet = Data as ParameterSettingDataSet;
                        // The first grid item numbered P505 supplies the current Candidate,
                        // InitValue and label list, and the label at the same index becomes item's
                        // Value. An index past the end of that list would throw.
                        foreach (var fromItem in dataSet.DataGridItemList)
                        {
                            if (fromItem.ParameterNo == "P505")
                            {
                                var target = fromItem.Candidate.Split('|');
                                item.Candidate = fromItem.Candidate;
                                item.InitValue = fromItem.InitValue;
                                item.Value = target[i];
                                break;
                            }
                        }
                    }
                }
                // VPS devices get the same index remapping for P012, and for P710 as well.
                if (targetType == "VPS")
                {
                    if (item.ParameterNo == "P012")
                    {
                        if (fromCandidate.Count() != 0)
                        {
                            var i = 0;
                            for (var j = 0; j < fromCandidate.Count(); j++)
                            {
                                if (fromCandidate[j] == fromValue)
                                {
                                    i = j;
                                    break;
                                }
                            }
                            var dataSet = Data as ParameterSettingDataSet;
                            foreach (var fromItem in dataSet.DataGridItemList)
                            {
                                if (fromItem.ParameterNo == "P012")
                                {
                                    var target = fromItem.Candidate.Split('|');
                                    item.Candidate = fromItem.Candidate;
                                    item.InitValue = fromItem.InitValue;
                                    item.Value = target[i];
                                    break;
                                }
                            }
                        }
                    }
                    if (item.ParameterNo == "P710")
                    {
                        if (fromCandidate.Count() != 0)
                        {
                            // For P710, only the digit field at position 2 to 2 is remapped, and
                            // only in files whose entry uses that exact range.
                            if (fromStartPos == 2 && fromEndPos == 2)
                            {
                                var i = 0;
                                for (var j = 0; j < fromCandidate.Count(); j++)
                                {
                                    if (fromCandidate[j] == fromValue)
                                    {
                                        i = j;
                                        break;
                                    }
                                }
                                var dataSet = Data as ParameterSettingDataSet;
                                foreach (var fromItem in dataSet.DataGridItemList)
                                {
                                    if (fromItem.ParameterNo == "P710")
                                    {
                                        // The source item must be the P710 grid item with the same
                                        // 2 to 2 range, so other fields of that parameter are not
                                        // used.
                                        if (fromItem.StartPos == 2 && fromItem.EndPos == 2)
                                        {
                                            var target = fromItem.Candidate.Split('|');
                                            item.Candidate = fromItem.Candidate;
                                            item.InitValue = fromItem.InitValue;
                                            item.Value = target[i];
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set XML data to Data Set
        /// </summary>
        /// <param name="nodeList">XML data</param>
        /// <returns>SUCCESS:True FAIL:False</returns>
        public bool SetOldSaveFile(XmlNodeList nodeList)
        {
            // Holds the parsed REFLECTION integer.
            var giveoriginal_read = 0;
            var setData = true;
            // A single double holds each numeric attribute as it is parsed. An Org* field is
            // assigned only when its own TryParse succeeds.
            var tempCalcVal = 0.0;
            var tempDataGridItemList = new List<ParameterSettingDataSet.DataGridItem>();

            foreach (XmlNode element in nodeList)
            {
                // Unlike UpdateNodeListToDataSet, every node creates a new item, and ReadingFile
                // marks it as loaded from a file.
                var parameter = new ParameterSettingDataSet.DataGridItem();
                parameter.ReadingFile = true;

                foreach (XmlAttribute attr in element.Attributes)
                {
                    if (attr.Name == PARAMETER_NO)
                    {
                        parameter.ParameterNo = LanguageXmlSettings.getTranslatedValue(attr);
                        errParameterNo = parameter.ParameterNo;                        
                    }
                    else
                    if (attr.Name == DEVICE_NO)
                    {
                        parameter.DeviceNo = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == NAME)
                    {
                        parameter.Name = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == VALUE)
                    {
                        // The raw text is always kept in Value, and OrgValue is set only when the
                        // text parses as a double.
                        if (double.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out tempCalcVal))
                        {
                            parameter.OrgValue = tempCalcVal;
                        }
                        parameter.Value = LanguageXmlSettings.getTranslatedValue(attr);

                    }
                    else
                    if (attr.Name == INIT_VALUE)
                    {
                        if (double.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out tempCalcVal))
                        {
                            parameter.OrgInitValue = tempCalcVal;
                        }
                        parameter.InitValue = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == UNIT)
                    {
                        // The file's unit fills both Unit and ViewUnit.
                        parameter.Unit = LanguageXmlSettings.getTranslatedValue(attr);
                        parameter.ViewUnit = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == REF_UNIT)
                    {
                        parameter.RefUnit = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == PRECISION)
                    {
                        parameter.Precision = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == REF_PRECISION)
                    {
                        parameter.RefPrecision = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == MIN_VALUE)
                    {
                        if (double.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out tempCalcVal))
                        {
                            parameter.OrgMinValue = tempCalcVal;
                        }
                        parameter.MinValue = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == MAX_VALUE)
                    {
                        if (double.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out tempCalcVal))
                        {
                            parameter.OrgMaxValue = tempCalcVal;
                        }
                        parameter.MaxValue = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == CANDIDATE)
                    {
                        parameter.Candidate = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == HIDDEN)
                    {
                        parameter.Hidden = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                    else
                    if (attr.Name == GROUP)
                    {
                        List<int> temp;
                        // GROUP is a '|'-separated list of integers. Text that does not parse
                        // fails the whole read.
                        if (StringManipulations.ToIntValueList(LanguageXmlSettings.getTranslatedValue(attr), out temp, '|'))
                        {
                            parameter.Group = temp;
                        }
                        else
                        {
                            // The break skips the rest of this node's attributes, but the partly
                            // filled item is still added and later nodes are still read.
                            setData = false;
                            break;
                        }
                    }
                    else
                    if (attr.Name == REFLECTION)
                    {
                        // A REFLECTION value that is not an integer fails the read in the same way
                        // as a bad GROUP.
                        if (int.TryParse(LanguageXmlSettings.getTranslatedValue(attr), out giveoriginal_read))
                        {
                            parameter.Reflection = giveoriginal_read;
                        }
                        else
                        {
                            setData = false;
                            break;
                        }
                    }
                    else
                    if (attr.Name == INDEX_NO)
                    {
                        parameter.IndexNo = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                }
                // Items are collected first and only put into the data set after all nodes are
                // read.
                tempDataGridItemList.Add(parameter);
            }

            var thisParameterSettingDataSet = Data as ParameterSettingDataSet;
            // The existing grid is replaced even when setData is false, so a failed read still
            // leaves the items that were read.
            thisParameterSettingDataSet.ClearDataGridItemList();
            foreach (var temp in tempDataGridItemList)
            {
                // Each item gets the value-change and motor-type handlers before it is added, so
                // later edits reach the window.
                temp.InputValueChanged += new System.ComponentModel.PropertyChangedEventHandler(multiEdit_InputValueChangedHandler);
                temp.MotorTypeChanged += new System.ComponentModel.PropertyChangedEventHandler(motorTypeChangedHandler);
                thisParameterSettingDataSet.AddDataGridItem(temp);
            }

            // Only a clean read refreshes the grid and puts fileName into the title. Any failed
            // attribute instead shows ERROR_READ_XML.
            if (setData)
            {
                setDataGrid(true);
                Title = WINDOW_TITLE + fileName;
            }
            else
            {
                MessageBox.Show(ERROR_READ_XML, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // An empty node list still clears the grid and refreshes it, but the method reports
            // false.
            if (tempDataGridItemList.Count.Equals(0)) setData = false;

            // errParameterNo is cleared before returning.
            errParameterNo = "";
            return setData;
        }

        /// <summary>
        /// Set file to Data Set
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>SUCCESS:True FAIL:False</returns>
        public bool SetOldFileToDataSet(string path)
        {
            var setData = true;

            // checkFileType chooses the reader: 0 shows the path in a warning and fails, 1 is the
            // comma-separated VC format, 2 goes to setVCIIData. Any other result returns true with
            // nothing loaded.
            switch (checkFileType(path))
            {
                case 0:
                    MessageBox.Show(LanguageXmlSettings.getValue("commonNonParameterFileError") + path, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                    setData = false;
                    break;
                case 1:
                    setData = setVCData(path);
                    break;
                case 2:
                    setData = setVCIIData(path);
                    break;
            }

            return setData;
        }

        /// <summary>
        /// Set VC data to Data Set
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>SUCCESS:True FAIL:False</returns>
        private bool setVCData(string path)
        {
            var setData = true;
            // The firmware value is fetched, but the result is not stored.
            GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.FirmWare);
            var dataSet = Data as ParameterSettingDataSet;
            string[] line;
            var parameterNo = "";
            var unit = "";
            var initValue = "";
            var value = "";
            var valueType = "";
            var hidden = "";
            // The file is read as text in Encoding.Default, one comma-separated line at a time.
            using (var cr = new StreamReader(path, Encoding.Default))
            {
                // rule maps a parameter number to a list of integers. Element 0 picks the
                // conversion routine and element 1 is passed to it.
                GetVCtoVC2Rule(out Dictionary<string, List<int>> rule);
                string str;
                var count = 0;
                // Reading stops at the end of the file or once every grid item has been given a
                // line.
                while ((str = cr.ReadLine()) != null && count < dataSet.DataGridItemList.Count)
                {
                    line = str.Split(',');
                    // Only lines with exactly nine fields that start with "DEF" are parameter
                    // lines. Fields 2 and 6 are not used.
                    if (line.GetLength(0) == 9 && line[0] == "DEF")
                    {
                        parameterNo = line[1];
                        unit = line[3];
                        initValue = line[4];
                        value = line[5];
                        valueType = line[7];
                        hidden = line[8];

                        // Lines are matched by position: the DEF line number count must carry the
                        // same parameter number as grid item count, or that grid item is left as
                        // it is.
                        if (parameterNo == dataSet.DataGridItemList[count].ParameterNo)
                        {
                            errParameterNo = dataSet.DataGridItemList[count].ParameterNo;

                            var list = new List<int>();
                            // A parameter with no rule is treated as [1, 1], which selects routine
                            // A1 with argument 1.
                            if (rule.ContainsKey(parameterNo))
                            {
                                list = rule[parameterNo];
                            }
                            else
                            {
                                list.Add(1);
                                list.Add(1);
                            }

                            var tempMinValue = "";
                            var tempMaxValue = "";

                            // Hidden is set on the item at count before conversion, which matters
                            // when a routine moves count through the ref parameter.
                            dataSet.DataGridItemList[count].Hidden = hidden;

                            // count is passed by ref, so a routine can move the cursor. The Org*
                            // updates below then apply to whichever item count points at
                            // afterwards.
                            switch (list[0])
                            {
                                case 1:
                                    VCtoVC2ConvertRuleA1(list[1], ref unit, ref initValue, ref value, ref valueType, ref tempMinValue, ref tempMaxValue, ref count); break;
                                case 2:
                                    VCtoVC2ConvertRuleA2(ref count); break;
                                case 3:
                                    VCtoVC2ConvertRuleA3(list[1], ref initValue, ref value, ref valueType, ref tempMinValue, ref tempMaxValue, ref count); break;
                                case 4:
                                    VCtoVC2ConvertRuleA4(list[1], ref initValue, ref value, ref valueType, ref tempMinValue, ref tempMaxValue, ref count); break;
                                case 5:
                                    // For rules 5 to 8, valueType is replaced with the grid item's
                                    // InitValue before the call, and the file's value type is not
                                    // used.
                                    valueType = dataSet.DataGridItemList[count].InitValue;
                                    VCtoVC2ConvertRuleA5(list[1], ref initValue, ref value, ref valueType, ref count); break;
                                case 6:
                                    valueType = dataSet.DataGridItemList[count].InitValue;
                                    VCtoVC2ConvertRuleA6(list[1], ref initValue, ref value, ref valueType, ref count); break;
                                case 7:
                                    valueType = dataSet.DataGridItemList[count].InitValue;
                                    VCtoVC2ConvertRuleA7(list[1], ref initValue, ref value, ref valueType, ref count); break;
                                case 8:
                                    valueType = dataSet.DataGridItemList[count].InitValue;
                                    VCtoVC2ConvertRuleA8(list[1], ref initValue, ref value, ref valueType, ref count); break;
                                case 9:
                                    VCtoVC2ConvertRuleA9(list[1], ref unit, ref initValue, ref value, ref valueType, ref tempMinValue, ref tempMaxValue, ref count); break;
                                case 10:
                                    VCtoVC2ConvertRuleA10(list[1], ref unit, ref initValue, ref value, ref valueType, ref tempMinValue, ref tempMaxValue, ref count); break;
                                // An unknown rule number falls back to A1.
                                default:
                                    VCtoVC2ConvertRuleA1(list[1], ref unit, ref initValue, ref value, ref valueType, ref tempMinValue, ref tempMaxValue, ref count); break;
                            }

                            // The Org* doubles are filled in from the item's text fields after
                            // conversion. Text that does not parse leaves the old Org* value in
                            // place.
                            if (double.TryParse(dataSet.DataGridItemList[count].InitValue, out double tempInitValue))
                            {
                                dataSet.DataGridItemList[count].OrgInitValue = tempInitValue;
                            }
                            // A minimum given by the conversion routine takes priority. Otherwise
                            // the item's existing MinValue is used, and the maximum below follows
                            // the same rule.
                            if (string.IsNullOrEmpty(tempMinValue))
                            {
                                if (double.TryParse(dataSet.DataGridItemList[count].MinValue, out double tempSignedValue))
                                {
                                    dataSet.DataGridItemList[count].OrgMinValue = tempSignedValue;
                                }
                            }
                            else
                            {
                                if (double.TryParse(tempMinValue, out double tempSignedValue))
                                {
                                    dataSet.DataGridItemList[count].OrgMinValue = tempSignedValue;
                                }
                            }
                            if (string.IsNullOrEmpty(tempMaxValue))
                            {
                                if (double.TryParse(dataSet.DataGridItemList[count].MaxValue, out double tempFixedValue))
                                {
                                    dataSet.DataGridItemList[count].OrgMaxValue = tempFixedValue;
                                }
                            }
                            else
                            {
                                if (double.TryParse(tempMaxValue, out double tempFixedValue))
                                {
                                    dataSet.DataGridItemList[count].OrgMaxValue = tempFixedValue;
                                }
                            }
                            // With a RefPrecision, OrgValue undoes the precision scaling. For
                            // example, Value "2.5" with Precision "0.1" gives 25; without
                            // RefPrecision the parsed value is stored as-is.
                            if (double.TryParse(dataSet.DataGridItemList[count].Value, out double tempValue))
                            {
                                if (dataSet.DataGridItemList[count].RefPrecision == "")
                                {
                                    dataSet.DataGridItemList[count].OrgValue = tempValue;
                                }
                                else
                                {
                                    dataSet.DataGridItemList[count].OrgValue = tempValue / double.Parse(dataSet.DataGridItemList[count].Precision);
                                }
                            }
                        }

                        // count goes up for every DEF line, matched or not, so each line uses up
                        // one grid position.
                        count++;
                    }
                }
            }

            // Only the first MOTOR_NO item is changed: its Value is padded to three digits, for
            // example "7" becomes "007", and select_motor_no takes the number.
            foreach (var item in dataSet.DataGridItemList)
            {
                if (item.ParameterNo == MOTOR_NO)
                {
                    item.Value = Convert.ToInt32(item.Value).ToString("d3");
                    select_motor_no = Convert.ToInt32(item.Value);
                    break;
                }
            }
            errParameterNo = "";

            // setData is never set to false in this method, so a read that completes returns true.
            return setData;
        }
        #endregion
    }
}

/*
 * Converts the values of one parameter into the rows of the parameter grid, following
 * per-parameter rules read from an XML table. GetVCtoVC2Rule builds a map from parameter number to
 * a pair of rule codes, chosen by the controller version held in the global settings. Each
 * VCtoVC2ConvertRuleA method first maps value, init_value and candidate through
 * VCtoVC2ConvertRuleB, then writes into ParameterSettingDataSet.DataGridItemList at the shared ref
 * index. Rows with a nonzero StartPos or EndPos are digit fields spread over consecutive rows with
 * the same ParameterNo. Methods that walk those rows leave index on the last row they handled.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Controls;
using ZalroRo.Common.Data;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Xml;
using ZalroRo.Resource;
using ZalroRo.Service;
using ZalroRo.Service.Frequency;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// ParameterSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile
    {
        /// <summary>
        /// Fills dictionaryVCtoVC2Rule with parameter number to a list of rule codes, normally two
        /// entries, taken only from "parameters" groups whose version range holds the current
        /// controller version. Any exception anywhere empties the dictionary, so the result is
        /// either the complete map or nothing.
        /// </summary>
        private void GetVCtoVC2Rule(out Dictionary<string, List<int>> dictionaryVCtoVC2Rule)
        {
            dictionaryVCtoVC2Rule = new Dictionary<string, List<int>>();
            try
            {
                // An optional leading "ver" (any case) is removed before parsing, so "Ver 2.10"
                // becomes "2.10" and then the number 2.1; versions are compared as decimal
                // numbers.
                string controllerVersion = global.GetValue(GlobalVariableSet.GlobalKeys.UCVersion) as string;
                if (controllerVersion.ToLower().StartsWith("ver"))
                {
                    controllerVersion = controllerVersion.Substring(3).Trim();
                }
                else
                    controllerVersion = controllerVersion.Trim();
                // A version string that is not numeric throws here and leads to an empty
                // dictionary.
                double controllerCandidate = double.Parse(controllerVersion);

                // The table is resolved by name from the resource settings and loaded from the
                // common data relative path; a missing or malformed file ends in the outer catch.
                string fileName = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, "AUTO",ResourceUtility.FUNCTION_AUTO,
                                    ResourceUtility.FileType.STD_VCtoVC2Convert, ResourceUtility.FUNCTION_ALL,
                                    string.Empty, true);

                string commonDataPath = GlobalVariableSet.getDataVersion();
                string path = Path.Combine(GlobalVariableSet.getCommonDataRelativePath(), fileName);
                XmlDocument xmlDocTable = new XmlDocument();
                xmlDocTable.Load(path);
                XmlAttributeCollection xacAttribute;
                // Each "parameters" element is one version range with its own list of
                // per-parameter rules as child nodes.
                foreach (XmlNode xndNode in xmlDocTable.GetElementsByTagName("parameters"))
                {
                    xacAttribute = xndNode.Attributes;
                    string stringStartVC = string.Empty;
                    string stringEndVC = string.Empty;
                    foreach (XmlAttribute xndTempAttribute in xacAttribute)
                    {
                        // Both bounds get the same "ver"-stripping as the controller version,
                        // applied to the translated attribute value.
                        if (xndTempAttribute.Name == "start_controler_version")
                        {
                            if (LanguageXmlSettings.getTranslatedValue(xndTempAttribute).ToLower().StartsWith("ver"))
                            {
                                stringStartVC = LanguageXmlSettings.getTranslatedValue(xndTempAttribute).Substring(3).Trim();
                            } else
                            {
                                stringStartVC = LanguageXmlSettings.getTranslatedValue(xndTempAttribute).Trim();
                            }
                        }

                        if (xndTempAttribute.Name == "end_controler_version")
                        {
                            if (LanguageXmlSettings.getTranslatedValue(xndTempAttribute).ToLower().StartsWith("ver"))
                            {
                                stringEndVC = LanguageXmlSettings.getTranslatedValue(xndTempAttribute).Substring(3).Trim();
                            } else
                            {
                                stringEndVC = LanguageXmlSettings.getTranslatedValue(xndTempAttribute).Trim();
                            }
                        }
                    }

                    // A missing bound is open, so an element with neither attribute matches every
                    // controller version.
                    double tempStart;
                    if (!string.IsNullOrEmpty(stringStartVC))
                    {
                        tempStart = double.Parse(stringStartVC);
                    }
                    else
                    {
                        tempStart = double.MinValue;
                    }

                    double tempEnd;
                    if (!string.IsNullOrEmpty(stringEndVC))
                    {
                        tempEnd = double.Parse(stringEndVC);
                    }
                    else
                    {
                        tempEnd = double.MaxValue;
                    }

                    // Both bounds are inclusive: a range of 2.0 to 3.0 accepts 2.0 and 3.0.
                    if (tempStart <= controllerCandidate && controllerCandidate <= tempEnd)
                    {
                        // A child node without attributes, such as a text or comment node, makes
                        // the indexing below throw, which clears the whole dictionary.
                        foreach (XmlNode xnd in xndNode.ChildNodes)
                        {
                            xacAttribute = xnd.Attributes;
                            // The first rule found for a parameter number wins; later ranges that
                            // also match cannot override it.
                            if (!dictionaryVCtoVC2Rule.ContainsKey(xacAttribute[PARAMETER_NO].Value))
                            {
                                List<int> listRule = new List<int>();
                                try
                                {
                                    string[] posSplit = xacAttribute["convert_rule"].Value.Split(':');
                                    // Empty parts default to 1: "3:2" gives [3,2], "4" gives
                                    // [4,1], ":2" gives [1,2], and "" splits into one empty part
                                    // and gives [1,1]. Three or more parts give [1,1].
                                    if(posSplit.Length == 2)
                                    {
                                        for(int i=0;i<2;i++)
                                        {
                                            if (posSplit[i].Length > 0)
                                                listRule.Add(int.Parse(posSplit[i]));
                                            else
                                                listRule.Add(1);
                                        }
                                    }else if(posSplit.Length == 1)
                                    {
                                        if(posSplit[0].Length > 0)
                                            listRule.Add(int.Parse(posSplit[0]));
                                        else
                                            listRule.Add(1);
                                        listRule.Add(1);
                                    }else
                                    {
                                        for (int i = 0; i < 2; i++)
                                            listRule.Add(1);
                                    }
                                }
                                catch
                                {
                                    // A missing convert_rule attribute or a non-integer part lands
                                    // here and appends the default pair of 1s.
                                    for (int i = 0; i < 2; i++)
                                        listRule.Add(1);
                                }
                                dictionaryVCtoVC2Rule.Add(xacAttribute[PARAMETER_NO].Value, listRule);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Clearing here removes entries added before the failure, so callers never see a
                // partial map.
                dictionaryVCtoVC2Rule.Clear();
            }
        }

        /// <summary>
        /// Full conversion of one row: rule-B mapping, then unit/precision, current value, initial
        /// value and min/max range. A row with a StartPos or EndPos is sent to
        /// VCtoVC2ConvertVCDataByDivParameter instead, which may advance index across the rows of
        /// the same parameter.
        /// </summary>
        private void VCtoVC2ConvertRuleA1(int ruleB, ref string unit, ref string candidate, ref string value, ref string init_value,
                                          ref string refOrgMinValue, ref string refOrgMaxValue, ref int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            VCtoVC2ConvertRuleB(ruleB, ref candidate, ref value, ref init_value, index);
            if (setting.DataGridItemList[index].StartPos == 0 && setting.DataGridItemList[index].EndPos == 0)
            {
                // The unit step must run first: it can set Precision and RefPrecision, which the
                // value, init and min/max steps read. It can also reformat init_value by ref
                // before VCtoVC2ConvertVCDataByInitValue uses it.
                VCtoVC2ConvertVCDataByRefUnitPrecision(unit, ref init_value, index);
                VCtoVC2ConvertVCDataByValue(value, index);
                VCtoVC2ConvertVCDataByInitValue(init_value, index);
                VCtoVC2ConvertVCDataByMinMaxValue(candidate, ref refOrgMinValue, ref refOrgMaxValue, index);
            }
            else
            {
                VCtoVC2ConvertVCDataByDivParameter(ref candidate, ref value, ref init_value, ref index);
            }
        }

        /// <summary>
        /// Skips the run of rows that share the ParameterNo at index, leaving index on the last row
        /// of that run. For ParameterNo rows [P1,P1,P2] starting at 0, index stops at 1; if the run
        /// reaches the end of the list, index stops at Count-1.
        /// </summary>
        private void VCtoVC2ConvertRuleA2(ref int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            string no = setting.DataGridItemList[index].ParameterNo;
            do
            {
                if (no != setting.DataGridItemList[index].ParameterNo)
                {
                    index -= 1;
                    return;
                }
                index += 1;
            } while (setting.DataGridItemList.Count != index);
            index -= 1;
        }

        /// <summary>
        /// Same as VCtoVC2ConvertRuleA1 but without the unit/precision step, so the row's existing
        /// Precision and RefPrecision drive the scaling.
        /// </summary>
        private void VCtoVC2ConvertRuleA3(int ruleB, ref string candidate, ref string value, ref string init_value,
                                          ref string refOrgMinValue, ref string refOrgMaxValue, ref int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            VCtoVC2ConvertRuleB(ruleB, ref candidate, ref value, ref init_value, index);
            if (setting.DataGridItemList[index].StartPos == 0 && setting.DataGridItemList[index].EndPos == 0)
            {
                VCtoVC2ConvertVCDataByValue(value, index);
                VCtoVC2ConvertVCDataByInitValue(init_value, index);
                VCtoVC2ConvertVCDataByMinMaxValue(candidate, ref refOrgMinValue, ref refOrgMaxValue, index);
            }
            else
            {
                VCtoVC2ConvertVCDataByDivParameter(ref candidate, ref value, ref init_value, ref index);
            }
        }

        /// <summary>
        /// Like VCtoVC2ConvertRuleA3 but leaves the row's MinValue and MaxValue untouched; only
        /// value and initial value are written.
        /// </summary>
        private void VCtoVC2ConvertRuleA4(int ruleB, ref string candidate, ref string value, ref string init_value,
                                          ref string refOrgMinValue, ref string refOrgMaxValue, ref int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            VCtoVC2ConvertRuleB(ruleB, ref candidate, ref value, ref init_value, index);
            if (setting.DataGridItemList[index].StartPos == 0 && setting.DataGridItemList[index].EndPos == 0)
            {
                VCtoVC2ConvertVCDataByValue(value, index);
                VCtoVC2ConvertVCDataByInitValue(init_value, index);
            }
            else
            {
                VCtoVC2ConvertVCDataByDivParameter(ref candidate, ref value, ref init_value, ref index);
            }
        }

        /// <summary>
        /// Writes only the current value for a plain row; initial value and range keep what the row
        /// already had.
        /// </summary>
        private void VCtoVC2ConvertRuleA5(int ruleB, ref string candidate, ref string value, ref string init_value, ref int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            VCtoVC2ConvertRuleB(ruleB, ref candidate, ref value, ref init_value, index);
            if (setting.DataGridItemList[index].StartPos == 0 && setting.DataGridItemList[index].EndPos == 0)
            {
                VCtoVC2ConvertVCDataByValue(value, index);
            }
            else
            {
                VCtoVC2ConvertVCDataByDivParameter(ref candidate, ref value, ref init_value, ref index);
            }
        }

        /// <summary>
        /// Writes the mapped value only if it parses as a number within the row's current
        /// MinValue..MaxValue, inclusive. It is formatted with as many decimals as the Precision
        /// string shows. Values out of range or not numeric leave Value unchanged, and InitValue is
        /// never touched.
        /// </summary>
        private void VCtoVC2ConvertRuleA6(int ruleB, ref string candidate, ref string value, ref string init_value, ref int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            VCtoVC2ConvertRuleB(ruleB, ref candidate, ref value, ref init_value, index);
            double targetValue;
            if (double.TryParse(value, out targetValue))
            {
                double min = double.Parse(setting.DataGridItemList[index].MinValue);
                double max = double.Parse(setting.DataGridItemList[index].MaxValue);
                if (min <= targetValue && max >= targetValue)
                {
                    // Decimal count is the length after the dot: Precision "0.01" gives 4-(1+1)=2,
                    // so "3.456" becomes "3.46". With no dot, IndexOf returns -1 and the whole
                    // length is used.
                    int dotIndex = setting.DataGridItemList[index].Precision.IndexOf('.');
                    int precision = setting.DataGridItemList[index].Precision.Length - (dotIndex + 1);
                    string modeTypePrecision = "F" + precision.ToString();
                    setting.DataGridItemList[index].Value = double.Parse(value).ToString(modeTypePrecision);
                }
            }
        }

        /// <summary>
        /// Keeps only the characters at positions 0, 1 and 3 counted from the right of the mapped
        /// value and replaces every other character with '0', keeping the length. The result is
        /// then stored through VCtoVC2ConvertVCDataByValue and also returned through the ref value.
        /// </summary>
        private void VCtoVC2ConvertRuleA7(int ruleB, ref string candidate, ref string value, ref string init_value, ref int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            VCtoVC2ConvertRuleB(ruleB, ref candidate, ref value, ref init_value, index);
            string val = string.Empty;
            int count = 0;
            // Builds the string in reverse: "12345" read from the right keeps '5','4', zeroes '3',
            // keeps '2', zeroes '1', giving "54020".
            for (int i = value.Length - 1; i >= 0; i--)
            {
                if (count == 0 || count == 1 || count == 3)
                {
                    val += value[i].ToString();
                }
                else
                {
                    val += "0";
                }
                count++;
            }
            value = string.Empty;
            // Reversing restores the original order, so "54020" becomes "02045".
            for (int i = val.Length - 1; i >= 0; i--)
            {
                value += val[i].ToString();
            }
            VCtoVC2ConvertVCDataByValue(value, index);
        }

        /// <summary>
        /// Multiplies the mapped value by 4 and clamps the result to the row's MinValue..MaxValue
        /// before storing it with default number formatting. A non-numeric value leaves the row
        /// unchanged.
        /// </summary>
        private void VCtoVC2ConvertRuleA8(int ruleB, ref string candidate, ref string value, ref string init_value, ref int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            VCtoVC2ConvertRuleB(ruleB, ref candidate, ref value, ref init_value, index);
            double processValue;
            if (double.TryParse(value, out processValue))
            {
                double min = double.Parse(setting.DataGridItemList[index].MinValue);
                double max = double.Parse(setting.DataGridItemList[index].MaxValue);
                // With min 0 and max 100, a value of 10 is stored as 40 and a value of 30 as 100,
                // because 120 exceeds max.
                if (min > processValue * 4)
                {
                    processValue = min;
                }
                else if (max < processValue * 4)
                {
                    processValue = max;
                }
                else
                {
                    processValue = processValue * 4;
                }
                setting.DataGridItemList[index].Value = processValue.ToString();
            }
        }

        /// <summary>
        /// Converts the row fully only when value and init_value differ as strings, compared before
        /// any rule-B mapping. Otherwise it skips every row of this parameter via
        /// VCtoVC2ConvertRuleA2, so "1.0" and "1" still count as different.
        /// </summary>
        private void VCtoVC2ConvertRuleA9(int ruleB, ref string unit, ref string candidate, ref string value, ref string init_value,
                                          ref string refOrgMinValue, ref string refOrgMaxValue, ref int index)
        {
            if(value != init_value)
                VCtoVC2ConvertRuleA1(ruleB, ref unit, ref candidate, ref value, ref init_value, ref refOrgMinValue, ref refOrgMaxValue, ref index);
            else
                VCtoVC2ConvertRuleA2(ref index);
        }

        /// <summary>
        /// Converts the row fully unless value is exactly the string "0", in which case all rows of
        /// this parameter are skipped.
        /// </summary>
        private void VCtoVC2ConvertRuleA10(int ruleB, ref string unit, ref string candidate, ref string value, ref string init_value,
                                          ref string refOrgMinValue, ref string refOrgMaxValue, ref int index)
        {
            if (value != "0")
                VCtoVC2ConvertRuleA1(ruleB, ref unit, ref candidate, ref value, ref init_value, ref refOrgMinValue, ref refOrgMaxValue, ref index);
            else
                VCtoVC2ConvertRuleA2(ref index);
        }

        /// <summary>
        /// Acts only on a unit string containing '='; only the text before the first '=' and the
        /// text between the first and second '=' are used. The results set the precision and
        /// reference fields that the later value steps depend on.
        /// </summary>
        private void VCtoVC2ConvertVCDataByRefUnitPrecision(string unit, ref string init_value, int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            if (unit.Contains("="))
            {
                string[] unitbuf = unit.Split('=');
                // A left part containing '|' selects reference handling: "P161" or
                // MASTER_SETTING_UNIT set RefUnit/RefPrecision. Any other right part containing
                // 'P' changes nothing, and a right part without 'P' becomes Precision directly.
                if (unitbuf[0].Contains("|"))
                {
                    if (unitbuf[1].Contains("P"))
                    {
                        if (unitbuf[1] == "P161")
                        {
                            setting.DataGridItemList[index].RefUnit = "P161";
                            setting.DataGridItemList[index].RefPrecision = "P161";
                        }
                        else if (unitbuf[1] == MASTER_SETTING_UNIT)
                        {
                            // For the master setting unit the reference precision is a different
                            // constant from the unit itself.
                            setting.DataGridItemList[index].RefUnit = MASTER_SETTING_UNIT;
                            setting.DataGridItemList[index].RefPrecision = MASTER_COMMAND_UNIT;
                        }
                    }
                    else
                    {
                        setting.DataGridItemList[index].Precision = unitbuf[1];
                    }
                }
                else
                {
                    // Without '|' the precision goes through SetPrecision, then init_value is
                    // reformatted to the resulting decimal count. With Precision "0.01", init "5"
                    // becomes "5.00" for the caller.
                    setting.DataGridItemList[index].SetPrecision(unitbuf[1]);
                    double init_value_num = double.Parse(init_value);
                    int dotIndex = setting.DataGridItemList[index].Precision.IndexOf('.');
                    int precision = setting.DataGridItemList[index].Precision.Substring(dotIndex + 1).Length;
                    string modeTypePrecision = "F" + precision.ToString();
                    init_value = init_value_num.ToString(modeTypePrecision);
                }
            }
        }

        /// <summary>
        /// With a RefPrecision present, the value is scaled by the numeric Precision: "25" with
        /// Precision "0.1" becomes 2.5 with default formatting. Otherwise the text is stored as
        /// given. The scaled text is not passed back to the caller.
        /// </summary>
        private void VCtoVC2ConvertVCDataByValue(string value, int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            if (!string.IsNullOrEmpty(setting.DataGridItemList[index].RefPrecision))
            {
                double valueNum = double.Parse(value);
                double precision = double.Parse(setting.DataGridItemList[index].Precision);
                valueNum *= precision;
                value = valueNum.ToString();
            }
            setting.DataGridItemList[index].Value = value;
        }

        /// <summary>
        /// Scales like VCtoVC2ConvertVCDataByValue but formats to Precision's decimal count: "25"
        /// with Precision "0.1" gives "2.5". Without a RefPrecision, InitValue is written only when
        /// the row has no Candidate list, so choice rows keep their existing initial value.
        /// </summary>
        private void VCtoVC2ConvertVCDataByInitValue(string init_value, int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            if (!string.IsNullOrEmpty(setting.DataGridItemList[index].RefPrecision))
            {
                double init_valueNum = double.Parse(init_value);
                double precision = double.Parse(setting.DataGridItemList[index].Precision);
                init_valueNum *= precision;
                int dotIndex = setting.DataGridItemList[index].Precision.IndexOf('.');
                int precision0 = setting.DataGridItemList[index].Precision.Substring(dotIndex + 1).Length;
                string modeTypePrecision = "F" + precision0.ToString();
                setting.DataGridItemList[index].InitValue = init_valueNum.ToString(modeTypePrecision);
            }
            else
            {
                if(string.IsNullOrEmpty(setting.DataGridItemList[index].Candidate))
                    setting.DataGridItemList[index].InitValue = init_value;
            }
        }

        /// <summary>
        /// Reads a "min:max" candidate into the row's range. A candidate without ':' or starting
        /// with ':' leaves the range as it was.
        /// </summary>
        private void VCtoVC2ConvertVCDataByMinMaxValue(string candidate, ref string refOrgMinValue, ref string refOrgMaxValue, int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            int splitIndex = candidate.IndexOf(':');
            if (splitIndex > 0)
            {
                // With a RefPrecision both ends are scaled and fixed-formatted: "0:100" with
                // Precision "0.5" gives MinValue "0.0" and MaxValue "50.0".
                if (!string.IsNullOrEmpty(setting.DataGridItemList[index].RefPrecision))
                {
                    double minValueNum = double.Parse(candidate.Substring(0, splitIndex));
                    double precision = double.Parse(setting.DataGridItemList[index].Precision);
                    minValueNum *= precision;
                    int dotIndex = setting.DataGridItemList[index].Precision.IndexOf('.');
                    int precisionLength = setting.DataGridItemList[index].Precision.Substring(dotIndex + 1).Length;
                    string modeTypePrecision = "F" + precisionLength.ToString();
                    setting.DataGridItemList[index].MinValue = minValueNum.ToString(modeTypePrecision);
                    minValueNum = double.Parse(candidate.Substring(splitIndex + 1));
                    minValueNum *= precision;
                    setting.DataGridItemList[index].MaxValue = minValueNum.ToString(modeTypePrecision);
                    // The unscaled ends go back to the caller only in the reference case;
                    // otherwise refOrgMinValue and refOrgMaxValue keep their incoming values.
                    refOrgMinValue = candidate.Substring(0, splitIndex);
                    refOrgMaxValue = candidate.Substring(splitIndex + 1);
                }
                else
                {
                    setting.DataGridItemList[index].MinValue = candidate.Substring(0, splitIndex);
                    setting.DataGridItemList[index].MaxValue = candidate.Substring(splitIndex + 1);
                }
            }
        }

        /// <summary>
        /// Splits one value across consecutive rows of the same ParameterNo, each holding a digit
        /// field given by StartPos and EndPos. index advances through the run and ends on its last
        /// row. A row with both positions 0 is treated as a plain value instead.
        /// </summary>
        private void VCtoVC2ConvertVCDataByDivParameter(ref string candidate, ref string value, ref string init_value, ref int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            if (setting.DataGridItemList[index].StartPos == 0 && setting.DataGridItemList[index].EndPos == 0)
            {
                VCtoVC2ConvertVCDataByValue(value, index);
                VCtoVC2ConvertVCDataByInitValue(init_value, index);
            }
            else
            {
                string no = setting.DataGridItemList[index].ParameterNo;
                do
                {
                    // Both strings are zero-padded on the left to 8 characters; the padding
                    // persists through the ref parameters, and longer strings are kept as they
                    // are.
                    if (value.Length < 8)
                    {
                        string tempValue = string.Empty;
                        for (int i = 0; i < 8 - value.Length; i++)
                        {
                            tempValue += "0";
                        }
                        value = tempValue + value;
                    }
                    if (init_value.Length < 8)
                    {
                        string tempValue = string.Empty;
                        for (int i = 0; i < 8 - init_value.Length; i++)
                        {
                            tempValue += "0";
                        }
                        init_value = tempValue + init_value;
                    }
                    // The first row always matches; the run stops at the first row with another
                    // number, and index steps back so it points at the last field row.
                    if (no != setting.DataGridItemList[index].ParameterNo)
                    {
                        index -= 1;
                        return;
                    }

                    string tempStr = string.Empty;
                    string tempInitStr = string.Empty;
                    try
                    {
                        // EndPos counts from the right, 1-based, and is the leftmost digit. For
                        // "00001234", StartPos 1 and EndPos 2 take Substring(6,2) = "34", while
                        // StartPos 3 and EndPos 4 take "12".
                        tempStr = value.Substring(value.Length - setting.DataGridItemList[index].EndPos, setting.DataGridItemList[index].EndPos - setting.DataGridItemList[index].StartPos + 1);
                        tempInitStr = init_value.Substring(init_value.Length - setting.DataGridItemList[index].EndPos, setting.DataGridItemList[index].EndPos - setting.DataGridItemList[index].StartPos + 1);
                    }
                    catch
                    {
                        // If a field position falls outside the string, the slice falls back to a
                        // string of '0' of the field width.
                        for (int i = 0; i < setting.DataGridItemList[index].EndPos - setting.DataGridItemList[index].StartPos + 1; i++)
                        {
                            tempStr += "0";
                            tempInitStr += "0";
                        }
                    }
                    // For choice fields the raw digits are looked up in CandidateValue and
                    // replaced by the entry at the same position in Candidate. With CandidateValue
                    // "00|01|10" and Candidate "x|y|z", "01" becomes "y".
                    if (!string.IsNullOrEmpty(setting.DataGridItemList[index].CandidateValue))
                    {
                        string[] candidateSplit = setting.DataGridItemList[index].CandidateValue.Split('|');
                        string[] candidateValueSplit = setting.DataGridItemList[index].Candidate.Split('|');
                        bool flg = false;
                        for (int i = 0; i < candidateSplit.Count(); i++)
                        {
                            if (tempStr == candidateSplit[i])
                            {
                                tempStr = candidateValueSplit[i];
                                flg = true;
                                break;
                            }
                        }
                        // An unmatched field falls back to the all-zero pattern and its mapped
                        // entry; if that is not listed either, the zero string itself is stored.
                        if (!flg)
                        {
                            tempStr = string.Empty;
                            for (int i = 0; i < setting.DataGridItemList[index].EndPos - setting.DataGridItemList[index].StartPos + 1; i++)
                            {
                                tempStr += "0";
                            }
                            for (int i = 0; i < candidateSplit.Count(); i++)
                            {
                                if (tempStr == candidateSplit[i])
                                {
                                    tempStr = candidateValueSplit[i];
                                    flg = true;
                                    break;
                                }
                            }
                        }

                        // The initial value goes through the same lookup and zero fallback as the
                        // current value.
                        flg = false;
                        for (int i = 0; i < candidateSplit.Count(); i++)
                        {
                            if (tempInitStr == candidateSplit[i])
                            {
                                tempInitStr = candidateValueSplit[i];
                                flg = true;
                                break;
                            }
                        }
                        if (!flg)
                        {
                            tempInitStr = string.Empty;
                            for (int i = 0; i < setting.DataGridItemList[index].EndPos - setting.DataGridItemList[index].StartPos + 1; i++)
                            {
                                tempInitStr += "0";
                            }
                            for (int i = 0; i < candidateSplit.Count(); i++)
                            {
                                if (tempInitStr == candidateSplit[i])
                                {
                                    tempInitStr = candidateValueSplit[i];
                                    flg = true;
                                    break;
                                }
                            }
                        }
                    }
                    setting.DataGridItemList[index].Value = tempStr;
                    setting.DataGridItemList[index].InitValue = tempInitStr;
                    double doubleValue;
                    // The Org fields are refreshed only from text that parses as a number; a
                    // choice label that is not numeric leaves the previous Org value in place.
                    if (double.TryParse(setting.DataGridItemList[index].InitValue, out doubleValue))
                        setting.DataGridItemList[index].OrgInitValue = doubleValue;

                    if (double.TryParse(setting.DataGridItemList[index].MinValue, out doubleValue))
                        setting.DataGridItemList[index].OrgMinValue = doubleValue;

                    if (double.TryParse(setting.DataGridItemList[index].MaxValue, out doubleValue))
                        setting.DataGridItemList[index].OrgMaxValue = doubleValue;

                    if (double.TryParse(setting.DataGridItemList[index].Value, out doubleValue))
                        setting.DataGridItemList[index].OrgValue = doubleValue;


                    // When the list ends during the run, the loop exits with index equal to Count,
                    // and the step back leaves it on the final row.
                    index += 1;
                } while (setting.DataGridItemList.Count != index);
                index -= 1;
            }
        }

        /// <summary>
        /// Maps value and init_value by rule code before conversion. The candidate argument is a
        /// '|' list from the incoming data, while Candidate and CandidateValue come from the row at
        /// index. A value with no match keeps its text.
        /// </summary>
        private void VCtoVC2ConvertRuleB(int rule, ref string candidate, ref string value, ref string init_value, int index)
        {
            ParameterSettingDataSet setting = this.Data as ParameterSettingDataSet;
            // Rule 1 is positional: with candidate "0|1|2" and row Candidate "10|20|30", value "1"
            // becomes "20". The mapping applies only when the incoming list has at least two
            // entries and the position exists in the row list.
            if (rule == 1)
            {
                string[] candidateArray = candidate.Split('|');
                if (candidateArray.Length >= 2)
                {
                    int targetIndex = -1;
                    string[] candidateValueArray = setting.DataGridItemList[index].Candidate.Split('|');
                    for (int i = 0; i < candidateArray.Length; i++)
                    {
                        if (candidateArray[i] == value)
                        {
                            // 候補値に対応させる
                            targetIndex = i;
                            break;
                        }
                    }
                    if (targetIndex > -1 && (targetIndex) < candidateValueArray.Length)
                    {
                        value = candidateValueArray[targetIndex];
                    }
                    targetIndex = -1;
                    for (int i = 0; i < candidateArray.Length; i++)
                    {
                        if (candidateArray[i] == init_value)
                        {
                            // 候補値に対応させる
                            targetIndex = i;
                            break;
                        }
                    }
                    if (targetIndex > -1 && (targetIndex) < candidateValueArray.Length)
                    {
                        init_value = candidateValueArray[targetIndex];
                    }
                }
            }
            else if (rule == 2)
            {
                // Rule 2 searches the row's own Candidate list for value and init_value and
                // assigns the matching entry back.
                int targetIndex = -1;
                string[] candidateValueArray = setting.DataGridItemList[index].Candidate.Split('|');
                for (int i = 0; i < candidateValueArray.Length; i++)
                {
                    if (candidateValueArray[i] == value)
                    {
                        // 候補値に対応させる
                        targetIndex = i;
                        break;
                    }
                }
                if (targetIndex > -1 && (targetIndex) < candidateValueArray.Length)
                {
                    value = candidateValueArray[targetIndex];
                }
                targetIndex = -1;
                for (int i = 0; i < candidateValueArray.Length; i++)
                {
                    if (candidateValueArray[i] == init_value)
                    {
                        // 候補値に対応させる
                        targetIndex = i;
                        break;
                    }
                }
                if (targetIndex > -1 && (targetIndex) < candidateValueArray.Length)
                {
                    init_value = candidateValueArray[targetIndex];
                }
            }
            else if (rule == 3)
            {
                // Rule 3 finds value in the row's CandidateValue list and takes the entry at the
                // same position from the row's Candidate list.
                int targetIndex = -1;
                string[] candidateBufferArray = setting.DataGridItemList[index].CandidateValue.Split('|');
                for (int i = 0; i < candidateBufferArray.Length; i++)
                {
                    if (candidateBufferArray[i] == value)
                    {
                        // 候補値のインデックスを取得する
                        targetIndex = i;
                        break;
                    }
                }
                if (targetIndex > -1 && (targetIndex) < candidateBufferArray.Length)
                {
                    string[] candidateValueArray = setting.DataGridItemList[index].Candidate.Split('|');
                    value = candidateValueArray[targetIndex];
                }
                targetIndex = -1;
                for (int i = 0; i < candidateBufferArray.Length; i++)
                {
                    if (candidateBufferArray[i] == init_value)
                    {
                        // 候補値のインデックスを取得する
                        targetIndex = i;
                        break;
                    }
                }
                if (targetIndex > -1 && (targetIndex) < candidateBufferArray.Length)
                {
                    string[] candidateValueArray = setting.DataGridItemList[index].Candidate.Split('|');
                    init_value = candidateValueArray[targetIndex];
                }
            }
            else if(rule == 4)
            {
                // Rule 4 replaces a value by its position in the incoming candidate list: with
                // "a|b|c", value "c" becomes "2". It applies only when the list has at least two
                // entries.
                string[] candidateArray = candidate.Split('|');
                if (candidateArray.Length >= 2)
                {
                    int targetIndex = -1;
                    for (int i = 0; i < candidateArray.Length; i++)
                    {
                        if (candidateArray[i] == value)
                        {
                            // 候補値に対応させる
                            targetIndex = i;
                            break;
                        }
                    }
                    if (targetIndex > -1)
                    {
                        value = targetIndex.ToString();
                    }
                    targetIndex = -1;
                    for (int i = 0; i < candidateArray.Length; i++)
                    {
                        if (candidateArray[i] == init_value)
                        {
                            // 候補値に対応させる
                            targetIndex = i;
                            break;
                        }
                    }
                    if (targetIndex > -1)
                    {
                        init_value = targetIndex.ToString();
                    }
                }
            }
            else if (rule == 5)
            {
            }
            else
            {
                // Any other code, including 0 or a negative number, behaves like rule 1.
                this.VCtoVC2ConvertRuleB(1, ref candidate, ref value, ref init_value, index);
            }
        }
    }
}

/*
 * Scans every cell of an Excel workbook, row by row, for marker cells such as "P12" and collects
 * three things for each marker: the marker text, a start number from the next cell, and a numeric
 * value found after one more skipped cell. Three flags carry this state across cells and rows, so
 * a marker near the end of a row is completed from the following row. Returns true once the whole
 * file is read and false on any exception, in which case the lists may already hold partial
 * results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ExcelDataReader;
using ExcelDataReader.Log;

namespace ZalroRo.Common.Data
{
    public class ExcelDataRead
    {
        /// <summary>
        /// Results are appended to the caller's lists and never cleared, so pass empty lists if the
        /// three lists must line up entry for entry with the markers.
        /// </summary>
        public bool Openxlsx(string path, ref List<string> ParaNumlist ,ref List<int> ParaStartlist ,ref List<double> ParaDatalist   )
        {

            // Set by a marker and consumed by the very next cell, null or not.
            bool EnableParaNum = false;
            // Set by a marker and kept set until a numeric value is stored.
            bool RKEnable = false;
            // Becomes true on the cell after the start cell, which is skipped, so the value comes
            // from the third cell after the marker or later.
            bool GetDataFlg = false;
            double RuleLocation;
            int XlsxParaNum;

            try
            {
                using (var stream = File.Open(path, FileMode.Open, FileAccess.Read))
                {
                    var configuration = new ExcelReaderConfiguration()
                    {
                        Password = "WORKBOOK_PASSWORD_PLACEHOLDER",
                    };
                    using (var reader = ExcelReaderFactory.CreateReader(stream, configuration))
                    {
                        try
                        {
                            while (reader.Read())
                            {
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    var val = (reader.GetValue(i));
                                    if (val != null)
                                    {
                                        var String = val.ToString();
                                        if (EnableParaNum)
                                        {
                                            EnableParaNum = false;
                                            var ParaStartString = String.Split('-');
                                            // For example "4-9" yields 9 and "5" yields 5; a
                                            // non-integer part throws, and the method returns
                                            // false.
                                            if (ParaStartString.Length == 1)
                                            {
                                                ParaStartlist.Add(int.Parse(ParaStartString[0]));
                                            }
                                            else
                                            {
                                                ParaStartlist.Add(int.Parse(ParaStartString[1]));
                                            }
                                        }
                                        else if (RKEnable)
                                        {
                                            if (GetDataFlg)
                                            {
                                                // Non-numeric cells are passed over while waiting,
                                                // so the first numeric cell after the skipped one is
                                                // taken.
                                                if (Double.TryParse(String, out RuleLocation))
                                                {
                                                    ParaDatalist.Add(RuleLocation);
                                                    RKEnable = false;
                                                    GetDataFlg = false;
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                GetDataFlg = true;	//もう一個飛ばす
                                            }
                                        }

                                        // Also reached for the start cell and the skipped cell, so
                                        // a cell like "P3" in those positions begins a new marker.
                                        if (String.Substring(0, 1) == "P" && int.TryParse(String.Substring(1), out XlsxParaNum))
                                        {
                                            ParaNumlist.Add(String);
                                            RKEnable = true;
                                            EnableParaNum = true;
                                            continue;
                                        }
                                    }
                                    else if (EnableParaNum)
                                    {
                                        EnableParaNum = false;
                                        ParaStartlist.Add(0);
                                    }
                                }
                            }

                        }

                        catch (Exception ex)
                        {
                            // A failed int.Parse or a read error stops the scan here.
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

    }
}

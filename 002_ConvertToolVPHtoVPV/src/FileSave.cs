/*
 * Writes converted parameter values into a VPV settings file. proc_FileCopy unzips a
 * password-protected template into a DataSet and copies each in-range converted value into its
 * matching parameter row, rescaling precision where needed. Out-of-range values are replaced by
 * the VPV initial value and collected for one warning. It then sets precisions for parameter
 * numbers 450 to 600, copies non-empty motor fields, writes the DataSet as UTF-8 XML to a
 * temporary path and zips it to the output file. proc_SendInt reads the static FunctionCall, so
 * proc_FileCopy must set it first.
 */
using ConvertTool_VPHtoVPV;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ConvertTool_VPHtoVPV
{
    internal class FileSave
    {
        /// <summary>
        /// Shared by all instances; it is replaced at the start of each proc_FileCopy and then read
        /// by proc_SendInt.
        /// </summary>
        private static FunctionCall FunctionCall;
        /// <summary>
        /// Holds the template settings read from the zip; it is disposed and set to null when
        /// saving succeeds or throws.
        /// </summary>
        private DataSet mDataSet;
        /// <summary>
        /// Reset to empty at the start of each proc_FileCopy and set to the output path just before
        /// writing.
        /// </summary>
        public static string saveFilePath;
        private const string XML_HEADER = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

        public string SaveFileSelect(string DefaultOutputPath)
        {
            // Stays empty, and is returned as such, unless the dialog is closed with OK.
            string fileName = "";
            // The filter offers only the default path's extension, so "out.vpv" yields a pattern
            // ending in "|*.vpv".
            SaveFileDialog dialog = new SaveFileDialog()
            {
                InitialDirectory = Path.GetDirectoryName(DefaultOutputPath),
                FileName = Path.GetFileName(DefaultOutputPath),
                Filter = ConvertTool_VPHtoVPV.FunctionCall.GetLanguage("Convert_Dialog2") + "|*" + Path.GetExtension(DefaultOutputPath)
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                fileName = dialog.FileName;
            }
            return fileName;
        }

        /// <summary>
        /// Returns the first VPV row whose parameter number matches. A start position of "0"
        /// accepts any matching row; any other value also needs the row's start position to match.
        /// A null parameter number or no match gives -1.
        /// </summary>
        private int proc_SendInt(string GetParameterNo, string GetStart_Pos)
        {
            int num = -1;
            if (GetParameterNo != null)
            {
                for (int i = 0; i < FunctionCall.VPVcount; i++)
                {
                    if (GetParameterNo == FunctionCall.parameterDataTableVPV.Rows[i][(int)FunctionCall.ParaDataVPV.para_No].ToString())
                    {
                        if (GetStart_Pos == "0")
                        {
                            num = i;
                            break;
                        }
                        else if (GetStart_Pos == FunctionCall.parameterDataTableVPV.Rows[i][(int)FunctionCall.ParaDataVPV.start_Pos_No].ToString())
                        {
                            num = i;
                            break;
                        }
                    }
                }
            }
            return num;
        }

        public bool proc_FileCopy(string SettingsVPVParaFile, string OutputVPVFile)
        {
            // Replaces the shared FunctionCall before anything reads it; it is also passed as the
            // owner window of the error boxes below.
            FunctionCall = new FunctionCall();
            bool flag = false;
            string str = "";
            mDataSet = new DataSet();
            saveFilePath = "";

            XElement root;
            try
            {
                // A null result and any exception while unzipping or parsing both show the same
                // error naming the file and return false before anything is written.
                root = ZipRead.DecompressZipToXElement(SettingsVPVParaFile, "ZIP_PASSWORD_PLACEHOLDER");
                if (root == null)
                {
                    MessageBox.Show(FunctionCall, FunctionCall.GetLanguage("Convert_ErrorMessage1") + "\r\n" + Path.GetFileName(SettingsVPVParaFile), FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
                var SettinigsVPV_StringReader = new StringReader(root.ToString());
                mDataSet.ReadXml(SettinigsVPV_StringReader);
            }
            catch
            {
                MessageBox.Show(FunctionCall, FunctionCall.GetLanguage("Convert_ErrorMessage1") + "\r\n" + Path.GetFileName(SettingsVPVParaFile), FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // Entries with no matching VPV row or a null value are skipped, so their template
            // values stay unchanged.
            for (int i = 0; i < FunctionCall.count; i++)
            {
                int vpvIndex = proc_SendInt(FunctionCall.A_ConversionDatas[i].parameter_no, FunctionCall.A_ConversionDatas[i].start_pos);
                if ((vpvIndex != -1) && (FunctionCall.A_ConversionDatas[i].value != null))
                {
                    // Both bounds are inclusive: with min 0 and max 100, the value 100 is written,
                    // while 100.5 goes to the out-of-range branch.
                    if ((double.Parse(FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.mimvalue_No].ToString()) <= double.Parse(FunctionCall.A_ConversionDatas[i].value)) && (double.Parse(FunctionCall.A_ConversionDatas[i].value) <= double.Parse(FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.maxvalue_No].ToString())))
                    {
                        // vpvIndex indexes the template's parameter table too, so both tables must
                        // list parameters in the same row order.
                        mDataSet.Tables["parameter"].Rows[vpvIndex]["value"] = FunctionCall.A_ConversionDatas[i].value;
                        // For P160 and P161, the converted precision is stored alongside the value
                        // and no rescaling is done.
                        if (FunctionCall.A_ConversionDatas[i].ref_precision == "P160" || FunctionCall.A_ConversionDatas[i].ref_precision == "P161")
                        {
                            mDataSet.Tables["parameter"].Rows[vpvIndex]["precision"] = FunctionCall.A_ConversionDatas[i].precision;
                        }
                        // For other parameters with a non-empty, differing precision, the value is
                        // rescaled and overwrites both the row and the entry; for example, "12" at
                        // "0.1" becomes "1200" at "0.001".
                        if ((((FunctionCall.A_ConversionDatas[i].precision != FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.precision].ToString()) && (FunctionCall.A_ConversionDatas[i].ref_precision != "P160")) && (FunctionCall.A_ConversionDatas[i].ref_precision != "P161")) && !string.IsNullOrEmpty(FunctionCall.A_ConversionDatas[i].precision))
                        {
                            FunctionCall.A_ConversionDatas[i].value = this.ChangePrecision(FunctionCall.A_ConversionDatas[i].precision, FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.precision].ToString(), FunctionCall.A_ConversionDatas[i].value);
                            mDataSet.Tables["parameter"].Rows[vpvIndex]["value"] = FunctionCall.A_ConversionDatas[i].value;
                        }
                    }
                    else
                    {
                        // The original value is kept as B's candidate, and the entry takes the VPV
                        // initial value with flag 2; the dataset row is not written here, so it
                        // keeps the template value.
                        FunctionCall.B_ConversionDatas[i].candidate = FunctionCall.A_ConversionDatas[i].value;
                        FunctionCall.A_ConversionDatas[i].value = FunctionCall.parameterDataTableVPV.Rows[vpvIndex][(int)FunctionCall.ParaDataVPV.init_value].ToString();
                        FunctionCall.A_ConversionDatas[i].flag = 2;
                        FunctionCall.A_ConversionDatas[i].candidate_value = FunctionCall.VPV_CandidateValue(FunctionCall.A_ConversionDatas[i].parameter_no, FunctionCall.A_ConversionDatas[i].value, FunctionCall.A_ConversionDatas[i].start_pos);
                        flag = true;
                        // The warning lists each parameter with the value held in B's entry, not
                        // A's.
                        str = str + FunctionCall.A_ConversionDatas[i].parameter_no + "=" + FunctionCall.B_ConversionDatas[i].value + "\r\n";
                        if (!FunctionCall.ChangeValue)
                        {
                            FunctionCall.ChangeValue = true;
                        }
                    }
                }
            }
            if (flag)
            {
                MessageBox.Show(FunctionCall.GetLanguage("commonReadDataOutofRange") + str + FunctionCall.GetLanguage("commonInitValSetSettingVal"), FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            for (int i = 0; i < FunctionCall.VPVcount; i++)
            {
                // A failed parse leaves paraNumber at 0, which falls outside 450–600, so that row is
                // skipped.
                int.TryParse(mDataSet.Tables["parameter"].Rows[i]["parameter_no"].ToString().Replace("P", ""), out var paraNumber);
                // Dataset rows and VPV table rows are matched by index here too; only rows with a
                // non-empty reference precision get FunctionCall.Precision for that row.
                if (((450 <= paraNumber) && (paraNumber <= 600)) && (FunctionCall.parameterDataTableVPV.Rows[i][(int)FunctionCall.ParaDataVPV.ref_precision].ToString() != ""))
                {
                    mDataSet.Tables["parameter"].Rows[i]["precision"] = FunctionCall.Precision(i);
                }
            }
            // Motor fields go to the first device_motor_info row, in the column named by
            // motorXmlAttrStr; the "function" attribute and empty converted values keep the
            // template's value.
            for (int i = 0; i < FunctionCall.deviceDataInfo.Length; i++)
            {
                if (((FunctionCall.motorXmlAttrStr[i] != "function") && (FunctionCall.AfterDeviceDataInfo[i] != "")))
                {
                    mDataSet.Tables["device_motor_info"].Rows[0][FunctionCall.motorXmlAttrStr[i]] = FunctionCall.AfterDeviceDataInfo[i];
                }
            }
            saveFilePath = OutputVPVFile;

            try
            {
                // The XML goes to a temporary path derived from the output path and is then zipped
                // to the output itself.
                string xmlPath = ZipRead.GetTempSavePath(saveFilePath);
                // UTF8Encoding(true) writes a byte order mark, followed by the explicit header
                // line and then the DataSet's XML.
                using (var sw = new StreamWriter(xmlPath, true, new UTF8Encoding(true)))
                {
                    sw.WriteLine(XML_HEADER);
                    mDataSet.WriteXml(sw);
                }

                // A false result from zipping ends the save with false.
                if (!ZipRead.CompressFileToZip(saveFilePath, xmlPath, true, false)) { return false; }

                if (mDataSet != null)
                {
                    mDataSet.Dispose();
                    mDataSet = null;
                }


            }
            catch (Exception)
            {
                // An exception while writing or zipping disposes the dataset and reports failure.
                if (mDataSet != null)
                {
                    mDataSet.Dispose();
                    mDataSet = null;
                }


                return false;
            }
            return true;
        }
        /// <summary>
        /// Appends one zero per character by which the VPV precision string is longer than the VPH
        /// one. For example, precisions "0.1" (3 chars) and "0.001" (5 chars) turn "12" into "1200".
        /// When it is shorter, the value is cut toward zero to the VPV decimal places, so "5.05" at
        /// "0.01" becomes "5.0" at "0.1" and "5" at "1".
        /// </summary>
        private string ChangePrecision(string precisionVPH, string precisionVPV, string CnValue)
        {
            var VPH = precisionVPH.Length;
            // Holds a length difference, not a precision; when it is zero, the loop below does not
            // run and the value comes back unchanged.
            var VPV = precisionVPV.Length - VPH;

            if (VPV < 0)
            {
                // Decimal places are the VPV precision length minus two for the leading "0.", so
                // "0.01" gives 2 and "1" gives 0.
                var places = Math.Max(precisionVPV.Length - 2, 0);
                var factor = (decimal)Math.Pow(10, places);
                // Parsing uses the invariant culture, so the value must use "." as its decimal
                // separator.
                var cut = decimal.Truncate(decimal.Parse(CnValue, System.Globalization.CultureInfo.InvariantCulture) * factor) / factor;
                // The F format keeps trailing zeros, so 5 at "0.1" is returned as "5.0".
                return cut.ToString("F" + places, System.Globalization.CultureInfo.InvariantCulture);
            }

            for (var i = 0; i < VPV; i++)
            {
                // Zeros are appended as text without parsing, so "12.5" with two extra characters
                // becomes "12.500".
                CnValue += "0";
            }
            return CnValue;
        }
    }
}

/*
 * Loads a VPH program file and checks it before use. proc_proFileSelect either takes a path from
 * an open-file dialog or reuses FunctionCall.proPath, and proc_proFileJjudgment accepts only
 * extensions listed in VPHProgramFileExtensionType. proc_fileReading parses the XML into the
 * static units and two DataTables, and ProRangeJudge validates the command and argument values in
 * those tables. Each failure shows a message box owned by the FunctionCall field, writes an entry
 * through proc_CSV and makes the chain return false. VPHProgramFileExtensionType starts empty, so
 * it must be filled before selection or every extension is rejected; promain separately shows the
 * Program_VPH form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Data;

namespace ConvertTool_VPHtoVPV
{
    class ProgramOperation
    {
        /// <summary>
        /// A separate FunctionCall instance created with the class; it supplies localized texts,
        /// owns the error dialogs and writes the error log through proc_CSV.
        /// </summary>
        private static FunctionCall FunctionCall = new FunctionCall();

        /// <summary>
        /// Kept across promain calls so that an undisposed form is reactivated instead of being
        /// built again.
        /// </summary>
        private static Program_VPH Program_VPH;

        /// <summary>
        /// Filled by proc_fileReading with one row per command element, using string columns in
        /// ProXmlAttrStr1 order.
        /// </summary>
        public static DataTable ProgramDataTable1;
        /// <summary>
        /// Holds one row per argument element of all commands in document order, using string
        /// columns in ProXmlAttrStr2 order. Which command an argument belongs to is known only by
        /// position, which ProRangeJudge tracks with argCount.
        /// </summary>
        public static DataTable ProgramDataTable2;

        /// <summary>
        /// Taken unchanged from the settingUnit attribute of device_info.
        /// </summary>
        public static string ProFileSettingUnit;
        /// <summary>
        /// Taken from the commandUnit attribute; an exponent form such as 1E-03 is rewritten as a
        /// decimal string such as 0.001.
        /// </summary>
        public static string ProFileCommandUnit;

        /// <summary>
        /// Inclusive bounds used by ProRangeJudge; PositionMin and PositionMax equal the limits of
        /// int.
        /// </summary>
        private const int MinZero = 0;
        private const int MinOne = 1;
        private const int INDXDIRMax = 2;
        private const int TYPEMax = 6;
        private const int SELMax = 7;
        private const int SpeedMax = 300000000;
        private const int PositionMin = -2147483648;
        private const int PositionMax = 2147483647;

        /// <summary>
        /// Attribute names read from each command and argument element; their order defines the
        /// column positions named by CMDData and argData.
        /// </summary>
        private string[] ProXmlAttrStr1 = { "name", "address", "explanation" };
        private string[] ProXmlAttrStr2 = { "name", "value", "value_type" };
        // VPHプログラムファイルの拡張子タイプ
        public static string[] VPHProgramFileExtensionType = { };
        //ProgramDataTable1の列位置（ProXmlAttrStr1の順）
        public enum CMDData
        {
            name,
            address,
            explanation
        }
        //ProgramDataTable2の列位置（ProXmlAttrStr2の順）
        public enum argData
        {
            name,
            value,
            value_type,
        }
        /*#################################################################
         *ProFileSelectメソッド
         *#################################################################
         */
        /// <summary>
        /// プログラムファイルを選択するメソッド
        /// </summary>
        /// <returns></returns>
        public bool proc_proFileSelect(string Method)
        {
            // Any value other than "Dialog" skips the dialog and validates the path already stored
            // in FunctionCall.proPath.
            if (Method == "Dialog")
            {
                var OpenFileDialog = new OpenFileDialog();
                OpenFileDialog.InitialDirectory = ".\\";
                // The filter is the localized label, a bar, then every extension as a pattern
                // joined by semicolons; with extensions .x and .y it becomes label|*.x;*.y.
                string WebFileType = FunctionCall.GetLanguage("Convert_Dialog4") + "|";
                for (int i = 0; i < VPHProgramFileExtensionType.Length; i++)
                {
                    if (i > 0)
                    {
                        WebFileType = WebFileType + ";";
                    }
                    WebFileType = WebFileType + "*" + VPHProgramFileExtensionType[i];
                }

                OpenFileDialog.Filter = WebFileType;
                OpenFileDialog.FilterIndex = 1;
                OpenFileDialog.Title = FunctionCall.GetLanguage("Convert_Dialog3");
                // RestoreDirectory makes the dialog put the process current directory back after
                // it closes.
                OpenFileDialog.RestoreDirectory = true;

                if (DialogResult.OK == OpenFileDialog.ShowDialog())
                {
                    // The chosen path is stored before the checks run, so it stays in proPath even
                    // when the file is then rejected.
                    FunctionCall.proPath = OpenFileDialog.FileName;
                    return proc_proFileJjudgment(FunctionCall.proPath);
                }

                // Cancelling returns false without a message or a log entry.
                return false;
            }
            else
            {
                return proc_proFileJjudgment(FunctionCall.proPath);
            }


        }
        /// <summary>
        /// ファイルの拡張子が正しいか判定するメソッド
        /// </summary>
        /// <param name="getFilePath"></param>
        /// <returns></returns>
        public bool proc_proFileJjudgment(string filePath)
        {

            // GetExtension keeps the leading dot, so data.ABC gives .ABC, and it gives an empty
            // string for a name without an extension. ExtensionMatch compares that result with
            // ordinal, case-sensitive equality, so listed extensions need the dot and the exact
            // case.
            string FileExtension = Path.GetExtension(filePath);
            if (ExtensionMatch(FileExtension))
            {
                //ファイルが存在していたらtrue
                return proc_fileReading(filePath);
            }
            // A rejected extension shows only the file name to the user but logs the full path.
            MessageBox.Show(FunctionCall, FunctionCall.GetLanguage("Convert_ErrorMessage3") + "\r\n" + Path.GetFileName(filePath), FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            FunctionCall.proc_CSV("error", "プログラムファイル拡張子エラー\r\n" + filePath, filePath);
            return false;

        }
        /// <summary>
        /// ファイルの拡張子を選択したファイルの拡張子と１文字ずつ配列の要素と比較するメソッド
        /// </summary>
        /// <param name="GetFileExtension"></param>
        /// <returns></returns>
        private bool ExtensionMatch(string GetFileExtension)
        {
            // A linear scan that stops at the first exact match; an empty list matches nothing.
            for (int i = 0; i < VPHProgramFileExtensionType.Length; i++)
            {
                //拡張子がVPHProgramFileExtensionTypeの各要素とマッチしたらtrue
                if (GetFileExtension == VPHProgramFileExtensionType[i])
                {
                    return true;
                }
            }
            return false;
        }
        /*#################################################################
     *fileReadingメソッド
     *#################################################################
     */
        /// <summary>
        /// ファイルを読み込んでdatagridViewに表示するメソッド
        /// </summary>
        /// <param name="getFilePath"></param>
        public bool proc_fileReading(string getFilePath)
        {
            // A missing file returns false silently, without the message and log entry that the
            // other failures produce.
            if (!File.Exists(getFilePath))
            {
                return false;
            }
            XElement xmlProFile;
            try
            {
                // Load throws on unreadable or malformed XML, and that case is reported as a
                // non-program file.
                xmlProFile = XElement.Load(getFilePath);
            }
            catch (Exception)
            {
                MessageBox.Show(FunctionCall, FunctionCall.GetLanguage("commonNonProgramFileError") + System.IO.Path.GetFileName(getFilePath), FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                FunctionCall.proc_CSV("error", "プログラムファイルエラー\r\n" + getFilePath, getFilePath);
                return false;
            }
            // Only device_info elements directly under the root are read; if there are several,
            // the units of the last one remain.
            IEnumerable<XElement> devicedatas =
                from item in xmlProFile.Elements("device_info")
                select item;
            // Each device_info needs commandUnit and settingUnit attributes, because Attribute
            // returns null for a missing one and reading Value on it then throws, which nothing
            // here catches.
            foreach (XElement devicedata in devicedatas)
            {
                //コマンド伝送単位
                ProFileCommandUnit = devicedata.Attribute("commandUnit").Value;
                // Only a value containing E is rewritten. Replace strips the 1E-0 prefix, and the
                // digit left picks the decimal: 1E-03 becomes 3, then 0.001. A digit outside 0 to
                // 7, as in 1E-08, stays as the stripped text 8. A form without that prefix, such
                // as 1E-10, keeps its original text.
                if (ProFileCommandUnit.Contains("E"))
                {
                    ProFileCommandUnit = ProFileCommandUnit.Replace("1E-0", "");
                    switch (ProFileCommandUnit)
                    {
                        case "0":
                            ProFileCommandUnit = "1";
                            break;
                        case "1":
                            ProFileCommandUnit = "0.1";
                            break;
                        case "2":
                            ProFileCommandUnit = "0.01";
                            break;
                        case "3":
                            ProFileCommandUnit = "0.001";
                            break;
                        case "4":
                            ProFileCommandUnit = "0.0001";
                            break;
                        case "5":
                            ProFileCommandUnit = "0.00001";
                            break;
                        case "6":
                            ProFileCommandUnit = "0.000001";
                            break;
                        case "7":
                            ProFileCommandUnit = "0.0000001";
                            break;
                    }
                }

                //設定単位
                ProFileSettingUnit = devicedata.Attribute("settingUnit").Value;
            }

            var filedatas1 =
                from item in xmlProFile.Elements("command")
                select item;

            // A new table on every load replaces the previous contents instead of appending to
            // them.
            ProgramDataTable1 = new DataTable();
            for (int i = 0; i < ProXmlAttrStr1.Length; i++)
            {
                ProgramDataTable1.Columns.Add(ProXmlAttrStr1[i], typeof(string));
            }
            foreach (XElement filedata in filedatas1)
            {
                DataRow datarow = ProgramDataTable1.NewRow();
                for (int i = 0; i < ProXmlAttrStr1.Length; i++)
                {
                    // A missing attribute is stored as "0", so a command without an explanation
                    // gets "0" in that column.
                    if (filedata.Attribute(ProXmlAttrStr1[i]) == null)
                    {
                        datarow[ProXmlAttrStr1[i]] = "0";
                    }
                    else if (filedata.Attribute(ProXmlAttrStr1[i]) != null)
                    {
                        datarow[ProXmlAttrStr1[i]] = filedata.Attribute(ProXmlAttrStr1[i]).Value;
                    }
                }
                ProgramDataTable1.Rows.Add(datarow);
            }


            //データテーブル2
            var filedatas2 =
                from item in xmlProFile.Elements("command").Elements("argument")
                select item;

            ProgramDataTable2 = new DataTable();
            for (int i = 0; i < ProXmlAttrStr2.Length; i++)
            {
                ProgramDataTable2.Columns.Add(ProXmlAttrStr2[i], typeof(string));
            }
            foreach (XElement filedata in filedatas2)
            {
                DataRow datarow = ProgramDataTable2.NewRow();
                for (int i = 0; i < ProXmlAttrStr2.Length; i++)
                {
                    // The same default of "0" applies to missing name, value or value_type
                    // attributes.
                    if (filedata.Attribute(ProXmlAttrStr2[i]) == null)
                    {
                        datarow[ProXmlAttrStr2[i]] = "0";
                    }
                    else if (filedata.Attribute(ProXmlAttrStr2[i]) != null)
                    {
                        datarow[ProXmlAttrStr2[i]] = filedata.Attribute(ProXmlAttrStr2[i]).Value;
                    }
                }
                ProgramDataTable2.Rows.Add(datarow);
            }

            // The tables stay filled even when the range check fails; only the return value
            // reports the failure.
            if (!ProRangeJudge(getFilePath))
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// Checks the first 256 commands and gathers one error string per bad command. Fewer than
        /// 256 rows is reported as a program file error, since the loop count is fixed.
        /// </summary>
        private bool ProRangeJudge(string filePath)
        {
            // Holds one entry per faulty command. The slot at ErrorCount is always the one being
            // built, and the array grows by one after each filled slot.
            string[] ErrorRangeStr = new string[1];
            int ErrorCount = 0;
            bool ErrorFlag = false;
            // Index of the next unread row in ProgramDataTable2. It advances only for POS, HOME
            // and INDX, so arguments are matched to commands purely by their order. The argument
            // table must have enough rows, or indexing throws.
            int argCount = 0;
            string cmdCheck = "";
            // A table with fewer than 256 commands fails before any value is checked, with the
            // same message as an unreadable file.
            if (ProgramDataTable1.Rows.Count < 256)
            {
                MessageBox.Show(FunctionCall, FunctionCall.GetLanguage("commonNonProgramFileError") + System.IO.Path.GetFileName(filePath), FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                FunctionCall.proc_CSV("error", "プログラムファイルエラー\r\n" + filePath, filePath);
                return false;
            }
            for (int Rows = 0; Rows < 256; Rows++)
            {
                cmdCheck = ProgramDataTable1.Rows[Rows][(int)CMDData.name].ToString();
                //指定外の指令か
                if (cmdCheck != "NOP" && cmdCheck != "POS" && cmdCheck != "INDX" && cmdCheck != "HOME")
                {
                    // An unknown name is recorded as row:CMD; such a command gets no argument
                    // checks and consumes no argument rows.
                    ErrorRangeStr[ErrorCount] = Rows.ToString() + ":CMD";
                }
                // NOP has no checks and consumes no argument rows.
                if (cmdCheck == "NOP")
                {
                    for (int Col = 0; Col < 7; Col++)
                    {

                    }
                }
                else if (cmdCheck == "POS")
                {
                    // POS consumes seven argument rows, because argCount is not advanced at Col 4,
                    // so Col 4 and Col 5 read the same row. Traced through, argument 0 must lie in
                    // the int range, argument 1 in 0 to SpeedMax, argument 4 in 0 to 1 and
                    // argument 5 in 0 to SELMax. Arguments 2, 3 and 6 are not checked.
                    for (int Col = 0; Col < 8; Col++)
                    {
                        double getVal;
                        // A value that does not parse leaves getVal at 0, which lies inside every
                        // range checked here, so non-numeric text is never flagged.
                        double.TryParse(ProgramDataTable2.Rows[argCount][(int)argData.value].ToString(), out getVal);
                        ErrorFlag = false;
                        //-2147483648=2147483647
                        //0=300000000 
                        //0=1 
                        //0=7
                        if (Col == 0)
                        {
                            if (getVal < PositionMin || PositionMax < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 1)
                        {
                            if (getVal < MinZero || SpeedMax < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 2)
                        {
                            argCount++;
                        }
                        else if (Col == 3)
                        {
                            argCount++;
                        }
                        else if (Col == 5)
                        {
                            if (getVal < MinZero || 1 < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 6)
                        {
                            if (getVal < MinZero || SELMax < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 7)
                        {
                            argCount++;
                        }
                        if (ErrorFlag)
                        {
                            if (ErrorRangeStr[ErrorCount] != null)
                            {
                                // argCount - 1 is the row just checked, so its name attribute is
                                // reported. Later faults of the same command are joined with 、, so
                                // faults in arguments named a and b of command row 12 give
                                // [12]:a、b.
                                ErrorRangeStr[ErrorCount] += "、" + ProgramDataTable2.Rows[argCount - 1][(int)argData.name].ToString();
                            }
                            else
                            {
                                ErrorRangeStr[ErrorCount] = "[" + Rows.ToString() + "]:" + ProgramDataTable2.Rows[argCount - 1][(int)argData.name].ToString();
                            }
                        }
                    }
                }
                else if (cmdCheck == "HOME")
                {
                    // HOME consumes six rows, since Col 2 and Col 5 do not advance argCount.
                    // Traced through, argument 0 must be 0 or 1, argument 1 within 0 to SpeedMax,
                    // argument 3 within 0 to TYPEMax and argument 4 within 0 to SELMax.
                    for (int Col = 0; Col < 8; Col++)
                    {
                        double getVal;
                        double.TryParse(ProgramDataTable2.Rows[argCount][(int)argData.value].ToString(), out getVal);
                        ErrorFlag = false;
                        //0=1; 0=300000000; 0=6; 0=7;
                        if (Col == 0)
                        {
                            if (getVal < MinZero || 1 < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 1)
                        {
                            if (getVal < MinZero || SpeedMax < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 3)
                        {
                            argCount++;
                        }
                        else if (Col == 4)
                        {
                            if (getVal < MinZero || TYPEMax < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 6)
                        {
                            if (getVal < MinZero || SELMax < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 7)
                        {
                            argCount++;
                        }
                        if (ErrorFlag)
                        {
                            if (ErrorRangeStr[ErrorCount] != null)
                            {
                                ErrorRangeStr[ErrorCount] += "、" + ProgramDataTable2.Rows[argCount - 1][(int)argData.name].ToString();
                            }
                            else
                            {
                                ErrorRangeStr[ErrorCount] = "[" + Rows.ToString() + "]:" + ProgramDataTable2.Rows[argCount - 1][(int)argData.name].ToString();
                            }
                        }
                    }

                }
                else if (cmdCheck == "INDX")
                {
                    //0=2147483647; 0=300000000; 0=2; 0=7;
                    for (int Col = 0; Col < 8; Col++)
                    {
                        double getVal;
                        double.TryParse(ProgramDataTable2.Rows[argCount][(int)argData.value].ToString(), out getVal);
                        ErrorFlag = false;
                        // INDX follows the HOME pattern and consumes six rows: argument 0 must lie
                        // within 0 to PositionMax, argument 1 within 0 to SpeedMax, argument 3
                        // within 0 to INDXDIRMax and argument 4 within 0 to SELMax.
                        if (Col == 0)
                        {
                            if (getVal < MinZero || PositionMax < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 1)
                        {
                            if (getVal < MinZero || SpeedMax < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 3)
                        {
                            argCount++;
                        }
                        else if (Col == 4)
                        {
                            if (getVal < MinZero || INDXDIRMax < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 6)
                        {
                            if (getVal < MinZero || SELMax < getVal)
                            {
                                ErrorFlag = true;
                            }
                            argCount++;
                        }
                        else if (Col == 7)
                        {
                            argCount++;
                        }
                        if (ErrorFlag)
                        {
                            if (ErrorRangeStr[ErrorCount] != null)
                            {
                                ErrorRangeStr[ErrorCount] += "、" + ProgramDataTable2.Rows[argCount - 1][(int)argData.name].ToString();
                            }
                            else
                            {
                                ErrorRangeStr[ErrorCount] = "[" + Rows.ToString() + "]:" + ProgramDataTable2.Rows[argCount - 1][(int)argData.name].ToString();
                            }
                        }
                    }

                }
                // A filled slot means this command had a fault, so the code moves to the next slot
                // and adds one, keeping ErrorRangeStr[ErrorCount] valid for the next command. The
                // last slot always stays null.
                if (ErrorRangeStr[ErrorCount] != null)
                {
                    ErrorCount++;
                    Array.Resize(ref ErrorRangeStr, ErrorRangeStr.Length + 1);
                }
            }
            // Every entry goes into the log text, but the dialog lists only the first 21 and then,
            // at the 22nd, adds an ellipsis and a note. With 30 faulty commands, the dialog shows
            // 21 and the log shows all 30.
            if (ErrorCount != 0)
            {
                string ErrorRangeOutPutCSVData = "";
                // The header text comes from the language table, and each entry after it takes one
                // line.
                string ErrorRangeOutPutData = FunctionCall.GetLanguage("Convert_ErrorMessage2-10") + "\r\n";
                for (int i = 0; i < ErrorCount; i++)
                {
                    ErrorRangeOutPutCSVData = ErrorRangeOutPutCSVData + ErrorRangeStr[i] + "\r\n";
                    if (i < 21)
                    {
                        ErrorRangeOutPutData = ErrorRangeOutPutData + ErrorRangeStr[i] + "\r\n";
                    }
                    else if (i == 21)
                    {
                        ErrorRangeOutPutData = ErrorRangeOutPutData + "・・・・・\r\n" + FunctionCall.GetLanguage("Convert_ErrorMessage2-2") + "\r\n";
                    }
                }
                MessageBox.Show(FunctionCall, ErrorRangeOutPutData, FunctionCall.GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The log names the file and lists every faulty command, one per line.
                FunctionCall.proc_CSV("error", "プログラムファイルが設定されませんでした。\r\n" + filePath + "\r\nVPH範囲外設定\r\n" + ErrorRangeOutPutCSVData, filePath);
                return false;
            }
            return true;
        }

        /*
        #################################################################
        * メインメソッド
        #################################################################
        */
        public void promain()
        {
            // A new form is built when none exists yet or the held one is disposed; otherwise the
            // held form is brought to the front.
            if (Program_VPH == null || Program_VPH.IsDisposed)
            {
                Program_VPH = new Program_VPH();
                Program_VPH.StartPosition = FormStartPosition.CenterScreen;
                // ShowDialog blocks until the form closes, with the FunctionCall field as owner.
                // Dispose afterwards makes IsDisposed true, so the next call creates a fresh form.
                Program_VPH.ShowDialog(FunctionCall);
                Program_VPH.Dispose();
            }
            else
            {
                Program_VPH.Activate();
            }
        }

    }
}

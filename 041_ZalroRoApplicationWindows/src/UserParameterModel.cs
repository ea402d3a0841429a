/*
 * Keeps a user parameter made of a serial number (three letters and five digits), a creation date
 * and a version, and moves it between an XML settings file, a comma-separated text file, the
 * editing screen and a device reached over USB. ReadSettingFile must run first: it loads the read
 * and write device codes, the allowed serial and version ranges and the starting values. The three
 * values are edited through notifying properties, and IsDirty compares them with before* snapshots
 * taken after each load, file read or save. The write methods pack the values into a ten-int
 * array, send it with AbsolutePositionUserParameterWrite and then poll WOR registers in 10 ms
 * steps against a 60000 ms budget, while UserParameterReadDevice unpacks the same layout. The
 * three public device methods clear this window's safety status on entry and restore it in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Command;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Windows;
using System.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Log;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Xml;


namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// Supplies ModelBase with its GUI and VIS file types and the current function through the
    /// three overrides below; funcType, set from MotorClassificationEng, decides both the function
    /// and which branch UserParameterReadDevice takes.
    /// </summary>
    public class UserParameterModel : ModelBase
    {

        #region 定数定義

        // ログイベントID
        const int LOG_EVENT_ID = 10719;

        // YYYYMMDDフォーマットを作成する為の定義
        const string YYYYMMDD_FORMAT = "{0:0000}/{1:00}/{2:00}";

        /// <summary>
        /// Two-digit integer part and two decimals, so 1.5 becomes "01.50" and 12 becomes "12.00";
        /// used by both the Version setter and the VersionText setter.
        /// </summary>
        const string VERSION_FORMAT = "00.00";

        #endregion


        #region メンバ変数

        /// <summary>ローカル変数用辞書</summary>
        Data.GlobalVariableSet global = Data.GlobalVariableSet.Instance;

        /// <summary>
        /// Obtained once in the constructor; each device method checks IsOpen before touching it
        /// and treats a closed connection as "commonUsbAccessError".
        /// </summary>
        ZalroRo.Application.Usb.Usb usb;

        /// <summary>
        /// Arguments for ResourceUtility.CheckExtension in CheckUserParameterFile; the constructor
        /// fills them from the current series and the two DAT file types.
        /// </summary>
        string extCheckModelType = "";
        string extCheckFunction = "";
        List<ResourceUtility.FileType> extCheckFileTypes = new List<ResourceUtility.FileType>();

        /// <summary>
        /// Each of these four labels is the first comma-separated field of one line in the user
        /// parameter file; ReadUserParameterFile matches them exactly, CheckUserParameterFile only
        /// as substrings, and SaveUserParameterFile writes them.
        /// </summary>
        readonly string SERIAL_NUMBER_UPPER_IDENTIFIER = LanguageXmlSettings.getValue("userParameterSerialNumberUpperFileIdentifier");
        readonly string SERIAL_NUMBER_LOWER_IDENTIFIER = LanguageXmlSettings.getValue("userParameterSerialNumberLowerFileIdentifier");
        readonly string DATES_IDENTIFIER = LanguageXmlSettings.getValue("userParameterDatesFileIdentifier");
        readonly string VERSION_IDENTIFIER = LanguageXmlSettings.getValue("userParameterVersionFileIdentifier");

        /// <summary>
        /// Starts as "VPH" and is replaced by the DEVELOPMENT_SERIES global when one of type string
        /// exists; "VC2" enables an extra register check in UserParameterReadDevice.
        /// </summary>
        string currentDeviceSeries;

        /// <summary>
        /// Device codes from the settings file; ReadSettingFile rejects the file unless
        /// Usb.SplitDeviceCode accepts both.
        /// </summary>
        string userParameterWriteDeviceNo = "";
        string userParameterReadDeviceNo = "";

        /// <summary>
        /// Keeps its default value until MotorClassificationEng matches the disc or linear
        /// constant; getFunction returns it to ModelBase.
        /// </summary>
        ResourceUtility.Function funcType;

        string motorClassificationEng = "";
        /// <summary>
        /// Static backing field for Instance, shared by every UserParameterModel.
        /// </summary>
        private static UserParameterModel instance_;

        string visibilityFilePath;

        /// <summary>
        /// This lazy accessor keeps its instance in a static field, so every model shares the copy
        /// created on first access.
        /// </summary>
        public UserParameterModel Instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = new UserParameterModel();
                }
                return instance_;
            }
            // Assigning null makes the next get build a new instance; any other value becomes the
            // copy every caller sees.
            set
            {
                instance_ = value;
            }
        }

        public string VisibilityFilePath
        {
            get
            {
                return visibilityFilePath;
            }
            set
            {
                visibilityFilePath = value;
                RaisePropertyChanged(() => VisibilityFilePath);
            }
        }

        /// <summary>
        /// Path of the text file read by ReadUserParameterFile and tested by
        /// CheckUserParameterFile; a null or empty value makes the check fail straight away.
        /// </summary>
        public string UserParameterFileName { get; set;} 
        bool calenderPopupIsOpen_;
        public bool CalenderPopupIsOpen
        {
            get
            {
                return calenderPopupIsOpen_;
            }
            set
            {
                calenderPopupIsOpen_ = value;
                RaisePropertyChanged(() => CalenderPopupIsOpen);
            }
        }

        DateTime createDate_;
        /// <summary>
        /// The IsDirty assignment in the setter only writes the backing field, because the IsDirty
        /// getter recomputes the result from the snapshots.
        /// </summary>
        public DateTime CreateDate
        {
            get
            {
                return createDate_;
            }
            set
            {
                createDate_ = value;
                IsDirty = true;
                RaisePropertyChanged(() => CreateDate);
            }
        }

        /// <summary>
        /// Plain properties without change notification; ReadSettingFile fills them and the write
        /// and read methods pass them to the USB layer.
        /// </summary>
        public string UserParameterWriteDeviceNo 
        {
            get { return userParameterWriteDeviceNo; } 
            set
            {
                userParameterWriteDeviceNo = value;
            }
        }

        public string UserParameterReadDeviceNo
        {
            get { return userParameterReadDeviceNo; }
            set
            {
                userParameterReadDeviceNo = value;
            }
        }

        /// <summary>
        /// The before* fields hold the values as of the last settings load, file read, file save or
        /// construction; the IsDirty getter compares against them.
        /// </summary>
        bool isDirty;
        string beforeSerialNumber = "";
        DateTime beforeCreateDate;
        string beforeVersion = "";

        /// <summary>
        /// Returns false only when all three values equal their snapshots, so editing the serial
        /// and then typing the old text back makes it false again; the stored isDirty field is
        /// overwritten on every get.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (SerialNumberText == beforeSerialNumber &&
                    CreateDate == beforeCreateDate &&
                    VersionText == beforeVersion)
                {
                    isDirty = false;
                    return false;
                }
                isDirty = true;
                return true;
            }
            // Only writes the backing field; the next get ignores it and compares the snapshots
            // again.
            set
            {
                isDirty = value;
            }
        }

        SerialNumberStruct serialNumber;
        public SerialNumberStruct SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                serialNumber = value;
                // Passing initial_value through SerialNumberText means it is applied only when
                // CheckSerialNumber accepts it; otherwise the previous text stays.
                SerialNumberText = serialNumber.initial_value;
            }
        }

        string serialNumberText_;
        public string SerialNumberText
        {
            get { return serialNumberText_; }
            set
            {
                // The converted serial and the message from CheckSerialNumber are not needed here;
                // only the pass or fail result matters.
                string serialNumber;  // ダミー
                string message; // ダミー
                // シリアル番号チェック
                if (CheckSerialNumber(value, out serialNumber, out message))
                {
                    serialNumberText_ = value;
                    RaisePropertyChanged(() => SerialNumberText);
                    IsDirty = true;
                }
            }
        }

        VersionStruct version;
        public VersionStruct Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
                // For example an initial_value of 1 shows as "01.00".
                VersionText = version.initial_value.ToString(VERSION_FORMAT);
            }
        }

        string versionText_;
        public string VersionText
        {
            get { return versionText_; }
            set
            {
                // double.Parse uses the current culture and throws for a null or non-numeric
                // value, so callers must pass a number; no range check happens here, CheckVersion
                // does that against Version.
                versionText_ = double.Parse(value).ToString(VERSION_FORMAT);
                RaisePropertyChanged(() => VersionText);
                IsDirty = true;
            }
        }

        public string MotorClassificationEng
        {
            get
            {
                return motorClassificationEng;
            }
            set
            {
                motorClassificationEng = value;
                // Values other than the disc and linear constants leave funcType unchanged, but
                // SetFunction is still called with it.
                if (motorClassificationEng == ResourceUtility.MOTOR_CLASSIFICATION_ENG_DISC)
                {
                    funcType = ResourceUtility.Function.ABS_TDISC;
                }
                else if (motorClassificationEng == ResourceUtility.MOTOR_CLASSIFICATION_ENG_LINEAR)
                {
                    funcType = ResourceUtility.Function.ABS_TLINER;
                }
                SetFunction(funcType);
            }
        }

        bool isWriteDevicePopupMessage_;
        /// <summary>
        /// Set true while a write is sent to the device and reset in the write methods' finally
        /// blocks, so the screen can show a busy message.
        /// </summary>
        public bool IsWriteDevicePopupMessage
        {
            get { return isWriteDevicePopupMessage_; }
            set
            {
                isWriteDevicePopupMessage_ = value;
                RaisePropertyChanged(() => IsWriteDevicePopupMessage);
            }
        }

        /// <summary>
        /// min_value and max_value default to "AAA00000" and "ZZZ99999" in ReadSettingFile when
        /// missing or malformed.
        /// </summary>
        public struct SerialNumberStruct
        {
            public string initial_value;
            public string min_value;
            public string max_value;
        }

        /// <summary>
        /// ReadSettingFile keeps min_value and max_value within 1 to 99.99; CheckVersion compares
        /// against them.
        /// </summary>
        public struct VersionStruct
        {
            public double initial_value;
            public double min_value;
            public double max_value;
        }
        #endregion


        /// <summary>
        /// Runs before any settings file is read, so SerialNumberText and VersionText are still
        /// null when the snapshots are taken and IsDirty stays false until one of them is set.
        /// </summary>
        public UserParameterModel()
        {
            currentDeviceSeries = "VPH";
            if (global.Contains(Data.GlobalVariableSet.GlobalKeys.DEVELOPMENT_SERIES) &&
                    global.GetValueType(Data.GlobalVariableSet.GlobalKeys.DEVELOPMENT_SERIES) == typeof(string))
            {
                currentDeviceSeries = global.GetValue(Data.GlobalVariableSet.GlobalKeys.DEVELOPMENT_SERIES) as string;
            }

            usb = ZalroRo.Application.Usb.Usb.GetUsbObjet();

            // CreateDate defaults to the moment of construction; the snapshot taken below matches
            // it.
            CreateDate = DateTime.Now;

            IsDirty = false;

            beforeSerialNumber = SerialNumberText;
            beforeCreateDate = CreateDate;
            beforeVersion = VersionText;

            // The extension check uses the series and all functions, accepting only the two
            // absolute position correction data file types.
            extCheckModelType = currentDeviceSeries;
            extCheckFunction = ResourceUtility.FUNCTION_ALL;
            extCheckFileTypes.Clear();
            extCheckFileTypes.Add(ResourceUtility.FileType.DAT_AbsolutePositionCorrectData);
            extCheckFileTypes.Add(ResourceUtility.FileType.DAT_AbsolutePositionCorrectDataCSV);
        }

        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_UserParameter;
        }

        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_UserParameter;
        }

        protected override ResourceUtility.Function getFunction()
        {
            return funcType;
        }

        /// <summary>
        /// Forwards to the ModelBase implementation.
        /// </summary>
        public bool CheckVisibilityAndLanguageFile()
        {
            return base.CheckVisibilityAndLanguageFile();
        }

        /// <summary>
        /// 設定ファイル読込
        /// </summary>
        public bool ReadSettingFile()
        {
            bool ret = true;

            // Any non-zero code from the overload becomes false, so callers lose which check
            // failed.
            if (ReadSettingFile(this.getSettingsFile()) != 0)
            {
                ret = false;
            }

            return ret;
        }

        public void GetVisibilityFilePath()
        {
            VisibilityFilePath = this.getVisibilityFile().ToString();
        }

        /// <summary>
        /// 設定ファイル読込
        /// </summary>
        /// <param name="path"> </param>
        /// <returns> int</returns>
        public int ReadSettingFile(string path)
        {
            // Returns 0 on success, -1 when an element is missing, -2 for a missing or unparsable
            // value, -3 for a bad device code or a value outside its range, and -9 for any
            // exception. Sections are applied in order (device codes, serial number, version), so
            // an early return leaves the earlier ones already set.
            int ret = 0;

            try
            {
                XmlDocument xmlDoc = ZalroRo.Common.Xml.XmlDocuments.GetXmlDocument(path);

                XmlNodeList nodeList = xmlDoc.GetElementsByTagName("user_parameter_device");
                if (nodeList.Count == 0)
                {
                    ret = -1;
                    return ret;
                }

                // When several elements share the tag, later attributes overwrite earlier ones.
                foreach (XmlNode node in nodeList)
                {
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        switch (attribute.Name)
                        {
                            case "write_device_no":
                                UserParameterWriteDeviceNo = LanguageXmlSettings.getTranslatedValue(attribute);
                                break;

                            case "read_device_no":
                                UserParameterReadDeviceNo = LanguageXmlSettings.getTranslatedValue(attribute);
                                break;
                        }
                    }
                }

                // The properties are not cleared first, so a code kept from an earlier call also
                // satisfies this test.
                if (string.IsNullOrEmpty(UserParameterWriteDeviceNo))
                {
                    ret = -2;
                    return ret;
                }

                if (string.IsNullOrEmpty(UserParameterReadDeviceNo))
                {
                    ret = -2;
                    return ret;
                }

                // SplitDeviceCode is used only as a validity test; the parsed type and number are
                // discarded.
                ZalroRo.Application.Usb.Usb.DeviceTypes deviceType = ZalroRo.Application.Usb.Usb.DeviceTypes.ERROR;
                int deviceNo = 0;
                if (ZalroRo.Application.Usb.Usb.SplitDeviceCode(UserParameterWriteDeviceNo, out deviceType, out deviceNo) == false)
                {
                    ret = -3;
                    return ret;
                }

                if (ZalroRo.Application.Usb.Usb.SplitDeviceCode(UserParameterReadDeviceNo, out deviceType, out deviceNo) == false)
                {
                    ret = -3;
                    return ret;
                }

                nodeList = xmlDoc.GetElementsByTagName("serial_number");
                if (nodeList.Count == 0)
                {
                    ret = -1;
                    return ret;
                }

                SerialNumberStruct serialNumberStruct = new SerialNumberStruct();

                string message = "";
                string str = "";
                foreach (XmlNode node in nodeList)
                {
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        switch (attribute.Name)
                        {
                            case "initial_value":
                                // Upper-casing first lets "abc12345" match the pattern below as
                                // "ABC12345".
                                serialNumberStruct.initial_value = LanguageXmlSettings.getTranslatedValue(attribute).ToUpper();
                                break;

                            case "min_value":
                                serialNumberStruct.min_value = LanguageXmlSettings.getTranslatedValue(attribute).ToUpper();
                                break;

                            case "max_value":
                                serialNumberStruct.max_value = LanguageXmlSettings.getTranslatedValue(attribute).ToUpper();
                                break;
                        }
                    }
                }

                if (string.IsNullOrEmpty(serialNumberStruct.initial_value))
                {
                    ret = -2;
                    return ret;
                }

                // The pattern is anchored only at the start, so "ABC12345X" passes here; the
                // CheckSerialNumber call further down rejects it because the X is not a digit.
                if (!Regex.IsMatch(serialNumberStruct.initial_value, @"^[A-Z]{3}[0-9]{5}"))
                {
                    ret = -2;
                    return ret;
                }

                // Missing or malformed limits fall back to the widest range instead of failing the
                // load.
                if (string.IsNullOrEmpty(serialNumberStruct.min_value))
                {
                    serialNumberStruct.min_value = "AAA00000";
                }

                if (!Regex.IsMatch(serialNumberStruct.min_value, @"^[A-Z]{3}[0-9]{5}"))
                {
                    serialNumberStruct.min_value = "AAA00000";
                }

                if (string.IsNullOrEmpty(serialNumberStruct.max_value))
                {
                    serialNumberStruct.max_value = "ZZZ99999";
                }

                if (!Regex.IsMatch(serialNumberStruct.max_value, @"^[A-Z]{3}[0-9]{5}"))
                {
                    serialNumberStruct.max_value = "ZZZ99999";
                }

                // Goes through the SerialNumber and SerialNumberText setters, so the initial value
                // is shown only if it passes CheckSerialNumber; the snapshot is taken afterwards
                // so the loaded value does not count as an edit.
                SerialNumber = serialNumberStruct;
                beforeSerialNumber = SerialNumberText;

                // Runs after the assignment above, so on -3 the struct is already stored while
                // SerialNumberText keeps its earlier value.
                if (!CheckSerialNumber(serialNumberStruct.initial_value, out str, out message))
                {
                    ret = -3;
                    return ret;
                }

                nodeList = xmlDoc.GetElementsByTagName("version");
                if (nodeList.Count == 0)
                {
                    ret = -1;
                    return ret;
                }

                VersionStruct versionStruct = new VersionStruct();

                foreach (XmlNode node in nodeList)
                {
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        switch (attribute.Name)
                        {
                            case "initial_value":
                                // A bad initial value ends the load with -2; if the attribute is
                                // absent the field stays 0.
                                if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out versionStruct.initial_value))
                                {
                                    ret = -2;
                                    return ret;
                                }
                                break;

                            case "min_value":
                                // An unparsable or out-of-range minimum becomes 1, for example
                                // "0.5" becomes 1; an absent attribute leaves it at 0.
                                if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out versionStruct.min_value))
                                {
                                    versionStruct.min_value = 1;
                                    break;
                                }
                                if (!(1 <= versionStruct.min_value && versionStruct.min_value <= 99.99))
                                {
                                    versionStruct.min_value = 1;
                                    break;
                                }
                                break;

                            case "max_value":
                                // An unparsable or out-of-range maximum becomes 99.99, for example
                                // "120"; an absent attribute leaves it at 0, so a version element
                                // with only initial_value="1.5" fails the range test below with
                                // -3.
                                if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(attribute), out versionStruct.max_value))
                                {
                                    versionStruct.max_value = 99.99;
                                    break;
                                }
                                if (!(1 <= versionStruct.max_value && versionStruct.max_value <= 99.99))
                                {
                                    versionStruct.max_value = 99.99;
                                    break;
                                }
                                break;
                        }
                    }
                }

                // With initial 1.5, minimum 1 and maximum 99.99 the test passes and Version is
                // set; initial 0.5 with minimum 1 returns -3.
                if (versionStruct.initial_value<versionStruct.min_value ||
                    versionStruct.initial_value>versionStruct.max_value)
                {
                    ret = -3;
                    return ret;
                }

                // The Version setter formats initial_value into VersionText, and the snapshot
                // follows so the loaded value is not dirty.
                Version = versionStruct;
                beforeVersion = VersionText;
            }
            catch
            {
                ret = -9;
            }

            // Reached only on success or after an exception; the early returns skip it.
            isDirty = false;

            return ret;
        }

        /// <summary>
        /// Reads the Shift_JIS text file and takes the second field of each line whose first field
        /// exactly equals one of the four identifiers, with apostrophes removed, so
        /// "&lt;identifier&gt;,'ABC" yields "ABC". Missing identifiers leave their strings empty,
        /// and a later duplicate line overwrites an earlier one.
        /// </summary>
        public bool ReadUserParameterFile()
        {
            bool ret = true;

            string serialNumberUpper = "";
            string serialNumberLower = "";
            string dates = "";
            string versionString = "";

            try
            {
                StreamReader sr = new StreamReader(UserParameterFileName, Encoding.GetEncoding("Shift_JIS"));

                string StrSel = "";

                while ((StrSel = sr.ReadLine()) != null)
                {
                    if (StrSel.Length != 0)
                    {
                        // A matching line with no comma has only one field, so splitString[1]
                        // throws and the method returns false.
                        string[] splitString = StrSel.Split(',');

                        if (splitString[0] == SERIAL_NUMBER_UPPER_IDENTIFIER)
                        {
                            serialNumberUpper = splitString[1].Replace("'", "");
                        }
                        if (splitString[0] == SERIAL_NUMBER_LOWER_IDENTIFIER)
                        {
                            serialNumberLower = splitString[1].Replace("'", "");
                        }
                        if (splitString[0] == DATES_IDENTIFIER)
                        {
                            dates = splitString[1].Replace("'", "");
                        }
                        if (splitString[0] == VERSION_IDENTIFIER)
                        {
                            versionString = splitString[1].Replace("'", "");
                        }
                    }
                }
                sr.Close();

            }
            catch
            {
                return false;
            }

            // Runs outside the try, so an empty or non-numeric version string makes the
            // VersionText setter throw to the caller; serial and date values that fail their
            // checks are skipped without error.
            SetVPHFileDatas(serialNumberUpper, serialNumberLower, dates, versionString);

            IsDirty = false;

            // Values taken from the file become the new baseline, so IsDirty is false right after
            // a read.
            beforeSerialNumber = SerialNumberText;
            beforeCreateDate = CreateDate;
            beforeVersion = VersionText;

            return ret;
        }

        /// <summary>
        /// Joins the two serial parts, for example "ABC" and "12345" into "ABC12345", before the
        /// SerialNumberText setter checks them; the date is applied only if DateTime.TryParse
        /// accepts it, otherwise CreateDate keeps its value.
        /// </summary>
        private void SetVPHFileDatas(string upper, string rower, string date, string version)
        {
            SerialNumberText = upper + rower;

            DateTime ttDate;
            string message = "";
            if (CheckCreateDate(date, out ttDate, out message))
            {
                CreateDate = ttDate;
            }

            VersionText = version;
        }

        #region SaveUserParameterFile

        /// <summary>
        /// 保存処理
        /// ABS用ストロークデータ編集画面で項目を編集しCSVファイルに保存した場合、
        /// ファイルエンコードがSJISで保存しないと、表示が文字化けする問題
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="isAppend"> true:ファイルが存在する場合は、上書きするのではなく、ファイルの最後に追加されます。 ファイルが存在しない場合は、新規に作成します。 false:既存のファイルに上書き</param>
        public void SaveUserParameterFile(string fileName, bool isAppend = false)
        {
            // Writes four lines of the form identifier,'value in the order upper serial, lower
            // serial, date, version; the apostrophe is what ReadUserParameterFile strips. Any
            // exception, such as a SerialNumberText shorter than eight characters, is swallowed,
            // the snapshots are not updated and the caller gets no signal.
            try
            {
                string newLineString = "";

                // ABS用ストロークデータ編集画面では、CSV形式を確認
                bool isCsvFile = ABSPosCompensationDataFile.IsCsvFile(fileName);

                StreamWriter sw;
                // Non-CSV names use the StreamWriter default UTF-8 encoding; CSV names use the
                // encoding that LanguageXmlSettings.GetOldEncoding returns for the application
                // name.
                if (!isCsvFile)
                {
                    sw = new StreamWriter(fileName, isAppend);
                }
                else
                {
                    var oldSettingEncoding = LanguageXmlSettings.GetOldEncoding(global.GetValue(Data.GlobalVariableSet.GlobalKeys.APPLICATION_NAME) as string);
                    sw = new StreamWriter(fileName, isAppend, Encoding.GetEncoding(oldSettingEncoding));
                }

                // シリアルナンバー上3つ
                newLineString = SERIAL_NUMBER_UPPER_IDENTIFIER + ",'" + SerialNumberText.Substring(0, 3);
                // The first three characters of SerialNumberText go on this line and the next five
                // on the following one.
                sw.WriteLine(newLineString);

                // シリアルナンバー下5つ
                newLineString = SERIAL_NUMBER_LOWER_IDENTIFIER + ",'" + SerialNumberText.Substring(3, 5);
                sw.WriteLine(newLineString);

                // 作成日
                newLineString = DATES_IDENTIFIER + ",'" + ConvertToYYYYMMDDFormat(CreateDate);
                // ConvertToYYYYMMDDFormat writes the date as four-digit year, two-digit month and
                // two-digit day joined by slashes.
                sw.WriteLine(newLineString);

                // バージョン
                newLineString = VERSION_IDENTIFIER + ",'" + VersionText;
                sw.WriteLine(newLineString);


                // ファイルを閉じる
                sw.Close();

                // The snapshots follow only after all four lines have been written and the file
                // closed.
                IsDirty = false;

                beforeSerialNumber = SerialNumberText;
                beforeCreateDate = CreateDate;
                beforeVersion = VersionText;
            }
            catch
            {

            }
        }
        #endregion

        public void LoadAppconfig()
        {
        }

        public void SaveAppconfig()
        {
        }

        /// <summary>
        /// Returns true only when the name is set, the extension is allowed for this series and
        /// these file types, and the file has lines for all four identifiers. Matching here is by
        /// substring, while ReadUserParameterFile needs an exact first field, so a label with extra
        /// text passes this check but is not read.
        /// </summary>
        public bool CheckUserParameterFile()
        {
            bool ret = true;

            if (string.IsNullOrEmpty(UserParameterFileName))
            {
                ret = false;
                return ret;
            }

            ResourceUtility.ExtCheckReason reason;
            // The reason for a rejected extension is discarded; callers only see false.
            if (!ResourceUtility.CheckExtension(Path.GetExtension(UserParameterFileName),
                ResourceUtility.TYPE_DAT, extCheckModelType, extCheckFunction, extCheckFileTypes, out reason))
            {
                ret = false;
                return ret;
            }

            try
            {
                StreamReader sr = new StreamReader(UserParameterFileName, Encoding.GetEncoding("Shift_JIS"));

                bool serialNumberUpperFlg = false;
                bool serialNumberLowerFlg = false;
                bool datesFlg = false;
                bool versionFlg = false;

                string StrSel = "";

                // Only presence is tested here; the values themselves are checked when
                // ReadUserParameterFile applies them.
                while ((StrSel = sr.ReadLine()) != null)
                {
                    if (StrSel.Length != 0)
                    {
                        string[] splitString = StrSel.Split(',');

                        if (splitString[0].IndexOf(SERIAL_NUMBER_UPPER_IDENTIFIER) != (-1))
                        {
                            serialNumberUpperFlg = true;
                        }
                        if (splitString[0].IndexOf(SERIAL_NUMBER_LOWER_IDENTIFIER) != (-1))
                        {
                            serialNumberLowerFlg = true;
                        }
                        if (splitString[0].IndexOf(DATES_IDENTIFIER) != (-1))
                        {
                            datesFlg = true;
                        }
                        if (splitString[0].IndexOf(VERSION_IDENTIFIER) != (-1))
                        {
                            versionFlg = true;
                        }
                    }
                }

                if (!(serialNumberUpperFlg && serialNumberLowerFlg && datesFlg && versionFlg))
                {
                    ret = false;
                }

                sr.Close();
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Accepts one to three leading capital letters followed by digits worth 0 to 99999 and
        /// returns them in canonical form: "ABC12345" stays "ABC12345", "A7" becomes "AAA00007".
        /// The message is a resource key, the same key for every failure.
        /// </summary>
        public bool CheckSerialNumber(string serialNumber, out string cnvSerial, out string message)
        {
            cnvSerial = "";
            message = "";

            string Upper = "";
            string Lower = "";

            // 下５桁チェック前に、上３桁分の文字列を取り出し、最後の英字の位置を取得
            //  上3桁を含んでいたら、下5桁のスタート位置は3となる
            int lastPos = CheckSerialNumberUpper(serialNumber, out Upper);

            // -1 means the first character is not A to Z (or the string is empty), as in "12345";
            // a result above 2 means four or more letters, as in "ABCD1234".
            if (lastPos == (-1))
            {
                message = "commonOverIntegerScopeMessage";
                return false;
            }

            // 英字が3桁より多いとエラー
            if (lastPos > 2)
            {
                message = "commonOverIntegerScopeMessage";
                return false;
            }

            // 足りない場合は頭に'A'を付けて3桁にする
            for (int iLoop = lastPos; iLoop < 2; iLoop++)
            {
                // Runs 2 - lastPos times, so one letter gets two A's in front and two letters get
                // one.
                Upper = "A" + Upper;
            }

            // 下5桁チェック    
            int ival = 0;
            // lastPos + 1 is the index just after the last letter, where the digits must begin.
            if (CheckSerialNumberLower(serialNumber, lastPos + 1, out ival) == false)
            {
                message = "commonOverIntegerScopeMessage";
                return false;
            }

            // Only digits reach this point, so the value is never negative; "ABC123456" gives
            // 123456 and fails the upper bound.
            if ((0 <= ival) && (ival <= 99999))
            {
                Lower = ival.ToString("00000");
            }
            else
            {
                message = "commonOverIntegerScopeMessage";
                return false;
            }

            cnvSerial = Upper + Lower;

            return true;
        }

        /// <summary>
        /// Counts the run of A to Z at the start of the string, collecting it into serialUpper, and
        /// returns the index of its last letter, or -1 if there is none; lower-case letters end the
        /// run.
        /// </summary>
        private int CheckSerialNumberUpper(string serialNumber, out string serialUpper)
        {
            int sPos = -1;

            serialUpper = "";

            char[] str = serialNumber.ToCharArray();

            int iLoop = 0;
            for (iLoop = 0; iLoop < str.Length; iLoop++)
            {
                string checkStr = @"^[A-Z]{1}$";

                // A-Zがマッチしたら
                if (Regex.IsMatch(str[iLoop].ToString(), checkStr) == false)
                {
                    break;
                }
                else
                {
                    serialUpper += str[iLoop];
                    sPos = iLoop;
                }
            }

            return sPos;
        }

        // 下5桁はチェック必ずやる
        private bool CheckSerialNumberLower(string serialNumber, int sPos, out int lowVal)
        {
            bool ret = true;
            string Lower = "";

            lowVal = 0;
            /* 文字列判定処理 */
            //半角文字列を1文字ずつの文字に分割する
            char[] aryElement = serialNumber.ToCharArray();

            //全ての文字を正規表現チェックし、数値以外があればループを抜け処理を分岐する
            for (int count = sPos; count < aryElement.Length; count++)
            {
                //数値チェック
                var num = @"^[0-9]{1}$";
                if (Regex.IsMatch(aryElement[count].ToString(), num) == false)
                {
                    ret = false;
                    break;
                }
                else
                {
                    Lower += aryElement[count].ToString();
                }
            }

            // TryParse still runs after a non-digit, so lowVal can hold the digits before it while
            // the result stays false.
            if (int.TryParse(Lower, out lowVal) == false)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// DateTime.TryParse uses the current culture; on failure the out date still holds the time
        /// of the call, because it was assigned before the parse and the failed parse only resets
        /// the local copy.
        /// </summary>
        public bool CheckCreateDate(string createDate, out DateTime date, out string message)
        {
            message = "";
            DateTime dt = DateTime.Now;

            date = dt;

            if (DateTime.TryParse(createDate, out dt) == false)
            {
                message = "userParameterWindowCreateDateError";
                return false;
            }

            date = dt;
            return true;
        }

        /// <summary>
        /// Compares against the range that ReadSettingFile stored in Version; before a successful
        /// load both limits are 0, so any positive version fails. Returns message keys, not text.
        /// </summary>
        public bool CheckVersion(string version, out string message)
        {
            message = "";
            try
            {
                double ver = double.Parse(version);                
                if (ver < Version.min_value ||
                    ver > Version.max_value)
                {
                    message = "commonOverIntegerScopeMessage";
                    return false;
                }
            }
            catch
            {
                message = "commonNotIntegerMessage";
                return false;
            }            

            return true;
        }

        /// <summary>
        /// Packs the disc layout into data and writes it to UserParameterWriteDeviceNo, then
        /// optionally runs the APCR self-diagnosis. On success message stays
        /// "userParameterWriteDeviceComplete"; any exception, including a serial or version that
        /// cannot be parsed, becomes "commonUsbAccessError".
        /// </summary>
        public bool UserParameterWriteDeviceForDisc(bool absDataWriteFlg, out string message)
        {
            const string MSG_FUNCTION_NAME = "UserParameterWriteDeviceForDisc/";
            Logger.Debug(LOG_EVENT_ID, MSG_FUNCTION_NAME + "absDataWriteFlg:{0}", absDataWriteFlg);

            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.UserParameterWindow, false);

            message = "userParameterWriteDeviceComplete";

            try
            {
                if (usb.IsOpen == true)
                {
                    IsWriteDevicePopupMessage = true;

                    int[] data = new int[10];

                    for (int count = 0; count < data.Length; count++)
                    {
                        data[count] = 0;
                    }

                    // Built from the second and third letters as offsets from 'A' plus the five
                    // digits: "ABC12345" gives 1 * 10000000 + 2 * 100000 + 12345 = 10212345. The
                    // first letter does not take part in data[0].
                    int X = SerialNumberText[1];
                    X = X - 'A';
                    data[0] += (X * 10000000);

                    X = SerialNumberText[2];
                    X = X - 'A';
                    data[0] += (X * 100000);

                    X = Int32.Parse(SerialNumberText.Substring(3));
                    data[0] += X;
                    // data[1] holds (year - 2000) * 65536 + month * 100 + day.
                    data[1] += (createDate_.Year - 2000) * 65536;
                    data[1] += (createDate_.Month) * 100;
                    data[1] += (createDate_.Day);

                    double doubleVersion = double.Parse( VersionText);
                    // The version is stored times 100, so "01.50" becomes 150; the cast truncates
                    // any further fraction.
                    data[2] = (int)(doubleVersion * 100);

                    data[3] = 3;

                    // data[4] holds the character codes of the three letters, one byte each: "ABC"
                    // gives 65 << 16 | 66 << 8 | 67 = 4276803. UserParameterReadDevice unpacks the
                    // same bytes.
                    X = 0;
                    X = SerialNumberText[0];
                    data[4] |= (X << 16);

                    X = SerialNumberText[1];
                    data[4] |= (X << 8);

                    X = SerialNumberText[2];
                    data[4] |= X;

                    X = int.Parse(SerialNumberText.Substring(3));
                    data[5] = X;

                    // data[6] holds the date as one decimal number, year * 10000 + month * 100 +
                    // day; data[8] and data[9] stay 0.
                    data[6] += (createDate_.Year) * 10000;
                    data[6] += (createDate_.Month) * 100;
                    data[6] += (createDate_.Day);

                    double doubleVersion2 = double.Parse(VersionText);
                    data[7] = (int)(doubleVersion2 * 100);

                    if (usb.AbsolutePositionUserParameterWrite(usb.SeriesType(), UserParameterWriteDeviceNo, data) == false)
                    {
                        message = "userParameterWriteDeviceError";
                        return false;
                    }

                    // The APCR diagnosis runs only after the parameter write succeeded, and its
                    // message replaces the completion message when it fails.
                    if (absDataWriteFlg)
                    {
                        if (!SendAPCRData(out message))
                        {
                            return false;
                        }
                    }
                }
                else
                {                   
                    message = "commonUsbAccessError";
                    return false;
                }
            }
            catch
            {
                message = "commonUsbAccessError";
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early returns inside the try.
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.UserParameterWindow, true);

                IsWriteDevicePopupMessage = false;
            }

            return true;
        }

        /// <summary>
        /// APCR自己診断APC補正データ転送要求フラグを発生させ、計測開始します。
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool SendAPCRData(out string message)
        {
            // Switches to self-diagnostic mode, writes the diagnosis type to WOR 901, waits while
            // WOR 902 reads 1, and succeeds only when it ends at 2 and WOR 974 reads 0. Any other
            // end value, a timeout or a failed mode switch returns
            // "userParameterWriteDeviceError", except that a failed switch passes on its own
            // message.
            const string MSG_FUNCTION_NAME = "UserParameterModel/" + nameof(SendAPCRData) + " ";

            Logger.Debug(LOG_EVENT_ID, MSG_FUNCTION_NAME+"start");

            message = string.Empty;

            // 自己検出モードに切り替えます。
            if (!SwitchToSelfDiagnosticMode(out message))
            {
                return false;
            }

            // APCR自己診断モードを表した自己診断種別（1011）を設定し、APCR自己診断APC補正データ転送要求フラグを発生させて測定
            const int SendFlagAdress = 901;
            usb.WriteWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, SendFlagAdress, 1011);

            const int TimeoutADDress = 902;
            // The budget counts loop passes rather than measured time: 60000 / 10 allows about
            // 6000 reads, each followed by a sleep of at least 10 ms.
            var timeTimeoutMilliseconds = 60000;

            int ret;
            while (true)
            {
                // 自己診断開始フラグ
                //      値 = 1 まだ実行中
                //      値 = 2 実行完了             
                ret = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, TimeoutADDress);
                // Any value other than 1 ends the wait; the test after the loop decides whether
                // that value means success.
                if (ret != 1)
                {
                    break;
                }

                timeTimeoutMilliseconds -= 10;
                if (timeTimeoutMilliseconds < 0)
                {
                    message = "userParameterWriteDeviceError";
                    return false;
                }

                //Wait 10 ms
                System.Threading.Thread.Sleep(10);
            }

            if (ret == 2)
            {
                if (usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 974) != 0) // APC計測結果状態
                {
                    message = "userParameterWriteDeviceError";
                    return false;
                }

            }
            else
            {
                message = "userParameterWriteDeviceError";
                return false;
            }

            Logger.Debug(LOG_EVENT_ID, MSG_FUNCTION_NAME + "end");

            return true;
        }

        /// <summary>
        /// APCR自己診断モードへ切替
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool SwitchToSelfDiagnosticMode(out string message)
        {
            // Writes 0xFFFF to WOR 900 and waits for that register to read 1; 0 and -1 count as
            // still switching, and any other value fails at once.
            message = string.Empty;

            // 自己検出モード移行フラグ WOR0900
            usb.WriteWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 900, 0xFFFF);

            // Same budget as SendAPCRData: about 6000 reads, 10 ms apart.
            var timeoutMilliseconds = 60000;
            int ret;
            while (true)
            {

                ret = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 900); // WOR0900
                if (ret == 1)
                {
                    break;
                }
                else if (ret == 0 || ret == -1)
                {
                    timeoutMilliseconds = timeoutMilliseconds - 10;
                    if (timeoutMilliseconds < 0)
                    {
                        message = "userParameterWriteDeviceError";
                        return false;
                    }
                    //Wait 10 ms
                    System.Threading.Thread.Sleep(10);
                }
                else
                {
                    message = "userParameterWriteDeviceError";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the linear layout: data[0] to data[2] come from condition, data[4] to data[7] use
        /// the same serial, date and version packing as the disc write. It then requests a
        /// measurement and runs the optional comparisons and APCR diagnosis in that order, stopping
        /// at the first failure.
        /// </summary>
        public bool UserParameterWriteDeviceForLinear(UserParameterWriteConditionForLinear condition, out string message)
        {
            Logger.Debug(LOG_EVENT_ID, "UserParameterWriteDeviceForDisc/condition.SendsAPCRData:{0}", condition.SendsAPCRData);

            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.UserParameterWindow, false);

            message = "userParameterWriteDeviceComplete";

            try
            {
                if (usb.IsOpen == true)
                {
                    IsWriteDevicePopupMessage = true;

                    int[] data = new int[10];

                    for (int count = 0; count < data.Length; count++)
                    {
                        data[count] = 0;
                    }

                    data[0] = condition.CorrectionRange;
                    data[1] = condition.ScaleResolution;
                    data[2] = condition.StartPointOffset;

                    // The disc write puts 3 here and this write puts 6; the rest of data[4] to
                    // data[7] is packed the same way.
                    data[3] = 6;

                    int X = 0;
                    X = SerialNumberText[0];
                    data[4] |= (X << 16);

                    X = SerialNumberText[1];
                    data[4] |= (X << 8);

                    X = SerialNumberText[2];
                    data[4] |= X;

                    X = Int32.Parse(SerialNumberText.Substring(3));
                    data[5] = X;

                    data[6] += (createDate_.Year) * 10000;
                    data[6] += (createDate_.Month) * 100;
                    data[6] += (createDate_.Day);

                    double doubleVersion2 = Double.Parse(VersionText);
                    data[7] = (int)(doubleVersion2 * 100);

                    if (usb.AbsolutePositionUserParameterWrite(usb.SeriesType(), UserParameterWriteDeviceNo, data) == false)
                    {
                        message = "userParameterWriteDeviceError";
                        return false;
                    }
                    
                    // WOR 968 is cleared before the request is written to WOR 966, so the poll
                    // below waits for a fresh 1 rather than one left from an earlier request.
                    usb.WriteLongData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 968, 0); // WOR0968
                    usb.WriteLongData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 966, 2);  // WOR0966 計測開始要求
                    int iTimeout = 60000;
                    while (true)
                    {
                        // Read as long data, matching the long writes above; 0 and -1 keep
                        // waiting, 1 ends the wait and any other value fails immediately.
                        int ret = usb.ReadLongData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 968); // WOR0968

                        if (ret == 1)
                        {
                            break;
                        }
                        else
                        {
                            if (ret == 0 || ret == -1)
                            {
                                iTimeout = iTimeout - 10;

                                if (iTimeout < 0)
                                {
                                    message = "userParameterWriteDeviceError";
                                    return false;
                                }
                            }
                            else
                            {
                                message = "userParameterWriteDeviceError";
                                return false;
                            }
                            //Wait 10 ms
                            System.Threading.Thread.Sleep(10);
                        }
                    }

                    // Each enabled step sets message on failure and returns, so later steps do not
                    // run.
                    if (condition.ComparesParameter == true)
                    {
                        if (ComparisonUserParameterRequest(out message) == false)
                        {
                            return false;
                        }
                    }

                    if (condition.ComparesUserData == true)
                    {
                        if (ComparisonIPUUserDataRequest(out message) == false)
                        {
                            return false;
                        }
                    }

                    if (condition.SendsAPCRData == true)
                    {
                        if (SendAPCRData( out message) == false)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    message = "commonUsbAccessError";
                    return false;
                }
            }
            catch
            {
                message = "commonUsbAccessError";
                return false;
            }
            finally
            {
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.UserParameterWindow, true);

                IsWriteDevicePopupMessage = false;
            }

            return true;
        }

        /// <summary>
        /// Requests comparison 5 through WOR 966 and waits for WOR 968 to read 1; the result codes
        /// 4 and 5 map to their own message keys, other non-waiting values to the general write
        /// error.
        /// </summary>
        private bool ComparisonUserParameterRequest(out string message)
        {
            message = "";

            usb.WriteLongData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 968, 0); // WOR0968
            usb.WriteLongData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 966, 5); // WOR0966 計測開始要求

            int iTimeout = 60000;
            while (true)
            {
                // Unlike the wait in the linear write, this one reads WOR 968 as word data.
                int ret = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 968); // WOR0968

                if (ret == 1)
                {
                    break;
                }
                else
                {
                    if (ret == 0 || ret == -1)
                    {
                        iTimeout = iTimeout - 10;
                        if (iTimeout < 0)
                        {
                            message = "userParameterWriteDeviceError";
                            return false;
                        }
                    }
                    else if (ret == 4)
                    {
                        message = "userParameterComoareDeviceError4";
                        return false;
                    }
                    else if (ret == 5)
                    {
                        message = "userParameterComoareDeviceError5";
                        return false;
                    }
                    else
                    {
                        message = "userParameterWriteDeviceError";
                        return false;
                    }
                    //Wait 10 ms
                    System.Threading.Thread.Sleep(10);
                }
            }

            return true;
        }

        /// <summary>
        /// Same handshake as ComparisonUserParameterRequest but with request 6 and the
        /// parameter-data message keys for codes 4 and 5.
        /// </summary>
        private bool ComparisonIPUUserDataRequest(out string message)
        {
            message = "";

            usb.WriteLongData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 968, 0); // WOR0968
            usb.WriteLongData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 966, 6); // WOR0966 計測開始要求

            int iTimeout = 60000;
            while (true)
            {
                int ret = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 968); // WOR0968

                if (ret == 1)
                {
                    break;
                }
                else
                {
                    if (ret == 0 || ret == -1)
                    {
                        iTimeout = iTimeout - 10;
                        if (iTimeout < 0)
                        {
                            message = "userParameterWriteDeviceError";
                            return false;
                        }
                    }
                    else if (ret == 4)
                    {
                        message = "userParameterComoareParameterDataError4";
                        return false;
                    }
                    else if (ret == 5)
                    {
                        message = "userParameterComoareParameterDataError5";
                        return false;
                    }
                    else
                    {
                        message = "userParameterWriteDeviceError";
                        return false;
                    }

                    //Wait 10 ms
                    System.Threading.Thread.Sleep(10);
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the ten-int block from UserParameterReadDeviceNo and decodes serial, date and
        /// version into the properties, returning the first three words only for the linear
        /// function. The snapshots are not updated, so IsDirty turns true if the device values
        /// differ from the last loaded ones.
        /// </summary>
        public bool UserParameterReadDevice(out int correctionRange, out int scaleResolution, out int startPointOffset, out string message)
        {
            correctionRange = 0;
            scaleResolution = 0;
            startPointOffset = 0;

            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.UserParameterWindow, false);

            message = "";

            try
            {
                if (usb.IsOpen == true)
                {
                    // For the VC2 series, WOR 2624 must read 1234 before the block is read;
                    // otherwise the method stops with "AbsoluteDataEditWindowEnableDevide".
                    if (currentDeviceSeries == "VC2")
                    {
                        int value = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.WOR, 2624, ZalroRo.Application.Usb.Usb.AccessModeCheck.READ_WRITE_ON);
                        if (value != 1234)
                        {
                            message = "AbsoluteDataEditWindowEnableDevide";
                            return false;
                        }
                    }

                    int[] data = new int[10];

                    // When funcType is neither linear nor disc nothing is read and data stays all
                    // zeros; the date built from it throws and the method returns
                    // "userParameterIllegalValueReceived".
                    if (funcType == ResourceUtility.Function.ABS_TLINER)
                    {
                        if (usb.AbsolutePositionUserParameterRead(usb.SeriesType(), UserParameterReadDeviceNo, data) == true)
                        {
                            correctionRange = data[0];
                            scaleResolution = data[1];
                            startPointOffset = data[2];
                        }
                        else
                        {
                            message = "userParameterReadDeviceError";
                            return false;
                        }
                    }
                    else if (funcType == ResourceUtility.Function.ABS_TDISC)
                    {
                        if (usb.AbsolutePositionUserParameterRead(usb.SeriesType(), UserParameterReadDeviceNo, data) == false)
                        {
                            message = "userParameterReadDeviceError";
                            return false;
                        }
                    }

                    int X = 0;

                    char[] sn = new char[3];
                    // Reverses the packing of data[4]: 4276803 splits into bytes 65, 66 and 67,
                    // giving "ABC".
                    X = (data[4] & 0xff0000) >> 16;
                    sn[0] = (char)X;
                    X = (data[4] & 0x00ff00) >> 8;
                    sn[1] = (char)X;
                    X = (data[4] & 0x0000ff);
                    sn[2] = (char)X;

                    string strSn = new string(sn);
                    string strShortSn = (data[5]).ToString("00000");
                    // Goes through the setter, so a decoded serial that fails CheckSerialNumber is
                    // dropped and the previous text stays.
                    SerialNumberText = strSn + strShortSn;

                    // Reverses the year * 10000 + month * 100 + day packing; a month or day out of
                    // range makes the DateTime constructor throw, which the general catch reports
                    // as an illegal value.
                    int cYear = data[6] / 10000;
                    int cMonth = (data[6] % 10000) / 100;
                    int cDay = (data[6] % 100);

                    var cDate = new DateTime(cYear, cMonth, cDay);

                    CreateDate = cDate;

                    // 150 becomes 1.5 and is shown as "01.50".
                    double dVer = (double)data[7] / 100;

                    VersionText = dVer.ToString(VERSION_FORMAT);
                }
                else
                {
                    message = "commonUsbAccessError";
                    return false;
                }
            }
            catch (Usb.UsbException)
            {
                // USB failures and bad data get different message keys: UsbException maps to the
                // access error, everything else to the illegal-value key.
                message = "commonUsbAccessError";
                return false;
            }
            catch
            {
                message = "userParameterIllegalValueReceived";
                return false;
            }
            finally
            {
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.UserParameterWindow, true);
            }

            return true;
        }




        /// <summary>
        /// False while one of the device methods is running, because they clear this window's
        /// safety status on entry and set it again in their finally blocks.
        /// </summary>
        public bool IsSafety()
        {
            return GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.UserParameterWindow);
        }

        /// <summary>
        /// Month 3 and day 7 come out as "03" and "07", and the year is padded to four digits; this
        /// is the date text SaveUserParameterFile writes.
        /// </summary>
        private string ConvertToYYYYMMDDFormat(DateTime date)
        {
            int nYear = date.Year;
            int nMonth = date.Month;
            int nDate = date.Day;
            return string.Format(YYYYMMDD_FORMAT, nYear, nMonth, nDate);
        }
    }
}

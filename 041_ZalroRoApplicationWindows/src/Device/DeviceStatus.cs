/*
 * Reads live values from a device through the Usb wrapper and turns them into display text, using
 * three settings files loaded once in the constructor: the status display definition, the
 * alarm/warning list and the program settings. Each status getter follows the same path. It finds
 * an Item by label inside groups of one GroupTypes value, reads the raw word or dword at the
 * item's address, and reads one more value for unit or precision. GetCandidate then turns these
 * into caption, data text, unit and digit count. Alarm lookups first refresh the board fields
 * bordType and isExboard, because GetAlarmRecord builds its dictionary key from them. If the
 * status display file failed to load, statusDisplay_ stays null and every getter returns empty
 * outputs instead of touching the device.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using ZalroRo.SystemCommon;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.DeviceValue;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Service.Status;
using ZalroRo.Service.Frequency;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay;
using ZalroRo.Application.Xml;
using ZalroRo.Service.IOData;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using System.IO;


namespace ZalroRo.Application.Windows.Device
{
    /// <summary>
    /// デバイスからのステータス取得を実行するクラス
    /// </summary>
    public class DeviceStatus
    {
        /// <summary>エラーコード記載なし</summary>
        public const int ERROR_CODE_NO_ERROR = 0;

        #region アラーム記録を参照するデバイスのコード定義
        /// <summary>表示に使用するアラーム記録を参照するデバイスのコード</summary>
        public class AlarmCode
        {
            /// <summary>アラーム現在値取得コード</summary>
            public const string ALARM_PRESENT = "AL";
            /// <summary>アラーム最新値取得コード</summary>
            public const string ALARM_LATEST = "A0";
            /// <summary>前回1回目アラーム記録取得コード</summary>
            public const string ALARM_1_TIMES_PREVIOUS = "A1";
            /// <summary>前回2回目アラーム記録取得コード</summary>
            public const string ALARM_2_TIMES_PREVIOUS = "A2";
            /// <summary>前回3回目アラーム記録取得コード</summary>
            public const string ALARM_3_TIMES_PREVIOUS = "A3";
            /// <summary>前回4回目アラーム記録取得コード</summary>
            public const string ALARM_4_TIMES_PREVIOUS = "A4";
            /// <summary>前回5回目アラーム記録取得コード</summary>
            public const string ALARM_5_TIMES_PREVIOUS = "A5";

            /// <summary>ワーニング現在値取得コード</summary>
            public const string WARNING_PRESENT = "FL";
            /// <summary>ワーニング最新値取得コード</summary>
            public const string WARNING_LATEST = "F0";
        }
        #endregion

        /// <summary>表示形式が10進数</summary>
        const int NO_SHOW_TYPE_DECIMAL = 0;

        /// <summary>表示形式が16進数</summary>
        const int NO_SHOW_TYPE_HEXADECIMAL = 1;

        #region External members
        /// <summary>デバイスに対する通信を行うクラス</summary>
        Usb.Usb usb_;

        /// <summary>全体で使用するデータ格納クラス</summary>
        GlobalVariableSet global_;

        #endregion

        #region Private members for the interface as a class
        /// <summary>ステータス表示ファイルデータクラス</summary>
        StatusDisplay statusDisplay_;

        /// <summary>アラーム・ワーニング　リスト情報 の辞書</summary>
        Dictionary<string, AlarmItem> alarmItemDictinary;
        /// <summary>プログラムのリスト情報 の辞書</summary>
        Dictionary<string, CommandsItem> commandDictinary;

        /// <summary>
        /// Extension board type from the most recent GetDeviceAlarm call. Its integer value is the
        /// third part of the alarm dictionary key.
        /// </summary>
        Usb.Usb.ExtensionBordTypes bordType;

        /// <summary>
        /// Set to 1 when bordType is anything other than None, and 0 otherwise. It is the second
        /// part of the alarm dictionary key.
        /// </summary>
        byte isExboard;
        #endregion

        /// <summary>
        /// デバイスからのステータス取得を行うクラスです。
        /// </summary>
        /// <param name="usb">デバイスに対する通信を行うクラス</param>
        /// <param name="global">全体に使用するデータ格納クラス</param>
        public DeviceStatus(Usb.Usb usb, GlobalVariableSet global)
        {
            usb_ = usb;
            global_ = global;
            
            // システム共通
            string modelType = global_.GetValue(GlobalVariableSet.GlobalKeys.MODEL_TYPE) as string;

            // The sub-series value chooses the status display file name, while modelType is passed
            // on to filter the alarm/warning list.
            string subModelType = global_.GetValue(GlobalVariableSet.GlobalKeys.DeviceSubSeriesEng) as string;

            // This value comes from the MotorClassification key and is used only as the last
            // file-name argument for the status display file.
            string languageType = global_.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;

            // ステータス表示
            string filepath;
            string dataVersion;
            

            // One data version selects the merged folders for both the window-setting files and
            // the STD files loaded below.
            dataVersion = GlobalVariableSet.getDataVersion();
            //ステータス表示のファイルパス
            filepath = System.IO.Path.Combine(GlobalVariableSet.getMergedWindowSettingInformationRelativePath(dataVersion),
                                                ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, subModelType, ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.GUI_StateDisplay, languageType));

            // ステータス表示設定ファイルの読み込み
            try
            {
                // A ZalroRoException here is swallowed and statusDisplay_ stays null, which every
                // getter checks before reading the device. Other exception types are not caught.
                statusDisplay_ = StatusDisplayReader.LoadSettingsFile(filepath);
            }
            catch (ZalroRoException)
            {
            }


            //アラーム・ワーニングリストのファイルパス
            filepath = System.IO.Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(dataVersion),
                                                ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_AlarmWarningList, ResourceUtility.MOTORCLS_ALL));
            // Fills alarmItemDictinary with entries whose keys must match the "code_board_type"
            // strings that GetAlarmRecord builds.
            new AlarmWarningListFile().Load(filepath,modelType, ref alarmItemDictinary);

            //プログラム設定のファイルパス
            filepath = System.IO.Path.Combine(GlobalVariableSet.getMergedWindowSettingInformationRelativePath(dataVersion),
                                                ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, "VPH", ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.GUI_EditProgram, ResourceUtility.MOTORCLS_ALL));
            // The program settings file name is built with the fixed series "VPH" rather than the
            // device's sub-series.
            new ProgramSettingFile().Load(filepath, ref commandDictinary);

        }

        #region 外部からの使用インターフェース

        /// <summary>
        /// 指定した項目のステータスを取得する
        /// </summary>
        /// <remarks>
        /// ステータスView項目のコードを指定して、該当項目のステータスを取得する
        /// </remarks>
        /// <param name="code">ステータスViewで定義する項目コード</param>
        /// <param name="caption">ステータスViewに表示するキャプション</param>
        /// <param name="digit">表示桁数(単位を含む)</param>
        /// <param name="data">ステータスViewに表示するデータ</param>
        /// <param name="unit">ステータスViewに表示するデータ</param>
        /// <returns>取得したデータ</returns>
        public int? GetDeviceOperationStatus(string code, out string caption, out int digit, out string data, out string unit)
        {
            // All outputs are set first so the early return still hands back empty strings, digit
            // 0 and a null result.
            int? deviceData = null;
            caption = string.Empty;
            digit = 0;
            data = string.Empty;
            unit = string.Empty;

            // Without a status display definition there is nothing to look up, so the device is
            // not read and null is returned.
            if (this.statusDisplay_ == null)
            {
                return deviceData;
            }
            // Searches only OperationStatus groups; an unknown code gives null with empty outputs.
            Item statusViewItem = this.GetStatusViewItem(GroupTypes.OperationStatus, this.statusDisplay_.GroupList, code);
            if (statusViewItem != null)
            {
                caption = LanguageXmlSettings.getTranslatedValue(statusViewItem.Caption);
                // Two separate reads: the item's own value, then the value at its unit or
                // precision reference address (0 if it has none).
                int deviceVal = GetDeviceVal(statusViewItem);
                int unitVal = GetDeviceUnitVal(statusViewItem);
                this.GetCandidate(statusViewItem, deviceVal, unitVal, out data, out unit, out digit);
                // The returned number is the raw device value, before ConvertDeviceValue or
                // precision scaling is applied.
                deviceData = deviceVal;
            }
            return deviceData;
        }

        /// <summary>
        /// 指定した項目のステータスを取得する
        /// </summary>
        /// <remarks>
        /// ステータスView項目のコードを指定して、該当項目のステータスを取得する
        /// </remarks>
        /// <param name="code">ステータスViewで定義する項目コード</param>
        /// <param name="caption">ステータスViewに表示するキャプション</param>
        /// <param name="data">ステータスViewに表示するデータ</param>
        /// <param name="unit">ステータスViewに表示するデータ</param>
        /// <returns>取得したデータ</returns>
        public int? GetDeviceOperationStatus(string code, out string caption, out string data, out string unit)
        {
            // Calls the full overload and discards the display digit count.
            int digit = 0;
            return this.GetDeviceOperationStatus(code, out caption, out digit, out data, out unit);
        }

        /// <summary>
        /// 取得したアラーム記録を表示に使用するアラーム記録に変換して、表示に使用するアラーム記録と文言表示時の記録番号を返す
        /// </summary>
        /// <remarks>記録は数字から文言に変換して返す</remarks>
        /// <param name="code">指定したアラーム記録を参照するコード</param>
        /// <param name="caption">キャプション</param>
        /// <param name="data">表示に使用するアラーム記録</param>
        /// <param name="alarmNoCaption">アラームの表示に使用する文字列</param>
        /// <returns>デバイスから取得したアラーム記録(エラー記録の記載の無い場合、[null])</returns>
        public int[] GetDeviceAlarm(string code, out string caption, out string data, out string alarmNoCaption, out int alarmNo)
        {
            // Outputs are set before any check so that every return path leaves them defined.
            int[] deviceData = null;
            caption = string.Empty;
            data = string.Empty;
            alarmNoCaption = string.Empty;
            alarmNo = 0;

            if (this.statusDisplay_ == null)
            {
                return deviceData;
            }
            // An item must be in an AlarmWarning group and also have the AlarmWarning format.
            // Otherwise the method returns null and the device is not read.
            Item statusViewItem = this.GetStatusViewItem(GroupTypes.AlarmWarning, this.statusDisplay_.GroupList, code);
            if ((statusViewItem != null) && (statusViewItem.Format == FormatTypes.AlarmWarning))
            {
                // The raw alarm code is wrapped in a one-element array; GetAlarmRecord uses only
                // element 0.
                deviceData = new int[1] { this.GetDeviceVal(statusViewItem) };
                
                // The board type is read again on each alarm request so the fields used by
                // GetAlarmRecord match the current hardware. It must happen before GetAlarmRecord
                // is called.
                bordType = usb_.ExtensionBordType();

                if(bordType!=Usb.Usb.ExtensionBordTypes.None)
                {
                    isExboard = 1;
                }
                else
                {
                    isExboard = 0;
                }
                caption = LanguageXmlSettings.getTranslatedValue(statusViewItem.Caption);
                // AlarmNoFormatValue is passed as noShowType: 0 shows the number in decimal, 1
                // uses the dotted hex form built by ConvertAlarmNo.
                this.GetAlarmRecord(deviceData, statusViewItem.AlarmNoFormatValue, out data, out alarmNoCaption, out alarmNo);
            }
            return deviceData;
        }


        /// <summary>
        /// 取得したアラーム記録を表示に使用するアラーム記録に変換して、表示に使用するアラーム記録と文言表示時の記録番号を返す
        /// </summary>
        /// <remarks>記録は数字から文言に変換して返す</remarks>
        /// <param name="code">指定したアラーム記録を参照するコード</param>
        /// <param name="caption">キャプション</param>
        /// <param name="data">表示に使用するアラーム記録</param>
        /// <param name="alarmNoCaption">アラームの表示に使用する文字列</param>
        /// <returns>デバイスから取得したアラーム記録(エラー記録の記載の無い場合、[null])</returns>
        public int[] GetDeviceAlarm(string code, out string caption, out string data, out string alarmNoCaption)
        {
            // Calls the full overload and discards the numeric alarm number.
            int alarmNo = 0;
            return GetDeviceAlarm(code, out caption, out data, out alarmNoCaption, out alarmNo);
        }

        /// <summary>
        /// 指定した項目のステータスを取得する
        /// </summary>
        /// <remarks>
        /// ステータスView項目のコードを指定して、該当項目のステータスを取得する
        /// </remarks>
        /// <param name="code">ステータスViewで定義する項目コード</param>
        /// <param name="caption">ステータスViewに表示するキャプション</param>
        /// <param name="data">ステータスViewに表示するデータ</param>
        /// <param name="unit">ステータスViewに表示するデータ</param>
        /// <returns>取得したデータ</returns>
        public int? GetDeviceStatus(string code, out string caption, out string data, out string unit)
        {
            int? deviceData = null;
            caption = string.Empty;
            data = string.Empty;
            unit = string.Empty;

            if (this.statusDisplay_ == null)
            {
                return deviceData;
            }
            // Same flow as GetDeviceOperationStatus, but it searches Status groups and does not
            // return the digit count.
            Item statusViewItem = this.GetStatusViewItem(GroupTypes.Status, this.statusDisplay_.GroupList, code);
            if (statusViewItem != null)
            {
                caption = LanguageXmlSettings.getTranslatedValue(statusViewItem.Caption);
                int deviceVal = GetDeviceVal(statusViewItem);
                int unitVal = GetDeviceUnitVal(statusViewItem);
                this.GetCandidate(statusViewItem, deviceVal, unitVal, out data, out unit);
                deviceData = deviceVal;
            }
            return deviceData;
        }

        /// <summary>
        /// Returns the item definition itself from OperationStatus groups without reading the
        /// device. The result is null when the settings are missing or the label is not found.
        /// </summary>
        public Item GetOperationStatusItem(string label)
        {
            if (this.statusDisplay_ == null)
            {
                return null;
            }
            return this.GetStatusViewItem(GroupTypes.OperationStatus, this.statusDisplay_.GroupList, label);
        }

        /// <summary>
        /// 目的のステータス項目クラスを取得する
        /// </summary>
        /// <param name="statusType">ステータス種類</param>
        /// <param name="list">ステータス表示定義</param>
        /// <param name="target">取得する項目</param>
        /// <returns>ステータス表示定義のクラス</returns>
        private Item GetStatusViewItem(GroupTypes statusType, IList<Group> list, string target)
        {
            // Linear search in file order. If the same label appears more than once among groups
            // of this type, the first match is returned.
            foreach (Group group in list)
            {
                if (group.Type == statusType)
                {
                    foreach (Item statusViewItem in group.ItemList)
                    {
                        if (statusViewItem.Label == target)
                        {
                            return statusViewItem;
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 取得したデータを文言/単位に書き換える
        /// </summary>
        /// <param name="statusItem">ターゲットのデバイス情報</param>
        /// <param name="status">取得したデバイスの値</param>
        /// <param name="unitValue">取得したデバイスのプレシジョンの値</param>
        /// <param name="data">文言</param>
        /// <param name="unit">単位</param>
        private void GetCandidate(Item statusItem, int status, int unitValue, out string data, out string unit)
        {
            int digit = 0;
            // Calls the full overload and discards the digit count.
            this.GetCandidate(statusItem, status, unitValue, out data, out unit, out digit);
        }

        private void GetCandidate(Item item, int status, int unitValue, out string data, out string unit, out int digit)
        {
            // The Unit object is built from the referenced device value; its PrecisionValue and
            // CaptionValue are the indices used for the precision and unit lookups.
            ZalroRo.Service.UnitSystem.Unit itemUnit = new ZalroRo.Service.UnitSystem.Unit(unitValue);
            double precision = ConvertToPrecision(itemUnit.PrecisionValue, item);
            // The digit count comes from the precision, so it matches the number of decimals the
            // data is rounded to.
            digit = UnitUtility.GetDigit(precision);
            data = ConvertToData(precision, item, status);
            unit = ConvertToUnit(itemUnit.CaptionValue, item.Unit);
            
        }

        /// <summary>
        /// 指定した単位値から文字列を検索して単位表示に変換する
        /// </summary>
        /// <param name="unitValue">検索対象のパラメータ単位値</param>
        /// <param name="unit">単位</param>
        /// <returns>単位値を変換した文字列</returns>
        static public string ConvertToUnit(int unitValue, ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Unit unit)
        {
            // An item with no unit definition shows no unit.
            if (unit == null)
            {
                return string.Empty;
            }

            Reference reference = unit.Reference;
            // With no reference, the fixed unit caption is translated and used.
            if (reference == null)
            {
                return LanguageXmlSettings.getTranslatedValue(unit.Caption);
            }

            string caption = string.Empty;
            // The unit caption is chosen from the parameter's candidates, using ParameterNo,
            // StartPos and the device value as the index. The translated suffix is then appended
            // to it.
            GlobalVariableSet.Instance.GetCandidate(reference.ParameterNo, reference.StartPos.ToString(), unitValue, out caption);

            return caption + LanguageXmlSettings.getTranslatedValue(reference.Suffix);
        }

        /// <summary>
        /// 指定した範囲最小値の値から文字列を検索して分解能表示に変換する
        /// </summary>
        /// <param name="precisionValue">検索対象の範囲最小値</param>
        /// <param name="item">検索項目アイテム</param>
        /// <returns>文字列を変換した文字列</returns>
        static public double ConvertToPrecision(int precisionValue, Item item)
        {
            // Starts at 1 so that items with no precision definition show their values unscaled.
            double precision = 1;

            Precision precisionData = item.Precision;
            if (precisionData != null)
            {
                Reference reference = precisionData.Reference;
                if (reference != null)
                {
                    // A referenced precision comes from a parameter candidate lookup; otherwise
                    // the fixed Value from the file is used.
                    precision = ToReferencePrecision(reference, precisionValue);
                }
                else
                {
                    precision = precisionData.Value;
                }
            }
            return precision;
        }

        /// <summary>
        /// 表示に使用するデータを生成する
        /// </summary>
        /// <param name="precision">分解能値</param>
        /// <param name="item">回転数の項目</param>
        /// <param name="status">運転状態</param>
        /// <returns>ステータスViewで表示する値</returns>
        static public string ConvertToData(double precision, Item item, int status)
        {
            // The value is narrowed before formatting. For example, RotationSpeed turns 1234 into
            // 4.
            status = ConvertDeviceValue(item.ConvertType, status);
            string data;
            switch (item.Format)
            {
                case FormatTypes.Decimal:
                    // Scales the raw value by the precision and passes the precision as the
                    // rounding step. For example, status 1234 with precision 0.1 is scaled to
                    // 123.4.
                    data = UnitUtility.GetRoundedString(status * precision, precision);
                    break;

                case FormatTypes.Data:
                    data = ConvertToData(item.DataList, status);
                    break;

                case FormatTypes.Hex:
                    // The cast to UInt32 makes negative values be scaled as unsigned. For example,
                    // -1 becomes 4294967295 before it is multiplied.
                    data = UnitUtility.GetRoundedString((UInt32)status * precision, precision);
                    break;
                case FormatTypes.ASCII:
                    data = MakeASCII(status, item.ASCIIFormat);
                    break;
                case FormatTypes.CodeExecution:
                    data = UnitUtility.GetRoundedString(status * precision, precision);
                    break;
                // Any other format, including AlarmWarning, produces an empty data string.
                default:
                    data = string.Empty;
                    break;
            }

            return data;
        }

        private static int ConvertDeviceValue(ConvertTypes convertType, int deviceValue)
        {
            byte[] bytes;
            int value;
            switch (convertType)
            {
                case ConvertTypes.RotationSpeed:
                    // C# remainder keeps the sign, so -1234 gives -4, not 6.
                    value = deviceValue % 10;
                    break;
                case ConvertTypes.SmallByteValueData:
                    // BitConverter uses the machine's byte order. On little-endian hardware
                    // bytes[0] is the low byte, so 0x1234 gives 0x34.
                    bytes = BitConverter.GetBytes(deviceValue);
                    value = bytes[0];
                    break;
                case ConvertTypes.LargeByteValueData:
                    bytes = BitConverter.GetBytes(deviceValue);
                    // On little-endian hardware bytes[1] is the second-lowest byte, so 0x1234
                    // gives 0x12.
                    value = bytes[1];
                    break;
                default:
                    value = deviceValue;
                    break;
            }
            return value;
        }


        /// <summary>
        /// ステータスViewで表示する値を変換する
        /// </summary>
        /// <param name="dataList">ステータスViewで表示する文字列のリスト</param>
        /// <param name="deviceValue">ステータスViewで表示するデバイスの値</param>
        /// <returns>ステータスViewで表示する値</returns>
        static private string ConvertToData(List<ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Data> dataList, int deviceValue)
        {
            // Takes the first Data entry whose DeviceValue matches. A value with no entry shows as
            // an empty string.
            ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay.Data data = dataList.Find
            (
                d => d.DeviceValue== deviceValue
            );

            if (data == null)
            {
                return string.Empty;
            }

            return LanguageXmlSettings.getTranslatedValue(data.Caption);
        }


        /// <summary>
        /// 対象項目のパラメータ情報を定義する分解能データか、定義のないデータ単位に分解能値を変換する
        /// </summary>
        /// <param name="reference">対象項目を変換する量のセル番号</param>
        /// <param name="unitValue">単位値</param>
        /// <returns>変換した分解能値</returns>
        static private double ToReferencePrecision(Reference reference, int unitValue)
        {
            // Every failure path returns 1, so a missing or unparsable candidate leaves the value
            // unscaled.
            double precision = 1;
            string candidate = string.Empty;
            bool isSuccess = GlobalVariableSet.Instance.GetCandidate(reference.ParameterNo, reference.StartPos.ToString(), unitValue, out candidate);
            if (isSuccess == false)
            {
                return precision;
            }

            // The candidate text is parsed with the current culture's number format.
            if (double.TryParse(candidate, out precision) == false)
            {
                return 1;
            }

            return precision;
        }

        /// <summary>
        /// ASCII文字に変換する
        /// </summary>
        /// <param name="deviceValue">デバイス値</param>
        /// <param name="asciiFormat">ASCII変換情報</param>
        /// <returns>ASCII文字化したデータ</returns>
        private static string MakeASCII(int deviceValue, ASCIIFormat asciiFormat)
        {
            // Each character takes two digits in the chosen base, so the step per character is 100
            // for decimal and 256 (one byte) for hex.
            int radix = 10;
            if (asciiFormat.BaseType == ASCIIBaseTypes.Hex)
            {
                radix = 0x10;
            }
            radix = (int)Math.Pow(radix, 2);
            // The divisor starts at the most significant character. For decimal with Length 2 the
            // divisor is 100, so 6566 yields char codes 65 then 66. Length 0 makes the divisor 0,
            // so the result is empty.
            int divisor = (int)Math.Pow(radix, asciiFormat.Length - 1);
            StringBuilder sb = new StringBuilder();
            for (int i = divisor; i > 0; i /= radix)
            {
                // Each pass picks one two-digit group and casts it directly to a char code.
                sb.Append((char)(deviceValue / i % radix));
            }
            // The built string goes through StringManipulations.ReplaceAllowedStr with a single
            // space as the replacement argument.
            return StringManipulations.ReplaceAllowedStr(sb.ToString(), " ");
        }

        /// <summary>
        /// デバイスの値を取得する
        /// </summary>
        /// <param name="item">取得対象のデバイス</param>
        /// <returns>取得した値</returns>
        private int GetDeviceVal(Item item)
        {
            return GetDeviceVal(item.DeviceAddress, item.DeviceDataSize);
        }

        /// <summary>
        /// デバイスの値を取得する
        /// </summary>
        /// <param name="deviceAddress">取得対象のデバイスアドレス</param>
        /// <param name="dataSize">データサイズ</param>
        /// <returns>取得した値</returns>
        private int GetDeviceVal(string deviceAddress, DeviceValueTypes dataSize)
        {
            // For a data size other than Word or DWord the device is not read and 0 is returned.
            int deviceVal = 0;

            //デバイスのアドレスを取得
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.ZR;
            int deviceNo = 0;
            // The address string, such as an item's DeviceAddress, is split into the device type
            // and number that the Usb read methods expect.
            Usb.Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceNo);

            //デバイスの値を取得する。
            switch (dataSize)
            {
                case DeviceValueTypes.Word:
                    deviceVal = usb_.ReadWordData(deviceType, deviceNo);
                    break;
                case DeviceValueTypes.DWord:
                    deviceVal = usb_.ReadLongData(deviceType, deviceNo);
                    break;
            }
            return deviceVal;
        }

        /// <summary>
        /// 単位表示のデバイスの値を取得する
        /// </summary>
        /// <param name="item">取得対象のデバイス</param>
        /// <returns>取得した値</returns>
        private int GetDeviceUnitVal(Item item)
        {
            // The unit reference is read first and the precision reference second. When both have
            // addresses, the precision value overwrites the unit value, so one number feeds both
            // lookups.
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.ZR;
            int deviceNo = 0;
            int deviceVal = 0;

            if ((item.Unit != null) && (item.Unit.Reference != null) && (!string.IsNullOrEmpty(item.Unit.Reference.DeviceAddress) == true))
            {
                Usb.Usb.SplitDeviceCode(item.Unit.Reference.DeviceAddress, out deviceType, out deviceNo);
                // Reference values are always read as DWord, whatever the item's own data size is.
                deviceVal = usb_.ReadLongData(deviceType, deviceNo);
            }

            if ((item.Precision != null) && (item.Precision.Reference != null) && (!string.IsNullOrEmpty(item.Precision.Reference.DeviceAddress) == true))
            {
                Usb.Usb.SplitDeviceCode(item.Precision.Reference.DeviceAddress, out deviceType, out deviceNo);
                deviceVal = usb_.ReadLongData(deviceType, deviceNo);
            }
            // Returns 0 when neither reference has a device address.
            return deviceVal;
        }

        /// <summary>
        /// 取得したアラーム記録を表示に使用するアラーム記録に変換して、表示に使用するアラーム記録と文言表示時の記録番号を返す
        /// </summary>
        /// <param name="almCode">アラーム取得値</param>
        /// <param name="dataStr">文言変換前のアラーム記録</param>
        /// <param name="noStr">文言表示時のアラーム記録</param>
        public void GetAlarmRecord(int almCode, out string dataStr, out string noStr)
        {
            // Public shortcut that wraps one code and uses decimal display (noShowType 0).
            this.GetAlarmRecord(new int[] { almCode }, 0, out dataStr, out noStr);
        }

        /// <summary>
        /// 取得したアラーム記録を表示に使用するアラーム記録に変換して、表示に使用するアラーム記録と文言表示時の記録番号を返す
        /// </summary>
        /// <param name="almCode">アラーム取得値</param>
        /// <param name="noShowType">表示形式</param>
        /// <param name="dataStr">文言変換前のアラーム記録</param>
        /// <param name="noStr">文言表示時のアラーム記録</param>
        public void GetAlarmRecord(int almCode, int noShowType, out string dataStr, out string noStr)
        {
            // Public shortcut that wraps one code. It uses whatever bordType and isExboard were
            // left by the last GetDeviceAlarm call.
            this.GetAlarmRecord(new int[] { almCode }, noShowType, out dataStr, out noStr);
        }

        /// <summary>
        /// 取得したアラーム記録を表示に使用するアラーム記録に変換して、表示に使用するアラーム記録と文言表示時の記録番号を返す
        /// </summary>
        /// <param name="d_deviceVal">アラーム取得値</param>
        /// <param name="noShowType">表示形式</param>
        /// <param name="dataStr">文言変換前のアラーム記録</param>
        /// <param name="noStr">文言表示時のアラーム記録</param>
        /// <param name="alarmNo">アラーム番号</param>
        private void GetAlarmRecord(int[] d_deviceVal, int noShowType, out string dataStr, out string noStr, out int alarmNo)
        {
            // The outputs start empty and are overwritten on every path below.
            dataStr = "";
            noStr = "";
            alarmNo = 0;

            // Only the first array element is used.
            int almCode = d_deviceVal[0];

            //指令アラーム
            string key = almCode.ToString() + "_" + isExboard + "_" + (int) bordType;
           
            if (alarmItemDictinary.ContainsKey(key))
            {
                AlarmItem alarmItem = alarmItemDictinary[key];
                dataStr = alarmItem.Name;
                alarmNo = alarmItem.NoValue;
                noStr = GetAlarmNo(alarmItem.No, noShowType);
                return;
            }

            //指令アラーム(コード番号のみ)で見つからなかったら、アラーム記録を取得
            key = almCode.ToString() + "_0_0";

            if (alarmItemDictinary.ContainsKey(key))
            {
                AlarmItem item = alarmItemDictinary[key];
                dataStr = item.Name;
                alarmNo = item.NoValue;
                noStr = GetAlarmNo(item.No, noShowType);
                return;
            }

            // 初期のCSVから取得するのがダメな場合
            alarmNo = almCode;
            noStr = GetAlarmNo(alarmNo.ToString(), noShowType);
            dataStr = GetAlarmData(noStr);
        }

        /// <summary>
        /// 取得したアラーム記録を表示に使用するアラーム記録に変換して、表示に使用するアラーム記録と文言表示時の記録番号を返す
        /// </summary>
        /// <param name="d_deviceVal">アラーム取得値</param>
        /// <param name="noShowType">表示形式</param>
        /// <param name="dataStr">文言変換前のアラーム記録</param>
        /// <param name="noStr">文言表示時のアラーム記録</param>
        private void GetAlarmRecord(int[] d_deviceVal, int noShowType, out string dataStr, out string noStr)
        {
            int alarmNo = 0;
            GetAlarmRecord(d_deviceVal, noShowType, out dataStr, out noStr, out alarmNo);
        }

        /// <summary>
        /// アラーム値を指定の形式の数値に変換する。
        /// </summary>
        /// <param name="alarmNo">変換もとのアラーム番号</param>
        /// <param name="noShowType">表示形式</param>
        /// <param name="convertAlarmNo">変換したアラーム番号</param>
        /// <returns>成功:true / 失敗: false</returns>
        public static bool ConvertAlarmNo(string alarmNo, int noShowType, out string convertAlarmNo)
        {
            // A string that is not an integer returns false with an empty output, and GetAlarmNo
            // then keeps the original text.
            bool result = false;

            //変換前の値がint型かを確認
            convertAlarmNo = string.Empty;
            int value = -1;
            if (int.TryParse(alarmNo, out value))
            {
                result = ConvertAlarmNo(value, noShowType, out convertAlarmNo);
            }

            return result;
        }

        /// <summary>
        /// アラーム値を指定の形式で出力する
        /// </summary>
        /// <param name="alarmNo">変換もとのアラーム番号</param>
        /// <param name="noShowType">表示形式</param>
        /// <param name="convertAlarmNo">変換したアラーム番号</param>
        /// <returns>成功:true / 失敗: false</returns>
        public static bool ConvertAlarmNo(int alarmNo, int noShowType, out string convertAlarmNo)
        {
            convertAlarmNo = string.Empty;

            //10進数で採録
            if (noShowType == NO_SHOW_TYPE_DECIMAL)
            {
                convertAlarmNo = alarmNo.ToString();
            }
            else if (noShowType == NO_SHOW_TYPE_HEXADECIMAL && 0 <= alarmNo)
            {
                //16進数で採録
                if (alarmNo <= 999)
                {
                    // Values up to 999 are written as zero-padded decimal digits, not hex. For
                    // example, 5 becomes "005" and 123 becomes "123".
                    convertAlarmNo = alarmNo.ToString("000");
                }
                else
                {
                    // Larger values are written in uppercase hex. For example, 1000 becomes "3E8".
                    convertAlarmNo = alarmNo.ToString("X");
                }

                //下位2桁目と下位1桁目に"."をつける。
                convertAlarmNo = convertAlarmNo.Insert(convertAlarmNo.Length - 1, ".");
            }

            return (!string.IsNullOrEmpty(convertAlarmNo));
        }

        /// <summary>
        /// アラームの値を表示する形式の文字列に変換して返却する
        /// </summary>
        /// <param name="alarmNo">変換もとの値</param>
        /// <param name="noShowType">表示形式</param>
        public static string GetAlarmNo(string alarmNo, int noShowType)
        {
            // Starts from the input so that a failed conversion returns the original text.
            string convertAlarmNo = alarmNo;

            string temp = string.Empty;
            //変換出来たら、alarmNoを置き換える
            if (ConvertAlarmNo(alarmNo, noShowType, out temp))
            {
                convertAlarmNo = temp;
            }

            return convertAlarmNo;
        }

        public static string GetAlarmData(string alarmNo)
        {
            // The alarm number is placed at {0} in the translated template.
            return string.Format(LanguageXmlSettings.getTranslatedValue("_@_statusViewAlmWngNo"), alarmNo);
        }

        /// <summary>
        /// 本体情報を出力する
        /// </summary>
        /// <returns>リストで取得したアラーム・ワーニング一覧</returns>
        public string GetDeviceInfo()
        {
            // Builds one line per alarm/warning code and per status label, in fixed order. Each
            // line ends with "\r\n" except the last status line, which gets its separator only if
            // an encoder or motor section follows.
            string outputText = "";

            string alarmFormat = "<alarm_warning_info item_no=\"{0}\" item=\"{1}\" no=\"{2}\" data=\"{3}\" />";
            string driverFormat = "<driver_info item_no=\"{0}\" item=\"{1}\" data=\"{2}\" unit=\"{3}\" />";

            string caption = "";
            string dispData = "";
            string alarmNo = "";
            string dataString = "";
            string suffix = "";

            // The alarmNo output here is the formatted number string; the numeric form is
            // discarded by this overload.
            GetDeviceAlarm(AlarmCode.ALARM_PRESENT, out caption, out dispData, out alarmNo);
            outputText = outputText + String.Format(alarmFormat, AlarmCode.ALARM_PRESENT, caption, alarmNo, dispData) + "\r\n";

            GetDeviceAlarm(AlarmCode.ALARM_LATEST, out caption, out dispData, out alarmNo);
            outputText = outputText + String.Format(alarmFormat, AlarmCode.ALARM_LATEST, caption, alarmNo, dispData) + "\r\n";

            GetDeviceAlarm(AlarmCode.ALARM_1_TIMES_PREVIOUS, out caption, out dispData, out alarmNo);
            outputText = outputText + String.Format(alarmFormat, AlarmCode.ALARM_1_TIMES_PREVIOUS, caption, alarmNo, dispData) + "\r\n";

            GetDeviceAlarm(AlarmCode.ALARM_2_TIMES_PREVIOUS, out caption, out dispData, out alarmNo);
            outputText = outputText + String.Format(alarmFormat, AlarmCode.ALARM_2_TIMES_PREVIOUS, caption, alarmNo, dispData) + "\r\n";

            GetDeviceAlarm(AlarmCode.ALARM_3_TIMES_PREVIOUS, out caption, out dispData, out alarmNo);
            outputText = outputText + String.Format(alarmFormat, AlarmCode.ALARM_3_TIMES_PREVIOUS, caption, alarmNo, dispData) + "\r\n";

            GetDeviceAlarm(AlarmCode.ALARM_4_TIMES_PREVIOUS, out caption, out dispData, out alarmNo);
            outputText = outputText + String.Format(alarmFormat, AlarmCode.ALARM_4_TIMES_PREVIOUS, caption, alarmNo, dispData) + "\r\n";

            GetDeviceAlarm(AlarmCode.ALARM_5_TIMES_PREVIOUS, out caption, out dispData, out alarmNo);
            outputText = outputText + String.Format(alarmFormat, AlarmCode.ALARM_5_TIMES_PREVIOUS, caption, alarmNo, dispData) + "\r\n";

            GetDeviceAlarm(AlarmCode.WARNING_PRESENT, out caption, out dispData, out alarmNo);
            outputText = outputText + String.Format(alarmFormat, AlarmCode.WARNING_PRESENT, caption, alarmNo, dispData) + "\r\n";

            GetDeviceAlarm(AlarmCode.WARNING_LATEST, out caption, out dispData, out alarmNo);
            outputText = outputText + String.Format(alarmFormat, AlarmCode.WARNING_LATEST, caption, alarmNo, dispData) + "\r\n";

            // A fixed list of status labels; a label missing from the settings produces a line
            // with empty fields.
            GetDeviceStatus("L000", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L000", caption, dataString, suffix) + "\r\n";
            GetDeviceStatus("L001", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L001", caption, dataString, suffix) + "\r\n";
            GetDeviceStatus("L002", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L002", caption, dataString, suffix) + "\r\n";
            GetDeviceStatus("L003", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L003", caption, dataString, suffix) + "\r\n";
            GetDeviceStatus("L004", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L004", caption, dataString, suffix) + "\r\n";
            GetDeviceStatus("L005", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L005", caption, dataString, suffix) + "\r\n";
            GetDeviceStatus("L006", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L006", caption, dataString, suffix) + "\r\n";
            GetDeviceStatus("L007", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L007", caption, dataString, suffix) + "\r\n";

            GetDeviceStatus("L010", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L010", caption, dataString, suffix) + "\r\n";
            GetDeviceStatus("L012", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L012", caption, dataString, suffix) + "\r\n";
            GetDeviceStatus("L013", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L013", caption, dataString, suffix) + "\r\n";

            GetDeviceStatus("L021", out caption, out dataString, out suffix);
            outputText = outputText + String.Format(driverFormat, "L021", caption, dataString, suffix);
            
            //エンコーダError
            string encoderError = OutputEncoderStatus();

            // Each section is added only when it produced text, so an unsupported or missing group
            // leaves no blank line.
            if (!string.IsNullOrEmpty(encoderError))
            {
                outputText = outputText + "\r\n" + encoderError;
            }

            //モータError
            string motorError = OutputMotorStatus();

            if (string.IsNullOrEmpty(motorError) == false)
            {
                outputText = outputText + "\r\n" + motorError;
            }
            return outputText;
        }

        /// <summary>
        /// エンコーダの状態を取得
        /// </summary>
        private string OutputEncoderStatus()
        {
            // Returns an empty string when settings are missing, there is no Encoder group, or the
            // group's support bit is off. Otherwise it returns one formatted element per item,
            // without reading values for skipped groups.
            StringBuilder result = new StringBuilder();
            string encoderFormat = "<encoder_info item_no=\"{0}\" item=\"{1}\" data=\"{2}\" unit=\"{3}\" />";
            if (statusDisplay_ == null)
            {
                return string.Empty;
            }
            // Only the first Encoder group in the file is used.
            Group group = statusDisplay_.GroupList.Find(g => g.Type == GroupTypes.Encoder);
            if (group == null)
            {
                return string.Empty;
            }

            if (IsSupported(group.SupportFlag) == false)
            {
                return string.Empty;
            }

            string caption = string.Empty;
            string data = string.Empty;
            string unit = string.Empty;

            bool isfirstRow = true;
            foreach (Item item in group.ItemList)
            {
                caption = LanguageXmlSettings.getTranslatedValue(item.Caption);
                // Line breaks are removed from caption, data and unit so that each element stays
                // on one output line.
                caption = ConvertToOutputText(caption);

                int deviceVal = GetDeviceVal(item);
                int unitVal = GetDeviceUnitVal(item);
                this.GetCandidate(item, deviceVal, unitVal, out data, out unit);
                data = ConvertToOutputText(data);
                unit = ConvertToOutputText(unit);

                if (isfirstRow == false)
                {
                    // A separator is added before every row except the first, so there is no
                    // trailing newline. It uses AppendLine's Environment.NewLine rather than a
                    // literal "\r\n".
                    result.AppendLine();
                }
                result.Append(string.Format(encoderFormat, item.Label, caption, data, unit));
                isfirstRow = false;
            }

            return result.ToString();
        }

        /// <summary>
        /// モータの状態を取得
        /// </summary>
        private string OutputMotorStatus()
        {
            // Same flow as OutputEncoderStatus, applied to the first Motor group.
            StringBuilder result = new StringBuilder();
            string motorFormat = "<motor_info item_no=\"{0}\" item=\"{1}\" data=\"{2}\" unit=\"{3}\" />";
            if (statusDisplay_ == null)
            {
                return string.Empty;
            }
            Group group = statusDisplay_.GroupList.Find(g => g.Type == GroupTypes.Motor);
            if (group == null)
            {
                return string.Empty;
            }

            if (IsSupported(group.SupportFlag) == false)
            {
                return string.Empty;
            }

            string caption = string.Empty;
            string data = string.Empty;
            string unit = string.Empty;

            bool isfirstRow = true;
            foreach (Item item in group.ItemList)
            {
                caption = LanguageXmlSettings.getTranslatedValue(item.Caption);
                caption = ConvertToOutputText(caption);

                int deviceVal = GetDeviceVal(item);
                int unitVal = GetDeviceUnitVal(item);
                this.GetCandidate(item, deviceVal, unitVal, out data, out unit);

                data = ConvertToOutputText(data);
                unit = ConvertToOutputText(unit);

                if (isfirstRow == false)
                {
                    // Separator before every row except the first, so that GetDeviceInfo controls
                    // the join.
                    result.AppendLine();
                }

                result.Append(string.Format(motorFormat, item.Label, caption, data, unit));
                isfirstRow = false;
            }

            return result.ToString();
        }

        /// <summary>
        /// Outputテキストに変換する
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <returns>変換後のテキスト</returns>
        private static string ConvertToOutputText(string text)
        {
            // Replaces only Environment.NewLine sequences; lone line-feed or carriage-return
            // characters are left as they are.
            return text.Replace(Environment.NewLine, " ");
        }

        /// <summary>
        /// 支持フラグの判定
        /// </summary>
        /// <param name="supportFlag">支持類フラグ情報</param>
        /// <returns>処理結果 サポートしている場合はtrue、サポートしていない場合はfalse</returns>
        private bool IsSupported(SupportFlag supportFlag)
        {
            // A group with no support flag is treated as supported, and the device is not read.
            if (supportFlag == null)
            {
                return true;
            }
            int deviceVal = this.GetDeviceVal(supportFlag.DeviceAddress, supportFlag.DeviceDataSize);

            // Tests one bit of the device value. For example, value 6 (binary 110) with Bit 2
            // gives 1, so the group is supported.
            if (((deviceVal >> supportFlag.Bit) & 0x01) == 0x01)
            {
                return true;
            }
            return false;
        }
    }
}

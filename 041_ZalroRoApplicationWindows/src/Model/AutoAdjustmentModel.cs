/*
 * Singleton model for the auto adjustment screen, built on the auto tuning model. ReadSettingFile
 * must run first. It loads the same settings file twice: once into the sweep data, and once, under
 * a renamed XML root, into the base tuning data. Sweep start torque and the start and end
 * frequencies are kept as integers scaled by each item's Digit. The Set methods parse and
 * range-check text, the Text and Range properties format values back, and the Write methods send
 * them over USB. Helpers also combine status with alarms, compute inertia values and keep a
 * timestamped log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files.AutoAdjustmentFile;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using AutoTuningWindowData = ZalroRo.Application.Data.Files.AutoTuningFile.AutoTuningWindowData;

namespace ZalroRo.Application.Windows.Model
{
    /// <summary>
    /// 自動調整画面用Modelクラス
    /// 自動チューニングの項目は自動調整設定ファイルから読み、スイープ調整の項目を加える。
    /// </summary>
    internal class AutoAdjustmentModel : AutoTuningModel
    {
        /// <summary>
        /// Event ID passed to every Logger call made by this model.
        /// </summary>
        private const int LOG_EVENT_ID = 2080703;
        private const string OUT_OF_RANGE_VALUE_MESSAGE_KEY = "commonOverIntegerScopeMessage";
        private const string INVALID_VALUE_MESSAGE_KEY = "commonNotIntegerMessage";
        /// <summary>P029(ロータイナーシャ)のデバイス番号</summary>
        private const int P029_DEVICE_NO = 5058;

        /// <summary>
        /// Localized range format, read once when the singleton is constructed; it takes the
        /// formatted min and max as {0} and {1}.
        /// </summary>
        private readonly string VALEU_RANGE = LanguageXmlSettings.getValue("autoTuningRange");

        /// <summary>
        /// スイープ調整の状態
        /// </summary>
        public enum SweepStatuses
        {
            None,
            Start,
            Sweep,
            CompWait,
            AlarmCheck,
            InertiaCheck,
            NoInertia,
            SmallInertia,
            BigInertia,
            Done,
            WaitFreqDone,
            Failure,
        }

        /// <summary>
        /// Created by the static field initializer, so the private constructor runs once when the
        /// type is initialized.
        /// </summary>
        private static AutoAdjustmentModel instance_ = new AutoAdjustmentModel();

        /// <summary>
        /// Field initializers run before the constructor body, so usb_ is already set when
        /// DeviceStatus is created.
        /// </summary>
        private Usb.Usb usb_ = Usb.Usb.GetUsbObjet();
        private DeviceStatus des_;
        private AutoAdjustmentWindowData aaData_;
        private int startTorqueValue_;
        private int startFreqValue_;
        private int endFreqValue_;
        private StringBuilder log_ = new StringBuilder();

        /// <summary>インスタンス</summary>
        public static new AutoAdjustmentModel Instance
        {
            get { return instance_; }
        }

        /// <summary>ログ欄</summary>
        public string LogText
        {
            get { return log_.ToString(); }
        }

        public string StartTorqueText
        {
            // Returns an empty string until ReadSettingFile has loaded aaData_; every Text and
            // Range property below has the same null guard.
            get { return GetText(startTorqueValue_, aaData_ == null ? null : aaData_.StartTorque); }
        }

        public string StartTorqueRange
        {
            get { return GetRange(aaData_ == null ? null : aaData_.StartTorque); }
        }

        public string StartFreqText
        {
            get { return GetText(startFreqValue_, aaData_ == null ? null : aaData_.StartFrequency); }
        }

        public string StartFreqRange
        {
            get { return GetRange(aaData_ == null ? null : aaData_.StartFrequency); }
        }

        public string EndFreqText
        {
            get { return GetText(endFreqValue_, aaData_ == null ? null : aaData_.EndFrequency); }
        }

        public string EndFreqRange
        {
            get { return GetRange(aaData_ == null ? null : aaData_.EndFrequency); }
        }

        /// <summary> ファイル種類：GUI_AutoAdjustment</summary>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_AutoAdjustment;
        }

        /// <summary> ファイル種類：VIS_AutoAdjustment</summary>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_AutoAdjustment;
        }

        /// <summary>
        /// 設定ファイル読み込み：自動チューニングの項目も同じファイルの同名要素から読む
        /// </summary>
        /// <returns>読み込み成否</returns>
        public new bool ReadSettingFile()
        {
            // The function and the motor classification are set before the settings path is
            // resolved. A classification value that is not a string becomes null.
            SetFunction(ResourceUtility.Function.ALL);
            SetClassification(GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string);

            string path = getSettingsFile();
            aaData_ = new AutoAdjustmentWindowData();
            new AutoAdjustmentFile().Load(path, ref aaData_);
            // Overriding the root name lets the serializer read the AutoAdjustmentWindowData
            // document as AutoTuningWindowData, so the base-class items come from same-named
            // elements of this file.
            XmlSerializer serializer = new XmlSerializer(typeof(AutoTuningWindowData), new XmlRootAttribute("AutoAdjustmentWindowData"));
            using (StreamReader sr = new StreamReader(path, new UTF8Encoding(false)))
            {
                atData_ = (AutoTuningWindowData)serializer.Deserialize(sr);
            }

            // The base bindings and the three sweep range properties are notified by name, so
            // views refresh after the data objects are replaced.
            foreach (string name in new string[] { "GainItems", "DirectionItems", "InertiaRateItems", "FBFilterSettingItems", "FBFilterOrderItems",
                "FBFilterFrequencyRange", "MovementRateRange", "MaxTorqueRange", "DirectionImageSource", "InertiaUnitText", "ViscousFrictionUnitText",
                "StartTorqueRange", "StartFreqRange", "EndFreqRange" })
            {
                RaisePropertyChanged(name);
            }
            // Always returns true; failures in Load or in deserialization surface as exceptions
            // instead.
            return true;
        }

        /// <summary>
        /// スイープ調整の値を初期化する
        /// </summary>
        public void InitializeSweepParameters()
        {
            // Requires ReadSettingFile to have run first; while aaData_ is still null this throws
            // NullReferenceException.
            startTorqueValue_ = aaData_.StartTorque.InitValue;
            startFreqValue_ = aaData_.StartFrequency.InitValue;
            endFreqValue_ = aaData_.EndFrequency.InitValue;
            RaisePropertyChanged(() => StartTorqueText);
            RaisePropertyChanged(() => StartFreqText);
            RaisePropertyChanged(() => EndFreqText);
        }

        /// <summary>
        /// 自動調整結果を初期化する
        /// </summary>
        public void InitializeAutoAdjustmentResult()
        {
            InitializeAutoTuningResult();
        }

        public void SetStartTorque(string textValue)
        {
            // If GetValidValue throws, the field keeps its previous value and no change notice is
            // raised; the same holds for the other two setters.
            startTorqueValue_ = GetValidValue(textValue, aaData_.StartTorque);
            RaisePropertyChanged(() => StartTorqueText);
        }

        public void SetStartFreq(string textValue)
        {
            startFreqValue_ = GetValidValue(textValue, aaData_.StartFrequency);
            RaisePropertyChanged(() => StartFreqText);
        }

        public void SetEndFreq(string textValue)
        {
            endFreqValue_ = GetValidValue(textValue, aaData_.EndFrequency);
            RaisePropertyChanged(() => EndFreqText);
        }

        /// <summary>チューニング種別をデバイスに書き込む</summary>
        public void WriteTuningType(TuningTypes type)
        {
            // The enum's integer value indexes the tuning mode candidate list, so TuningTypes must
            // follow that list's order; an index past the end of the list throws.
            WriteDevice(aaData_.TuningMode.Address, aaData_.TuningMode.GetCandidateValueIntList()[(int)type], false);
        }

        public void WriteStartTorque()
        {
            // The sweep start values are written as word data, unlike the long writes used for
            // limits and inertia.
            WriteDevice(aaData_.StartTorque.Address, startTorqueValue_, false);
        }

        public void WriteStartFreq()
        {
            WriteDevice(aaData_.StartFrequency.Address, startFreqValue_, false);
        }

        public void WriteEndFreq()
        {
            WriteDevice(aaData_.EndFrequency.Address, endFreqValue_, false);
        }

        /// <summary>
        /// スイープ動作範囲（正・負の移動リミット）をデバイスに書き込む
        /// </summary>
        public void MoveLimit2()
        {
            // Both limits are written from their configured initial values, not from user input.
            WriteDevice(aaData_.SweepPosiMoveLimit.Address, aaData_.SweepPosiMoveLimit.InitValue, true);
            WriteDevice(aaData_.SweepNegaMoveLimit.Address, aaData_.SweepNegaMoveLimit.InitValue, true);
        }

        /// <summary>
        /// 移動量単位を取得する（モータ分類ごとの単位候補は設定ファイルで選ばれている）
        /// </summary>
        public string GetMovementAmountUnit(string motorClassification)
        {
            return GetMovementAmountUnit();
        }

        /// <summary>スイープ後のモータ動作量</summary>
        public string GetSweepMovementAmountUnit(string motorClassification)
        {
            // Reads the amount as long data and formats it with that item's Digit.
            return GetText(ReadDevice(aaData_.SweepMovmentAmount.Address), aaData_.SweepMovmentAmount);
        }

        /// <summary>スイープ後のモータトータル動作量</summary>
        public string GetSweepTotalMovementAmountUnit(string motorClassification)
        {
            return GetText(ReadDevice(aaData_.SweepTotalMovementAmount.Address), aaData_.SweepTotalMovementAmount);
        }

        /// <summary>
        /// 自動チューニングの状態と、発生中のアラーム・警告を取得する
        /// </summary>
        public Statuses GetAutoTuningStatus(int gainIndex, out string status, out string toolTip, out bool isTimeout,
            out int almNo, out int wngNo, out string almWngStatus)
        {
            Statuses result = GetAutoTuningStatus(gainIndex, out status, out toolTip, out isTimeout);
            string caption, data, noCaption;
            almWngStatus = "";
            // Only noCaption and data go into the suffix, formatted as "(noCaption data)".
            des_.GetDeviceAlarm(DeviceStatus.AlarmCode.ALARM_PRESENT, out caption, out data, out noCaption, out almNo);
            if (almNo != 0)
            {
                almWngStatus = string.Format("({0} {1})", noCaption, data);
            }
            des_.GetDeviceAlarm(DeviceStatus.AlarmCode.WARNING_PRESENT, out caption, out data, out noCaption, out wngNo);
            // An alarm takes priority: the warning text is used only when no alarm is present, and
            // almWngStatus stays empty when there is neither.
            if (almNo == 0 && wngNo != 0)
            {
                almWngStatus = string.Format("({0} {1})", noCaption, data);
            }
            return result;
        }

        /// <summary>
        /// ロータイナーシャ値を求める（上位・下位の平均、どちらも無ければP029の値）
        /// </summary>
        public string GetInertiaValue(string rInertiaF, string rInertiaL)
        {
            if (string.IsNullOrEmpty(rInertiaF) && string.IsNullOrEmpty(rInertiaL))
            {
                // Falls back to the raw P029 long value scaled by 1e-7; a raw value of 12345 gives
                // "0.0012345".
                return (usb_.ReadLongData(Usb.Usb.DeviceTypes.DeviceR, P029_DEVICE_NO) * 0.0000001).ToString("F7");
            }
            if (string.IsNullOrEmpty(rInertiaF))
            {
                // When only one value is present, it is returned as given, without reformatting to
                // seven decimals.
                return rInertiaL;
            }
            if (string.IsNullOrEmpty(rInertiaL))
            {
                return rInertiaF;
            }
            double f = 0;
            double l = 0;
            // An unparsable string counts as 0, so "0.002" and "abc" average to "0.0010000".
            double.TryParse(rInertiaF, out f);
            double.TryParse(rInertiaL, out l);
            return ((f + l) / 2).ToString("F7");
        }

        /// <summary>
        /// イナーシャ比（(測定イナーシャ－ロータイナーシャ)／ロータイナーシャ）
        /// </summary>
        public double GetInertiaRatio(string atInertia, string rInertia)
        {
            double at;
            double r;
            if (!double.TryParse(atInertia, out at) || !double.TryParse(rInertia, out r))
            {
                return 0;
            }
            // Measured 0.003 and rotor 0.001 give 2.0. A rotor inertia of 0 yields infinity or NaN
            // rather than an exception, and unparsable input returns 0.
            return (at - r) / r;
        }

        /// <summary>
        /// 求まったイナーシャを選択ゲインのイナーシャに書き戻し、そのゲインのレベルを現在レベルにする
        /// </summary>
        /// <param name="gainIndex">ゲインの指標値</param>
        /// <param name="inertia">イナーシャ</param>
        /// <param name="lvNo">(出力)設定したレベル</param>
        /// <returns>設定成否</returns>
        public bool LvAdjustmentByInertia(int gainIndex, string inertia, out int lvNo)
        {
            lvNo = 0;
            // gainIndex 0 to 3 selects one of these four gain blocks.
            EndStatusAddress[] gains = { aaData_.Gain0, aaData_.Gain1, aaData_.Gain2, aaData_.Gain3 };
            double value;
            int digit;
            if (gainIndex < 0 || gainIndex >= gains.Length || !double.TryParse(inertia, out value) || !GetInertiaDigit(out digit))
            {
                // Returns false before any device write when the index, the inertia text or the
                // P160 digit lookup is invalid.
                return false;
            }
            EndStatusAddress gain = gains[gainIndex];
            // The inertia is stored as an integer scaled by 10^digit: "0.0012345" with digit 7
            // becomes 12345.
            WriteDevice(gain.InertiaAddress, (int)Math.Round(value * Math.Pow(10, digit)), true);
            lvNo = gain.InitLevelData;
            // The gain's initial level is written both to its restore address and as the current
            // level.
            WriteDevice(gain.RestoreDeviceAddress, lvNo, true);
            WriteDevice(gain.CurrentLvAddress, lvNo, true);
            return true;
        }

        /// <summary>
        /// NiEAT（ObdeLor）実行中なら、スイープ結果が未保存であることを記録する
        /// </summary>
        public void ObdeLorStartFlagSet()
        {
            if (ObdeLorData.Instance != null)
            {
                ObdeLorData.Instance.SweepSaved = false;
            }
        }

        public void writeLog(string message, bool isDebug = false)
        {
            // Every message goes to the debug log; only non-debug messages also reach the
            // on-screen log text.
            Logger.Debug(LOG_EVENT_ID, "{0}", message);
            if (!isDebug)
            {
                // Each entry is the time, a tab, the message and CRLF; the buffer keeps growing
                // until LogClear.
                log_.AppendFormat("{0:HH:mm:ss.fff}\t{1}\r\n", DateTime.Now, message);
                RaisePropertyChanged(() => LogText);
            }
        }

        public void LogClear()
        {
            log_.Clear();
            RaisePropertyChanged(() => LogText);
        }

        /// <summary>
        /// スイープ調整のログを状態とともにログ出力する
        /// </summary>
        public void SweepLogWrite(string kind, string status)
        {
            // Writes the whole accumulated screen log as one entry, with the kind and status on
            // its first line.
            Logger.Information(LOG_EVENT_ID, "{0} {1}\r\n{2}", kind, status, LogText);
        }

        private AutoAdjustmentModel()
        {
            des_ = new DeviceStatus(usb_, GlobalVariableSet.Instance);
        }

        private string GetText(int value, TextBoxData data)
        {
            // Passes the scaled integer and the item's Digit to UnitUtility.GetRoundedString;
            // without item data the text is empty.
            return data == null ? string.Empty : UnitUtility.GetRoundedString(value, data.Digit);
        }

        private string GetRange(TextBoxData data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            // Min and max are scaled integers like the values themselves, and are formatted with
            // the same Digit.
            return string.Format(VALEU_RANGE, UnitUtility.GetRoundedString(data.MinValue, data.Digit), UnitUtility.GetRoundedString(data.MaxValue, data.Digit));
        }

        private int GetValidValue(string textValue, TextBoxData data)
        {
            double input;
            // Parsing uses the current culture's number format.
            if (!double.TryParse(textValue, out input))
            {
                // Non-numeric text throws with the not-an-integer message key.
                throw new ZalroRoException(INVALID_VALUE_MESSAGE_KEY, ExceptionTypes.Error);
            }
            // For example, "1.25" with Digit 2 becomes 125; Math.Round rounds exact halves to
            // even.
            int value = (int)Math.Round(input * Math.Pow(10, data.Digit));
            // Out-of-range values throw; otherwise value holds the result that CheckMinMaxValue
            // returns.
            if (!CheckValue.CheckMinMaxValue(value, data.MinValue, data.MaxValue, out value))
            {
                throw new ZalroRoException(OUT_OF_RANGE_VALUE_MESSAGE_KEY, ExceptionTypes.Error);
            }
            return value;
        }

        /// <summary>
        /// P160の下駄履き係数からイナーシャの小数点桁数を求める
        /// </summary>
        private bool GetInertiaDigit(out int digit)
        {
            digit = 0;
            ListData p160 = aaData_.P160Range;
            // The P160 reading is cut to its StartPos..EndPos part and then located among the
            // candidate values.
            int index = p160.GetCandidateValueIntList().IndexOf(StringManipulations.ResolutValue(ReadDevice(p160.Address).ToString(), p160.StartPos, p160.EndPos));
            List<string> rates;
            StringManipulations.ToStringValueList(p160.Candidate, out rates);
            double rate;
            // The same index selects the matching Candidate entry, which is parsed as the rate; a
            // missing or unparsable entry returns false with digit 0.
            if (index < 0 || index >= rates.Count || !double.TryParse(rates[index], out rate))
            {
                return false;
            }
            // digit is the rate's precision length as computed by UnitUtility.
            digit = UnitUtility.GetPrecisionLength(rate);
            return true;
        }

        private int ReadDevice(string address)
        {
            Usb.Usb.DeviceTypes type;
            int no;
            // The address string supplies both the device type and the device number.
            Usb.Usb.SplitDeviceCode(address, out type, out no);
            return usb_.ReadLongData(type, no);
        }

        private void WriteDevice(string address, int value, bool isLong)
        {
            Usb.Usb.DeviceTypes type;
            int no;
            Usb.Usb.SplitDeviceCode(address, out type, out no);
            // isLong selects a long write for limits, levels and inertia, and a word write for the
            // tuning type and the sweep start values.
            if (isLong)
            {
                usb_.WriteLongData(type, no, value);
            }
            else
            {
                usb_.WriteWordData(type, no, value);
            }
        }
    }
}

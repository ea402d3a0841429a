/*
 * Backs real-time servo adjustment. It builds gain and feedback-filter items from XML attribute
 * nodes, then reads and writes their values on the control unit through the shared USB object.
 * Each item holds device codes (DeviceNo and Ram_device_no), and each code is split into a device
 * type and number before the device is accessed. Many values pack several fields as decimal
 * digits, so edits read the value first and replace only the StartPos..EndPos digits. Copies
 * between addresses and between items write only when values differ, and they log each write. The
 * feedback filter step writes a request and polls until the device reports completion or time runs
 * out.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Const;
using static ZalroRo.Application.Data.Const.Status;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;

namespace ZalroRo.Application.Windows.Model
{
    public class RealTimeServoAdjustmentModel : ModelBase
    {
        /// <summary>
        /// Attribute names read from the adjustment XML nodes by the Init methods below.
        /// </summary>
        private const string XML_ATTRIBUTE_NO = "no";
        private const string XML_ATTRIBUTE_CAPTION = "caption";
        private const string XML_ATTRIBUTE_PARAMETER_NO = "parameter_no";
        private const string XML_ATTRIBUTE_VALUE_TYPE = "value_type";
        private const string XML_ATTRIBUTE_INCREASE_GAIN = "increase_gain";
        private const string XML_ATTRIBUTE_LONG_PUSH_INCREASE_GAIN = "long_push_increase_gain";
        private const string XML_ATTRIBUTE_DEVICE_NO = "device_no";
        private const string XML_ATTRIBUTE_START_POS = "start_pos";
        private const string XML_ATTRIBUTE_END_POS = "end_pos";
        private const string XML_ATTRIBUTE_CANDIDATE = "candidate";
        private const string XML_ATTRIBUTE_CANDIDATE_VALUE = "candidate_value";
        private const string XML_ATTRIBUTE_UPDATES_FB_FILTER = "updates_fb_filter";
        /// <summary>
        /// Poll interval and timeout, both in milliseconds, used by ExecuteFBFilter.
        /// </summary>
        private const int FB_FILTER_RECIEVED_INTERVAL = 100;
        private const int FB_FILTER_TIMEOUT = 1000;
        /// <summary>
        /// Event IDs passed to Logger.Debug: the first for value writes, the second for feedback
        /// filter writes and operation logs.
        /// </summary>
        private const int LOG_EVENT_ID = 1060605;
        private const int LOG_EVENT_ID_FB_FILTER = 10606051;

        private Usb.Usb usb_;
        /// <summary>
        /// Created at type initialization; Instance always returns it, and its constructor takes
        /// the shared USB object.
        /// </summary>
        private static RealTimeServoAdjustmentModel instance_ = new RealTimeServoAdjustmentModel();

        public static RealTimeServoAdjustmentModel Instance
        {
            get
            {
                return instance_;
            }
        }

        public bool IsUSBOpen
        {
            get 
            {
                return usb_.IsOpen;
            }
        }

        public RealTimeServoAdjustmentModel()
        {
            this.usb_ = Usb.Usb.GetUsbObjet();
        }

        /// <summary>
        /// nodeからParameterNodeDataに変換する
        /// </summary>
        public ParameterSettingFile.ParameterNodeData ConvertNodeToData(XmlNode paramNode)
        {
            // A null node gives null rather than an exception; otherwise the VPH parameter file
            // parser builds the data.
            ParameterSettingFile.ParameterNodeData paramData = null;

            if (paramNode != null)
            {
                paramData = new VPHParameterSettingFile().ConvertNodeToData(paramNode);
            }

            return paramData;
        }

        /// <summary>
        /// ゲインの精度を小数点に変換する
        /// </summary>
        public int ConvertPrecision(RealTimeGainItem item)
        {
            // Starts from the item's own Precision, replaced by the device-derived precision when
            // the item has parameter data and the read succeeds.
            int precision = 0; // 小数点
            double precisionValue = item.Precision;

            var nodeData = item.ParamData;

            if (nodeData != null)
            {
                var pValue = 0.0;
                var ret = GetPrecision(nodeData, out pValue);

                if (ret)
                {
                    precisionValue = pValue;
                }
            }

            // Only fractional steps give decimal places: 0.01 has Log10 of -2, so 2 digits; 0.05
            // gives -1.30, truncated to -1, so 1 digit; 0 and values of 1 or more give 0.
            if (precisionValue != 0 && precisionValue < 1) // 0.xの場合
            {
                precision = -(int)Math.Log10(precisionValue);
            }

            return precision;
        }

        /// <summary>
        /// コントロールユニットの値からparameter精度を取得する。
        /// </summary>
        public bool GetPrecision(ParameterSettingFile.ParameterNodeData nodeData,out double precision)
        {
            // Returns true only when the device code splits, USB is open and the candidate text
            // parses as a double; in every false case precision is 0.
            bool isExchanged = false;
            precision = 0.0;

            // 精度が未設定の場合、デバイスから取得してくる
            Usb.Usb.DeviceTypes dType = Usb.Usb.DeviceTypes.CD;
            int dNo = 0;

            // Because of the && order, no device read is attempted when the code does not split or
            // the port is closed.
            if( Usb.Usb.SplitDeviceCode(nodeData.DeviceNo,out dType, out dNo) && this.usb_.IsOpen)
            {
                // Any exception from the read, the digit extraction or the candidate lookup is
                // swallowed, leaving false and precision 0.
                try
                {
                    var dVal = this.usb_.ReadLongData(dType, dNo);
                    // The whole device value is turned into decimal text and its StartPos..EndPos
                    // field is picked out. The node's candidate list then maps that field to the
                    // precision text.
                    var nodeVal = StringManipulations.ResolutValue(dVal.ToString(), nodeData.StartPos, nodeData.EndPos);

                    isExchanged = double.TryParse(nodeData.GetCandidate(nodeVal), out precision);
                }
                catch { }
            }


            return isExchanged;
        }


        #region Init
        /// <summary>
        /// リアルタイムサーボ調整で使用するlistを初期化する
        /// </summary>
        public RealTimeServoStep GetInitRealTimeServoStep(XmlNode node)
        {
            // A missing or unreadable no attribute gives step number 0.
            var item = new RealTimeServoStep
            {
                No = GetAttributeInt(node, XML_ATTRIBUTE_NO, 0)
            };
            return item;
        }

        /// <summary>
        /// ゲイン調整で使用するlistを初期化する
        /// </summary>
        public RealTimeGainItem GetInitRealTimeGainItem(XmlNode node)
        {
            // Defaults when attributes are missing: both gains 1, positions 0 (which
            // GetReplaceValue treats as whole-value replacement), the filter flag false, texts as
            // GetAttribute returns them.
            var item = new RealTimeGainItem
            {
                Caption = GetAttribute(node, XML_ATTRIBUTE_CAPTION),
                ParameterNo = GetAttribute(node, XML_ATTRIBUTE_PARAMETER_NO),
                ValueType = GetAttribute(node, XML_ATTRIBUTE_VALUE_TYPE),
                IncreaseGain = GetAttributeDouble(node, XML_ATTRIBUTE_INCREASE_GAIN, 1),
                LongPushIncreaseGain = GetAttributeDouble(node, XML_ATTRIBUTE_LONG_PUSH_INCREASE_GAIN, 1),
                StartPos = GetAttributeInt(node, XML_ATTRIBUTE_START_POS, 0),
                EndPos = GetAttributeInt(node, XML_ATTRIBUTE_END_POS, 0),
                UpdatesFBFilter = GetAttributeBool(node, XML_ATTRIBUTE_UPDATES_FB_FILTER)
            };
            return item;
        }

        /// <summary>
        /// FBフィルタ設定を読み込む
        /// </summary>
        public RealTimeGainItem ReadFBFilterSettingData(XmlNode node)
        {
            // Unlike gain items, filter items carry a device code and a candidate list instead of
            // a parameter number and gains.
            var item = new RealTimeGainItem
            {
                Caption = GetAttribute(node, XML_ATTRIBUTE_CAPTION),
                DeviceNo = GetAttribute(node, XML_ATTRIBUTE_DEVICE_NO),
                StartPos = GetAttributeInt(node, XML_ATTRIBUTE_START_POS, 0),
                EndPos = GetAttributeInt(node, XML_ATTRIBUTE_END_POS, 0)
            };

            string candidate = GetAttribute(node, XML_ATTRIBUTE_CANDIDATE);
            List<string> candidateValue = new List<string>();
            // The candidate attribute is turned into a list using '|' as separator, while the
            // candidate_value text is kept as a single string.
            StringManipulations.ToStringValueList(candidate, out candidateValue, '|');
            item.Candidate = candidateValue;

            string candValue = GetAttribute(node, XML_ATTRIBUTE_CANDIDATE_VALUE);
            item.CandidateValue = candValue;

            return item;
        }
        #endregion

        /// <summary>
        /// FBフィルタ設定を取得可能か
        /// </summary>
        public bool IsAvailableFBFilter()
        {
            return usb_.IsAvailableFBFilter();
        }

        /// <summary>
        /// フィードバックフィルタを実行する
        /// </summary>
        /// <param name="fbFilterSetting">設定するFBフィルタ設定</param>
        public bool ExecuteFBFilter(RealTimeGainItem item, FBFilterSetting fbFilterSetting)
        {
            // Writes the setting as a word to the item's device, then polls the same address until
            // it reads Complete.
            bool isFullyExecuted = true;

            //デバイスへの値を保存する
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.RAM;
            int deviceNo = 0;
            Usb.Usb.SplitDeviceCode(item.DeviceNo, out deviceType, out deviceNo);

            usb_.WriteWordData(deviceType, deviceNo, (int)fbFilterSetting);
            Logger.Debug(LOG_EVENT_ID_FB_FILTER, "FBフィルタ設定方法書き込み\tデバイスアドレス:{0}\t値:{1}", item.DeviceNo, (int)fbFilterSetting);

            int elapsedTimeMilliseconds = 0;
            // Initial value is only a placeholder until the first read replaces it.
            FBFilterSetting deviceValue = FBFilterSetting.Setting;

            // FBフィルタ値を取得
            // デバイスから値を取得する
            while (deviceValue != FBFilterSetting.Complete)
            {
                deviceValue = (FBFilterSetting)usb_.ReadWordData(deviceType, deviceNo);
                // Sleeps after each read, including the one that returns Complete, so even
                // immediate success takes at least 100 ms.
                Thread.Sleep(FB_FILTER_RECIEVED_INTERVAL);

                // 一定時間取得できない場合はタイムアウトとする
                elapsedTimeMilliseconds += FB_FILTER_RECIEVED_INTERVAL;
                // Elapsed time counts only the sleeps. After the tenth read it is 1000, which is
                // not over the limit. The eleventh read pushes it to 1100 and ends the loop,
                // roughly 1.1 s plus read time.
                if (FB_FILTER_TIMEOUT < elapsedTimeMilliseconds)
                {
                    isFullyExecuted = false;
                    break;
                }
            }

            // DeviceValue is updated only on completion; after a timeout it keeps its previous
            // value.
            if (isFullyExecuted)
            {
                item.DeviceValue = (int)deviceValue;
            }


            return isFullyExecuted;
        }

        /// <summary>
        /// FBフィルタの設定方法をデバイスに書き込む
        /// </summary>
        public void SetFBFilterSettingToDevice(RealTimeGainItem item, FBFilterSetting fbFilterSetting)
        {
            //デバイスへの値を保存する
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.RAM;
            int deviceNo = 0;
            Usb.Usb.SplitDeviceCode(item.DeviceNo, out deviceType, out deviceNo);

            // Writes the setting as a long value with no completion polling, and records the same
            // value in DeviceValue without reading it back.
            int value = (int)fbFilterSetting;
            usb_.WriteLongData(deviceType, deviceNo, value);
            
            item.DeviceValue = value;
        }

        public int GetLongDeviceEditValue(RealTimeGainItem item, bool isRam)
        {
            // Reads the full packed value and returns only its StartPos..EndPos field, using the
            // same digit-range helper as GetPrecision.
            return StringManipulations.ResolutValue(GetLongDeviceValue(item, isRam).ToString(), item.StartPos, item.EndPos);
        }

        /// <summary>
        /// デバイスからint値を取得する。
        /// </summary>
        public int GetLongDeviceValue(RealTimeGainItem item, bool isRam)
        {
            var deviceNo = item.DeviceNo;
            // isRam selects Ram_device_no; otherwise DeviceNo is read.
            if (isRam)
            {
                deviceNo = item.Ram_device_no;
            }
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.RAM;
            int deviceNum = 0;
            Usb.Usb.SplitDeviceCode(deviceNo, out deviceType, out deviceNum);

            // Returns the full value, including any digits outside the item's StartPos..EndPos
            // field.
            return usb_.ReadLongData(deviceType, deviceNum);
        }

        /// <summary>
        /// RAM値とEEPROMの値が同じか
        /// </summary>
        public bool IsSameRAMAndEEPROM(RealTimeGainItem item)
        {
            // Compares the whole values at DeviceNo and Ram_device_no, not only the item's digit
            // field.
            var ramValue = GetLongDeviceValue(item, false);
            var eepromValue = GetLongDeviceValue(item, true);

            return ramValue == eepromValue;
        }

        /// <summary>
        /// デバイスにint値を書き込む。
        /// </summary>
        public void WriteToRAM(RealTimeGainItem item, int value)
        {
            //値の書き込みは、弁別フィールドを含んだ値を取得します。
            //書き込む際は、RAMに格納している弁別フィールドを含んだ値から、元の値に更新対象デバイスの元の値を上書きして書き込みます。
            //※今回パラメータ値更新で使われるint値の起点は、パラメータの値取得の際の起点に沿っている（例：4,11→StartPos:3,EndP0:5）ので差の値で算出を行います。
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.RAM;
            int deviceNo = 0;
            Usb.Usb.SplitDeviceCode(item.Ram_device_no, out deviceType, out deviceNo);

            //弁別フィールドを含んだ値取得
            int deviceValue = usb_.ReadLongData(deviceType, deviceNo); 

            //弁別フィールドを考慮して、RAMに格納している値から差分だけを更新する。
            int replaceValue = GetReplaceValue(deviceValue, value, item.StartPos, item.EndPos); 

            // An unchanged value is skipped, so no redundant device write or log entry is made.
            if (deviceValue != replaceValue)
            {
                // ログ出力
                OutputWriteVlueToLog(deviceType, deviceNo, replaceValue);

                //差分を合わせた値を書き込む
                usb_.WriteLongData(deviceType, deviceNo, replaceValue); 
            }
        }

        /// <summary>
        /// RAMからEEPROMに値を書き込む。
        /// 元の値(.htk)において
        /// 更新対象の値：更新対象の値の弁別フィールド = 店頭の値：弁別フィールドの値
        /// となることが、この関数の利用条件。
        /// つまり、
        /// 元の値に4322 では0桁目は書き換えれない。
        /// 元の値に43221 は0桁目が書き換えれる。
        /// </summary>
        public void WriteRAMToEEPROM(RealTimeGainItem item)
        {
            // Copies the whole value at Ram_device_no to DeviceNo, including digits outside the
            // item's field, and only when the two differ.
            var ramValue = GetLongDeviceValue(item, true); //RAMの値取得
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.RAM;  //CDを書き換える
            int deviceNo = 0;
            Usb.Usb.SplitDeviceCode(item.DeviceNo, out deviceType, out deviceNo); //CDのデバイス情報取得
            var cdValue = usb_.ReadLongData(deviceType, deviceNo); //CDの値を取得

            if (ramValue != cdValue)
            {
                // ログ出力
                OutputWriteVlueToLog(deviceType, deviceNo, ramValue);

                usb_.WriteLongData(deviceType, deviceNo, ramValue); // そのまま代入
            }
        }

        /// <summary>
        /// EEPROMからRAMに値を書き込む。
        /// </summary>
        public void WriteEEPROMToRAM(RealTimeGainItem item)
        {
            // Reverse of WriteRAMToEEPROM: the whole value at DeviceNo is written to Ram_device_no
            // when it differs.
            var eepromValue = GetLongDeviceValue(item, false); //EEPROMの値取得（EEPROMは小数切り捨て）
            
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.RAM;  //RAMを書き換える
            int deviceNo = 0;
            Usb.Usb.SplitDeviceCode(item.Ram_device_no, out deviceType, out deviceNo); //RAMのデバイス情報取得
            var ramValue = this.usb_.ReadLongData(deviceType, deviceNo); //RAMの値を取得

            if (ramValue != eepromValue)
            {
                // ログ出力
                OutputWriteVlueToLog(deviceType, deviceNo, eepromValue);

                usb_.WriteLongData(deviceType, deviceNo, eepromValue);
            }
        }

        /// <summary>
        /// 自動調整レベルを元に戻します。
        /// </summary>
        public void RestoreAutoTuningLevel(AutoTuningLevelSettingFile.ItemStruct item, int level)
        {
            // Writes in this order: the run value, then the given level, then the item's restore
            // value, each to its own device.
            ChangeATLvGain(item);
            usb_.WriteLongData(item.deviceTypeLevel, item.deviceNoLevel, level);
            usb_.WriteLongData(item.deviceTypeRestore, item.deviceNoRestore, item.restoreValue);
        }

        /// <summary>
        /// 自動調整ゲインレベルのみ書き換えます。開始はしません。
        /// </summary>
        public void ChangeATLvGain(AutoTuningLevelSettingFile.ItemStruct item)
        {
            usb_.WriteLongData(item.deviceTypeRun, item.deviceNoRun, item.runValue);
        }

        /// <summary>
        /// 自動調整ゲインレベルの割り当てを変更する
        /// </summary>
        public void SetCurrentLevelData(AutoTuningLevelSettingFile.ItemStruct item)
        {
            // Passes the item's current level data to the USB object unchanged.
            usb_.SetCurrentLevelData(item.currentLevelData);
        }

        /// <summary>
        /// RAMに登録している値をもう一つのRAMの部分に同期させる。
        /// </summary>
        public void SynchronizeRAM(RealTimeGainItem src, RealTimeGainItem trg)
        {
            // RAM - どちらも弁別フィールドを含んだ値
            var srcRam = GetLongDeviceValue(src, true);
            var srcParamNo = src.ParameterNo;

            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.RAM;
            int deviceNo = 0;
            Usb.Usb.SplitDeviceCode(trg.Ram_device_no, out deviceType, out deviceNo);

            // Both source and target are read from their Ram_device_no addresses.
            var trgRam = usb_.ReadLongData(deviceType, deviceNo);
            var trgParamNo = trg.ParameterNo;
            var trgStart = trg.StartPos;

            var rate = 1; // 倍数
            var isSame = false;

            // With the same parameter number, the target's start position splits the value: rate
            // becomes 10^(StartPos-1), e.g. StartPos 3 gives rate 100.
            if (srcParamNo == trgParamNo)
            {
                // 弁別フィールドを含んだ値から、弁別フィールド部分を除いた値を計算する
                for (int i = 1; i < trgStart; i++)
                {
                    rate *= 10;
                }

                // The source keeps its low digits and the target its high digits: with rate 100,
                // source 4512 becomes 12 and target 3407 becomes 34.
                srcRam %= rate;
                trgRam /= rate;

                isSame = true;
            }

            // With different parameter numbers, rate stays 1 and the whole source value is
            // compared and copied as is.
            if (srcRam != trgRam)
            {
                if (isSame)
                {
                    // The low part is copied into the high digits as well, so 12 becomes 12 + 1200
                    // = 1212, which is written to the target.
                    srcRam += srcRam * rate;
                }

                // ログ出力
                OutputWriteVlueToLog(deviceType, deviceNo, srcRam);

                usb_.WriteLongData(deviceType, deviceNo, srcRam);
            }
        }

        private string GetAttribute(XmlNode node, string attr, string defValue = "")
        {
            string ret = defValue;

            // A null or empty translated value falls back to defValue.
            var tmp = LanguageXmlSettings.getTranslatedValue(node.Attributes[attr]);
            if(!String.IsNullOrEmpty(tmp))
            {
                ret = tmp;
            }

            return ret;
        }

        /// <summary>
        /// 取得失敗の場合、defValueを返す。
        /// </summary>
        private double GetAttributeDouble(XmlNode node, string attr, double defValue = -1)
        {
            double ret = defValue;
            XmlReaderUtility.GetTargetAttribute(node, attr, out ret, defValue);

            return ret;
        }

        /// <summary>
        /// 取得失敗の場合、defValueを返す。
        /// </summary>
        private int GetAttributeInt(XmlNode node, string attr, int defValue = -1)
        {
            int ret = defValue;
            XmlReaderUtility.GetTargetAttribute(node, attr, out ret, defValue);

            return ret;
        }

        private bool GetAttributeBool(XmlNode node, string attr, bool defValue = false)
        {
            bool ret = defValue;
            XmlReaderUtility.GetTargetAttribute(node, attr, out ret, defValue);
            
            return ret;
        }

        private int GetReplaceValue(int oldValue, int replaceValue, int startPos, int endPos)
        {
            int resValue = oldValue;

            // A zero position means there is no digit field, so the new value replaces the old one
            // entirely.
            if (startPos == 0 || endPos == 0)
            {
                return replaceValue;
            }

            //oldValueから、書き換えたい部分の値を取得
            int oldInRangeValue = GetValueInRange(oldValue, startPos, endPos);

            //取得した値分を減じる
            resValue -= oldInRangeValue;

            //前の値をstartPos分上げる。
            resValue += (int)(replaceValue * Math.Pow(10, (startPos - 1))); 

            // The new value is added at digit StartPos without clipping, so it must fit in
            // EndPos-StartPos+1 digits to leave higher digits unchanged.
            return resValue;
        }

        private int GetValueInRange(int value, int sPos, int ePos)
        {
            int resValue = 0;
            // Digits are stored least significant first, so index i is the 10^i place and
            // positions count from 1 at the rightmost digit.
            int digit = value.ToString().Length;

            int[] array = new int[digit];
            for (int i = 0; i < digit; i++)
            {
                array[i] = value % 10;
                value /= 10;
            }

            for (int i = 0; i < digit; i++)
            {
                //0開始なので、-1する
                if ((sPos - 1) <= i && i <= (ePos - 1))
                {
                    // Keeps digits at their place value rather than shifting them down: for 43221
                    // and positions 3..4 the result is 3200.
                    resValue += (int)(array[i] * Math.Pow(10, i));
                }
            }

            return resValue;
        }


        // ログ出力
        private void OutputWriteVlueToLog(Usb.Usb.DeviceTypes deviceType, Int32 deviceNo, Int32 value)
        {
            // Logs device type, number and value before each write, so the entry exists even if
            // the write that follows fails.
            Logger.Debug(LOG_EVENT_ID, "現在書き込もうとしている値" + "\t" +
                                                        "デバイスタイプ:{0}" + "\t" +
                                                        "デバイスNo:{1}" + "\t" +
                                                        "デバイス値:{2}",
                deviceType, deviceNo, value);


        }

        // 動作をログ出力
        public static void OutputOperationToLog(string operationName)
        {
            // Static, so it can be called without the instance; it shares the feedback filter
            // event ID.
            Logger.Debug(LOG_EVENT_ID_FB_FILTER, operationName);
        }
    }
}

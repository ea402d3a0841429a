/*
 * Model behind the real-time gain adjustment screens: it turns XML setting nodes into
 * RealTimeGainItem and RealTimeServoStep objects, then reads and writes servo parameters through
 * one Usb reference. Each gain item carries two addresses, DeviceNo (read as the EEPROM copy) and
 * Ram_device_no (the RAM copy), and both are split by Usb.SplitDeviceCode into a device type and
 * number before any read or write. Several parameters can share one device word, with StartPos and
 * EndPos naming a 1-based decimal digit range counted from the ones digit; GetReplaceValue and
 * GetValueInRange edit that range and keep the other digits. Copy and edit methods first compare
 * against the current device value and skip the write when nothing would change, logging each
 * value just before it is sent. A separate path drives the feedback filter level: it writes a mode
 * word, then polls the same address until it reports COMPLETE or a timeout passes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using static ZalroRo.Application.Data.Files.ParameterSettingFile;
using static ZalroRo.Application.Data.Files.AutoTuningLevelSettingFile;
using static ZalroRo.Application.Data.Const.Status;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using Math = System.Math;

namespace ZalroRo.Application.Windows.Model
{
    /// <summary>
    /// リアルタイムオートチューニングモデルクラス
    /// </summary>
    public class AutoRealTimeServoAdjustmentModel : ModelBase
    {
        /// <summary>
        /// 番号
        /// </summary>
        private const string XML_ATTRIBUTE_NO = "no";

        /// <summary>
        /// 項目名
        /// </summary>
        private const string XML_ATTRIBUTE_CAPTION = "caption";

        /// <summary>
        /// 指令ゲインパラメーターNo.
        /// </summary>
        private const string XML_ATTRIBUTE_PARAMETER_NO = "parameter_no";

        /// <summary>
        /// 値種別
        /// </summary>
        private const string XML_ATTRIBUTE_VALUE_TYPE = "value_type";

        /// <summary>
        /// 増加ゲイン
        /// </summary>
        private const string XML_ATTRIBUTE_INCREASE_GAIN = "increase_gain";

        /// <summary>
        /// 長押し時増加ゲイン
        /// </summary>
        private const string XML_ATTRIBUTE_LONG_PUSH_INCREASE_GAIN = "long_push_increase_gain";

        /// <summary>
        /// デバイスNo
        /// </summary>
        private const string XML_ATTRIBUTE_DEVICE_NO = "device_no";

        /// <summary>
        /// 開始位置
        /// </summary>
        private const string XML_ATTRIBUTE_START_POS = "start_pos";

        /// <summary>
        /// 終了位置
        /// </summary>
        private const string XML_ATTRIBUTE_END_POS = "end_pos";

        /// <summary>
        /// 候補
        /// </summary>
        private const string XML_ATTRIBUTE_CANDIDATE = "candidate";

        /// <summary>
        /// 候補値
        /// </summary>
        private const string XML_ATTRIBUTE_CANDIDATE_VALUE = "candidate_value";

        /// <summary>
        /// FBフィルタ更新フラグ
        /// </summary>
        private const string XML_ATTRIBUTE_UPDATES_FB_FILTER = "updates_fb_filter";

        /// <summary>
        /// フィルターレベル自動受信間隔[ms]
        /// </summary>
        private const int FB_FILTER_RECIEVED_INTERVAL = 100;

        /// <summary>
        /// フィルターレベルタイムアウト[ms]
        /// </summary>
        private const int FB_FILTER_TIMEOUT = 1000;

        /// <summary>
        /// 書き込み値ログのイベントID
        /// </summary>
        private const int LOG_EVENT_ID = 1060605;

        /// <summary>
        /// FBフィルタのイベントID
        /// </summary>
        private const int LOG_EVENT_ID_FB_FILTER = 10606051;

        #region 実体

        /// <summary>
        /// インスタンス
        /// </summary>
        public static AutoRealTimeServoAdjustmentModel Instance
        {
            // Returns the instance created by the static field initializer, so every caller going
            // through Instance reaches the same model and its Usb reference.
            get { return instance_; }
        }
        /// <summary>
        /// Created when the type is first initialized, so the constructor's Usb lookup runs at that
        /// moment.
        /// </summary>
        private static AutoRealTimeServoAdjustmentModel instance_ = new AutoRealTimeServoAdjustmentModel();
        #endregion 実体

        #region メンバ変数
        /// <summary>
        /// USBオブジェクト
        /// </summary>
        private Usb.Usb usb_ = null;

        /// <summary>
        /// USBデバイスオープン状態
        /// </summary>
        public bool IsUSBOpen
        {
            // Reads the open state from the Usb object on every access and does not cache it.
            get { return usb_.IsOpen; }
        }
        #endregion
        #region コンストラクタ・デストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutoRealTimeServoAdjustmentModel()
        {
            // The Usb reference is fetched once here and used by every read and write in this
            // model.
            this.usb_ = Usb.Usb.GetUsbObjet();
        }
        #endregion

        /// <summary>
        /// XmlNode→ParameterNodeDataにオブジェクト変換
        /// </summary>
        /// <param name="paramNode">対象のParameterデータ</param>
        /// <returns>ParameterNodeDataオブジェクト</returns>
        public ParameterNodeData ConvertNodeToData(XmlNode paramNode)
        {
            // A null node yields null without any parse attempt, and each non-null conversion
            // creates a new VPHParameterSettingFile.
            ParameterNodeData nodeData = null;
            if (paramNode != null)
            {
                nodeData = new VPHParameterSettingFile().ConvertNodeToData(paramNode);
            }
            return nodeData;
        }

        /// <summary>
        /// 表示フォーマット制御に使用する小数点以下桁数を取得する
        /// </summary>
        /// <param name="item">対象のゲイン項目データ</param>
        /// <returns>小数点以下桁数</returns>
        public int ConvertPrecision(RealTimeGainItem item)
        {
            int precision = 0;
            // Starts from the precision stored on the item, and the device-derived candidate below
            // replaces it only when GetPrecision returns true.
            double dPrecision = item.Precision;
            ParameterNodeData nodeData = item.ParamData;
            if (nodeData != null)
            {
                double nodePrecision = 0;
                if (this.GetPrecision(nodeData, out nodePrecision))
                {
                    //GetPrecision内でUsb通信が失敗した場合、nodePrecisionが取得できないので分岐内に入らない
                    dPrecision = nodePrecision;
                }
            }
            //計算式[小数点以下の桁数=-VPHファイルのcandidateの精度]
            if (dPrecision != 0 && dPrecision < 1)
            {
                // Log10 of a step below 1 is negative, and the cast truncates toward zero. A step
                // of 0.05 gives about -1.30, which casts to -1 and yields 1 decimal place, while
                // 0.5 gives about -0.30, which casts to 0 and yields 0 places. A step of 0, or of
                // 1 or more, skips this line and keeps 0.
                precision = -(int)Math.Log10(dPrecision);
            }
            return precision;
        }

        /// <summary>
        /// 指定ノードのParamデータより、PositionにあるParamから表示フォーマット制御に使用する小数点以下桁数を取得する
        /// </summary>
        /// <param name="nodeData">対象のParameterデータ</param>
        /// <param name="precision">小数点以下桁数</param>
        /// <returns>取得できた場合[true] 取得できなかった場合[false]</returns>
        public bool GetPrecision(ParameterNodeData nodeData, out double precision)
        {
            // Returns false with precision 0 when the device code cannot be split, when the USB
            // device is closed, or when the candidate text does not parse as a double.
            bool result = false;
            precision = 0;
            // DeviceNoを元にUSBの利用局面（変数or定数）とアドレスに分ける
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.Word;
            int deviceNo = 0;
            // The Word default is never used for a read, because a failed split skips the read.
            if (Usb.Usb.SplitDeviceCode(nodeData.DeviceNo, out deviceType, out deviceNo))
            {
                // The device word is read as a long, rendered as decimal text and cut to its
                // StartPos to EndPos digits, and that number selects a candidate whose text
                // ConvertPrecision turns into a decimal digit count.
                if (usb_.IsOpen)
                {
                    //表示しているパラメータのデバイスから値を取得する
                    int val = usb_.ReadLongData(deviceType, deviceNo, Usb.Usb.AccessModeCheck.Off);
                    //取得した値からStartPos～EndPosの値を取り出す
                    int paramData = StringManipulations.ResolutValue(val.ToString(), nodeData.StartPos, nodeData.EndPos);
                    //VPHの値の入っているファイルから現在の取得値のCandidateを読み込んで小数点以下の桁数を取得する
                    result = Double.TryParse(nodeData.GetCandidate(paramData), out precision);
                }
            }
            return result;
        }

        /// <summary>
        ///  初期表示するaddition_listの値を作成
        /// </summary>
        /// <param name="node">no属性を持ったノード</param>
        /// <returns>初期表示用データを格納したRealTimeServoStepオブジェクト</returns>
        public RealTimeServoStep GetInitRealTimeServoStep(XmlNode node)
        {
            // Only the no attribute is read, so a missing or unparsable value leaves No at 0.
            return new RealTimeServoStep
            {
                No = GetAttributeInt(node, XML_ATTRIBUTE_NO, 0)
            };
        }

        /// <summary>
        ///  初期表示するlavel_listの値を作成
        /// </summary>
        /// <param name="node">項目名・指令ゲインParameterNo・値種別・増加ゲイン・長押状態の増加ゲイン・開始位置・終了位置・FBフィルタ自動更新フラグを持つノード</param>
        /// <returns>初期表示用データを格納したRealTimeGainItemオブジェクト</returns>
        public RealTimeGainItem GetInitRealTimeGainItem(XmlNode node)
        {
            // Missing attributes fall back to empty text, gain steps of 1, positions of 0 and no
            // filter update. A StartPos or EndPos of 0 makes GetReplaceValue overwrite the whole
            // device word rather than a digit range.
            return new RealTimeGainItem
            {
                Caption = GetAttribute(node, XML_ATTRIBUTE_CAPTION, ""),
                ParameterNo = GetAttribute(node, XML_ATTRIBUTE_PARAMETER_NO, ""),
                ValueType = GetAttribute(node, XML_ATTRIBUTE_VALUE_TYPE, ""),
                IncreaseGain = GetAttributeDouble(node, XML_ATTRIBUTE_INCREASE_GAIN, 1d),
                LongPushIncreaseGain = GetAttributeDouble(node, XML_ATTRIBUTE_LONG_PUSH_INCREASE_GAIN, 1d),
                StartPos = GetAttributeInt(node, XML_ATTRIBUTE_START_POS, 0),
                EndPos = GetAttributeInt(node, XML_ATTRIBUTE_END_POS, 0),
                UpdatesFBFilter = GetAttributeBool(node, XML_ATTRIBUTE_UPDATES_FB_FILTER, false)
            };
        }

        /// <summary>
        ///  フィルターレベル用settingXMLファイルに設定されている値の読み込み
        /// </summary>
        /// <param name="node">項目名・デバイスNo・開始位置・終了位置・候補・候補値を持つノード</param>
        /// <returns>フィルターレベルに必要な各データを格納したRealTimeGainItemオブジェクト</returns>
        public RealTimeGainItem ReadFBFilterSettingData(XmlNode node)
        {
            RealTimeGainItem fbFilterItem = new RealTimeGainItem
            {
                Caption = GetAttribute(node, XML_ATTRIBUTE_CAPTION, ""),
                DeviceNo = GetAttribute(node, XML_ATTRIBUTE_DEVICE_NO, ""),
                StartPos = GetAttributeInt(node, XML_ATTRIBUTE_START_POS, 0),
                EndPos = GetAttributeInt(node, XML_ATTRIBUTE_END_POS, 0)
            };

            // The candidate attribute holds all choices in one string separated by '|', which is
            // split into a list here, while CandidateValue is kept as raw text.
            string candidate = GetAttribute(node, XML_ATTRIBUTE_CANDIDATE, "");
            List<string> candidateList = new List<string>();
            StringManipulations.ToStringValueList(candidate, out candidateList, '|');
            fbFilterItem.Candidate = candidateList;
            fbFilterItem.CandidateValue = GetAttribute(node, XML_ATTRIBUTE_CANDIDATE_VALUE, "");
            return fbFilterItem;
        }

        /// <summary>
        ///  接続中のデバイスがフィルターレベルの更新に対応しているかを判定
        /// </summary>
        /// <returns> フィルタ自動判別可能であればTrue・不可能であればfalseを返却</returns>
        public bool IsAvailableFBFilter()
        {
            // The answer comes entirely from the Usb object and nothing is cached in this model.
            return usb_.IsAvailableFBFilter();
        }

        /// <summary>
        ///  フィルターレベルを現場適応状態に更新
        /// </summary>
        /// <param name="item">項目名・デバイスNo・デバイス値を持つRealTimeGainItemオブジェクト</param>
        /// <param name="fbFilterSetting">フィルターレベル更新方法</param>
        /// <returns>正常更新完了→true。正常更新失敗→false</returns>
        public bool ExecuteFBFilter(RealTimeGainItem item, FBFilterSetting fbFilterSetting)
        {
            // Stays true unless the polling loop below runs past the timeout.
            bool isRecieved = true;
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.Dummy;
            int deviceNo = 0;
            Usb.Usb.SplitDeviceCode(item.DeviceNo, out deviceType, out deviceNo);

            //フィルターレベルの判定方法を書き込む
            usb_.WriteWordData(deviceType, deviceNo, (int)fbFilterSetting);
            // The mode is written and logged before polling starts, so the device holds the
            // request before the first read.
            Logger.Debug(LOG_EVENT_ID_FB_FILTER, "FBフィルタ設定方法書き込み\tデバイスアドレス:{0}\t値:{1}", item.DeviceNo, (int)fbFilterSetting);

            int timeCount = 0;
            // Seeded with PERFORM so the loop runs at least once, and any value other than
            // COMPLETE keeps it polling.
            FBFilterSetting performFlag = FBFilterSetting.PERFORM;
            //Performが終了するまで値をRecieveする
            while (performFlag != FBFilterSetting.COMPLETE)
            {
                // Each pass reads the same address that received the mode, then sleeps 100 ms even
                // when COMPLETE was just read.
                performFlag = (FBFilterSetting)usb_.ReadWordData(deviceType, deviceNo, Usb.Usb.AccessModeCheck.Off);
                System.Threading.Thread.Sleep(FB_FILTER_RECIEVED_INTERVAL);
                // timeCount counts only sleep time. After the tenth pass it is 1000, which is not
                // over the limit, and the eleventh pass reaches 1100 and fails, so at most eleven
                // reads happen. The timeout check runs before the loop condition, so a COMPLETE
                // read on that eleventh pass is still reported as a failure.
                timeCount += FB_FILTER_RECIEVED_INTERVAL;

                //一定時間デバイスをRecieveしてもComplete以外のが返ってきたら失敗
                if (FB_FILTER_TIMEOUT < timeCount)
                {
                    isRecieved = false;
                    break;
                }
            }

            //Completeした値をデバイス値に格納する
            if (isRecieved)
            {
                // On success the stored device value becomes the COMPLETE code read back, not the
                // mode that was written.
                item.DeviceValue = (int)performFlag;
            }
            return isRecieved;
        }

        /// <summary>
        ///  FBフィルタ自動判定呼出ししなかったパラメータに対するフィルタのPerform結果をデバイス反映する
        /// </summary>
        /// <param name="item">項目名・デバイスNo・デバイス値を持つRealTimeGainItemオブジェクト</param>
        /// <param name="fbFilterSetting">フィルターレベル更新方法</param>
        public void SetFBFilterSettingToDevice(RealTimeGainItem item, FBFilterSetting fbFilterSetting)
        {
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.Dummy;
            int deviceNo = 0;
            Usb.Usb.SplitDeviceCode(item.DeviceNo, out deviceType, out deviceNo);

            // Unlike ExecuteFBFilter, the mode is written as a long value with no polling, and
            // DeviceValue is set to the written mode at once without reading it back.
            int execute = (int)fbFilterSetting;
            usb_.WriteLongData(deviceType, deviceNo, execute);
            item.DeviceValue = execute;
        }

        /// <summary>
        /// 画面修正テキストボックスに表示させるDevice値取得
        /// </summary>
        /// <param name="item">パラメータデータ</param>
        /// <param name="isRam">RAM値取得:[true]/EEPROM値取得:[false]</param>
        /// <returns>デバイス値から[Start_pos]，[End_pos]の示す桁を抽出した値</returns>
        public int GetLongDeviceEditValue(RealTimeGainItem item, bool isRam)
        {
            // Reads the whole word through GetLongDeviceValue and keeps only the StartPos to
            // EndPos decimal digits for the edit box.
            return StringManipulations.ResolutValue(GetLongDeviceValue(item, isRam).ToString(), item.StartPos, item.EndPos);
        }

        /// <summary>
        /// デバイス値を取得する
        /// </summary>
        /// <param name="item">パラメータデータ</param>
        /// <param name="isRam">RAM値取得:[true]/EEPROM値取得:[false]</param>
        /// <returns>デバイス値</returns>
        public int GetLongDeviceValue(RealTimeGainItem item, bool isRam)
        {
            string addr = item.DeviceNo;
            // isRam selects the RAM address; otherwise the item's DeviceNo is read, which the
            // other methods here treat as the EEPROM copy.
            if (isRam) { addr = item.Ram_device_no; }

            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.Dummy;
            int no = 0;
            // The split result is not checked, and the read uses AccessModeCheck.Off, as every
            // read in this model does.
            Usb.Usb.SplitDeviceCode(addr, out type, out no);
            return usb_.ReadLongData(type, no, Usb.Usb.AccessModeCheck.Off);
        }

        /// <summary>
        /// 指定パラメータにおける値がRAMとEEPROMで同じ値かどうか判定する
        /// </summary>
        /// <param name="item">パラメータデータ</param>
        /// <returns>パラメータ値同じ:[true]/パラメータ値異なる:[false]</returns>
        public bool IsSameRAMAndEEPROM(RealTimeGainItem item)
        {
            // Compares full device words, so a difference outside this item's digit range also
            // makes the result false.
            int eepromval = GetLongDeviceValue(item, false);
            int ramval = GetLongDeviceValue(item, true);
            return eepromval == ramval;
        }

        #region 通常リアルタイムゲイン調整

        /// <summary>
        /// RAMへ書き込み
        /// </summary>
        /// <param name="item">パラメータデータ</param>
        /// <param name="value">置換後の値</param>
        public void WriteToRAM(RealTimeGainItem item, int value)
        {
            //DeviceNoを元にUSBの利用局面（変数or定数）とアドレスに分ける
            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.Dummy;
            int no = 0;
            // Only the RAM address is touched here; copying to EEPROM is left to WriteRAMToEEPROM.
            Usb.Usb.SplitDeviceCode(item.Ram_device_no, out type, out no);
            //デバイス値を取得する
            int ram_val = usb_.ReadLongData(type, no, Usb.Usb.AccessModeCheck.Off);
            //in_place処理（常に範囲置換で書込み）
            int s_ram_value = GetReplaceValue(ram_val, value, item.StartPos, item.EndPos);
            // This is a read-modify-write: the new digits are merged into the current RAM word,
            // and the log entry and write are skipped when the merge leaves the word unchanged.
            if (ram_val != s_ram_value)
            {
                OutputWriteVlueToLog(type, no, s_ram_value);
                usb_.WriteLongData(type, no, s_ram_value);
            }
        }

        /// <summary>
        /// RAMの値をEEPROMへ書き込む
        /// </summary>
        /// <param name="item">パラメータデータ</param>
        public void WriteRAMToEEPROM(RealTimeGainItem item)
        {
            // Copies the whole RAM word, not only this item's digit range, to the DeviceNo
            // address, and equal values mean no write.
            int ramval = GetLongDeviceValue(item, true);
            int eepromval = GetLongDeviceValue(item, false);
            if (ramval != eepromval)
            {
                //DeviceNoを元にUSBの利用局面（変数or定数）とアドレスに分ける
                Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.Dummy;
                int no = 0;
                Usb.Usb.SplitDeviceCode(item.DeviceNo, out type, out no);
                OutputWriteVlueToLog(type, no, ramval);
                usb_.WriteLongData(type, no, ramval);
            }
        }

        /// <summary>
        /// EEPROMの値をRAMへ書き込む
        /// </summary>
        /// <param name="item">パラメータデータ</param>
        public void WriteEEPROMToRAM(RealTimeGainItem item)
        {
            // The reverse of WriteRAMToEEPROM: the whole word at DeviceNo is written to the RAM
            // address only when the two differ.
            int eepromval = GetLongDeviceValue(item, false);
            int ramval = GetLongDeviceValue(item, true);
            if (ramval != eepromval)
            {
                //DeviceNoを元にUSBの利用局面（変数or定数）とアドレスに分ける
                Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.Dummy;
                int no = 0;
                Usb.Usb.SplitDeviceCode(item.Ram_device_no, out type, out no);
                OutputWriteVlueToLog(type, no, eepromval);
                usb_.WriteLongData(type, no, eepromval);
            }
        }

        #endregion

        #region オートチューニングレベル調整

        /// <summary>
        /// 復帰設定を用いて自動チューニングレベルを反映する
        /// </summary>
        /// <param name="item">自動チューニングレベル書込値や復帰設定用デバイスの設定値を格納したデータクラス</param>
        /// <param name="level">自動チューニングレベル値</param>
        public void RestoreAutoTuningLevel(ItemStruct item, int level)
        {
            // 測定レベル値を書込む。
            ChangeATLvGain(item);
            // 自動チューングレベル設定値を書込む。
            usb_.WriteLongData(item.deviceTypeLevel, item.deviceNoLevel, level);
            // 復帰設定値を書込む。
            usb_.WriteLongData(item.deviceTypeRestore, item.deviceNoRestore, item.restoreValue);
        }

        /// <summary>
        /// 測定レベル値を書込む
        /// </summary>
        /// <param name="item">自動チューニングレベル書込値や復帰設定用デバイスの設定値を格納したデータクラス</param>
        public void ChangeATLvGain(ItemStruct item)
        {
            // 測定レベルを書込む。
            usb_.WriteLongData(item.deviceTypeRun, item.deviceNoRun, item.runValue);
        }
        #endregion

        #region 自動チューニング設定保持データ
        /// <summary>
        /// Passes the item's currentLevelData to the Usb object, and this model keeps none of it.
        /// </summary>
        public void SetCurrentLevelData(ItemStruct item)
        {
            usb_.SetCurrentLevelData(item.currentLevelData);
        }
        #endregion

        /// <summary>
        /// 同期を行う
        /// </summary>
        /// <param name="src">同期元</param>
        /// <param name="trg">同期先</param>
        public void SynchronizeRAM(RealTimeGainItem src, RealTimeGainItem trg)
        {
            // Copies src's whole RAM word to trg's RAM address, reading the target first so that
            // an equal value causes no log entry and no write.
            int ramval = GetLongDeviceValue(src, true);
            //DeviceNoを元にUSBの利用局面（変数or定数）とアドレスに分ける
            Usb.Usb.DeviceTypes type = Usb.Usb.DeviceTypes.Dummy;
            int no = 0;
            Usb.Usb.SplitDeviceCode(trg.Ram_device_no, out type, out no);
            int tar_ram_val = usb_.ReadLongData(type, no, Usb.Usb.AccessModeCheck.Off);
            if (ramval != tar_ram_val)
            {
                OutputWriteVlueToLog(type, no, ramval);
                usb_.WriteLongData(type, no, ramval);
            }
        }

        #region Private
        /// <summary>
        /// 指定Attribute名の値を取得する
        /// </summary>
        /// <param name="node">オブジェクト</param>
        /// <param name="attr">属性名</param>
        /// <param name="defValue">既定値</param>
        /// <returns>属性値（取得できない場合は既定値を返す）</returns>
        private string GetAttribute(XmlNode node, string attr, string defValue = "")
        {
            string result = defValue;
            // The attribute passes through LanguageXmlSettings.getTranslatedValue, so the result
            // is the translated text, and null or empty text falls back to defValue.
            string tmp = LanguageXmlSettings.getTranslatedValue(node.Attributes[attr]);
            if (!string.IsNullOrEmpty(tmp))
            {
                result = tmp;
            }
            return result;
        }

        /// <summary>
        /// nodeの指定した属性値を取得する
        /// </summary>
        /// <param name="node">対象ノード</param>
        /// <param name="attr">対象属性</param>
        /// <param name="defValue">規定値（省略時は"-1"）</param>
        /// <returns>属性値（変換エラー時は規定値を返す）</returns>
        private double GetAttributeDouble(XmlNode node, string attr, double defValue = -1d)
        {
            double result = defValue;
            // XmlReaderUtility fills result and is given defValue for when the attribute cannot be
            // converted; the int and bool readers below follow the same pattern.
            XmlReaderUtility.GetTargetAttribute(node, attr, out result, defValue);
            return result;
        }

        /// <summary>
        /// nodeの指定した属性値を取得する
        /// </summary>
        /// <param name="node">対象ノード</param>
        /// <param name="attr">対象属性</param>
        /// <param name="defValue">規定値（省略時は"-1"）</param>
        /// <returns>属性値（変換エラー時は規定値を返す）</returns>
        private int GetAttributeInt(XmlNode node, string attr, int defValue = -1)
        {
            int result = defValue;
            // Used for integer attributes such as no, start_pos and end_pos, where the callers
            // pass 0 as the fallback.
            XmlReaderUtility.GetTargetAttribute(node, attr, out result, defValue);
            return result;
        }

        /// <summary>
        /// nodeの指定した属性値を取得する
        /// </summary>
        /// <param name="node">対象ノード</param>
        /// <param name="attr">対象属性</param>
        /// <param name="defValue">規定値（省略時はfalse）</param>
        /// <returns>属性値（変換エラー時は規定値を返す）</returns>
        private bool GetAttributeBool(XmlNode node, string attr, bool defValue = false)
        {
            bool result = defValue;
            // Used for flags such as updates_fb_filter, where the caller passes false as the
            // fallback.
            XmlReaderUtility.GetTargetAttribute(node, attr, out result, defValue);
            return result;
        }

        /// <summary>
        /// in_placeにて指定されている値と元のデータに置換して戻す
        /// </summary>
        /// <param name="oldValue">置換前の値</param>
        /// <param name="replaceValue">置換する値</param>
        /// <param name="startPos">開始位置</param>
        /// <param name="endPos">終了位置</param>
        /// <returns>置換後の値</returns>
        private int GetReplaceValue(int oldValue, int replaceValue, int startPos, int endPos)
        {
            int rtn = oldValue;
            // A zero start or end position means the item owns the whole word, so the new value
            // replaces it outright.
            if (startPos == 0 || endPos == 0)
            {
                return replaceValue;
            }
            //置換対象を取り除く
            int valInRange = GetValueInRange(oldValue, startPos, endPos);
            // Worked example: with an old word of 12345, positions 2 to 3 and a new value of 7,
            // GetValueInRange returns 340, leaving 12005, and 7 times 10 to the power 1 is added
            // to give 12075.
            rtn -= valInRange;
            //置換する値を開始位置の桁に合わせて加算
            rtn += (int)(replaceValue * Math.Pow(10, startPos - 1));

            return rtn;
        }

        /// <summary>
        /// 指定の範囲に絞られた値を返す
        /// </summary>
        /// <param name="value">対象の値</param>
        /// <param name="sPos">開始位置</param>
        /// <param name="ePos">終了位置</param>
        /// <returns>指定範囲の桁のみを残した値</returns>
        private int GetValueInRange(int value, int sPos, int ePos)
        {
            int rtn = 0;
            //桁数を算出
            int max = (value).ToString().Length;
            int[] dec = new int[max];
            for (int i = 0; i < max; i++)
            {
                // dec is filled with the digits least significant first, which lines its index up
                // with position minus one.
                dec[i] = value % 10;
                value = value / 10;
            }

            //指定範囲の桁に絞る
            for (int i = 0; i < max; i++)
            {
                // Positions beyond the number's length add nothing; for example, range 5 to 6 on
                // 345 returns 0.
                if ((sPos - 1) <= i && i <= (ePos - 1))
                {
                    rtn += (int)(dec[i] * Math.Pow(10, i));
                }
            }
            return rtn;
        }

        /// <summary>
        /// 書込む値をログ出力する
        /// </summary>
        /// <param name="deviceType">デバイスタイプ</param>
        /// <param name="deviceNo">デバイスNo</param>
        /// <param name="value">書込む値</param>
        private void OutputWriteVlueToLog(Usb.Usb.DeviceTypes deviceType, int deviceNo, int value)
        {
            // Called just before each write in the RAM and EEPROM copy methods, so the log shows
            // the exact value being sent.
            Logger.Debug(LOG_EVENT_ID, "現在書き込もうとしている値\tデバイスタイプ:{0}\tデバイスNo:{1}\tデバイス値:{2}", deviceType, deviceNo, value);
        }

        /// <summary>
        /// 画面の操作をログに出力する
        /// </summary>
        /// <param name="operationName">操作名</param>
        public static void OutputOperationToLog(string operationName)
        {
            // Static, so screens can log operations without the instance, and it shares the event
            // ID used for the filter mode log in ExecuteFBFilter.
            Logger.Debug(LOG_EVENT_ID_FB_FILTER, operationName);
        }

        #endregion
    }
}

/*
 * Reads a positioning test-operation settings XML file into a TestOperationStruct passed by
 * reference. Load opens the document, creates the SEL dictionary and image list, then calls one
 * reader per section. Each reader selects a node under "settings" by XPath, translates attribute
 * text through LanguageXmlSettings and splits device codes with Usb.Usb.SplitDeviceCode. Readers
 * handle bad input differently: the select and input readers throw a bare Exception on an
 * unparsable integer, the disconnection reader falls back to defaults and range-checks, and the
 * cycle and deceleration stop readers return without change. The status monitor reader builds a
 * color table first, then links statuses to colors by number.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;

namespace ZalroRo.Application.Data.Files.TestOperation
{
    /// <summary>
    /// 位置決め設定読み込みクラス
    /// </summary>
    public class PositioningTestOperationFile : FileBase
    {

        /// <summary>
        /// XPath expressions passed by Load to SelectSingleNode or SelectNodes. Each names an
        /// element directly under the root "settings" element, so a renamed element in the XML must
        /// be renamed here too.
        /// </summary>
        private const string NODE_PATH_OPERATION_DIRECTION = "settings/directionComboBox";
        private const string NODE_PATH_START_POSITION = "settings/startPositionComboBox";
        private const string NODE_PATH_RUN_START_POSITION = "settings/motionStartPositionComboBox";
        private const string NODE_PATH_STAET_MOVE_SPEED = "settings/startPositionMovementSpeed";
        private const string NODE_PATH_DISTANCE = "settings/displacement";
        private const string NODE_PATH_SPEED = "settings/speed";
        private const string NODE_PATH_ACC_AND_DEC = "settings/accelerationAndDecelerationComboBox";
        private const string NODE_PATH_STOP = "settings/stopTime";
        private const string NODE_PATH_OLD_STOP = "settings/oldStopTime";
        private const string NODE_PATH_SEL_TIMES = "settings/selNo";
        private const string NODE_PATH_SSHAPE_TIME = "settings/sShapedTime";
        private const string NODE_PATH_STATUS = "settings/status";
        private const string NODE_PATH_REFLECTION_DEVICE = "settings/reflection_device";
        private const string NODE_PATH_CURRENT_POSITION_DEVICE = "settings/currentPosition";
        private const string NODE_PATH_TARGET_POSITION1_DEVICE = "settings/targetPosition1";
        private const string NODE_PATH_TARGET_POSITION2_DEVICE = "settings/targetPosition2";
        private const string NODE_PATH_CURRENT_SPEED_DEVICE = "settings/currentSpeed";
        private const string NODE_PATH_DISCONNECTION = "settings/disconnection";
        private const string NODE_PATH_MOTOR_IMAGES = "settings/motorMovementImages";
        private const string NODE_PATH_MOTOR_DIRECTION = "settings/motorMovementDirection";
        private const string NODE_PATH_MOTOR_DIRECTION_SP = "settings/motorMovementDirectionSp";
        /// <summary>
        /// Attribute names matched by exact string against the XML, used by the disconnection
        /// reader (the first two) and the unit reader (parameter_no), so their spelling must stay
        /// as it is in the settings file.
        /// </summary>
        private const string CONTINUE_VALUE_ATTR = "continu_value";
        private const string ALARM_STOP_VALUE_ATTR = "alarm_stop_value";
        private const string PARAMETER_NO_ATTR = "parameter_no";
        
        /// <summary>
        /// Default and allowed range for the two disconnection values. A value that fails to parse
        /// is replaced by its default while reading. A parsed value outside 0..32767 is replaced by
        /// its default in CheckDisconnectionSettingsStruct. Either way, continue ends as 0 and
        /// alarm stop ends as 1.
        /// </summary>
        private const int DISCONNECTION_CONTINUE_DEF_VALUE = 0;
        private const int DISCONNECTION_CONTINUE_MAX_VALUE = 32767;
        private const int DISCONNECTION_CONTINUE_MIN_VALUE = 0;
        private const int DISCONNECTION_ALARMSTOP_DEF_VALUE = 1;
        private const int DISCONNECTION_ALARMSTOP_MAX_VALUE = 32767;
        private const int DISCONNECTION_ALARMSTOP_MIN_VALUE = 0;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PositioningTestOperationFile()
        {
            // nop.
        }

        /// <summary>
        /// 位置決めテストデータの変換
        /// XMLファイルから位置決めテスト関連のタグからStructに変換
        /// </summary>
        public void Load(string filePath, ref TestOperationStruct operationData)
        {
            // XmlDocument.Load throws if the file is missing or not well-formed XML, and that
            // happens before anything in operationData is written. SelDic and MotorMovementImages
            // are replaced with new empty collections before their readers run, because
            // SetSELStruct calls Clear and SetMotorImages calls Add on them. The readers then run
            // in a fixed order, so an exception from one leaves earlier fields filled and later
            // ones as they were.
            XmlDocument doc = new XmlDocument();

            // XML読み込み
            doc.Load(filePath);
            // SELStructのディクショナリ初期化
            operationData.SelDic = new Dictionary<string, SELStruct>();
            // 動作実績モニタの動作フレーム用画像ファイル名リスト初期化
            operationData.MotorMovementImages = new List<string>();

            // 移動方向
            SetSelectStruct(doc, NODE_PATH_OPERATION_DIRECTION, ref operationData.OperationDirection);
            // 開始位置
            operationData.StartPositions = CreateStartPositions(doc);
            // HCP用動作開始信号
            operationData.HcpSignal = CreateHcpSignal(doc);
            // 動作開始位置
            SetInputStruct(doc, NODE_PATH_RUN_START_POSITION, ref operationData.MotionStartPosition);
            // 開始位置移動速度
            SetInputStruct(doc, NODE_PATH_STAET_MOVE_SPEED, ref operationData.StartPositionMovementSpeed);
            // 変位/パルス数
            SetInputStruct(doc, NODE_PATH_DISTANCE, ref operationData.Distance);
            // 速度
            SetInputStruct(doc, NODE_PATH_SPEED, ref operationData.Speed);
            // 停止時間
            SetInputStruct(doc, NODE_PATH_STOP, ref operationData.StopTime);
            // 待機時間
            SetInputStruct(doc, NODE_PATH_OLD_STOP, ref operationData.OldStopTime);
            // 加減速パターン
            SetSelectStruct(doc, NODE_PATH_ACC_AND_DEC, ref operationData.SELSelection);
            // SEL構造体
            SetSELStruct(doc, NODE_PATH_SEL_TIMES, ref operationData.SelDic);
            // Sカーブ加減速時間
            SetInputStruct(doc, NODE_PATH_SSHAPE_TIME, ref operationData.SShapeAccelDecelIncreaeTime);
            // 動作実績モニタ
            operationData.StatusGroups = CreateOperationStatusGroups(doc);
            // 反映先デバイス
            SetDeviceStruct(doc, NODE_PATH_REFLECTION_DEVICE, ref operationData.ReflectionDevice);
            // 現在位置デバイス
            SetDeviceStruct(doc, NODE_PATH_CURRENT_POSITION_DEVICE, ref operationData.CurrentPositionDevice);
            // 目標位置1デバイス
            SetDeviceStruct(doc, NODE_PATH_TARGET_POSITION1_DEVICE, ref operationData.TargetPositionDevice1);
            // 目標位置2デバイス
            SetDeviceStruct(doc, NODE_PATH_TARGET_POSITION2_DEVICE, ref operationData.TargetPositionDevice2);
            // 現在速度デバイス
            SetDeviceStruct(doc, NODE_PATH_CURRENT_SPEED_DEVICE, ref operationData.CurrentSpeedDevice);
            // 運導切設定
            SetDisconnectionSettingStruct(doc, NODE_PATH_DISCONNECTION, ref operationData.DisconnectionSettings);
            // サイクルストップ/再スタート
            ReadCycleStop(doc, ref operationData.CycleStop);
            // デセレーションストップ/再スタート
            ReadDecelerationStop(doc, ref operationData.DecelerationStop);
            // 動作フレーム用画像ファイル
            SetMotorImages(doc, NODE_PATH_MOTOR_IMAGES, ref operationData.MotorMovementImages);
            // CHENA方向のツールチップ
            GetMotorDirection(doc, NODE_PATH_MOTOR_DIRECTION, ref operationData.MotorMovementDirection);
            // CHENB方向のツールチップ
            GetMotorDirection(doc, NODE_PATH_MOTOR_DIRECTION_SP, ref operationData.MotorMovementDirectionSp);
        }

        /// <summary>
        /// ファイルパスを使用してSelectStructの値の取得
        /// </summary>
        private void SetSelectStruct(XmlDocument xmlDoc, string tagName, ref SelectStruct SelectInfo)
        {
            // Fills a combo-box description from the node at tagName: device code, initial value,
            // display range, tooltip, and two parallel lists built from '|'-separated candidate
            // labels and candidate values. The node must exist, since its Attributes collection is
            // enumerated without a null check.
            XmlNode node = xmlDoc.SelectSingleNode(tagName);
            string value = "";
            int initialValue = 0;
            string candidate = "";
            string candidateValue = "";
            string tooltipValue = "";
            Usb.Usb.DeviceTypes tempDeviceType;
            int tempDeviceNumber;
            int tempValue = 0;
            int tempStartPos = 0;
            int tempEndPos = 0;

            // Attributes with unrecognized names are ignored, and each recognized one is read by
            // its name, so the order of attributes in the XML does not change the result.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == DEVICE_NO_ATTR)
                {
                    value = LanguageXmlSettings.getTranslatedValue(node.Attributes[DEVICE_NO_ATTR]);
                }
                else if (attribute.Name == INIT_VALUE_ATTR)
                {
                    // init_value is optional here and stays 0 when absent. If it is present, it
                    // must parse as an integer or a bare Exception aborts the whole Load.
                    int tempInt = 0;
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[INIT_VALUE_ATTR]), out tempInt))
                    {
                        initialValue = tempInt;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else if (attribute.Name == CANDIDATE_ATTR)
                {
                    candidate = LanguageXmlSettings.getTranslatedValue(node.Attributes[CANDIDATE_ATTR]);
                }
                else if (attribute.Name == CANDIDATE_VAL_ATTR)
                {
                    candidateValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[CANDIDATE_VAL_ATTR]);
                }
                else if (attribute.Name == START_POS_ATTR)
                {
                    // Unlike init_value, an unparsable start_pos or end_pos does not throw; it
                    // silently becomes 0.
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[START_POS_ATTR]), out tempValue))
                    {
                        tempStartPos = tempValue;
                    }
                    else
                    {
                        tempStartPos = 0;
                    }
                }
                else if (attribute.Name == END_POS_ATTR)
                {
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[END_POS_ATTR]), out tempValue))
                    {
                        tempEndPos = tempValue;
                    }
                    else
                    {
                        tempEndPos = 0;
                    }
                }
                else if (attribute.Name == TOOLTIP_VAL_ATTR)
                {
                    tooltipValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[TOOLTIP_VAL_ATTR]);
                }
            }

            //デバイス種別、No分離
            Usb.Usb.SplitDeviceCode( value, out tempDeviceType, out tempDeviceNumber );

            // SelectInfo is written only after the attribute loop finishes, so a throw inside the
            // loop leaves it unchanged.
            SelectInfo.device_type = tempDeviceType;
            SelectInfo.device_number = tempDeviceNumber;
            SelectInfo.init_value = initialValue;
            SelectInfo.start_pos = tempStartPos;
            SelectInfo.end_pos = tempEndPos;
            SelectInfo.tooltip = tooltipValue;

            //リストを作る
            string[] tempCandidates = candidate.Split('|');
            // Each '|'-separated piece becomes one entry, in order, with empty pieces included.
            // For example, candidate "Forward|Reverse" gives ["Forward", "Reverse"]. A missing
            // candidate attribute leaves the text empty and gives one empty entry.
            SelectInfo.candidate_list = new List<string>();

            foreach (string s in tempCandidates)
            {
                SelectInfo.candidate_list.Add(s);
            }

            //値リストを作る
            string[] tempCandidateValues = candidateValue.Split('|');
            SelectInfo.candidate_value_list = new List<int>();

            // Every piece must parse as an integer, so candidate_value "0|1" gives [0, 1]. A
            // missing attribute, or an empty piece as in "0||1", reaches TryParse with empty text
            // and throws. The label and value lists are not checked for equal length.
            foreach (string s in tempCandidateValues)
            {
                int number = 0;
                if (int.TryParse(s, out number))
                {
                    SelectInfo.candidate_value_list.Add(number);
                }
                else
                {
                    throw new Exception();
                }
            }
        }

        /// <summary>
        /// ファイルパスを使用してInputStructの値の取得
        /// </summary>
        private void SetInputStruct(XmlDocument xmlDoc, string tagName, ref SettingStruct deviceInfo)
        {
            // Fills a numeric input description from the node at tagName: device code, initial
            // value, min and max limits, input range and tooltip. The isSet flags record which
            // optional attributes were present, so a missing limit can be told apart from an
            // explicit zero.
            XmlNode node = xmlDoc.SelectSingleNode(tagName);
            string deviceNumber = "";
            int initialValue = 0;
            int minimumValue = 0;
            int maximumValue = 0;
            int tempStartPos = 0;   // 入力可能範囲(開始位置)
            int tempEndPos = 0;     // 入力可能範囲(終了位置)
            string tooltipValue = "";
            Usb.Usb.DeviceTypes tempDeviceType;
            int tempDeviceNumber;
            int tempValue = 0;
            bool isSetMin = false;      // 最低値設定フラグ
            bool isSetMax = false;      // 最大値設定フラグ
            bool isSetStartPos = false; // 開始位置設定フラグ
            bool isSetEndPos = false;   // 終了位置設定フラグ

            // The loop handles every recognized attribute. min_value and max_value must parse when
            // present or the whole Load throws, while a bad start_pos or end_pos is ignored and
            // stays 0.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == DEVICE_NO_ATTR)
                {
                    deviceNumber = LanguageXmlSettings.getTranslatedValue(node.Attributes[DEVICE_NO_ATTR]);
                }
                else if (attribute.Name == INIT_VALUE_ATTR)
                {
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[INIT_VALUE_ATTR]), out tempValue))
                    {
                        initialValue = tempValue;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else if (attribute.Name == MIN_VALUE_ATTR)
                {
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[MIN_VALUE_ATTR]), out tempValue))
                    {
                        minimumValue = tempValue;
                        isSetMin = true;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else if (attribute.Name == MAX_VALUE_ATTR)
                {
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[MAX_VALUE_ATTR]), out tempValue))
                    {
                        maximumValue = tempValue;
                        isSetMax = true;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else if (attribute.Name == START_POS_ATTR)
                {
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[START_POS_ATTR]), out tempValue))
                    {
                        tempStartPos = tempValue;
                        isSetStartPos = true;
                    }
                }
                else if (attribute.Name == END_POS_ATTR)
                {
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[END_POS_ATTR]), out tempValue))
                    {
                        tempEndPos = tempValue;
                        isSetEndPos = true;
                    }
                }
                else if (attribute.Name == TOOLTIP_VAL_ATTR)
                {
                    tooltipValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[TOOLTIP_VAL_ATTR]);
                }
            }
            // After the loop, device_no, init_value, min_value and max_value are read again
            // directly. device_no and init_value must be present on every input node, and any of
            // these that is present must parse as an integer, or an exception is thrown.
            deviceNumber = LanguageXmlSettings.getTranslatedValue(node.Attributes[DEVICE_NO_ATTR]);
            if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[INIT_VALUE_ATTR]), out tempValue))
            {
                initialValue = tempValue;
            }
            else
            {
                throw new Exception();
            }

            if (node.Attributes[MIN_VALUE_ATTR] != null && int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[MIN_VALUE_ATTR]), out tempValue))
            {
                minimumValue = tempValue;
                isSetMin = true;
            }
            else if (node.Attributes[MIN_VALUE_ATTR] != null)
            {
                throw new Exception();
            }

            if (node.Attributes[MAX_VALUE_ATTR] != null && int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[MAX_VALUE_ATTR]), out tempValue))
            {
                maximumValue = tempValue;
                isSetMax = true;
            }
            else if (node.Attributes[MAX_VALUE_ATTR] != null)
            {
                throw new Exception();
            }

            //デバイス種別、No分離
            Usb.Usb.SplitDeviceCode( deviceNumber, out tempDeviceType, out tempDeviceNumber );

            // deviceInfo is assigned only after both attribute passes succeed, so any parse
            // failure leaves the caller's SettingStruct as it was.
            deviceInfo.device_type = tempDeviceType;
            deviceInfo.device_number = tempDeviceNumber;
            deviceInfo.init_value = initialValue;
            deviceInfo.min_value = minimumValue;
            deviceInfo.max_value = maximumValue;
            deviceInfo.start_pos = tempStartPos;
            deviceInfo.end_pos = tempEndPos;
            deviceInfo.tooltip = tooltipValue;

            //設定可能最大値、最小値の設定
            if (tagName == "displacement")
            {
                if(!isSetMin)
                {
                    deviceInfo.min_value = -99999999;
                }
                if(!isSetMax)
                {
                    deviceInfo.max_value = 99999999;
                }
            }
            else if (tagName == "speed")
            {
                if(!isSetMin)
                {
                    deviceInfo.min_value = 0;
                }
                if(!isSetMax)
                {
                    deviceInfo.max_value = 99999999;
                }
            }
            else if (tagName == "stopTime")
            {
                if (!isSetMin)
                {
                    deviceInfo.min_value = 0;
                }
                if (!isSetMax)
                {
                    deviceInfo.max_value = 999999;
                }
            }
            else if (tagName == "oldStopTime")
            {
                if (!isSetMin)
                {
                    deviceInfo.min_value = 0;
                }
                if (!isSetMax)
                {
                    deviceInfo.max_value = 9999;
                }
            }
            else
            {
                if(!isSetStartPos)
                {
                    deviceInfo.start_pos = 0;
                }
                if (!isSetEndPos)
                {
                    deviceInfo.end_pos = 0;
                }
            }
        }

        /// <summary>
        /// ファイルパスを使用してInputStructの値の取得
        /// </summary>
        private void SetInputStruct(XmlNode node, string tagName, ref SettingStruct deviceInfo)
        {
            // Overload used for the child elements of each SEL node, which the caller passes
            // directly instead of selecting them by XPath. It reads device code, initial value,
            // limits, tooltip and caption, but no start or end position. The tagName argument
            // chooses the fallback values for absent attributes.
            string deviceNumber = "";
            int initialValue = 0;
            int minimumValue = 0;
            int maximumValue = 0;
            string tooltipValue = "";
            string captionValue = "";
            Usb.Usb.DeviceTypes tempDeviceType;
            int tempDeviceNumber;
            int tempValue = 0;
            // Unlike the XPath overload, init_value is optional here; isSetInit lets the defaults
            // below fill it with 0 when it is absent.
            bool isSetInit = false;     // 初期値設定フラグ
            bool isSetMin = false;      // 最低値設定フラグ
            bool isSetMax = false;      // 最大値設定フラグ


            // Same name-matching loop as the XPath overload, with caption added. There is no
            // second pass, so the values come from this loop alone.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == DEVICE_NO_ATTR)
                {
                    deviceNumber = LanguageXmlSettings.getTranslatedValue(node.Attributes[DEVICE_NO_ATTR]);
                }
                else if (attribute.Name == INIT_VALUE_ATTR)
                {
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[INIT_VALUE_ATTR]), out tempValue))
                    {
                        initialValue = tempValue;
                        isSetInit = true;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else if (attribute.Name == MIN_VALUE_ATTR)
                {
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[MIN_VALUE_ATTR]), out tempValue))
                    {
                        minimumValue = tempValue;
                        isSetMin = true;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else if (attribute.Name == MAX_VALUE_ATTR)
                {
                    if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[MAX_VALUE_ATTR]), out tempValue))
                    {
                        maximumValue = tempValue;
                        isSetMax = true;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else if (attribute.Name == TOOLTIP_VAL_ATTR)
                {
                    tooltipValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[TOOLTIP_VAL_ATTR]);
                }
                else if (attribute.Name == CAPTION_ATTR)
                {
                    captionValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[CAPTION_ATTR]);
                }
            }

            //デバイス種別、No分離
            Usb.Usb.SplitDeviceCode(deviceNumber, out tempDeviceType, out tempDeviceNumber);

            deviceInfo.device_type = tempDeviceType;
            deviceInfo.device_number = tempDeviceNumber;
            deviceInfo.init_value = initialValue;
            deviceInfo.min_value = minimumValue;
            deviceInfo.max_value = maximumValue;
            deviceInfo.tooltip = tooltipValue;
            deviceInfo.caption = captionValue;
			
			//設定可能最大値、最小値の設定
            if (tagName == "accelerationTime")
            {
                // Example: an accelerationTime node with only device_no and max_value="5000" ends
                // with init_value 0, min_value -99 and max_value 5000; with no max_value it ends
                // with 999999. The sShapedAccel_DecelTime case differs only in its max default of
                // 1000. Any other tagName keeps the parsed values, or zeros.
                if (!isSetInit)
                {
                    deviceInfo.init_value = 0;
                }
                if (!isSetMin)
                {
                    deviceInfo.min_value = -99;
                }
                if (!isSetMax)
                {
                    deviceInfo.max_value = 999999;
                }
            }
            else if (tagName == "decelerationTime")
            {
                if (!isSetInit)
                {
                    deviceInfo.init_value = 0;
                }
                if (!isSetMin)
                {
                    deviceInfo.min_value = -99;
                }
                if (!isSetMax)
                {
                    deviceInfo.max_value = 999999;
                }
            }
			else if (tagName == "sShapedAccel_DecelTime")
            {
                if (!isSetInit)
                {
                    deviceInfo.init_value = 0;
                }
                if (!isSetMin)
                {
                    deviceInfo.min_value = -99;
                }
                if (!isSetMax)
                {
                    deviceInfo.max_value = 1000;
                }
            }
        }

        /// <summary>
        /// ファイルパスを使用してCheckBoxStructの値の取得
        /// </summary>
        private void SetCheckBoxStruct(XmlNode node, ref CheckBoxStruct deviceInfo)
        {
            // Reads a check-box description from a SEL child node. Every attribute is optional,
            // and a missing one leaves the matching text field empty. No numeric parsing is done
            // here.
            string value = "";
            string tooltipValue = "";
            string captionValue = "";
            string copyMessage = string.Empty;
            Usb.Usb.DeviceTypes tempDeviceType;
            int tempDeviceNumber;

            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == DEVICE_NO_ATTR)
                {
                    value = LanguageXmlSettings.getTranslatedValue(node.Attributes[DEVICE_NO_ATTR]);
                }
                else if (attribute.Name == TOOLTIP_VAL_ATTR)
                {
                    tooltipValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[TOOLTIP_VAL_ATTR]);
                }
                else if (attribute.Name == CAPTION_ATTR)
                {
                    captionValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[CAPTION_ATTR]);
                }
                else if (attribute.Name == "copy_message")
                {
                    // copy_message has no named constant and is matched by its literal name. The
                    // attribute object itself is passed for translation, which is the same node
                    // the indexer lookups fetch in the other branches.
                    copyMessage = LanguageXmlSettings.getTranslatedValue(attribute);
                }
            }

            //デバイス種別、No分離
            Usb.Usb.SplitDeviceCode(value, out tempDeviceType, out tempDeviceNumber);

            deviceInfo.device_type = tempDeviceType;
            deviceInfo.device_number = tempDeviceNumber;
            deviceInfo.tooltip = tooltipValue;
            deviceInfo.caption = captionValue;
            deviceInfo.CopyMessage = copyMessage;
        }

        /// <summary>
        /// SEL構構造体の値の取得
        /// </summary>
        private void SetSELStruct(XmlDocument xmlDoc, string tagName, ref Dictionary<string, SELStruct> dic)
        {
            //指定したタグのノードリスト取得
            XmlNodeList nodeList = xmlDoc.SelectNodes(tagName);

            // Clearing first means the dictionary holds only this document's entries, even if the
            // caller passed a populated one.
            dic.Clear();
            string selNo = "";

            //リストの数分繰り返し
            foreach (XmlNode node in nodeList)
            {
                // Each selNo node becomes one dictionary entry keyed by its translated value
                // attribute. Two selNo nodes with the same value make Dictionary.Add throw
                // ArgumentException. Example: values "1" and "2" give keys "1" and "2"; a second
                // "1" aborts the Load.
                selNo = LanguageXmlSettings.getTranslatedValue(node.Attributes[VALUE_ATTR]);
                SELStruct tempSel = new SELStruct();

                // Children are dispatched by element name. Unrecognized children, including
                // comment or text nodes, are skipped, and a missing child leaves the matching
                // SELStruct member at its default.
                foreach (XmlNode nod in node.ChildNodes)
                {
                    //子ノードの名前が加速
                    if (nod.Name == "accelerationTime")
                    {
                        SetInputStruct(nod, "accelerationTime", ref tempSel.accel);
                    }
                    //子ノードの名前が減速
                    else if (nod.Name == "decelerationTime")
                    {
                        SetInputStruct(nod, "decelerationTime", ref tempSel.decel);
                    }
                    //子ノードの名前がSシェイプ
                    else if (nod.Name == "sShapedAccel_DecelTime")
                    {
                        SetInputStruct(nod, "sShapedAccel_DecelTime", ref tempSel.sShape);
                    }
                    //子ノードの名前がパルス同期設定
                    else if (nod.Name == "pulseSynchroSetting")
                    {
                        SetCheckBoxStruct(nod, ref tempSel.pulseSynchro);
                    }
                }

                //ディクショナリにキーと値を入れる
                dic.Add(selNo, tempSel);
            }
        }

        /// <summary>
        /// Xmlドキュメントの読み込み処理
        /// </summary>
        /// <param name="xmlDoc">Xmlドキュメント</param>
        /// <returns>開始位置格納構造体</returns>
        private StartPositions CreateStartPositions(XmlDocument xmlDoc)
        {
            // Builds the start-position data from "settings/start_positions": shared device
            // attributes on the parent, then one StartPosition per "start_position" child, in
            // document order. That node must exist, because SelectNodes is called on it without a
            // null check.
            StartPositions startPositions = new StartPositions();
            XmlNode node = xmlDoc.SelectSingleNode("settings/start_positions");
            string tempDeviceNo = string.Empty;
            // GetTargetAttribute reports through its return value. A property is set only when it
            // returns true, otherwise the StartPositions instance keeps its own default. The last
            // argument is passed as the fallback: -1 for init_value and 0 for the byte fields.
            if (XmlReaderUtility.GetTargetAttribute(node, DEVICE_NO_ATTR, out tempDeviceNo, string.Empty))
            {
                startPositions.DeviceAddress = tempDeviceNo;
            }
            byte tempDeviceDataSizeValue = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "device_size", out tempDeviceDataSizeValue, (byte)0))
            {
                startPositions.DeviceDataSizeValue = tempDeviceDataSizeValue;
            }
            int tempInitValue = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, INIT_VALUE_ATTR, out tempInitValue, -1))
            {
                startPositions.InitValue = tempInitValue;
            }
            byte tempStartDigit = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, START_POS_ATTR, out tempStartDigit, (byte)0))
            {
                startPositions.StartDigit = tempStartDigit;
            }
            byte tempEndDigit = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, END_POS_ATTR, out tempEndDigit, (byte)0))
            {
                startPositions.EndDigit = tempEndDigit;
            }
            string tempTooltip = string.Empty;
            if (XmlReaderUtility.GetTargetAttribute(node, TOOLTIP_VAL_ATTR, out tempTooltip, string.Empty))
            {
                // Only the tooltip is translated. The device address is stored as raw text and is
                // not split into type and number here.
                startPositions.Tooltip = LanguageXmlSettings.getTranslatedValue(tempTooltip);
            }

            var tempStartPositionList = new List<StartPosition>();

            foreach (XmlNode tempNode in node.SelectNodes("start_position"))
            {
                var tempStartPosition = CreateStartPosition(tempNode);
                tempStartPositionList.Add(tempStartPosition);
            }
            startPositions.StartPositionList = tempStartPositionList;
            return startPositions;
        }

        /// <summary>
        /// Xmlノードの読み込み処理
        /// </summary>
        /// <param name="node">Xmlノード</param>
        /// <returns>開始位置</returns>
        private StartPosition CreateStartPosition(XmlNode node)
        {
            // Reads one start position: a translated caption, the device value, and the
            // is_check_hcp and is_valid flags. Each is assigned only when GetTargetAttribute
            // returns true, and true is passed as the fallback for both flags.
            StartPosition startPosition = new StartPosition();
            string tempCaption = string.Empty;
            if (XmlReaderUtility.GetTargetAttribute(node, CAPTION_ATTR, out tempCaption, string.Empty))
            {
                startPosition.Caption = LanguageXmlSettings.getTranslatedValue(tempCaption);
            }

            int tempDeviceValue = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, DEVICE_VALUE_ATTR, out tempDeviceValue, -1))
            {
                startPosition.DeviceValue = tempDeviceValue;
            }

            var tempIsCheckHcp = false;
            if (XmlReaderUtility.GetTargetAttribute(node, "is_check_hcp", out tempIsCheckHcp, true))
            {
                startPosition.IsCheckHcp = tempIsCheckHcp;
            }

            var tempIsValid = false;
            if (XmlReaderUtility.GetTargetAttribute(node, "is_valid", out tempIsValid, true))
            {
                startPosition.IsValid = tempIsValid;
            }
            return startPosition;
        }

        /// <summary>
        /// Xmlドキュメントの読み込み処理
        /// </summary>
        /// <param name="xmlDoc">Xmlドキュメント</param>
        /// <returns>HCP用動作開始信号</returns>
        private DeviceFlag CreateHcpSignal(XmlDocument xmlDoc)
        {
            // Reads the HCP start signal from "settings/hcp_signal" as a raw device address, a
            // data size and a bit number. Each is set only when GetTargetAttribute returns true.
            var deviceFlag = new DeviceFlag();
            XmlNode node = xmlDoc.SelectSingleNode("settings/hcp_signal");
            string tempDeviceNo = string.Empty;
            if (XmlReaderUtility.GetTargetAttribute(node, DEVICE_NO_ATTR, out tempDeviceNo, string.Empty))
            {
                deviceFlag.DeviceAddress = tempDeviceNo;
            }
            byte tempDeviceDataSizeValue = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "device_size", out tempDeviceDataSizeValue, (byte)0))
            {
                deviceFlag.DeviceDataSizeValue = tempDeviceDataSizeValue;
            }
            byte tempBit = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "bit", out tempBit, (byte)0))
            {
                deviceFlag.Bit = tempBit;
            }
            return deviceFlag;
        }

        /// <summary>
        /// Xmlドキュメントの読み込み処理
        /// </summary>
        /// <param name="xmlDoc">Xmlドキュメント</param>
        /// <returns>動作状態グループ一覧</returns>
        private OperationStatusGroups CreateOperationStatusGroups(XmlDocument xmlDoc)
        {
            // Builds the status-monitor model in three steps. First the color table from the
            // "colors" child, then the groups with their statuses from the "status_group"
            // children, then a pass that turns each status's color number into a Color. The last
            // pass must come after the first two, since it reads both ColorList and the finished
            // groups.
            var operationStatusGroups = new OperationStatusGroups();
            XmlNode node = xmlDoc.SelectSingleNode("settings/status_groups");
            string tempDeviceNo = string.Empty;
            if (XmlReaderUtility.GetTargetAttribute(node, DEVICE_NO_ATTR, out tempDeviceNo, string.Empty))
            {
                operationStatusGroups.DeviceAddress = tempDeviceNo;
            }
            byte tempDeviceDataSizeValue = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "device_size", out tempDeviceDataSizeValue, (byte)0))
            {
                operationStatusGroups.DeviceSizeValue = tempDeviceDataSizeValue;
            }
            // Both "settings/status_groups" and its "colors" child must exist, because SelectNodes
            // is called on each of them without a null check.
            operationStatusGroups.ColorList = CreateColorList(node.SelectSingleNode("colors"));

            var tempGroupList = new List<OperationStatusGroup>();
            foreach (XmlNode tempNode in node.SelectNodes("status_group"))
            {
                var tempStatusGroup = CreateOperationStatusGroup(tempNode);
                tempGroupList.Add(tempStatusGroup);
            }
            operationStatusGroups.GroupList = tempGroupList;
            foreach (var tempGroup in tempGroupList)
            {
                foreach (var tempStatus in tempGroup.StatusList)
                {
                    // List.Find returns the first color whose No matches, or the default value of
                    // Color if none does. Example: with colors numbered 1 and 2, a status with
                    // color_no 2 gets the second color and one with color_no 5 gets the default.
                    // The member is assigned through the foreach variable, so the statuses already
                    // held in GroupList are updated in place.
                    tempStatus.Color = operationStatusGroups.ColorList.Find(c => c.No == tempStatus.ColorNo);
                }
            }
            return operationStatusGroups;
        }

        /// <summary>
        /// Xmlノードの読み込み処理
        /// </summary>
        /// <param name="node">Xmlノード</param>
        /// <returns>動作状態グループ</returns>
        private OperationStatusGroup CreateOperationStatusGroup(XmlNode node)
        {
            // Reads one group: its number, device value, group type and switch type as bytes, then
            // one OperationStatus per "status" child, in document order.
            var operationStatusGroup = new OperationStatusGroup();
            byte tempNo = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "no", out tempNo, (byte)0))
            {
                operationStatusGroup.No = tempNo;
            }
            int tempDeviceValue = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, DEVICE_VALUE_ATTR, out tempDeviceValue, -1))
            {
                operationStatusGroup.DeviceValue = tempDeviceValue;
            }
            byte tempGroupType = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "group_type", out tempGroupType, (byte)0))
            {
                operationStatusGroup.GroupeTypeValue = tempGroupType;
            }
            byte tempSwitchType = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "switch_type", out tempSwitchType, (byte)0))
            {
                operationStatusGroup.SwitchTypeValue = tempSwitchType;
            }
            var tempStatusList = new List<OperationStatus>();
            foreach (XmlNode tempNode in node.SelectNodes("status"))
            {
                var tempStatus = CreateOperationStatus(tempNode);
                tempStatusList.Add(tempStatus);
            }
            operationStatusGroup.StatusList = tempStatusList;
            return operationStatusGroup;
        }

        /// <summary>
        /// Xmlノードの読み込み処理
        /// </summary>
        /// <param name="node">Xmlノード</param>
        /// <returns>動作状態</returns>
        private OperationStatus CreateOperationStatus(XmlNode node)
        {
            // Reads one status. color_no is kept as a number here and turned into a Color later by
            // CreateOperationStatusGroups. true is passed as the fallback for is_cycle_stop and
            // displays_execute_count.
            var operationStatus = new OperationStatus();
            string tempCaption = string.Empty;
            if (XmlReaderUtility.GetTargetAttribute(node, CAPTION_ATTR, out tempCaption, string.Empty))
            {
                operationStatus.Caption = LanguageXmlSettings.getTranslatedValue(tempCaption);
            }
            byte tempColorNo = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "color_no", out tempColorNo, (byte)0))
            {
                operationStatus.ColorNo = tempColorNo;
            }
            var tempIsCycleStop = true;
            if (XmlReaderUtility.GetTargetAttribute(node, "is_cycle_stop", out tempIsCycleStop, true))
            {
                operationStatus.IsCycleStop = tempIsCycleStop;
            }
            byte tempAbnormalStopType = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "abnormal_stop_type", out tempAbnormalStopType, (byte)0))
            {
                operationStatus.AbnormalStopTypeValue = tempAbnormalStopType;
            }
            var tempDisplaysExecuteCount = true;
            if (XmlReaderUtility.GetTargetAttribute(node, "displays_execute_count", out tempDisplaysExecuteCount, true))
            {
                operationStatus.DisplaysExecuteCount = tempDisplaysExecuteCount;
            }
            return operationStatus;
        }

        /// <summary>
        /// Xmlノードの読み込み処理
        /// </summary>
        /// <param name="node">Xmlノード</param>
        /// <returns>色一覧</returns>
        private List<Color> CreateColorList(XmlNode node)
        {
            // Produces one Color per "color" child, in document order. Numbers are not checked for
            // duplicates, and the later lookup by number takes the first match.
            var tempColorList = new List<Color>();

            foreach (XmlNode tempNode in node.SelectNodes("color"))
            {
                var tempColor = CreateColor(tempNode);
                tempColorList.Add(tempColor);
            }
            return tempColorList;
        }

        /// <summary>
        /// Xmlノードの読み込み処理
        /// </summary>
        /// <param name="node">Xmlノード</param>
        /// <returns>色</returns>
        private Color CreateColor(XmlNode node)
        {
            // Reads the color number and its red, green and blue components as bytes. Each is set
            // only when GetTargetAttribute returns true, otherwise it keeps the Color default.
            var color = new Color();
            byte tempNo = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "no", out tempNo, (byte)0))
            {
                color.No = tempNo;
            }
            byte tempR = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "r", out tempR, (byte)0))
            {
                color.R = tempR;
            }
            byte tempG = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "g", out tempG, (byte)0))
            {
                color.G = tempG;
            }
            byte tempB = 0;
            if (XmlReaderUtility.GetTargetAttribute(node, "b", out tempB, (byte)0))
            {
                color.B = tempB;
            }
            return color;
        }

        /// <summary>
        /// ファイルパスを使用してUnitSelectStructの値の取得
        /// </summary>
        private void SetUnitStruct(XmlDocument xmlDoc, string tagName, ref UnitStruct deviceInfo, XmlDocument parDoc)
        {
            // パラメータファイルから「移動単位」に設定されているパラメータの情報を取得する。
            XmlNode node = xmlDoc.SelectSingleNode(tagName);
            string paramatorValue = "";
            string deviceNumber = "";
            Usb.Usb.DeviceTypes tempDeviceType;
            int tempDeviceNumber;
            string candidate = "";
            string candidateValue = "";
            string tempStart = "";

            // 選択値から、パラメータ№を割り出す。
            paramatorValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[PARAMETER_NO_ATTR]);
            tempStart = LanguageXmlSettings.getTranslatedValue(node.Attributes[START_POS_ATTR]);

            XmlNodeList nodeList = parDoc.GetElementsByTagName("parameter");
            foreach (XmlNode tempNode in nodeList)
            {
                foreach (XmlAttribute attribute in tempNode.Attributes)
                {
                    if (attribute.Name != PARAMETER_NO_ATTR || attribute.Value != paramatorValue)
                    {
                        break;
                    }

                    XmlNode tmpnode = tempNode;
                    try
                    {
                        if (tempStart != LanguageXmlSettings.getTranslatedValue( tmpnode.Attributes[START_POS_ATTR] ))
                        {
                            break;
                        }

                        //機器（デバイスの種類-No）
                        deviceNumber = LanguageXmlSettings.getTranslatedValue( tmpnode.Attributes[DEVICE_NO_ATTR] );
                        //候補（プルダウンで選択可能な単位名称）
                        candidate = LanguageXmlSettings.getTranslatedValue( tmpnode.Attributes[CANDIDATE_ATTR] );
                        //候補値（プルダウンで選択可能な単位名称に対応するGYSを書き込むパルス数)
                        candidateValue = LanguageXmlSettings.getTranslatedValue( tmpnode.Attributes[CANDIDATE_VAL_ATTR] );
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
            }

            //デバイス種別、No分離
            Usb.Usb.SplitDeviceCode( deviceNumber, out tempDeviceType, out tempDeviceNumber );

            // デバイスの種類及びNoを分解し、「UnitSelectStruct」に代入する。
            deviceInfo.device_type = tempDeviceType;
            deviceInfo.device_number = tempDeviceNumber;

            //リストを作る
            string[] tempCandidates = candidate.Split('|');
            deviceInfo.candidate_list = new List<string>();

            foreach (string s in tempCandidates)
            {
                deviceInfo.candidate_list.Add(s);
            }

            //値リストを作る
            string[] tempCandidateValues = candidateValue.Split('|');
            deviceInfo.candidate_value_list = new List<int>();

            foreach (string s in tempCandidateValues)
            {
                if (s != "")
                {
                    int number = 0;
                    if (int.TryParse(s, out number))
                    {
                        deviceInfo.candidate_value_list.Add(number);
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
            }
        }

        /// <summary>
        /// ファイルパスを使用してDeviceStructの値の取得
        /// </summary>
        private void SetDeviceStruct(XmlDocument xmlDoc, string tagName, ref DeviceStruct deviceInfo)
        {
            // Reads a device reference: device_no is split into type and number, and the tooltip
            // is translated. Both attributes are fetched directly by name, with no attribute loop,
            // and the node must exist.
            XmlNode node = xmlDoc.SelectSingleNode(tagName);
            string deviceNumber = "";
            string tooltipValue = "";
            Usb.Usb.DeviceTypes tempDeviceType;
            int tempDeviceNumber;

            deviceNumber = LanguageXmlSettings.getTranslatedValue(node.Attributes[DEVICE_NO_ATTR]);
            tooltipValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[TOOLTIP_VAL_ATTR]);

            //デバイス種別、No分離
            Usb.Usb.SplitDeviceCode( deviceNumber, out tempDeviceType, out tempDeviceNumber );

            deviceInfo.device_type = tempDeviceType;
            deviceInfo.device_number = tempDeviceNumber;
            deviceInfo.tooltip = tooltipValue;
        }

        /// <summary>
        /// ファイルパスを使用して動作フレーム表示用画像ファイルの取得
        /// </summary>
        private void SetMotorImages(XmlDocument xmlDoc, string tagName, ref List<string> deviceInfo)
        {
            // Appends eight translated file names, from attributes img1 through img8 in that order
            // (i runs from 1 to 8), to the list Load just created. Add runs on every pass, so
            // index k of the list holds attribute img(k+1).
            XmlNode node = xmlDoc.SelectSingleNode(tagName);
            for (int i = 1; i < 9; i++)
            {
                string img = LanguageXmlSettings.getTranslatedValue(node.Attributes["img" + i.ToString()]);
                deviceInfo.Add(img);
            }
        }

        /// <summary>
        /// ファイルパスを使用してCH:ENA方向かCH:ENB方向のツールチップの取得
        /// </summary>
        private void GetMotorDirection(XmlDocument xmlDoc, string tagName, ref string tooltip)
        {
            // Overwrites the caller's string with the translated tooltip of the node. Load uses
            // this for both motor direction nodes.
            XmlNode node = xmlDoc.SelectSingleNode(tagName);
            tooltip = LanguageXmlSettings.getTranslatedValue(node.Attributes[TOOLTIP_VAL_ATTR]);
        }

        /// <summary>
        /// 運導切設定情報の読み込み
        /// </summary>
        /// <param name="xmlDoc">XMLDOCUMENT</param>
        /// <param name="tagName">タグ名</param>
        /// <param name="disconnectionInfo">取得情報</param>
        private void SetDisconnectionSettingStruct(XmlDocument xmlDoc, string tagName, ref DisconnectionSettingStruct disconnectionInfo)
        {
            // Reads the disconnection setting: a device code that must split successfully, plus
            // continue and alarm stop values that fall back to defaults instead of throwing. The
            // steps run in order: read attributes, validate the device, store the values, then
            // range-check.
            XmlNode node = xmlDoc.SelectSingleNode(tagName);
            string deviceNumber = "";
            int continueValue = DISCONNECTION_CONTINUE_DEF_VALUE;
            int alarmStopValue = DISCONNECTION_ALARMSTOP_DEF_VALUE;
            Usb.Usb.DeviceTypes deviceType;
            int deviceNo;

            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == DEVICE_NO_ATTR)
                {
                    deviceNumber = LanguageXmlSettings.getTranslatedValue(node.Attributes[DEVICE_NO_ATTR]);

                }
                else if (attribute.Name == CONTINUE_VALUE_ATTR)
                {
                    // A failed TryParse sets its out argument to 0, so the default is reassigned
                    // explicitly. For continue the default is also 0, so the result is the same
                    // either way.
                    int def = DISCONNECTION_CONTINUE_DEF_VALUE;
                    if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[CONTINUE_VALUE_ATTR]), out def))
                    {
                        def = DISCONNECTION_CONTINUE_DEF_VALUE;

                    }
                    continueValue = def;
                }
                else if (attribute.Name == ALARM_STOP_VALUE_ATTR)
                {
                    // Here TryParse writes straight into alarmStopValue. The default 1 therefore
                    // has to be restored on failure, or a bad value would leave 0.
                    if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[ALARM_STOP_VALUE_ATTR]), out alarmStopValue))
                    {
                        alarmStopValue = DISCONNECTION_ALARMSTOP_DEF_VALUE;
                    }
                }              
            }

            //デバイス種別、No分離
            if (Usb.Usb.SplitDeviceCode(deviceNumber, out deviceType, out deviceNo))
            {
                // The device fields are set only when SplitDeviceCode returns true. A false result
                // throws ZalroRoException with ILLEGAL_ITEM_KEY and ILLEGAL_ARGUMENT before either
                // value is stored.
                disconnectionInfo.device.device_type = deviceType;
                disconnectionInfo.device.device_number = deviceNo;
            }
            else
            {
                // デバイスが見付からない場合はエラー
                throw new ZalroRo.Common.Utility.ZalroRoException(
                    ZalroRo.Application.Data.Files.FileBase.ILLEGAL_ITEM_KEY, ExceptionTypes.ILLEGAL_ARGUMENT );
            }

            disconnectionInfo.ContinueValue = continueValue;
            disconnectionInfo.AlarmStopValue = alarmStopValue;
            // The range check runs after storing, so the final struct holds either an in-range
            // value or the default.
            CheckDisconnectionSettingsStruct(ref disconnectionInfo);
        }

        /// <summary>
        /// 運導切設定情報チェック
        /// </summary>
        /// <param name="disCone">運導切設定情報</param>
        private void CheckDisconnectionSettingsStruct(ref DisconnectionSettingStruct disCone)
        {
            // Out-of-range values are replaced by the default, not clamped. Example: continu_value
            // 40000 becomes 0 rather than 32767, and alarm_stop_value -5 becomes 1. A value of
            // 32767 is kept, because both bounds are inclusive.
            if ((DISCONNECTION_CONTINUE_MIN_VALUE > disCone.ContinueValue) 
                || (disCone.ContinueValue > DISCONNECTION_CONTINUE_MAX_VALUE))
            {
                disCone.ContinueValue = DISCONNECTION_CONTINUE_DEF_VALUE;
            }

            if ((DISCONNECTION_ALARMSTOP_MIN_VALUE > disCone.AlarmStopValue) 
                || (disCone.AlarmStopValue > DISCONNECTION_ALARMSTOP_MAX_VALUE))
            {
                disCone.AlarmStopValue = DISCONNECTION_ALARMSTOP_DEF_VALUE;
            }
        }

        /// <summary>
        /// サイクルストップ情報取得
        /// </summary>
        /// <param name="xmlDoc">Xmlドキュメント</param>
        /// <param name="cycleStop">サイクルストップ</param>
        private static void ReadCycleStop(XmlDocument xmlDoc, ref OperationStruct cycleStop)
        {
            // Fixes the XPath for the cycle stop node. The struct is left unchanged when that node
            // or any required attribute is missing.
            ReadOperationStruct(xmlDoc, "settings/cycle_stop", ref cycleStop);
        }

        /// <summary>
        /// デセレーションストップ情報取得
        /// </summary>
        /// <param name="xmlDoc">Xmlドキュメント</param>
        /// <param name="decelerationStop">デセレーションストップ</param>
        private static void ReadDecelerationStop(XmlDocument xmlDoc, ref OperationStruct decelerationStop)
        {
            // Same as the cycle stop reader, but for the deceleration stop node.
            ReadOperationStruct(xmlDoc, "settings/deceleration_stop", ref decelerationStop);
        }

        /// <summary>
        /// サイクルストップ/デセレーションストップ情報取得
        /// </summary>
        /// <param name="xmlDoc">Xmlドキュメント</param>
        /// <param name="xpath">XPath</param>
        /// <param name="opeStruct">サイクルストップ/デセレーションストップ情報</param>
        private static void ReadOperationStruct(XmlDocument xmlDoc, string xpath, ref OperationStruct opeStruct)
        {
            // This reader is all-or-nothing and returns early instead of throwing. It stops on a
            // missing node, a missing attribute collection, any GetTargetAttribute returning
            // false, or a device code that cannot be split. opeStruct is written only after every
            // check passes.
            XmlNode node = xmlDoc.SelectSingleNode( xpath );

            if ((null == node)
                || (null == node.Attributes))
            {
                return;
            }

            // デバイスNoをデバイスタイプとデバイスアドレスに分割
            string tmpDeviceNo = string.Empty;
            int tmpDeviceSize = 0;
            int tmpDeviceValue = 0;
            // device_no, device_size and device_value are all required. The || chain stops at the
            // first one that is missing.
            if ((!XmlReaderUtility.GetTargetAttribute(node, DEVICE_NO_ATTR, out tmpDeviceNo, string.Empty))
                || (!XmlReaderUtility.GetTargetAttribute(node, "device_size", out tmpDeviceSize, -1))
                || (!XmlReaderUtility.GetTargetAttribute(node, DEVICE_VALUE_ATTR, out tmpDeviceValue, -1)))
            {
                return;
            }

            // Initialized to INVALID_DEVICE_NAME so the variable is defined before the split. It
            // is stored only when SplitDeviceCode returns true.
            Usb.Usb.DeviceTypes tmpDeviceType = Usb.Usb.DeviceTypes.INVALID_DEVICE_NAME;
            int tmpDeviceAddress = 0;
            if (!Usb.Usb.SplitDeviceCode(tmpDeviceNo, out tmpDeviceType, out tmpDeviceAddress))
            {
                return;
            }

            opeStruct.DeviceType = tmpDeviceType;
            opeStruct.DeviceNo = tmpDeviceAddress;
            // device_size is read as an int and cast to DeviceValueTypes without a range check, so
            // any integer is accepted as the enum value.
            opeStruct.DeviceSize = (ZalroRo.DeviceValue.DeviceValueTypes)tmpDeviceSize;
            opeStruct.DeviceValue = tmpDeviceValue;
        }
    }
}

/*
 * Checks and refreshes the motor, encoder and test-operation settings held by the
 * parameter-setting window against the connected unit. CheckMotorEncoderParameters compares string
 * parameter values held in the global parameter store with values read over USB.
 * UpdateGlobalMotorEncoderParameters writes the window's current values back into the store, using
 * the same key filter. CheckTestOperationParameters rereads device values and reports a failure
 * when a parameter whose initial value changed is one of the UDB devices named in the positioning
 * test-operation file. DeviceMotorReSelect narrows XML node lists from the setting files, whose
 * paths GetSelectDeviceMotorSettingFiles sets, using data read from the control unit, then saves
 * and applies the first node left in each list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml;
using Microsoft.Win32;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.TestOperation;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// ParameterSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ParameterSettingWindow : WindowBase, Common.Windows.ICreateWithNewFile
    {
        /// <summary>
        /// パラメーター値のモーターエンコーダー値のチェック
        /// </summary>
        /// <returns>
        /// true OK
        /// false NG
        /// </returns>
        public bool CheckMotorEncoderParameters()
        {
            // Starts as OK and is only ever lowered to false, so the checks go on after a mismatch
            // and every collected parameter is still read.
            bool ret = true;

            // Keyed by the enum member name, which is also the parameter name looked up in the XML
            // parameter node.
            Dictionary<string, string> motorEncoderParameters = new Dictionary<string, string>();

            GlobalVariableSet gvs = GlobalVariableSet.Instance;
            // Series and function pick the XML parameter node from which each key's device code is
            // taken.
            string series = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.SERIES_ENG_FOR_EXTERNAL_CALL) as string;
            string function = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.FUNCTION_ENG_FOR_EXTERNAL_CALL) as string;
            // These starting values are placeholders; SplitDeviceCode overwrites both on every
            // loop pass before they are read.
            Usb.Usb.DeviceTypes deviceTypes = Usb.Usb.DeviceTypes.RAM;
            int deviceNo = 0;
            double dUDBVal = 0;
            double dDataVal = 0;
            // Motor number as stored in the global set; it is later passed to int.Parse, so it
            // must be a numeric string.
            string motorNo = gvs.GetValue(GlobalVariableSet.GlobalKeys.MOTOR_NO) as string;
            // Motor number reported by the connected unit, read without the access-mode check.
            int mNo = usb.GetMotorNo(Usb.Usb.AccessModeCheck.CHECK_OFF);
            // When the unit reports SPECIAL_MOTOR and either the stored number is also
            // SPECIAL_MOTOR or special mode is on, the method returns OK without reading any
            // parameter.
            if ((motorNo == SPECIAL_MOTOR && mNo.ToString() == SPECIAL_MOTOR) ||
                (isSpMode_ && mNo.ToString() == SPECIAL_MOTOR))
            {
                // Short-circuit: none of the UDB comparisons below run for the special motor.
                return true;
            }

            #region 標準データベース側の値読み出し
            // 標準データベース側の値読み出し
            if (usb.ReadLongData(Usb.Usb.DeviceTypes.UDB,
                            0,
                            Usb.Usb.AccessModeCheck.CHECK_OFF) != int.Parse(motorNo))
            {
                // UDB device 0 must hold the stored motor number; a mismatch marks NG but the
                // parameter comparison still runs.
                ret = false;
            }

            // Walks every ParameterKeys value and keeps only those the store holds as strings, so
            // keys with other value types are never compared here.
            foreach (GlobalVariableSet.ParameterValues.ParameterKeys key in Enum.GetValues(typeof(GlobalVariableSet.ParameterValues.ParameterKeys)))
            {   // モーター側とエンコーダー側のパラメーターをシストリーに保持
                // Both conditions are needed because GetValueType is only consulted for keys the
                // store contains.
                if (gvs.ParameterValuesInstance.Contains(key)
                        && gvs.ParameterValuesInstance.GetValueType(key) == typeof(String))
                {
                    string strValue = gvs.ParameterValuesInstance.GetValue(key);
                    // Dictionary.Add throws on a repeated key name, so each collected key name
                    // must be unique.
                    motorEncoderParameters.Add(key.ToString(), strValue);
                }
            }

            foreach (KeyValuePair<string, string> item in motorEncoderParameters)
            {   // シストリーに保持したパラメーター値をデーターベースと比較
                // The node's device_no attribute is translated and split into a device type and
                // number, and the pair is then read as a long value from the unit.
                Usb.Usb.SplitDeviceCode(ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(GetParameterNode(series, GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.MotorClass) as string, item.Key, null, function).Attributes["device_no"]),
                    out deviceTypes, out deviceNo);
                // The value is read without the access-mode check, the same as the motor number
                // above.
                int v = usb.ReadLongData(deviceTypes, deviceNo, Usb.Usb.AccessModeCheck.CHECK_OFF);
                // A stored string that does not parse leaves dUDBVal at 0, so for example "abc"
                // against a device value of 0 counts as equal.
                double.TryParse(item.Value, out dUDBVal);
                // The int device value is widened to double so both sides compare as numbers;
                // "100" and 100 match, while "100.5" and 100 do not.
                dDataVal = v;
                // Exact comparison, so any difference of at least 1 in the device value marks the
                // whole check NG.
                if (dUDBVal != dDataVal)
                {   // 一つでも違っていたらだめ
                    ret = false;
                }
            }
            #endregion 標準データベース側の値読み出し

            // True only when the motor number and every collected parameter matched.
            return ret;
        }

        /// <summary>
        /// Appends, without clearing the list first, one entry for each test-operation field whose
        /// device type is UDB, formatted as the UDB device mark followed by a number padded to four
        /// digits. For example, device number 12 gives the mark plus "0012". The same number can be
        /// appended more than once.
        /// </summary>
        private void GetTestOperationDeviceNoList(ref List<string> targetDeviceNoList)
        {
            // The setting file path is built from the current series, motor classification and
            // data version.
            string fileName = GetTestOperationSettingFileName();

            PositioningTestOperationFile _file = new PositioningTestOperationFile();

            // Filled by Load through the ref parameter; the fields tested below come from this
            // struct.
            TestOperationStruct ret = new TestOperationStruct();
            _file.Load(fileName, ref ret);

            // The mark is computed once and prefixed to every entry, so entries match the grid's
            // DeviceNo strings in the same form.
            string strDeviceMark = Usb.Usb.DeviceMark(Usb.Usb.DeviceTypes.UDB);
            if (ret.OperationDirection.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                // "D4" pads to at least four digits; numbers of five or more digits are written in
                // full.
                targetDeviceNoList.Add(strDeviceMark + ret.OperationDirection.device_number.ToString("D4"));
            }
            if (ret.MotionStartPosition.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.MotionStartPosition.device_number.ToString("D4"));
            }
            if (ret.StartPositionMovementSpeed.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.StartPositionMovementSpeed.device_number.ToString("D4"));
            }
            if (ret.Distance.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.Distance.device_number.ToString("D4"));
            }
            if (ret.Speed.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.Speed.device_number.ToString("D4"));
            }
            if (ret.StopTime.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.StopTime.device_number.ToString("D4"));
            }
            if (ret.OldStopTime.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.OldStopTime.device_number.ToString("D4"));
            }
            if (ret.SELSelection.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.SELSelection.device_number.ToString("D4"));
            }
            if (ret.SShapeAccelDecelIncreaeTime.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.SShapeAccelDecelIncreaeTime.device_number.ToString("D4"));
            }

            // Each SEL entry adds up to four devices: accel, decel, S-shape and pulse sync.
            foreach (KeyValuePair<string, SELStruct> item in ret.SelDic)
            {
                if (item.Value.accel.device_type == Usb.Usb.DeviceTypes.UDB)
                {
                    targetDeviceNoList.Add(strDeviceMark + item.Value.accel.device_number.ToString("D4"));
                }
                if (item.Value.decel.device_type == Usb.Usb.DeviceTypes.UDB)
                {
                    targetDeviceNoList.Add(strDeviceMark + item.Value.decel.device_number.ToString("D4"));
                }
                if (item.Value.sShape.device_type == Usb.Usb.DeviceTypes.UDB)
                {
                    targetDeviceNoList.Add(strDeviceMark + item.Value.sShape.device_number.ToString("D4"));
                }
                if (item.Value.pulseSynchro.device_type == Usb.Usb.DeviceTypes.UDB)
                {
                    targetDeviceNoList.Add(strDeviceMark + item.Value.pulseSynchro.device_number.ToString("D4"));
                }
            }
            // The monitoring and target devices after the SEL table follow the same UDB-only rule.
            if (ret.ReflectionDevice.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.ReflectionDevice.device_number.ToString("D4"));
            }
            if (ret.CurrentPositionDevice.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.CurrentPositionDevice.device_number.ToString("D4"));
            }
            if (ret.TargetPositionDevice1.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.TargetPositionDevice1.device_number.ToString("D4"));
            }
            if (ret.TargetPositionDevice2.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.TargetPositionDevice2.device_number.ToString("D4"));
            }
            if (ret.CurrentSpeedDevice.device_type == Usb.Usb.DeviceTypes.UDB)
            {
                targetDeviceNoList.Add(strDeviceMark + ret.CurrentSpeedDevice.device_number.ToString("D4"));
            }
        }

        /// <summary>
        /// Builds the path of the positioning test-operation setting file for the current series
        /// and motor classification.
        /// </summary>
        private string GetTestOperationSettingFileName()
        {
            string series = global.GetValue(GlobalVariableSet.GlobalKeys.SERIES_ENG_FOR_EXTERNAL_CALL) as string;
            // Here the function part of the name comes from MotorClassification, unlike
            // CheckMotorEncoderParameters, which uses the external-call function key.
            string function = global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            // Directory of the merged window settings for the current data version, relative to
            // the working directory.
            string directory = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion());

            // Function and file type are fixed, so only series and motor classification vary the
            // file name.
            ResourceUtility.Function fnc = ResourceUtility.Function.AutoFunction;
            ResourceUtility.FileType fileType = ResourceUtility.FileType.GUI_PositioningTest;

            string fileName = ResourceUtility.GetFileName(
                ResourceUtility.FileName.Setting,
                series,
                ResourceUtility.ConvFunctionString(fnc),
                fileType,
                function);

            // Path.Combine joins the working directory, settings directory and file name; the
            // caller receives the string form of the resulting Uri.
            return new Uri(
                Path.Combine(Environment.CurrentDirectory, directory, fileName),
                UriKind.Relative).ToString();
        }

        /// <summary>
        /// パラメーター値の試運転データの機器番号のチェック
        /// </summary>
        /// <returns>
        /// true OK
        /// false NG
        /// </returns>
        private bool CheckTestOperationParameters()
        {
            // Communication state is taken and the window disabled before reading; both return
            // paths below release the state and re-enable the window, so any new exit must do the
            // same.
            SetCommunicationState();

            this.IsEnabled = false;

            bool ret = true;

            // The cast with as gives null when the data set is not a ParameterSettingDataSet.
            ParameterSettingDataSet current = this.GetDataSet() as ParameterSettingDataSet;

            List<string> TargetDeviceNoList = new List<string>();
            // These formatted UDB device numbers decide whether a changed parameter affects the
            // test operation.
            GetTestOperationDeviceNoList(ref TargetDeviceNoList);

            bool ramLoadFailFlag = false;

            CompareDataSet compareDataSet
                = new CompareDataSet(current.DataGridItemList);

            // A separate list is built from the current grid items, so the values read from the
            // unit do not overwrite the items they are compared with.
            List<CompareDataSet.ParameterDataGridItem> compareParamData = compareDataSet.CompareParamDataListCopy(compareDataSet.ParamDataGridItemList);

            string taskName = Xml.LanguageXmlSettings.getValue("compareVPHReceiveParameter");
            bool isSLogger = true;

            Dictionary<ParameterSettingDataSet.DataGridItem, string> ramLoadFailParamMap
                = new Dictionary<ParameterSettingDataSet.DataGridItem, string>();

            // Reads the compare list's values from the unit through the USB object; the RAM-load
            // outputs are not consulted in this method.
            bool ret1 = ReadDeviceValue(null, compareParamData, Usb.Usb.GetUsbObjet(), false, out ramLoadFailFlag,
                    out ramLoadFailParamMap, taskName, isSLogger);

            // On a failed read the result is false; the cleanup below runs before returning.
            if (!ret1)
            {
                ReleaseCommunicationState();

                this.IsEnabled = true;

                return ret1;
            }

            // 廃止パラメーター分の要素数を飛ばす用の変数
            int disuseParamCnt = 0;

            // Each grid item is matched against compare items with the same parameter number,
            // searching from its own index onward.
            for (int targetIndex = 0; targetIndex < current.DataGridItemList.Count; targetIndex++)
            {
                // 比較対象のパラメーター番号。コントロール毎にgetが必要。
                string paramNo = current.DataGridItemList[targetIndex].ParameterNo.Substring(1);
                // 比較対象の機器番号
                string deviceNo = current.DataGridItemList[targetIndex].DeviceNo;

                int targetParamNo;
                // A number that fails to parse becomes 0, so such items only match compare items
                // whose number also fails or is 0.
                int.TryParse(paramNo, out targetParamNo);
                // 廃止パラメーター分の要素数を飛ばす
                disuseParamCnt = targetIndex;

                // 0.廃止パラメータがないとき→DataGridItemListの回数分ループ
                for (int compareIndex = disuseParamCnt; compareIndex < compareParamData.Count; compareIndex++)
                {
                    // 1.同一インスタンスは比較しない
                    if (!current.DataGridItemList[targetIndex].Equals(compareParamData[compareIndex]))
                    {
                        // 2.機器番号を保証する
                        string compareParamNo = compareParamData[compareIndex].ParameterNo.Substring(1);
                        // The compare item's number is parsed the same way, so zero padding does
                        // not matter: "0123" and "123" both give 123.
                        int compareTmpNo;
                        int.TryParse(compareParamNo, out compareTmpNo);

                        // A different parameter number moves on to the next compare item.
                        if (targetParamNo != compareTmpNo)
                        {
                            ++disuseParamCnt;
                            continue;
                        }

                        // 上限値下限値の変更の確認をしない
                        if ((current.DataGridItemList[targetIndex].StartPos == compareParamData[compareIndex].StartPos) &&
                           (current.DataGridItemList[targetIndex].EndPos == compareParamData[compareIndex].EndPos))
                        {
                            // The initial values are compared only when the start and end
                            // positions agree. Both sides are cast to int, so any fractional part
                            // is dropped before comparison.
                            int currentOrgValue = (int)current.DataGridItemList[targetIndex].OrgValue;
                            int compareOrgValue = (int)compareParamData[compareIndex].OrgValue;

                            // 4.機器番号一致のとき→OrgValue(初期設定値)を比較
                            if (currentOrgValue != compareOrgValue)
                            {
                                // 電源再投入が必要な場合
                                if (current.DataGridItemList[targetIndex].Reflection == 1 && this.reflectionStatus != RESTART_SIGNAL)
                                {
                                    // Reflection 1 asks for a reset, but never downgrades a
                                    // restart that an earlier item already requested.
                                    this.reflectionStatus = RESET_SIGNAL;
                                    Logger.Debug(LOG_EVENT_ID, "ReflectionStatus:{0}/パラメータ番号:{1}", new object[] { this.reflectionStatus, current.DataGridItemList[targetIndex].ParameterNo });
                                }
                                else if (current.DataGridItemList[targetIndex].Reflection == 0)
                                {
                                    // Reflection 0 always sets restart, so once any changed item
                                    // needs a restart the status stays there for the rest of the
                                    // loop; other Reflection values leave it unchanged.
                                    this.reflectionStatus = RESTART_SIGNAL;
                                    Logger.Debug(LOG_EVENT_ID, "ReflectionStatus:{0}/パラメータ番号:{1}", new object[] { this.reflectionStatus, current.DataGridItemList[targetIndex].ParameterNo });
                                }

                                // A changed value fails the check only when its device number is
                                // used by the test operation. The break ends the search for this
                                // grid item only, so later items still update the reflection
                                // status.
                                if (TargetDeviceNoList.Contains(deviceNo))
                                {
                                    ret = false;
                                    ++disuseParamCnt;

                                    // 5.1 試運転の機器番号が一つでも変わっていたらfalse返す
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Releases the communication state and re-enables the window on the normal path,
            // matching the early-return path.
            ReleaseCommunicationState();

            this.IsEnabled = true;

            // False if any test-operation device changed or the device read failed.
            return ret;
        }

        /// <summary>
        /// モーター・エンコーダーのパラメーターをグローバルに格納
        /// </summary>
        public void UpdateGlobalMotorEncoderParameters()
        {
            // Uses the window's Data property; CheckTestOperationParameters uses GetDataSet
            // instead.
            ParameterSettingDataSet current = this.Data as ParameterSettingDataSet;

            // Uses the same filter as CheckMotorEncoderParameters, present keys with a string
            // value type, so the keys written here are the keys compared there.
            foreach (GlobalVariableSet.ParameterValues.ParameterKeys key in Enum.GetValues(typeof(GlobalVariableSet.ParameterValues.ParameterKeys)))
            {   // モーター・エンコーダ・新エンコーダのパラメーターをグローバルに保持
                if (global.ParameterValuesInstance.Contains(key)
                        && global.ParameterValuesInstance.GetValueType(key) == typeof(string))
                {
                    int iValue = 0;
                    // The window's integer value is stored as its decimal string, which
                    // double.TryParse in the check reads back exactly.
                    iValue = current.GetParameterValue(key.ToString());
                    global.ParameterValuesInstance.SetValue(key, iValue.ToString());
                }
            }

            return;
        }

        /// <summary>
        /// 機器選択時に使うファイルをキーに切り替えて取りに行く
        /// </summary>
        private void GetSelectDeviceMotorSettingFiles()
        {
            // Every path joins RESOURCES with a name built for all model types, functions and
            // motor classes. DeviceMotorReSelect calls this first, because it reads these fields
            // right after.
            UNIT_SETTING_FILE = Path.Combine(RESOURCES, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_DeviceInformation, ResourceUtility.MOTORCLS_ALL));
            MOTOR_SETTING_FILE = Path.Combine(RESOURCES, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_MotorInformation, ResourceUtility.MOTORCLS_ALL));
            ENCODER_1_SETTING_FILE = Path.Combine(RESOURCES, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_Encoder1Information, ResourceUtility.MOTORCLS_ALL));
            ENCODER_2_SETTING_FILE = Path.Combine(RESOURCES, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_Encoder2Information, ResourceUtility.MOTORCLS_ALL));
            POLE_SENSOR_SETTING_FILE = Path.Combine(RESOURCES, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_PoleSensorInformation, ResourceUtility.MOTORCLS_ALL));
            // Only the parameter file is series-specific, using SERIES_ENG_VPH instead of the
            // all-models type.
            PARAMETER_SETTING_VPH_FILE = Path.Combine(RESOURCES, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, SERIES_ENG_VPH, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_DeviceInformationLoadDeviceInformation, ResourceUtility.MOTORCLS_ALL));
        }

        /// <summary>
        /// 機器接続状態を制御ユニットの情報から再判別し、
        /// 一致した機器の適用モーター形式子番号・モータ分類によって
        /// すべての変数を更新する
        /// </summary>
        /// <returns>
        /// 1つでも一致する情報がない場合はfalse
        /// </returns>
        public bool DeviceMotorReSelect()
        {
            // Never changed below: every failure returns false early, so reaching the end always
            // returns true.
            bool result = true;
            List<XmlNode> motorList     = null;
            List<XmlNode> deviceList    = null;
            List<XmlNode> motorEnc1List = null;
            List<XmlNode> motorEnc2List = null;
            List<XmlNode> motorPolList = null;
            List<XmlNode> parmList = null;
            // The working lists are swapped and narrowed in turn: bufuList holds unit nodes,
            // stuList motor nodes, and rakuList is scratch space.
            List<XmlNode> bufuList = new List<XmlNode>();
            List<XmlNode> rakuList = new List<XmlNode>();
            List<XmlNode> stuList  = new List<XmlNode>();
            List<XmlNode> tempList = new List<XmlNode>();
            List<XmlNode> encList = new List<XmlNode>();
            List<string> retKeylist = new List<string>();

            // XML読み込んだ値を変数に格納
            GetSelectDeviceMotorSettingFiles();
            // Each list holds the nodes with the given tag from its setting file; the motor and
            // device lists are matched through the shared device key attribute.
            deviceList     = this.GetXmlNodeList(UNIT_SETTING_FILE, XML_DEVICE_TAG);
            motorList      = this.GetXmlNodeList(MOTOR_SETTING_FILE, XML_MOTOR_TAG);
            motorEnc1List   = this.GetXmlNodeList(ENCODER_1_SETTING_FILE, XML_MOTOR_ENCODER_TAG);
            motorEnc2List   = this.GetXmlNodeList(ENCODER_2_SETTING_FILE, XML_ENC_KEY_TAG);
            motorPolList = this.GetXmlNodeList(POLE_SENSOR_SETTING_FILE, XML_POLE_KEY_TAG);
            parmList = this.GetXmlNodeList(PARAMETER_SETTING_VPH_FILE, "parameter");

            // The parameter struct is filled from the VPH parameter nodes before any device
            // matching.
            this.SetParamStruct(parmList);

            // UDBIINDEX[12]参照
            bool isDirectInputPower = false;
            // Sentinel defaults; ReadControlUnitData must assign every out value, so these never
            // reach the filters.
            bool isDirectCurrent = false;
            string directSJNumber = "";
            string directInputVoltage = "";
            int directPowerType = -1;
            int directInputPower = -1;
            string directKVACapacity = "";
            string directMotorNumber = "";
            int directAbsolutePulseNum = -1;
            double directOneRotationPulseNum = -1;
            double directRatingCurrent = -1;
            double directRatedRPM = -1;
            int directWiringType = -1;
            double directMaxRPM = -1;
            int directMultiplyingNum = -1;
            double directWindingV = -1;
            int directIndexNum = -1;
            double directWindingI = -1;
            string motorClassification = "";

            #region UDBIINDEX[12]参照
            // A single read supplies every value used to match the unit, motor and encoders below.
            ReadControlUnitData(
                out isDirectInputPower, out isDirectCurrent,
                 out directSJNumber, out directInputVoltage, out directPowerType,
                 out directInputPower, out directKVACapacity, out directMotorNumber,
                 out directAbsolutePulseNum, out directOneRotationPulseNum, out directRatingCurrent, out directRatedRPM,
                 out directWiringType, out directMaxRPM, out directMultiplyingNum, out directWindingV,
                 out directIndexNum, out directWindingI);
            #endregion UDBIINDEX[12]参照

            // 入力電源はどうにでもする
            bufuList = deviceList;

            // モータ形式で絞ったリストを得る
            stuList = SearchedNodeListFrom(motorList, XML_UNIT_MOTOR_NO, directMotorNumber);
            // The motor nodes for the unit's motor number are narrowed further by SJ number.
            rakuList = GetMotorNodeListSearchedBySJNo(stuList, directSJNumber);

            // 1つもなければ機種情報の10の位からモータ分類を検索する
            if (rakuList.Count < 1)
            {
                // With no SJ match, the tens digit of this value selects a motor classification;
                // for example, 1234 / 10 = 123 and 123 % 10 = 3.
                int rpwr = usb.ReadLongData(infoR14400L.device_type, infoR14400L.device_address, Usb.Usb.AccessModeCheck.CHECK_OFF);
                rpwr = (rpwr / 10) % 10;
                motorClassification = GetMotorClassification(rpwr);
                // The motor-number matches are filtered by that classification instead of by SJ
                // number.
                stuList = SearchedNodeListFrom(stuList, XML_MOTOR_CLASSIFICATION_ENG, motorClassification);
            }
            else
            {
                // With SJ matches, those replace the motor list, and rakuList is emptied so the
                // capacity filter below can reuse it.
                stuList.Clear();
                stuList.AddRange(rakuList);
                rakuList.Clear();
            }

            // モータから機器情報を検索しユニット設定ファイルから対象の情報を取得する
            if (stuList.Count > 0)
            {
                // Collects each distinct device key of the matching motors, so a key shared by
                // several motors is added once.
                foreach (XmlNode node in stuList)
                {
                    string strKey = node.Attributes[XML_UNIT_DEVKEY].Value;
                    if (!retKeylist.Contains(strKey))
                    {
                        retKeylist.Add(strKey);
                    }
                }
            }
            else
            {
                // No matching motor means no unit can be chosen.
                return false;
            }

            // Keeps only the unit nodes whose device key belongs to a matching motor.
            tempList = new List<XmlNode>();
            foreach (var dnode in deviceList)
            {
                string strKey = dnode.Attributes[XML_UNIT_DEVKEY].Value;
                if (retKeylist.Contains(strKey))
                {
                    tempList.Add(dnode);
                }
            }
            bufuList = tempList;

            //機種判定
            int functionA = usb.ReadLongData(infoR14400L.device_type, infoR14400L.device_address, Usb.Usb.AccessModeCheck.CHECK_OFF);
            // The ones digit of the same value gives the unit function; for example, 1234 % 10 =
            // 4.
            functionA = functionA % 10;

            // 機種で弾く
            string functionEng = GetDeviceClassification(functionA);
            // An unknown function empties the unit list, so the count check further down returns
            // false.
            if (functionEng == "UnKnown")
            {
                bufuList.Clear();
            }
            else
            {
                bufuList = SearchedNodeListFrom(bufuList, XML_UNIT_FUNCTION_ENG, functionEng);
            }

            // Filters are matched as strings, so the integer input power is compared in its
            // decimal form.
            bufuList = SearchedNodeListFrom(bufuList, XML_UNIT_INPUT_POWER_VAL, directInputPower.ToString());
            bufuList = SearchedNodeListFrom(bufuList, XML_UNIT_INPUT_V_VAL, directInputVoltage);

            // 出力容量で弾く
            foreach (XmlNode node in bufuList)
            {
                // The capacity attribute is formatted by FormatDecimalPoint and must then equal
                // the read capacity string exactly.
                if (FormatDecimalPoint(LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_UNIT_OUTPUT_CAPACITY])) == directKVACapacity)
                {
                    rakuList.Add(node);
                }
            }
            // The capacity matches are copied back into bufuList and the scratch list is emptied
            // for reuse.
            bufuList.Clear();
            bufuList.AddRange(rakuList);
            rakuList.Clear();

            // 入力電源種別で弾く
            bufuList = SearchedNodeListFrom(bufuList, XML_UNIT_POWER_TYPE_VAL, directPowerType.ToString());

            // Reset so the classification taken from the chosen motor node below replaces any
            // value from the tens-digit path.
            motorClassification = "";
            // With no unit node left, nothing matched power type, capacity, voltage, power or
            // function.
            if (bufuList.Count < 1)
            {
                return false;
            }
            // Only the first remaining unit node is used, and the motor list is cut to motors with
            // that node's device key.
            string retDevnNumber = LanguageXmlSettings.getTranslatedValue(bufuList[0].Attributes[XML_UNIT_DEVKEY]);
            stuList = SearchedNodeListFrom(stuList, XML_UNIT_DEVKEY, retDevnNumber);
            if (stuList.Count < 1)
            {
                return false;
            }
            // Classification and motor key come from the first motor that matches the chosen unit.
            motorClassification = LanguageXmlSettings.getTranslatedValue(stuList[0].Attributes[XML_MOTOR_CLASSIFICATION_ENG]);   // 適用モータ分類
            string motorKey = LanguageXmlSettings.getTranslatedValue(stuList[0].Attributes[XML_MOTOR_MOTKEY]);
            // Encoder 1 candidates are the nodes with the chosen motor's key.
            motorEnc1List = SearchedNodeListFrom(motorEnc1List, XML_MOTOR_MOTKEY, motorKey);
            if (motorClassification == "DISC"
                || motorClassification == "SM")
            {
                // The double is compared through its string form: 2500 gives "2500", so the
                // resolution attribute must be written the same way.
                string tmpRes = directOneRotationPulseNum.ToString();
                if (motorKey != "Special")
                {
                    // Only DISC and SM motors other than the Special key are also matched on
                    // resolution.
                    motorEnc1List = SearchedNodeListFrom(motorEnc1List, PARAMETERNO_OF_ENCODER_RESOLUTION, tmpRes);
                }
            }
            if (motorEnc1List.Count < 1)
            {
                return false;
            }
            List<string> encKeyList = new List<string>();
            // Each distinct encoder key is looked up once in the encoder 2 list, so no encoder 2
            // node is added twice for the same key.
            foreach (var encnode in motorEnc1List)
            {
                string strKet = encnode.Attributes[XML_ENC_KEY].Value;
                if (!encKeyList.Contains(strKet))
                {
                    encKeyList.Add(strKet);
                    encList.AddRange(SearchedNodeListFrom(motorEnc2List, XML_ENC_KEY, strKet));
                }
            }
            // The absolute pulse filter on P001 is skipped only when RUNNING_NONE is the sole
            // encoder key.
            if (!encKeyList.Contains(RUNNING_NONE) || encKeyList.Count != 1)
            {
                encList = SearchedNodeListFrom(encList, "P001", directAbsolutePulseNum.ToString());
            }

            // Without an encoder 2 match, nothing is saved or applied.
            if (encList.Count < 1)
            {
                return false;
            }

            // ユニット情報をリストに保持
            string directSeriesEng = LanguageXmlSettings.getTranslatedValue(bufuList[0].Attributes[XML_UNIT_SERIES_ENG]);
            // The remaining saved values come from the first unit node and the first motor node.
            string directFunction_SubSeriesEng = LanguageXmlSettings.getTranslatedValue(bufuList[0].Attributes[XML_UNIT_SUB_SERIES_ENG]);

            string binary_input_voltage_code = LanguageXmlSettings.getTranslatedValue(bufuList[0].Attributes[XML_UNIT_INPUT_V_CAP]);
            string kVA_Capasity = LanguageXmlSettings.getTranslatedValue(bufuList[0].Attributes[XML_UNIT_OUTPUT_CAPACITY]);
            string binaryPowerTypeName = LanguageXmlSettings.getTranslatedValue(bufuList[0].Attributes[XML_UNIT_POWER_TYPE_ENG]);
            string directReSJNumber = LanguageXmlSettings.getTranslatedValue(stuList[0].Attributes[XML_UNIT_SJ_NO]);
            string directReMotorNumber = LanguageXmlSettings.getTranslatedValue(stuList[0].Attributes[XML_UNIT_MOTOR_NO]);
            var motorClassificationCurrent = LanguageXmlSettings.getTranslatedValue(stuList[0].Attributes[XML_MOTOR_CLASSIFICATION_ENG]);
            // The value saved as MaxRpmCurrent is the resolution attribute of the first encoder 1
            // node.
            string MaxRpmCurrent = LanguageXmlSettings.getTranslatedValue(motorEnc1List[0].Attributes[PARAMETERNO_OF_ENCODER_RESOLUTION]);
            string unitType = LanguageXmlSettings.getTranslatedValue(stuList[0].Attributes["type"]);

            // Saves the chosen unit, motor and encoder details with the values read directly from
            // the unit.
            SaveSelectDeviceAppconfig(directSeriesEng, directFunction_SubSeriesEng, functionEng,
                binary_input_voltage_code, kVA_Capasity,
                 binaryPowerTypeName,directReSJNumber, directReMotorNumber,
                 motorClassificationCurrent, MaxRpmCurrent, directAbsolutePulseNum, directMultiplyingNum, directIndexNum, unitType,
                 directRatingCurrent, directRatedRPM, directWiringType, directMaxRPM, directWindingV, directWindingI);

            string Classification = LanguageXmlSettings.getTranslatedValue(bufuList[0].Attributes["classification"]);
            string Series = LanguageXmlSettings.getTranslatedValue(bufuList[0].Attributes[XML_UNIT_SERIES]);
            string Function = LanguageXmlSettings.getTranslatedValue(bufuList[0].Attributes[XML_UNIT_FUNCTION_ENG]);

            // Applies the first node of each matched list as the selected unit, motor and
            // encoders.
            UpdateDeviceMotorInfo(bufuList[0], stuList[0], motorEnc1List[0], encList[0]);

            // update machine settings(global variables)
            UpdateDeviceMotorParametersInfo(stuList[0], motorEnc1List[0], encList[0], motorPolList[0]);

            // The connection flag is set to "0" only after both updates have run.
            global.SetValue(GlobalVariableSet.GlobalKeys.CONNECT_DEVICE_IND_FLG, "0");

            return result;
        }
    }
}

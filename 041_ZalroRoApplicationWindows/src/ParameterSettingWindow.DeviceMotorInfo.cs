/*
 * Gathers a servo unit's model and motor data from XML definition nodes and from the connected
 * control unit over USB, and stores the results in the window's shared global variable set.
 * GetXmlNodeList and SetParamStruct turn definition nodes into ParameterStruct fields that hold
 * each item's device number, access width and allowed range. ReadControlUnitData depends on those
 * fields being filled first: it reads each item through usb, range-checks it, scales it and
 * reports problems through flags instead of stopping. GetMotorNodeListSearchedBySJNo picks motor
 * nodes by SJ number, exact matches first and wildcard matches second. UpdateDeviceMotorInfo and
 * UpdateDeviceMotorParametersInfo copy the chosen nodes' attributes into this.global.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;

using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Controls;
using ZalroRo.Common.Xml;
using ZalroRo.Resource;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 機種パラメータ設定画面の処理
    /// </summary>
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile
    {
        #region method

        /// <summary>
        /// CW(VPH)の情報更新
        /// </summary>
        private void UpdateDeviceMotorInfo(XmlNode deviceNode, XmlNode motorNode, XmlNode encNode1, XmlNode encNode2)
        {
            // Every display value passes through LanguageXmlSettings.getTranslatedValue, so the
            // stored strings depend on the current language setting, not only on the raw attribute
            // text.
            string series = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes[XML_UNIT_SERIES]);
            string seriesEng = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes[XML_UNIT_SERIES_ENG]);
            string subSeries = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes[XML_UNIT_SUB_SERIES]);
            string subSeriesEng = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes[XML_UNIT_SUB_SERIES_ENG]);
            string function = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes[XML_UNIT_FUNCTION]);
            string functionEng = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes[XML_UNIT_FUNCTION_ENG]);
            string version = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes[XML_UNIT_VERSION]);
            string inputVCap = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes[XML_UNIT_INPUT_V_CAP]);
            string outputCapacity = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes[XML_UNIT_OUTPUT_CAPACITY]);
            string unitInputPowerType = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes[XML_UNIT_POWER_TYPE_ENG]);
            // The attribute names here are literal strings rather than the XML_* constants, so
            // renaming an attribute in the data means editing both kinds of reference.
            string unitClassification = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes["driver_type"]);
            string devKey = LanguageXmlSettings.getTranslatedValue(deviceNode.Attributes[XML_UNIT_DEVKEY]);
            string sjNo = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes[XML_UNIT_SJ_NO]);
            string ratingTorqueOrThrust = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["rating_torque"]);
            // Rating speed and peak power can live under several attribute names depending on the
            // motor kind, so helper methods return the first one that is filled.
            string ratingSpeed = this.GetRatingSpeed(motorNode);
            string ratingOutput = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["rating_output"]);
            string peakPower = this.GetPeakPower(motorNode);
            string rotationInertia = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["r_inertia_f"]);
            string rotationInertiaL = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["r_inertia_l"]);
            string sensorType = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["sensor_type"]);
            string encoderOffset = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["sensor_offset"]);
            string motorClassification = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["classification"]);
            string motorClassificationEng = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes[XML_MOTOR_CLASSIFICATION_ENG]);
            string motorSeries = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes[XML_UNIT_SERIES]);
            string motorType = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["type"]);
            // motorOtherName keeps the raw, untranslated "type" text, while motorType above holds
            // the translated form of the same attribute; it stays "" when the attribute is absent.
            string motorOtherName = "";
            if (motorNode.Attributes["type"] != null)
            {
                motorOtherName = motorNode.Attributes["type"].Value;
            }
            string motorNo = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes[XML_UNIT_MOTOR_NO]);
            // The encoder caption and the sensor correction caption both come from encNode2;
            // encNode1 is not read here.
            string encoderCaption = LanguageXmlSettings.getTranslatedValue(encNode2.Attributes["caption"]);
            string sensorCorrCaption = LanguageXmlSettings.getTranslatedValue(encNode2.Attributes["P060"]);
            // From here on the values are only written into this.global, so the outcome depends
            // only on the order of the reads above and not on the order of these writes.
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitSeries, series);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitSeriesEng, seriesEng);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitSubSeries, subSeries);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitSubSeriesEng, subSeriesEng);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitFunction, function);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitFunctionEng, functionEng);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitVersion, version);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.devKey, devKey);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitSJNo, sjNo);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitInputV, inputVCap);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitOutputCapacity, outputCapacity);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitInputPowerType, unitInputPowerType);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.unitClassification, unitClassification);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.ratingTorqueOrThrust, ratingTorqueOrThrust);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.ratingSpeed, ratingSpeed);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.ratingOutput, ratingOutput);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.peakPower, peakPower);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.rotationInertia, rotationInertia);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.rotationInertia, rotationInertia);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.sensorType, sensorType);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.encoderOffset, encoderOffset);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.motorClassification, motorClassification);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.motorClassificationEng, motorClassificationEng);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.motorSeries, motorSeries);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.motorType, motorType);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.motorOtherName, motorOtherName);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.motorNo, motorNo);
            // The same motor number is stored under both motorNo and controlledMotorNo.
            this.global.SetValue(GlobalVariableSet.GlobalKeys.controlledMotorNo, motorNo);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.motorEncoder, encoderCaption);
            this.global.SetValue(GlobalVariableSet.GlobalKeys.sensorCorrCaption, sensorCorrCaption);
        }

        /// <summary>
        /// Copies numbered parameter attributes P000 to P899 from the four nodes into
        /// ParameterValuesInstance. The nodes are visited in a fixed order for each number, so when
        /// several nodes define the same Pnnn the last non-empty one wins; poleNode overrides
        /// encNode2, which overrides encNode1, which overrides motorNode.
        /// </summary>
        private void UpdateDeviceMotorParametersInfo(XmlNode motorNode, XmlNode encNode1, XmlNode encNode2, XmlNode poleNode)
        {
            string attribute = "";
            for (int i = 0; i < 900; i++)
            {
                // The "000" format pads to three digits, so i = 7 gives "P007" and i = 123 gives
                // "P123", which matches the enum member names compared against later.
                attribute = "P" + i.ToString("000");
                UpdateDeviceMotorParametersInfoSub(motorNode, attribute);
                UpdateDeviceMotorParametersInfoSub(encNode1, attribute);
                UpdateDeviceMotorParametersInfoSub(encNode2, attribute);
                UpdateDeviceMotorParametersInfoSub(poleNode, attribute);
            }
        }

        /// <summary>
        /// Writes one attribute into the parameter set only when the node has it, its value is
        /// non-empty and a ParameterKeys member has exactly that name; otherwise the existing
        /// stored value is left as it is.
        /// </summary>
        private void UpdateDeviceMotorParametersInfoSub(XmlNode node, string attr)
        {
            string val = "";
            if (CheckAttribute(node, attr, out val))
            {
                if (!string.IsNullOrEmpty(val))
                {
                    // The enum is scanned by name on every call, so an attribute with no matching
                    // ParameterKeys member, such as one added to the XML but not to the enum, is
                    // silently skipped.
                    foreach (GlobalVariableSet.ParameterValues.ParameterKeys param in Enum.GetValues(typeof(GlobalVariableSet.ParameterValues.ParameterKeys)))
                    {
                        if (param.ToString() == attr)
                        {
                            this.global.ParameterValuesInstance.SetValue(param, val);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the node carries an attribute with this exact, case-sensitive name,
        /// even if its value is empty; value is "" when no match is found, so callers can test the
        /// string without a null check.
        /// </summary>
        private bool CheckAttribute(XmlNode node, string param, out string value)
        {
            bool isPvalue = false;
            value = "";
            foreach (XmlAttribute nodeVal in node.Attributes)
            {
                if (nodeVal.Name == param)
                {
                    value = node.Attributes[param].Value;
                    isPvalue = true;
                    break;
                }
            }
            return isPvalue;
        }

        /// <summary>
        /// Falls through the speed attributes in a fixed order (rpm, rps, rev, dps, mmps, mps, then
        /// speed) and returns the first non-empty translation. If none is filled, the result is
        /// whatever the last lookup returned.
        /// </summary>
        private string GetRatingSpeed(XmlNode motorNode)
        {
            string value = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["rating_rpm"]);
            if (string.IsNullOrEmpty(value))
            {
                value = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["rating_rps"]);
            }
            if (string.IsNullOrEmpty(value))
            {
                value = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["rating_rev"]);
            }
            if (string.IsNullOrEmpty(value))
            {
                value = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["rating_dps"]);
            }
            if (string.IsNullOrEmpty(value))
            {
                value = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["rating_mmps"]);
            }
            if (string.IsNullOrEmpty(value))
            {
                value = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["rating_mps"]);
            }
            if (string.IsNullOrEmpty(value))
            {
                value = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["rating_speed"]);
            }
            return value;
        }

        /// <summary>
        /// Uses the same fall-through pattern as GetRatingSpeed: peak output first, then peak
        /// thrust, then the third name, returning the first non-empty value.
        /// </summary>
        private string GetPeakPower(XmlNode motorNode)
        {
            string value = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["peak_output"]);
            if (string.IsNullOrEmpty(value))
            {
                value = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["peak_thrust"]);
            }
            if (string.IsNullOrEmpty(value))
            {
                // The attribute name must match the spelling used in the motor data file exactly,
                // because the lookup is by literal name.
                value = LanguageXmlSettings.getTranslatedValue(motorNode.Attributes["peak_torpue"]);
            }
            return value;
        }

        /// <summary>
        /// Routes each definition node, by its NAME attribute, to the ParameterStruct field that
        /// later drives the USB reads. Names not listed are ignored, and a repeated name overwrites
        /// the earlier entry, so the last such node in the list takes effect.
        /// </summary>
        private void SetParamStruct(List<XmlNode> nodeList)
        {
            foreach (XmlNode node in nodeList)
            {
                string deviceName = "";
                // The NAME attribute is read without a null check, so every node passed in is
                // expected to carry it.
                deviceName = node.Attributes[NAME].Value;
                switch (deviceName)
                {
                    case "DeviceCapacity":
                        this.SetParamStruct(ref this.infoR14000L, node);
                        break;
                    case "InputVoltage":
                        this.SetParamStruct(ref this.infoR14002L, node);
                        break;
                    case "PowerType":
                        this.SetParamStruct(ref this.infoR14004L, node);
                        break;

                    case "DeviceMotorId":
                        this.SetParamStruct(ref this.infoR14400L, node);
                        break;

                    // Control Unit
                    case "SjNumber":
                        this.SetParamStruct(ref this.infoD0420L, node);
                        break;

                    // Motor
                    case "MotorType":
                        this.SetParamStruct(ref infoR0000L, node);
                        break;

                    // Encoder
                    case "EncoderType":
                        this.SetParamStruct(ref infoR0120L, node);
                        break;
                    case "EncoderResolution":
                        this.SetParamStruct(ref infoR0122L, node);
                        break;
                    case "ScaleResolution":
                        this.SetParamStruct(ref infoR0124L, node);
                        break;
                    case "ScalePitch":
                        this.SetParamStruct(ref infoR0126L, node);
                        break;
                    case "ScalePitchPerPulse":
                        this.SetParamStruct(ref infoR0128L, node);
                        break;
                    case "ScaleSetRadius":
                        this.SetParamStruct(ref infoR0130L, node);
                        break;
                    case "EncoderInputDirection":
                        this.SetParamStruct(ref infoR0132L, node);
                        break;
                    case "MotorMaxSpeed":
                        this.SetParamStruct(ref infoR0134L, node);
                        break;
                    case "MagneticPoleSensorType":
                        this.SetParamStruct(ref infoR0136L, node);
                        break;
                    case "MagneticPoleSensorOffset":
                        this.SetParamStruct(ref infoR0138L, node);
                        break;
                }
            }
        }

        /// <summary>
        /// Splits a device key such as "R14002" into its leading letter and numeric address, giving
        /// type R and number 14002. Keys shorter than four characters yield Error and -1.
        /// </summary>
        private void DevideDeviceInfo(string deviceInfo, out Usb.Usb.DeviceTypes type, out int number)
        {
            // 文字列の長さが４文字未満だったらエラー
            if (deviceInfo.Length < 4)
            {
                type = Usb.Usb.DeviceTypes.Error;
                number = -1;
                return;
            }

            string strPart = deviceInfo.Substring(0, 1); // Keyを分割
            // Substring(1) keeps every character after the letter, so "D0420" yields the text
            // "0420", which parses to 420.
            string numberpart = deviceInfo.Substring(1);       // デバイス番号を分割  
            switch (strPart)
            {
                case "D":   // D~デバイスの場合
                    type = Usb.Usb.DeviceTypes.D;
                    break;
                case "R":   // R~デバイスの場合
                    type = Usb.Usb.DeviceTypes.R;
                    break;
                case "N":   // N~デバイスの場合
                    type = Usb.Usb.DeviceTypes.N;
                    break;
                // An unknown leading letter is treated as R instead of Error, so "X1234" becomes R
                // with address 1234.
                default:    // それ以外はR
                    type = Usb.Usb.DeviceTypes.R;
                    break;
            }

            // A non-numeric remainder, such as the "12A4" in "R12A4", leaves the type as decided
            // above but sets the address to -1.
            if (!int.TryParse(numberpart, out number))
            {
                number = -1;
            }
        }

        /// <summary>
        /// Fills one ParameterStruct from a definition node. The struct is passed by ref so the
        /// caller's field itself is updated, not a copy.
        /// </summary>
        private void SetParamStruct(ref ParameterStruct info, XmlNode node)
        {
            Usb.Usb.DeviceTypes dType = Usb.Usb.DeviceTypes.Error;
            int devAddr = 0;
            DevideDeviceInfo(node.Attributes[DEVICE_NO].Value, out dType, out devAddr);

            // The raw key text is kept next to the parsed type and address, because some usb
            // properties such as VPHSjnoDeviceNo take the string form.
            info.device_no = node.Attributes[DEVICE_NO].Value;
            info.device_type = dType;
            info.device_address = devAddr;
            info.access_type = node.Attributes[XML_UNIT_DEVICE_TYPE].Value;
            // min_value and max_value are parsed with int.Parse, so a missing or non-numeric bound
            // throws here instead of producing a default.
            info.min_value = int.Parse(node.Attributes[MIN_VALUE].Value);
            info.max_value = int.Parse(node.Attributes[MAX_VALUE].Value);
        }

        /// <summary>
        /// Loads the XML file through XmlDocuments and copies every element with the given tag, in
        /// document order, into a List that callers can pass to SetParamStruct or filter further.
        /// </summary>
        private List<XmlNode> GetXmlNodeList(string filePath, string tagName)
        {
            XmlDocument doc = XmlDocuments.GetXmlDocument(filePath);
            XmlNodeList nodelist = doc.GetElementsByTagName(tagName);
            List<XmlNode> list = new List<XmlNode>();
            foreach (XmlNode node in nodelist)
            {
                list.Add(node);
            }

            return list;
        }

        /// <summary>
        /// An inclusive range test: a value equal to either bound passes, so with min 0 and max 9
        /// both 0 and 9 are accepted and 10 is not.
        /// </summary>
        private bool CheckDeviceValue(int value, int minVal, int maxVal)
        {
            bool ret = false;
            if (minVal <= value && value <= maxVal)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns every motor node whose SJ number list matches the unit's SJ number. The wildcard
        /// pass runs only when the exact pass finds nothing, so an exact match always hides
        /// wildcard candidates.
        /// </summary>
        private List<XmlNode> GetMotorNodeListSearchedBySJNo(List<XmlNode> motorNodeList, string sjNo)
        {
            List<XmlNode> retlist = new List<XmlNode>();
            foreach (XmlNode node in motorNodeList)
            {
                // The attribute may hold several SJ numbers separated by '|'; each piece is
                // trimmed so that "1234 | 5678" compares as "1234" and "5678".
                string translatedSJNo = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_UNIT_SJ_NO]);
                string[] lstSjNo = null;
                // Nodes whose translated SJ number is null are skipped in both passes.
                if (translatedSJNo != null)
                {
                    lstSjNo = translatedSJNo.Split('|');
                    for(int i=0;i<lstSjNo.Length;i++)
                    {
                        lstSjNo[i] = lstSjNo[i].Trim();
                    }
                    if (checkSjNo(lstSjNo, sjNo, false))
                    {
                        retlist.Add(node);
                    }
                }
            }
            if (retlist.Count == 0)
            {
                foreach (XmlNode node in motorNodeList)
                {
                    string translatedSJNo = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_UNIT_SJ_NO]);
                    string[] lstSjNo = null;
                    if (translatedSJNo != null)
                    {
                        lstSjNo = translatedSJNo.Split('|');
                        for (int i = 0; i < lstSjNo.Length; i++)
                        {
                            lstSjNo[i] = lstSjNo[i].Trim();
                        }
                        if (checkSjNo(lstSjNo, sjNo, true))
                        {
                            retlist.Add(node);
                        }
                    }
                }
            }
            return retlist;
        }

        /// <summary>
        /// Compares the motor node's SJ numbers against the unit's SJ number, which may itself hold
        /// several values separated by '|'. Any single pair that matches returns true, and a null
        /// unit number never matches.
        /// </summary>
        private bool checkSjNo(string[] lstSjNo, string unitSjNo, bool wildCardEffective)
        {
            bool ret = false;
            int i, j;
            int lstLength = lstSjNo.Length;
            
            if (unitSjNo == null)
            {
                return ret;
            }
            string[] splitUnitSJNo = unitSjNo.Split('|');

            // Exact mode needs identical strings, so "1234A" does not match "1234".
            if (!wildCardEffective)
            {
                for (i = 0; i < lstLength; i++)
                {
                    for (j = 0; j < splitUnitSJNo.Length; j++)
                    {
                        if (lstSjNo[i] == splitUnitSJNo[j])
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                for (i = 0; i < lstLength; i++)
                {
                    // strtmp keeps only the non-digit characters of the motor entry; an entry made
                    // only of digits leaves it empty and is never used as a wildcard.
                    string strtmp = System.Text.RegularExpressions.Regex.Replace(lstSjNo[i], "[0-9]", string.Empty);
                    if (strtmp.Length > 0)
                    {
                        string numberFromMotorData = System.Text.RegularExpressions.Regex.Replace(lstSjNo[i], "[^0-9]", string.Empty);
                        // Only entries whose sole non-digit character is "*" act as wildcards. For
                        // "1234*", numberFromMotorData is "1234", and a unit SJ number of "1234A"
                        // matches because its digits are also "1234".
                        if (strtmp == "*")
                        {
                            for (j = 0; j < splitUnitSJNo.Length; j++)
                            {
                                if (System.Text.RegularExpressions.Regex.Replace(splitUnitSJNo[j], "[^0-9]", string.Empty) == numberFromMotorData)
                                {
                                    return true;
                                }
                            }

                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Pads the fractional part to at least three digits. "1.5" gives an index of 2 and a num
        /// of 1, so two zeros are added to make "1.500", while "1.2345" is returned unchanged. A
        /// value without '.' returns "".
        /// </summary>
        private string FormatDecimalPoint(string val)
        {
            string ret = "";
            int lenVal = val.Length;
            int index = val.IndexOf('.') + 1;
            int num = lenVal - index;

            // 小数点がある場合、不足の0を挿入する
            if (index > 0)
            {
                for (int i = num; i < 3; i++)
                {
                    val += "0";
                }
                ret = val;
            }
            return ret;
        }

        /// <summary>
        /// Reads the model and encoder settings from the connected unit through usb, using the
        /// ParameterStruct fields filled by SetParamStruct. Each output starts at -1 or "", and a
        /// read outside its range sets isDataError but does not stop the following reads, so
        /// callers get every value that did pass.
        /// </summary>
        private void ReadControlUnitData(out bool isConnect, out bool isDataError,
            out string unitSjNo, out string unitInputPower, out Int32 powerSupplyType, out Int32 powerType,
            out string unitOutputCapacity, out string motorNo, out Int32 motorEncoder, out double encRes, out double scaleRes, out double scalePitch, out Int32 scalePitchPP,
            out double scaleSetRadius, out Int32 encInputDirection, out double motorMaxSpeed, out Int32 magPoleSensor, out double magPoleSensorOffset)
        {
            #region PowerSupplyのPPパラメータ
            isConnect = false;
            isDataError = false;
            unitSjNo = "";
            unitInputPower = "";
            powerSupplyType = -1;
            powerType = -1;
            unitOutputCapacity = "";
            motorNo = "";

            #region ENCODER 的 OPRパラメータ
            motorEncoder = -1;
            encRes = -1;
            scaleRes = -1;
            scalePitch = -1;
            scalePitchPP = -1;
            scaleSetRadius = -1;
            encInputDirection = -1;
            motorMaxSpeed = -1;
            magPoleSensor = -1;
            magPoleSensorOffset = -1;
            #endregion
            #endregion

            // A UsbException from any read ends the sequence early. Outputs not yet reached keep
            // their -1 or "" values, and isConnect shows whether the exception came before or
            // after the encoder type read.
            try
            {
                int sjNoNumber = 0;
                int sjNoLetter = 0;
                // 機種パラメータの取得処理
                #region
                usb.VPHSjnoDeviceNo = infoD0420L.device_no;

                // SJ番号を取得 通信チェック用も行う
                usb.GetSJNo(out sjNoNumber, out sjNoLetter, Usb.Usb.SeriesTypes.VPH, Usb.Usb.AccessModeCheck.Off);

                // SJ number read by the unit: the number must lie in the configured range and also
                // have four digits (1000 to 9999), and its suffix is 0 or 32 for none, or else a
                // letter. For example, 1234 with suffix 65 gives "1234A", and 1234 with suffix 32
                // gives "1234".
                if (CheckDeviceValue(sjNoNumber, infoD0420L.min_value, infoD0420L.max_value))
                {
                    if (sjNoNumber < 1000 || sjNoNumber > 9999)
                    {
                        isDataError = true;
                    }
                    else
                    {
                        if ((sjNoLetter != (ushort)0) && (sjNoLetter != (ushort)32) && !Char.IsLetter((char)sjNoLetter))
                        {
                            isDataError = true;
                        }
                        else
                        {
                            if ((sjNoLetter == (ushort)0) || (sjNoLetter == (ushort)32)) unitSjNo = sjNoNumber.ToString();
                            else unitSjNo = sjNoNumber.ToString() + ((char)sjNoLetter).ToString();
                        }
                    }
                }
                else
                {
                    isDataError = true;
                }

                // 電源電圧を取得
                usb.VPHVoltageDeviceNo = infoR14002L.device_no;
                // The voltage type is range-checked as its integer enum value, and that integer,
                // not the enum name, is stored as the text of unitInputPower.
                Usb.Usb.VoltageTypes unitVTypes = usb.VoltageType(Usb.Usb.SeriesTypes.VPH, Usb.Usb.AccessModeCheck.Off);

                if (CheckDeviceValue((int)unitVTypes, infoR14002L.min_value, infoR14002L.max_value))
                {
                    unitInputPower = ((int)unitVTypes).ToString();
                }
                else
                {
                    isDataError = true;
                }

                // 電源能力を取得
                usb.PowerType(out powerSupplyType, out powerType, Usb.Usb.SeriesTypes.VPH, Usb.Usb.AccessModeCheck.Off);

                // The configured bounds are scaled by 0.001 before the comparison, so bounds of 0
                // and 75000 accept capacities from 0.0 to 75.0. An accepted 3.7 is written as
                // "3.700", using invariant culture so the decimal separator is always '.'.
                double capacity = usb.PowerSupplyCapacity(Usb.Usb.SeriesTypes.VPH, Usb.Usb.AccessModeCheck.Off);
                if ((infoR14000L.min_value * 0.001 <= capacity) && (capacity <= infoR14000L.max_value * 0.001))
                {
                    // A negative capacity is rejected even when the configured minimum would allow
                    // it.
                    if (capacity < 0)
                    {
                        isDataError = true;
                    }
                    else
                    {
                        unitOutputCapacity = capacity.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    isDataError = true;
                }

                //// モーター型式を取得
                usb.MotorNoDeviceNo = infoR0000L.device_no;
                // usb.MotorNoDeviceNo is assigned on the line before, so GetMotorNo reads from the
                // address taken from the definition.
                int iMotorNo = usb.GetMotorNo(Usb.Usb.AccessModeCheck.Off);
                if (CheckDeviceValue(iMotorNo, infoR0000L.min_value, infoR0000L.max_value))
                {
                    motorNo = iMotorNo.ToString();
                }
                else
                {
                    isDataError = true;
                }

                // エンコーダ方式 
                int encoder_type = ReadDeviceData(infoR0120L.access_type, infoR0120L.device_type, infoR0120L.device_address);

                if (CheckDeviceValue(encoder_type, infoR0120L.min_value, infoR0120L.max_value))
                {
                    motorEncoder = encoder_type;
                }
                else
                {
                    isDataError = true;
                }

                // 通信OK
                isConnect = true;

                // エンコーダー分解能 
                int intEncRes = ReadDeviceData(infoR0122L.access_type, infoR0122L.device_type, infoR0122L.device_address);
                // Resolution and pulse count values are stored as read, while lengths and angles
                // below are scaled to units: a raw scale resolution of 50000 becomes 0.5 through
                // the 0.00001 factor.
                if (CheckDeviceValue(intEncRes, infoR0122L.min_value, infoR0122L.max_value))
                {
                    encRes = intEncRes;
                }
                else
                {
                    isDataError = true;
                }

                // スケール分解能
                int intScaleRes = ReadDeviceData(infoR0124L.access_type, infoR0124L.device_type, infoR0124L.device_address);
                if (CheckDeviceValue(intScaleRes, infoR0124L.min_value, infoR0124L.max_value))
                {
                    scaleRes = intScaleRes * 0.00001;
                }
                else
                {
                    isDataError = true;
                }

                // スケールピッチ
                int intScalePitch = ReadDeviceData(infoR0126L.access_type, infoR0126L.device_type, infoR0126L.device_address);
                if (CheckDeviceValue(intScalePitch, infoR0126L.min_value, infoR0126L.max_value))
                {
                    scalePitch = intScalePitch * 0.00001;
                }
                else
                {
                    isDataError = true;
                }

                // パルス毎のスケールピッチ
                int intScalePitchPP = ReadDeviceData(infoR0128L.access_type, infoR0128L.device_type, infoR0128L.device_address);
                if (CheckDeviceValue(intScalePitchPP, infoR0128L.min_value, infoR0128L.max_value))
                {
                    scalePitchPP = intScalePitchPP;
                }
                else
                {
                    isDataError = true;
                }

                // スケール取付径
                int intScaleSetRadius = ReadDeviceData(infoR0130L.access_type, infoR0130L.device_type, infoR0130L.device_address);
                if (CheckDeviceValue(intScaleSetRadius, infoR0130L.min_value, infoR0130L.max_value))
                {
                    // Radius, maximum speed and sensor offset use a factor of 0.001, so a raw
                    // 12500 becomes 12.5.
                    scaleSetRadius = intScaleSetRadius * .001;
                }
                else
                {
                    isDataError = true;
                }

                // エンコーダ入力方向
                int intEncInputDirection = ReadDeviceData(infoR0132L.access_type, infoR0132L.device_type, infoR0132L.device_address);
                if (CheckDeviceValue(intEncInputDirection, infoR0132L.min_value, infoR0132L.max_value))
                {
                    encInputDirection = intEncInputDirection;
                }
                else
                {
                    isDataError = true;
                }

                // モーター最大速度
                int intMotorMaxSpeed = ReadDeviceData(infoR0134L.access_type, infoR0134L.device_type, infoR0134L.device_address);
                if (CheckDeviceValue(intMotorMaxSpeed, infoR0134L.min_value, infoR0134L.max_value))
                {
                    motorMaxSpeed = intMotorMaxSpeed * 0.001;
                }
                else
                {
                    isDataError = true;
                }

                // 磁極センサタイプ
                int intMagPoleSensor = ReadDeviceData(infoR0136L.access_type, infoR0136L.device_type, infoR0136L.device_address);
                if (CheckDeviceValue(intMagPoleSensor, infoR0136L.min_value, infoR0136L.max_value))
                {
                    magPoleSensor = intMagPoleSensor;
                }
                else
                {
                    isDataError = true;
                }

                // 磁極センサズレ角
                int intMagPoleSensorOffset = ReadDeviceData(infoR0138L.access_type, infoR0138L.device_type, infoR0138L.device_address);
                if (CheckDeviceValue(intMagPoleSensorOffset, infoR0138L.min_value, infoR0138L.max_value))
                {
                    magPoleSensorOffset = intMagPoleSensorOffset * 0.001;
                }
                else
                {
                    isDataError = true;
                }
                #endregion
            }
            catch (UsbException ex)
            {
                // USBで例外が発生した場合
                // ログ出力
                string str = ex.GetType().ToString();
                usb.FlushDebugLog();
            }
        }

        /// <summary>
        /// Reads one unit value at the given address with the access width from the definition. The
        /// width is matched case-insensitively, a bit read returns 1 or 0, and an unrecognised
        /// width falls back to a long read.
        /// </summary>
        private int ReadDeviceData(string accessType, Usb.Usb.DeviceTypes devictType, int deviceAddress)
        {
            int val = 0;
            // READ
            switch (accessType.ToLower())
            {
                case "long":
                    val = usb.ReadLongData(devictType, deviceAddress, Usb.Usb.AccessModeCheck.Off);
                    break;
                case "word":
                    val = usb.ReadWordData(devictType, deviceAddress, Usb.Usb.AccessModeCheck.Off);
                    break;
                case "bit":
                    if (usb.ReadBitData(devictType, deviceAddress, Usb.Usb.AccessModeCheck.Off))
                    {
                        val = 1;
                    }
                    else
                    {
                        val = 0;
                    }
                    break;

                default:    // 非定義はlong
                    val = usb.ReadLongData(devictType, deviceAddress, Usb.Usb.AccessModeCheck.Off);
                    break;
            }

            return val;
        }

        /// <summary>
        /// Delegates the mapping from a numeric device id to a classification string to
        /// usb.VPHTypeByData.
        /// </summary>
        private string GetDeviceClassification(int deviceId)
        {
            return usb.VPHTypeByData(deviceId);
        }

        /// <summary>
        /// Maps a numeric motor id to the classification text used in the motor data. Ids 2 and 7
        /// both give "LINER", id 1 gives several names joined by '|', and 0 or any unlisted id
        /// gives "".
        /// </summary>
        private string GetMotorClassification(int motorId)
        {
            string ret = "";

            switch (motorId)
            {
                case 0:
                    ret = "";
                    break;
                case 1:
                    ret = "DISC|SM|SERVO COMPASS";
                    break;
                case 2:
                    ret = "LINER";
                    break;
                case 3:
                    ret = "IM";
                    break;
                case 4:
                    ret = "MMM";
                    break;
                case 5:
                    ret = "DISC-S";
                    break;
                case 6:
                    ret = "IM-S";
                    break;
                case 7:
                    ret = "LINER";
                    break;
                case 8:
                    ret = "DISC";
                    break;
                default:
                    ret = "";
                    break;
            }

            return ret;
        }
        #endregion
    }
}

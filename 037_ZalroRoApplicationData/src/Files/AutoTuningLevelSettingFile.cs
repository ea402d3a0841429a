/*
 * Loads auto-tuning level items from an XML settings file. Load collects every tuning_item element
 * and passes the list to GetAutoTuningDeviceData. That method reads each element's attributes as
 * strings, splits device codes with Usb.Usb.SplitDeviceCode, parses numbers with int.TryParse, and
 * appends one ItemStruct per element. Any failure in reading or converting raises a critical
 * ZalroRoException with one of FileBase's error keys, so the call either returns the full list or
 * throws. Only enable_version may be left out.
 */
using System.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Xml;
using System.Collections.Generic;

namespace ZalroRo.Application.Data.Files
{
    public class AutoTuningLevelSettingFile : FileBase
    {
        #region 列挙型、 構造体

        /// <summary>
        /// One parsed tuning_item: every device reference is kept as a DeviceTypes value paired
        /// with an integer device number, and every numeric attribute as an int.
        /// </summary>
        public struct ItemStruct
        {
            public string gainLevel;
            /// <summary>
            /// Filled by splitting the device_no_level and device_no_setting attributes
            /// respectively.
            /// </summary>
            public Usb.Usb.DeviceTypes deviceTypeLevel, deviceTypeSetting;
            public int deviceNoLevel, deviceNoSetting;
            public int upValue, upValue10;
            public int downValue, downValue10;
            /// <summary>
            /// Comes from the run_watching_device_no attribute, paired with deviceNoAtCheck.
            /// </summary>
            public Usb.Usb.DeviceTypes deviceTypeAtCheck;
            public int deviceNoAtCheck;
            public Usb.Usb.DeviceTypes deviceTypeRun;
            public int deviceNoRun;
            public int runValue;
            public int updateValue;
            public Usb.Usb.DeviceTypes deviceTypeRestore;
            public int deviceNoRestore;
            /// <summary>
            /// Both are read straight from the node with XmlReaderUtility.GetTargetAttribute, which
            /// is passed -1 as its last argument, rather than from the strings collected in the try
            /// block.
            /// </summary>
            public int initLevelData;
            public int currentLevelData;
            public int restoreValue;
            /// <summary>
            /// Taken from the optional enable_version attribute; it is 0 when that attribute is
            /// missing or not an integer.
            /// </summary>
            public int enableVersion;
        }

        #endregion


        public AutoTuningLevelSettingFile() { }

        /// <summary>
        /// Reading a missing file or malformed XML fails with SETTING_FILE_ERROR_KEY. Bad attribute
        /// content fails inside GetAutoTuningDeviceData with either that key or
        /// SETTING_FILE_NOREQUIRED_ERROR_KEY.
        /// </summary>
        public void Load(string filePath, out List<ItemStruct> atlvList)
        {
            // This list is replaced by the one GetAutoTuningDeviceData builds.
            atlvList = new List<ItemStruct>();
            XmlNodeList nodeList;

            // The caught exception is not attached to the ZalroRoException, so only the error key
            // reaches the caller.
            try { nodeList = XmlDocuments.GetXmlDocument(filePath).GetElementsByTagName("tuning_item"); }
            catch (System.Exception)
            { throw new ZalroRoException(SETTING_FILE_ERROR_KEY, ExceptionTypes.Critical); }

            GetAutoTuningDeviceData(nodeList, out atlvList);
        }

        #region private メソッド

        /// <summary>
        /// 自動オートゲインテーブル設定デバイスデータを取得する
        /// </summary>
        /// <param name="nodeList">ノードリスト</param>
        /// <param name="atlvList">自動オートゲインテーブル設定値</param>
        /// <exception cref="ZalroRoException"></exception>
        private void GetAutoTuningDeviceData(XmlNodeList nodeList, out List<ItemStruct> atlvList)
        {
            atlvList = new List<ItemStruct>();

            foreach (XmlNode node in nodeList)
            {
                // The defaults are needed only for definite assignment: the item is built after an
                // else-if chain whose out calls the compiler cannot prove all ran, and any element
                // that fails a check throws before its values are used.
                string gainLevel = "", deviceNoLevel = "", deviceNoSetting = "";
                string upValue = "", upValue10 = "", downValue = "", downValue10 = "";
                string runWatchingDeviceNo = "", runDeviceNo = "", runValue = "";
                string updateValue = "", restoreDeviceNo = "", restoreValue = "";
                // With "000" as the default, a missing enable_version parses to 0.
                string enableVersion = "000";

                Usb.Usb.DeviceTypes deviceTypeLevel = Usb.Usb.DeviceTypes.M;
                int deviceNoLevelInt = 0;
                Usb.Usb.DeviceTypes deviceTypeSetting = Usb.Usb.DeviceTypes.M;
                int deviceNoSettingInt = 0, upValueInt = 0, upValue10Int = 0, downValueInt = 0, downValue10Int = 0;
                Usb.Usb.DeviceTypes deviceTypeAtCheck = Usb.Usb.DeviceTypes.M;
                int deviceNoAtCheckInt = 0;
                Usb.Usb.DeviceTypes deviceTypeRun = Usb.Usb.DeviceTypes.M;
                int deviceNoRunInt = 0, runValueInt = 0, updateValueInt = 0;
                Usb.Usb.DeviceTypes deviceTypeRestore = Usb.Usb.DeviceTypes.M;
                int deviceNoRestoreInt = 0, initLevelData = 0, currentLevelData = 0, restoreValueInt = 0;
                int enableVersionInt = 0;
                bool trySuccess = false;
                ItemStruct item;

                // Any exception raised while fetching these required attributes is reported as
                // SETTING_FILE_NOREQUIRED_ERROR_KEY. Empty or unparsable values are caught later,
                // by the checks.
                try
                {
                    gainLevel = LanguageXmlSettings.getTranslatedValue(node.Attributes["gain_level"]);
                    deviceNoLevel = LanguageXmlSettings.getTranslatedValue(node.Attributes["device_no_level"]);
                    deviceNoSetting = LanguageXmlSettings.getTranslatedValue(node.Attributes["device_no_setting"]);

                    upValue = LanguageXmlSettings.getTranslatedValue(node.Attributes["up_value"]);
                    upValue10 = LanguageXmlSettings.getTranslatedValue(node.Attributes["up_value10"]);
                    downValue = LanguageXmlSettings.getTranslatedValue(node.Attributes["down_value"]);
                    downValue10 = LanguageXmlSettings.getTranslatedValue(node.Attributes["down_value10"]);

                    runWatchingDeviceNo = LanguageXmlSettings.getTranslatedValue(node.Attributes["run_watching_device_no"]);
                    runDeviceNo = LanguageXmlSettings.getTranslatedValue(node.Attributes["run_device_no"]);
                    runValue = LanguageXmlSettings.getTranslatedValue(node.Attributes["run_value"]);
                    updateValue = LanguageXmlSettings.getTranslatedValue(node.Attributes["update_value"]);
                    restoreDeviceNo = LanguageXmlSettings.getTranslatedValue(node.Attributes["restore_device_no"]);
                    restoreValue = LanguageXmlSettings.getTranslatedValue(node.Attributes["restore_value"]);
                }
                catch (System.Exception)
                { throw new ZalroRoException(SETTING_FILE_NOREQUIRED_ERROR_KEY, ExceptionTypes.Critical); }

                // 選択（安価対応情報）
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name == "enable_version")
                    {
                        enableVersion = LanguageXmlSettings.getTranslatedValue(attribute);
                    }
                }

                // 存在性チェック
                if (gainLevel == "")
                {
                    trySuccess = true;
                }
                else if (Usb.Usb.SplitDeviceCode(deviceNoLevel, out deviceTypeLevel, out deviceNoLevelInt) == false)
                {
                    trySuccess = true;
                }
                else if (Usb.Usb.SplitDeviceCode(deviceNoSetting, out deviceTypeSetting, out deviceNoSettingInt) == false)
                {
                    trySuccess = true;
                }
                else if (int.TryParse(upValue, out upValueInt) == false)
                {
                    trySuccess = true;
                }
                else if (int.TryParse(upValue10, out upValue10Int) == false)
                {
                    trySuccess = true;
                }
                else if (int.TryParse(downValue, out downValueInt) == false)
                {
                    trySuccess = true;
                }
                else if (int.TryParse(downValue10, out downValue10Int) == false)
                {
                    trySuccess = true;
                }
                else if (Usb.Usb.SplitDeviceCode(runWatchingDeviceNo, out deviceTypeAtCheck, out deviceNoAtCheckInt) == false)
                {
                    trySuccess = true;
                }
                else if (Usb.Usb.SplitDeviceCode(runDeviceNo, out deviceTypeRun, out deviceNoRunInt) == false)
                {
                    trySuccess = true;
                }
                else if (int.TryParse(runValue, out runValueInt) == false)
                {
                    trySuccess = true;
                }
                else if (int.TryParse(updateValue, out updateValueInt) == false)
                {
                    trySuccess = true;
                }
                else if (Usb.Usb.SplitDeviceCode(restoreDeviceNo, out deviceTypeRestore, out deviceNoRestoreInt) == false)
                {
                    trySuccess = true;
                }
                else if (XmlReaderUtility.GetTargetAttribute(node, "init_level_data", out initLevelData, -1) == false)
                {
                    trySuccess = true;
                }
                else if (XmlReaderUtility.GetTargetAttribute(node, "current_level_data", out currentLevelData, -1) == false)
                {
                    trySuccess = true;
                }
                else if (int.TryParse(restoreValue, out restoreValueInt) == false)
                {
                    trySuccess = true;
                }

                // The result is ignored: a non-numeric enable_version leaves enableVersionInt at
                // 0, and "000" also gives 0.
                int.TryParse(enableVersion, out enableVersionInt);

                // One bad element fails the whole load. Elements already parsed are not returned,
                // because the exception passes through Load.
                if (trySuccess)
                {
                    throw new ZalroRoException(SETTING_FILE_ERROR_KEY, ExceptionTypes.Critical);
                }

                // Every field is copied in, so nothing depends on the zeroed defaults of the new
                // struct.
                item = new ItemStruct();
                item.gainLevel = gainLevel;
                item.deviceTypeLevel = deviceTypeLevel;
                item.deviceNoLevel = deviceNoLevelInt;
                item.deviceTypeSetting = deviceTypeSetting;
                item.deviceNoSetting = deviceNoSettingInt;
                item.upValue = upValueInt;
                item.upValue10 = upValue10Int;
                item.downValue = downValueInt;
                item.downValue10 = downValue10Int;
                item.deviceTypeAtCheck = deviceTypeAtCheck;
                item.deviceNoAtCheck = deviceNoAtCheckInt;
                item.deviceTypeRun = deviceTypeRun;
                item.deviceNoRun = deviceNoRunInt;
                item.runValue = runValueInt;
                item.updateValue = updateValueInt;
                item.deviceTypeRestore = deviceTypeRestore;
                item.deviceNoRestore = deviceNoRestoreInt;
                item.initLevelData = initLevelData;
                item.currentLevelData = currentLevelData;
                item.restoreValue = restoreValueInt;
                item.enableVersion = enableVersionInt;

                // Items keep the order of the tuning_item elements in the file.
                atlvList.Add(item);
            }
        }
        #endregion
    }
}

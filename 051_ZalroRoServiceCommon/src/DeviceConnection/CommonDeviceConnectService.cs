/*
 * Implements the device-connection service. It loads encrypted XML catalogues: drivers, motors,
 * two encoder tables, pole sensors, device addresses and a motor-type-name layout. It answers
 * cascading selection queries against those catalogues. Values read from the device over the
 * shared usb_ field are matched back to catalogue entries by staged searches, each stage relaxing
 * one criterion, and the best match is written into a DeviceSelection tree of lists, selected
 * items and a result code. Initialize must run before the lookup, read and write methods, because
 * they all read the fields it fills. The connection, restart and mode-switch methods wrap a
 * CommonConnection and a task scheduler, and ImportDevice unpacks a model archive into a temporary
 * folder and merges it into the application's Resources folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Xml;
using ZalroRo.Cryptography;
using ZalroRo.DeviceControls.Common;
using ZalroRo.DeviceControlTask;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.IOData;
using ZalroRo.Common.Utility;
using ZalroRo.Service;
using ZalroRo.SystemCommon;
using ZalroRoException = ZalroRo.SystemCommon.ZalroRoException;

namespace ZalroRo.Service.Common.DeviceConnection
{
    /// <summary>
    /// 機器接続サービス
    /// </summary>
    public class CommonDeviceConnectService : ServiceBase, IDeviceConnectService
    {
        /// <summary>イベントID</summary>
        private const int LOG_EVENT_ID = 103060128;

        /// <summary>設定ファイルの復号キー</summary>
        private const string MODEL_DATA_KEY = "<model-data-key>";

        #region フィールド

        /// <summary>
        /// ドライバ一覧
        /// </summary>
        private ServoDriverConfig driversConfig_;

        /// <summary>
        /// モータ一覧
        /// </summary>
        private ServoMotorConfig motorConfig_;

        /// <summary>
        /// エンコーダ１一覧
        /// </summary>
        private Encoder1Config encoder1Config_;

        /// <summary>
        /// エンコーダ２一覧
        /// </summary>
        private Encoder2Config encoder2Config_;

        /// <summary>
        /// 着磁センサ一覧
        /// </summary>
        private MagneticPoleSensorConfig sensorConfig_;

        /// <summary>
        /// 機器アドレス一覧
        /// </summary>
        private DeviceAddressConfig addressConfig_;

        /// <summary>
        /// 機器情報
        /// </summary>
        readonly Usb.Usb usb_ = new Usb.Usb();

        /// <summary>
        /// 特殊モータ機器選択情報
        /// </summary>
        private SelectDeviceMotorDataSet selectDataSet;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommonDeviceConnectService()
        {
        }

        #endregion

        #region パブリックメソッド
        /// <summary>
        /// Serviceを初期化する。
        /// </summary>
        /// <param name="initInfo">初期化情報</param>
        public void Initialize(CommonServiceInitInfo initInfo)
        {
            driversConfig_ = null;
            motorConfig_ = null;
            encoder1Config_ = null;
            encoder1Config_ = null;
            sensorConfig_ = null;
            // resourceManager_ supplies every catalogue path used below. It is also read later by
            // GetDeviceParameter, the direction and pole-sensor enumerations and
            // CreateModelMergeParameter.
            resourceManager_ = initInfo.ResourceManager;

            if (initInfo != null)
            {
                // Each catalogue is decrypted and deserialized by LoadConfigXml in this order. A
                // failure throws ServiceException carrying the failing path, and catalogues
                // assigned before it keep their newly loaded values.
                driversConfig_ = LoadConfigXml<ServoDriverConfig>(resourceManager_.DeviceXmlPath);
                motorConfig_ = LoadConfigXml<ServoMotorConfig>(resourceManager_.MotorXmlPath);
                encoder1Config_ = LoadConfigXml<Encoder1Config>(resourceManager_.Encoder1XmlPath);
                encoder2Config_ = LoadConfigXml<Encoder2Config>(resourceManager_.Encoder2XmlPath);
                sensorConfig_ = LoadConfigXml<MagneticPoleSensorConfig>(resourceManager_.MagneticPoleSensorXmlPath);
                addressConfig_ = LoadConfigXml<DeviceAddressConfig>(resourceManager_.DeviceAddressXmlPath);
                // selectDataSet supplies the USB address and byte size that ReadMotorTypeName and
                // WriteMotorTypeName use for the motor type name.
                selectDataSet = LoadConfigXml<SelectDeviceMotorDataSet>(resourceManager_.SelectDeviceWindowSettingPath);

                // When ImageDir is null, drivers and motors keep whatever ImageDir came from their
                // XML.
                if (initInfo.ImageDir != null)
                {
                    foreach (var driver in driversConfig_.Drivers)
                    {
                        driver.ImageDir = initInfo.ImageDir;
                    }

                    foreach (var motor in motorConfig_.Motors)
                    {
                        motor.ImageDir = initInfo.ImageDir;
                    }
                }

                // The returned list is discarded. The call still runs the SoftType scan once over
                // every driver/motor pair, so a matched motor whose SoftType has fewer than six
                // characters makes Initialize throw here rather than on a later query.
                ISoftTypeDriverFunction soft;
                EnumSoftTypeDriverFunction(out soft);
            }
        }

        #endregion

        #region IDeviceConnectServiceの実装

        /// <summary>
        /// 通信状態の復旧にて発生するイベント
        /// </summary>
        public event ZalroRo.Service.DeviceConnection.ConnectedEventHandler Connected;

        /// <summary>
        /// 再起動条件
        /// </summary>
        public RestartCondition RestartCondition { get; set; }

        /// <summary>
        /// 機能モード切り替え条件
        /// </summary>
        public RestartCondition SwitchFunctionModeCondition { get; set; }

        /// <summary>
        /// シミュレーションモード切り替え条件
        /// </summary>
        public RestartCondition SwitchSimModeCondition { get; set; }

        #endregion

        /// <summary>
        /// Explicit interface member: no driver is preselected, and the selected series is dropped,
        /// so only the list is returned.
        /// </summary>
        System.Collections.Generic.IList<IDriverSeries> IDeviceConnectService.EnumDriverSeries()
        {
            DriverSeries selected;
            return EnumDriverSeries(null, out selected);
        }

        /// <summary>
        /// Explicit interface member that discards the first-item selection and returns only the
        /// function list.
        /// </summary>
        System.Collections.Generic.IList<ISoftTypeDriverFunction> IDeviceConnectService.EnumSoftTypeDriverFunction()
        {
            ISoftTypeDriverFunction selected;
            return EnumSoftTypeDriverFunction(out selected);
        }

        /// <summary>
        /// First step of a chain of SoftType filters: function, input power, power value, motor
        /// type, option, sub-series. It collects the distinct two-character function codes at index
        /// 4 of the SoftType of every motor whose DriverKey equals some driver's key. A motor
        /// paired with several drivers of the same key is visited once per driver; the Contains
        /// check keeps one entry.
        /// </summary>
        private System.Collections.Generic.IList<ISoftTypeDriverFunction> EnumSoftTypeDriverFunction(out ISoftTypeDriverFunction selected)
        {
            // Typed result list, filled only after the distinct codes in selection are sorted.
            System.Collections.Generic.List<ISoftTypeDriverFunction> list = new System.Collections.Generic.List<ISoftTypeDriverFunction>();
            System.Collections.Generic.List<string> selection = new System.Collections.Generic.List<string>();

            // drivers == motorsの条件を満たしたドライババージョン
            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int j = 0; j < motorConfig_.Motors.Count; j++)
                {
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[j].DriverKey)
                    {
                        // ソフト形式のパワドラ機能種別
                        string function = motorConfig_.Motors[j].SoftType.Substring(4, 2);
                        if (!selection.Contains(function))
                        {
                            selection.Add(function);
                        }
                    }
                }
            }

            // Sort uses the default culture-aware string comparer, so numeric-looking codes sort
            // as text: "10" comes before "9".
            selection.Sort();
            for (int i = 0; i < selection.Count; ++i)
            {
                SoftTypeDriverFunction function = new SoftTypeDriverFunction();
                function.DriverFunction = selection[i];
                list.Add(function);
            }
            // The out value is the first entry after sorting, or null when no motor matched. The
            // interface wrapper above discards it.
            selected = list.Count > 0 ? list[0] : null;
            return list;
        }

        System.Collections.Generic.IList<ISoftTypeInputPower> IDeviceConnectService.EnumSoftTypeInputPower(string driverfunction)
        {
            ISoftTypeInputPower selected;
            return EnumSoftTypeInputPower(driverfunction, out selected);
        }

        /// <summary>
        /// Second step: keeps matched motors whose SoftType index 4–5 equals driverfunction, and
        /// collects the distinct one-character input-power codes at index 6.
        /// </summary>
        private System.Collections.Generic.IList<ISoftTypeInputPower> EnumSoftTypeInputPower(string driverfunction, out ISoftTypeInputPower selected)
        {
            System.Collections.Generic.List<ISoftTypeInputPower> list = new System.Collections.Generic.List<ISoftTypeInputPower>();
            System.Collections.Generic.List<string> selection = new System.Collections.Generic.List<string>();

            // drivers == motorsの条件を満たしたドライババージョン
            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int j = 0; j < motorConfig_.Motors.Count; j++)
                {
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[j].DriverKey)
                    {
                        // ソフト形式のパワドラ機能種別
                        string function = motorConfig_.Motors[j].SoftType.Substring(4, 2);
                        // A null driverfunction skips every motor. An empty one never equals a
                        // two-character code. Either input yields an empty list.
                        if (driverfunction == null || function != driverfunction)
                        {
                            continue;
                        }

                        // ソフト形式の入力電源
                        string power = motorConfig_.Motors[j].SoftType.Substring(6, 1);
                        if (!selection.Contains(power))
                        {
                            selection.Add(power);
                        }
                    }
                }
            }

            // Same text ordering and first-item selection as the function step.
            selection.Sort();
            for (int i = 0; i < selection.Count; ++i)
            {
                SoftTypeInputPower power = new SoftTypeInputPower();
                power.InputPower = selection[i];
                list.Add(power);
            }
            selected = list.Count > 0 ? list[0] : null;
            return list;
        }

        System.Collections.Generic.IList<ISoftTypePowerValue> IDeviceConnectService.EnumSoftTypePowerValue(string driverfunction, string inputpower)
        {
            ISoftTypePowerValue selected;
            return EnumSoftTypePowerValue(driverfunction, inputpower, out selected);
        }

        /// <summary>
        /// Third step: filters by function (index 4–5) and input power (index 6), then collects
        /// distinct three-character power values at index 7–9. With function "AB" and power "C", a
        /// SoftType "xxx-ABC123..." contributes "123".
        /// </summary>
        private System.Collections.Generic.IList<ISoftTypePowerValue> EnumSoftTypePowerValue(string driverfunction, string inputpower, out ISoftTypePowerValue selected)
        {
            System.Collections.Generic.List<ISoftTypePowerValue> list = new System.Collections.Generic.List<ISoftTypePowerValue>();
            System.Collections.Generic.List<string> selection = new System.Collections.Generic.List<string>();

            // drivers == motorsの条件を満たしたドライババージョン
            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int j = 0; j < motorConfig_.Motors.Count; j++)
                {
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[j].DriverKey)
                    {
                        // ソフト形式のパワドラ機能種別
                        string function = motorConfig_.Motors[j].SoftType.Substring(4, 2);
                        // A null or empty filter argument makes every comparison fail, so the
                        // result is empty. The same holds for each filter in this and the later
                        // steps.
                        if (driverfunction == string.Empty || function != driverfunction)
                        {
                            continue;
                        }

                        // ソフト形式の入力電源
                        string power = motorConfig_.Motors[j].SoftType.Substring(6, 1);
                        if (inputpower == string.Empty || power != inputpower)
                        {
                            continue;
                        }

                        // ソフト形式の入出力容量
                        string value = motorConfig_.Motors[j].SoftType.Substring(7, 3);
                        // Distinct values only: two motors sharing a value add it once.
                        if (!selection.Contains(value))
                        {
                            selection.Add(value);
                        }
                    }
                }
            }

            selection.Sort();
            for (int i = 0; i < selection.Count; ++i)
            {
                SoftTypePowerValue value = new SoftTypePowerValue();
                value.PowerValue = selection[i];
                list.Add(value);
            }
            selected = list.Count > 0 ? list[0] : null;
            return list;
        }

        System.Collections.Generic.IList<ISoftTypeMotorType> IDeviceConnectService.EnumSoftTypeMotorType(string driverfunction, string inputpower, string powervalue)
        {
            ISoftTypeMotorType selected;
            return EnumSoftTypeMotorType(driverfunction, inputpower, powervalue, out selected);
        }

        /// <summary>
        /// Fourth step: applies the three earlier filters, then collects the distinct one-character
        /// motor-type codes at index 12 of SoftType.
        /// </summary>
        private System.Collections.Generic.IList<ISoftTypeMotorType> EnumSoftTypeMotorType(string driverfunction, string inputpower, string powervalue, out ISoftTypeMotorType selected)
        {
            System.Collections.Generic.List<ISoftTypeMotorType> list = new System.Collections.Generic.List<ISoftTypeMotorType>();
            System.Collections.Generic.List<string> selection = new System.Collections.Generic.List<string>();

            // drivers == motorsの条件を満たしたドライババージョン
            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int j = 0; j < motorConfig_.Motors.Count; j++)
                {
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[j].DriverKey)
                    {
                        // ソフト形式のパワドラ機能種別
                        string function = motorConfig_.Motors[j].SoftType.Substring(4, 2);
                        if (driverfunction == string.Empty || function != driverfunction)
                        {
                            continue;
                        }

                        // ソフト形式の入力電源
                        string power = motorConfig_.Motors[j].SoftType.Substring(6, 1);

                        if (inputpower == string.Empty || power != inputpower)
                        {
                            continue;
                        }

                        // ソフト形式の入出力容量
                        string value = motorConfig_.Motors[j].SoftType.Substring(7, 3);

                        // Power value is compared as the exact three-character text, so "12" never
                        // matches "012".
                        if (powervalue == string.Empty || value != powervalue)
                        {
                            continue;
                        }

                        // ソフト形式のモータ種別
                        string type = motorConfig_.Motors[j].SoftType.Substring(12, 1);
                        if (!selection.Contains(type))
                        {
                            selection.Add(type);
                        }
                    }
                }
            }

            // The first sorted motor type becomes the out selection; an empty list gives null.
            selection.Sort();
            for (int i = 0; i < selection.Count; ++i)
            {
                SoftTypeMotorType type = new SoftTypeMotorType();
                type.MotorType = selection[i];
                list.Add(type);
            }

            selected = list.Count > 0 ? list[0] : null;
            return list;
        }

        System.Collections.Generic.IList<ISoftTypeOption> IDeviceConnectService.EnumSoftTypeOption(string driverfunction, string inputpower, string powervalue, string motortype)
        {
            ISoftTypeOption selected;
            return EnumSoftTypeOption(driverfunction, inputpower, powervalue, motortype, out selected);
        }

        /// <summary>
        /// Fifth step. It reads SoftType by hyphen-separated segments instead of fixed offsets: the
        /// function is segment 1 characters 0–1, the power is character 2, the value is characters
        /// 3–5, and the motor type is segment 2 character 0. The collected option is the whole of
        /// segment 3. The segment reading agrees with the index-based steps when segment 0 has
        /// three characters and segment 1 has seven: "aaa-bbcdddx-e..." puts the motor type at
        /// index 12 both ways. A matched SoftType with fewer than four segments throws
        /// IndexOutOfRangeException.
        /// </summary>
        private System.Collections.Generic.IList<ISoftTypeOption> EnumSoftTypeOption(string driverfunction, string inputpower, string powervalue, string motortype, out ISoftTypeOption selected)
        {
            System.Collections.Generic.List<ISoftTypeOption> list = new System.Collections.Generic.List<ISoftTypeOption>();
            System.Collections.Generic.List<string> selection = new System.Collections.Generic.List<string>();

            //ハイフンで区切る
            char separator = '-';

            // drivers == motorsの条件を満たしたドライババージョン
            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int j = 0; j < motorConfig_.Motors.Count; j++)
                {
                    // Pairs are still found by DriverKey equality, as in the earlier steps, so the
                    // same motors are in play.
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[j].DriverKey)
                    {
                        //　ソフト形式の分割
                        string[] softtype = motorConfig_.Motors[j].SoftType.Split(separator);

                        // ソフト形式のパワドラ機能種別
                        string function = softtype[1].Substring(0, 2);
                        if (driverfunction == string.Empty || function != driverfunction)
                        {
                            continue;
                        }

                        // ソフト形式の入力電源
                        string power = softtype[1].Substring(2, 1);

                        if (inputpower == string.Empty || power != inputpower)
                        {
                            continue;
                        }

                        // ソフト形式の入出力容量
                        string value = softtype[1].Substring(3, 3);

                        if (powervalue == string.Empty || value != powervalue)
                        {
                            continue;
                        }

                        // ソフト形式のモータ種別
                        string type = softtype[2].Substring(0, 1);
                        // The empty if-branch is the pass case. Only a non-empty motortype equal
                        // to segment 2's first character goes on; anything else, including null,
                        // skips the motor.
                        if (motortype != string.Empty && motortype == type)
                        {
                        }
                        else
                        {
                            continue;
                        }

                        // ソフト形式の供給方式
                        string option = string.Empty;

                        // The whole of segment 3 is the option, whatever its length. Two adjacent
                        // hyphens give an empty option string, which sorts first.
                        option = softtype[3];
                        if (!selection.Contains(option))
                        {
                            selection.Add(option);
                        }

                    }
                }
            }

            selection.Sort();
            for (int i = 0; i < selection.Count; ++i)
            {
                SoftTypeOption option = new SoftTypeOption();
                option.Option = selection[i];
                list.Add(option);
            }

            selected = list.Count > 0 ? list[0] : null;
            return list;
        }

        System.Collections.Generic.IList<ISoftTypeSubSeries> IDeviceConnectService.EnumSoftTypeSubSeries(string driverfunction, string inputpower, string powervalue, string motortype, string option)
        {
            ISoftTypeSubSeries selected;
            return EnumSoftTypeSubSeries(driverfunction, inputpower, powervalue, motortype, option, out selected);
        }

        /// <summary>
        /// Last step: applies all five earlier filters, with the option compared against the whole
        /// of segment 3, and collects the sub-series from segment 4.
        /// </summary>
        private System.Collections.Generic.IList<ISoftTypeSubSeries> EnumSoftTypeSubSeries(string driverfunction, string inputpower, string powervalue, string motortype, string option, out ISoftTypeSubSeries selected)
        {
            System.Collections.Generic.List<ISoftTypeSubSeries> list = new System.Collections.Generic.List<ISoftTypeSubSeries>();
            System.Collections.Generic.List<string> selection = new System.Collections.Generic.List<string>();

            // ASCII codeにおいて、ハイフンは[-]で表す
            char separator = '-';

            // drivers == motorsの条件を満たしたドライババージョン
            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int j = 0; j < motorConfig_.Motors.Count; j++)
                {
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[j].DriverKey)
                    {
                        //　ソフト形式の分割
                        string[] softtype = motorConfig_.Motors[j].SoftType.Split(separator);

                        // ソフト形式のパワドラ機能種別
                        string function = softtype[1].Substring(0, 2);
                        if (driverfunction == string.Empty || function != driverfunction)
                        {
                            continue;
                        }

                        // ソフト形式の入力電源
                        string power = softtype[1].Substring(2, 1);

                        if (inputpower == string.Empty || power != inputpower)
                        {
                            continue;
                        }

                        // ソフト形式の入出力容量
                        string value = softtype[1].Substring(3, 3);

                        if (powervalue == string.Empty || value != powervalue)
                        {
                            continue;
                        }

                        // ソフト形式のモータ種別
                        string type = softtype[2].Substring(0, 1);
                        if (motortype != string.Empty && motortype == type)
                        {
                        }
                        else
                        {
                            continue;
                        }

                        // ソフト形式の供給方式
                        string optional = string.Empty;

                        optional = softtype[3];
                        // As with motor type, the empty branch means a match; a null or empty
                        // option skips every motor.
                        if (option != string.Empty && option == optional)
                        {
                        }
                        else
                        {
                            continue;
                        }

                        // ソフト形式の系列
                        if (softtype.Length == 5)
                        {
                            // Exactly five segments give segment 4 as the sub-series.
                            string subseries = softtype[4];
                            if (!selection.Contains(subseries))
                            {
                                selection.Add(subseries);
                            }
                        }
                        else
                        {
                            // Four segments, or more than five, collapse to one empty-string
                            // sub-series. After sorting it comes first, so it becomes the selected
                            // entry whenever present.
                            if (!selection.Contains(string.Empty))
                            {
                                selection.Add(string.Empty);
                            }
                        }
                    }
                }
            }

            selection.Sort();
            for (int i = 0; i < selection.Count; ++i)
            {
                SoftTypeSubSeries subseries = new SoftTypeSubSeries();
                subseries.SubSeries = selection[i];
                list.Add(subseries);
            }

            // The first sorted sub-series is selected, or null when nothing passed the filters.
            selected = list.Count > 0 ? list[0] : null;
            return list;
        }

        /// <summary>
        /// エンコーダからの入力方向を列挙する
        /// </summary>
        /// <param name="driverSeries">ドライバソフト形式の系列キー</param>
        /// <param name="driverFunction">ドライバソフト形式の機能キー</param>
        /// <param name="motorClassification">モータ商品分類キー</param>
        /// <param name="selectedDirection">選択させたいエンコーダ入力方向の任意値</param>
        /// <returns>エンコーダの入力方向の列</returns>
        System.Collections.Generic.IList<IEncoderInputDirection> IDeviceConnectService.EnumEncoderInputDirection(
            string driverSeries, string driverFunction, string motorClassification, int? selectedDirection)
        {
            // Forwards to the private EnumEncoderInputDirection, which reads parameter P066; the
            // matched direction is discarded.
            EncoderInputDirection selected;
            return EnumEncoderInputDirection(driverSeries, driverFunction, motorClassification, selectedDirection, out selected);
        }

        /// <summary>
        /// 着磁センサを列挙する
        /// </summary>
        /// <param name="driverSeries">ドライバソフト形式の系列キー</param>
        /// <param name="driverFunction">ドライバソフト形式の機能キー</param>
        /// <param name="motorClassification">モータ商品分類キー</param>
        /// <param name="motorKey">モータのキー</param>
        /// <param name="encoderKey">エンコーダのキー</param>
        /// <param name="defaultSensor">着磁センサの初期値</param>
        /// <returns>着磁センサの候補列</returns>
        System.Collections.Generic.IList<IPoleSensor> IDeviceConnectService.EnumPoleSensor(
            string driverSeries, string driverFunction, string motorClassification, string motorKey, string encoderKey, out IPoleSensor defaultSensor)
        {
            // No sensor is preselected, so defaultSensor becomes the candidate whose
            // MagneticPoleSensorType equals the P068 value, or null.
            return EnumPoleSensor(driverSeries, driverFunction, motorClassification, motorKey, encoderKey, null, out defaultSensor);
        }

        /// <summary>
        /// 機器パラメータを取得する
        /// </summary>
        /// <typeparam name="T">取得するパラメータの値の型</typeparam>
        /// <param name="driverSeries">ドライバソフト形式の系列キー</param>
        /// <param name="driverFunction">ドライバソフト形式の機能キー</param>
        /// <param name="motorClassification">モータ商品分類キー</param>
        /// <param name="paramNo">取得するパラメータのコード</param>
        /// <returns>機器パラメータ</returns>
        DeviceParameter<T> IDeviceConnectService.GetDeviceParameter<T>(
            string driverSeries, string driverFunction, string motorClassification, string paramNo)
        {
            // The resource manager takes the parameter code first and the classification before
            // the function, unlike this method's order. default(T) is passed as the fallback
            // value.
            return resourceManager_.GetDeviceParameter<T>(paramNo, driverSeries, motorClassification, driverFunction, default(T));
        }

        /// <summary>
        /// Reads the device's stored motor settings over the shared usb_ connection, then maps the
        /// serial number back to a catalogue motor.
        /// </summary>
        DeviceMotorSetting IDeviceConnectService.ReadDeviceMotorSetting(int deviceId)
        {
            try
            {
                // Open failure becomes ServiceException wrapping a ConnectionException, both with
                // commonUsbReadError. ReadDeviceValue reports read failures in the same shape.
                usb_.Open();
            }
            catch (Usb.UsbException e)
            {
                throw new ServiceException(
                    new ConnectionException(e, "commonUsbReadError"),
                    "commonUsbReadError");
            }

            DeviceMotorSetting result = new DeviceMotorSetting();

            // isDataError is only ever set to true by ReadDeviceValue. After all sixteen reads it
            // is true if any single value fell outside its configured range; out-of-range values
            // are still stored.
            bool isDataError = false;
            result.DeviceCapacity = ReadDeviceValue("DeviceCapacity", ref isDataError);
            result.InputVoltage = ReadDeviceValue("InputVoltage", ref isDataError);
            result.PowerType = ReadDeviceValue("PowerType", ref isDataError);
            result.DeviceMotorId = ReadDeviceValue("DeviceMotorId", ref isDataError);
            // The device holds the serial number as an integer, so SjNo is its decimal text until
            // a catalogue match replaces it below.
            result.SjNo = ReadDeviceValue("SjNumber", ref isDataError).ToString();
            result.MotorNo = ReadDeviceValue("MotorType", ref isDataError);
            result.EncoderNo = ReadDeviceValue("EncoderType", ref isDataError);
            result.EncoderResolution = ReadDeviceValue("EncoderResolution", ref isDataError);
            result.ScaleResolution = ReadDeviceValue("ScaleResolution", ref isDataError);
            result.ScalePitch = ReadDeviceValue("ScalePitch", ref isDataError);
            result.PulsePerScalePitch = ReadDeviceValue("ScalePitchPerPulse", ref isDataError);
            result.ScaleSetRadius = ReadDeviceValue("ScaleSetRadius", ref isDataError);
            result.EncoderInputDirection = ReadDeviceValue("EncoderInputDirection", ref isDataError);
            result.MotorMaxSpeed = ReadDeviceValue("MotorMaxSpeed", ref isDataError);
            result.MagneticPoleSensorType = ReadDeviceValue("MagneticPoleSensorType", ref isDataError);
            result.MagneticPoleSensorOffset = ReadDeviceValue("MagneticPoleSensorOffset", ref isDataError);

            bool isDeviceAccessPermitMode;
            // This first search also requires MotorNo and DeviceId to match.
            var motors = SearchMotor(result.SjNo, result.DeviceMotorId, result.MotorNo, out isDeviceAccessPermitMode);
            if (motors.Count <= 0)
            {
                // When that finds nothing, the three-argument search relaxes to the serial number
                // alone and then to the device ID alone. The access-permit flag comes from
                // whichever search ran last.
                motors = SearchMotor(result.SjNo, result.DeviceMotorId, out isDeviceAccessPermitMode);
            }

            result.IsDeviceAccessPermitMode = isDeviceAccessPermitMode;

            // With several matches, the first catalogue entry supplies the serial number.
            if (0 < motors.Count)
            {
                // 機器SjNoだと実機通信中はエラーになるため「SJ718RV-15H1X6CVL08A073」のような正式なSjNoにする。
                result.SjNo = motors[0].SjNo;
            }

            // The flag reports range problems only; an unmatched motor is visible through the
            // unchanged SjNo instead.
            result.IsDataError = isDataError;

            return result;
        }

        /// <summary>
        /// Reads only capacity, input voltage and power type. Any failure, at open or during a
        /// read, returns null instead of throwing, so callers must treat null as an unreadable
        /// device.
        /// </summary>
        public DeviceMotorSetting ReadDeviceMotorSettingCapa_Voltage(int deviceId)
        {
            try
            {
                usb_.Open();
            }
            catch (Usb.UsbException)
            {
                // ポップアップが表示されプログラムが止まったままになるのを防ぐため、エラーポップアップの表示は行わない
                return null;
            }

            DeviceMotorSetting result = new DeviceMotorSetting();

            bool isDataError = false;

            // ReadDeviceValue throws ServiceException for an unknown name or a USB error, and
            // NotSupportedException for an unknown device type. The bare catch turns all of these
            // into null.
            try
            {
                result.DeviceCapacity = ReadDeviceValue("DeviceCapacity", ref isDataError);
                result.InputVoltage = ReadDeviceValue("InputVoltage", ref isDataError);
                result.PowerType = ReadDeviceValue("PowerType", ref isDataError);

            }
            catch
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Reads the motor type name from the address and byte size in selectDataSet. Only the USB
        /// open can throw. Failures in address parsing or the read are written to the console and
        /// yield an empty string, which SelectDevice treats as no stored name.
        /// </summary>
        private string ReadMotorTypeName()
        {
            // Usbデバイス開く
            try
            {
                usb_.Open();
            }
            catch (Usb.UsbException e)
            {
                throw new ServiceException(
                    new ConnectionException(e, "commonUsbReadError"),
                    "commonUsbReadError");
            }

            // 常時3 特殊モータ以外の機器はデータをクリアするため
            ZalroRo.Application.Usb.Usb.DeviceTypes deviceType = ZalroRo.Application.Usb.Usb.DeviceTypes.Constant;
            int deviceNumber = 0;
            // The buffer size comes from the read size configured in selectDataSet, independent of
            // the write size.
            int size = selectDataSet.motorType.ReadDeviceSize;
            byte[] data = new byte[size];
            string jdata = "";

            // 機器情報の分割と文字列化
            try
            {
                ZalroRo.Application.Usb.Usb.SplitDeviceCode(selectDataSet.motorType.ReadDeviceAddress, out deviceType, out deviceNumber);
                data = usb_.ReadByteData(deviceType, deviceNumber, size);
                // Zero bytes are removed wherever they occur before ASCII decoding. Bytes 'A',
                // 'B', 0, 'C', 0 give "ABC", and an all-zero buffer gives an empty string.
                jdata = Encoding.ASCII.GetString(data.Where(b => b != 0).ToArray());
            }
            catch (Exception e)
            {
                // The exception is not rethrown; jdata stays empty.
                Console.WriteLine(e.Message);
            }

            return jdata;
        }

        /// <summary>
        /// Usbデバイスにモータ情報を書き込む
        /// </summary>
        /// <param name="deviceId">デバイスID</param>
        /// <param name="deviceData">デバイスモータ情報</param>

        void IDeviceConnectService.WriteDeviceMotorSetting(int deviceId, DeviceMotorSetting deviceData)
        {
            // Opens the shared usb_ connection; a failure becomes ServiceException with
            // commonUsbWriteError.
            try
            {
                usb_.Open();
            }
            catch (Usb.UsbException e)
            {
                throw new ServiceException(e, "commonUsbWriteError");
            }

            // MotorType is always written first. When MotorNo is 19999, the encoder and
            // pole-sensor values below are not written to the device.
            WriteDeviceValue("MotorType", deviceData.MotorNo);
            if (deviceData.MotorNo != 19999)
            {
                // Each write goes through WriteDeviceValue, which skips a value outside its
                // configured range without an error. A call can therefore succeed while leaving
                // some device values unchanged.
                WriteDeviceValue("EncoderType", deviceData.EncoderNo);
                WriteDeviceValue("EncoderResolution", deviceData.EncoderResolution);
                WriteDeviceValue("ScaleResolution", deviceData.ScaleResolution);
                WriteDeviceValue("ScalePitch", deviceData.ScalePitch);
                WriteDeviceValue("ScalePitchPerPulse", deviceData.PulsePerScalePitch);
                WriteDeviceValue("ScaleSetRadius", deviceData.ScaleSetRadius);
                WriteDeviceValue("EncoderInputDirection", deviceData.EncoderInputDirection);
                WriteDeviceValue("MagneticPoleSensorType", deviceData.MagneticPoleSensorType);
                WriteDeviceValue("MagneticPoleSensorOffset", deviceData.MagneticPoleSensorOffset);
            }
        }

        /// <summary>
        /// Usbデバイスにモータモデル文字列を書き込む
        /// </summary>
        /// <param name="motorType">モータ文字列</param>

        public bool WriteMotorTypeName(string motorType)
        {
            // Usbデバイス開く
            try
            {
                // Same open behaviour as WriteDeviceMotorSetting: an open failure throws rather
                // than returning false.
                usb_.Open();
            }
            catch (Usb.UsbException e)
            {
                throw new ServiceException(e, "commonUsbWriteError");
            }

            // 常時1 特殊モータの機器に書き込む
            ZalroRo.Application.Usb.Usb.DeviceTypes deviceType = ZalroRo.Application.Usb.Usb.DeviceTypes.Writable;
            int deviceNumber = 0;
            int size = selectDataSet.motorType.WriteDeviceSize;
            byte[] data = new byte[size];

            // 機器情報の分割と文字列化
            try
            {
                // Returns false without writing when the write address is missing or the size is
                // not positive. Otherwise a motorType whose translation matches the unsetup or
                // special-motor caption is written as all zero bytes, which ReadMotorTypeName
                // reads back as an empty name. Any other text is space-padded.
                if (selectDataSet.motorType == null ||
                    string.IsNullOrEmpty(selectDataSet.motorType.WriteDeviceAddress) ||
                    selectDataSet.motorType.WriteDeviceSize <= 0)
                {
                    // 引数設定が想定外の場合、書込みを止める
                    return false;
                }

                // 特殊モータ、書込対象モータなし
                if (LanguageXmlSettings.getTranslatedValue(motorType) == LanguageXmlSettings.getValue("settings.xxmti_series_unsetup") ||
                LanguageXmlSettings.getTranslatedValue(motorType) == LanguageXmlSettings.getValue("settings.xxmti_series_specialmotor"))
                {
                    // ゼロ埋め
                    data = Enumerable.Repeat((byte)0, data.Length).ToArray();
                }
                else
                {
                    // 半角スペース
                    data = Enumerable.Repeat((byte)' ', data.Length).ToArray();
                    // モータの型式名の書込み
                    string[] names = motorType.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    // Only the first line of motorType, up to the first CR LF, is written.
                    // Characters outside ASCII become '?' under Encoding.ASCII.
                    byte[] Names = System.Text.Encoding.ASCII.GetBytes(names[0]);
                    int length = Names.Length;
                    // Names longer than the buffer are cut to fit, and shorter ones leave the rest
                    // as spaces. With a size of 8, "AB" is sent as "AB" plus six spaces, and
                    // "ABCDEFGHIJ" as "ABCDEFGH".
                    if (Names.Length > data.Length)
                    {
                        length = data.Length;
                    }

                    Array.Copy(Names, data, length);
                }

                // The address is parsed after the buffer is built. A parse failure lands in the
                // catch and returns false with nothing written.
                ZalroRo.Application.Usb.Usb.SplitDeviceCode(selectDataSet.motorType.WriteDeviceAddress, out deviceType, out deviceNumber);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }

            // The write itself is outside the try, so a USB error here propagates to the caller
            // instead of returning false.
            usb_.WriteByteData(deviceType, deviceNumber, size, data);
            return true;
        }

        /// <summary>
        /// 機器配線、機器作動確認画面で利用する機器情報を初期値を生成する
        /// すべての候補、当てはまる場合のみ初期値が入る
        /// </summary>
        /// <param name="device">機器から読込んだ機器情報</param>
        /// <returns>機器選択情報</returns>
        DeviceSelection IDeviceConnectService.SelectDevice(DeviceMotorSetting device, bool isSpecialMotorMode)
        {
            // Rebuilds the selection tree from values read off the device. Each failing stage sets
            // Result and still fills as much of the tree as its fallback allows, so the caller
            // gets partially populated lists. Any exception in the body, including a USB open
            // failure inside ReadMotorTypeName, is caught at the end and reported as
            // DriverMotorNotFound.
            DeviceSelection selection = new DeviceSelection();

            try
            {
                bool isDeviceAccessPermitMode;
                // 機器の情報から，モータリストを取得
                List<ServoMotor> motors = SearchMotor(device.SjNo, device.DeviceMotorId, out isDeviceAccessPermitMode);
                // The three-argument SearchMotor tries the serial number in two modes and then
                // DeviceMotorId. An empty list means all three stages failed.
                if (motors.Count == 0)
                {
                    // モーターが見つからないのでエラー
                    selection.Result = SelectDeviceResult.DriverMotorNotFound;
                    return selection;
                }

                //ドライバを検索
                ServoDriver driver = SearchDriver(motors, device.MainPowerType, device.InputPowerType, device.InputVoltage, device.DeviceCapacity);
                // The driver must be one that these motors refer to, and must match main power
                // type, input power type, input voltage and capacity.
                if (driver == null)
                {
                    // ドライバーが見つからないので再検索
                    selection.Result = SelectDeviceResult.DriverNotFound;
                    // The fallback retries with fewer criteria and fills the driver part of the
                    // tree. Result stays DriverNotFound however far the fallback gets.
                    SelectDeviceForDriverNotFound(motors, device, selection);
                    return selection;
                }

                // Fills the driver lists down to main power and sets SelectedDriver. The returned
                // main power seeds the motor lists.
                DriverMainPower selectedDriverMainPower = ServoDriverToDeviceSelection(driver, selection);

                // A stored name selects the motor by pattern below; an empty name falls back to
                // matching MotorNo.
                string motorType = ReadMotorTypeName();

                // スペースが見つかれば切り捨て
                int spaceIndex = motorType.IndexOf(' ');
                // Keeps the text before the first space: "AB12 X" becomes "AB12".
                motorType = spaceIndex > -1 ? motorType.Substring(0, spaceIndex) : motorType;
                ServoMotor selectedMotor = null;
                // 特殊モータの場合は、特殊モータかどうかの切り分けをモータ形式名で行う
                if (!string.IsNullOrEmpty(motorType))
                {
                    selectedMotor = motors.Find(motor =>
                    {
                        // MotorType may contain '*' as a wildcard. Regex.Escape turns it into \*,
                        // which is replaced by .*, and the pattern is anchored at both ends.
                        // MotorType "AB*C" gives ^AB.*C$, which matches "ABXYZC" but not "ABX".
                        // Other regex characters in MotorType are matched literally.
                        string pattern = "^" + Regex.Escape(motor.MotorType).Replace(@"\*", ".*") + "$";
                        return (motor.DriverKey == driver.DriverKey) && (Regex.IsMatch(motorType, pattern));
                    });
                }
                //　通常のドライバの場合は、パワドラ機能種別で切り分ける
                else
                {
                    selectedMotor = motors.Find(motor =>
                    {
                        // Without a stored name, the motor must share the driver's key and carry
                        // the MotorNo read from the device.
                        return (motor.DriverKey == driver.DriverKey) && (motor.MotorNo == device.MotorNo);
                    });

                }

                if (selectedMotor == null)
                {
                    // モーターが見つからないため再検索
                    selection.Result = SelectDeviceResult.MotorNotFound;
                    // Takes the first motor in the list under this driver and fills only the motor
                    // classification level.
                    SelectDeviceForMotorNotFound(motors, driver, selectedDriverMainPower, selection);
                    return selection;
                }

                // A special motor relaxes the encoder searches: encoder keys are not compared, and
                // the first entry of a list is accepted.
                bool isSpecialMotor = isSpecialMotorMode || selectedMotor.MotorNo == 19999;

                // encoder1List holds every Encoder1 row of the selected motor, and all encoder
                // searches below work inside it.
                List<Encoder1> encoder1List = SearchEncoder1(selectedMotor);
                if (encoder1List.Count == 0)
                {
                    // エンコーダが設定されていないので、エンコーダ解像度以外をセレクト
                    selection.Result = SelectDeviceResult.Encoder1NotFound;
                    SelectDeviceForEncoderNotFound(driver, selectedMotor, selectedDriverMainPower, isSpecialMotor, selection);
                    return selection;
                }

                bool isSelectedNg = false;

                // Looks for the Encoder2 whose number equals the device's EncoderNo. For an
                // ordinary motor, its key must also appear among this motor's Encoder1 rows.
                Encoder2 encoder2 = SearchEncoder2(encoder1List, device.EncoderNo, isSpecialMotor);

                if (encoder2 == null)
                {
                    encoder2 = SearchEncoder2(encoder1List, isSpecialMotor);                 // 種別番号無しで絞り込み
                    // A fallback encoder is accepted as OK only when the device holds a model
                    // name. Without one, the result stays Encoder2NotFound.
                    if (string.IsNullOrEmpty(motorType))			// モータ形式名の情報なしを判断
                    {
                        selection.Result = SelectDeviceResult.Encoder2NotFound;             // エラー(前回の機器から切替)
                        isSelectedNg = true;
                    }

                    if (encoder2 == null)
                    {
                        // 一致するエンコーダがないので、機器選択をやり直し
                        SelectDeviceForEncoderNotFound(driver, selectedMotor, selectedDriverMainPower, isSpecialMotor, selection);
                        // Both encoder lookups failed, so only the motor levels and the
                        // encoder-less lists are filled.
                        return selection;
                    }
                }

                Encoder1 encoder1 = null;

                if (!isSelectedNg)
                {
                    // Requires encoder2's key and the device's resolution. A row with no
                    // resolution matches any value.
                    encoder1 = SearchEncoder1(encoder1List, encoder2.EncoderKey, device.EncoderResolution, isSpecialMotor);
                    if (encoder1 == null)
                    {
                        if (!string.IsNullOrEmpty(motorType))
                        {                                                                   // モータ形式名情報あり
                            // With a stored name, a second try drops the resolution and matches on
                            // key alone, or takes the first row for a special motor.
                            encoder1 = SearchEncoder1(encoder1List, encoder2.EncoderKey, isSpecialMotor);
                        }

                        if (encoder1 == null)
                        {
                            // 一致するエンコーダがないので、機器選択をやり直し
                            selection.Result = SelectDeviceResult.Encoder1NotFound;
                            isSelectedNg = true;
                        }
                    }
                }

                MagneticPoleSensor magneticPoleSensor = null;
                if (!string.IsNullOrEmpty(motorType))
                {                                                                       // モータ形式名情報あり
                    // When a model name is present, encoder1 is used here. If it stayed null
                    // because isSelectedNg was already set, this throws, and the outer catch
                    // reports DriverMotorNotFound.
                    magneticPoleSensor = SearchMagneticPoleSensor(encoder1.MagneticPoleSensorKey);  // 種別取得
                }
                else
                {
                    // Without a stored name, the sensor is looked up by the type number read from
                    // the device; an unknown number leaves it null.
                    magneticPoleSensor = SearchMagneticPoleSensor(device.MagneticPoleSensorType);   // 情報取得
                }
                // Fills the encoder, direction and pole-sensor lists; the checks below inspect
                // what it selected.
                ServoMotorToDeviceSelection(driver, selectedMotor, isSpecialMotor,
                        encoder1, encoder2, device.EncoderInputDirection, magneticPoleSensor, selectedDriverMainPower, selection);

                // A null direction list means the motor model level was not selected and
                // ServoMotorToDeviceSelection returned early. A non-empty list without a selection
                // means the stored direction is not a P066 candidate.
                if (selection.EncoderInputDirectionList == null ||
                    (0 < selection.EncoderInputDirectionList.Count && selection.SelectedEncoderInputDirection == null))
                {
                    // エンコーダの入力方向がないので、機器選択をやり直し
                    selection.Result = SelectDeviceResult.Encoder1NotFound;
                    isSelectedNg = true;
                }

                // This check runs last, so PoleSensorNotFound overrides any earlier result code
                // set in this method.
                if (selection.PoleSensorList == null ||
                    (0 < selection.PoleSensorList.Count && selection.SelectedPoleSensor == null))
                {
                    // モータの着磁センサがないので、機器選択をやり直し
                    selection.Result = SelectDeviceResult.PoleSensorNotFound;
                    isSelectedNg = true;
                }
                if (!isSelectedNg)
                {
                    // Success is set only when no stage recorded a problem; otherwise the last
                    // problem's code stands.
                    selection.Result = SelectDeviceResult.Success;                 // 正常終了
                }
                return selection;
            }
            catch (Exception e)
            {
                // The exception is printed and mapped to DriverMotorNotFound. The partially filled
                // selection is returned as it stands.
                Console.WriteLine(e.Message);
                selection.Result = SelectDeviceResult.DriverMotorNotFound;
                return selection;
            }
        }

        /// <summary>
        /// 機器接続設定から読み込んだ情報をコンボボックスのデータとして設定する(リベルSRの機能で使用)
        /// </summary>
        /// <param name="settings">機器接続設定から読み込んだ情報</param>
        /// <returns>機器選択情報</returns>
        DeviceSelection IDeviceConnectService.SelectDevice(IList<string> settings, bool isSpecialMotorMode)
        {
            // Rebuilds the selection tree from a saved settings list instead of the device.
            // Positions used: 0–3 are the driver keys and version, 4 the capacity caption, 5 the
            // input caption, 6 the main power key, 7 the motor number, 8 the classification, 9 the
            // serial number, 11 the encoder type, 12 the resolution, 13 the direction and 19 the
            // sensor type. A list too short for an index reached throws. This overload has no
            // catch, so exceptions reach the caller.
            DeviceSelection selection = new DeviceSelection();

            string driverSeriesKey = settings[0];
            string driverSubSeriesKey = settings[1];
            string driverFunctionKey = settings[2];
            string driverVersion = settings[3];
            string inputCaption = settings[5];
            string capacityCaption = settings[4];
            string mainPowerTypeKey = settings[6];

            // Exact match on every key; a null or empty version in settings matches any driver
            // version.
            ServoDriver driver = SearchDriver(driverSeriesKey, driverSubSeriesKey, driverFunctionKey, driverVersion, inputCaption, capacityCaption, mainPowerTypeKey);
            if (driver == null)
            {
                selection.Result = SelectDeviceResult.DriverNotFound;    // ドライバが見つからないので再検索
                // The fallback relaxes from the captions through function, sub-series and series
                // in turn.
                SelectDeviceForDriverNotFound(driverSeriesKey, driverSubSeriesKey, driverFunctionKey, driverVersion, inputCaption, capacityCaption, selection);
                return selection;
            }

            DriverMainPower selectedDriverMainPower = ServoDriverToDeviceSelection(driver, selection);


            string driverKey = driver.DriverKey;
            string sjNo = settings[9];
            string motorNo = settings[7];
            string motorClassification = settings[8];
            // Requires the driver key, a serial number accepted by ContainsSjNo, the motor number
            // as text and the classification key. MotorNo is compared through ToString, so "007"
            // never matches 7.
            ServoMotor motor = SearchMotor(driverKey, sjNo, motorNo, motorClassification);
            if (motor == null)
            {
                selection.Result = SelectDeviceResult.MotorNotFound;    // モータが見つからないので再検索
                // Retries without the classification, then without the motor number, then with the
                // driver key alone.
                SelectDeviceForMotorNotFound(selectedDriverMainPower, driverKey, sjNo, motorNo, selection);
                return selection;
            }

            // MotorNo 19999 forces special-motor handling even when the flag is false.
            bool isSpecialMotor = isSpecialMotorMode || motor.MotorNo == 19999;

            List<Encoder1> encoder1List = SearchEncoder1(motor);
            if (encoder1List.Count == 0)
            {
                selection.Result = SelectDeviceResult.Encoder1NotFound;    // エンコーダが設定されていないので、エンコーダ解像度以外をセレクト
                SelectDeviceForEncoderNotFound(driver, motor, selectedDriverMainPower, isSpecialMotor, selection);
                return selection;
            }

            bool isSelectedNg = false;
            int encoderType;
            // An unparsable entry leaves encoderType at 0, which is then searched like any other
            // number.
            int.TryParse(settings[11], out encoderType);
            Encoder2 encoder2 = SearchEncoder2(encoder1List, encoderType, isSpecialMotor);
            if (encoder2 == null)
            {
                selection.Result = SelectDeviceResult.Encoder2NotFound; // エラー(前回の機器から切替)
                isSelectedNg = true;
                // In this overload, a fallback encoder always leaves the result Encoder2NotFound
                // and skips resolution matching.
                encoder2 = SearchEncoder2(encoder1List, isSpecialMotor);      // 種別番号無しで絞り込み
                if (encoder2 == null)
                {
                    // 一致するエンコーダがないので、機器選択をやり直し
                    SelectDeviceForEncoderNotFound(driver, motor, selectedDriverMainPower, isSpecialMotor, selection);
                    return selection;
                }
            }

            Encoder1 encoder1 = null;
            if (!isSelectedNg)
            {
                int resolution;
                // An unparsable resolution also becomes 0. Rows with no resolution still match it.
                int.TryParse(settings[12], out resolution);
                encoder1 = SearchEncoder1(encoder1List, encoder2.EncoderKey, resolution, isSpecialMotor);
                if (encoder1 == null)
                {
                    selection.Result = SelectDeviceResult.Encoder1NotFound;    // 一致するエンコーダがないので、機器選択をやり直し
                    isSelectedNg = true;
                }
            }

            MagneticPoleSensor magneticPoleSensor = null;
            int magneticPoleSensorType;
            // An unparsable sensor entry counts as no stored type; the P068 default is then
            // applied after the tree is filled.
            bool hasMagnetic = int.TryParse(settings[19], out magneticPoleSensorType);
            if (hasMagnetic)
            {
                magneticPoleSensor = SearchMagneticPoleSensor(magneticPoleSensorType);
            }

            int? direction = default(int?);
            int tmpDirection;
            // An unparsable direction stays null, so EnumEncoderInputDirection selects the P066
            // default value instead.
            if (int.TryParse(settings[13], out tmpDirection))
            {
                direction = tmpDirection;
            }

            // The flow matches the device overload from here, apart from the sensor default and
            // the checks that follow.
            ServoMotorToDeviceSelection(driver, motor, isSpecialMotor,
                encoder1, encoder2, direction, magneticPoleSensor, selectedDriverMainPower, selection);
            // Without a sensor type the P068 default is selected, as P066 is for a missing direction.
            if (!hasMagnetic && encoder1 != null)
            {
                IPoleSensor defaultSensor;
                // No sensor is preselected, so defaultSensor is the catalogue sensor whose type
                // equals P068, or null if none.
                EnumPoleSensor(driver.DriverSeriesKey, driver.DriverFunctionKey, motor.MotorClassificationKey, motor.MotorKey, encoder1.EncoderKey, null, out defaultSensor);
                selection.SelectedPoleSensor = defaultSensor;
            }


            // A non-empty candidate list without a selection marks the direction stage as failed.
            if (0 < selection.EncoderInputDirectionList.Count &&
                selection.SelectedEncoderInputDirection == null)
            {
                selection.Result = SelectDeviceResult.Encoder1NotFound;    // エンコーダの指定がないので、機器選択をやり直し
                isSelectedNg = true;
            }

            // Checked after the direction, so PoleSensorNotFound wins when both fail.
            if (0 < selection.PoleSensorList.Count &&
                selection.SelectedPoleSensor == null)
            {
                selection.Result = SelectDeviceResult.PoleSensorNotFound;    // モータの指定がないので、機器選択をやり直し
                isSelectedNg = true;
            }
            if (!isSelectedNg)
            {
                selection.Result = SelectDeviceResult.Success;                 // 正常終了
            }
            return selection;
        }

        /// <summary>
        /// インポート
        /// </summary>
        /// <param name="modelId">モデル番号(暗号化前)</param>
        void IDeviceConnectService.ImportDevice(string modelId, string password)
        {
            // Unpacks the model archive into a fixed subfolder of the user's Personal folder,
            // merges it into the Resources folder beside the entry assembly, and deletes the
            // subfolder again. Any leftover from an earlier run is removed first, so its files
            // cannot join the merge.
            string extractApplicationDataDirPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            extractApplicationDataDirPath = Path.Combine(extractApplicationDataDirPath, "ZalroRo");
            DeleteTmpModelData(extractApplicationDataDirPath);

            string importedModelDataDirPath = string.Empty;
            try
            {
                // Any exception while unpacking is logged, the temporary folder is removed, and
                // the error is reported as notIdentifyModelMessage.
                importedModelDataDirPath = DecompressModelData(extractApplicationDataDirPath, modelId, password);
            }
            catch (Exception e)
            {
                Logger.ErrorException(LOG_EVENT_ID, e);
                DeleteTmpModelData(extractApplicationDataDirPath);
                throw new ServiceException(e, "notIdentifyModelMessage");
            }

            var baseDirectoryPath = Path.Combine(GetApplicationDirectioryPath(), "Resources");

            try
            {
                // A model that is already merged is rejected with importedModelIDMessage after
                // cleanup; the first catch below rethrows it unchanged.
                if (ModelMerge.IsMerged(baseDirectoryPath, importedModelDataDirPath))
                {
                    DeleteTmpModelData(extractApplicationDataDirPath);
                    throw new ServiceException("importedModelIDMessage");
                }

                // The merge parameter pairs the two folders with the catalogue file names taken
                // from resourceManager_ paths. The temporary folder is removed only after a
                // successful merge.
                ModelMerge.Merge(this.CreateModelMergeParameter(baseDirectoryPath, importedModelDataDirPath));
                DeleteTmpModelData(extractApplicationDataDirPath);
            }
            catch (ServiceException)
            {
                throw;
            }
            catch (ZalroRoException e)
            {
                // The first two message arguments are cast to int as the process ID and cause ID.
                // They are logged and passed on with the exception's message key.
                int processId = (int)e.MessageArgs[0];
                int causeId = (int)e.MessageArgs[1];

                Logger.Error(LOG_EVENT_ID, "Error process:{0}, cause:{1}", processId, causeId);
                Logger.ErrorException(LOG_EVENT_ID, e);
                DeleteTmpModelData(extractApplicationDataDirPath);
                throw new ServiceException(e, e.MessageKey, processId, causeId);
            }
        }

        /// <summary>
        /// 機器と接続する。
        /// </summary>
        /// <param name="deviceId">デバイスID</param>
        /// <param name="setting">機器モータ設定</param>
        /// <returns>接続機器</returns>
        ConnectingDevice IDeviceConnectService.ConnectDevice(int deviceId, DeviceMotorSetting setting)
        {
            // Each connection gets its own Usb instance, separate from the usb_ field used by the
            // read and write methods.
            var deviceConnection = new CommonConnection(new Usb.Usb());

            var taskScheduler = new ZalroRo.DeviceControlTask.TaskScheduler(deviceConnection);
            // The scheduler is already running when the caller receives the ConnectingDevice.
            taskScheduler.Start();
            return new ConnectingDevice(deviceConnection, taskScheduler, setting);
        }

        /// <summary>
        /// 機器通信を切断して、タスクを停止する
        /// </summary>
        /// <param name="connection">機器通信管理エリア</param>
        void IDeviceConnectService.DisconnectDevice(ConnectingDevice connection)
        {
            var deviceConnection = connection.DeviceConnection;
            var taskScheduler = connection.DeviceControlTaskScheduler;
            // A missing connection or scheduler is treated as an already-disposed connection, so a
            // second disconnect throws InvalidOperationException.
            if (deviceConnection == null || taskScheduler == null)
            {
                throw new InvalidOperationException("Dispose済");
            }

            if (taskScheduler != null)
            {
                // Tasks are stopped before the link is closed, and the ConnectingDevice is
                // disposed last.
                taskScheduler.Stop();
            }

            if (deviceConnection != null)
            {
                deviceConnection.Disconnect();
            }

            connection.Dispose();
        }

        /// <summary>
        /// 機器との接続を切断して、タスクを一時中断する。
        /// </summary>
        /// <param name="connection">機器通信管理エリア</param>
        void IDeviceConnectService.SusppendDevice(ConnectingDevice connection)
        {
            var deviceConnection = connection.DeviceConnection;
            var taskScheduler = connection.DeviceControlTaskScheduler;
            if (deviceConnection == null || taskScheduler == null)
            {
                throw new InvalidOperationException("Dispose済");
            }

            try
            {
                // Tasks are paused before the connection is suspended. If pausing fails, the
                // connection is left untouched and the error is rethrown with its message key.
                taskScheduler.PauseAllTask();
            }
            catch (TaskPausingException e)
            {
                throw new ServiceException(e, e.MessageKey);
            }

            try
            {
                // Device-control errors from the suspend are rethrown with their own message key.
                deviceConnection.Suspend();
            }
            catch (DeviceControls.DeviceControlException e)
            {
                throw new ServiceException(e, e.MessageKey);
            }
        }

        /// <summary>
        /// 機器と接続を再開して、タスクを再開する。
        /// </summary>
        /// <param name="connection">機器通信管理エリア</param>
        void IDeviceConnectService.ResumeDevice(ConnectingDevice connection)
        {
            var deviceConnection = connection.DeviceConnection;
            if (deviceConnection == null)
            {
                throw new InvalidOperationException("Dispose済");
            }

            try
            {
                // Only the connection is resumed. This method does not touch the scheduler's
                // paused tasks.
                deviceConnection.Resume();
            }
            catch (DeviceControls.DeviceControlException e)
            {
                throw new ServiceException(e, e.MessageKey);
            }
        }

        void IDeviceConnectService.ReconnectDevice(List<DeviceStatus> deviceStatusList, List<DeviceStatus> encoderStatusList, List<DeviceStatus> motorStatusList)
        {
            // Packages the three status lists and raises Connected; with no subscribers nothing
            // happens.
            var e = new ConnectedEventArgs();
            e.DeviceStatusList = deviceStatusList;
            e.EncoderStatusList = encoderStatusList;
            e.MotorStatusList = motorStatusList;

            if (Connected != null)
            {
                Connected(this, e);
            }
        }

        /// <summary>
        /// Builds a restart task whose first two arguments both equal the check interval, then runs
        /// it through the private Restart. RestartCondition must be set beforehand, because its
        /// CheckCondition is read on each call.
        /// </summary>
        void IDeviceConnectService.Restart(ConnectingDevice connection)
        {
            var checkCondition = RestartCondition.CheckCondition;
            var period = checkCondition.Interval;
            var restartTask = new RestartTask(period, period, RestartCondition);
            this.Restart(connection, restartTask, checkCondition);
        }

        /// <summary>
        /// Same flow as Restart but with the function-mode condition, which SwitchToMaintenanceMode
        /// shares.
        /// </summary>
        void IDeviceConnectService.SwitchToCommunicationMode(ConnectingDevice connection)
        {
            var checkCondition = SwitchFunctionModeCondition.CheckCondition;
            var period = checkCondition.Interval;
            var restartTask = new SwitchToCommunicationModeTask(period, period, SwitchFunctionModeCondition);
            this.Restart(connection, restartTask, checkCondition);
        }

        /// <summary>
        /// Shares SwitchFunctionModeCondition with SwitchToCommunicationMode; only the task type
        /// differs.
        /// </summary>
        void IDeviceConnectService.SwitchToMaintenanceMode(ConnectingDevice connection)
        {
            var checkCondition = SwitchFunctionModeCondition.CheckCondition;
            var period = checkCondition.Interval;
            var restartTask = new SwitchToMaintenanceModeTask(period, period, SwitchFunctionModeCondition);
            this.Restart(connection, restartTask, checkCondition);
        }

        /// <summary>
        /// Uses the simulation-mode condition, shared with SwitchToDriveSimMode, and passes
        /// maintenance through to the task.
        /// </summary>
        public void SwitchToNormalDriveMode(ConnectingDevice connection, bool maintenance)
        {
            var checkCondition = SwitchSimModeCondition.CheckCondition;
            var period = checkCondition.Interval;
            var restartTask = new SwitchToNormalDriveModeTask(period, period, SwitchSimModeCondition, maintenance);
            this.Restart(connection, restartTask, checkCondition);
        }

        public void SwitchToDriveSimMode(ConnectingDevice connection, bool maintenance)
        {
            var checkCondition = SwitchSimModeCondition.CheckCondition;
            var period = checkCondition.Interval;
            var restartTask = new SwitchToDriveSimModeTask(period, period, SwitchSimModeCondition, maintenance);
            this.Restart(connection, restartTask, checkCondition);
        }

        RestartStatus IDeviceConnectService.ConfirmRestartStatus(ConnectingDevice connection)
        {
            var checker = connection.RestartChecker;
            if (checker == null)
            {
                // A connection with no checker reports Normal, both when no restart ran and when a
                // final status was already collected.
                return RestartStatus.Normal;
            }

            var status = checker.Status;
            // Restarting means still checking. Any final status clears the checker and the restart flag,
            // so the next call returns Normal.
            if (status != RestartStatus.Restarting)
            {
                connection.RestartChecker = null;
                connection.IsExecutedRestart = false;
            }

            return status;
        }

        void IDeviceConnectService.StartRestartCheck(ConnectingDevice connection, RestartCheckCondition checkCondition)
        {
            this.StartRestartCheck(connection, checkCondition);
        }

        #region プライベートメソッド

        /// <summary>
        /// Keeps at most one checker per connection. If one is already set, the call returns and
        /// the existing checker continues with its own condition. A new checker is registered with
        /// the scheduler before it is started.
        /// </summary>
        private void StartRestartCheck(ConnectingDevice connection, RestartCheckCondition checkCondition)
        {
            if (connection.RestartChecker != null)
            {
                return;
            }

            var period = checkCondition.Interval;
            var checker = new RestartCheckTask(period, period, checkCondition);
            connection.RestartChecker = checker;
            connection.DeviceControlTaskScheduler.RegisterTask(checker);
            checker.Start();
        }

        /// <summary>
        /// 設定値ファイルからConfigを読み込む
        /// </summary>
        /// <typeparam name="T">読み込むべきクラス型</typeparam>
        /// <param name="filePath">設定値ファイルのパス</param>
        /// <returns>設定値</returns>
        private T LoadConfigXml<T>(string filePath)
        {
            // Decrypts and unzips the file with MODEL_DATA_KEY into memory, then deserializes it
            // as T. The StreamReader reads UTF-8 and still honours a byte order mark if present.
            // Any failure, such as a missing file or XML that does not fit T, becomes
            // ServiceException with the path as its argument.
            try
            {
                //ファイルのデコード
                byte[] decompressPath = ArchiverUtility.DecompressZipToByte(filePath, MODEL_DATA_KEY);

                var serializer = new XmlSerializer(typeof(T));
                using (var ms = new MemoryStream(decompressPath))
                using (var sr = new StreamReader(ms, new UTF8Encoding(false)))
                {
                    return (T)serializer.Deserialize(sr);
                }
            }
            catch (Exception e)
            {
                throw new ServiceException(e, "commonOpenFileErrorWithFilePath", filePath);
            }
        }

        /// <summary>
        /// デバイスから値を読み込む
        /// </summary>
        /// <param name="parameterName">パラメータ名キー</param>
        /// <param name="isDataError">データエラーかどうかを設定するフラグ</param>
        /// <returns>読み込んだ値</returns>
        private int ReadDeviceValue(string parameterName, ref bool isDataError)
        {
            // addressConfig_ maps the parameter name to a device number, a data type and a range.
            // An unknown name is logged with the name and throws commonUsbReadError.
            var prameter = addressConfig_.GetParameter(parameterName);
            if (prameter == null)
            {
                Logger.Information(LOG_EVENT_ID, "ReadDeviceValue/parameterName={0}", parameterName);
                throw new ServiceException("commonUsbReadError");
            }


            int value = 0;
            try
            {
                // "Long" and "Word" select the USB read width. Any other type throws
                // NotSupportedException, which the catch below does not wrap.
                switch (prameter.DeviceType)
                {
                    case "Long":
                        value = usb_.ReadLongData(prameter.DeviceNo);
                        break;
                    case "Word":
                        value = usb_.ReadWordData(prameter.DeviceNo);
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
            catch (Usb.UsbException e)
            {
                throw new ServiceException(
                    new ConnectionException(e, "commonUsbReadError"),
                    "commonUsbReadError");
            }

            // An out-of-range value only raises the flag and is still returned. The flag is never
            // reset here, so it accumulates across calls.
            if (!prameter.IsInRange(value))
            {
                isDataError = true;
            }

            return value;
        }

        /// <summary>
        /// デバイスに値を書き込む
        /// </summary>
        /// <param name="parameterName">パラメータ名キー</param>
        /// <param name="deviceValue">設定値</param>
        private void WriteDeviceValue(string parameterName, int deviceValue)
        {
            // Unlike ReadDeviceValue, an unknown name throws without logging.
            var prameter = addressConfig_.GetParameter(parameterName);
            if (prameter == null)
            {
                throw new ServiceException("commonUsbWriteError");
            }

            // Values outside the configured range are skipped without an error, so the device
            // keeps its previous value.
            if (prameter.IsInRange(deviceValue))
            {
                try
                {
                    switch (prameter.DeviceType)
                    {
                        case "Long":
                            usb_.WriteLongData(prameter.DeviceNo, deviceValue);
                            break;
                        case "Word":
                            // The Int16 cast keeps the low 16 bits. In the default unchecked
                            // context, 40000 would be sent as -25536 if the range check allowed
                            // it.
                            usb_.WriteWordData(prameter.DeviceNo, (Int16)deviceValue);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                catch (Usb.UsbException e)
                {
                    throw new ServiceException(e, "commonUsbWriteError");
                }
            }
        }

        /// <summary>
        /// SJNo、機器固有IDからモータを検索する
        /// </summary>
        /// <param name="sjNo">SJNo</param>
        /// <param name="deviceMotorId">機器固有ID</param>
        /// <param name="isDeviceAcessable">モータが見つからない場合、機器アクセス許可を返却</param>
        /// <returns>SJNo、機器固有IDから検索したモータのリスト</returns>
        private List<ServoMotor> SearchMotor(string sjNo, int deviceMotorId, out bool isDeviceAcessable)
        {
            // Three stages, each returning as soon as it finds anything: the serial number with
            // CheckSjNo's flag true, then false, then equality of DeviceId. Only reaching the
            // third stage sets the access-permit flag, even if that stage also finds nothing.
            isDeviceAcessable = false;

            var motors = motorConfig_.Motors.FindAll(motor => motor.CheckSjNo(sjNo, true));
            if (motors.Count > 0)
            {
                return motors;
            }

            motors = motorConfig_.Motors.FindAll(motor => motor.CheckSjNo(sjNo, false));
            if (motors.Count > 0)
            {
                return motors;
            }

            motors = motorConfig_.Motors.FindAll(motor => motor.DeviceId == deviceMotorId);
            isDeviceAcessable = true;

            return motors;
        }

        /// <summary>
        /// SJNoとモータNoからモータを検索する
        /// </summary>
        /// <param name="sjNo">SJNo</param>
        /// <param name="deviceMotorId">機器固有ID</param>
        /// <param name="MotorNo">MotorNo</param>
        /// <param name="isDeviceAcessable">モータが見つからない場合、機器アクセス許可を返却</param>
        /// <returns>SJNo、機器固有ID、モータNoから検索したモータのリスト</returns>
        private List<ServoMotor> SearchMotor(string sjNo, int deviceMotorId, int MotorNo, out bool isDeviceAcessable)
        {
            // Matches the serial number as the three-argument overload does, then narrows to the
            // given MotorNo and DeviceId. The flag is true whenever the narrowed list is empty,
            // and that empty list is returned, which makes ReadDeviceMotorSetting retry without
            // MotorNo.
            isDeviceAcessable = false;
            List<ServoMotor> motors;

            motors = motorConfig_.Motors.FindAll(motor => motor.CheckSjNo(sjNo, true));
            if (motors.Count == 0)
            {
                motors = motorConfig_.Motors.FindAll(motor => motor.CheckSjNo(sjNo, false));
            }

            if (motors.Count > 0)
            {
                motors = motors.FindAll(motor => motor.MotorNo == MotorNo && motor.DeviceId == deviceMotorId);

                if (motors.Count > 0)
                {
                    return motors;
                }
            }

            isDeviceAcessable = true;

            return motors;
        }


        /// <summary>
        /// ドライバキー、SjNo、モータNo、モータ商品分類キーからモータを検索する
        /// </summary>
        /// <param name="driverKey">ドライバキー</param>
        /// <param name="sjNo">SJNo</param>
        /// <param name="motorNo">モータNo</param>
        /// <param name="motorClassificationKey">モータ商品分類キー</param>
        /// <returns>ドライバキー、SjNo、モータNo、モータ商品分類キーから検索したモータ</returns>
        private ServoMotor SearchMotor(string driverKey, string sjNo, string motorNo, string motorClassificationKey)
        {
            // First motor matching all four keys, or null.
            return motorConfig_.Motors.Find(motor =>
                motor.DriverKey == driverKey &&
                motor.ContainsSjNo(sjNo) &&
                motor.MotorNo.ToString() == motorNo &&
                motor.MotorClassificationKey == motorClassificationKey);
        }

        /// <summary>
        /// ドライバキー, SjNo、モータNoからモータを検索する
        /// </summary>
        /// <param name="driverKey">ドライバキー</param>
        /// <param name="sjNo">SJNo</param>
        /// <param name="motorNo">モータNo</param>
        /// <returns>ドライバキー、SjNo、モータNoから検索したモータ</returns>
        private ServoMotor SearchMotor(string driverKey, string sjNo, string motorNo)
        {
            // Same search without the classification key; the first motor fallback after a
            // settings-based miss.
            return motorConfig_.Motors.Find(motor =>
                motor.DriverKey == driverKey &&
                motor.ContainsSjNo(sjNo) &&
                motor.MotorNo.ToString() == motorNo);
        }

        /// <summary>
        /// ドライバキー、SjNoから、モータを検索する
        /// </summary>
        /// <param name="driverKey">ドライバキー</param>
        /// <param name="sjNo">SJNo</param>
        /// <returns>ドライバキー、SjNoから検索したモータ</returns>
        private ServoMotor SearchMotor(string driverKey, string sjNo)
        {
            // Second motor fallback: driver key and serial number only.
            return motorConfig_.Motors.Find(motor =>
                motor.DriverKey == driverKey &&
                motor.ContainsSjNo(sjNo));
        }

        /// <summary>
        /// ドライバキーからモータを検索する
        /// </summary>
        /// <param name="driverKey">ドライバキー</param>
        /// <returns>ドライバキーから検索したモータ</returns>
        private ServoMotor SearchMotor(string driverKey)
        {
            // Last motor fallback: the first catalogue motor for the driver key, or null.
            return motorConfig_.Motors.Find(motor =>
                motor.DriverKey == driverKey);
        }

        /// <summary>
        /// ドライバを検索する
        /// </summary>
        /// <param name="driverSeriesKey">ドライバ系列キー</param>
        /// <param name="driverSubSeriesKey">ドライバサブ系列キー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <param name="driverVersion">ドライババージョン</param>
        /// <param name="inputPowerCaption">入力パワーキャプション</param>
        /// <param name="capacityCaption">出力キャパシティーキャプション</param>
        /// <param name="mainPowerTypeKey">主電源キー</param>
        /// <returns>ドライババージョン</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey, string driverVersion, string inputPowerCaption, string capacityCaption, string mainPowerTypeKey)
        {
            // First driver matching series, sub-series, function, both captions and the main power
            // key, with any version accepted when driverVersion is null or empty; null if none.
            return driversConfig_.Drivers.Find(driver =>
            {
                if (driver.DriverSeriesKey == driverSeriesKey &&
                    driver.DriverSubSeriesKey == driverSubSeriesKey &&
                    driver.DriverFunctionKey == driverFunctionKey)
                {
                    if (string.IsNullOrEmpty(driverVersion) || driver.Version == driverVersion)
                    {
                        if (driver.InputPowerCaption == inputPowerCaption && driver.CapacityCaption == capacityCaption)
                        {
                            if (driver.MainPowerTypeKey == mainPowerTypeKey)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            });
        }

        /// <summary>
        /// ドライバを検索する
        /// </summary>
        /// <param name="driverSeriesKey">ドライバ系列キー</param>
        /// <param name="driverSubSeriesKey">ドライバサブ系列キー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <param name="driverVersion">ドライババージョン</param>
        /// <param name="inputPowerCaption">入力パワーキャプション</param>
        /// <param name="capacityCaption">出力キャパシティーキャプション</param>
        /// <returns>ドライババージョン</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey, string driverVersion, string inputPowerCaption, string capacityCaption)
        {
            // Same search without the main power key: the first relaxation tier of the keys-based
            // fallback.
            return driversConfig_.Drivers.Find(driver =>
            {
                if (driver.DriverSeriesKey == driverSeriesKey &&
                    driver.DriverSubSeriesKey == driverSubSeriesKey &&
                    driver.DriverFunctionKey == driverFunctionKey)
                {
                    if (string.IsNullOrEmpty(driverVersion) || driver.Version == driverVersion)
                    {
                        if (driver.InputPowerCaption == inputPowerCaption && driver.CapacityCaption == capacityCaption)
                        {
                            return true;
                        }
                    }
                }

                return false;
            });
        }

        /// <summary>
        /// ドライバを検索する
        /// </summary>
        /// <param name="driverSeriesKey">ドライバ系列キー</param>
        /// <param name="driverSubSeriesKey">ドライバサブ系列キー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <param name="driverVersion">ドライババージョン</param>
        /// <param name="inputPowerCaption">入力パワーキャプション</param>
        /// <returns>ドライババージョン</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey, string driverVersion, string inputPowerCaption)
        {
            // Also drops the capacity caption.
            return driversConfig_.Drivers.Find(driver =>
            {
                if (driver.DriverSeriesKey == driverSeriesKey &&
                    driver.DriverSubSeriesKey == driverSubSeriesKey &&
                    driver.DriverFunctionKey == driverFunctionKey)
                {
                    if (string.IsNullOrEmpty(driverVersion) || driver.Version == driverVersion)
                    {
                        if (driver.InputPowerCaption == inputPowerCaption)
                        {
                            return true;
                        }
                    }
                }

                return false;
            });
        }

        /// <summary>
        /// ドライバを検索する
        /// </summary>
        /// <param name="driverSeriesKey">ドライバ系列キー</param>
        /// <param name="driverSubSeriesKey">ドライバサブ系列キー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <param name="driverVersion">ドライババージョン</param>
        /// <returns>ドライババージョン</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey, string driverVersion)
        {
            // Drops both captions; the version is still checked unless it is empty.
            return driversConfig_.Drivers.Find(driver =>
                driver.DriverSeriesKey == driverSeriesKey &&
                driver.DriverSubSeriesKey == driverSubSeriesKey &&
                driver.DriverFunctionKey == driverFunctionKey &&
                (string.IsNullOrEmpty(driverVersion) || driver.Version == driverVersion));
        }

        /// <summary>
        /// ドライバを検索する
        /// </summary>
        /// <param name="driverSeriesKey">ドライバ系列キー</param>
        /// <param name="driverSubSeriesKey">ドライバサブ系列キー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <returns>ドライババージョン</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey)
        {
            // Ignores the version as well.
            return driversConfig_.Drivers.Find(driver =>
                driver.DriverSeriesKey == driverSeriesKey &&
                driver.DriverSubSeriesKey == driverSubSeriesKey &&
                driver.DriverFunctionKey == driverFunctionKey);
        }

        /// <summary>
        /// ドライバを検索する
        /// </summary>
        /// <param name="driverSeriesKey">ドライバ系列キー</param>
        /// <param name="driverSubSeriesKey">ドライバサブ系列キー</param>
        /// <returns>ドライババージョン</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey)
        {
            // Series and sub-series only.
            return driversConfig_.Drivers.Find(driver =>
                driver.DriverSeriesKey == driverSeriesKey &&
                driver.DriverSubSeriesKey == driverSubSeriesKey);
        }

        /// <summary>
        /// ドライバを検索する
        /// </summary>
        /// <param name="driverSeriesKey">ドライバ系列キー</param>
        /// <returns>ドライババージョン</returns>
        private ServoDriver SearchDriver(string driverSeriesKey)
        {
            // Series only, the loosest tier.
            return driversConfig_.Drivers.Find(driver =>
                driver.DriverSeriesKey == driverSeriesKey);
        }

        /// <summary>
        /// ドライバを検索する
        /// </summary>
        /// <param name="motors">モータリスト</param>
        /// <param name="mainPowerType">主電源の種類</param>
        /// <param name="inputPowerType">入力電源の種類</param>
        /// <param name="inputVoltage">入力電源の電圧(電圧/機器ID)</param>
        /// <param name="capacity">出力容量</param>
        /// <returns>ドライババージョン</returns>
        private ServoDriver SearchDriver(List<ServoMotor> motors, int mainPowerType, int inputPowerType, int inputVoltage, int capacity)
        {
            // Candidates are limited to drivers that some motor in the list refers to, and the
            // four values must all equal the device readings.
            HashSet<string> driverKeys = CreateDriverKeyHashSet(motors);

            return driversConfig_.Drivers.Find(driver =>
                (driver.MainPowerType == mainPowerType &&
                driver.Capacity == capacity &&
                driver.InputPowerType == inputPowerType &&
                driver.InputPowerValue == inputVoltage &&
                driverKeys.Contains(driver.DriverKey))
            );
        }

        /// <summary>
        /// ドライバを検索する
        /// </summary>
        /// <param name="motors">モータリスト</param>
        /// <param name="inputPowerType">入力電源の種類</param>
        /// <param name="inputVoltage">入力電源の電圧(電圧/機器ID)</param>
        /// <param name="capacity">出力容量</param>
        /// <returns>ドライババージョン</returns>
        private ServoDriver SearchDriver(List<ServoMotor> motors, int inputPowerType, int inputVoltage, int capacity)
        {
            // Drops the main power type; the first fallback when the full device match fails.
            HashSet<string> driverKeys = CreateDriverKeyHashSet(motors);

            return driversConfig_.Drivers.Find(driver =>
                driver.Capacity == capacity &&
                driver.InputPowerType == inputPowerType &&
                driver.InputPowerValue == inputVoltage &&
                driverKeys.Contains(driver.DriverKey)
            );
        }

        /// <summary>
        /// ドライバを検索する
        /// </summary>
        /// <param name="motors">モータリスト</param>
        /// <param name="inputPowerType">入力電源の種類</param>
        /// <param name="inputVoltage">入力電源の電圧(電圧/機器ID)</param>
        /// <returns>ドライババージョン</returns>
        private ServoDriver SearchDriver(List<ServoMotor> motors, int inputPowerType, int inputVoltage)
        {
            // Drops capacity too.
            HashSet<string> driverKeys = CreateDriverKeyHashSet(motors);

            return driversConfig_.Drivers.Find(driver =>
                driver.InputPowerType == inputPowerType &&
                driver.InputPowerValue == inputVoltage &&
                driverKeys.Contains(driver.DriverKey)
            );
        }

        /// <summary>
        /// ドライバを検索する
        /// </summary>
        /// <param name="motors">モータリスト</param>
        /// <returns>ドライババージョン</returns>
        private ServoDriver SearchDriver(List<ServoMotor> motors)
        {
            // Any driver referred to by the motors; the first in catalogue order wins.
            HashSet<string> driverKeys = CreateDriverKeyHashSet(motors);

            return driversConfig_.Drivers.Find(driver =>
                driverKeys.Contains(driver.DriverKey)
            );
        }

        /// <summary>
        /// Distinct DriverKey values of the motors. An empty motor list gives an empty set, and
        /// every driver search built on it then returns null.
        /// </summary>
        private static HashSet<string> CreateDriverKeyHashSet(List<ServoMotor> motors)
        {
            HashSet<string> driverKeys = new HashSet<string>();
            motors.ForEach(motor =>
            {
                if (!driverKeys.Contains(motor.DriverKey))
                {
                    driverKeys.Add(motor.DriverKey);
                }
            });
            return driverKeys;
        }

        /// <summary>
        /// モータ一致のエンコーダ１設定を列挙する
        /// </summary>
        /// <param name="motor">モータ設定</param>
        /// <param name="resolution">一致させたいエンコーダ解像度</param>
        /// <returns>監視対象</returns>
        private List<Encoder1> SearchEncoder1(ServoMotor motor, int resolution)
        {
            // Encoder1 rows of the motor whose resolution equals the given one; a row with no
            // resolution matches every value.
            return encoder1Config_.Encoders.FindAll(encoder =>
            {
                if (encoder.MotorKey == motor.MotorKey)
                {
                    if (encoder.EncoderResolution != null)
                    {
                        return encoder.EncoderResolution == resolution;
                    }

                    return true;
                }

                return false;
            });
        }

        /// <summary>
        /// モータ一致のエンコーダ１設定を列挙する
        /// </summary>
        /// <param name="motor">モータ設定</param>
        /// <returns>監視対象</returns>
        private List<Encoder1> SearchEncoder1(ServoMotor motor)
        {
            return encoder1Config_.Encoders.FindAll(encoder =>
                encoder.MotorKey == motor.MotorKey);
        }

        /// <summary>
        /// Encoder1 rows whose key appears among encoder2List, whose sensor key appears among
        /// sensorList, and whose resolution is unset or equals the device's.
        /// </summary>
        private List<Encoder1> SearchEncoder1(DeviceMotorSetting device, List<Encoder2> encoder2List, List<MagneticPoleSensor> sensorList)
        {
            HashSet<string> encKeySet = new HashSet<string>();
            encoder2List.ForEach(encoder2 =>
            {
                if (!encKeySet.Contains(encoder2.EncoderKey))
                {
                    encKeySet.Add(encoder2.EncoderKey);
                }
            });

            HashSet<string> poleKeySet = new HashSet<string>();
            sensorList.ForEach(sensor =>
            {
                if (!poleKeySet.Contains(sensor.MagneticPoleSensorKey))
                {
                    poleKeySet.Add(sensor.MagneticPoleSensorKey);
                }
            });

            return encoder1Config_.Encoders.FindAll(encoder1 =>
                (encoder1.EncoderResolution == null || encoder1.EncoderResolution == device.EncoderResolution) &&
                encKeySet.Contains(encoder1.EncoderKey) &&
                poleKeySet.Contains(encoder1.MagneticPoleSensorKey));
        }

        /// <summary>
        /// モータ一致のエンコーダ１設定から、一致のエンコーダ解像度設定を検索する
        /// </summary>
        /// <param name="encoder1List">一致のエンコーダ１設定リスト</param>
        /// <param name="encoderKey">エンコーダ1のキー</param>
        /// <param name="encoderResolution">エンコーダ解像度の設定番号</param>
        /// <param name="isSpecialMotor">特殊モータ選択フラグ</param>
        /// <returns>一致のエンコーダ解像度設定</returns>
        private static Encoder1 SearchEncoder1(List<Encoder1> encoder1List, string encoderKey, int encoderResolution, bool isSpecialMotor)
        {
            // First row accepted by IsMatchEncoder1, or null.
            return encoder1List.Find(encoder1 =>
                IsMatchEncoder1(encoder1, encoderKey, encoderResolution, isSpecialMotor)
            );
        }

        /// <summary>
        /// モータ一致のエンコーダ１設定から、一致のエンコーダ設定を検索する
        /// </summary>
        /// <param name="encoder1List">一致のエンコーダ１設定リスト</param>
        /// <param name="encoderKey">エンコーダ1のキー</param>
        /// <param name="isSpecialMotor">特殊モータ選択フラグ</param>
        /// <returns>一致のエンコーダ設定</returns>
        private static Encoder1 SearchEncoder1(List<Encoder1> encoder1List, string encoderKey, bool isSpecialMotor)
        {
            // For a special motor any row is accepted, so the first one is returned, or null for
            // an empty list. Otherwise the key must match.
            if (isSpecialMotor)
            {
                return encoder1List.Count > 0 ? encoder1List[0] : null;
            }

            return encoder1List.Find(encoder1 =>
                encoder1.EncoderKey == encoderKey
            );
        }

        /// <summary>
        /// エンコーダ設定が一致しているか
        /// </summary>
        /// <param name="encoder1">エンコーダ設定</param>
        /// <param name="encoderKey">エンコーダキー</param>
        /// <param name="encoderResolution">エンコーダ解像度</param>
        /// <param name="isSpecialMotor">特殊モータ選択フラグ</param>
        /// <returns>true:一致, false: 不一致</returns>
        private static bool IsMatchEncoder1(Encoder1 encoder1, string encoderKey, int encoderResolution, bool isSpecialMotor)
        {
            // A null EncoderResolution matches every resolution. A row with no resolution and key
            // "K" matches key "K" at any resolution, and for a special motor it matches any key
            // too.
            bool result = encoder1.EncoderResolution == null || encoder1.EncoderResolution == encoderResolution;

            // 特殊の場合はエンコーダキー比較しない
            if (isSpecialMotor == false)
            {
                result &= encoder1.EncoderKey == encoderKey;
            }

            return result;
        }

        /// <summary>
        /// エンコーダ１の一覧からエンコーダ２を検索する
        /// </summary>
        /// <param name="encoder1List">エンコーダ１の一覧</param>
        /// <param name="encoderType">検索するエンコーダ２の種別番号</param>
        /// <param name="isSpecialMotor">特殊モータ選択フラグ</param>
        /// <returns>見つかったエンコーダ２、見つからない場合はnull</returns>
        private Encoder2 SearchEncoder2(List<Encoder1> encoder1List, int encoderType, bool isSpecialMotor)
        {
            // A special motor searches all Encoder2 rows by number. An ordinary motor also
            // requires the Encoder2 key to appear among its Encoder1 rows.
            if (isSpecialMotor)
            {
                return encoder2Config_.Encoders.Find(encoder2 => encoder2.EncoderNo == encoderType);
            }

            HashSet<string> encKeySet = new HashSet<string>();
            encoder1List.ForEach(encoder1 =>
            {
                if (!encKeySet.Contains(encoder1.EncoderKey))
                {
                    encKeySet.Add(encoder1.EncoderKey);
                }
            });

            return encoder2Config_.Encoders.Find(encoder2 => encoder2.EncoderNo == encoderType && encKeySet.Contains(encoder2.EncoderKey));
        }

        /// <summary>
        /// エンコーダ１の一覧からエンコーダ２を検索する
        /// </summary>
        /// <param name="encoder1List">エンコーダ１の一覧</param>
        /// <param name="isSpecialMotor">特殊モータ選択フラグ</param>
        /// <returns>見つかったエンコーダ２、見つからない場合はnull</returns>
        private Encoder2 SearchEncoder2(List<Encoder1> encoder1List, bool isSpecialMotor)
        {
            // Fallback with no number: a special motor takes the first Encoder2 row in the
            // catalogue, and an ordinary motor takes the first whose key appears among its
            // Encoder1 rows.
            List<Encoder2> encoder2List = encoder2Config_.Encoders;

            if (isSpecialMotor)
            {
                return encoder2List.Count > 0 ? encoder2List[0] : null;
            }

            HashSet<string> encKeySet = new HashSet<string>();
            encoder1List.ForEach(encoder1 =>
            {
                if (!encKeySet.Contains(encoder1.EncoderKey))
                {
                    encKeySet.Add(encoder1.EncoderKey);
                }
            });

            return encoder2List.Find(encoder2 => encKeySet.Contains(encoder2.EncoderKey));
        }

        /// <summary>
        /// 着磁センサの設定を検索する
        /// </summary>
        /// <param name="magneticPoleSensorType">検索する着磁センサの種別番号</param>
        /// <returns>着磁センサの設定</returns>
        private MagneticPoleSensor SearchMagneticPoleSensor(int magneticPoleSensorType)
        {
            // First sensor with this type number, or null.
            return sensorConfig_.MagneticPoleSensors.Find(sensor => sensor.MagneticPoleSensorType == magneticPoleSensorType);
        }

        /// <summary>
        /// 着磁センサの設定を検索する
        /// </summary>
        /// <param name="magneticPoleSensorKey">着磁センサキー</param>
        /// <returns>着磁センサの設定</returns>
        private MagneticPoleSensor SearchMagneticPoleSensor(string magneticPoleSensorKey)
        {
            // First sensor with this key, or null.
            return sensorConfig_.MagneticPoleSensors.Find(sensor => sensor.MagneticPoleSensorKey == magneticPoleSensorKey);
        }

        /// <summary>
        /// ドライバのヒット率に基づいて、機器選択のデータを再作成する
        /// </summary>
        /// <param name="motors">前回発見されたモータリスト</param>
        /// <param name="device">デバイスモータ設定</param>
        private void SelectDeviceForDriverNotFound(List<ServoMotor> motors, DeviceMotorSetting device, DeviceSelection selection)
        {
            // Despite its name, mainPowerType holds the device's input power type, which the
            // four-argument search compares with InputPowerType.
            int mainPowerType = device.InputPowerType;
            int inputVoltage = device.InputVoltage;
            int capacity = device.DeviceCapacity;

            /* マッチ度1:機器より送信されるＤＡＴＡのうち、「主電源]と「出力容量]がパワードライバ情報(ドライババージョン、モータ設定)から取得したDATAと一致していない。 
			 * マッチ度2:機器より送信されるＤＡＴＡのうち、「入力電源]と「最大出力」がパワードライバ情報(ドライババージョン、モータ設定)から取得したDATAと一致していない。 
			 * マッチ度3:機器より送信されるＤＡＴＡがパワードライバ情報(ドライババージョン、モータ設定)から取得したDATAと一致していない。 
			 */
            ServoDriver driver = SearchDriver(motors, mainPowerType, inputVoltage, capacity);
            // Tier 1 matches capacity, input type and voltage. It fills the driver tree down to
            // main power and, when a main power is selected, the motor classification list without
            // a choice.
            if (driver != null)
            {
                DriverMainPower selectedDriverMainPower = this.ServoDriverToDeviceSelection(driver, true, true, selection);
                if (selectedDriverMainPower != null)
                {
                    this.ServoMotorToDeviceSelection(selectedDriverMainPower, selection);
                }

                return;
            }

            // Tier 2 matches input type and voltage. It fills down to the input-power selection
            // and leaves the capacity list unselected.
            driver = SearchDriver(motors, mainPowerType, inputVoltage);
            if (driver != null)
            {
                this.ServoDriverToDeviceSelection(driver, true, false, selection);
                return;
            }

            // Tier 3 accepts any driver of these motors. Series, sub-series and function are
            // selected, and the input-power list is left unselected. With no driver at all, the
            // tree stays empty.
            driver = SearchDriver(motors);
            if (driver != null)
            {
                this.ServoDriverToDeviceSelection(driver, false, false, selection);
                return;
            }
        }

        /// <summary>
        /// ドライバのヒット率に基づいて、機器選択のデータを再作成する
        /// </summary>
        /// <param name="driverSeriesKey">ドライバ系列キー</param>
        /// <param name="driverSubSeriesKey">ドライバサブ系列キー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <param name="driverVersion">ドライババージョン</param>
        /// <param name="inputPowerCaption">入力パワーキャプション</param>
        /// <param name="capacityCaption">出力容量キャプション</param>
        private void SelectDeviceForDriverNotFound(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey, string driverVersion, string inputPowerCaption, string capacityCaption, DeviceSelection selection)
        {
            /* マッチ度1:機器より送信されるＤＡＴＡのうち、設定ファイルに「入力電源」、「最大出力」、「主電源」が設定されている場合は一致ドライバの選択情報生成
            * マッチ度2:機器より送信されるＤＡＴＡのうち、設定ファイルに「入力電源」、「最大出力」が設定され、 「主電源」が設定されていない場合は一致ドライバの選択情
            * マッチ度3:機器より送信されるＤＡＴＡのうち、設定ファイルに「入力電源」、「最大出力」が未設定、 「主電源」が設定されている場合は一致ドライバの選択情報生成
            * マッチ度4:機器より送信されるＤＡＴＡのうち、設定ファイルに「入力電源」、「最大出力」、「主電源」が未設定の場合は一致ドライバの選択情報生成。入力時に設定した情報と機種が一致していない場合は未設定の情報の場合、入力時に設定した情報で生成
            * マッチ度5:機器より送信されるＤＡＴＡのうち、設定ファイルに「系列」、「サブ系列」が設定され、 「機能」、「入力電源」、「最大出力」、「主電源」が未設定の場合は一致ドライバの選択情報生成。入力された情報と未設定の場合、すべて未設定の情報で生成
            * マッチ度6:機器より送信されるＤＡＴＡのうち、設定ファイルに「系列」が設定され、 「サブ系列」が未設定の場合は一致ドライバの選択情報生成。入力された情報と未設定の場合、すべて未設定の情報で生成
            * マッチ度7:機器より送信されるＤＡＴＡのうち、設定ファイルに「系列」、「サブ系列」が未設定の場合は一致ドライバの選択情報生成。入力された情報と未設定の場合、すべて未設定の情報で生成
            */
            ServoDriver driver = SearchDriver(driverSeriesKey, driverSubSeriesKey, driverFunctionKey, driverVersion, inputPowerCaption, capacityCaption);
            // Tier 1 matches everything except the main power key and fills the whole driver tree
            // plus the classification list.
            if (driver != null)
            {
                DriverMainPower selectedDriverMainPower = this.ServoDriverToDeviceSelection(driver, true, true, selection);
                if (selectedDriverMainPower != null)
                {
                    this.ServoMotorToDeviceSelection(selectedDriverMainPower, selection);
                }

                return;
            }

            // Input caption only: the capacity list is filled but left unselected.
            driver = SearchDriver(driverSeriesKey, driverSubSeriesKey, driverFunctionKey, driverVersion, inputPowerCaption);
            if (driver != null)
            {
                this.ServoDriverToDeviceSelection(driver, true, false, selection);
                return;
            }

            // Version matched and captions ignored: selection stops before the input power.
            driver = SearchDriver(driverSeriesKey, driverSubSeriesKey, driverFunctionKey, driverVersion);
            if (driver != null)
            {
                this.ServoDriverToDeviceSelection(driver, false, false, selection);
                return;
            }

            // Same fill as the previous tier, with the version ignored.
            driver = SearchDriver(driverSeriesKey, driverSubSeriesKey, driverFunctionKey);
            if (driver != null)
            {
                this.ServoDriverToDeviceSelection(driver, false, false, selection);
                return;
            }

            driver = SearchDriver(driverSeriesKey, driverSubSeriesKey);
            if (driver != null)
            {
                // Series and sub-series are selected; the function list is filled but nothing is
                // chosen.
                this.ServoDriverToDeviceSelection(driver, true, true, false, false, false, selection);
                return;
            }

            driver = SearchDriver(driverSeriesKey);
            if (driver != null)
            {
                // The series is selected. The sub-series is still chosen when only one exists,
                // because the sub-series flag stops only at two or more, and then the function
                // list is filled unselected. Nothing is filled when even the series is unknown.
                this.ServoDriverToDeviceSelection(driver, true, false, false, false, false, selection);
                return;
            }
        }

        /// <summary>
        /// ドライバ情報から表示機器選択情報に情報を指定する。
        /// </summary>
        /// <param name="driver">ドライバ情報</param>
        /// <param name="selection">表示機器選択情報</param>
        /// <returns>ドライバ共通機能</returns>
        private DriverMainPower ServoDriverToDeviceSelection(ServoDriver driver, DeviceSelection selection)
        {
            // Full fill: every level is selected and SelectedDriver is set.
            return this.ServoDriverToDeviceSelection(driver, true, true, selection);
        }

        /// <summary>
        /// ドライバ情報から表示機器選択情報に情報を指定する。
        /// </summary>
        /// <param name="driver">ドライバ情報</param>
        /// <param name="hasInputValue">true:入力パワーキャプション情報あり</param>
        /// <param name="hasOutputCapacity">true:出力キャパシティキャプション情報あり</param>
        /// <param name="selection">表示機器選択情報</param>
        /// <returns>ドライバ共通機能</returns>
        private DriverMainPower ServoDriverToDeviceSelection(ServoDriver driver, bool hasInputValue, bool hasOutputCapacity, DeviceSelection selection)
        {
            // Series, sub-series and function are always selected; the two flags control the input
            // power and capacity levels.
            return this.ServoDriverToDeviceSelection(driver, true, true, true, hasInputValue, hasOutputCapacity, selection);
        }

        /// <summary>
        /// ドライバ情報から表示機器選択情報に情報を指定する。
        /// </summary>
        /// <param name="driver">ドライバ情報</param>
        /// <param name="hasSeries">true:ドライバ系列情報あり</param>
        /// <param name="hasSubSeries">true:サブ系列情報あり</param>
        /// <param name="hasFunction">true:ドライバ機能情報あり</param>
        /// <param name="hasInputValue">true:入力パワーキャプション情報あり</param>
        /// <param name="hasOutputCapacity">true:出力キャパシティキャプション情報あり</param>
        /// <param name="selection">表示機器選択情報</param>
        /// <returns>ドライバ共通機能</returns>
        private DriverMainPower ServoDriverToDeviceSelection(ServoDriver driver, bool hasSeries, bool hasSubSeries, bool hasFunction, bool hasInputValue, bool hasOutputCapacity, DeviceSelection selection)
        {
            // Walks series → sub-series → function → input power → capacity → main power. At each
            // level the list is always filled from the driver; a false flag then returns null
            // before that level's selection is set, so the last filled list is shown without a
            // choice. SelectedDriver and the main-power selection are set only when every flag is
            // true.
            DriverSeries selectedDriverSeries;
            selection.DriverSeriesList = this.EnumDriverSeries(driver, out selectedDriverSeries);

            if (!hasSeries)
            {
                return null;
            }
            selection.SelectedDriverSeries = selectedDriverSeries;

            DriverSubSeries selectedSubDriverSeries;
            var subDriverSeries = selectedDriverSeries.EnumDriverSubSeries(driver, out selectedSubDriverSeries);
            selection.DriverSubSeriesList = subDriverSeries;

            // A false sub-series flag stops only when there are two or more sub-series; a single
            // one is selected anyway and the walk continues.
            if (!hasSubSeries && 2 <= subDriverSeries.Count)
            {
                return null;
            }
            selection.SelectedDriverSubSeries = selectedSubDriverSeries;

            DriverFunction selectedDriverFunction;
            selection.DriverFunctionList = selectedSubDriverSeries.EnumDriverFunction(driver, out selectedDriverFunction);

            if (!hasFunction)
            {
                return null;
            }
            selection.SelectedDriverFunction = selectedDriverFunction;

            DriverPowerInput selectedDriverPowerInput;
            selection.DriverPowerInputList = selectedDriverFunction.EnumDriverPowerInput(driver, out selectedDriverPowerInput);

            if (!hasInputValue)
            {
                return null;
            }
            selection.SelectedDriverPowerInput = selectedDriverPowerInput;

            DriverOutputCapacity selectedDriverOutputCapacity;
            selection.DriverOutputCapacityList = selectedDriverPowerInput.EnumDriverOutputCapacity(driver, out selectedDriverOutputCapacity);

            if (!hasOutputCapacity)
            {
                return null;
            }
            selection.SelectedDriverOutputCapacity = selectedDriverOutputCapacity;

            DriverMainPower selectedMainPower;
            // The main power level has no flag and is selected whenever the walk gets this far.
            selection.DriverMainPowerList = selectedDriverOutputCapacity.EnumDriverMainPower(driver, out selectedMainPower);
            selection.SelectedDriverMainPower = selectedMainPower;

            selection.SelectedDriver = driver;

            return selectedMainPower;
        }

        /// <summary>
        /// モータのヒット率に基づいて、機器選択のデータを再作成する
        /// </summary>
        /// <param name="selectedDriverMainPower">選択済みの主電源</param>
        /// <param name="driverKey">前回発見されたドライバキー</param> 
        /// <param name="sjNo">SjNo</param> 
        /// <param name="motorNo">モータNo</param> 
        /// <param name="selection">選択肢</param>
        private void SelectDeviceForMotorNotFound(DriverMainPower selectedDriverMainPower, string driverKey, string sjNo, string motorNo, DeviceSelection selection)
        {
            /* マッチ度1:機器より送信されるＤＡＴＡのうち、「モータNo」が正しく取得できない場合は、一致型式設定情報から他のモータの選択情報生成
			 * マッチ度2:機器より送信されるＤＡＴＡのうち、「SjNo」が正しく取得できない場合は、一致型式設定情報から他のモータの選択情報生成
			 * マッチ度3:機器より送信されるＤＡＴＡのうち、「モータNo」と「SjNo」が正しく取得できない場合は、一致型式設定情報からいずれかのモータの選択情報生成
			 */

            ServoMotor motor = SearchMotor(driverKey, sjNo, motorNo);
            // Tier 1 matches driver key, serial number and motor number. Each tier selects the
            // motor classification and fills the motor series list without choosing one.
            if (motor != null)
            {

                this.ServoMotorToDeviceSelection(motor, selectedDriverMainPower, true, selection);
                return;
            }

            motor = SearchMotor(driverKey, sjNo);
            if (motor != null)
            {
                this.ServoMotorToDeviceSelection(motor, selectedDriverMainPower, true, selection);
                return;
            }

            motor = SearchMotor(driverKey);
            if (motor != null)
            {
                this.ServoMotorToDeviceSelection(motor, selectedDriverMainPower, true, selection);
                return;
            }
        }

        /// <summary>
        /// モータのヒット率に基づいて、機器選択のデータを再作成する
        /// </summary>
        /// <param name="motors">前回発見されたモータリスト</param>
        /// <param name="selectedDriver">選択されたドライバ</param>
        /// <param name="selectedDriverMainPower">選択されたメイン電源</param>
        /// <param name="selection">選択肢</param>
        private void SelectDeviceForMotorNotFound(List<ServoMotor> motors, ServoDriver selectedDriver, DriverMainPower selectedDriverMainPower, DeviceSelection selection)
        {
            /* マッチ度4:一致型式設定情報から該当ドライバのモータ設定の最初のモータの選択情報生成 
			 */
            ServoMotor motor = motors.Find(x => x.DriverKey == selectedDriver.DriverKey);

            // Picks the first listed motor of the chosen driver.
            if (motor != null)
            {
                this.ServoMotorToDeviceSelection(motor, selectedDriverMainPower, true, selection);
            }
        }

        /// <summary>
        /// エンコーダのヒット率に基づいて、機器選択のデータを再作成する
        /// 実際にはモーター情報登録のみ設定する
        /// </summary>
        /// <param name="driver">一致させたドライバー</param>
        /// <param name="motor">前回発見されたモータ</param>
        /// <param name="selectedDriverMainPower">ドライバーのメイン電源</param>
        /// <param name="selection">表示機器選択情報</param>
        private void SelectDeviceForEncoderNotFound(ServoDriver driver, ServoMotor motor, DriverMainPower selectedDriverMainPower, bool isSpecialMotor, DeviceSelection selection)
        {
            // With no encoders, direction or sensor, the direction falls back to the P066 default
            // and the pole-sensor list is empty. The encoder lists come from the motor model with
            // nothing to preselect.
            this.ServoMotorToDeviceSelection(driver, motor, isSpecialMotor, null, null, null, null, selectedDriverMainPower, selection);
        }

        /// <summary>
        /// モータのヒット率に基づいて、機器選択のデータを再作成する
        /// </summary>
        /// <param name="driver">一致させたドライバー</param>
        /// <param name="motor">一致させたモータ</param>
        /// <param name="isSpecialMotor">特殊モータ</param>
        /// <param name="encoder1">一致させたエンコーダ1</param>
        /// <param name="encoder2">一致させたエンコーダ2</param>
        /// <param name="encoderInputDirection">前回発見されたエンコーダ入力方向</param>
        /// <param name="sensor">一致させた着磁センサ</param>
        /// <param name="selectedDriverMainPower">ドライバーのメイン電源</param>
        /// <param name="selection">表示機器選択情報</param>
        private void ServoMotorToDeviceSelection(ServoDriver driver, ServoMotor motor, bool isSpecialMotor,
            Encoder1 encoder1, Encoder2 encoder2, int? encoderInputDirection, MagneticPoleSensor sensor, DriverMainPower selectedDriverMainPower, DeviceSelection selection)
        {
            // A different driver data version resets the global standard and special version keys
            // before the motor levels are filled.
            if (GlobalVariableSet.getDataVersion() != driver.DataVersion)
            {
                UpdateGlobalDataVersion(GlobalVariableSet.Instance, driver.DataVersion);
            }

            /* ドライバを選択された状態で、モータを直接吸い出したので、モータの情報に基づいて二つの出力データを設定する
             * 本質的はドライバ情報から、選択したモータを吸い出している
             * マッチ度1:入力されたドライバ設定から該当モータリストが見つからないので、(画面上不定)
             * マッチ度2:入力されたドライバ設定から該当モータリストが多すぎる(画面上不定)*/

            MotorModel motorModel = this.ServoMotorToDeviceSelection(motor, selectedDriverMainPower, true, true, true, selection);

            if (motorModel == null)
            {
                return;
            }

            EncoderType selectedEncoderType;
            // encoder2 is only the item to preselect; the list contents come from the motor model.
            selection.EncoderTypeList = motorModel.EnumEncoderType(isSpecialMotor, encoder2, out selectedEncoderType);


            // After an Encoder2NotFound result, the type list is still filled but no type or
            // resolution is pre-selected. An Encoder1NotFound result only suppresses the resolution
            // selection.
            if (selection.Result != SelectDeviceResult.Encoder2NotFound)
            {
                selection.SelectedEncoderType = selectedEncoderType;

                EncoderResolution selectedEncoderResolution = null;               // 未選択状態で生成
                selection.EncoderResolutionList = motorModel.EnumEncoderResolution(encoder1, selectedEncoderType, out selectedEncoderResolution);

                if (selection.Result != SelectDeviceResult.Encoder1NotFound)
                {
                    selection.SelectedEncoderResolution = selectedEncoderResolution;
                }
            }

            EncoderInputDirection selectedEncoderInputDirection;
            // A null encoderInputDirection selects the P066 default; otherwise the given value is
            // used, and a value not among the candidates leaves no selection.
            selection.EncoderInputDirectionList = this.EnumEncoderInputDirection(
                driver.DriverSeriesKey, driver.DriverFunctionKey, motor.MotorClassificationKey, encoderInputDirection, out selectedEncoderInputDirection);
            selection.SelectedEncoderInputDirection = selectedEncoderInputDirection;

            IPoleSensor selectedSensor = null;
            if (encoder1 != null)
            {
                string encoderKey = encoder1.EncoderKey;
                selection.PoleSensorList = this.EnumPoleSensor(
                    driver.DriverSeriesKey, driver.DriverFunctionKey, motor.MotorClassificationKey, motor.MotorKey, encoderKey, sensor, out selectedSensor);

                // With no matched sensor, this returns before SelectedPoleSensor is set, even
                // though a P068 default may exist. A caller whose sensor type was not found then
                // detects the missing selection when the list is non-empty; one that had no type
                // selects the P068 default itself.
                if (sensor == null)
                {
                    return;
                }
            }
            else
            {
                // With no Encoder1 there is nothing to narrow the sensors, so the list is empty
                // and SelectedPoleSensor is set to null below.
                selection.PoleSensorList = new List<IPoleSensor>(0);
            }

            selection.SelectedPoleSensor = selectedSensor;


        }

        /// <summary>
        /// Walks classification → series → model for the motor under the given main power. Each
        /// level's list is filled first. A false flag or a null selection ends the walk with null,
        /// and later levels are not assigned.
        /// </summary>
        private MotorModel ServoMotorToDeviceSelection(ServoMotor motor, DriverMainPower selectedDriverMainPower, bool hasMotorClassfication, bool hasMotorSeries, bool hasMotorModel, DeviceSelection selection)
        {
            MotorProductClassification selectedMotorProductClassification;
            selection.MotorProductClassificationList = selectedDriverMainPower.EnumMotorProductClassfication(motor, out selectedMotorProductClassification);

            if (!hasMotorClassfication || selectedMotorProductClassification == null)
            {
                return null;
            }

            selection.SelectedMotorProductClassification = selectedMotorProductClassification;
            MotorSeries selectedMotorSeries;
            selection.MotorSeriesList = selectedMotorProductClassification.EnumMotorSeries(motor, out selectedMotorSeries);

            if (!hasMotorSeries || selectedMotorSeries == null)
            {
                return null;
            }

            selection.SelectedMotorSeries = selectedMotorSeries;
            MotorModel selectedMotorModel;
            selection.MotorModelList = selectedMotorSeries.EnumMotorModel(motor, out selectedMotorModel);

            if (!hasMotorModel || selectedMotorModel == null)
            {
                return null;
            }

            selection.SelectedMotorModel = selectedMotorModel;
            return selectedMotorModel;
        }

        /// <summary>
        /// Selects the classification when the flag allows and fills the series list without a
        /// choice; the model level is never reached.
        /// </summary>
        private void ServoMotorToDeviceSelection(ServoMotor motor, DriverMainPower selectedDriverMainPower, bool hasMotorClassfication, DeviceSelection selection)
        {
            this.ServoMotorToDeviceSelection(motor, selectedDriverMainPower, hasMotorClassfication, false, false, selection);
        }

        /// <summary>
        /// With no motor and a false flag, only the classification list is filled, with nothing
        /// selected.
        /// </summary>
        private void ServoMotorToDeviceSelection(DriverMainPower selectedDriverMainPower, DeviceSelection selection)
        {
            this.ServoMotorToDeviceSelection(null, selectedDriverMainPower, false, selection);
        }

        /// <summary>
        /// A null version leaves both global version keys as they are. Otherwise both are cleared
        /// and exactly one is set. An empty or invalid version is first replaced by the latest one.
        /// A first character that is an upper-case letter goes to StandardDataVersion, a lower-case
        /// letter to SpecialDataVersion, and anything else is replaced by the latest version under
        /// StandardDataVersion. For example, "B1" goes to standard and "b1" to special.
        /// </summary>
        private void UpdateGlobalDataVersion(GlobalVariableSet global, string dataVersion)
        {
            if (dataVersion == null)
            {
                return;
            }

            global.SetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion, null);
            global.SetValue(GlobalVariableSet.GlobalKeys.SpecialDataVersion, null);
            string version = dataVersion;

            if (string.IsNullOrEmpty(version) || !ManageXml.IsDataVersion(version))
            {
                version = ManageXml.getLatestVersion();
            }

            if (Char.IsLetter(version[0]) && Char.IsUpper(version[0]))
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion, version);
                return;
            }
            else if (Char.IsLetter(version[0]) && Char.IsLower(version[0]))
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.SpecialDataVersion, version);
                return;
            }

            // 型式が取得できない場合
            version = ManageXml.getLatestVersion();
            global.SetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion, version);
        }

        /// <summary>
        /// ドライバ系列を列挙する。
        /// </summary>
        /// <param name="select">true: 選択するものを指示</param>
        /// <param name="selected">選択したオブジェクト, selectがfalseの場合は選択していないものを指定する方法がない</param>
        /// <returns>ドライバ系列の列</returns>
        private IList<IDriverSeries> EnumDriverSeries(ServoDriver select, out DriverSeries selected)
        {
            // Hands the driver catalogue, the driver to preselect, a DriverSeries factory and
            // DriverSeriesKey as the grouping key to DriverBase.EnumDriverObject, which returns
            // the list and sets selected.
            return DriverBase.EnumDriverObject<IDriverSeries, DriverSeries, string>(
                (CommonDeviceConnectService service, List<ServoDriver> drivers) => new DriverSeries(service, drivers),
                (driver) => driver.DriverSeriesKey,
                this, driversConfig_.Drivers, select, out selected);
        }

        /// <summary>
        /// モータ商品分類を列挙する。
        /// </summary>
        /// <param name="drivers">前提条件のドライバ設定</param>
        /// <param name="select">true: 選択するものを指示</param>
        /// <param name="selected">選択したオブジェクト, selectがfalseの場合は選択していないものを指定する方法がない</param>
        /// <returns>モータ商品分類の列</returns>
        public IList<IMotorProductClassification> EnumMotorProductClassfication(List<ServoDriver> drivers, ServoMotor select, out MotorProductClassification selected)
        {
            // Motors are limited to those whose DriverKey belongs to one of the given drivers,
            // then grouped by MotorClassificationKey.
            List<string> driverKeys = new List<string>();
            drivers.ForEach(driver => { driverKeys.Add(driver.DriverKey); });
            List<ServoMotor> motors = motorConfig_.Motors.FindAll(motor => driverKeys.Contains(motor.DriverKey));

            return MotorProductClassification.EnumMotorObject<IMotorProductClassification, MotorProductClassification, string>(
                (CommonDeviceConnectService s, IList<ServoDriver> d, IList<ServoMotor> m) => new MotorProductClassification(s, d, m),
                (motor) => motor.MotorClassificationKey,
                this, drivers, motors, select, out selected);
        }

        /// <summary>
        /// ドライバリストを列挙する。
        /// </summary>
        /// <param name="seriesKey">ドライバ系列キー</param>
        /// <param name="subSeriesKey">ドライバサブ系列キー</param>
        /// <param name="function">ドライバ機能キー</param>
        /// <param name="powerInput">入力電源</param>
        /// <param name="outputCapacity">出力容量</param>
        /// <param name="selectedDriver">前回の選択ドライバ</param>
        /// <returns>ドライバリスト</returns>
        private IList<IDriver> EnumDriver
            (string seriesKey, string subSeriesKey, string function, int powerInput, int outputCapacity, string mainPower, ServoDriver selectedDriver)
        {
            // Keyed by DriverKey so each key appears once. The previous selection is inserted
            // first, and a catalogue driver with the same key is skipped. The others must match
            // all six values exactly.
            Dictionary<string, IDriver> drivers = new Dictionary<string, IDriver>();

            if (selectedDriver != null)
            {
                drivers.Add(selectedDriver.DriverKey, selectedDriver);
            }

            foreach (var driver in driversConfig_.Drivers)
            {
                if (driver.DriverSeriesKey == seriesKey &&
                    driver.DriverSubSeriesKey == subSeriesKey &&
                    driver.DriverFunctionKey == function &&
                    driver.InputPowerValue == powerInput &&
                    driver.Capacity == outputCapacity &&
                    driver.MainPowerTypeKey == mainPower &&
                    !drivers.ContainsKey(driver.DriverKey))
                {
                    drivers.Add(driver.DriverKey, driver);
                }
            }

            return drivers.Values.ToList();
        }

        /// <summary>
        /// エンコーダ解像度設定を列挙する。
        /// </summary>
        /// <param name="motorKeys">モータキー設定リスト</param>
        /// <param name="select">前回の選択エンコーダ解像度設定</param>
        /// <param name="selectEncoderType">選択エンコーダ種別設定</param>
        /// <param name="selected">選択されたエンコーダ解像度設定</param>
        /// <returns> エンコーダ解像度情報リスト</returns>
        public IList<IEncoderResolution> EnumEncoderResolution(HashSet<string> motorKeys, Encoder1 select, IEncoderType selectEncoderType, out EncoderResolution selected)
        {
            // Groups Encoder1 rows by resolution for the motors in motorKeys, limited to the
            // selected encoder type's key when one is given.
            selected = null;

            // Rows with no resolution each get their own negative key (-1, -2 and so on), so they
            // never merge into one group. The counter also advances for rows of other motors, so
            // these keys need not be consecutive. Rows with resolutions 17, none, 17 get keys 17,
            // -1, 17 and form two groups.
            int autoResolutionCode = -1;	// エンコーダ解像度が未設定の場合のソートキー

            Dictionary<int, List<Encoder1>> resolutions = new Dictionary<int, List<Encoder1>>();
            foreach (Encoder1 encoder1 in encoder1Config_.Encoders)
            {
                if (selectEncoderType == null || selectEncoderType.Key == encoder1.EncoderKey)
                {
                    int resolution = autoResolutionCode;

                    if (encoder1.EncoderResolution != null)
                    {
                        resolution = (int)encoder1.EncoderResolution;
                    }
                    else
                    {
                        --autoResolutionCode;
                    }

                    if (motorKeys.Contains(encoder1.MotorKey))
                    {
                        if (resolutions.ContainsKey(resolution))
                        {
                            resolutions[resolution].Add(encoder1);
                        }
                        else
                        {
                            resolutions.Add(resolution, new List<Encoder1>() { encoder1 });
                        }
                    }
                }
            }

            List<IEncoderResolution> list = new List<IEncoderResolution>(resolutions.Count);
            foreach (KeyValuePair<int, List<Encoder1>> kvp in resolutions)
            {
                EncoderResolution eResolution = new EncoderResolution(this, kvp.Value);
                list.Add(eResolution);

                // The group holding the previous row wins. Otherwise, with a type given, the first
                // group whose EncoderKey equals the type key is chosen. With no type and no
                // previous row, nothing is selected.
                if (kvp.Value.Contains(select))
                {
                    selected = eResolution;
                }

                if (selectEncoderType != null)
                {
                    if (selected == null &&
                        selectEncoderType.Key == eResolution.EncoderKey)
                    {
                        selected = eResolution;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// エンコーダ種別設定を列挙する。
        /// </summary>
        /// <param name="isSpecialMotor">特殊モータ選択フラグ</param>
        /// <param name="motorKeys">モータキー設定リスト</param>
        /// <param name="select">前回の選択エンコーダ種別</param>
        /// <param name="selected">選択されたエンコーダ種別設定</param>
        /// <returns>エンコーダ種別設定リスト</returns>
        public IList<IEncoderType> EnumEncoderType(bool isSpecialMotor, HashSet<string> motorKeys, Encoder2 select, out EncoderType selected)
        {
            // For an ordinary motor, encoder types are limited to keys used by the motors'
            // Encoder1 rows. For a special motor the set stays null and every Encoder2 row
            // qualifies.
            HashSet<string> encKeySet = null;
            if (!isSpecialMotor)
            {
                encKeySet = new HashSet<string>();
                foreach (Encoder1 encoder1 in encoder1Config_.Encoders)
                {
                    if (motorKeys.Contains(encoder1.MotorKey))
                    {
                        encKeySet.Add(encoder1.EncoderKey);
                    }
                }
            }
            return GetEncoderTypes(encKeySet, select, out selected);
        }
        /// <summary>
        /// Groups Encoder2 rows by P060; a null encKeySet admits all rows. The group containing
        /// select becomes the selection; otherwise selected stays null.
        /// </summary>
        public IList<IEncoderType> GetEncoderTypes(HashSet<string> encKeySet, Encoder2 select, out EncoderType selected)
        {
            selected = null;

            Dictionary<string, List<Encoder2>> types = new Dictionary<string, List<Encoder2>>();
            foreach (Encoder2 encoder2 in encoder2Config_.Encoders)
            {
                if (encKeySet == null || encKeySet.Contains(encoder2.EncoderKey))
                {
                    if (types.ContainsKey(encoder2.P060))
                    {
                        types[encoder2.P060].Add(encoder2);
                    }
                    else
                    {
                        types.Add(encoder2.P060, new List<Encoder2>() { encoder2 });
                    }
                }
            }

            List<IEncoderType> list = new List<IEncoderType>(types.Count);
            foreach (KeyValuePair<string, List<Encoder2>> kvp in types)
            {
                EncoderType encoderType = new EncoderType(this, kvp.Value);
                list.Add(encoderType);

                if (kvp.Value.Contains(select))
                {
                    selected = encoderType;
                }
            }

            return list;
        }

        /// <summary>
        /// エンコーダの入力方向を列挙する
        /// </summary>
        /// <param name="driverSeries">ドライバソフト形式の系列キー</param>
        /// <param name="driverFunction">ドライバソフト形式の機能キー</param>
        /// <param name="motorClassification">モータ商品分類キー</param>
        /// <param name="selectDirection">選択させたいエンコーダ入力方向の任意値</param>
        /// <returns>エンコーダの入力方向の列</returns>
        private IList<IEncoderInputDirection> EnumEncoderInputDirection(
            string driverSeries, string driverFunction, string motorClassification, int? selectDirection, out EncoderInputDirection selectedDirection)
        {
            selectedDirection = null;

            // P066 is looked up for this series, classification and function, with 0 as fallback.
            // Value is the default direction, and CandidateValue and CandidateCaption are parallel
            // lists of choices.
            DeviceParameter<int> parameter = resourceManager_.GetDeviceParameter<int>("P066", driverSeries, motorClassification, driverFunction, 0);

            // A given selectDirection wins over the default. If the value appears more than once,
            // the last matching candidate is selected; if it is absent, none is. With candidates 0
            // and 1, a default of 1 and no given value, the second entry is selected.
            int selectValue = selectDirection != null ? (int)selectDirection : parameter.Value;
            List<IEncoderInputDirection> list = new List<IEncoderInputDirection>(parameter.CandidateValue.Count);
            for (int i = 0; i < parameter.CandidateValue.Count; i++)
            {
                EncoderInputDirection direction = new EncoderInputDirection()
                {
                    Direction = parameter.CandidateValue[i],
                    Caption = parameter.CandidateCaption[i]
                };

                list.Add(direction);
                if (selectValue == direction.Direction)
                {
                    selectedDirection = direction;
                }
            }

            return list;
        }

        /// <summary>
        /// 着磁センサを列挙する
        /// </summary>
        /// <param name="driverSeries">ドライバソフト形式の系列キー</param>
        /// <param name="driverFunction">ドライバソフト形式の機能キー</param>
        /// <param name="motorClassification">モータ商品分類キー</param>
        /// <param name="motorKey">モータのキー</param>
        /// <param name="encoderKey">エンコーダのキー</param>
        /// <param name="selectedSensor">選択させたい着磁センサ</param>
        /// <param name="defaultSensor">着磁センサの初期値</param>
        /// <returns>着磁センサの候補列</returns>
        private IList<IPoleSensor> EnumPoleSensor(
            string driverSeries, string driverFunction, string motorClassification, string motorKey, string encoderKey, MagneticPoleSensor selectedSensor, out IPoleSensor defaultSensor)
        {
            // P068 supplies the default sensor type number for this series, classification and
            // function.
            DeviceParameter<int> parameter = resourceManager_.GetDeviceParameter<int>("P068", driverSeries, motorClassification, driverFunction, 0);

            defaultSensor = null;
            HashSet<string> poleKeys = new HashSet<string>();

            foreach (Encoder1 encoder1 in encoder1Config_.Encoders)
            {
                // Candidate sensor keys come from Encoder1 rows matching both the motor key and
                // the encoder key.
                if (encoder1.MotorKey == motorKey && encoder1.EncoderKey == encoderKey)
                {
                    poleKeys.Add(encoder1.MagneticPoleSensorKey);
                }
            }

            var typeList = new Dictionary<string, IPoleSensor>();
            foreach (MagneticPoleSensor sensor in sensorConfig_.MagneticPoleSensors)
            {
                if (poleKeys.Contains(sensor.MagneticPoleSensorKey) && !typeList.ContainsKey(sensor.MagneticPoleSensorKey))
                {
                    typeList.Add(sensor.MagneticPoleSensorKey, sensor);
                    // The P068 default is considered only when no sensor was passed in. If several
                    // sensors with distinct keys share the P068 type, the last one wins.
                    if (selectedSensor == null && parameter.Value == sensor.MagneticPoleSensorType)
                    {
                        defaultSensor = sensor;
                    }
                }
            }

            var result = typeList.Values.ToList();
            // A passed-in sensor is offered as the only candidate when nothing else matched, so it
            // can still be shown and selected.
            if (result.Count == 0 && selectedSensor != null)
            {
                result.Add(selectedSensor);
            }

            // A passed-in sensor becomes the default only if List.Contains finds it. If it is
            // missing from a non-empty list, defaultSensor stays null, because the P068 default
            // was skipped above.
            if (result.Contains(selectedSensor))
            {
                defaultSensor = selectedSensor;
            }

            return result;
        }

        /// <summary>
        /// 対象モデル番号ファイルを解凍する
        /// </summary>
        /// <param name="extractDirPath">展開先のフォルダ</param>
        /// <param name="modelId">モデル番号(暗号化前)</param>
        /// <returns>解凍先のモデルデータのフォルダパス</returns>
        private string DecompressModelData(string extractDirPath, string modelId, string password)
        {
            //対象のzipファイルを解凍する
            ArchiverUtility.DecompressZipToFile(ConvertToModelDataPath(modelId), extractDirPath, password);

            //解凍されたファイルのパス
            var xmlFileDir = Path.Combine(extractDirPath, "Resources");
            // The returned path is the Resources folder inside the unpacked archive. Manage.xml in
            // it goes through a second decompression with MODEL_DATA_KEY.
            var xmlFilePath = Path.Combine(xmlFileDir, "Manage.xml");

            ArchiverUtility.DecompressZipToXml(xmlFilePath, MODEL_DATA_KEY);

            return xmlFileDir;
        }

        /// <summary>
        /// The archive's file name is the encrypted model ID, under Resources/ModelData next to the
        /// entry assembly.
        /// </summary>
        private string ConvertToModelDataPath(string modelId)
        {
            var cryptedModelId = ModelIdCryptor.Encrypt(modelId);
            var modelDataDirPath = Path.Combine(GetApplicationDirectioryPath(), "Resources", "ModelData");

            return Path.Combine(modelDataDirPath, cryptedModelId);
        }

        /// <summary>
        /// Deletes the temporary folder recursively. Failures are logged and swallowed, so cleanup
        /// never replaces the error being reported.
        /// </summary>
        private void DeleteTmpModelData(string modelDataDirPath)
        {
            try
            {
                if (Directory.Exists(modelDataDirPath))
                {
                    Directory.Delete(modelDataDirPath, true);
                }
            }
            catch (Exception e)
            {
                Logger.ErrorException(LOG_EVENT_ID, e);
            }
        }

        /// <summary>
        /// Returns the entry assembly's folder, or an empty string when there is no entry assembly,
        /// as when called from unmanaged code. Path.Combine then yields relative paths such as
        /// "Resources".
        /// </summary>
        private static string GetApplicationDirectioryPath()
        {
            string result = string.Empty;
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                result = Path.GetDirectoryName(entryAssembly.Location);
            }

            return result;
        }

        /// <summary>
        /// Only the file names of the configured paths are passed; the two folders come from the
        /// arguments.
        /// </summary>
        private ModelMergeParameter CreateModelMergeParameter(string baseDirPath, string modelDataDirPath)
        {
            var parameter = new ModelMergeParameter()
            {
                BaseDirectoryPath = baseDirPath,
                ModelDataDirectoryPath = modelDataDirPath,
                DriverConfigFileName = Path.GetFileName(resourceManager_.DeviceXmlPath),
                MotorConfigFileName = Path.GetFileName(resourceManager_.MotorXmlPath),
                Encoder1ConfigFileName = Path.GetFileName(resourceManager_.Encoder1XmlPath),
                Encoder2ConfigFileName = Path.GetFileName(resourceManager_.Encoder2XmlPath),
                MagneticPoleSensorConfigFileName = Path.GetFileName(resourceManager_.MagneticPoleSensorXmlPath),
                SelectDeviceVisibilityFileName = Path.GetFileName(resourceManager_.SelectDeviceVisibilityPath)
            };

            return parameter;
        }

        /// <summary>
        /// Shared by restart and the mode switches. It pauses every task, and a pause failure
        /// becomes RestartException with PauseAllTaskError. It then registers the restart task with
        /// the scheduler, starts it and blocks in Wait until it finishes. Only after that is
        /// IsExecutedRestart set and a status checker started, which ConfirmRestartStatus polls.
        /// </summary>
        private void Restart(ConnectingDevice connection, RestartTaskBase restartTask, RestartCheckCondition checkCondition)
        {
            Logger.Debug(LOG_EVENT_ID, "Restart start");

            var taskScheduler = connection.DeviceControlTaskScheduler;
            try
            {
                taskScheduler.PauseAllTask();
            }
            catch (TaskPausingException e)
            {
                throw new RestartException(RestartErrorStatus.PauseAllTaskError, e, e.MessageKey, e.MessageArgs);
            }

            taskScheduler.RegisterRestartDeviceTask(restartTask);
            restartTask.Start();
            restartTask.Wait();

            connection.IsExecutedRestart = true;
            this.StartRestartCheck(connection, checkCondition);

            Logger.Debug(LOG_EVENT_ID, "Restart end");
        }
        #endregion
    }
}

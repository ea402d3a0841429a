/*
 * Serves device-connection requests for servo drivers and motors by combining XML catalogues of
 * drivers, motors, two encoder tables, pole sensors and device addresses with values read from and
 * written to a USB device. Initialize must run first, because every enumeration, search and
 * selection method reads the catalogue fields it fills. Selection narrows the catalogues stage by
 * stage (driver, motor, encoder type, resolution, input direction, pole sensor), fills a
 * DeviceSelection with candidate lists and picks, and relaxes criteria when a stage finds nothing.
 * Connection, suspension, restart and mode switching act on a ConnectingDevice and its task
 * scheduler, and model import unpacks and merges extra catalogue data.
 */
using ZalroRo.Service.IOData;
using ZalroRo.Usb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml;
using ZalroRo.DeviceControlTask;
using ZalroRo.SystemCommon;
using ZalroRo.Common.Utility;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Data;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceControls.Vph;
using ZalroRo.Cryptography;
using System.Xml.Serialization;
using ZalroRoException = ZalroRo.SystemCommon.ZalroRoException;

namespace ZalroRo.Service.Vph.DeviceConnection
{
    /// <summary>
    /// Most interface members are explicit and forward to private overloads that also return a
    /// default pick through an out parameter; the interface versions drop that pick. The public
    /// Enum* methods near the end build catalogue objects such as EncoderType and
    /// EncoderResolution, and this service is passed to each one's constructor. Catalogue fields
    /// and usb_ are instance state that all calls share.
    /// </summary>
    public class VphDeviceConnectService : ServiceBase, IDeviceConnectService
    {
        /// <summary>
        /// Event id passed with every Logger call in this class, from import errors to restart
        /// tracing.
        /// </summary>
        private const int LOG_EVENT_ID = 103060128;

        /// <summary>
        /// 特殊モータ番号
        /// </summary>
        private const int SPECIAL_MOTOR = 19999;

        /// <summary>
        /// All catalogue fields start out null. Initialize must run before any enumeration, search,
        /// selection or device read/write, or those members throw NullReferenceException when they
        /// touch the catalogues.
        /// </summary>
        public VphDeviceConnectService()
        {
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="initInfo">初期化情報</param>
        public void Initialize(VphServiceInitInfo initInfo)
        {
            // コンフィグ情報初期化
            this.driversConfig_ = null;
            this.motorConfig_ = null;
            this.encoder1Config_ = null;
            this.encoder1Config_ = null;
            this.sensorConfig_ = null;

            // resourceManager_ supplies every catalogue path and is kept after initialisation,
            // because GetDeviceParameter, EnumEncoderInputDirection, EnumPoleSensor and
            // CreateModelMergeParameter read it later.
            resourceManager_ = initInfo.ResourceManager;
            if (initInfo != null)
            {
                // Each load throws a ServiceException naming the file when it is missing or does
                // not deserialize. A bad file therefore stops Initialize part-way, and the fields
                // loaded before it already hold their new values.
                driversConfig_ = LoadConfigXml<ServoDriverConfig>(resourceManager_.DeviceXmlPath);
                motorConfig_ = LoadConfigXml<ServoMotorConfig>(resourceManager_.MotorXmlPath);
                encoder1Config_ = LoadConfigXml<Encoder1Config>(resourceManager_.Encoder1XmlPath);
                encoder2Config_ = LoadConfigXml<Encoder2Config>(resourceManager_.Encoder2XmlPath);
                sensorConfig_ = LoadConfigXml<MagneticPoleSensorConfig>(resourceManager_.MagneticPoleSensorXmlPath);
                addressConfig_ = LoadConfigXml<DeviceAddressConfig>(resourceManager_.DeviceAddressXmlPath);

                #region 機種情報を設定
                // ImageDir is copied onto every driver and motor only when it is given; with null,
                // whatever the XML supplied for them stays.
                if (initInfo.ImageDir != null)
                {
                    foreach (ServoDriver driver in driversConfig_.Drivers)
                    {
                        driver.ImageDir = initInfo.ImageDir;
                    }

                    foreach (ServoMotor motor in motorConfig_.Motors)
                    {
                        motor.ImageDir = initInfo.ImageDir;
                    }
                }
                #endregion

                // 初期化
                ISoftTypeDriverFunction selected;
                // The returned list is discarded. The call still walks every driver–motor pair and
                // takes Substring(4, 2) of each matched motor's SoftType, so a SoftType shorter
                // than six characters throws here during initialisation rather than on the first
                // enumeration.
                this.EnumSoftTypeDriverFunction(out selected);
            }
        }


        #region IDeviceConnectService メンバ

        /// <summary>
        /// デバイスアドレスコンフィグ情報
        /// </summary>
        private DeviceAddressConfig addressConfig_;

        /// <summary>
        /// ドライバコンフィグ情報
        /// </summary>
        private ServoDriverConfig driversConfig_;

        /// <summary>
        /// 標準モータコンフィグ情報
        /// </summary>
        private ServoMotorConfig motorConfig_;

        /// <summary>
        /// 標準エンコーダコンフィグ情報①
        /// </summary>
        private Encoder1Config encoder1Config_;

        /// <summary>
        /// 標準エンコーダコンフィグ情報②
        /// </summary>
        private Encoder2Config encoder2Config_;

        /// <summary>
        /// 磁極センサコンフィグ情報
        /// </summary>
        private MagneticPoleSensorConfig sensorConfig_;


        /// <summary>
        /// USB情報取得
        /// </summary>
        private Usb.Usb usb_ = new Usb.Usb();

        /// <summary>
        /// 接続デバイスとの再接続を行うイベントです。
        /// </summary>
        public event ConnectedEventHandler Connected;

        /// <summary>
        /// 再接続１条件を取得、または設定します。
        /// </summary>
        public RestartCondition RestartCondition { get; set; }

        /// <summary>
        /// 再接続２条件を取得、または設定します。
        /// </summary>
        public RestartCondition SwitchFunctionModeCondition { get; set; }

        /// <summary>
        /// ドライバシリーズ情報の列挙
        /// </summary>
        /// <returns>ドライバシリーズ情報の列挙</returns>
        IList<IDriverSeries> IDeviceConnectService.EnumDriverSeries()
        {
            DriverSeries selected;
            // null stands for no chosen driver, and the chosen series from the out parameter is
            // dropped; only the list reaches the caller.
            return this.EnumDriverSeries(null, out selected);
        }

        /// <summary>
        /// ソフトタイプ用ドライバ機能情報の列挙
        /// </summary>
        /// <returns>ソフトタイプ用ドライバ機能情報の列挙</returns>
        IList<ISoftTypeDriverFunction> IDeviceConnectService.EnumSoftTypeDriverFunction()
        {
            ISoftTypeDriverFunction selected;
            // Forwards to the private overload and drops its default pick, which is the first code
            // after sorting.
            return this.EnumSoftTypeDriverFunction(out selected);
        }

        /// <summary>
        /// ソフトタイプ用ドライバ機能情報の列挙
        /// </summary>
        /// <returns>ソフトタイプ用ドライバ機能情報の列挙</returns>
        private IList<ISoftTypeDriverFunction> EnumSoftTypeDriverFunction(out ISoftTypeDriverFunction selected)
        {
            // Collects the distinct two-character function codes at SoftType positions 4–5
            // (zero-based) of each motor whose DriverKey equals some driver's DriverKey. Motors
            // with no matching driver contribute nothing. Each code becomes one
            // SoftTypeDriverFunction.
            List<ISoftTypeDriverFunction> ret = new List<ISoftTypeDriverFunction>();

            List<string> DriverFunctionlist = new List<string>();
            // Drivers × motors nested loop: a motor is visited once for each driver that shares
            // its key, and the Contains check keeps only the first copy of each code.
            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int n = 0; n < motorConfig_.Motors.Count; n++)
                {
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[n].DriverKey)
                    {
                        // Needs SoftType to be at least six characters long, otherwise Substring
                        // throws ArgumentOutOfRangeException.
                        string DriverFunction = motorConfig_.Motors[n].SoftType.Substring(4, 2); ;
                        if (!(DriverFunctionlist.Contains(DriverFunction)))
                        {
                            DriverFunctionlist.Add(DriverFunction);
                        }
                    }
                }
            }
            // Sort uses the default culture-aware string comparer, and the default pick follows
            // that order; e.g. codes found as "B2" then "A1" end up as "A1", "B2", and "A1"
            // becomes the pick.
            DriverFunctionlist.Sort();

            for (int j = 0; j < DriverFunctionlist.Count; j++)
            {
                SoftTypeDriverFunction DriverFunctionInfo = new SoftTypeDriverFunction();
                DriverFunctionInfo.DriverFunction = DriverFunctionlist[j];
                ret.Add(DriverFunctionInfo);
            }
            // The default pick is the first sorted entry, or null when no driver–motor pair
            // matched.
            selected = ret.Count > 0 ? ret[0] : null;
            return ret;
        }

        /// <summary>
        /// ソフトタイプ用入力電源情報の列挙
        /// </summary>
        /// <param name="driverfunction">ドライバ機能</param>
        /// <returns>ソフトタイプ用入力電源情報の列挙</returns>
        IList<ISoftTypeInputPower> IDeviceConnectService.EnumSoftTypeInputPower(string driverfunction)
        {
            ISoftTypeInputPower selected;
            // Forwards to the private overload and keeps only the list.
            return this.EnumSoftTypeInputPower(driverfunction, out selected);
        }
        private IList<ISoftTypeInputPower> EnumSoftTypeInputPower(string driverfunction, out ISoftTypeInputPower selected)
        {
            // Same walk as the function enumeration, but keeps only motors whose function code
            // equals driverfunction and gathers the one-character input-power code at SoftType
            // position 6.
            List<ISoftTypeInputPower> ret = new List<ISoftTypeInputPower>();

            List<string> inputpowerlist = new List<string>();
            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int n = 0; n < motorConfig_.Motors.Count; n++)
                {
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[n].DriverKey)
                    {
                        string DriverFunction = motorConfig_.Motors[n].SoftType.Substring(4, 2);
                        // string == compares exactly and case-sensitively, so a null or unknown
                        // driverfunction matches nothing and yields an empty list with a null
                        // pick.
                        if (DriverFunction == driverfunction)
                        {
                            // Needs SoftType to be at least seven characters long.
                            string inputpower = motorConfig_.Motors[n].SoftType.Substring(6, 1);
                            if (!(inputpowerlist.Contains(inputpower)))
                            {
                                inputpowerlist.Add(inputpower);
                            }
                        }
                    }
                }
            }
            inputpowerlist.Sort();

            for (int j = 0; j < inputpowerlist.Count; j++)
            {
                SoftTypeInputPower autodetectinputpowerInfo = new SoftTypeInputPower();
                autodetectinputpowerInfo.InputPower = inputpowerlist[j];
                ret.Add(autodetectinputpowerInfo);
            }
            // First sorted input-power code, or null when nothing matched.
            selected = ret.Count > 0 ? ret[0] : null;
            return ret;
        }

        /// <summary>
        /// ソフトタイプ用電源容量情報の列挙
        /// </summary>
        /// <param name="driverfunction">ドライバ機能</param>
        /// <param name="inputpower">入力電源</param>
        IList<ISoftTypePowerValue> IDeviceConnectService.EnumSoftTypePowerValue(string driverfunction, string inputpower)
        {
            ISoftTypePowerValue selected;
            // Forwards to the private overload and keeps only the list.
            return this.EnumSoftTypePowerValue(driverfunction, inputpower, out selected);
        }
        private IList<ISoftTypePowerValue> EnumSoftTypePowerValue(string driverfunction, string inputpower, out ISoftTypePowerValue selected)
        {
            // Narrows by function (positions 4–5) and input power (position 6), then gathers the
            // three-character capacity code at positions 7–9.
            List<ISoftTypePowerValue> ret = new List<ISoftTypePowerValue>();

            List<string> powervaluelist = new List<string>();
            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int n = 0; n < motorConfig_.Motors.Count; n++)
                {
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[n].DriverKey)
                    {
                        string DriverFunction = motorConfig_.Motors[n].SoftType.Substring(4, 2);
                        if (DriverFunction != string.Empty)
                        {
                            if (DriverFunction == driverfunction)
                            {
                                string checkinputpower = motorConfig_.Motors[n].SoftType.Substring(6, 1);
                                // An empty inputpower makes every motor fail this check, so the
                                // result is an empty list rather than all capacities.
                                if (inputpower != string.Empty)
                                {
                                    if (checkinputpower == inputpower)
                                    {
                                        // Needs SoftType to be at least ten characters long.
                                        string powervalue = motorConfig_.Motors[n].SoftType.Substring(7, 3);
                                        if (!(powervaluelist.Contains(powervalue)))
                                        {
                                            powervaluelist.Add(powervalue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Codes are compared as text. All of them are three characters, so digit codes line up
            // as their numbers would; e.g. "050" sorts before "100".
            powervaluelist.Sort();

            for (int j = 0; j < powervaluelist.Count; j++)
            {
                SoftTypePowerValue inputpowerInfo = new SoftTypePowerValue();
                inputpowerInfo.PowerValue = powervaluelist[j];
                ret.Add(inputpowerInfo);
            }
            selected = ret.Count > 0 ? ret[0] : null;
            return ret;
        }

        /// <summary>
        /// ソフトタイプ用モータタイプ情報の列挙
        /// </summary>
        /// <param name="driverfunction">ドライバ機能</param>
        /// <param name="inputpower">入力電源</param>
        /// <param name="powervalue">容量</param>
        IList<ISoftTypeMotorType> IDeviceConnectService.EnumSoftTypeMotorType(string driverfunction, string inputpower, string powervalue)
        {
            ISoftTypeMotorType selected;
            // Forwards to the private overload and keeps only the list.
            return this.EnumSoftTypeMotorType(driverfunction, inputpower, powervalue, out selected);
        }

        private IList<ISoftTypeMotorType> EnumSoftTypeMotorType(string driverfunction, string inputpower, string powervalue, out ISoftTypeMotorType selected)
        {
            // Adds a capacity filter (positions 7–9) and gathers the one-character motor-type code
            // at SoftType position 12.
            List<ISoftTypeMotorType> ret = new List<ISoftTypeMotorType>();

            List<string> motortypelist = new List<string>();

            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int n = 0; n < motorConfig_.Motors.Count; n++)
                {
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[n].DriverKey)
                    {
                        string DriverFunction = motorConfig_.Motors[n].SoftType.Substring(4, 2);
                        if (DriverFunction != string.Empty)
                        {
                            if (DriverFunction == driverfunction)
                            {
                                string checkinputpower = motorConfig_.Motors[n].SoftType.Substring(6, 1);
                                if (inputpower != string.Empty)
                                {
                                    if (checkinputpower == inputpower)
                                    {
                                        string checkPOWERVALUE = motorConfig_.Motors[n].SoftType.Substring(7, 3);
                                        // As with inputpower, an empty powervalue makes every
                                        // motor fail, so the list is empty.
                                        if (powervalue != string.Empty)
                                        {
                                            if (checkPOWERVALUE == powervalue)
                                            {
                                                // Needs SoftType to be at least thirteen characters
                                                // long.
                                                string motortype = motorConfig_.Motors[n].SoftType.Substring(12, 1);
                                                if (!(motortypelist.Contains(motortype)))
                                                {
                                                    motortypelist.Add(motortype);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            motortypelist.Sort();

            for (int j = 0; j < motortypelist.Count; j++)
            {
                SoftTypeMotorType motortypeInfo = new SoftTypeMotorType();
                motortypeInfo.MotorType = motortypelist[j];
                ret.Add(motortypeInfo);
            }
            // First sorted motor-type code, or null when nothing matched.
            selected = ret.Count > 0 ? ret[0] : null;
            return ret;
        }

        /// <summary>
        /// ソフトタイプ用オプション情報の列挙
        /// </summary>
        /// <param name="driverfunction">ドライバ機能</param>
        /// <param name="inputpower">入力電源</param>
        /// <param name="powervalue">容量</param>
        /// <param name="motortype">モータタイプ</param>
        IList<ISoftTypeOption> IDeviceConnectService.EnumSoftTypeOption(string driverfunction, string inputpower, string powervalue, string motortype)
        {
            ISoftTypeOption selected;
            // Forwards to the private overload and keeps only the list.
            return this.EnumSoftTypeOption(driverfunction, inputpower, powervalue, motortype, out selected);
        }

        private IList<ISoftTypeOption> EnumSoftTypeOption(string driverfunction, string inputpower, string powervalue, string motortype, out ISoftTypeOption selected)
        {
            // Unlike the earlier enumerations, this one splits SoftType on '-' and reads from the
            // parts. Part 1 supplies the function (chars 0–1), input power (char 2) and capacity
            // (chars 3–5). Part 2 char 0 is the motor type, and the whole of part 3 is the option.
            List<ISoftTypeOption> ret = new List<ISoftTypeOption>();

            List<string> optionlist = new List<string>();
            char delimiter = '-';

            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int n = 0; n < motorConfig_.Motors.Count; n++)
                {
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[n].DriverKey)
                    {
                        // Every matched motor needs at least four parts, or SoftTypeSplit[3]
                        // throws IndexOutOfRangeException. Part 1 needs six characters and part 2
                        // at least one, or Substring throws.
                        string[] SoftTypeSplit = motorConfig_.Motors[n].SoftType.Split(delimiter);
                        string DriverFunction = SoftTypeSplit[1].Substring(0, 2);
                        if (DriverFunction != string.Empty)
                        {
                            if (DriverFunction == driverfunction)
                            {
                                string checkinputpower = SoftTypeSplit[1].Substring(2, 1);
                                if (inputpower != string.Empty)
                                {
                                    if (checkinputpower == inputpower)
                                    {
                                        string checkPOWERVALUE = SoftTypeSplit[1].Substring(3, 3);
                                        if (powervalue != string.Empty)
                                        {
                                            if (checkPOWERVALUE == powervalue)
                                            {
                                                string checkmotortype = SoftTypeSplit[2].Substring(0, 1);
                                                // An empty motortype filters out every motor, as the
                                                // empty-argument checks above do.
                                                if (motortype != string.Empty)
                                                {
                                                    if (checkmotortype == motortype)
                                                    {
                                                        string op = string.Empty;
                                                        // The option is a whole part, so it can be any
                                                        // length. Split keeps empty entries, so adjacent
                                                        // dashes give an empty option.
                                                        op = SoftTypeSplit[3];
                                                        if (!(optionlist.Contains(op)))
                                                        {
                                                            optionlist.Add(op);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Options are sorted with the default comparer, so an empty option, if present, comes
            // first and becomes the pick.
            optionlist.Sort();

            for (int j = 0; j < optionlist.Count; j++)
            {

                SoftTypeOption OptionInfo = new SoftTypeOption();
                OptionInfo.Option = optionlist[j];
                ret.Add(OptionInfo);
            }

            // First sorted option, or null when nothing matched.
            selected = ret.Count > 0 ? ret[0] : null;
            return ret;
        }

        /// <summary>
        /// ソフトタイプ用サブシリーズ情報の列挙
        /// </summary>
        /// <param name="driverfunction">ドライバ機能</param>
        /// <param name="inputpower">入力電源</param>
        /// <param name="powervalue">容量</param>
        /// <param name="motortype">モータタイプ</param>
        /// <param name="option">オプション</param>
        IList<ISoftTypeSubSeries> IDeviceConnectService.EnumSoftTypeSubSeries(string driverfunction, string inputpower, string powervalue, string motortype, string option)
        {
            ISoftTypeSubSeries selected;
            // Forwards to the private overload and keeps only the list.
            return this.EnumSoftTypeSubSeries(driverfunction, inputpower, powervalue, motortype, option, out selected);
        }

        private IList<ISoftTypeSubSeries> EnumSoftTypeSubSeries(string driverfunction, string inputpower, string powervalue, string motortype, string option, out ISoftTypeSubSeries selected)
        {
            // Applies the same four filters as the option enumeration, then requires an exact
            // match on the option part, and collects the sub-series that follows it.
            List<ISoftTypeSubSeries> ret = new List<ISoftTypeSubSeries>();

            List<string> optionlist = new List<string>();
            char delimiter = '-';

            for (int i = 0; i < driversConfig_.Drivers.Count; i++)
            {
                for (int n = 0; n < motorConfig_.Motors.Count; n++)
                {
                    if (driversConfig_.Drivers[i].DriverKey == motorConfig_.Motors[n].DriverKey)
                    {
                        string[] SoftTypeSplit = motorConfig_.Motors[n].SoftType.Split(delimiter);
                        string DriverFunction = SoftTypeSplit[1].Substring(0, 2);
                        if (DriverFunction != string.Empty)
                        {
                            if (DriverFunction == driverfunction)
                            {
                                string checkinputpower = SoftTypeSplit[1].Substring(2, 1);
                                if (inputpower != string.Empty)
                                {
                                    if (checkinputpower == inputpower)
                                    {
                                        string checkPOWERVALUE = SoftTypeSplit[1].Substring(3, 3);
                                        if (powervalue != string.Empty)
                                        {
                                            if (checkPOWERVALUE == powervalue)
                                            {
                                                string checkmotortype = SoftTypeSplit[2].Substring(0, 1);
                                                if (motortype != string.Empty)
                                                {
                                                    if (checkmotortype == motortype )
                                                    {
                                                        string op = string.Empty;
                                                        op = SoftTypeSplit[3];
                                                        if (option != string.Empty)
                                                        {
                                                            if (option == op)
                                                            {
                                                                // A SoftType with exactly five parts contributes
                                                                // part 4. Any other count, four or six and more,
                                                                // contributes an empty sub-series, added at most
                                                                // once.
                                                                int count = SoftTypeSplit.Length;
                                                                if (count == 5)
                                                                {
                                                                    string subseries = SoftTypeSplit[4];
                                                                    if (!(optionlist.Contains(subseries)))
                                                                    {
                                                                        optionlist.Add(subseries);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (!(optionlist.Contains(string.Empty)))
                                                                    {
                                                                        optionlist.Add(string.Empty);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // An empty entry sorts before any non-empty one, so when both kinds occur the pick is
            // the empty sub-series; e.g. "X" and "" sort to "", "X".
            optionlist.Sort();

            for (int j = 0; j < optionlist.Count; j++)
            {

                SoftTypeSubSeries SubSeriesInfo = new SoftTypeSubSeries();
                SubSeriesInfo.SubSeries = optionlist[j];
                ret.Add(SubSeriesInfo);
            }

            // First sorted sub-series, or null when nothing matched.
            selected = ret.Count > 0 ? ret[0] : null;
            return ret;
        }

        /// <summary>
        /// エンコーダ入力方向情報の列挙
        /// </summary>
        /// <param name="driverSeries">ドライバシリーズのキー</param>
        /// <param name="driverFunction">ドライバ機能情報</param>
        /// <param name="motorClassification">モータ区分情報のキー</param>
        /// <param name="selectedDirection">エンコーダが選択した方向</param>
        /// <returns>エンコーダ入力方向情報の列挙</returns>
        IList<IEncoderInputDirection> IDeviceConnectService.EnumEncoderInputDirection(string driverSeries, string driverFunction, string motorClassification, int? selectedDirection)
        {
            EncoderInputDirection selectedEncoder;
            // The selected direction found by the private overload is dropped. selectedDirection
            // may be null, and then the device-parameter default decides which entry would count
            // as selected.
            return this.EnumEncoderInputDirection(driverSeries, driverFunction, motorClassification, selectedDirection, out selectedEncoder);
        }

        /// <summary>
        /// 磁極センサ情報の列挙
        /// </summary>
        /// <param name="driverSeries">ドライバシリーズのキー</param>
        /// <param name="driverFunction">ドライバ機能情報</param>
        /// <param name="motorClassification">モータ区分情報のキー</param>
        /// <param name="motorKey">モータキー</param>
        /// <param name="encoderKey">エンコーダキー</param>
        /// <param name="defaultSensor">デフォルト磁極センサ情報</param>
        IList<IPoleSensor> IDeviceConnectService.EnumPoleSensor(string driverSeries, string driverFunction, string motorClassification, string motorKey, string encoderKey, out IPoleSensor defaultSensor)
        {
            // Passes no selected sensor, so defaultSensor is the candidate whose type equals
            // device parameter P068, or null when none does.
            return this.EnumPoleSensor(driverSeries, driverFunction, motorClassification, motorKey, encoderKey, null, out defaultSensor);
        }

        /// <summary>
        /// 指定デバイスパラメータの取得
        /// </summary>
        /// <param name="driverSeries">ドライバシリーズ</param>
        /// <param name="driverFunction">ドライバ機能</param>
        /// <param name="motorClassification">モータ区分</param>
        /// <param name="paramNo">パラメータ番号</param>
        DeviceParameter<T> IDeviceConnectService.GetDeviceParameter<T>(string driverSeries, string driverFunction, string motorClassification, string paramNo)
        {
            // Reorders the arguments for resourceManager_, which takes the parameter number first
            // and the motor classification before the function. default(T) fills the last slot,
            // the one EnumEncoderInputDirection and EnumPoleSensor fill with 0.
            return resourceManager_.GetDeviceParameter<T>(paramNo, driverSeries, motorClassification, driverFunction, default(T));
        }
        /// <summary>
        /// デバイスとモータ設定情報の読み込み
        /// </summary>
        /// <param name="deviceId">端末ID</param>
        /// <returns>接続デバイス情報</returns>
        DeviceMotorSetting IDeviceConnectService.ReadDeviceMotorSetting(int deviceId)
        {
            // Opens usb_, the field shared with WriteDeviceMotorSetting, not the per-connection
            // Usb that ConnectDevice creates. deviceId plays no part in the read.
            try
            {
                usb_.Open();
            }
            catch (UsbException e)
            {
                // Open failures become a ServiceException that wraps a ConnectionException with
                // the read-error key, the same shape ReadDeviceValue produces for read failures.
                throw new ServiceException(new ZalroRo.DeviceControlTask.ConnectionException(e, "commonUsbReadError"), "commonUsbReadError");
            }

            DeviceMotorSetting deviceData = new DeviceMotorSetting();
            // isDataError is shared by all the reads below. It turns true as soon as one value is
            // outside its configured range and is never reset, while reading goes on so every
            // field is filled.
            bool isDataError = false;
            deviceData.DeviceCapacity = ReadDeviceValue("DeviceCapacity", ref isDataError);
            deviceData.InputVoltage = ReadDeviceValue("InputVoltage", ref isDataError);
            deviceData.PowerType = ReadDeviceValue("PowerType", ref isDataError);
            deviceData.DeviceMotorId = ReadDeviceValue("DeviceMotorId", ref isDataError);

            // The SJ number is read as an integer and kept as its decimal text. It is replaced
            // below with the catalogue form when a motor matches.
            deviceData.SjNo = ReadDeviceValue("SjNumber", ref isDataError).ToString();
            deviceData.MotorNo = ReadDeviceValue("MotorType", ref isDataError);
            deviceData.EncoderNo = ReadDeviceValue("EncoderType", ref isDataError);
            deviceData.EncoderResolution = ReadDeviceValue("EncoderResolution", ref isDataError);
            deviceData.ScaleResolution = ReadDeviceValue("ScaleResolution", ref isDataError);
            deviceData.ScalePitch = ReadDeviceValue("ScalePitch", ref isDataError);
            deviceData.PulsePerScalePitch = ReadDeviceValue("ScalePitchPerPulse", ref isDataError);
            deviceData.ScaleSetRadius = ReadDeviceValue("ScaleSetRadius", ref isDataError);
            deviceData.EncoderInputDirection = ReadDeviceValue("EncoderInputDirection", ref isDataError);
            deviceData.MotorMaxSpeed = ReadDeviceValue("MotorMaxSpeed", ref isDataError);
            deviceData.MagneticPoleSensorType = ReadDeviceValue("MagneticPoleSensorType", ref isDataError);
            deviceData.MagneticPoleSensorOffset = ReadDeviceValue("MagneticPoleSensorOffset", ref isDataError);

            bool isAcess = false;
            // 型式のモータ情報のメタ型IDから、デバイスモータIDの条件を外した配列取得
            List<ServoMotor> motors = SearchMotor(deviceData.SjNo, deviceData.DeviceMotorId, deviceData.MotorNo, out isAcess);
            // When no motor matches the SJ number, motor number and device motor id together, the
            // search is repeated without the motor number. That search matches by SJ alone or,
            // failing that, by device motor id.
            if (motors.Count <= 0)
            {
                motors = SearchMotor(deviceData.SjNo, deviceData.DeviceMotorId, out isAcess);
            }
            // Ends true only when the final list came from the device-motor-id search. A match in
            // the first search, or an SJ match in the fallback, leaves it false.
            deviceData.IsDeviceAccessPermitMode = isAcess;

            if (0 < motors.Count)
            {
                // Takes the catalogue SjNo of the first matched motor. With no match, the raw
                // decimal text read from the device stays.
                deviceData.SjNo = motors[0].SjNo;
            }
            // Values outside their range are still returned in deviceData; this flag is the only
            // sign of it.
            deviceData.IsDataError = isDataError;

            return deviceData;
        }

        /// <summary>
        /// デバイスとモータ設定情報の書き込み
        /// </summary>
        /// <param name="deviceId">端末ID</param>
        /// <param name="deviceData">接続デバイス情報</param>
        void IDeviceConnectService.WriteDeviceMotorSetting(int deviceId, DeviceMotorSetting deviceData)
        {
            try
            {
                // Uses the shared usb_, and deviceId plays no part. Open failures become a
                // ServiceException with the write-error key that wraps the UsbException itself,
                // unlike the read path, which wraps a ConnectionException.
                this.usb_.Open();
            }
            catch (UsbException e)
            {
                throw new ServiceException(e, "commonUsbWriteError");
            }

            // MotorType is written first and in every case. WriteDeviceValue skips it without
            // error when it is out of range.
            this.WriteDeviceValue("MotorType", deviceData.MotorNo);
            // For the special motor number only MotorType is written, and the encoder, scale,
            // direction and pole-sensor values on the device stay as they are. Capacity, voltage,
            // power type and SJ number are never written by this method.
            if (deviceData.MotorNo != SPECIAL_MOTOR)
            {
                this.WriteDeviceValue("EncoderType", deviceData.EncoderNo);
                this.WriteDeviceValue("EncoderResolution", deviceData.EncoderResolution);
                this.WriteDeviceValue("ScaleResolution", deviceData.ScaleResolution);
                this.WriteDeviceValue("ScalePitch", deviceData.ScalePitch);
                this.WriteDeviceValue("ScalePitchPerPulse", deviceData.PulsePerScalePitch);
                this.WriteDeviceValue("ScaleSetRadius", deviceData.ScaleSetRadius);
                this.WriteDeviceValue("EncoderInputDirection", deviceData.EncoderInputDirection);
                this.WriteDeviceValue("MagneticPoleSensorType", deviceData.MagneticPoleSensorType);
                this.WriteDeviceValue("MagneticPoleSensorOffset", deviceData.MagneticPoleSensorOffset);
            }
        }

        /// <summary>
        /// デバイス選択
        /// </summary>
        /// <param name="device">デバイス情報設定</param>
        /// <param name="isSpecialMotorMode">特殊モータモード</param>
        /// <returns>デバイス設定結果</returns>
        DeviceSelection IDeviceConnectService.SelectDevice(DeviceMotorSetting device, bool isSpecialMotorMode)
        {
            // Narrows in stages: motors by SJ or device motor id, then driver by power settings,
            // then motor by driver key and number, then encoder rows, encoder type, resolution,
            // input direction and pole sensor. A stage that leaves nothing to work with sets
            // Result, fills what lists it can and returns. Encoder-level misses only set the
            // cancel flag, so the remaining lists are still built.
            DeviceSelection selection = new DeviceSelection();
            bool isDeviceAccessable = false;

            // 型式のモータ情報のメタ型IDから、デバイスモータIDの条件を外した配列取得
            List<ServoMotor> motors = SearchMotor(device.SjNo, device.DeviceMotorId, out isDeviceAccessable);
            if (motors.Count == 0)
            {
                selection.Result = SelectDeviceResult.DriverMotorNotFound;
                return selection;
            }

            // 電源区分、定格、交直流、入力からドライバを割り出す
            ServoDriver driver = SearchDriver(motors, device.MainPowerType, device.InputPowerType, device.InputVoltage, device.DeviceCapacity);
            if (driver == null)
            {
                selection.Result = SelectDeviceResult.DriverNotFound;
                // Fills the driver lists as far as a relaxed search allows, dropping main power
                // type first, then capacity, then input type and voltage.
                SelectDeviceForDriverNotFound(motors, device, selection);
                return selection;
            }

            // Fills the whole driver hierarchy and returns the selected main power, from which the
            // motor lists below are enumerated.
            DriverMainPower driverMainPower = ServoDriverToDeviceSelection(driver, selection);

            // ドライバをもとに、絞り込み済みのドライバのメタ型IDから、メタ型IDからモータを割り出す
            ServoMotor motor = motors.Find(delegate(ServoMotor motor1)
            {
                // Both the driver key and the motor number must match. A motor entry for another
                // driver with the same number is not taken.
                return (motor1.DriverKey == driver.DriverKey) && (motor1.MotorNo == device.MotorNo);
            });

            if (motor == null)
            {
                selection.Result = SelectDeviceResult.MotorNotFound;
                SelectDeviceForMotorNotFound(motors, driver, driverMainPower, selection);
                return selection;
            }

            // Either flag makes the encoder searches ignore encoder keys: SearchEncoder2 matches
            // by number over all encoder ② entries, and IsMatchEncoder1 skips its key test.
            bool isSpecialMotor = isSpecialMotorMode || (motor.MotorNo == SPECIAL_MOTOR);
            // All encoder ① rows for this motor. With none, no encoder choice can be offered, so
            // only the motor lists are filled.
            List<Encoder1> encoderList1 = SearchEncoder1(motor);
            if (encoderList1.Count == 0)
            {
                selection.Result = SelectDeviceResult.Encoder1NotFound;
                SelectDeviceForEncoderNotFound(driver, motor, driverMainPower, isSpecialMotor, selection);
                return selection;
            }

            bool isCancelByEncoding = false;
            // The device's encoder number is tried first. If it is absent, Result becomes
            // Encoder2NotFound and a fallback takes any related encoder ② only so the type list
            // can be built. Encoder ① is then not searched, and encoder1 stays null.
            Encoder2 encoder2 = SearchEncoder2(encoderList1, device.EncoderNo, isSpecialMotor);
            if (encoder2 == null)
            {
                selection.Result = SelectDeviceResult.Encoder2NotFound;
                isCancelByEncoding = true;

                encoder2 = SearchEncoder2(encoderList1, isSpecialMotor);
                if (encoder2 == null)
                {
                    SelectDeviceForEncoderNotFound(driver, motor, driverMainPower, isSpecialMotor, selection);
                    return selection;
                }
            }

            Encoder1 encoder1 = null;
            if (!isCancelByEncoding)
            {
                // Needs a row that has encoder ②'s key (unless the motor is special) and the
                // device resolution, where a row with null resolution accepts any value; e.g.
                // resolution 17 matches rows holding 17 or null.
                encoder1 = SearchEncoder1(encoderList1, encoder2.EncoderKey, device.EncoderResolution, isSpecialMotor);
                if (encoder1 == null)
                {
                    selection.Result = SelectDeviceResult.Encoder1NotFound;
                    isCancelByEncoding = true;
                }
            }

            // Null when no catalogue sensor has this type. The helper then leaves the sensor
            // unselected, and the check further down reports it.
            MagneticPoleSensor sensor = SearchMagneticPoleSensor(device.MagneticPoleSensorType);
            // Result must already hold any encoder failure before this call, because the helper
            // reads it to decide which encoder picks to keep.
            ServoMotorToDeviceSelection(driver, motor, isSpecialMotor, encoder1, encoder2, device.EncoderInputDirection, sensor, driverMainPower, selection);
            // Candidates exist but none equals the device's direction, so the selection counts as
            // an encoder failure.
            if (0 < selection.EncoderInputDirectionList.Count && selection.SelectedEncoderInputDirection == null)
            {
                selection.Result = SelectDeviceResult.Encoder1NotFound;
                isCancelByEncoding = true;
            }

            // Runs after the direction check, so when both fail Result ends as PoleSensorNotFound.
            // The sensor list is empty whenever encoder1 is null, and this check then cannot fire.
            if (0 < selection.PoleSensorList.Count && selection.SelectedPoleSensor == null)
            {
                selection.Result = SelectDeviceResult.PoleSensorNotFound;
                isCancelByEncoding = true;
            }

            // Success only when no stage set the cancel flag. Otherwise Result keeps the last
            // failure written.
            if (!isCancelByEncoding)
            {
                selection.Result = SelectDeviceResult.Success;
            }

            return selection;
        }

        /// <summary>
        /// デバイス選択(ソフトタイプからの設定)
        /// </summary>
        /// <param name="settings">デバイス情報設定</param>
        /// <param name="isSpecialMotorMode">特殊モータモード</param>
        /// <returns>デバイス設定結果</returns>
        DeviceSelection IDeviceConnectService.SelectDevice(IList<string> settings, bool isSpecialMotorMode)
        {
            // settings is positional: 0 function, 1 sub-series, 2 series, 3 version, 4 input-power
            // caption, 5 capacity caption, 6 main power type, 7–9 motor fields, 11 encoder number,
            // 12 resolution, 13 input direction, 19 pole-sensor type. Index 19 is read on every
            // path that reaches the sensor step, so a shorter list throws there.
            DeviceSelection selection = new DeviceSelection();

            // ソフトタイプから検索
            string driverFunctionKey = settings[0];
            string driverSubSeriesKey = settings[1];
            string driverSeriesKey = settings[2];
            string driverVersion = settings[3];
            string capacityCaption = settings[5];
            string inputPowerCaption = settings[4];
            string mainPowerTypeKey = settings[6];

            // Entry 22 is present only in longer lists, so it is read behind this count check.
            if (settings.Count >= 23)
            {
                // MNFの場合
                string optionMNF = settings[22];
            }

            // ドライバ情報を割り出す
            ServoDriver driver = SearchDriver(driverSeriesKey, driverSubSeriesKey, driverFunctionKey, driverVersion, inputPowerCaption, capacityCaption, mainPowerTypeKey);
            // The search required all seven keys, except that a null or empty version accepts any
            // driver version. The first catalogue match wins.
            if (driver == null)
            {
                selection.Result = SelectDeviceResult.DriverNotFound;
                // Retries with fewer keys each time, dropping main power, capacity, input power,
                // version, function and sub-series in turn, and fills lists only as deep as the
                // last match supports.
                SelectDeviceForDriverNotFound(driverSeriesKey, driverSubSeriesKey, driverFunctionKey, driverVersion, inputPowerCaption, capacityCaption, selection);
                return selection;
            }
            DriverMainPower driverMainPower = ServoDriverToDeviceSelection(driver, selection);

            // The motor must belong to the driver just chosen, so the driver's own key is used for
            // the motor search.
            string competiblityMotorKey = driver.DriverKey;
            string motorClasification = settings[9];
            string motorSeries = settings[7];
            string motorModel = settings[8];

            // Argument positions decide the match: settings[9] goes to the SJ check
            // (ContainsSjNo), settings[7] is compared with the decimal text of MotorNo, and
            // settings[8] with MotorClassificationKey.
            ServoMotor motor = SearchMotor(competiblityMotorKey, motorClasification, motorSeries, motorModel);
            if (motor == null)
            {
                selection.Result = SelectDeviceResult.MotorNotFound;
                // Falls back by dropping the classification, then the motor number, then the SJ,
                // always within the chosen driver's key.
                SelectDeviceForMotorNotFound(driverMainPower, competiblityMotorKey, motorClasification, motorSeries, selection);
                return selection;
            }

            // Either the caller's mode or the catalogue motor number makes the encoder searches
            // below ignore encoder keys.
            bool isSpecialMotor = isSpecialMotorMode || (motor.MotorNo == SPECIAL_MOTOR);
            List<Encoder1> encoderList1 = SearchEncoder1(motor);
            if (encoderList1.Count == 0)
            {
                selection.Result = SelectDeviceResult.Encoder1NotFound;
                SelectDeviceForEncoderNotFound(driver, motor, driverMainPower, isSpecialMotor, selection);
                return selection;
            }

            bool isCancelByEncoding = false;

            int encoderProduct;
            // TryParse leaves 0 when the entry is not an integer, so a blank entry searches for
            // encoder number 0.
            int.TryParse(settings[11], out encoderProduct);

            Encoder2 encoder2 = SearchEncoder2(encoderList1, encoderProduct, isSpecialMotor);
            if (encoder2 == null)
            {
                selection.Result = SelectDeviceResult.Encoder2NotFound;
                isCancelByEncoding = true;

                encoder2 = SearchEncoder2(encoderList1, isSpecialMotor);
                if (encoder2 == null)
                {
                    SelectDeviceForEncoderNotFound(driver, motor, driverMainPower, isSpecialMotor, selection);
                    return selection;
                }
            }

            Encoder1 encoder1 = null;
            if (!isCancelByEncoding)
            {
                int resolution;
                // An unparsable resolution becomes 0. Rows with null resolution still match it, as
                // they match any value.
                int.TryParse(settings[12], out resolution);

                encoder1 = SearchEncoder1(encoderList1, encoder2.EncoderKey, resolution, isSpecialMotor);
                if (encoder1 == null)
                {
                    selection.Result = SelectDeviceResult.Encoder1NotFound;
                    isCancelByEncoding = true;
                }
            }

            MagneticPoleSensor sensor = null;
            int magneticPoleSensorType;
            // An unparsable sensor type leaves the sensor null, and the P068 default is selected below.
            bool hasMagnetic = int.TryParse(settings[19], out magneticPoleSensorType);
            if (hasMagnetic)
            {
                sensor = SearchMagneticPoleSensor(magneticPoleSensorType);
            }

            int? encoderInputDirection = null;
            int direction = 0;
            // An unparsable direction leaves encoderInputDirection null, so the P066 default
            // decides which entry is selected.
            if (int.TryParse(settings[13], out direction))
            {
                encoderInputDirection = direction;
            }

            ServoMotorToDeviceSelection(driver, motor, isSpecialMotor, encoder1, encoder2, encoderInputDirection, sensor, driverMainPower, selection);
            // With no sensor type given, the helper leaves SelectedPoleSensor unset. This call
            // fills it with the P068 default for the chosen motor and encoder ①, which may be null
            // and then leads to PoleSensorNotFound below.
            if (!hasMagnetic && (encoder1 != null))
            {
                IPoleSensor defaultSensor;
                EnumPoleSensor(driver.DriverSeriesKey, driver.DriverFunctionKey, motor.MotorClassificationKey, motor.MotorKey, encoder1.EncoderKey, null, out defaultSensor);
                selection.SelectedPoleSensor = defaultSensor;
            }

            // Same closing checks as the other SelectDevice overload: a direction failure and then
            // a sensor failure, with the sensor result winning when both occur.
            if (0 < selection.EncoderInputDirectionList.Count && selection.SelectedEncoderInputDirection == null)
            {
                selection.Result = SelectDeviceResult.Encoder1NotFound;
                isCancelByEncoding = true;
            }

            if (0 < selection.PoleSensorList.Count && selection.SelectedPoleSensor == null)
            {
                selection.Result = SelectDeviceResult.PoleSensorNotFound;
                isCancelByEncoding = true;
            }

            if (!isCancelByEncoding)
            {
                selection.Result = SelectDeviceResult.Success;
            }

            return selection;
        }



        /// <summary>
        /// デバイスモデルID指定による一人用システムへのデバイス登録
        /// </summary>
        /// <param name="modelId">デバイスモデルＩＤ</param>
        /// <param name="password">パスワード</param>
        void IDeviceConnectService.ImportDevice(string modelId, string password)
        {
            // Extracts into a ZalroRo folder under the user's Personal (Documents) folder. Earlier
            // contents are deleted first, so only this model's files are there.
            string exractContextDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            exractContextDir = Path.Combine(exractContextDir, "ZalroRo");
            DeleteTmpModelData(exractContextDir);

            string modelDataDirPath = string.Empty;
            try
            {
                // A failure of the unzip or of loading Manage.xml is logged, the folder is
                // removed, and the error is reported as notIdentifyModelMessage.
                modelDataDirPath = DecompressModelData(exractContextDir, modelId, password);
            }
            catch (Exception e)
            {
                // 解凍失敗処理
                Logger.ErrorException(LOG_EVENT_ID, e);
                DeleteTmpModelData(exractContextDir);
                throw new ServiceException(e, "notIdentifyModelMessage");
            }

            // Base resources sit in a Resources folder beside the entry assembly. With no entry
            // assembly the path is simply the relative "Resources".
            string baseDirPath = Path.Combine(GetApplicationDirectioryPath(), @"Resources");
            try
            {
                // An already merged model is rejected. The temporary folder is removed before the
                // exception, and the catch below rethrows it unchanged.
                if (ModelMerge.IsMerged(baseDirPath, modelDataDirPath))
                {
                    DeleteTmpModelData(exractContextDir);
                    throw new ServiceException("importedModelIDMessage");
                }

                // The merge gets the base and extracted directories plus the catalogue file names.
                // The temporary folder is removed only after the merge returns.
                ModelMerge.Merge(CreateModelMergeParameter(baseDirPath, modelDataDirPath));
                DeleteTmpModelData(exractContextDir);
            }
            catch (ServiceException)
            {
                throw;
            }
            catch (ZalroRoException e)
            {
                // MessageArgs must start with two boxed ints, process then cause. They are logged
                // and passed on as message arguments with the exception's own key.
                int errProcess = (int)e.MessageArgs[0];
                int errCause = (int)e.MessageArgs[1];
                Logger.Error(LOG_EVENT_ID, "Error process:{0}, cause:{1}", errProcess, errCause);
                Logger.ErrorException(LOG_EVENT_ID, e);
                DeleteTmpModelData(exractContextDir);

                throw new ServiceException(e, e.MessageKey, errProcess, errCause);
            }
        }

        /// <summary>
        /// デバイス接続
        /// </summary>
        /// <param name="deviceId">デバイス接続ID</param>
        /// <param name="setting">デバイス設定情報</param>
        /// <returns>デバイス接続情報</returns>
        ConnectingDevice IDeviceConnectService.ConnectDevice(int deviceId, DeviceMotorSetting setting)
        {
            // Each connection gets its own Usb instance and scheduler, separate from the usb_
            // field used by the setting read and write. The scheduler is started before the
            // ConnectingDevice is returned, and setting is only carried inside it.
            VphConnection connection = new VphConnection(new Usb.Usb());
            TaskScheduler scheduler = new TaskScheduler(connection);
            scheduler.Start();
            return new ConnectingDevice(connection, scheduler, setting);
        }

        /// <summary>
        /// デバイス切断
        /// </summary>
        /// <param name="connection">デバイス接続情報</param>
        void IDeviceConnectService.DisconnectDevice(ConnectingDevice connection)
        {
            // A null connection part or scheduler is treated as a connection that is already
            // disposed.
            ZalroRo.DeviceControls.DeviceConnection deviceConnection = connection.DeviceConnection;
            TaskScheduler scheduler = connection.DeviceControlTaskScheduler;

            if (deviceConnection == null || scheduler == null)
            {
                throw new InvalidOperationException("Dispose済");
            }

            if (scheduler != null)
            {
                // Stops the scheduler first, then disconnects the device, then disposes the
                // ConnectingDevice.
                scheduler.Stop();
            }
            if (deviceConnection != null)
            {
                deviceConnection.Disconnect();
            }

            connection.Dispose();
        }

        /// <summary>
        /// デバイス一時切断
        /// </summary>
        /// <param name="connection">デバイス接続情報</param>
        void IDeviceConnectService.SusppendDevice(ConnectingDevice connection)
        {
            ZalroRo.DeviceControls.DeviceConnection deviceConnection = connection.DeviceConnection;
            TaskScheduler scheduler = connection.DeviceControlTaskScheduler;

            if (deviceConnection == null || scheduler == null)
            {
                throw new InvalidOperationException("Dispose済");
            }

            try
            {
                // Tasks are paused before the connection is suspended. If pausing fails, the
                // connection is not suspended, and the error is rethrown with its message key.
                scheduler.PauseAllTask();
            }
            catch (TaskPausingException e)
            {
                throw new ServiceException(e, e.MessageKey);
            }

            try
            {
                deviceConnection.Suspend();
            }
            catch (DeviceControlException e)
            {
                throw new ServiceException(e, e.MessageKey);
            }
        }

        /// <summary>
        /// デバイス再レジューム
        /// </summary>
        /// <param name="connection">デバイス接続情報</param>
        void IDeviceConnectService.ResumeDevice(ConnectingDevice connection)
        {
            // Only the connection is checked and resumed. The scheduler is neither checked nor
            // touched here.
            ZalroRo.DeviceControls.DeviceConnection deviceConnection = connection.DeviceConnection;
            if (deviceConnection == null)
            {
                throw new InvalidOperationException("Dispose済");
            }

            try
            {
                deviceConnection.Resume();
            }
            catch (DeviceControlException e)
            {
                throw new ServiceException(e, e.MessageKey);
            }
        }

        /// <summary>
        /// デバイス再接続
        /// </summary>
        /// <param name="deviceStatusList">状態一覧（デバイス）</param>
        /// <param name="encoderStatusList">状態一覧（エンコーダ）</param>
        /// <param name="motorStatusList">状態一覧（モータ）</param>
        void IDeviceConnectService.ReconnectDevice(List<DeviceStatus> deviceStatusList,
                                                   List<DeviceStatus> encoderStatusList,
                                                   List<DeviceStatus> motorStatusList)
        {
            // Packs the three status lists into event args and raises Connected. With no
            // subscribers nothing happens.
            ConnectedEventArgs args = new ConnectedEventArgs();
            args.DeviceStatusList = deviceStatusList;
            args.EncoderStatusList = encoderStatusList;
            args.MotorStatusList = motorStatusList;

            if (Connected != null)
            {
                Connected(this, args);
            }
        }

        /// <summary>
        /// デバイス再起動
        /// </summary>
        /// <param name="connection">デバイス情報</param>
        void IDeviceConnectService.Restart(ConnectingDevice connection)
        {
            // RestartCondition must be set beforehand, or reading CheckCondition throws
            // NullReferenceException. Its interval fills both timing arguments of the task, and
            // the same check condition drives the restart check started afterwards.
            RestartCheckCondition checkCondition = this.RestartCondition.CheckCondition;

            int interval = checkCondition.Interval;
            RestartTask restartTask = new RestartTask(interval, interval, this.RestartCondition);

            this.Restart(connection, restartTask, checkCondition);
        }

        /// <summary>
        /// デバイス通信モード切替
        /// </summary>
        /// <param name="connection">デバイス情報</param>
        void IDeviceConnectService.SwitchToCommunicationMode(ConnectingDevice connection)
        {
            // Switching to communication mode and to maintenance mode both use
            // SwitchFunctionModeCondition and differ only in the task type.
            RestartCheckCondition checkCondition = this.SwitchFunctionModeCondition.CheckCondition;

            int interval = checkCondition.Interval;
            SwitchToCommunicationModeTask task = new SwitchToCommunicationModeTask(interval, interval, SwitchFunctionModeCondition);

            this.Restart(connection, task, checkCondition);
        }

        /// <summary>
        /// デバイスメンテナンスモード切替
        /// </summary>
        /// <param name="connection">デバイス情報</param>
        void IDeviceConnectService.SwitchToMaintenanceMode(ConnectingDevice connection)
        {
            // Identical to the communication-mode switch except for the task type created.
            RestartCheckCondition checkCondition = this.SwitchFunctionModeCondition.CheckCondition;

            int interval = checkCondition.Interval;
            SwitchToMaintenanceModeTask task = new SwitchToMaintenanceModeTask(interval, interval, SwitchFunctionModeCondition);

            this.Restart(connection, task, checkCondition);
        }

        /// <summary>
        /// 再起動の状態確認
        /// </summary>
        /// <param name="connection">デバイス情報</param>
        /// <returns>再起動の状態</returns>
        RestartStatus IDeviceConnectService.ConfirmRestartStatus(ConnectingDevice connection)
        {
            // A null checker means no restart check is pending, which is reported as Normal.
            RestartCheckTask checker = connection.RestartChecker;
            if (checker == null)
            {
                return RestartStatus.Normal;
            }

            RestartStatus status = checker.Status;
            // Once the checker leaves Restarting it is dropped and IsExecutedRestart is cleared.
            // The final status is therefore returned once, and later calls report Normal.
            if (status != RestartStatus.Restarting)
            {
                connection.RestartChecker = null;
                connection.IsExecutedRestart = false;
            }
            return status;
        }

        /// <summary>
        /// 再起動確認タスクの開始
        /// </summary>
        /// <param name="connection">デバイス情報</param>
        /// <param name="checkCondition">チェック条件</param>
        void IDeviceConnectService.StartRestartCheck(ConnectingDevice connection, RestartCheckCondition checkCondition)
        {
            // Forwards to the private method, which Restart also uses after a restart task
            // finishes.
            this.StartRestartCheck(connection, checkCondition);
        }

        private void StartRestartCheck(ConnectingDevice connection, RestartCheckCondition checkCondition)
        {
            // One checker per connection: a second call while one exists does nothing, even with a
            // different condition.
            if (connection.RestartChecker != null)
            {
                return;
            }

            int interval = checkCondition.Interval;
            RestartCheckTask checker = new RestartCheckTask(interval, interval, checkCondition);
            // Stored on the connection before it is registered and started, so
            // ConfirmRestartStatus can find it as soon as it runs.
            connection.RestartChecker = checker;
            connection.DeviceControlTaskScheduler.RegisterTask(checker);
            checker.Start();
        }
        #endregion


        /// <summary>
        /// 設定ファイルの読み込み
        /// </summary>
        /// <typeparam name="T">設定ファイルの型</typeparam>
        /// <param name="filePath">設定ファイルパス</param>
        /// <returns>設定ファイル</returns>
        private T LoadConfigXml<T>(string filePath)
        {
            try
            {
                // Deserializes the whole file into T, read as UTF-8. Any failure, including a
                // missing file or malformed XML, becomes a ServiceException that carries the path.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                using (StreamReader stream = new StreamReader(filePath, new UTF8Encoding(false)))
                {
                    return (T)xmlSerializer.Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                throw new ServiceException(e, "commonOpenFileErrorWithFilePath", filePath);
            }
        }

        /// <summary>
        /// デバイス値の読み込み
        /// </summary>
        /// <param name="parameterName">デバイスパラメータ名称</param>
        /// <param name="isDataError">データエラーか</param>
        /// <returns>デバイス値</returns>
        private int ReadDeviceValue(string parameterName, ref bool isDataError)
        {
            // Looks up the device number, data type and allowed range by name in the address
            // catalogue. An unknown name is logged and reported as a USB read error.
            Parameter param = addressConfig_.GetParameter(parameterName);
            if (param == null)
            {
                Logger.Information(LOG_EVENT_ID, "ReadDeviceValue/parameterName={0}", parameterName);
                throw new ServiceException("commonUsbReadError");
            }

            int value = 0;
            try
            {
                // Long and Word select the read width. Any other type throws
                // NotSupportedException, which is not wrapped because only UsbException is caught.
                switch (param.DeviceType)
                {
                    case "Long":
                        value = this.usb_.ReadLongData(param.DeviceNo);
                        break;
                    case "Word":
                        value = this.usb_.ReadWordData(param.DeviceNo);
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
            catch (UsbException e)
            {
                throw new ServiceException(new ZalroRo.DeviceControlTask.ConnectionException(e, "commonUsbReadError"), "commonUsbReadError");
            }

            // Out-of-range values only set the flag. The raw value is still returned.
            if (!param.IsInRange(value))
            {
                isDataError = true;
            }
            return value;
        }

        /// <summary>
        /// デバイス値の書き込み
        /// </summary>
        /// <param name="parameterName">デバイスパラメータ名称</param>
        /// <param name="deviceValue">デバイス値</param>
        private void WriteDeviceValue(string parameterName, int deviceValue)
        {
            // An unknown parameter name is reported as a USB write error, before the device is
            // touched.
            Parameter param = addressConfig_.GetParameter(parameterName);
            if (param == null)
            {
                throw new ServiceException("commonUsbWriteError");
            }
            // An out-of-range value is skipped without an error, so the caller cannot tell that it
            // was not written.
            if (!param.IsInRange(deviceValue))
            {
                return;
            }
            try
            {
                switch (param.DeviceType)
                {
                    case "Long":
                        this.usb_.WriteLongData(param.DeviceNo, deviceValue);
                        break;
                    case "Word":
                        // Word parameters take a 16-bit value, so the int is cast to short.
                        this.usb_.WriteWordData(param.DeviceNo, (short)deviceValue);
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
            catch (UsbException e)
            {
                throw new ServiceException(e, "commonUsbWriteError");
            }
        }


        /// <summary>
        /// 型式からモータ情報の検索
        /// </summary>
        /// <param name="sjNo">SJ形式</param>
        /// <param name="deviceMotorId">デバイスモータID</param>
        /// <param name="isDeviceAcessable">デバイスアクセス可能か（デフォルトFalse)</param>
        /// <returns>モータ情報</returns>
        private List<ServoMotor> SearchMotor(string sjNo, int deviceMotorId, out bool isDeviceAcessable)
        {
            // Tries SJ matching at two levels (CheckSjNo with true, then false) and returns the
            // first non-empty set. Only when both fail does it match the device motor id, and then
            // it reports the device as accessible.
            isDeviceAcessable = false;

            List<ServoMotor> motors = this.motorConfig_.Motors.FindAll(motor => motor.CheckSjNo(sjNo, true));
            if (motors.Count > 0)
            {
                return motors;
            }

            motors = this.motorConfig_.Motors.FindAll(motor => motor.CheckSjNo(sjNo, false));
            if (motors.Count > 0)
            {
                return motors;
            }

            // 特殊モータの場合はデバイスモータIDから直接検索する
            motors = this.motorConfig_.Motors.FindAll(motor => (motor.DeviceId == deviceMotorId));
            // Set even when the id search also finds nothing, so an empty list can come back with
            // true.
            isDeviceAcessable = true;
            return motors;
        }

        /// <summary>
        /// 型式からモータ情報の検索
        /// </summary>
        /// <param name="sjNo">SJ形式</param>
        /// <param name="deviceMotorId">デバイスモータID</param>
        /// <param name="MotorNo">モータ番号</param>
        /// <param name="isDeviceAcessable">デバイスアクセス可能か（デフォルトFalse)</param>
        /// <returns>モータ情報</returns>
        private List<ServoMotor> SearchMotor(string sjNo, int deviceMotorId, int MotorNo, out bool isDeviceAcessable)
        {
            // Same two-level SJ search, then keeps only motors whose MotorNo and DeviceId both
            // equal the device's values.
            isDeviceAcessable = false;

            List<ServoMotor> motors = this.motorConfig_.Motors.FindAll(motor => motor.CheckSjNo(sjNo, true));
            if (motors.Count == 0)
            {
                motors = this.motorConfig_.Motors.FindAll(motor => motor.CheckSjNo(sjNo, false));
            }
            if (motors.Count > 0)
            {
                // モータNo、デバイスモータIDによる検索
                motors = motors.FindAll(motor => (motor.MotorNo == MotorNo) && (motor.DeviceId == deviceMotorId));
                if (motors.Count > 0)
                {
                    return motors;
                }
            }

            // Reached when SJ matching or the number/id filter left nothing. The list returned is
            // then empty, and ReadDeviceMotorSetting falls back to the three-argument search.
            isDeviceAcessable = true;
            return motors;
        }

        /// <summary>
        /// 型式からモータ情報の検索
        /// </summary>
        /// <param name="driverKey">ドライバキー</param>
        /// <param name="sjNo">SJ形式</param>
        /// <param name="motorNo">SJ形式</param>
        /// <param name="motorClassificationKey">モータのメタ型区分ID</param>
        /// <returns>モータ情報</returns>
        private ServoMotor SearchMotor(string driverKey, string sjNo, string motorNo, string motorClassificationKey)
        {
            // First motor in catalogue order that has the driver key, contains the SJ, has a
            // MotorNo whose decimal text equals motorNo, and has the classification key; null if
            // none.
            return this.motorConfig_.Motors.Find(motor => motor.DriverKey == driverKey
                                                               && motor.ContainsSjNo(sjNo)
                                                               && motor.MotorNo.ToString() == motorNo
                                                               && motor.MotorClassificationKey == motorClassificationKey);
        }

        /// <summary>
        /// 型式からモータ情報の検索
        /// </summary>
        /// <param name="driverKey">ドライバキー</param>
        /// <param name="sjNo">SJ形式</param>
        /// <param name="motorNo">SJ形式</param>
        /// <returns>モータ情報</returns>
        private ServoMotor SearchMotor(string driverKey, string sjNo, string motorNo)
        {
            // Like the four-key search without the classification key; first catalogue match or
            // null.
            return this.motorConfig_.Motors.Find(motor => motor.DriverKey == driverKey
                                                               && motor.ContainsSjNo(sjNo)
                                                               && motor.MotorNo.ToString() == motorNo);
        }

        /// <summary>
        /// SJ形式と駆動方式からモータ情報を検索
        /// </summary>
        /// <param name="driverKey">ドライバキー</param>
        /// <param name="sjNo">SJ形式</param>
        /// <returns>モータ情報</returns>
        private ServoMotor SearchMotor(string driverKey, string sjNo)
        {
            // Keeps only the driver key and the SJ containment test.
            return this.motorConfig_.Motors.Find(motor => motor.DriverKey == driverKey
                                                               && motor.ContainsSjNo(sjNo));
        }

        /// <summary>
        /// 駆動方式からモータ情報を検索
        /// </summary>
        /// <param name="driverKey">ドライバキー</param>
        /// <returns>モータ情報</returns>
        private ServoMotor SearchMotor(string driverKey)
        {
            // Any motor of the driver, first in catalogue order; null when the driver has no
            // motors.
            return this.motorConfig_.Motors.Find(motor => motor.DriverKey == driverKey);
        }


        /// <summary>
        /// 型式からドライバ情報を検索
        /// </summary>
        /// <param name="driverSeriesKey">ドライバシリーズキー</param>
        /// <param name="driverSubSeriesKey">ドライバサブシリーズキー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <param name="driverVersion">バージョン</param>
        /// <param name="inputPowerCaption">入力電源</param>
        /// <param name="capacityCaption">容量文字列</param>
        /// <param name="mainPowerTypeKey">電源方式キー</param>
        /// <returns>ドライバ情報</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey, string driverVersion,
                                         string inputPowerCaption, string capacityCaption, string mainPowerTypeKey)
        {
            // First driver in catalogue order that matches every key. A null or empty
            // driverVersion accepts any version; every other key needs exact equality.
            return driversConfig_.Drivers.Find(delegate(ServoDriver driver)
            {
                return (driver.DriverSeriesKey == driverSeriesKey)
                       && (driver.DriverSubSeriesKey == driverSubSeriesKey)
                       && (driver.DriverFunctionKey == driverFunctionKey)
                       && (string.IsNullOrEmpty(driverVersion) || driver.Version == driverVersion)
                       && (driver.InputPowerCaption == inputPowerCaption)
                       && (driver.CapacityCaption == capacityCaption)
                       && (driver.MainPowerTypeKey == mainPowerTypeKey);
            });
        }

        /// <summary>
        /// 型式からドライバ情報を検索
        /// </summary>
        /// <param name="driverSeriesKey">ドライバシリーズキー</param>
        /// <param name="driverSubSeriesKey">ドライバサブシリーズキー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <param name="driverVersion">バージョン</param>
        /// <param name="inputPowerCaption">入力電源</param>
        /// <param name="capacityCaption">容量文字列</param>
        /// <returns>ドライバ情報</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey, string driverVersion,
                                         string inputPowerCaption, string capacityCaption)
        {
            // Relaxation step without the main power type key.
            return driversConfig_.Drivers.Find(driver => (driver.DriverSeriesKey == driverSeriesKey)
                                                         && (driver.DriverSubSeriesKey == driverSubSeriesKey)
                                                         && (driver.DriverFunctionKey == driverFunctionKey)
                                                         && (string.IsNullOrEmpty(driverVersion) || driver.Version == driverVersion)
                                                         && (driver.InputPowerCaption == inputPowerCaption)
                                                         && (driver.CapacityCaption == capacityCaption));
        }

        /// <summary>
        /// 型式からドライバ情報を検索
        /// </summary>
        /// <param name="driverSeriesKey">ドライバシリーズキー</param>
        /// <param name="driverSubSeriesKey">ドライバサブシリーズキー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <param name="driverVersion">バージョン</param>
        /// <param name="inputPowerCaption">入力電源</param>
        /// <returns>ドライバ情報</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey, string driverVersion,
                                         string inputPowerCaption)
        {
            // Relaxation step that also drops the capacity caption.
            return driversConfig_.Drivers.Find(driver => (driver.DriverSeriesKey == driverSeriesKey)
                                                                && (driver.DriverSubSeriesKey == driverSubSeriesKey)
                                                                && (driver.DriverFunctionKey == driverFunctionKey)
                                                                && (string.IsNullOrEmpty(driverVersion) || driver.Version == driverVersion)
                                                                && (driver.InputPowerCaption == inputPowerCaption));
        }

        /// <summary>
        /// 型式からドライバ情報を検索
        /// </summary>
        /// <param name="driverSeriesKey">ドライバシリーズキー</param>
        /// <param name="driverSubSeriesKey">ドライバサブシリーズキー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <param name="driverVersion">バージョン</param>
        /// <returns>ドライバ情報</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey, string driverVersion)
        {
            // Relaxation step that also drops the input-power caption.
            return driversConfig_.Drivers.Find(driver => (driver.DriverSeriesKey == driverSeriesKey)
                                                         && (driver.DriverSubSeriesKey == driverSubSeriesKey)
                                                         && (driver.DriverFunctionKey == driverFunctionKey)
                                                         && (string.IsNullOrEmpty(driverVersion) || driver.Version == driverVersion));
        }

        /// <summary>
        /// 型式からドライバ情報を検索
        /// </summary>
        /// <param name="driverSeriesKey">ドライバシリーズキー</param>
        /// <param name="driverSubSeriesKey">ドライバサブシリーズキー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <returns>ドライバ情報</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey)
        {
            // Relaxation step that also ignores the version, leaving series, sub-series and
            // function.
            return driversConfig_.Drivers.Find(driver => (driver.DriverSeriesKey == driverSeriesKey)
                                                         && (driver.DriverSubSeriesKey == driverSubSeriesKey)
                                                         && (driver.DriverFunctionKey == driverFunctionKey));
        }

        /// <summary>
        /// 型式からドライバ情報を検索
        /// </summary>
        /// <param name="driverSeriesKey">ドライバシリーズキー</param>
        /// <param name="driverSubSeriesKey">ドライバサブシリーズキー</param>
        /// <returns>ドライバ情報</returns>
        private ServoDriver SearchDriver(string driverSeriesKey, string driverSubSeriesKey)
        {
            // Relaxation step on series and sub-series only.
            return driversConfig_.Drivers.Find(driver => (driver.DriverSeriesKey == driverSeriesKey)
                                                         && (driver.DriverSubSeriesKey == driverSubSeriesKey));
        }

        /// <summary>
        /// 型式からドライバ情報を検索
        /// </summary>
        /// <param name="driverSeriesKey">ドライバシリーズキー</param>
        /// <returns>ドライバ情報</returns>
        private ServoDriver SearchDriver(string driverSeriesKey)
        {
            // Last relaxation step, on series alone.
            return driversConfig_.Drivers.Find(driver => (driver.DriverSeriesKey == driverSeriesKey));
        }


        /// <summary>
        /// 型式からドライバ情報を検索
        /// </summary>
        /// <param name="motors">型式から存在するモータ情報</param>
        /// <param name="mainPowerType">電源方式</param>
        /// <param name="inputPowerType">入力方式</param>
        /// <param name="inputVoltage">入力定格</param>
        /// <param name="capacity">容量</param>
        /// <returns>ドライバ情報</returns>
        private ServoDriver SearchDriver(List<ServoMotor> motors, int mainPowerType, int inputPowerType, int inputVoltage, int capacity)
        {
            // Only drivers referenced by one of the motors qualify. Among those, the first in
            // catalogue order with equal main power type, capacity, input type and voltage is
            // returned.
            HashSet<string> driverKeys = CreateDriverKeyHashSet(motors);
            return driversConfig_.Drivers.Find(delegate(ServoDriver driver)
                                                {
                                                    return (driver.MainPowerType == mainPowerType)
                                                            && (driver.Capacity == capacity)
                                                            && (driver.InputPowerType == inputPowerType)
                                                            && (driver.InputPowerValue == inputVoltage)
                                                            && (driverKeys.Contains(driver.DriverKey));
                                                });
        }

        /// <summary>
        /// 型式からドライバ情報を検索
        /// </summary>
        /// <param name="motors">型式から存在するモータ情報</param>
        /// <param name="inputPowerType">入力方式</param>
        /// <param name="inputVoltage">入力定格</param>
        /// <param name="capacity">容量</param>
        /// <returns>ドライバ情報</returns>
        private ServoDriver SearchDriver(List<ServoMotor> motors, int inputPowerType, int inputVoltage, int capacity)
        {
            // As above without main power type; first step of the driver-not-found relaxation.
            HashSet<string> driverKeys = CreateDriverKeyHashSet(motors);
            return driversConfig_.Drivers.Find(delegate(ServoDriver driver)
                                                {
                                                    return (driver.Capacity == capacity)
                                                           && (driver.InputPowerType == inputPowerType)
                                                           && (driver.InputPowerValue == inputVoltage)
                                                           && (driverKeys.Contains(driver.DriverKey));
                                                });
        }

        /// <summary>
        /// 型式からドライバ情報を検索
        /// </summary>
        /// <param name="motors">型式から存在するモータ情報</param>
        /// <param name="inputPowerType">入力方式</param>
        /// <param name="inputVoltage">入力定格</param>
        /// <returns>ドライバ情報</returns>
        private ServoDriver SearchDriver(List<ServoMotor> motors, int inputPowerType, int inputVoltage)
        {
            // Drops capacity as well, keeping input type and voltage.
            HashSet<string> driverKeys = CreateDriverKeyHashSet(motors);
            return driversConfig_.Drivers.Find(driver => (driver.InputPowerType == inputPowerType)
                                                         && (driver.InputPowerValue == inputVoltage)
                                                         && (driverKeys.Contains(driver.DriverKey)));
        }

        /// <summary>
        /// 型式からドライバ情報を検索
        /// </summary>
        /// <param name="motors">型式から存在するモータ情報</param>
        /// <returns>ドライバ情報</returns>
        private ServoDriver SearchDriver(List<ServoMotor> motors)
        {
            // Any driver referenced by the motors, first in catalogue order.
            HashSet<string> driverKeys = CreateDriverKeyHashSet(motors);
            return driversConfig_.Drivers.Find(driver => driverKeys.Contains(driver.DriverKey));
        }


        /// <summary>
        /// ドライバキー集合の作成
        /// </summary>
        /// <param name="motors">型式から存在するモータ情報</param>
        /// <returns>ドライバキー集合</returns>
        private static HashSet<string> CreateDriverKeyHashSet(List<ServoMotor> motors)
        {
            // The distinct DriverKey values of the motors, used for membership tests. An empty
            // motor list gives an empty set, and every driver search using it then returns null.
            HashSet<string> driverKeys = new HashSet<string>();
            motors.ForEach(delegate(ServoMotor motor)
            {
                if (!driverKeys.Contains(motor.DriverKey))
                {
                    driverKeys.Add(motor.DriverKey);
                }
            });
            return driverKeys;
        }


        /// <summary>
        /// 解像度からエンコーダ①情報の検索
        /// </summary>
        /// <param name="motor">モータ情報</param>
        /// <param name="resolution">エンコーダ解像度</param>
        /// <returns>エンコーダ①情報列</returns>
        private List<Encoder1> SearchEncoder1(ServoMotor motor, int resolution)
        {
            // Rows for the motor whose resolution is null (any) or equal; e.g. rows at 20, null
            // and 23 with resolution 23 give the null and 23 rows.
            return encoder1Config_.Encoders.FindAll(delegate(Encoder1 encoder)
            {
                if (encoder.MotorKey == motor.MotorKey)
                {
                    return (encoder.EncoderResolution == null) || (encoder.EncoderResolution == resolution);
                }
                return false;
            });
        }

        /// <summary>
        /// 絞り込まれたエンコーダ①情報の検索
        /// </summary>
        /// <param name="motor">モータ情報</param>
        /// <returns>エンコーダ①情報列</returns>
        private List<Encoder1> SearchEncoder1(ServoMotor motor)
        {
            // Every row for the motor, whatever its key or resolution.
            return encoder1Config_.Encoders.FindAll(encoder => encoder.MotorKey == motor.MotorKey);
        }

        /// <summary>
        /// 絞り込まれたエンコーダ①情報の検索
        /// </summary>
        /// <param name="device">デバイス</param>
        /// <param name="encoder2List">エンコーダ②リスト</param>
        /// <param name="sensorList">磁極センサリスト</param>
        /// <returns>エンコーダ①情報列</returns>
        private List<Encoder1> SearchEncoder1(DeviceMotorSetting device, List<Encoder2> encoder2List, List<MagneticPoleSensor> sensorList)
        {
            
            // Builds the set of encoder keys from the encoder ② list and the set of sensor keys
            // from the sensor list. Then it keeps encoder ① rows whose resolution fits (null fits
            // any) and whose encoder and sensor keys are both in those sets. The motor is not a
            // filter here.
            HashSet<string> encKeySet = new HashSet<string>();
            encoder2List.ForEach(delegate(Encoder2 encoder2)
            {
                if (!encKeySet.Contains(encoder2.EncoderKey))
                {
                    encKeySet.Add(encoder2.EncoderKey);
                }
            });
            HashSet<string> poleKeySet = new HashSet<string>();
            sensorList.ForEach(delegate(MagneticPoleSensor sensor)
            {
                if (!poleKeySet.Contains(sensor.MagneticPoleSensorKey))
                {
                    poleKeySet.Add(sensor.MagneticPoleSensorKey);
                }
            });

            return encoder1Config_.Encoders.FindAll(encoder1 =>
               ((encoder1.EncoderResolution == null) || (encoder1.EncoderResolution == device.EncoderResolution))
               && (encKeySet.Contains(encoder1.EncoderKey))
               && (poleKeySet.Contains(encoder1.MagneticPoleSensorKey)));

        }

        /// <summary>
        /// エンコーダ①情報の検索
        /// </summary>
        /// <param name="encoder1List">エンコーダ情報列</param>
        /// <param name="encoderKey">該当クラス情報</param>
        /// <param name="encoderResolution">解像度</param>
        /// <param name="isSpecialMotor">特殊モータか</param>
        /// <returns>エンコーダ①情報列</returns>
        private static Encoder1 SearchEncoder1(List<Encoder1> encoder1List, string encoderKey, int encoderResolution, bool isSpecialMotor)
        {
            // First row in list order that IsMatchEncoder1 accepts, or null.
            return encoder1List.Find(delegate(Encoder1 encoder1)
            {
                return IsMatchEncoder1(encoder1, encoderKey, encoderResolution, isSpecialMotor);
            });
        }

        /// <summary>
        /// マッチング判定
        /// </summary>
        /// <param name="encoder1">エンコーダ①情報列</param>
        /// <param name="encoderKey">該当クラス情報</param>
        /// <param name="encoderResolution">解像度</param>
        /// <param name="isSpecialMotor">特殊モータか</param>
        /// <returns>マッチング結果</returns>
        private static bool IsMatchEncoder1(Encoder1 encoder1, string encoderKey, int encoderResolution, bool isSpecialMotor)
        {
            // A null resolution on the row accepts any requested resolution.
            bool isMatch = ((encoder1.EncoderResolution == null) || (encoder1.EncoderResolution == encoderResolution));

            // For special motors the encoder key is ignored, so the first row with a fitting
            // resolution wins.
            if (!isSpecialMotor)
            {
                isMatch &= (encoder1.EncoderKey == encoderKey);
            }
            return isMatch;
        }


        /// <summary>
        /// エンコーダ②情報の検索
        /// </summary>
        /// <param name="encoder1List">絞り込まれたエンコーダ①リスト</param>
        /// <param name="encoderType">エンコーダタイプ</param>
        /// <param name="isSpecialMotor">特殊モータか</param>
        /// <returns>エンコーダ②情報</returns>
        private Encoder2 SearchEncoder2(List<Encoder1> encoder1List, int encoderType, bool isSpecialMotor)
        {
            // Special motors search all encoder ② entries by number alone. Otherwise only entries
            // whose key appears among the given encoder ① rows count.
            if (isSpecialMotor)
            {
                return encoder2Config_.Encoders.Find(encoder2 => encoder2.EncoderNo == encoderType);
            }

            HashSet<string> encKeySet = new HashSet<string>();
            encoder1List.ForEach(delegate(Encoder1 encoder1)
            {
                if (!encKeySet.Contains(encoder1.EncoderKey))
                {
                    encKeySet.Add(encoder1.EncoderKey);
                }
            });

            // First entry in catalogue order with the number and a related key, or null.
            return encoder2Config_.Encoders.Find(delegate(Encoder2 encoder2)
            {
                return (encoder2.EncoderNo == encoderType)
                        && (encKeySet.Contains(encoder2.EncoderKey));
            });
        }

        /// <summary>
        /// エンコーダ②情報の検索
        /// </summary>
        /// <param name="encoder1List">絞り込まれたエンコーダ①リスト</param>
        /// <param name="isSpecialMotor">特殊モータか</param>
        /// <returns>エンコーダ②情報</returns>
        private Encoder2 SearchEncoder2(List<Encoder1> encoder1List, bool isSpecialMotor)
        {
            // Used after the numbered search failed. It returns any encoder ② related to the rows,
            // or for special motors simply the first in the catalogue, or null when none exists.
            List<Encoder2> encoder2List = encoder2Config_.Encoders;
            if (isSpecialMotor)
            {
                return (0 < encoder2List.Count) ? encoder2List[0] : null;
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
        /// 磁極センサ情報の検索
        /// </summary>
        /// <param name="magneticPoleSensorType">磁極センサ種別</param>
        /// <returns>磁極センサ情報</returns>
        private MagneticPoleSensor SearchMagneticPoleSensor(int magneticPoleSensorType)
        {
            // First sensor in catalogue order with the type, or null.
            return sensorConfig_.MagneticPoleSensors.Find(sensor => sensor.MagneticPoleSensorType == magneticPoleSensorType);
        }



        /// <summary>
        /// １人用で選択されたドライバが見つからなかった場合の検索
        /// </summary>
        /// <param name="motors">型式から存在するモータ情報</param>
        /// <param name="device">デバイス</param>
        /// <param name="selection">デバイス選択情報</param>
        private void SelectDeviceForDriverNotFound(List<ServoMotor> motors, DeviceMotorSetting device, DeviceSelection selection)
        {
            // Relaxes the driver search in three steps: without main power type, then also without
            // capacity, then with only the motor link. The first step fills up to main power and
            // the motor classification list, the second stops after the output capacity list, and
            // the third after the power input list.
            int inputPowerType = device.InputPowerType;
            int inputVoltage = device.InputVoltage;
            int capacity = device.DeviceCapacity;

            ServoDriver driver = SearchDriver(motors, inputPowerType, inputVoltage, capacity);
            if (driver != null)
            {
                // Main power comes back only when the hierarchy resolves. Then only the
                // classification list is filled, with no motor selected.
                DriverMainPower mainPower = ServoDriverToDeviceSelection(driver, true, true, selection);
                if (mainPower != null)
                {
                    ServoMotorToDeviceSelection(mainPower, selection);
                }
                return;
            }

            driver = SearchDriver(motors, inputPowerType, inputVoltage);
            if (driver != null)
            {
                ServoDriverToDeviceSelection(driver, true, false, selection);
                return;
            }

            driver = SearchDriver(motors);
            if (driver != null)
            {
                ServoDriverToDeviceSelection(driver, false, false, selection);
                return;
            }
        }

        /// <summary>
        /// ソフトタイプで選択された型式が見つからなかった場合の検索
        /// </summary>
        /// <param name="driverSeriesKey">ドライバシリーズキー</param>
        /// <param name="driverSubSeriesKey">ドライバサブシリーズキー</param>
        /// <param name="driverFunctionKey">ドライバ機能キー</param>
        /// <param name="driverVersion">バージョン</param>
        /// <param name="inputPowerCaption">入力電源</param>
        /// <param name="capacityCaption">容量文字列</param>
        /// <param name="selection">デバイス選択情報</param>
        private void SelectDeviceForDriverNotFound(string driverSeriesKey, string driverSubSeriesKey, string driverFunctionKey,
                                                   string driverVersion, string inputPowerCaption, string capacityCaption,
                                                   DeviceSelection selection)
        {
            // Six relaxation steps, dropping main power type, capacity, input power, version,
            // function and sub-series in turn; fuller matches fill deeper levels. A
            // series-and-sub-series match selects both and lists functions, and a series-only
            // match selects the series and lists sub-series.
            ServoDriver driver = SearchDriver(driverSeriesKey, driverSubSeriesKey, driverFunctionKey, driverVersion, inputPowerCaption, capacityCaption);
            if (driver != null)
            {
                DriverMainPower mainPower = ServoDriverToDeviceSelection(driver, true, true, selection);
                if (mainPower != null)
                {
                    ServoMotorToDeviceSelection(mainPower, selection);
                }
                return;
            }

            driver = SearchDriver(driverSeriesKey, driverSubSeriesKey, driverFunctionKey, driverVersion, inputPowerCaption);
            if (driver != null)
            {
                ServoDriverToDeviceSelection(driver, true, false, selection);
                return;
            }

            driver = SearchDriver(driverSeriesKey, driverSubSeriesKey, driverFunctionKey, driverVersion);
            if (driver != null)
            {
                ServoDriverToDeviceSelection(driver, false, false, selection);
                return;
            }

            driver = SearchDriver(driverSeriesKey, driverSubSeriesKey, driverFunctionKey);
            if (driver != null)
            {
                ServoDriverToDeviceSelection(driver, false, false, selection);
                return;
            }

            driver = SearchDriver(driverSeriesKey, driverSubSeriesKey);
            if (driver != null)
            {
                // Selects series and sub-series and fills the function list without selecting a
                // function.
                ServoDriverToDeviceSelection(driver, true, true, false, false, false, selection);
                return;
            }

            driver = SearchDriver(driverSeriesKey);
            if (driver != null)
            {
                // Selects the series. With two or more sub-series it stops at that list; with one,
                // that sub-series is selected and functions are listed.
                ServoDriverToDeviceSelection(driver, true, false, false, false, false, selection);
                return;
            }
        }

        /// <summary>
        /// １人用で選択されたドライバをもとに上位の一覧を生成
        /// </summary>
        /// <param name="driver">ドライバ情報</param>
        /// <param name="selection">デバイス選択情報</param>
        /// <returns>選択された駆動方式</returns>
        private DriverMainPower ServoDriverToDeviceSelection(ServoDriver driver, DeviceSelection selection)
        {
            // Full fill: every level is selected and the driver is recorded.
            return ServoDriverToDeviceSelection(driver, true, true, selection);
        }

        /// <summary>
        /// １人用で選択されたドライバをもとに上位の一覧を生成
        /// </summary>
        /// <param name="driver">ドライバ情報</param>
        /// <param name="hasInputValue">入力定格あり</param>
        /// <param name="hasOutputCapacity">出力定格あり</param>
        /// <param name="selection">デバイス選択情報</param>
        /// <returns>選択された駆動方式</returns>
        private DriverMainPower ServoDriverToDeviceSelection(ServoDriver driver, bool hasInputValue, bool hasOutputCapacity, DeviceSelection selection)
        {
            // Series, sub-series and function are always selected. The two flags decide whether
            // input power and output capacity are selected too.
            return ServoDriverToDeviceSelection(driver, true, true, true, hasInputValue, hasOutputCapacity, selection);
        }

        /// <summary>
        /// １人用で選択されたドライバをもとに上位の一覧を生成
        /// </summary>
        /// <param name="driver">ドライバ情報</param>
        /// <param name="hasSeries">シリーズあり</param>
        /// <param name="hasSubSeries">サブシリーズあり</param>
        /// <param name="hasFunction">機能あり</param>
        /// <param name="hasInputValue">入力定格あり</param>
        /// <param name="hasOutputCapacity">出力定格あり</param>
        /// <param name="selection">デバイス選択情報</param>
        /// <returns>選択された駆動方式</returns>
        private DriverMainPower ServoDriverToDeviceSelection(ServoDriver driver, bool hasSeries, bool hasSubSeries, bool hasFunction, bool hasInputValue, bool hasOutputCapacity, DeviceSelection selection)
        {
            DriverSeries series;
            // At each level the list is filled before the flag is checked, so the UI gets one list
            // past the last selection. Each level's pick comes from the list of the level above,
            // built around this driver.
            selection.DriverSeriesList = this.EnumDriverSeries(driver, out series);
            if (!hasSeries)
            {
                return null;
            }
            selection.SelectedDriverSeries = series;

            DriverSubSeries subseries;
            IList<IDriverSubSeries> subseriesList = series.EnumDriverSubSeries(driver, out subseries);
            selection.DriverSubSeriesList = subseriesList;
            // With a single sub-series it is selected even when hasSubSeries is false, since
            // nothing is left to choose; e.g. a list of 1 continues, a list of 2 stops here.
            if (!hasSubSeries && (2 <= subseriesList.Count))
            {
                return null;
            }
            selection.SelectedDriverSubSeries = subseries;

            DriverFunction function;
            selection.DriverFunctionList = subseries.EnumDriverFunction(driver, out function);
            if (!hasFunction)
            {
                return null;
            }
            selection.SelectedDriverFunction = function;

            DriverPowerInput driverPowerInput;
            selection.DriverPowerInputList = function.EnumDriverPowerInput(driver, out driverPowerInput);
            if (!hasInputValue)
            {
                return null;
            }
            selection.SelectedDriverPowerInput = driverPowerInput;

            DriverOutputCapacity outputCapacity;
            selection.DriverOutputCapacityList = driverPowerInput.EnumDriverOutputCapacity(driver, out outputCapacity);
            if (!hasOutputCapacity)
            {
                return null;
            }
            selection.SelectedDriverOutputCapacity = outputCapacity;

            DriverMainPower mainPower;
            selection.DriverMainPowerList = outputCapacity.EnumDriverMainPower(driver, out mainPower);
            selection.SelectedDriverMainPower = mainPower;

            // The driver is recorded only on this path, when every level has been selected. Early
            // returns above give null, and callers check for that before building motor lists.
            selection.SelectedDriver = driver;
            return mainPower;
        }

        /// <summary>
        /// 1人用で選択されたドライバ情報が、型式から見つからなかった場合の検索
        /// </summary>
        /// <param name="selectedDriverMainPower">選択されたドライバ情報</param>
        /// <param name="driverKey">競合用ドライバキー</param>
        /// <param name="sjNo">SJ形式</param>
        /// <param name="motorNo">モータ番号</param>
        /// <param name="selection">デバイス選択情報</param>
        private void SelectDeviceForMotorNotFound(DriverMainPower selectedDriverMainPower, string driverKey, string sjNo, string motorNo, DeviceSelection selection)
        {
            // Relaxes the catalogue search by dropping the motor number, then the SJ, always
            // keeping the driver key. Any match selects its classification and lists motor series,
            // but no series is selected.
            ServoMotor motor = SearchMotor(driverKey, sjNo, motorNo);
            if (motor != null)
            {
                ServoMotorToDeviceSelection(motor, selectedDriverMainPower, true, selection);
                return;
            }

            motor = SearchMotor(driverKey, sjNo);
            if (motor != null)
            {
                ServoMotorToDeviceSelection(motor, selectedDriverMainPower, true, selection);
                return;
            }

            motor = SearchMotor(driverKey);
            if (motor != null)
            {
                ServoMotorToDeviceSelection(motor, selectedDriverMainPower, true, selection);
                return;
            }
        }

        /// <summary>
        /// 1人用で選択されたドライバ機種が、型式から見つからなかった場合の検索
        /// </summary>
        /// <param name="motors">型式から存在するモータ情報</param>
        /// <param name="selectedDriver">選択されたドライバ情報</param>
        /// <param name="selectedDriverMainPower">選択されたドライバ情報</param>
        /// <param name="selection">デバイス選択情報</param>
        private void SelectDeviceForMotorNotFound(List<ServoMotor> motors, ServoDriver selectedDriver, DriverMainPower selectedDriverMainPower, DeviceSelection selection)
        {
            // Takes the first SJ-matched motor that belongs to the chosen driver, so its
            // classification can be shown although the motor number did not match.
            ServoMotor motor = motors.Find(motor1 => motor1.DriverKey == selectedDriver.DriverKey);
            if (motor != null)
            {
                ServoMotorToDeviceSelection(motor, selectedDriverMainPower, true, selection);
                return;
            }
        }


        /// <summary>
        /// １人用で選択されたモータが見つからなかった場合の検索
        /// </summary>
        /// <param name="driver">ドライバ情報</param>
        /// <param name="motor">モータ情報</param>
        /// <param name="mainPower">駆動方式情報</param>
        /// <param name="isSpecialMotor">特殊モータ</param>
        /// <param name="selection">デバイス選択情報</param>
        private void SelectDeviceForEncoderNotFound(ServoDriver driver, ServoMotor motor, DriverMainPower mainPower, bool isSpecialMotor,
                                                    DeviceSelection selection)
        {
            // Builds the motor lists with no encoder, direction or sensor: a null encoder1 gives
            // an empty sensor list, and the direction list uses the P066 default.
            ServoMotorToDeviceSelection(driver, motor, isSpecialMotor, null, null, null, null, mainPower, selection);
        }

        /// <summary>
        /// 型式で選択されたモータ情報の上位の一覧を生成
        /// </summary>
        /// <param name="driver">選択されたドライバ情報</param>
        /// <param name="motor">選択されたモータ情報</param>
        /// <param name="isSpecialMotor">特殊モータ</param>
        /// <param name="encoder1">エンコーダ１情報</param>
        /// <param name="encoder2">エンコーダ２情報</param>
        /// <param name="encoderInputDirection">エンコーダ入力方向</param>
        /// <param name="sensor">磁極センサ情報</param>
        /// <param name="selectedDriverMainPower">駆動方式情報</param>
        /// <param name="selection">デバイス選択情報</param>
        private void ServoMotorToDeviceSelection(ServoDriver driver, ServoMotor motor, bool isSpecialMotor,
                                                 Encoder1 encoder1, Encoder2 encoder2, int? encoderInputDirection,
                                                 MagneticPoleSensor sensor, DriverMainPower selectedDriverMainPower,
                                                 DeviceSelection selection)
        {
            // When the driver's DataVersion differs from the global one, the global
            // standard/special versions are updated before the motor lists are built.
            if ((GlobalVariableSet.getDataVersion() != driver.DataVersion))
            {
                UpdateGlobalDataVersion(GlobalVariableSet.Instance, driver.DataVersion);
            }

            // All three motor levels are selected here, and the model returned is used for the
            // encoder lists.
            MotorModel motorModel = ServoMotorToDeviceSelection(motor, selectedDriverMainPower, true, true, true, selection);

            EncoderType selectedEncoderType;
            // encoder2 can be the fallback entry or null on the failure paths. The type list is
            // still built in either case.
            selection.EncoderTypeList = motorModel.EnumEncoderType(isSpecialMotor, encoder2, out selectedEncoderType);
            // This depends on selection.Result as the caller set it before this call.
            // Encoder2NotFound leaves the type unselected, and Encoder1NotFound leaves the
            // resolution unselected, while both lists are still filled.
            if (selection.Result != SelectDeviceResult.Encoder2NotFound)
            {
                // Holds only if no encoder ② failure was recorded. The resolution list is built
                // only on this path.
                selection.SelectedEncoderType = selectedEncoderType;

                EncoderResolution selectedEncoderResolution = null;
                selection.EncoderResolutionList = motorModel.EnumEncoderResolution(encoder1, selectedEncoderType, out selectedEncoderResolution);
                if (selection.Result != SelectDeviceResult.Encoder1NotFound)
                {
                    selection.SelectedEncoderResolution = selectedEncoderResolution;
                }
            }

            EncoderInputDirection selectedEncoderInputDirection;
            // Candidates come from device parameter P066 for this driver series, function and
            // motor classification. A null encoderInputDirection leaves the pick to the
            // parameter's default value.
            selection.EncoderInputDirectionList = this.EnumEncoderInputDirection(driver.DriverSeriesKey, driver.DriverFunctionKey, motor.MotorClassificationKey,
                                                                                 encoderInputDirection, out selectedEncoderInputDirection);
            selection.SelectedEncoderInputDirection = selectedEncoderInputDirection;

            IPoleSensor selectedPoleSensor = null;
            // The sensor list depends on encoder ①. With no encoder ① row, the list is empty and
            // nothing is selected.
            if (encoder1 != null)
            {
                string encoderKey = encoder1.EncoderKey;
                selection.PoleSensorList = this.EnumPoleSensor(driver.DriverSeriesKey, driver.DriverFunctionKey, motor.MotorClassificationKey, motor.MotorKey, encoderKey,
                                                               sensor, out selectedPoleSensor);
                // With no sensor given, SelectedPoleSensor stays unset. A caller whose sensor type
                // was not found then sees a non-empty list with no selection and reports
                // PoleSensorNotFound; one that had no type selects the P068 default itself.
                if (sensor == null)
                {
                    return;
                }
            }
            else
            {
                // An empty list keeps the callers' Count checks from reporting a missing sensor.
                selection.PoleSensorList = new List<IPoleSensor>(0);
            }

            selection.SelectedPoleSensor = selectedPoleSensor;
        }

        /// <summary>
        /// 容量から上位モータ情報の一覧を生成
        /// </summary>
        /// <param name="motor">モータ情報</param>
        /// <param name="selectedDriverMainPower">選択されたドライバ情報</param>
        /// <param name="hasMotorClassfication">モータ区分あり</param>
        /// <param name="hasMotorSeries">モータシリーズあり</param>
        /// <param name="hasMotorModel">モータモデルあり</param>
        /// <param name="selection">デバイス選択情報</param>
        /// <returns>選択されたモータモデル情報</returns>
        private MotorModel ServoMotorToDeviceSelection(ServoMotor motor, DriverMainPower selectedDriverMainPower, bool hasMotorClassfication, bool hasMotorSeries,
                                                       bool hasMotorModel, DeviceSelection selection)
        {
            // Walks classification, series and model, filling each list and stopping after the
            // list of the first level whose flag is false. The motor model comes back only when
            // all three levels are selected.
            MotorProductClassification motorClassification;
            // motor can be null here when called from the driver-not-found path through the
            // two-argument overload.
            selection.MotorProductClassificationList = selectedDriverMainPower.EnumMotorProductClassfication(motor, out motorClassification);
            if (!hasMotorClassfication)
            {
                return null;
            }
            selection.SelectedMotorProductClassification = motorClassification;

            MotorSeries motorSeries;
            selection.MotorSeriesList = motorClassification.EnumMotorSeries(motor, out motorSeries);
            if (!hasMotorSeries)
            {
                return null;
            }
            selection.SelectedMotorSeries = motorSeries;

            MotorModel motorModel;
            selection.MotorModelList = motorSeries.EnumMotorModel(motor, out motorModel);
            if (!hasMotorModel)
            {
                return null;
            }
            selection.SelectedMotorModel = motorModel;

            return motorModel;
        }

        /// <summary>
        /// 型式で選択されたモータ情報の上位の一覧を生成
        /// </summary>
        /// <param name="motor">モータ情報</param>
        /// <param name="selectedDriverMainPower">選択されたドライバ情報</param>
        /// <param name="hasMotorClassfication">モータ区分あり</param>
        /// <param name="selection">デバイス選択情報</param>
        private void ServoMotorToDeviceSelection(ServoMotor motor, DriverMainPower selectedDriverMainPower, bool hasMotorClassfication, DeviceSelection selection)
        {
            // Selects the classification when asked, but stops before selecting a series.
            ServoMotorToDeviceSelection(motor, selectedDriverMainPower, hasMotorClassfication, false, false, selection);
        }

        private void ServoMotorToDeviceSelection(DriverMainPower selectedDriverMainPower, DeviceSelection selection)
        {
            // Passes no motor and false, so only the classification list is filled.
            ServoMotorToDeviceSelection(null, selectedDriverMainPower, false, selection);
        }


        /// <summary>
        /// DATA_VERSIONの更新
        /// </summary>
        /// <param name="global">グローバルデータ</param>
        /// <param name="dataVersion">新規バージョン</param>
        private void UpdateGlobalDataVersion(GlobalVariableSet global, string dataVersion)
        {
            // A null version leaves both global versions unchanged.
            if (dataVersion == null)
            {
                return;
            }

            // Both global versions are cleared first, and exactly one of them is set before the
            // method ends.
            global.SetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion, null);
            global.SetValue(GlobalVariableSet.GlobalKeys.SpecialDataVersion, null);

            string read = dataVersion;
            // An empty or unrecognised version is replaced with the latest known one, which must
            // not be empty because its first character is read next.
            if (string.IsNullOrEmpty(read) || !ManageXml.IsDataVersion(read))
            {
                read = ManageXml.getLatestVersion();
            }

            // The first character picks the slot: an uppercase letter means standard, a lowercase
            // letter special; e.g. a version starting with 'A' goes to StandardDataVersion and one
            // starting with 'a' to SpecialDataVersion.
            if (Char.IsLetter(read[0]) && Char.IsUpper(read[0]))
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion, read);
                return;
            }

            if (Char.IsLetter(read[0]) && Char.IsLower(read[0]))
            {
                global.SetValue(GlobalVariableSet.GlobalKeys.SpecialDataVersion, read);
                return;
            }

            // A version that begins with a digit or symbol is not stored. The latest version is
            // recorded as standard instead.
            read = ManageXml.getLatestVersion();
            global.SetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion, read);
        }


        #region IDriverConnect 関連情報取得インターフェース メンバ

        /// <summary>
        /// ドライバシリーズ情報の列挙
        /// </summary>
        /// <param name="select">選択されたドライバ情報</param>
        /// <param name="selected">選択されたドライバシリーズオブジェクト</param>
        /// <returns>ドライバシリーズ情報の列挙</returns>
        private IList<IDriverSeries> EnumDriverSeries(ServoDriver select, out DriverSeries selected)
        {
            // Grouping and the pick are left to DriverBase, given a DriverSeries factory and
            // DriverSeriesKey as the key. select may be null, as the interface overload passes.
            return DriverBase.EnumDriverObject<IDriverSeries, DriverSeries, string>(
                (service, drivers) => new DriverSeries(service, drivers),
                driver => driver.DriverSeriesKey,
                this,
                driversConfig_.Drivers,
                select,
                out selected);
        }

        public IList<IMotorProductClassification> EnumMotorProductClassfication(List<ServoDriver> drivers, ServoMotor select, out MotorProductClassification selected)
        {
            // Gathers the motors attached to any of the given drivers, then lets
            // MotorProductClassification group them by MotorClassificationKey, passing this
            // service and the drivers to each object.
            List<string> driverKeys = new List<string>();
            drivers.ForEach(delegate(ServoDriver driver)
            {
                driverKeys.Add(driver.DriverKey);
            });
            List<ServoMotor> motors = motorConfig_.Motors.FindAll(motor => driverKeys.Contains(motor.DriverKey));
            return MotorProductClassification.EnumMotorObject<IMotorProductClassification, MotorProductClassification, string>(
                (s, d, m) => new MotorProductClassification(s, d, m),
                motor => motor.MotorClassificationKey,
                this,
                drivers,
                motors,
                select,
                out selected);
        }

        /// <summary>
        /// ドライバ情報の列挙
        /// </summary>
        /// <param name="seriesKey">シリーズキー</param>
        /// <param name="subSeriesKey">サブシリーズキー</param>
        /// <param name="function">機能</param>
        /// <param name="powerInput">入力電圧</param>
        /// <param name="outputCapacity">出力容量</param>
        /// <param name="mainPower">主電源方式</param>
        /// <param name="selectedDriver">選択されたドライバ</param>
        /// <returns>ドライバ情報の列挙</returns>
        private IList<IDriver> EnumDriver(string seriesKey, string subSeriesKey, string function, int powerInput, int outputCapacity, string mainPower, ServoDriver selectedDriver)
        {
            // Keyed by DriverKey, so each driver appears once. The given selectedDriver is
            // included even when it fails the filters below.
            Dictionary<string, IDriver> retDict = new Dictionary<string, IDriver>();

            if (selectedDriver != null)
            {
                retDict.Add(selectedDriver.DriverKey, selectedDriver);
            }

            foreach (ServoDriver driver in driversConfig_.Drivers)
            {
                // All six attributes must equal the arguments. Power input and capacity are
                // compared as numbers, main power by its key.
                if ((driver.DriverSeriesKey == seriesKey)
                    && (driver.DriverSubSeriesKey == subSeriesKey)
                    && (driver.DriverFunctionKey == function)
                    && (driver.InputPowerValue == powerInput)
                    && (driver.Capacity == outputCapacity)
                    && (driver.MainPowerTypeKey == mainPower)
                    && (!retDict.ContainsKey(driver.DriverKey)))
                {
                    retDict.Add(driver.DriverKey, driver);
                }
            }

            return retDict.Values.ToList();
        }

        /// <summary>
        /// エンコーダ解像度情報の列挙
        /// </summary>
        /// <param name="motorKeys">モータキー集合</param>
        /// <param name="select">選択されたエンコーダ１</param>
        /// <param name="selectEncoderType">選択されたエンコーダ情報２</param>
        /// <param name="selected">選択されたエンコーダ解像度</param>
        /// <returns>エンコーダ解像度情報の列挙</returns>
        public IList<IEncoderResolution> EnumEncoderResolution(HashSet<string> motorKeys, Encoder1 select, IEncoderType selectEncoderType, out EncoderResolution selected)
        {
            // Groups the encoder ① rows of the given motors by resolution value. When a type is
            // given, only rows with that type's key are considered.
            selected = null;

            // Rows with no resolution get unique negative keys so they never merge. The first such
            // row gets -1 and the next -2, counting every null row that passes the type filter,
            // even when its motor is left out.
            int unselectIndex = -1;
            Dictionary<int, List<Encoder1>> dictionary = new Dictionary<int, List<Encoder1>>();
            foreach (Encoder1 item in this.encoder1Config_.Encoders)
            {
                if ((selectEncoderType != null) && (selectEncoderType.Key != item.EncoderKey))
                {
                    continue;
                }

                int productNo = unselectIndex;
                if (item.EncoderResolution.HasValue )
                {
                    productNo = item.EncoderResolution.Value;
                }
                else
                {
                    --unselectIndex;
                }
                // Only rows for the given motor keys are grouped; e.g. rows at 20, 20 and null
                // give two groups, {20, 20} and the one keyed -1.
                if (motorKeys.Contains(item.MotorKey))
                {
                    if (dictionary.ContainsKey(productNo))
                    {
                        dictionary[productNo].Add(item);
                    }
                    else
                    {
                        dictionary.Add(productNo, new List<Encoder1> { item });
                    }
                }
            }

            List<IEncoderResolution> ret = new List<IEncoderResolution>(dictionary.Count);
            foreach (KeyValuePair<int, List<Encoder1>> encoder1s in dictionary)
            {
                EncoderResolution encoderResolution = new EncoderResolution(this, encoder1s.Value);
                ret.Add(encoderResolution);
                // A group holding the selected row wins, and it can replace a pick made by the
                // type-key rule below. Without such a group, the first group whose EncoderKey
                // equals the type's key becomes the pick.
                if (encoder1s.Value.Contains(select))
                {
                    selected = encoderResolution;
                }
                if ((selectEncoderType != null) && (selected == null) && (selectEncoderType.Key == encoderResolution.EncoderKey))
                {
                    selected = encoderResolution;
                }
            }

            return ret;
        }

        /// <summary>
        /// エンコーダ情報②型式の列挙
        /// </summary>
        /// <param name="isSpecialMotor">特殊モータか</param>
        /// <param name="motorKeys">モータキー集合</param>
        /// <param name="select">選択されたエンコーダ情報②</param>
        /// <param name="selected">選択されたエンコーダ情報②の型式</param>
        /// <returns>エンコーダ情報②型式の列挙</returns>
        public IList<IEncoderType> EnumEncoderType(bool isSpecialMotor, HashSet<string> motorKeys, Encoder2 select, out EncoderType selected)
        {
            // For non-special motors the key set holds the encoder keys of encoder ① rows for the
            // given motors. Special motors pass null, which GetEncoderTypes treats as no filter.
            HashSet<string> encKeySet = null;
            if (!isSpecialMotor)
            {
                encKeySet = new HashSet<string>();
                foreach (Encoder1 encoder1 in this.encoder1Config_.Encoders)
                {
                    if (motorKeys.Contains(encoder1.MotorKey))
                    {
                        encKeySet.Add(encoder1.EncoderKey);
                    }
                }
            }

            return GetEncoderTypes(encKeySet, select, out selected);
        }

        public IList<IEncoderType> GetEncoderTypes(HashSet<string> encKeySet, Encoder2 select, out EncoderType selected)
        {
            // Groups encoder ② entries by their P060 value, one EncoderType per distinct value.
            // The pick is the group containing select, or null.
            selected = null;
            Dictionary<string, List<Encoder2>> dictionary = new Dictionary<string, List<Encoder2>>();
            foreach (Encoder2 encoder in this.encoder2Config_.Encoders)
            {
                // A null key set lets every entry in; an empty set lets none in.
                if ((encKeySet == null) || encKeySet.Contains(encoder.EncoderKey))
                {
                    if (dictionary.ContainsKey(encoder.P060))
                    {
                        dictionary[encoder.P060].Add(encoder);
                    }
                    else
                    {
                        dictionary.Add(encoder.P060, new List<Encoder2> { encoder });
                    }
                }
            }

            List<IEncoderType> list = new List<IEncoderType>(dictionary.Count);
            foreach (KeyValuePair<string, List<Encoder2>> encoders in dictionary)
            {
                EncoderType encoderType = new EncoderType(this, encoders.Value);
                list.Add(encoderType);
                if (encoders.Value.Contains(select))
                {
                    selected = encoderType;
                }
            }
            return list;
        }

        #endregion


        /// <summary>
        /// エンコーダ入力方向の列挙
        /// </summary>
        /// <param name="driverSeries">ドライバシリーズ</param>
        /// <param name="driverFunction">ドライバ機能</param>
        /// <param name="motorClassification">モータ区分</param>
        /// <param name="selectDirection">選択したエンコーダ入力方向</param>
        /// <param name="selectedDirection">選択されたエンコーダ入力方向</param>
        /// <returns>エンコーダ入力方向の列挙</returns>
        private IList<IEncoderInputDirection> EnumEncoderInputDirection(string driverSeries, string driverFunction, string motorClassification,
                                                                        int? selectDirection, out EncoderInputDirection selectedDirection)
        {
            // CandidateValue and CandidateCaption are read in parallel, so the caption list must
            // be at least as long. When a value repeats, the last match becomes the pick.
            selectedDirection = null;
            DeviceParameter<int> param = resourceManager_.GetDeviceParameter<int>("P066", driverSeries, motorClassification, driverFunction, 0);
            // An explicit direction wins over the P066 default. If it is not among the candidates,
            // selectedDirection stays null and the caller reports Encoder1NotFound.
            int selected = selectDirection.HasValue ? selectDirection.Value : param.Value;
            // Entries keep the parameter's candidate order.
            List<IEncoderInputDirection> retLive = new List<IEncoderInputDirection>(param.CandidateValue.Count);
            for (int i = 0; i < param.CandidateValue.Count; ++i)
            {
                EncoderInputDirection direction = new EncoderInputDirection { Direction = param.CandidateValue[i], Caption = param.CandidateCaption[i] };
                retLive.Add(direction);
                if (selected == direction.Direction)
                {
                    selectedDirection = direction;
                }
            }
            return retLive;
        }

        /// <summary>
        /// 磁極センサ情報の列挙
        /// </summary>
        /// <param name="driverSeries">ドライバシリーズ</param>
        /// <param name="driverFunction">ドライバ機能</param>
        /// <param name="motorClassification">モータ区分</param>
        /// <param name="motorKey">モータキー</param>
        /// <param name="encoderKey">エンコーダキー</param>
        /// <param name="selectedSensor">選択された磁極センサ情報</param>
        /// <param name="defaultSensor">デフォルト磁極センサ情報</param>
        /// <returns>磁極センサ情報の列挙</returns>
        private IList<IPoleSensor> EnumPoleSensor(string driverSeries, string driverFunction, string motorClassification,
                                                  string motorKey, string encoderKey, MagneticPoleSensor selectedSensor, out IPoleSensor defaultSensor)
        {
            // The default sensor type comes from device parameter P068 for this driver series,
            // function and motor classification.
            DeviceParameter<int> param = resourceManager_.GetDeviceParameter<int>("P068", driverSeries, motorClassification, driverFunction, 0);
            defaultSensor = null;
            HashSet<string> sensorKeySet = new HashSet<string>();
            // The candidate sensor keys are those on encoder ① rows for exactly this motor and
            // this encoder key.
            encoder1Config_.Encoders.ForEach(delegate(Encoder1 encoder1)
            {
                if ((encoder1.MotorKey == motorKey) && (encoder1.EncoderKey == encoderKey))
                {
                    sensorKeySet.Add(encoder1.MagneticPoleSensorKey);
                }
            });

            Dictionary<string, IPoleSensor> sensorList = new Dictionary<string, IPoleSensor>();
            foreach (MagneticPoleSensor sensor in sensorConfig_.MagneticPoleSensors)
            {
                // Sensors are taken in catalogue order and deduplicated by key. The P068 default
                // is considered only when no sensor was passed in.
                if (sensorKeySet.Contains(sensor.MagneticPoleSensorKey) && !sensorList.ContainsKey(sensor.MagneticPoleSensorKey))
                {
                    sensorList.Add(sensor.MagneticPoleSensorKey, sensor);
                    if ((selectedSensor == null) && (param.Value == sensor.MagneticPoleSensorType))
                    {
                        defaultSensor = sensor;
                    }
                }
            }

            IList<IPoleSensor> list = sensorList.Values.ToList();
            // When the catalogue yields no candidates, a sensor that was passed in becomes the
            // only entry, and so the pick.
            if (list.Count == 0 && selectedSensor != null)
            {
                list.Add(selectedSensor);
            }

            // A passed-in sensor becomes the pick only if it is in the list. If the list holds
            // other sensors but not this one, defaultSensor stays null and callers report
            // PoleSensorNotFound.
            if (list.Contains(selectedSensor))
            {
                defaultSensor = selectedSensor;
            }

            return list;
        }


        /// <summary>
        /// モデルデータの解凍
        /// </summary>
        private string DecompressModelData(string extractDirPath, string modelId, string password)
        {
            // Unzips the archive for modelId into extractDirPath with the given password, then
            // loads Resources/Manage.xml. The load throws when that file is missing or not
            // well-formed, and ImportDevice then rejects the model.
            ArchiverUtility.DecompressZipToFile(ConvertToModelDataPath(modelId), extractDirPath, password);
            string resourcesDirPath = Path.Combine(extractDirPath, "Resources");

            string manageXmlFilePath = Path.Combine(resourcesDirPath, "Manage.xml");
            XmlDocument manageXmlDocument = new XmlDocument();
            manageXmlDocument.Load(manageXmlFilePath);
            return resourcesDirPath;
        }

        /// <summary>
        /// モデルデータのパスの取得
        /// </summary>
        /// <param name="modelId">モデルID</param>
        /// <returns>モデルデータパス</returns>
        private string ConvertToModelDataPath(string modelId)
        {
            // The archive's file name is the encrypted model id, inside Resources/ModelData next
            // to the entry assembly. With no entry assembly the path is relative.
            string cryptedId = ModelIdCryptor.Encrypt(modelId);

            return Path.Combine(GetApplicationDirectioryPath(), "Resources", "ModelData", cryptedId);
        }

        /// <summary>
        /// モデルデータのフォルダを削除する。
        /// </summary>
        /// <param name="modelDataDirPath">フォルダパス</param>
        private void DeleteTmpModelData(string modelDataDirPath)
        {
            try
            {
                // Deletes recursively. Failures are only logged, so cleanup never hides the
                // exception that is being reported.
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
        /// アプリケーションディレクトリのパスを取得
        /// </summary>
        /// <returns>アプリケーションディレクトリのパス</returns>
        private static string GetApplicationDirectioryPath()
        {
            string path = string.Empty;
            // GetEntryAssembly can return null, for instance when the process was started from
            // unmanaged code. The empty result then makes the combined paths relative to the
            // current directory.
            Assembly assembly = Assembly.GetEntryAssembly();
            if (assembly != null)
            {
                path = global::System.IO.Path.GetDirectoryName(assembly.Location);
            }
            return path;
        }

        /// <summary>
        /// ModelMergeParameterの作成
        /// </summary>
        /// <param name="baseDirPath">基準フォルダ</param>
        /// <param name="modelDataDirPath">選択したデータフォルダ</param>
        /// <returns>ModelMergeParameter</returns>
        private ModelMergeParameter CreateModelMergeParameter(string baseDirPath, string modelDataDirPath)
        {
            // Only the file names are taken from resourceManager_'s paths. Both directories are
            // passed alongside, because the names alone carry no folder.
            ModelMergeParameter parameter = new ModelMergeParameter();
            parameter.BaseDirectoryPath = baseDirPath;
            parameter.ModelDataDirectoryPath = modelDataDirPath;

            parameter.DriverConfigFileName = Path.GetFileName(resourceManager_.DeviceXmlPath);
            parameter.MotorConfigFileName = Path.GetFileName(resourceManager_.MotorXmlPath);
            parameter.Encoder1ConfigFileName = Path.GetFileName(resourceManager_.Encoder1XmlPath);
            parameter.Encoder2ConfigFileName = Path.GetFileName(resourceManager_.Encoder2XmlPath);
            parameter.MagneticPoleSensorConfigFileName = Path.GetFileName(resourceManager_.MagneticPoleSensorXmlPath);
            parameter.SelectDeviceVisibilityFileName = Path.GetFileName(resourceManager_.SelectDeviceVisibilityPath);
            return parameter;
        }


        /// <summary>
        /// 再起動
        /// </summary>
        /// <param name="connection">デバイス情報</param>
        /// <param name="restartTask">再起動タスク</param>
        /// <param name="checkCondition">再起動確認条件</param>
        private void Restart(ConnectingDevice connection, RestartTaskBase restartTask, RestartCheckCondition checkCondition)
        {
            // Pauses every task, registers the restart task with the scheduler, starts it and
            // blocks on Wait, then marks the connection and starts the restart check.
            Logger.Debug(LOG_EVENT_ID, "Restart start");

            TaskScheduler scheduler = connection.DeviceControlTaskScheduler;
            try
            {
                scheduler.PauseAllTask();
            }
            catch (TaskPausingException e)
            {
                // A pause failure becomes a RestartException with PauseAllTaskError that keeps the
                // message key and arguments. No restart task is registered in that case.
                throw new RestartException(RestartErrorStatus.PauseAllTaskError, e, e.MessageKey, e.MessageArgs);
            }
            scheduler.RegisterRestartDeviceTask(restartTask);
            restartTask.Start();
            restartTask.Wait();
            // Set only after Wait returns. If Wait throws, the flag and the checker stay unset.
            connection.IsExecutedRestart = true;
            // When a checker already exists it is kept, because StartRestartCheck returns early in
            // that case.
            StartRestartCheck(connection, checkCondition);

            Logger.Debug(LOG_EVENT_ID, "Restart end");
        }
    }
}

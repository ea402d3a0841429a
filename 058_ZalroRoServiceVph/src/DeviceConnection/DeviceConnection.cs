/*
 * Wraps servo catalog records read with XmlSerializer (drivers, motors, encoders, pole sensors,
 * parameters) and exposes them through the service's device interfaces. Motors are grouped in
 * steps: a classification splits its motors by Series into MotorSeries objects, and each series
 * splits its motors by MotorType into MotorModel objects. EnumMotorObject does that split, giving
 * every group the same service and driver list but only its own motors. Most interface getters
 * read the first element of the held list, so each group is treated as sharing that element's
 * values and must not be empty. Encoder choices are looked up by passing the group's distinct
 * motor keys to VphDeviceConnectService.
 */
using ZalroRo.Application.Xml;
using ZalroRo.Cryptography;
using ZalroRo.Service.DeviceConnection;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ZalroRo.Service.Vph.DeviceConnection
{
    /// <summary>
    /// Wraps a group of Encoder2 records behind IEncoderType; every member reads encoders_[0], so
    /// an empty list makes each getter throw ArgumentOutOfRangeException. The constructor copies
    /// the caller's items into its own list, so adding or removing items in the caller's list
    /// afterwards does not change this object.
    /// </summary>
    public class EncoderType : IEncoderType
    {
        protected VphDeviceConnectService service_;
        protected List<Encoder2> encoders_ = new List<Encoder2>();

        public EncoderType(VphDeviceConnectService service, IList<Encoder2> encoders)
        {
            service_ = service;
            encoders_.AddRange(encoders);
        }

        string IEncoderType.Key { get { return encoders_[0].EncoderKey; } }

        int IEncoderType.Type
        {
            get
            {
                // A P060 of "12" yields 12, while null, empty or text such as "A1" yields 0, so a
                // stored 0 and a failed parse look the same to callers.
                var value = 0;
                if (!int.TryParse(encoders_[0].P060, out value)) value = 0;
                return value;
            }
        }

        string IEncoderType.Caption
        {
            // The stored caption is used as a lookup key for the translated text rather than shown
            // directly.
            get { return LanguageXmlSettings.getTranslatedValue(encoders_[0].EncoderCaption); }
        }

        bool IEncoderType.IsInputDirectionVisible
        {
            // Only the exact value 1 counts as visible; 0, -1 or any other number hides the
            // input-direction field, and the three flags below follow the same rule.
            get { return encoders_[0].InputDirectionVisibility == 1; }
        }

        bool IEncoderType.IsScaleResolutionVisible
        {
            get { return encoders_[0].ScaleResolutionVisibility == 1; }
        }

        bool IEncoderType.IsScalePitchVisible
        {
            get { return encoders_[0].ScalePitchVisibility == 1; }
        }

        bool IEncoderType.IsPulsePerScalePitchVisible
        {
            get { return encoders_[0].PulsePerScalePitchVisibility == 1; }
        }

        string IEncoderType.P001
        {
            get { return encoders_[0].P001; }
        }

        string IEncoderType.P060
        {
            get { return encoders_[0].P060; }
        }

        string IEncoderType.EncoderChangeMessage
        {
            get { return LanguageXmlSettings.getTranslatedValue(encoders_[0].EncoderChangeMessage); }
        }
    }

    /// <summary>
    /// XML-mapped record; when an attribute is absent the ints stay -1 and the string stays empty.
    /// The "function_en" attribute here fills DriverClassificationKey, while ServoDriver maps the
    /// same attribute name to DriverFunctionKey.
    /// </summary>
    public class Function
    {
        private int functionValue_ = -1;
        [XmlAttribute("function_value")]
        public int FunctionValue
        {
            get { return functionValue_; }
            set { functionValue_ = value; }
        }

        private string driverClassificationkey_ = string.Empty;
        [XmlAttribute("function_en")]
        public string DriverClassificationKey
        {
            get { return driverClassificationkey_; }
            set { driverClassificationkey_ = value; }
        }

        private int functionKind_ = -1;
        [XmlAttribute("function_kind")]
        public int FunctionKind
        {
            get { return functionKind_; }
            set { functionKind_ = value; }
        }
    }

    public class MotorEncoderInputDirection : IEncoderInputDirection
    {
        public int Direction { get; set; }
        public string Caption { get; set; }
    }

    /// <summary>
    /// One pole_key element; unset string attributes stay empty and offset_vis stays -1, which the
    /// interface reports as not visible.
    /// </summary>
    public class MagneticPoleSensor : IPoleSensor
    {
        private string magneticPoleSensorKey_ = string.Empty;

        [XmlAttribute("Pole-Key")]
        public string MagneticPoleSensorKey
        {
            get { return magneticPoleSensorKey_; }
            set { magneticPoleSensorKey_ = value; }
        }

        private string magneticPoleSensorCaption_ = string.Empty;

        [XmlAttribute("caption")]
        public string MagneticPoleSensorCaption
        {
            get { return magneticPoleSensorCaption_; }
            set { magneticPoleSensorCaption_ = value; }
        }

        private int offsetVisibility_ = -1;

        [XmlAttribute("offset_vis")]
        public int OffsetVisibility
        {
            get { return offsetVisibility_; }
            set { offsetVisibility_ = value; }
        }

        /// <summary>
        /// The type text is the P068 attribute itself, so MagneticPoleSensorType and P068 always
        /// describe the same value.
        /// </summary>
        public string MagneticPoleSensorTypeText { get { return P068; } }

        /// <summary>
        /// Derived from P068 rather than stored, hence excluded from XML mapping. TryParse leaves 0
        /// on failure, so "5" gives 5 while "" or "x5" gives 0.
        /// </summary>
        [XmlIgnore]
        public int MagneticPoleSensorType
        {
            get
            {
                int type;
                int.TryParse(MagneticPoleSensorTypeText, out type);
                return type;
            }
        }

        private string p002_ = string.Empty;

        [XmlAttribute("P002")]
        public string P002
        {
            get { return p002_; }
            set { p002_ = value; }
        }

        private string p068_ = string.Empty;

        [XmlAttribute("P068")]
        public string P068
        {
            get { return p068_; }
            set { p068_ = value; }
        }

        private string p069_ = string.Empty;

        [XmlAttribute("P069")]
        public string P069
        {
            get { return p069_; }
            set { p069_ = value; }
        }

        /// <summary>
        /// The interface view translates the caption, treats only OffsetVisibility == 1 as visible,
        /// and passes the P-values through unchanged.
        /// </summary>
        int IPoleSensor.Type { get { return MagneticPoleSensorType; } }
        string IPoleSensor.Caption { get { return LanguageXmlSettings.getTranslatedValue(MagneticPoleSensorCaption); } }
        bool IPoleSensor.IsOffsetVisible { get { return OffsetVisibility == 1; } }
        string IPoleSensor.P002 { get { return P002; } }
        string IPoleSensor.P068 { get { return P068; } }
        string IPoleSensor.P069 { get { return P069; } }
    }

    /// <summary>
    /// Root "pole_keys" element; each "pole_key" child sits directly under the root with no wrapper
    /// element, as XmlElement on a list implies.
    /// </summary>
    [XmlRoot("pole_keys")]
    public class MagneticPoleSensorConfig
    {
        private List<MagneticPoleSensor> magneticPoleSensors_;

        [XmlElement("pole_key")]
        public List<MagneticPoleSensor> MagneticPoleSensors
        {
            get { return magneticPoleSensors_; }
            set { magneticPoleSensors_ = value; }
        }
    }

    /// <summary>
    /// One motor model: the motors of a series that share a MotorType. Its interface getters read
    /// motors_[0], and encoder lookups send the distinct MotorKey set of all its motors to the
    /// service.
    /// </summary>
    public class MotorModel : MotorSeries, IMotorModel
    {
        public MotorModel(VphDeviceConnectService service, IList<ServoDriver> drivers, IList<ServoMotor> motors)
            : base(service, drivers, motors)
        {
        }

        /// <summary>
        /// The service receives the group's key set plus the current choices and fills selected;
        /// this wrapper adds nothing beyond building the key set.
        /// </summary>
        public IList<IEncoderResolution> EnumEncoderResolution(Encoder1 select, IEncoderType selectEncoderType, out EncoderResolution selected)
        {
            return service_.EnumEncoderResolution(MotorProductClassification.ToMotorKeySet(motors_), select, selectEncoderType, out selected);
        }
        public IList<IEncoderType> EnumEncoderType(bool isSpecialMotor, Encoder2 select, out EncoderType selected)
        {
            return service_.EnumEncoderType(isSpecialMotor, MotorProductClassification.ToMotorKeySet(motors_), select, out selected);
        }

        string IMotorModel.SjNo { get { return motors_[0].SjNo; } }
        string IMotorModel.MotorType { get { return motors_[0].MotorType; } }
        /// <summary>
        /// The motor type string doubles as the translation key for its caption.
        /// </summary>
        string IMotorModel.MotorTypeCaption { get { return LanguageXmlSettings.getTranslatedValue(motors_[0].MotorType); } }
        string IMotorModel.MotorKey { get { return motors_[0].MotorKey; } }
        string IMotorModel.RatingTorque { get { return motors_[0].RatingTorque; } }
        string IMotorModel.RatingThrust { get { return motors_[0].RatingThrust; } }
        string IMotorModel.RatingRpm { get { return motors_[0].RatingRpm; } }
        string IMotorModel.RatingRps { get { return motors_[0].RatingRps; } }
        string IMotorModel.RatingRev { get { return motors_[0].RatingRev; } }
        string IMotorModel.RatingDps { get { return motors_[0].RatingDps; } }
        string IMotorModel.RatingMmps { get { return motors_[0].RatingMmps; } }
        string IMotorModel.RatingMps { get { return motors_[0].RatingMps; } }
        string IMotorModel.RatingSpeed { get { return motors_[0].RatingSpeed; } }
        string IMotorModel.RatingOutput { get { return motors_[0].RatingOutput; } }

        string IMotorModel.PeakThrust { get { return motors_[0].PeakThrust; } }
        string IMotorModel.PeakOutput { get { return motors_[0].PeakOutput; } }
        string IMotorModel.PeakTorque { get { return motors_[0].PeakTorque; } }

        string IMotorModel.RotorInertiaF { get { return motors_[0].RotorInertiaF; } }
        string IMotorModel.RotorInertiaL { get { return motors_[0].RotorInertiaL; } }
        string IMotorModel.MaxMmps { get { return motors_[0].MaxMmps; } }
        string IMotorModel.MaxMps { get { return motors_[0].MaxMps; } }
        string IMotorModel.MaxSpeed { get { return motors_[0].MaxSpeed; } }
        string IMotorModel.SensorType { get { return motors_[0].SensorType; } }
        string IMotorModel.SensorOffset { get { return motors_[0].SensorOffset; } }

        string IMotorModel.ImageFilePath
        {
            get
            {
                // Returns null when no image name is set, instead of the bare directory that
                // Path.Combine would otherwise produce.
                if (string.IsNullOrEmpty(motors_[0].ImageFileName)) return null;
                return Path.Combine(motors_[0].ImageDir, motors_[0].ImageFileName);
            }
        }

        string IMotorModel.MotorComment { get { return LanguageXmlSettings.getTranslatedValue(motors_[0].MotorComment); } }
        string IMotorModel.MotorDataVersion { get { return motors_[0].DataVersion; } }
        bool IMotorModel.ContainsSjNo(string sjNo) { return motors_[0].ContainsSjNo(sjNo); }
        /// <summary>
        /// Calls the service with no prior resolution choice. The concrete EncoderResolution local
        /// is needed because an out argument must match the parameter type exactly, so it cannot be
        /// passed straight into an IEncoderResolution out.
        /// </summary>
        IList<IEncoderResolution> IMotorModel.EnumEncoderResolution(IEncoderType encoderType, out IEncoderResolution selected)
        {
            EncoderResolution select;
            var result = service_.EnumEncoderResolution(MotorProductClassification.ToMotorKeySet(motors_), null, encoderType, out select);
            selected = select;
            return result;
        }

        /// <summary>
        /// Lists encoder types for a standard motor with nothing preselected; the chosen item is
        /// discarded.
        /// </summary>
        IList<IEncoderType> IMotorModel.EnumEncoderType()
        {
            EncoderType selected;
            return EnumEncoderType(false, null, out selected);
        }

        string[] IMotorModel.Parameters { get { return motors_[0].Parameters; } }
    }

    /// <summary>
    /// Top grouping level: holds the service, drivers and a private copy of the given motors, and
    /// splits those motors into series on demand.
    /// </summary>
    public class MotorProductClassification : DriverMainPower, IMotorProductClassification
    {
        protected List<ServoMotor> motors_ = new List<ServoMotor>();

        public MotorProductClassification(VphDeviceConnectService service, IList<ServoDriver> drivers, IList<ServoMotor> motors)
            : base(service, drivers)
        {
            motors_.AddRange(motors);
        }

        /// <summary>
        /// Buckets motors by keyProvider and builds one T2 per bucket through generator, passing
        /// each bucket its own motor list and the unchanged driver list. Example with Series as the
        /// key: A("X"), B("Y"), C("X") give buckets X:[A,C] and Y:[B], so two entries; with
        /// selectSource C, selectedItem becomes the X entry. A null key makes
        /// Dictionary.ContainsKey throw ArgumentNullException. The result is not sorted and follows
        /// dictionary enumeration.
        /// </summary>
        public static IList<T1> EnumMotorObject<T1, T2, T3>(System.Func<VphDeviceConnectService, IList<ServoDriver>, IList<ServoMotor>, T2> generator, System.Func<ServoMotor, T3> keyProvider, VphDeviceConnectService service, IList<ServoDriver> drivers, IList<ServoMotor> motors, ServoMotor selectSource, out T2 selectedItem)
            where T1 : IMotorProductClassification
            where T2 : class, T1
        {
            // T2 is constrained to a class so selectedItem can start as null; it stays null when
            // selectSource is null or in no bucket.
            selectedItem = null;
            var motorByKeys = new Dictionary<T3, List<ServoMotor>>();
            foreach (var motor in motors)
            {
                var key = keyProvider(motor);
                if (!motorByKeys.ContainsKey(key))
                    motorByKeys.Add(key, new List<ServoMotor> { motor });
                else
                    motorByKeys[key].Add(motor);
            }

            // Capacity is preset to the bucket count because exactly one entry is added per
            // bucket.
            var ret = new List<T1>(motorByKeys.Count);
            foreach (var motorByKey in motorByKeys)
            {
                var entry = generator(service, drivers, motorByKey.Value);
                ret.Add(entry);
                // Membership uses List.Contains, so it depends on ServoMotor's equality; if no
                // bucket matches, selectedItem keeps its null.
                if (selectSource != null && motorByKey.Value.Contains(selectSource)) selectedItem = entry;
            }

            return ret;
        }

        /// <summary>
        /// Splits this object's motors by their Series string, one MotorSeries per distinct series.
        /// </summary>
        public IList<IMotorSeries> EnumMotorSeries(ServoMotor select, out MotorSeries selected)
        {
            return MotorProductClassification.EnumMotorObject<IMotorSeries, MotorSeries, string>(
                    (VphDeviceConnectService service, IList<ServoDriver> drivers, IList<ServoMotor> motors) => { return new MotorSeries(service, drivers, motors); },
                    motor => { return motor.Series; }, service_, drivers_, motors_, select, out selected);
        }

        /// <summary>
        /// Collects each distinct MotorKey once; motors keyed "M1", "M1", "M2" give the set {M1,
        /// M2}, which the encoder lookups use to find matching entries.
        /// </summary>
        protected static HashSet<string> ToMotorKeySet(List<ServoMotor> motors)
        {
            var motorKeys = new HashSet<string>();
            motors.ForEach(motor =>
            {
                if (!motorKeys.Contains(motor.MotorKey)) motorKeys.Add(motor.MotorKey);
            });
            return motorKeys;
        }

        /// <summary>
        /// Classification values come from the first motor only, so all motors grouped here are
        /// assumed to share them.
        /// </summary>
        string IMotorProductClassification.MotorClassificationKey { get { return motors_[0].MotorClassificationKey; } }
        string IMotorProductClassification.MotorClassificationCaption { get { return LanguageXmlSettings.getTranslatedValue(motors_[0].MotorClassification); } }
        string IMotorProductClassification.SoftType { get { return motors_[0].SoftType; } }
        /// <summary>
        /// Interface overload with no preselection; the selected output is thrown away.
        /// </summary>
        IList<IMotorSeries> IMotorProductClassification.EnumMotorSeries() { MotorSeries selected; return EnumMotorSeries(null, out selected); }
    }

    /// <summary>
    /// Middle grouping level: the motors of one series, split further by MotorType into MotorModel
    /// objects.
    /// </summary>
    public class MotorSeries : MotorProductClassification, IMotorSeries
    {
        public MotorSeries(VphDeviceConnectService service, IList<ServoDriver> drivers, IList<ServoMotor> motors)
            : base(service, drivers, motors)
        {
        }

        public IList<IMotorModel> EnumMotorModel(ServoMotor select, out MotorModel selected)
        {
            // Grouping by MotorType means each MotorModel's motors_[0] is any motor of that type,
            // so per-model getters see that first motor's values.
            return MotorProductClassification.EnumMotorObject<IMotorModel, MotorModel, string>(
                    (VphDeviceConnectService service, IList<ServoDriver> drivers, IList<ServoMotor> motors) => { return new MotorModel(service, drivers, motors); },
                    motor => motor.MotorType, service_, drivers_, motors_, select, out selected);
        }

        string IMotorSeries.MotorSeriesKey { get { return motors_[0].Series; } }
        string IMotorSeries.MotorSeriesCaption { get { return LanguageXmlSettings.getTranslatedValue(motors_[0].Series); } }
        int IMotorSeries.MotorNo { get { return motors_[0].MotorNo; } }
        IList<IMotorModel> IMotorSeries.EnumMotorModel() { MotorModel selected; return EnumMotorModel(null, out selected); }
    }

    /// <summary>
    /// One parameter's limits. They are kept as raw text and only parsed when a range check runs.
    /// </summary>
    public class Parameter
    {
        private string deviceNo_ = string.Empty;
        [XmlAttribute("device_no")]
        public string DeviceNo
        {
            get { return deviceNo_; }
            set { deviceNo_ = value; }
        }

        private string deviceType_ = string.Empty;
        [XmlAttribute("device_type")]
        public string DeviceType
        {
            get { return deviceType_; }
            set { deviceType_ = value; }
        }

        private string minValue_ = string.Empty;
        [XmlAttribute("min_value")]
        public string MinValue
        {
            get { return minValue_; }
            set { minValue_ = value; }
        }

        private string maxValue_ = string.Empty;
        [XmlAttribute("max_value")]
        public string MaxValue
        {
            get { return maxValue_; }
            set { maxValue_ = value; }
        }

        private string parameterName_ = string.Empty;
        [XmlAttribute("name")]
        public string ParameterName
        {
            get { return parameterName_; }
            set { parameterName_ = value; }
        }

        /// <summary>
        /// Inclusive range check. With MinValue "0" and MaxValue "100", 0 and 100 pass and 101
        /// fails. If either bound is empty or not an integer, the result is false for every value.
        /// MaxValue is parsed only after MinValue parses.
        /// </summary>
        public bool IsInRange(int value)
        {
            int min = 0;
            int max = 0;
            return int.TryParse(MinValue, out min) && int.TryParse(MaxValue, out max) &&
                    (min <= value && value <= max);
        }
    }

    /// <summary>
    /// One "device" element from the driver settings. Unset string attributes stay empty and unset
    /// int attributes stay -1, except NetworkType, which defaults to 0.
    /// </summary>
    public class ServoDriver : IDriver
    {
        private int capacity_;
        /// <summary>
        /// Scale factor from the capacity text to the integer Capacity, e.g. "0.4" becomes 400.
        /// </summary>
        private const int CAPACITY_COEF = 1000;
        private string driverKey_ = string.Empty;
        [XmlAttribute("Dev-Key")]
        public string DriverKey
        {
            get { return driverKey_; }
            set { driverKey_ = value; }
        }

        private string driverSeries_ = string.Empty;
        [XmlAttribute("series")]
        public string DriverSeries
        {
            get { return driverSeries_; }
            set { driverSeries_ = value; }
        }

        private string driverSeriesKey_ = string.Empty;
        [XmlAttribute("series_en")]
        public string DriverSeriesKey
        {
            get { return driverSeriesKey_; }
            set { driverSeriesKey_ = value; }
        }

        private string driverSubSeries_ = string.Empty;
        [XmlAttribute("sub_series")]
        public string DriverSubSeries
        {
            get { return driverSubSeries_; }
            set { driverSubSeries_ = value; }
        }

        private string driverSubSeriesKey_ = string.Empty;
        [XmlAttribute("sub_series_en")]
        public string DriverSubSeriesKey
        {
            get { return driverSubSeriesKey_; }
            set { driverSubSeriesKey_ = value; }
        }

        private string driverFunction_ = string.Empty;
        [XmlAttribute("function")]
        public string DriverFunction
        {
            get { return driverFunction_; }
            set { driverFunction_ = value; }
        }

        private string driverClassificationKey_ = string.Empty;
        [XmlAttribute("function_en")]
        public string DriverFunctionKey
        {
            get { return driverClassificationKey_; }
            set { driverClassificationKey_ = value; }
        }

        private string version_ = string.Empty;
        /// <summary>
        /// The "controler" attribute fills Version, which the interface exposes as
        /// ControlerVersion.
        /// </summary>
        [XmlAttribute("controler")]
        public string Version
        {
            get { return version_; }
            set { version_ = value; }
        }

        /// <summary>
        /// InputPowerType is read from "input_power_value" and InputPowerValue from
        /// "input_v_value", so the XML names do not match the property names.
        /// </summary>
        private int inputPowerType_ = -1;
        [XmlAttribute("input_power_value")]
        public int InputPowerType
        {
            get { return inputPowerType_; }
            set { inputPowerType_ = value; }
        }

        private int inputPowerValue_ = -1;
        [XmlAttribute("input_v_value")]
        public int InputPowerValue
        {
            get { return inputPowerValue_; }
            set { inputPowerValue_ = value; }
        }

        private string inputPowerCaption_ = string.Empty;
        [XmlAttribute("input_v_caption")]
        public string InputPowerCaption
        {
            get { return inputPowerCaption_; }
            set { inputPowerCaption_ = value; }
        }

        private string capacityText_ = string.Empty;
        [XmlAttribute("capacity")]
        public string CapacityCaption
        {
            get { return capacityText_; }
            // Capacity is computed only here. If the attribute is absent, Capacity keeps its
            // default of 0.
            set
            {
                float capacity = 0.0f;
                // Parsing with InvariantCulture reads "1.5" with a decimal point on any system
                // locale. Unparseable text leaves 0, so Capacity becomes 0 while CapacityCaption
                // keeps the original text.
                float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out capacity);
                // Rounded after scaling, so "1.5" gives 1500 and "0.75" gives 750.
                capacity_ = (int)System.Math.Round(capacity * CAPACITY_COEF);
                capacityText_ = value;
            }
        }

        public int Capacity { get { return capacity_; } }

        private int networkType_ = 0;
        [XmlAttribute("network_type")]
        public int NetworkType
        {
            get { return networkType_; }
            set { networkType_ = value; }
        }
        string IDriver.DriverKey { get { return DriverKey; } }
        int IDriver.InputPowerType { get { return InputPowerType; } }
        int IDriver.InputPowerValue { get { return InputPowerValue; } }

        private int mainPowerType_ = -1;
        [XmlAttribute("power_type_value")]
        public int MainPowerType
        {
            get { return mainPowerType_; }
            set { mainPowerType_ = value; }
        }
        int IDriver.MainPowerType { get { return MainPowerType; } }

        private string mainPowerTypeCaption_ = string.Empty;
        [XmlAttribute("power_type_caption")]
        public string MainPowerTypeCaption
        {
            get { return mainPowerTypeCaption_; }
            set { mainPowerTypeCaption_ = value; }
        }

        private string mainPowerTypeKey_ = string.Empty;
        [XmlAttribute("power_type_en")]
        public string MainPowerTypeKey
        {
            get { return mainPowerTypeKey_; }
            set { mainPowerTypeKey_ = value; }
        }

        int IDriver.Capacity { get { return Capacity; } }
        string IDriver.ControlerVersion { get { return Version; } }

        private string driverTypeKey_ = string.Empty;
        [XmlAttribute("driver_type")]
        public string DriverType
        {
            get { return driverTypeKey_; }
            set { driverTypeKey_ = value; }
        }
        string IDriver.DriverType { get { return DriverType; } }

        private string imageFileName_ = string.Empty;
        [XmlAttribute("img")]
        public string ImageFileName
        {
            get { return imageFileName_; }
            set { imageFileName_ = value; }
        }
        /// <summary>
        /// Returns null without an image name. Otherwise ImageDir must be set, since Path.Combine
        /// throws ArgumentNullException for a null directory.
        /// </summary>
        string IDriver.ImageFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(ImageFileName)) return null;
                return Path.Combine(ImageDir, ImageFileName);
            }
        }

        /// <summary>
        /// Has no XmlAttribute, so XmlSerializer maps it as a child element named ImageDir rather
        /// than an attribute.
        /// </summary>
        public string ImageDir { get; set; }

        private string driverComment_ = string.Empty;
        [XmlAttribute("comment")]
        public string DriverComment
        {
            get { return driverComment_; }
            set { driverComment_ = value; }
        }
        string IDriver.DriverComment { get { return DriverComment; } }

        private string suffix_ = string.Empty;
        [XmlAttribute("suffix")]
        public string Suffix
        {
            get { return suffix_; }
            set { suffix_ = value; }
        }
        string IDriver.Suffix { get { return Suffix; } }

        int IDriver.NetworkType { get { return NetworkType; } }

        private string dataVersion_ = string.Empty;
        [XmlAttribute("data_version")]
        public string DataVersion
        {
            get { return dataVersion_; }
            set { dataVersion_ = value; }
        }
        string IDriver.DataVersion { get { return DataVersion; } }

        private string parameterData_ = string.Empty;
        [XmlAttribute("parameter_data")]
        public string ParameterData
        {
            get { return parameterData_; }
            set { parameterData_ = value; }
        }

        private string statusviewData_ = string.Empty;
        [XmlAttribute("statusview_data")]
        public string StatusviewData
        {
            get { return statusviewData_; }
            set { statusviewData_ = value; }
        }

        private string selfcheckData_ = string.Empty;
        [XmlAttribute("selfcheck_data")]
        public string SelfcheckData
        {
            get { return selfcheckData_; }
            set { selfcheckData_ = value; }
        }

        /// <summary>
        /// These flags are true only for the exact text "1"; "true", " 1", "01" or an empty string
        /// all read as false.
        /// </summary>
        bool IDriver.IsParameterData { get { return parameterData_ == "1"; } }
        bool IDriver.IsStatusviewData { get { return statusviewData_ == "1"; } }
        bool IDriver.IsSelfcheckData { get { return selfcheckData_ == "1"; } }
    }

    /// <summary>
    /// Root "settings" element; drivers are read from "device" items inside a single "devices"
    /// wrapper element.
    /// </summary>
    [XmlRoot("settings")]
    public class ServoDriverConfig
    {
        private List<ServoDriver> drivers_;

        [XmlArray("devices")]
        [XmlArrayItem("device")]
        public List<ServoDriver> Drivers
        {
            get { return drivers_; }
            set { drivers_ = value; }
        }
    }
}

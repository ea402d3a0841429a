/*
 * Builds the motor part of the device-selection tree from flat ServoMotor lists. A classification
 * holds a group of motors. EnumMotorObject splits that group by Series into MotorSeries objects,
 * and a series splits by MotorType into MotorModel objects. Each level inherits from the one above
 * it and reads its displayed values from the first motor of its group. A MotorModel passes its
 * motors' key set to the shared service to list the matching EncoderType and EncoderResolution
 * groups, which wrap Encoder2 and Encoder1 lists in the same first-item way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZalroRo.Application.Xml;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Common.DeviceConnection
{
    /// <summary>
    /// モータ製品分類（モータ一覧はドライバ階層の下に続きます）
    /// </summary>
    public class MotorProductClassification : DriverMainPower, IMotorProductClassification
    {
        /// <summary>
        /// The motors grouped at this level. Every interface property reads motors_[0], so the
        /// group must not be empty.
        /// </summary>
        protected List<ServoMotor> motors_ = new List<ServoMotor>();

        public MotorProductClassification(CommonDeviceConnectService service, IList<ServoDriver> drivers, IList<ServoMotor> motors)
            : base(service, drivers)
        {
            // Copies the references into this object's own list, so later changes to the caller's
            // list do not change the group. The ServoMotor objects themselves are shared.
            motors_.AddRange(motors);
        }

        /// <summary>
        /// キー毎にモータをまとめ、まとまり毎にT2を作る
        /// </summary>
        public static IList<T1> EnumMotorObject<T1, T2, T3>(Func<CommonDeviceConnectService, IList<ServoDriver>, IList<ServoMotor>, T2> generator,
            Func<ServoMotor, T3> keyProvider, CommonDeviceConnectService service, IList<ServoDriver> drivers, IList<ServoMotor> motors,
            ServoMotor selectSource, out T2 selectedItem)
            where T1 : IMotorProductClassification
            where T2 : class, T1
        {
            // Stays null when selectSource is null or belongs to no group.
            selectedItem = null;
            var motorByKeys = new Dictionary<T3, List<ServoMotor>>();
            foreach (var motor in motors)
            {
                // A null key makes ContainsKey throw ArgumentNullException for reference-type
                // keys, so every motor needs a non-null key.
                var key = keyProvider(motor);
                if (!motorByKeys.ContainsKey(key)) motorByKeys.Add(key, new List<ServoMotor>());
                motorByKeys[key].Add(motor);
            }

            // One entry per distinct key. An empty motors list gives an empty result with
            // selectedItem null.
            var ret = new List<T1>(motorByKeys.Count);
            foreach (var motorByKey in motorByKeys)
            {
                // Each group has at least one motor, so the generated object's motors_[0] reads
                // are valid. For example, motors A and B in series S1 and C in S2 give two groups,
                // [A, B] and [C], and the generator runs twice.
                var entry = generator(service, drivers, motorByKey.Value);
                ret.Add(entry);
                // Each motor lands in exactly one group, so at most one entry can match. With
                // selectSource B in the example above, the S1 entry is reported.
                if (selectSource != null && motorByKey.Value.Contains(selectSource)) selectedItem = entry;
            }
            return ret;
        }

        public IList<IMotorSeries> EnumMotorSeries(ServoMotor select, out MotorSeries selected)
        {
            // service_ and drivers_ are handed unchanged to each child, so every level shares one
            // service and one driver list.
            return EnumMotorObject<IMotorSeries, MotorSeries, string>((s, d, m) => new MotorSeries(s, d, m),
                motor => motor.Series, service_, drivers_, motors_, select, out selected);
        }

        /// <summary>
        /// Duplicate MotorKey values collapse. Keys K1, K1, K2 give the set {K1, K2}.
        /// </summary>
        protected static HashSet<string> ToMotorKeySet(List<ServoMotor> motors)
        {
            var motorKeys = new HashSet<string>();
            motors.ForEach(motor => motorKeys.Add(motor.MotorKey));
            return motorKeys;
        }

        /// <summary>
        /// These values come from motors_[0] alone; the other motors in the group are not
        /// consulted.
        /// </summary>
        string IMotorProductClassification.MotorClassificationKey { get { return motors_[0].MotorClassificationKey; } }
        string IMotorProductClassification.MotorClassificationCaption { get { return LanguageXmlSettings.getTranslatedValue(motors_[0].MotorClassification); } }
        string IMotorProductClassification.SoftType { get { return motors_[0].SoftType; } }
        /// <summary>
        /// Passing null means no entry is preselected, and the selected output is discarded.
        /// </summary>
        IList<IMotorSeries> IMotorProductClassification.EnumMotorSeries() { MotorSeries selected; return EnumMotorSeries(null, out selected); }
    }

    /// <summary>
    /// モータシリーズ
    /// </summary>
    public class MotorSeries : MotorProductClassification, IMotorSeries
    {
        public MotorSeries(CommonDeviceConnectService service, IList<ServoDriver> drivers, IList<ServoMotor> motors)
            : base(service, drivers, motors)
        {
        }

        /// <summary>
        /// Splits this series' motors by MotorType, so each MotorModel holds motors that share one
        /// type string.
        /// </summary>
        public IList<IMotorModel> EnumMotorModel(ServoMotor select, out MotorModel selected)
        {
            return EnumMotorObject<IMotorModel, MotorModel, string>((s, d, m) => new MotorModel(s, d, m),
                motor => motor.MotorType, service_, drivers_, motors_, select, out selected);
        }

        /// <summary>
        /// Key, caption and MotorNo are taken from the first motor only.
        /// </summary>
        string IMotorSeries.MotorSeriesKey { get { return motors_[0].Series; } }
        string IMotorSeries.MotorSeriesCaption { get { return LanguageXmlSettings.getTranslatedValue(motors_[0].Series); } }
        int IMotorSeries.MotorNo { get { return motors_[0].MotorNo; } }
        /// <summary>
        /// Same as EnumMotorModel with no preselection.
        /// </summary>
        IList<IMotorModel> IMotorSeries.EnumMotorModel() { MotorModel selected; return EnumMotorModel(null, out selected); }
    }

    /// <summary>
    /// モータ型式
    /// </summary>
    public class MotorModel : MotorSeries, IMotorModel
    {
        public MotorModel(CommonDeviceConnectService service, IList<ServoDriver> drivers, IList<ServoMotor> motors)
            : base(service, drivers, motors)
        {
        }

        public IList<IEncoderResolution> EnumEncoderResolution(Encoder1 select, IEncoderType selectEncoderType, out EncoderResolution selected)
        {
            // The service does the matching. This object supplies only the distinct MotorKeys of
            // its motors, plus the chosen encoder type to narrow by.
            return service_.EnumEncoderResolution(ToMotorKeySet(motors_), select, selectEncoderType, out selected);
        }

        public IList<IEncoderType> EnumEncoderType(bool isSpecialMotor, Encoder2 select, out EncoderType selected)
        {
            // isSpecialMotor and the preselection are passed through to the service unchanged.
            return service_.EnumEncoderType(isSpecialMotor, ToMotorKeySet(motors_), select, out selected);
        }

        /// <summary>
        /// These properties return the first motor's values. Motors in a model group share
        /// MotorType, but only motors_[0] is read for every other field.
        /// </summary>
        string IMotorModel.SjNo { get { return motors_[0].SjNo; } }
        string IMotorModel.MotorType { get { return motors_[0].MotorType; } }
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
            // Null when there is no image file name. Otherwise the directory and file name are
            // joined with the platform separator, so "img" and "m.png" give "img\m.png" on
            // Windows.
            get { return string.IsNullOrEmpty(motors_[0].ImageFileName) ? null : Path.Combine(motors_[0].ImageDir, motors_[0].ImageFileName); }
        }
        /// <summary>
        /// Translated for display, like the captions above, while MotorType and SjNo are returned
        /// raw.
        /// </summary>
        string IMotorModel.MotorComment { get { return LanguageXmlSettings.getTranslatedValue(motors_[0].MotorComment); } }
        string IMotorModel.MotorDataVersion { get { return motors_[0].DataVersion; } }
        bool IMotorModel.ContainsSjNo(string sjNo) { return motors_[0].ContainsSjNo(sjNo); }
        string[] IMotorModel.Parameters { get { return motors_[0].Parameters; } }

        IList<IEncoderResolution> IMotorModel.EnumEncoderResolution(IEncoderType encoderType, out IEncoderResolution selected)
        {
            EncoderResolution select;
            // A local of the concrete type is needed because an out argument must match the
            // parameter type exactly; it is then assigned to the interface-typed out.
            var result = EnumEncoderResolution(null, encoderType, out select);
            selected = select;
            return result;
        }

        IList<IEncoderType> IMotorModel.EnumEncoderType()
        {
            EncoderType selected;
            // The interface path is always the non-special case, with nothing preselected.
            return EnumEncoderType(false, null, out selected);
        }
    }

    /// <summary>
    /// エンコーダ型式（P060が同じエンコーダ情報②のまとまり）
    /// </summary>
    public class EncoderType : IEncoderType
    {
        protected CommonDeviceConnectService service_;
        /// <summary>
        /// Encoder2 entries grouped together, all read through encoders_[0], so the list must not
        /// be empty.
        /// </summary>
        protected List<Encoder2> encoders_ = new List<Encoder2>();

        public EncoderType(CommonDeviceConnectService service, IList<Encoder2> encoders)
        {
            service_ = service;
            encoders_.AddRange(encoders);
        }

        string IEncoderType.Key { get { return encoders_[0].EncoderKey; } }
        /// <summary>
        /// Parses P060 as an integer. Null or non-numeric text such as "abc" gives 0, and "12"
        /// gives 12.
        /// </summary>
        int IEncoderType.Type { get { int value; return int.TryParse(encoders_[0].P060, out value) ? value : 0; } }
        string IEncoderType.Caption { get { return LanguageXmlSettings.getTranslatedValue(encoders_[0].EncoderCaption); } }
        /// <summary>
        /// Each visibility flag is true only when the stored value is exactly 1; any other value
        /// gives false.
        /// </summary>
        bool IEncoderType.IsInputDirectionVisible { get { return encoders_[0].InputDirectionVisibility == 1; } }
        bool IEncoderType.IsScaleResolutionVisible { get { return encoders_[0].ScaleResolutionVisibility == 1; } }
        bool IEncoderType.IsScalePitchVisible { get { return encoders_[0].ScalePitchVisibility == 1; } }
        bool IEncoderType.IsPulsePerScalePitchVisible { get { return encoders_[0].PulsePerScalePitchVisibility == 1; } }
        string IEncoderType.EncoderChangeMessage { get { return LanguageXmlSettings.getTranslatedValue(encoders_[0].EncoderChangeMessage); } }
        string IEncoderType.P001 { get { return encoders_[0].P001; } }
        string IEncoderType.P060 { get { return encoders_[0].P060; } }
    }

    /// <summary>
    /// エンコーダ分解能（分解能が同じエンコーダ情報①のまとまり）
    /// </summary>
    public class EncoderResolution : IEncoderResolution
    {
        protected CommonDeviceConnectService service_;
        /// <summary>
        /// Encoder1 entries grouped together, all read through encoders_[0], so the list must not
        /// be empty.
        /// </summary>
        protected List<Encoder1> encoders_ = new List<Encoder1>();

        public EncoderResolution(CommonDeviceConnectService service, IList<Encoder1> encoders)
        {
            service_ = service;
            encoders_.AddRange(encoders);
        }

        /// <summary>
        /// Public rather than explicit, so callers holding the concrete EncoderResolution can read
        /// the key directly.
        /// </summary>
        public string EncoderKey { get { return encoders_[0].EncoderKey; } }
        /// <summary>
        /// A missing resolution reads as 0.
        /// </summary>
        int IEncoderResolution.EncoderResolution { get { return encoders_[0].EncoderResolution.GetValueOrDefault(); } }
        bool IEncoderResolution.IsEncoderResolutionVisible { get { return encoders_[0].EncoderResolutionVisibility == 1; } }
        bool IEncoderResolution.IsPoleSenserVisible { get { return encoders_[0].MagneticPoleSensorVisibility == 1; } }
        /// <summary>
        /// Parameter strings pass through unchanged from the first Encoder1.
        /// </summary>
        string IEncoderResolution.P061 { get { return encoders_[0].P061; } }
        string IEncoderResolution.P062 { get { return encoders_[0].P062; } }
        string IEncoderResolution.P063 { get { return encoders_[0].P063; } }
        string IEncoderResolution.P064 { get { return encoders_[0].P064; } }
        string IEncoderResolution.P065 { get { return encoders_[0].P065; } }
        string IEncoderResolution.P066 { get { return encoders_[0].P066; } }
        string IEncoderResolution.P067 { get { return encoders_[0].P067; } }
        string IEncoderResolution.P069 { get { return encoders_[0].P069; } }
    }
}

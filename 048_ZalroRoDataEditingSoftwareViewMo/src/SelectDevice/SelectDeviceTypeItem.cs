/*
 * Holds the keys chosen on the device selection screen, and wraps each kind of device catalog
 * record in a small view item for display lists. DeviceSelectionKeys is a plain bag of settable
 * values with no logic of its own, so the code that fills it decides which combinations are valid.
 * Every view item class hands its record to the DynamicViewModel base, which keeps it as Model.
 * MotorProductClassificationViewItem reads its key from Model on every get. Four SoftType item
 * classes instead copy one string from the record into a local field in the constructor and expose
 * that copy through a settable property.
 */
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.DataEditingSoftware.ViewModels.SelectDevice
{
    /// <summary>
    /// デバイス選択画面で選択したキー情報を保持するクラス
    /// </summary>
    public class DeviceSelectionKeys
    {
        /// <summary>
        /// ドライバー対応機種シリーズキー
        /// </summary>
        /// <value>String型のドライバー対応機種シリーズキー</value>
        public string DriverSubSeriesKey
        {
            // Auto-property with no validation; like the other string keys, it stays null until a
            // caller assigns it.
            get;
            set;
        }

        /// <summary>
        /// ドライバー仕様分類キー
        /// </summary>
        /// <value>String型のドライバー仕様分類キー</value>
        public string DriverFunctionKey
        {
            get;
            set;
        }

        /// <summary>
        /// ドライバー入力電源区分キー
        /// </summary>
        /// <value>int型のドライバー入力電源区分キー</value>
        public int DriverPowerInputTypeKey
        {
            // Like every int key here, a key that is never assigned reads as 0, so this class
            // alone cannot tell 0 apart from a key that was never chosen.
            get;
            set;
        }

        /// <summary>
        /// ドライバー入力電源キー
        /// </summary>
        /// <value>int型のドライバー入力電源キー</value>
        public int DriverPowerInputKey
        {
            get;
            set;
        }

        /// <summary>
        /// ドライバー出力能力キー
        /// </summary>
        /// <value>int型のドライバー出力能力キー</value>
        public int DriverOutputCapacityKey
        {
            get;
            set;
        }

        /// <summary>
        /// ドライバー主回路電源種別キー
        /// </summary>
        /// <value>int型のドライバー主回路電源種別キー</value>
        public int DriverMainPowerTypeKey
        {
            get;
            set;
        }

        /// <summary>
        /// モーター製品分類キー
        /// </summary>
        /// <value>string型のモーター製品分類キー</value>
        public string MotorClassificationKey
        {
            get;
            set;
        }

        /// <summary>
        /// モーターシリーズキー
        /// </summary>
        /// <value>string型のモーターシリーズキー</value>
        public string MotorSeriesKey
        {
            get;
            set;
        }

        /// <summary>
        /// モーター容量キー
        /// </summary>
        /// <value>String型のモーター容量キー</value>
        public string MotorTypeKey
        {
            get;
            set;
        }

        /// <summary>
        /// エンコーダの種類キー
        /// </summary>
        /// <value>int型のエンコーダ種類</value>
        public int EncoderTypeKey
        {
            // No range check is made, so any int the caller supplies is kept as given.
            get;
            set;
        }

        /// <summary>
        /// エンコーダの入力方向キー
        /// </summary>
        /// <value>int型のエンコーダ入力方向</value>
        public int EncoderInputDirectionKey
        {
            get;
            set;
        }

        /// <summary>
        /// エンコーダの分解能キー
        /// </summary>
        /// <value>int型のエンコーダ分解能キー</value>
        public int EncoderResolutionKey
        {
            get;
            set;
        }

        /// <summary>
        /// 磁極センサーの種類キー
        /// </summary>
        /// <value>
        /// 磁極センサーの種類キー
        /// </value>
        public int? MagneticPoleSensorTypeKey
        {
            // Nullable, unlike the int keys above, so an unset value reads as null rather than 0.
            get;
            set;
        }

        /// <summary>
        /// This and the scale and offset values that follow are nullable and stay null until
        /// assigned; nothing here checks that they are positive or consistent with one another.
        /// </summary>
        public double? ScaleResolution
        {
            get;
            set;
        }

        public double? ScalePitch
        {
            get;
            set;
        }

        /// <summary>
        /// A whole-number count, unlike the double-valued scale properties around it; null until
        /// assigned.
        /// </summary>
        public int? PulsePerScalePitch
        {
            get;
            set;
        }

        public double? ScaleSetRadius
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable double like the scale values; a zero or negative offset is stored exactly as
        /// given.
        /// </summary>
        public double? MagneticPoleSensorOffset
        {
            get;
            set;
        }

        /// <summary>
        /// SoftType ドライバ仕様分類情報
        /// </summary>
        public string SoftTypeDriverFunction
        {
            // These SoftType strings are free text with no link to the numeric keys above, and
            // nothing in this class keeps the two sets consistent.
            get;
            set;
        }

        /// <summary>
        /// SoftType 入力電源情報
        /// </summary>
        public string SoftTypeInputPower
        {
            get;
            set;
        }

        /// <summary>
        /// SoftType 定格出力情報
        /// </summary>
        public string SoftTypePowerValue
        {
            get;
            set;
        }

        /// <summary>
        /// SoftType 接続対象モータータイプ情報
        /// </summary>
        public string SoftTypeMotorType
        {
            get;
            set;
        }

        /// <summary>
        /// SoftType オプション情報
        /// </summary>
        public string SoftTypeOption
        {
            get;
            set;
        }

        /// <summary>
        /// SoftType シリーズ情報
        /// </summary>
        public string SoftTypeSubSeries
        {
            get;
            set;
        }

        /// <summary>
        /// After this empty constructor runs, string and nullable properties are null and int
        /// properties are 0 until the caller assigns them.
        /// </summary>
        public DeviceSelectionKeys()
        {

        }
    }

    /// <summary>
    /// モーター製品分類データの一項目の画面表示データを表現するクラス
    /// </summary>
    public class MotorProductClassificationViewItem : DynamicViewModel<IMotorProductClassification>
    {
        /// <summary>
        /// 分類キー
        /// </summary>
        public string ClassificationKey
        {
            get
            {
                // Reads through to the wrapped record on each get, so the value follows the record
                // rather than a copy taken at construction.
                return Model.MotorClassificationKey;
            }
        }

        /// <summary>
        /// The record passed here becomes the base's Model, which ClassificationKey reads.
        /// </summary>
        public MotorProductClassificationViewItem(IMotorProductClassification classification)
            : base(classification)
        {

        }
    }

    /// <summary>
    /// モーターシリーズデータの一項目の画面表示データを表現するクラス
    /// </summary>
    public class MotorSeriesViewItem : DynamicViewModel<IMotorSeries>
    {
        /// <summary>
        /// Adds no members or logic of its own; it only gives the wrapped record type a concrete
        /// view item class.
        /// </summary>
        public MotorSeriesViewItem(IMotorSeries series)
            : base(series)
        {
        }
    }

    /// <summary>
    /// モーター容量データの一項目の画面表示データを表現するクラス
    /// </summary>
    public class MotorModelViewItem : DynamicViewModel<IMotorModel>
    {
        public MotorModelViewItem(IMotorModel model)
            : base(model)
        {
        }
    }

    /// <summary>
    /// モーターエンコーダ分解能データの一項目の画面表示データを表現するクラス
    /// </summary>
    public class MotorEncoderResolutionViewItem : DynamicViewModel<IEncoderResolution>
    {
        public MotorEncoderResolutionViewItem(IEncoderResolution resolution)
            : base(resolution)
        {
        }
    }

    /// <summary>
    /// モーターエンコーダ形式データの一項目の画面表示データを表現するクラス
    /// </summary>
    public class MotorEncoderTypeViewItem : DynamicViewModel<IEncoderType>
    {
        /// <summary>
        /// Same shape as the other plain view items: the constructor only forwards the record to
        /// the base.
        /// </summary>
        public MotorEncoderTypeViewItem(IEncoderType model)
            : base(model)
        {
        }
    }

    /// <summary>
    /// モーターエンコーダ入力方向データの一項目の画面表示データを表現するクラス
    /// </summary>
    public class MotorEncoderInputDirectionViewItem : DynamicViewModel<IEncoderInputDirection>
    {
        public MotorEncoderInputDirectionViewItem(IEncoderInputDirection model)
            : base(model)
        {
        }
    }

    /// <summary>
    /// ドライバー仕様分類データの一項目の画面表示データを表現するクラス
    /// </summary>
    public class DriverFunctionViewItem : DynamicViewModel<IDriverFunction>
    {
        public DriverFunctionViewItem(IDriverFunction function)
            : base(function)
        {

        }
    }

    /// <summary>
    /// モーター磁極センサーデータの一項目の画面表示データを表現するクラス
    /// </summary>
    public class MotorPoleSensorViewItem : DynamicViewModel<IPoleSensor>
    {
        public MotorPoleSensorViewItem(IPoleSensor sensor)
            : base(sensor)
        {

        }
    }

    /// <summary>
    /// 入力電源データの一項目の画面表示データを表現するクラス
    /// </summary>
    public class SoftTypeInputPowerViewItem : DynamicViewModel<ISoftTypeInputPower>
    {
        /// <summary>
        /// Holds no copied fields, unlike the motor type, option, driver function and sub-series
        /// items below.
        /// </summary>
        public SoftTypeInputPowerViewItem(ISoftTypeInputPower inputPower)
            : base(inputPower)
        {

        }
    }

    /// <summary>
    /// 接続対象モータータイプデータの一項目の画面表示データを表現するクラス
    /// </summary>
    public class SoftTypeMotorTypeViewItem : DynamicViewModel<ISoftTypeMotorType>
    {
        /// <summary>
        /// 接続対象モータータイプ情報
        /// </summary>
        public string SoftTypeMotorType
        {
            get
            {
                // Returns the string captured from the record in the constructor, or a later value
                // set here; it never rereads the record.
                return softtypemotortype_;
            }
            set
            {
                // Plain assignment with no change notification raised by this code, so a bound
                // view is not told about later sets.
                softtypemotortype_ = value;
            }
        }

        /// <summary>
        /// 接続対象モータータイプ情報メンバ変数
        /// </summary>
        private string softtypemotortype_ = string.Empty;

        public SoftTypeMotorTypeViewItem(ISoftTypeMotorType motortype)
            : base(motortype)
        {
            // Copies MotorType once, replacing the empty initial value, so a null MotorType leaves
            // the property null. The argument is dereferenced here, so a null record ends in an
            // exception.
            SoftTypeMotorType = motortype.MotorType;
        }
    }

    /// <summary>
    /// オプションデータの一項目の画面表示データを表現するクラス
    /// </summary>
    public class SoftTypeOptionViewItem : DynamicViewModel<ISoftTypeOption>
    {
        /// <summary>
        /// オプション情報
        /// </summary>
        public string SoftTypeOption
        {
            get
            {
                // Like SoftTypeMotorType, this returns the constructor's snapshot or the last
                // value set.
                return softtypeoption_;
            }
            set
            {
                softtypeoption_ = value;
            }
        }

        /// <summary>
        /// オプション情報メンバ変数
        /// </summary>
        private string softtypeoption_ = string.Empty;

        public SoftTypeOptionViewItem(ISoftTypeOption option)
            : base(option)
        {
            // Takes Option from the record once; later changes to the record's Option are not seen
            // through this property.
            SoftTypeOption = option.Option;
        }
    }

    /// <summary>
    /// 定格出力データの一項目の画面表示データを表現するクラス
    /// </summary>
    public class SoftTypePowerValueViewItem : DynamicViewModel<ISoftTypePowerValue>
    {
        /// <summary>
        /// Adds nothing beyond the base; any displayed value must come from the wrapped record
        /// itself.
        /// </summary>
        public SoftTypePowerValueViewItem(ISoftTypePowerValue powervalue)
            : base(powervalue)
        {

        }
    }

    /// <summary>
    /// ドライバ仕様分類データの一項目の画面表示データを表現するクラス
    /// </summary>
    public class SoftTypeDriverFunctionViewItem : DynamicViewModel<ISoftTypeDriverFunction>
    {
        /// <summary>
        /// ドライバ仕様分類情報
        /// </summary>
        public string SoftTypeDriverFunction
        {
            get
            {
                return softtypedriverfunction_;
            }
            set
            {
                // Assignment only; no notification is raised here.
                softtypedriverfunction_ = value;
            }
        }

        /// <summary>
        /// ドライバ仕様分類情報メンバ変数
        /// </summary>
        private string softtypedriverfunction_ = string.Empty;

        public SoftTypeDriverFunctionViewItem(ISoftTypeDriverFunction softtype)
            : base(softtype)
        {
            // Copies DriverFunction once at construction, overwriting the empty initial value even
            // when the record returns null.
            SoftTypeDriverFunction = softtype.DriverFunction;
        }
    }

    /// <summary>
    /// モーターシリーズ情報データの一項目の画面表示データを表現するクラス
    /// </summary>
    public class SoftTypeSubSeriesViewItem : DynamicViewModel<ISoftTypeSubSeries>
    {
        /// <summary>
        /// モーターシリーズ情報
        /// </summary>
        public string SoftTypeSubSeries
        {
            get
            {
                return softtypesubseries_;
            }
            set
            {
                softtypesubseries_ = value;
            }
        }

        /// <summary>
        /// モーターシリーズ情報メンバ変数
        /// </summary>
        private string softtypesubseries_ = string.Empty;

        public SoftTypeSubSeriesViewItem(ISoftTypeSubSeries subseries)
            : base(subseries)
        {
            // Copies SubSeries once at construction; the property then holds that snapshot until
            // something sets it.
            SoftTypeSubSeries = subseries.SubSeries;
        }
    }
}

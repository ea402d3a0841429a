/*
 * Holds the description of one connected unit: an SJNO, an access-permission flag and optional
 * driver, motor, encoder and magnetic-pole-sensor objects supplied at construction, plus free
 * string fields that callers fill through setters. The read-only properties that describe the
 * driver or motor forward to those objects and fall back to an empty string when the object is
 * null. Some of them pass the value through the language settings first. The settable string
 * fields start empty and are never filled from the nested objects here. SJNO matching is delegated
 * to a static ServoMotor helper.
 */
namespace ZalroRo.Application.DeviceControls
{
    using ZalroRo.Application.Data.Files.Device;

    /// <summary>
    /// 接続筺体の情報保持、取扱クラス
    /// </summary>
    public class Device
    {
        // ----------------------------------------------------------------------------
        // Fields
        // ----------------------------------------------------------------------------

        /// <summary>
        /// SJNO
        /// </summary>
        private string sjNo_ = string.Empty;

        /// <summary>
        /// アンプ・サブ系列
        /// </summary>
        private string driverSubSeries_ = string.Empty;

        /// <summary>
        /// アンプ・種別
        /// </summary>
        private string driverClassification_ = string.Empty;

        /// <summary>
        /// 入力電源
        /// </summary>
        private string inputPower_ = string.Empty;

        /// <summary>
        /// 容量[kW]
        /// </summary>
        private string capacity_ = string.Empty;

        /// <summary>
        /// 主回路電源
        /// </summary>
        private string mainPowerType_ = string.Empty;

        /// <summary>
        /// アンプ備考
        /// </summary>
        private string driverComment_ = string.Empty;

        /// <summary>
        /// モータ種類
        /// </summary>
        private string motorType_ = string.Empty;

        /// <summary>
        /// モータ形状
        /// </summary>
        private string motorForm_ = string.Empty;

        /// <summary>
        /// モータシリーズ
        /// </summary>
        private string motorSeries_ = string.Empty;

        /// <summary>
        /// エンコーダ分解能
        /// </summary>
        private string encoderResolution_ = string.Empty;

        /// <summary>
        /// エンコーダタイプ
        /// </summary>
        private string encoderType_ = string.Empty;

        /// <summary>
        /// エンコーダ入力方向
        /// </summary>
        private string encoderInputDirection_ = string.Empty;

        /// <summary>
        /// スケール分解能
        /// </summary>
        private string scaleResolution_ = string.Empty;

        /// <summary>
        /// スケールピッチ
        /// </summary>
        private string scalePitch_ = string.Empty;

        /// <summary>
        /// 1スケールピッチ当たりのパルス数
        /// </summary>
        private string pulsePerScalePitch_ = string.Empty;

        /// <summary>
        /// スケール半径
        /// </summary>
        private string scaleRadius_ = string.Empty;

        /// <summary>
        /// 位相検出センサタイプ情報
        /// </summary>
        private string magneticPoleSensorType_ = string.Empty;

        /// <summary>
        /// 位相磁極センサ補正量
        /// </summary>
        private string magneticPoleSensorOffset_ = string.Empty;

        /// <summary>
        /// モータ備考
        /// </summary>
        private string motorComment_ = string.Empty;

        /// <summary>
        /// サーボアンプ情報
        /// </summary>
        private ServoDriver driver_ = null;

        /// <summary>
        /// サーボモータ情報
        /// </summary>
        private ServoMotor motor_ = null;

        /// <summary>
        /// エンコーダ1セット情報
        /// </summary>
        private Encoder1 encoder1_ = null;

        /// <summary>
        /// エンコーダ2セット情報
        /// </summary>
        private Encoder2 encoder2_ = null;

        /// <summary>
        /// 磁極センサ情報
        /// </summary>
        private MagneticPoleSensor magneticPoleSensor_ = null;

        /// <summary>
        /// デバイスアクセス権限モードであるか否か
        /// </summary>
        private bool isDeviceAccessPermitMode_ = false;

        // ----------------------------------------------------------------------------
        // Constructor
        // ----------------------------------------------------------------------------
        #region 構築・破棄
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Device()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sjNo">SJNO</param>
        /// <param name="isDeviceAccessPermitMode">デバイスアクセス権限モードであるか否か</param>
        /// <param name="driver">サーボアンプ情報</param>
        /// <param name="motor">サーボモータ情報</param>
        /// <param name="encoder1">エンコーダ1セット情報</param>
        /// <param name="encoder2">エンコーダ2セット情報</param>
        /// <param name="magneticPoleSensor">磁極センサ情報</param>
        public Device(
            string sjNo,
            bool isDeviceAccessPermitMode,
            ServoDriver driver,
            ServoMotor motor = null,
            Encoder1 encoder1 = null,
            Encoder2 encoder2 = null,
            MagneticPoleSensor magneticPoleSensor = null)
        {
            // Values are stored exactly as passed, so a null sjNo replaces the empty default; SjNo
            // then returns null and ContainsSjNo hands that null on to the ServoMotor helper.
            this.sjNo_ = sjNo;
            // The flag is fixed for the object's lifetime because IsDeviceAccessPermitMode has no
            // setter; the parameterless constructor leaves it false.
            this.isDeviceAccessPermitMode_ = isDeviceAccessPermitMode;
            // The driver has no default value but may still be null; the driver-based properties
            // check for that and return an empty string instead of throwing.
            this.driver_ = driver;
            // motor_ backs MotorClassification and MotorClassificationKey, so leaving the optional
            // motor out makes both read as empty strings.
            this.motor_ = motor;
            // Encoder and sensor objects are kept as given, with null meaning that none was
            // supplied.
            this.encoder1_ = encoder1;
            this.encoder2_ = encoder2;
            this.magneticPoleSensor_ = magneticPoleSensor;
        }

        #endregion

        // ----------------------------------------------------------------------------
        // Properties
        // ----------------------------------------------------------------------------
        #region プロパティ
        /// <summary>
        /// 取得：
        /// SJNO
        /// </summary>
        public string SjNo
        {
            get
            {
                // Read-only, and only the constructor sets it, so an object made with the
                // parameterless constructor keeps the empty string.
                return this.sjNo_;
            }
        }

        /// <summary>
        /// 取得：
        /// デバイスアクセス権限モードであるか否か
        /// </summary>
        public bool IsDeviceAccessPermitMode
        {
            get
            {
                return this.isDeviceAccessPermitMode_;
            }
        }

        /// <summary>
        /// アンプ・系列
        /// </summary>
        public string DriverSeries
        {
            get
            {
                // The null check covers both the parameterless constructor and an explicit null
                // driver; either way the series reads as empty.
                if (this.driver_ != null)
                {
                    // The series is returned as stored on the driver, without the language lookup
                    // that DriverSubSeries and DriverClassification apply.
                    return this.driver_.DriverSeries;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 取得：
        /// アンプ・サブ系列
        /// </summary>
        public string DriverSubSeries
        {
            get
            {
                if (this.driver_ != null)
                {
                    // The driver's raw sub-series is passed through
                    // Xml.LanguageXmlSettings.getTranslatedValue, so callers get whatever that
                    // lookup returns for the stored value rather than the stored value itself.
                    return Xml.LanguageXmlSettings.getTranslatedValue(this.driver_.DriverSubSeries);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 取得：
        /// アンプ・種別
        /// </summary>
        public string DriverClassification
        {
            get
            {
                if (this.driver_ != null)
                {
                    // Translated in the same way as DriverSubSeries; comparisons that must not
                    // depend on the language lookup can use DriverClassificationKey, which reads a
                    // separate driver member untranslated.
                    return Xml.LanguageXmlSettings.getTranslatedValue(this.driver_.DriverClassification);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// アンプ・種別キー
        /// </summary>
        public string DriverClassificationKey
        {
            get
            {
                if (this.driver_ != null)
                {
                    // Returned untranslated, so its value does not change with the language
                    // settings applied to DriverClassification.
                    return this.driver_.DriverClassificationKey;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// 入力電源
        /// </summary>
        public string InputPower
        {
            get
            {
                return this.inputPower_;
            }
            set
            {
                // The setter stores the value without any check, null included; nothing here keeps
                // it consistent with driver_, and the constructor never fills it.
                this.inputPower_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// 容量[kW]
        /// </summary>
        public string Capacity
        {
            get
            {
                // Capacity is kept as text, so the number format is whatever the caller stored; no
                // parsing or unit conversion happens here.
                return this.capacity_;
            }
            set
            {
                this.capacity_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// 主回路電源
        /// </summary>
        public string MainPowerType
        {
            get
            {
                return this.mainPowerType_;
            }
            set
            {
                this.mainPowerType_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// アンプ備考
        /// </summary>
        public string DriverComment
        {
            get
            {
                return this.driverComment_;
            }
            set
            {
                this.driverComment_ = value;
            }
        }

        /// <summary>
        /// アンプ・サフィックス
        /// </summary>
        public string Suffix
        {
            get
            {
                if (this.driver_ != null)
                {
                    // Forwarded from the driver untranslated, with the same empty fallback as
                    // DriverSeries.
                    return this.driver_.Suffix;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 取得：
        /// モータ・種別
        /// </summary>
        public string MotorClassification
        {
            get
            {
                if (this.motor_ != null)
                {
                    // Translated through the language settings like the driver classification;
                    // MotorClassificationKey gives the raw key for comparisons.
                    return Xml.LanguageXmlSettings.getTranslatedValue(this.motor_.MotorClassification);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 取得：
        /// モータ・種別キー
        /// </summary>
        public string MotorClassificationKey
        {
            get
            {
                if (this.motor_ != null)
                {
                    // A Device built without a motor, which the constructor allows by default,
                    // reports an empty key here and an empty classification above.
                    return this.motor_.MotorClassificationKey;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// モータ種類
        /// </summary>
        public string MotorType
        {
            get
            {
                // MotorType, MotorForm and MotorSeries are caller-set strings independent of
                // motor_, so they can differ from what MotorClassification reports.
                return this.motorType_;
            }
            set
            {
                this.motorType_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// モータ形状
        /// </summary>
        public string MotorForm
        {
            get
            {
                return this.motorForm_;
            }
            set
            {
                this.motorForm_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// モータシリーズ
        /// </summary>
        public string MotorSeries
        {
            get
            {
                return this.motorSeries_;
            }
            set
            {
                this.motorSeries_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// エンコーダ分解能
        /// </summary>
        public string EncoderResolution
        {
            get
            {
                // The encoder strings are separate from encoder1_ and encoder2_: setting them
                // changes no encoder object, and this class never copies values from those objects
                // into them.
                return this.encoderResolution_;
            }
            set
            {
                this.encoderResolution_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// エンコーダタイプ
        /// </summary>
        public string EncoderType
        {
            get
            {
                return this.encoderType_;
            }
            set
            {
                this.encoderType_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// エンコーダ入力方向
        /// </summary>
        public string EncoderInputDirection
        {
            get
            {
                return this.encoderInputDirection_;
            }
            set
            {
                this.encoderInputDirection_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// スケール分解能
        /// </summary>
        public string ScaleResolution
        {
            get
            {
                // Scale resolution, pitch, pulses per pitch and radius are all stored as text; any
                // numeric relation between them is neither computed nor checked in this class.
                return this.scaleResolution_;
            }
            set
            {
                this.scaleResolution_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// スケールピッチ
        /// </summary>
        public string ScalePitch
        {
            get
            {
                return this.scalePitch_;
            }
            set
            {
                this.scalePitch_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// 1スケールピッチ当たりのパルス数
        /// </summary>
        public string PulsePerScalePitch
        {
            get
            {
                return this.pulsePerScalePitch_;
            }
            set
            {
                this.pulsePerScalePitch_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// スケール半径
        /// </summary>
        public string ScaleRadius
        {
            get
            {
                return this.scaleRadius_;
            }
            set
            {
                this.scaleRadius_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// 位相検出センサタイプ情報
        /// </summary>
        public string MagneticPoleSensorType
        {
            get
            {
                // The sensor type and offset strings are independent of magneticPoleSensor_ and
                // are stored without checking.
                return this.magneticPoleSensorType_;
            }
            set
            {
                this.magneticPoleSensorType_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// 位相磁極センサ補正量
        /// </summary>
        public string MagneticPoleSensorOffset
        {
            get
            {
                return this.magneticPoleSensorOffset_;
            }
            set
            {
                this.magneticPoleSensorOffset_ = value;
            }
        }

        /// <summary>
        /// 取得・設定：
        /// モータ備考
        /// </summary>
        public string MotorComment
        {
            get
            {
                // Free text set by callers; it stays empty until assigned.
                return this.motorComment_;
            }
            set
            {
                this.motorComment_ = value;
            }
        }

        #endregion

        // ----------------------------------------------------------------------------
        // Methods
        // ----------------------------------------------------------------------------

        /// <summary>
        /// SJNO比較メソッド
        /// </summary>
        /// <param name="sjNoCandidate">比較したい候補SJNO</param>
        /// <param name="isPartialMatch">前方一致でOKか否か</param>
        /// <returns>合致した場合はtrue、しなかった場合はfalse</returns>
        public bool ContainsSjNo(string sjNoCandidate, bool isPartialMatch)
        {
            // Matching is delegated to the static ServoMotor.ContainsSjNo, with the candidate
            // first and this object's SjNo second, so a Device and a ServoMotor compare SJNOs by
            // the same rules; isPartialMatch is passed through unchanged.
            return ZalroRo.Application.Data.Files.Device.ServoMotor.ContainsSjNo(sjNoCandidate, this.SjNo, isPartialMatch);
        }
    }
}

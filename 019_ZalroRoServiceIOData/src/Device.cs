using System;
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData
{
    /// <summary>
    /// Drive, motor and encoder details under "device_motor_info". All values stay strings, so no
    /// number format is checked on load.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// ドライバ系列
        /// </summary>
        [XmlAttribute("series_en")]
        public string DriverSeriesKey { get; set; }

        /// <summary>
        /// ドライバ容量
        /// </summary>
        [XmlAttribute("sub_series_en")]
        public string DriverSubSeriesKey { get; set; }

        /// <summary>
        /// ドライバ機能
        /// </summary>
        [XmlAttribute("function")]
        public string DriverClassificationKey { get; set; }

        /// <summary>
        /// ドライババージョン
        /// </summary>
        [XmlAttribute("series_version")]
        public string Version { get; set; }

        /// <summary>
        /// ドライバ仕様
        /// </summary>
        [XmlAttribute("capacity")]
        public string Capacity { get; set; }

        /// <summary>
        /// 入力電源
        /// </summary>
        [XmlAttribute("voltage")]
        public string InputPowerCaption { get; set; }

        /// <summary>
        /// 主回路電源値
        /// </summary>
        [XmlAttribute("power_type")]
        public string MainPowerTypeKey { get; set; }

        /// <summary>
        /// モータ形式
        /// </summary>
        [XmlAttribute("motor_no")]
        public string MotorNo { get; set; }

        /// <summary>
        /// モータ分類
        /// </summary>
        [XmlAttribute("classification")]
        public string MotorClassificationKey { get; set; }

        // <summary>
        /// ブレーキ表記に変更対応
        /// </summary>
        [XmlAttribute("sj_no")]
        public string SjNo { get; set; }

        // <summary>
        /// 情報36 変更対応
        /// </summary>
        [XmlAttribute("motor_type")]
        public string MotorType { get; set; }
        /// <summary>
        /// エンコーダ
        /// </summary>
        [XmlAttribute("encoder_val")]
        public string EncoderNo { get; set; }

        /// <summary>
        /// エンコーダ分解能
        /// </summary>
        [XmlAttribute("encoder_resolution")]
        public string EncoderResolution { get; set; }

        /// <summary>
        /// エンコーダ入力方向
        /// </summary>
        [XmlAttribute("encoder_input_direction")]
        public string EncoderInputDirection { get; set; }

        /// <summary>
        /// スケール仕様値
        /// </summary>
        [XmlAttribute("scale_resolution")]
        public string ScaleResolution { get; set; }

        /// <summary>
        /// スケールピッチ
        /// </summary>
        [XmlAttribute("scale_pitch")]
        public string ScalePitch { get; set; }

        /// <summary>
        /// 1pulse/スケールピッチ
        /// </summary>
        [XmlAttribute("scale_pitch_per_pulse")]
        public string PulsePerScalePitch { get; set; }

        /// <summary>
        /// スケール設置半径
        /// </summary>
        [XmlAttribute("scale_set_radius")]
        public string ScaleSetRadius { get; set; }

        /// <summary>
        /// モータ最大速度
        /// </summary>
        [XmlAttribute("motor_max_speed")]
        public string MaxSpeed { get; set; }

        /// <summary>
        /// 磁極センサ
        /// </summary>
        [XmlAttribute("pole_sensor")]
        public string MagneticPoleSensor { get; set; }

        /// <summary>
        /// 磁極センサオフセット
        /// </summary>
        [XmlAttribute("pole_sensor_offset")]
        public string MagneticPoleSensorOffset { get; set; }
    }
}

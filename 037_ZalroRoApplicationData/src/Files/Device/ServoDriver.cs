/*
 * Describes one servo driver as a flat set of XML attributes, so that XmlSerializer can fill it
 * from a device element; almost every member is a plain property over a field. Text fields default
 * to an empty string and the four integer fields to -1, which is what an absent attribute leaves
 * behind. The only logic is the capacity check: EqualsCapacity calls GetCapacity, which parses the
 * Capacity text with the invariant culture and scales it by 1000 into an integer so it can be
 * compared exactly.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.Device
{
    /// <summary>
    /// サーボドライバの情報クラス
    /// </summary>
    public class ServoDriver
    {
        // サーボドライバ製品キー
        private string driverKey_ = string.Empty;
        // サーボドライバのシリーズ名（プレーン）
        private string driverSeries_ = string.Empty;
        // サーボドライバのシリーズ名（リソース用キー）
        private string driverSeriesKey_ = string.Empty;
        // サーボドライバのサブシリーズ名（プレーン）
        private string driverSubSeries_ = string.Empty;
        // サーボドライバのサブシリーズ名（リソース用キー）
        private string driverSubSeriesKey_ = string.Empty;
        // サーボドライバの機能（プレーン）
        private string driverClassification_ = string.Empty;
        // サーボドライバの機能（リソース用キー）
        private string driverClassificationKey_ = string.Empty;
        // サーボドライバの制御方式
        private string version_ = string.Empty;
        // 入力電源
        private int inputPowerType_ = -1;
        // 入力電源
        private int inputPowerValue_ = -1;
        // 入力電源
        private string inputPowerCaption_ = string.Empty;
        // 適用容量
        private string capacity_ = string.Empty;
        // メイン電源
        private int mainPowerType_ = -1;
        // メイン電源（プレーン）
        private string mainPowerTypeCaption_ = string.Empty;
        // メイン電源（リソース用キー）
        private string mainPowerTypeKey_ = string.Empty;
        // サーボモータ種類
        private string driverTypeKey_ = string.Empty;
        // 画像名称
        private string imageFileName_ = string.Empty;
        // サーボドライバのプレーン名称
        private string driverComment_ = string.Empty;
        // Data.xmlのバージョン
        private string dataVersion_ = string.Empty;
        // 通信形式
        private int networkType_ = -1;
        // サーボドライバのサフィックス
        private string suffix_ = string.Empty;

        /// <summary>
        /// サーボドライバ製品キー
        /// </summary>
        [XmlAttribute("Dev-Key")]
        public string DriverKey
        {
            // When the Dev-Key attribute is absent during deserialization the setter is not
            // called, so this reads as an empty string rather than null; the other string
            // properties behave the same way.
            get { return driverKey_; }
            set { driverKey_ = value; }
        }

        /// <summary>
        /// サーボドライバのシリーズ名（プレーン）
        /// </summary>
        [XmlAttribute("series")]
        public string DriverSeries
        {
            get { return driverSeries_; }
            set { driverSeries_ = value; }
        }

        /// <summary>
        /// サーボドライバのシリーズ名（リソース用キー）
        /// </summary>
        [XmlAttribute("series_en")]
        public string DriverSeriesKey
        {
            // Each plain and resource-key pair (series, sub_series, function, power_type) is
            // filled from two independent attributes, and nothing here keeps the two in step.
            get { return driverSeriesKey_; }
            set { driverSeriesKey_ = value; }
        }

        /// <summary>
        /// サーボドライバのサブシリーズ名（プレーン）
        /// </summary>
        [XmlAttribute("sub_series")]
        public string DriverSubSeries
        {
            get { return driverSubSeries_; }
            set { driverSubSeries_ = value; }
        }

        /// <summary>
        /// サーボドライバのサブシリーズ名（リソース用キー）
        /// </summary>
        [XmlAttribute("sub_series_en")]
        public string DriverSubSeriesKey
        {
            get { return driverSubSeriesKey_; }
            set { driverSubSeriesKey_ = value; }
        }

        /// <summary>
        /// サーボドライバの機能（プレーン）
        /// </summary>
        [XmlAttribute("function")]
        public string DriverClassification
        {
            get { return driverClassification_; }
            set { driverClassification_ = value; }
        }

        /// <summary>
        /// サーボドライバの機能（リソース用キー）
        /// </summary>
        [XmlAttribute("function_en")]
        public string DriverClassificationKey
        {
            get { return driverClassificationKey_; }
            set { driverClassificationKey_ = value; }
        }

        /// <summary>
        /// サーボドライバの制御方式
        /// </summary>
        [XmlAttribute("controler")]
        public string Version
        {
            get
            {
                // Bound to the controler attribute, spelled as it stands; it is unrelated to
                // DataVersion, which holds data_version.
                return this.version_;
            }
            set
            {
                this.version_ = value;
            }
        }

        /// <summary>
        /// 入力側電源
        /// </summary>
        [XmlAttribute("input_power_value")]
        public int InputPowerType
        {
            // Stays -1 when input_power_value is absent; a value that is not an integer makes
            // XmlSerializer fail rather than fall back to -1.
            get { return inputPowerType_; }
            set { inputPowerType_ = value; }
        }

        /// <summary>
        /// 入力側電源
        /// </summary>
        [XmlAttribute("input_v_value")]
        public int InputPowerValue
        {
            // Also stays -1 when input_v_value is absent, and it is never checked against
            // InputPowerType or InputPowerCaption.
            get { return inputPowerValue_; }
            set { inputPowerValue_ = value; }
        }

        /// <summary>
        /// 入力側電源
        /// </summary>
        [XmlAttribute("input_v_caption")]
        public string InputPowerCaption
        {
            get { return inputPowerCaption_; }
            set { inputPowerCaption_ = value; }
        }

        /// <summary>
        /// サーボドライバの適用容量
        /// </summary>
        [XmlAttribute("capacity")]
        public string Capacity
        {
            get { return capacity_; }
            set { capacity_ = value; }
        }

        /// <summary>
        /// メイン電源
        /// </summary>
        [XmlAttribute("power_type_value")]
        public int MainPowerType
        {
            // Stays -1 when power_type_value is absent, independently of the caption and key
            // strings below.
            get { return mainPowerType_; }
            set { mainPowerType_ = value; }
        }

        /// <summary>
        /// メイン電源
        /// </summary>
        [XmlAttribute("power_type_caption")]
        public string MainPowerTypeCaption
        {
            get { return mainPowerTypeCaption_; }
            set { mainPowerTypeCaption_ = value; }
        }

        /// <summary>
        /// メイン電源
        /// </summary>
        [XmlAttribute("power_type_en")]
        public string MainPowerTypeKey
        {
            get { return mainPowerTypeKey_; }
            set { mainPowerTypeKey_ = value; }
        }

        /// <summary>
        /// サーボモータ種類
        /// </summary>
        [XmlAttribute("driver_type")]
        public string DriverType
        {
            get { return driverTypeKey_; }
            set { driverTypeKey_ = value; }
        }

        /// <summary>
        /// サーボドライバの画像名
        /// </summary>
        [XmlAttribute("img")]
        public string ImageFileName
        {
            get
            {
                return this.imageFileName_;
            }
            set
            {
                this.imageFileName_ = value;
            }
        }

        /// <summary>
        /// サーボドライバ名称（コメント）
        /// サーボドライバリストに記載されている内容を入力するため、
        /// 改行でのパースや幅の考慮は行わない。
        /// </summary>
        [XmlAttribute("comment")]
        public string DriverComment
        {
            get { return driverComment_; }
            set { driverComment_ = value; }
        }

        /// <summary>
        /// data.xmlのバージョン
        /// </summary>
        [XmlAttribute("data_version")]
        public string DataVersion
        {
            get { return dataVersion_; }
            set { dataVersion_ = value; }
        }
        /// <summary>通信形式</summary>
        [XmlAttribute("network_type")]
        public int NetworkType
        {
            // -1 is also what an element without a network_type attribute yields.
            get { return networkType_; }
            set { networkType_ = value; }
        }

        /// <summary>
        /// サーボドライバのサフィックス
        /// </summary>
        [XmlAttribute("suffix")]
        public string Suffix
        {
            get 
            {
                return suffix_; 
            }
            set 
            { 
                suffix_ = value;
            }
        }

        /// <summary>
        /// サーボドライバの容量が、値と一致するか確認する。
        /// </summary>
        /// <param name="capacity">値</param>
        /// <returns>一致する場合true、それ以外false</returns>
        public bool EqualsCapacity(int capacity)
        {
            // GetCapacity returns int?, so the comparison is lifted: when Capacity cannot be
            // parsed, the null result equals no int and the method returns false. For example,
            // Capacity "0.4" gives 400, so EqualsCapacity(400) is true and EqualsCapacity(0) is
            // false.
            return this.GetCapacity() == capacity;
        }

        /// <summary>
        /// サーボドライバの容量を1000倍した数値に変換して取得する。
        /// </summary>
        /// <returns>サーボドライバ容量、数値に変換できない場合はnull</returns>
        private int? GetCapacity()
        {
            // Null is the result for an empty, missing or non-numeric Capacity. NumberStyles.Float
            // accepts a sign, a decimal point, an exponent and surrounding whitespace, but not a
            // thousands separator, so "1,500" also gives null.
            int? capacity = null;

            double capacityTemp = 0;

            // The capacity is read with the invariant culture, so "1.5" parses the same on every
            // machine.
            if (double.TryParse(this.Capacity, NumberStyles.Float, CultureInfo.InvariantCulture, out capacityTemp))
            {
                // Scaling by 1000 turns a fractional capacity into an integer key: "1.5" becomes
                // 1500, "2" becomes 2000 and "0.05" becomes 50 after rounding.
                capacityTemp = capacityTemp * 1000;
                // Math.Round absorbs small floating-point error from the multiplication, and its
                // default midpoint rule rounds to even, so a scaled value of exactly 2.5 becomes 2
                // while 3.5 becomes 4.
                capacity = (int)Math.Round(capacityTemp);
            }

            return capacity;
        }
    }
}

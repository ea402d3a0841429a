/*
 * Models the notch filter and gain section of a settings XML and merges its master entry into
 * every filter and gain. After XmlSerializer fills these objects, each Specified flag tells
 * whether its attribute was present in the file. CopyMaster walks NotchFilterList and the
 * NotchFilter of each Gain and calls NotchFilter.CopyNotSpecifiedTo. That method fills absent
 * scalar attributes from the master and hands each nested NotchFilterParameter to
 * NotchFilterParameter.CopyNotSpecifiedTo. Values written in the file win over the master, so
 * CopyMaster has to run after deserialization and before any of the values are used, as both
 * frequency readers do.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.Frequency
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using ZalroRo.DataEditingSoftware.WindowSettings.Frequency.Spectrum;

    /// <summary>
    /// ノッチフィルタおよびゲインの設定定義クラスです。
    /// </summary>
    public class NotchFilters
    {
        /// <summary>
        /// マスター情報を取得、または設定します。
        /// </summary>
        [XmlElement("master")]
        public NotchFilter Master { get; set; }

        /// <summary>
        /// ノッチフィルタ情報のリストを取得、または設定します。
        /// </summary>
        [XmlElement("notch_filter")]
        public List<NotchFilter> NotchFilterList { get; set; }

        /// <summary>
        /// ゲイン情報のリストを取得、または設定します。
        /// </summary>
        [XmlArray("gains")]
        [XmlArrayItem("gain")]
        public List<Gain> GainList { get; set; }

        /// <summary>
        /// 現在のゲイン設定情報を取得、または設定します。
        /// </summary>
        [XmlElement("current_gain")]
        public CurrentGain CurrentGainConfig { get; set; }

        /// <summary>
        /// 最小周波数の定義を取得、または設定します。
        /// </summary>
        [XmlElement("min_frequency")]
        public NotchFilterParameter MinFrequency { get; set; }

        /// <summary>
        /// 帯域幅割合の定義を取得、または設定します。
        /// </summary>
        [XmlElement("bandwidth_ratio")]
        public NotchFilterParameter BandwidthRatio { get; set; }

        /// <summary>
        /// マスター情報から全対象にコピーします。
        /// </summary>
        public void CopyMaster()
        {
            // With no master element there is nothing to merge, so filters and gains keep exactly
            // what the file gave them.
            if (this.Master == null)
            {
                return;
            }

            // Each filter takes master values only for the attributes it lacks. Example: with
            // master no="3", a filter that has no "no" attribute ends with No = 3, while a filter
            // written with no="5" keeps 5.
            foreach (var notchFilter in this.NotchFilterList)
            {
                this.Master.CopyNotSpecifiedTo(notchFilter);
            }

            foreach (var gain in this.GainList)
            {
                // A gain without a notch_filter element passes null here, and CopyNotSpecifiedTo
                // ignores it.
                this.Master.CopyNotSpecifiedTo(gain.NotchFilter);
            }
        }
    }

    /// <summary>
    /// ノッチフィルタの設定定義クラスです。
    /// </summary>
    public class NotchFilter
    {
        /// <summary>
        /// 固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("no")]
        public int No { get; set; }

        /// <summary>
        /// XmlSerializer sets this to true when the no attribute is read. While it is false, No is
        /// left out when the object is written back, even after a merge has filled it.
        /// </summary>
        [XmlIgnore]
        public bool NoSpecified { get; set; }

        /// <summary>
        /// デバイスアドレスを取得、または設定します。
        /// </summary>
        [XmlAttribute("device_address")]
        public string DeviceAddress { get; set; }

        [XmlIgnore]
        public bool DeviceAddressSpecified { get; set; }

        /// <summary>
        /// パラメータ番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("parameter_no")]
        public string ParameterNo { get; set; }

        [XmlIgnore]
        public bool ParameterNoSpecified { get; set; }

        /// <summary>
        /// 中心周波数の定義を取得、または設定します。
        /// </summary>
        [XmlElement("central_freqency")]
        public NotchFilterParameter CentralFrequency { get; set; }

        /// <summary>
        /// 帯域幅の定義を取得、または設定します。
        /// </summary>
        [XmlElement("bandwidth_ratio")]
        public NotchFilterParameter BandwidthRatio { get; set; }

        /// <summary>
        /// 深さの定義を取得、または設定します。
        /// </summary>
        [XmlElement("depth")]
        public NotchFilterParameter Depth { get; set; }

        /// <summary>
        /// 未設定の値をコピー先に反映します。
        /// </summary>
        /// <param name="dst">コピー先インスタンス。</param>
        public void CopyNotSpecifiedTo(NotchFilter dst)
        {
            // A null destination is skipped; no filter object is created for it.
            if (dst == null)
            {
                return;
            }

            // Only attributes absent from the destination's XML are overwritten. The flags stay
            // false after copying, so running the merge again would overwrite these values a
            // second time.
            if (!dst.NoSpecified) 
            {
                dst.No = this.No;
            }

            if (!dst.DeviceAddressSpecified)
            {
                dst.DeviceAddress = this.DeviceAddress;
            }

            if (!dst.ParameterNoSpecified)
            {
                dst.ParameterNo = this.ParameterNo;
            }

            // Nested parameters are merged only when both sides have them. A null master part
            // skips the call, and a null destination part is ignored inside the callee, so this
            // method never creates a parameter object.
            if (this.CentralFrequency != null)
            {
                this.CentralFrequency.CopyNotSpecifiedTo(dst.CentralFrequency);
            }
            
            if (this.BandwidthRatio != null)
            {
                this.BandwidthRatio.CopyNotSpecifiedTo(dst.BandwidthRatio);
            }
            
            if (this.Depth != null)
            {
                this.Depth.CopyNotSpecifiedTo(dst.Depth);
            }
        }
    }

    /// <summary>
    /// ノッチフィルタのパラメータの設定定義クラスです。
    /// </summary>
    public class NotchFilterParameter
    {
        /// <summary>
        /// 開始位置を取得、または設定します。
        /// </summary>
        [XmlAttribute("start_pos")]
        public int StartDigit { get; set; }

        /// <summary>
        /// True only when start_pos was present in the file; the merge below uses it to decide
        /// whether to take the master's value.
        /// </summary>
        [XmlIgnore]
        public bool StartDigitSpecified { get; set; }

        /// <summary>
        /// 終了位置を取得、または設定します。
        /// </summary>
        [XmlAttribute("end_pos")]
        public int EndDigit { get; set; }

        [XmlIgnore]
        public bool EndDigitSpecified { get; set; }

        /// <summary>
        /// 最小値を取得、または設定します。
        /// </summary>
        [XmlAttribute("min_value")]
        public int MinValue { get; set; }

        [XmlIgnore]
        public bool MinValueSpecified { get; set; }

        /// <summary>
        /// 最大値を取得、または設定します。
        /// </summary>
        [XmlAttribute("max_value")]
        public int MaxValue { get; set; }

        [XmlIgnore]
        public bool MaxValueSpecified { get; set; }

        /// <summary>
        /// 初期値を取得、または設定します。
        /// </summary>
        [XmlAttribute("init_value")]
        public int InitValue { get; set; }

        [XmlIgnore]
        public bool InitValueSpecified { get; set; }

        /// <summary>
        /// 表示captionを取得、または設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        [XmlIgnore]
        public bool CaptionSpecified { get; set; }

        /// <summary>
        /// サポート有無を取得、または設定します。
        /// </summary>
        [XmlElement("support_flag")]
        public SupportFlag SupportFlag { get; set; }

        /// <summary>
        /// 未設定の値をコピー先に反映します。
        /// </summary>
        /// <param name="dst">コピー先インスタンス。</param>
        public void CopyNotSpecifiedTo(NotchFilterParameter dst)
        {
            if (dst == null)
            {
                return;
            }

            // Start, end, min, max and caption are filled from the master when they are absent;
            // InitValue and its flag are not touched by this merge.
            if (!dst.StartDigitSpecified) 
            {
                dst.StartDigit = this.StartDigit;
            }

            if (!dst.EndDigitSpecified)
            {
                dst.EndDigit = this.EndDigit;
            }

            if (!dst.MinValueSpecified)
            {
                dst.MinValue = this.MinValue;
            }

            if (!dst.MaxValueSpecified)
            {
                dst.MaxValue = this.MaxValue;
            }

            if (!dst.CaptionSpecified)
            {
                dst.Caption = this.Caption;
            }
            
            // support_flag is an element, so its presence is judged by null rather than by a flag.
            // The master's instance is assigned by reference, so every destination filled here
            // shares one SupportFlag object, and a change to it shows in all of them.
            if (dst.SupportFlag == null)
            {
                dst.SupportFlag = this.SupportFlag;
            }
        }
    }
}

/*
 * Reads a spectrum settings file whose root element is spectrumdata, which holds measurement
 * frequencies and notch filter settings. Before returning, it merges the notch filter master into
 * every filter and gain. The property NotchFilterList holds the whole NotchFilters section, not a
 * list.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.Frequency.Spectrum
{
    using System.Xml.Serialization;

    /// <summary>
    /// 周波数特性の共通設定定義クラスです。
    /// </summary>
    [XmlRoot("spectrumdata")]
    public class FrequencySpectrum : WindowSettingsBase
    {
        /// <summary>
        /// 測定条件を取得、または設定します。
        /// </summary>
        [XmlElement("measurement_setting")]
        public MeasurementCondition Condition { get; set; }

        /// <summary>
        /// ノッチフィルタ設定を取得、または設定します。
        /// </summary>
        [XmlElement("notch_filters")]
        public NotchFilters NotchFilterList { get; set; }
    }

    /// <summary>
    /// 周波数特性の設定の読み込みクラスです。
    /// </summary>
    public class FrequencySpectrumReader : WindowSettingsReader
    {
        /// <summary>
        /// 周波数特性の設定情報を読み込んで返します。
        /// </summary>
        /// <param name="filePath">周波数特性の設定情報のファイルパス。</param>
        /// <returns>読み込んだ周波数特性の設定情報。</returns>
        public static FrequencySpectrum LoadSettingsFile(string filePath)
        {
            var result = LoadSettingsFile<FrequencySpectrum>(filePath);

            // Because the merge runs straight after loading, the returned object already has
            // master values in place of absent attributes.
            result.NotchFilterList.CopyMaster();

            return result;
        }
    }
}

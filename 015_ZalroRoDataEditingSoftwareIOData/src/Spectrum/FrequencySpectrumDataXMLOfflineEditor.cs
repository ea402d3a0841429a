/*
 * Root of the spectrum XML (element spectrumdata), holding the selected and current gain numbers
 * and the five notch filters; Gain writes its number as attribute no.
 */
using System.Xml;
using System.Xml.Serialization;
using ZalroRo.Application.Xml;

namespace ZalroRo.DataEditingSoftware.IOData.Frequency.Spectrum
{
    /// <summary>
    /// 測定条件を格納する。
    /// </summary>
    [XmlRootAttribute("spectrumdata")]
    public class FrequencySpectrumData
    {
        [XmlElement("selected_gain")]
        public Gain SelectedGain { get; set; }

        [XmlElement("current_gain")]
        public Gain CurrentGain { get; set; }

        [XmlElement("notchfilter")]
        public NotchFilters NotchFilter { get; set; }
    }

    public class Gain
    {
        [XmlAttribute("no")]
        public int No { get; set; }        
    }
}

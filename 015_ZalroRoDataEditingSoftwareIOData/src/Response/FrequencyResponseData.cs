/*
 * Root of the frequency response XML (element frequencyresponsedata), pairing the five notch
 * filters with the measurement condition.
 */
using System.Xml;
using System.Xml.Serialization;
using ZalroRo.Application.Xml;

namespace ZalroRo.DataEditingSoftware.IOData.Frequency.Response
{
    /// <summary>
    /// インパルス応答用測定条件を格納する。
    /// </summary>
    [XmlRootAttribute("frequencyresponsedata")]
    public class FrequencyResponseData
    {
        [XmlElement("notchfilter")]
        public NotchFilters NotchFilter { get; set; }

        [XmlElement("measurement_condition")]
        public MeasurementCondition MeasurementCondition { get; set; }
    }
}

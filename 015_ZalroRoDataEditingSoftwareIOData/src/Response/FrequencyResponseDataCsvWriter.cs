/*
 * Writes frequency response results to CSV through the CsvWriter base. Write emits a NAME record
 * with the file name, then the measurement condition block, the notch filter block and the graph
 * data block, in that order, and that order is the file layout. Labels and units come from
 * LanguageXmlSettings lookups. A second Write overload turns a tab-separated log into records. The
 * data types the writer consumes are defined here as well.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;

namespace ZalroRo.DataEditingSoftware.IOData.Frequency.Response
{
    public class FrequencyResponseDataCsvWriter : CsvWriter
    {
        /// <summary>
        /// Static readonly, so each unit text is looked up once, the first time the class is used,
        /// and later language changes do not affect it.
        /// </summary>
        private static readonly string UnitHz = LanguageXmlSettings.getValue("commonUnitHertz");
        private static readonly string UnitPercent = LanguageXmlSettings.getValue("commonUnitPercent");

        /// <summary>
        /// Setting rows start with DEF, section header rows start with an empty column, and graph
        /// rows start with DAT.
        /// </summary>
        private const string CSV_HEADER_DEF = "DEF";

        private string fileName_ = string.Empty;

        public FrequencyResponseDataCsvWriter(string filePath)
            : base(filePath)
        {
            // Only the bare name is kept; for example results/resp01.csv becomes resp01.
            fileName_ = Path.GetFileNameWithoutExtension(filePath);
        }

        public void Write(OutputFrequencyResponseData data)
        {
            base.WriteRecord("NAME", fileName_);

            this.WriteMeasurementCondition(data);

            this.WriteNotchFilter(data.NotchFilters);

            this.WriteGraphData(data.GraphPoints);
        }
        
        /// <summary>
        /// 調整ログを1行1レコードで書き込む（タブ区切りの時刻とテキストを列に分ける）
        /// </summary>
        public void Write(string log)
        {
            // A null log writes nothing, and lines split only on CRLF with empty lines dropped;
            // for example "10:00\tstart\r\n\r\n10:01\tdone" yields two records, [10:00, start] and
            // [10:01, done].
            foreach (string line in (log ?? string.Empty).Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                // A line with no tab becomes a one-column record, and a line with more than one
                // tab becomes more than two columns.
                base.WriteRecord(line.Split('\t'));
            }
        }

        private void WriteMeasurementCondition(OutputFrequencyResponseData data)
        {
            // data and its MeasurementCondition must be non-null, because their members are read
            // without checks.
            MeasurementCondition condition = data.MeasurementCondition;

            base.WriteRecord(string.Empty, LanguageXmlSettings.getValue("printMeasureCondition"), LanguageXmlSettings.getValue("commonSettingValue"));
            base.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue("frequencyResponseMeasureGainNo"), condition.GainNo);
            base.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue("printMeasuringFrequency"), condition.MeasuringFrequency, UnitHz);
            // Speed and offset are written from the caller's display text, not from the integer
            // fields of the condition.
            base.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue("printAddAmplitudeSpeed"), data.ShakingWidthSpeedDisplayText, UnitPercent);
            base.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue("printAddAmplitudeOffSet"), data.ShakingWidthOffsetDisplayText, UnitPercent);
            base.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue("printAddAmplitudeTime"), condition.ShakingTime, LanguageXmlSettings.getValue("commonUnitMilliSecond"));
            base.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue("printMaxAmplitude"), condition.AllowableMaxVibrating, LanguageXmlSettings.getValue("commonUnitPulse"));
            base.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue("printMeasuringTimes"), condition.MeasuringTimes, LanguageXmlSettings.getValue("commonUnitTimes"));
        }

        /// <summary>
        /// One header row, then one DEF row per parameter in list order; an empty list leaves just
        /// the header.
        /// </summary>
        private void WriteNotchFilter(List<OutputNotchFilterParameter> data)
        {
            base.WriteRecord(string.Empty, LanguageXmlSettings.getValue("printNotchFilter"), LanguageXmlSettings.getValue("commonSettingValue"));
            foreach (OutputNotchFilterParameter item in data)
            {
                base.WriteRecord(CSV_HEADER_DEF, item.Caption, item.Value, item.Unit);
            }
        }
        
        /// <summary>
        /// Two header rows, a title and the column labels, followed by one DAT row per point in
        /// list order.
        /// </summary>
        private void WriteGraphData(List<GraphPoint> data)
        {
            base.WriteRecord(string.Empty, LanguageXmlSettings.getValue("printFrequencyResponce"));

            base.WriteRecord(string.Empty, LanguageXmlSettings.getValue("commonFrequencyHz"), LanguageXmlSettings.getValue("frequencyResponseAmplitudeDb"), LanguageXmlSettings.getValue("frequencyResponsePhaseDeg"));
            foreach (GraphPoint record in data)
            {
                base.WriteRecord("DAT", record.Frequency, record.Amplitude, record.Phase);
            }
        }
    }

    /// <summary>
    /// One frequency response sample; the CSV column labels give the units as Hz, dB and degrees.
    /// </summary>
    public class GraphPoint
    {
        public double Frequency { get; set; }

        public double Amplitude { get; set; }

        public double Phase { get; set; }
    }

    /// <summary>
    /// Measurement settings, each mapped to the named XML attribute.
    /// </summary>
    public class MeasurementCondition
    {
        [XmlAttribute("gain_no")]
        public int GainNo { get; set; }

        [XmlAttribute("frequency")]
        public double MeasuringFrequency { get; set; }

        [XmlAttribute("addAmplitude_speed")]
        public int ShakingWidthSpeed { get; set; }

        [XmlAttribute("addAmplitude_offset")]
        public int ShakingWidthOffset { get; set; }

        [XmlAttribute("addAmplitude_time")]
        public int ShakingTime { get; set; }

        [XmlAttribute("maxAmplitude")]
        public int AllowableMaxVibrating { get; set; }

        [XmlAttribute("measuringtimes")]
        public int MeasuringTimes { get; set; }

        [XmlAttribute("notchfilter_minfreq")]
        public int NotchFilterMinFrequency { get; set; }

        [XmlAttribute("notchfilter_bandwidth")]
        public int NotchFilterBandwidthRatio { get; set; }

    }

    /// <summary>
    /// Input to Write; both lists are iterated without a null check, so they must be set, even if
    /// empty.
    /// </summary>
    public class OutputFrequencyResponseData
    {
        public MeasurementCondition MeasurementCondition { get; set; }

        public string ShakingWidthSpeedDisplayText { get; set; }

        public string ShakingWidthOffsetDisplayText { get; set; }

        public List<OutputNotchFilterParameter> NotchFilters { get; set; }

        public List<GraphPoint> GraphPoints { get; set; }
    }
}

/*
 * Defines the XML form of the auto tuning window's settings, together with the element types
 * ListData, TextBoxData, StatusData and Units that the auto adjustment model also imports.
 * InitAutoTuningWindowData gives each setting a default address, candidate strings, position
 * range, bounds or start value. XmlSerializer writes these objects as attributes and nested
 * elements and rebuilds them through their parameterless constructors. ListData turns its
 * '|'-separated strings into string, int and double lists after passing each string through the
 * language lookup. The EndStatusAddress and ImageData declared here are separate from the
 * same-named types in the auto adjustment namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.AutoTuningFile
{
    /// <summary>
    /// Element and attribute names are the file format and must stay stable for stored files to
    /// load. The StartRrqRange property, for example, is stored as a StartTrqRatio element.
    /// </summary>
    [XmlRoot("AutoTuningWindowData")]
    public class AutoTuningWindowData
    {
        /// <summary>
        /// A file that omits SafetyFactor deserialises with this default of 1, because
        /// XmlSerializer sets only the members it finds.
        /// </summary>
        private double safetyFactor_ = 1;
        public AutoTuningWindowData()
        {
        }

        [XmlAttribute("SafetyFactor")]
        public double SafetyFactor
        {
            get { return this.safetyFactor_; }
            set { this.safetyFactor_ = value; }
        }

        [XmlElement("TuningGain")]
        public ListData TuningGain { get; set; }

        [XmlElement("MovementDirection")]
        public ListData MovementDirection { get; set; }

        /// <summary>
        /// InitAutoTuningWindowData never assigns this property. It therefore stays null after
        /// initialisation and holds a value only when a loaded file contains StartTrqRatio.
        /// XmlSerializer leaves null element properties out when writing.
        /// </summary>
        [XmlElement("StartTrqRatio")]
        public TextBoxData StartRrqRange { get; set; }

        [XmlElement("MovementRatio")]
        public TextBoxData MovementRatio { get; set; }

        [XmlElement("MaximumTorque")]
        public TextBoxData MaximumTorque { get; set; }

        [XmlElement("InertiaRate")]
        public ListData InertiaRate { get; set; }

        [XmlElement("FBFilterSetting")]
        public ListData FBFilterSetting { get; set; }

        [XmlElement("FBFilterOrder")]
        public ListData FBFilterOrder { get; set; }

        [XmlElement("FBFilterFrequency")]
        public TextBoxData FBFilterFrequency { get; set; }

        [XmlArray("Images")]
        [XmlArrayItem("Image")]
        public List<ImageData> Images { get; set; }

        [XmlElement("StatusData")]
        public StatusData StatusData { get; set; }

        [XmlElement("MovmentAmountUnit")]
        public ListData MovmentAmountUnit { get; set; }

        [XmlElement("SpeedUnit")]
        public ListData SpeedUnit { get; set; }

        [XmlElement("CommandUnit")]
        public ListData CommandUnit { get; set; }

        [XmlElement("P160Range")]
        public ListData P160Range{ get; set; }

        [XmlElement("Gain0")]
        public EndStatusAddress Gain0 { get; set; }

        [XmlElement("Gain1")]
        public EndStatusAddress Gain1 { get; set; }

        [XmlElement("Gain2")]
        public EndStatusAddress Gain2 { get; set; }

        [XmlElement("Gain3")]
        public EndStatusAddress Gain3 { get; set; }

        [XmlElement("Units")]
        public Units Unit { get; set; }

        /// <summary>
        /// Covers the auto adjustment defaults minus TuningMode, StartTorque, the two frequencies
        /// and the sweep settings. Each Init method assigns a new object on its own, so reordering
        /// the calls changes nothing.
        /// </summary>
        public void InitAutoTuningWindowData()
        {
            // Resets a SafetyFactor that was loaded or changed earlier back to 1.
            this.SafetyFactor = 1;

            this.InitTunigGain();
            this.InitMovementDirection();
            this.InitMovementRatio();
            this.InitMaximumTorque();
            this.InitInertiaRate();
            this.InitFBFilterSetting();
            this.InitFBFilterOrder();
            this.InitFBFilterFrequency();
            this.InitImages();
            this.InitStatusData();
            this.InitMovmentAmountUnit();
            this.InitSpeedUnit();
            this.InitCommandUnit();
            this.InitP160Range();
            this.InitGain0();
            this.InitGain1();
            this.InitGain2();
            this.InitGain3();
            this.InitUnits();
        }
        private void InitTunigGain()
        {
            // The four gain candidates 1 to 4 all carry rate 1, and InitValue is 0.
            this.TuningGain = new ListData("D0901", "_@_autoTuningGainCandidate", "1|2|3|4", "1|1|1|1");
            this.TuningGain.InitValue = 0;
        }

        private void InitMovementDirection()
        {
            // Address R1202 carries four settings separated by position: direction 1, movement
            // ratio 2–4, maximum torque 5–7 and inertia rate 8.
            this.MovementDirection = new ListData("R1202", "_@_autoTuningMovementDirectionCandidate", "0|1|2", "1|4|-4");
            this.MovementDirection.StartPos = 1;
            this.MovementDirection.EndPos = 1;
            this.MovementDirection.InitValue = 0;
        }

        private void InitMovementRatio()
        {
            this.MovementRatio = new TextBoxData("R1202");
            this.MovementRatio.StartPos = 2;
            this.MovementRatio.EndPos = 4;
            this.MovementRatio.MinValue = 0;
            this.MovementRatio.MaxValue = 100;
            this.MovementRatio.Digit = 2;
            // The default of 30 lies inside 0–100. Digit 2 is the only non-zero Digit this class
            // sets.
            this.MovementRatio.InitValue = 30;
        }

        private void InitMaximumTorque()
        {
            this.MaximumTorque = new TextBoxData("R1202");
            this.MaximumTorque.StartPos = 5;
            this.MaximumTorque.EndPos = 7;
            this.MaximumTorque.MinValue = 0;
            this.MaximumTorque.MaxValue = 300;
            // The default of 100 lies inside the 0–300 bounds.
            this.MaximumTorque.InitValue = 100;
        }

        private void InitInertiaRate()
        {
            // GetCandidateRateList parses these rates as the doubles 0.8, 1.6 and 3.2.
            this.InertiaRate = new ListData("R1202", "_@_autoTuningInertiaRateCandidate", "0|1|2", "0.8|1.6|3.2");
            this.InertiaRate.StartPos = 8;
            this.InertiaRate.EndPos = 8;
            this.InertiaRate.InitValue = 0;
        }

        private void InitImages()
        {
            this.Images = new List<ImageData>();
            // The image numbers 0 to 2 match the three MovementDirection candidate values.
            this.Images.Add(new ImageData(0, "motor_direction_round_trip.png"));
            this.Images.Add(new ImageData(1, "motor_direction_plus.png"));
            this.Images.Add(new ImageData(2, "motor_direction_minus.png"));
        }

        private void InitStatusData()
        {
            this.StatusData = new StatusData("D902", "_@_autoTuningStatusCandidate", "0|1|2|3|4|5|11|11|99");
            // Set here because the StatusData constructor nulls TooltipCandidate.
            this.StatusData.TooltipCandidate = "_@_autoTuningStatusTooltip";
        }

        private void InitMovmentAmountUnit()
        {
            // Shares address D946 and position 2 with SpeedUnit. CommandUnit reads position 3 of
            // the same address.
            this.MovmentAmountUnit = new ListData("D946", "_@_autoTuningMovmentAmountUnitCandidate", "0|1|2|3|4|5|6|7", "0|1|2|3|4|5|6|7");
            this.MovmentAmountUnit.StartPos = 2;
            this.MovmentAmountUnit.EndPos = 2;
        }

        private void InitSpeedUnit()
        {
            this.SpeedUnit = new ListData("D946", "_@_autoTuningSpeedUnitCandidate", "0|1|2|3|4|5|6|7", "0|1|2|3|4|5|6|7");
            this.SpeedUnit.StartPos = 2;
            this.SpeedUnit.EndPos = 2;
        }

        private void InitCommandUnit()
        {
            // The candidate texts are literal numbers rather than a _@_ string, but
            // GetCandidateList still sends them through the language lookup.
            this.CommandUnit = new ListData("D946", "1|0.1|0.01|0.001|0.0001|0.00001|0.000001|0.0000001", "0|1|2|3|4|5|6|7", "0|1|2|3|4|5|6|7");
            this.CommandUnit.StartPos = 3;
            this.CommandUnit.EndPos = 3;
        }

        private void InitP160Range()
        {
            this.P160Range = new ListData("R0320", "1|0.1|0.01|0.001|0.0001|0.00001|0.000001", "0|1|2|3|4|5|6", "0|1|2|3|4|5|6");
            this.P160Range.StartPos = 1;
            this.P160Range.EndPos = 1;
        }

        private void InitGain0()
        {
            // This EndStatusAddress has only two members, so Gain elements written from this class
            // carry just InertiaAddress and ViscousFrictionAddress.
            this.Gain0 = new EndStatusAddress();
            this.Gain0.InertiaAddress = "R462";
            this.Gain0.ViscousFrictionAddress = "R464";
        }

        private void InitGain1()
        {
            this.Gain1 = new EndStatusAddress();
            this.Gain1.InertiaAddress = "R522";
            this.Gain1.ViscousFrictionAddress = "R524";
        }

        private void InitGain2()
        {
            this.Gain2 = new EndStatusAddress();
            this.Gain2.InertiaAddress = "R582";
            this.Gain2.ViscousFrictionAddress = "R584";
        }

        private void InitGain3()
        {
            this.Gain3 = new EndStatusAddress();
            this.Gain3.InertiaAddress = "R642";
            this.Gain3.ViscousFrictionAddress = "R644";
        }

        private void InitUnits()
        {
            this.Unit = new Units();
            this.Unit.InertiaUnit = "_@_autoTuningDiscInertiaUnit";
            this.Unit.ViscousFrictionUnit = "_@_autoTuningDiscViscousFrictionUnit";
        }

        private void InitFBFilterSetting()
        {
            this.FBFilterSetting = new ListData("D978", "_@_autoTuningFBFilterSettingCandidate", "0|1|2|3", "1|1|1|1");
            // Position 0 of its own address. R684 is shared by FBFilterOrder at position 1 and
            // FBFilterFrequency at positions 2–5.
            this.FBFilterSetting.StartPos = 0;
            this.FBFilterSetting.EndPos = 0;
        }

        private void InitFBFilterOrder()
        {
            this.FBFilterOrder = new ListData("R684", "_@_autoTuningFBFilterOrderCandidate", "0|1", "1|1");
            this.FBFilterOrder.StartPos = 1;
            this.FBFilterOrder.EndPos = 1;
        }

        private void InitFBFilterFrequency()
        {
            this.FBFilterFrequency = new TextBoxData("R684");
            this.FBFilterFrequency.StartPos = 2;
            this.FBFilterFrequency.EndPos = 5;
            this.FBFilterFrequency.MinValue = 0;
            this.FBFilterFrequency.MaxValue = 9999;
            // The default of 1000 lies inside the 0–9999 bounds, and Digit stays 0.
            this.FBFilterFrequency.InitValue = 1000;
        }
    }

    /// <summary>
    /// Two-address gain entry used by AutoTuningWindowData. Each value is written as an attribute
    /// of the Gain element.
    /// </summary>
    public class EndStatusAddress
    {
        private string inertiaAddress_ = string.Empty;
        private string viscousFrictionAddress_ = string.Empty;

        public EndStatusAddress()
        {
        }

        [XmlAttribute("InertiaAddress")]
        public string InertiaAddress
        {
            get { return this.inertiaAddress_; }
            set { this.inertiaAddress_ = value; }
        }

        [XmlAttribute("ViscousFrictionAddress")]
        public string ViscousFrictionAddress
        {
            get { return this.viscousFrictionAddress_; }
            set { this.viscousFrictionAddress_ = value; }
        }
    }

    public class ImageData
    {
        public ImageData()
        {
        }

        /// <summary>
        /// Convenience constructor for InitImages. XmlSerializer uses the parameterless one.
        /// </summary>
        public ImageData(int no, string path)
        {
            this.No = no;
            this.Path = path;
        }

        [XmlAttribute("No")]
        public int No { get; set; }

        [XmlAttribute("Path")]
        public string Path { get; set; }
    }

    /// <summary>
    /// One selectable setting. Address, StartPos and EndPos are carried as given, while Candidate,
    /// CandidateValue and CandidateRate are '|'-separated strings that the Get methods split into
    /// lists.
    /// </summary>
    public class ListData
    {
        /// <summary>
        /// Default separator for the three Get methods. Every list string built by the Init methods
        /// uses it.
        /// </summary>
        private const char SEPARATER = '|';
        private int startPos_;
        private int endPos_;
        private int initValue_;
        private string address_ = string.Empty;
        private string candidate_ = string.Empty;
        private string candidateValue_ = string.Empty;
        private string candidateRate_ = string.Empty;

        public ListData()
        {

        }

        /// <summary>
        /// Sets only the four strings. StartPos, EndPos and InitValue stay 0 until the caller
        /// assigns them.
        /// </summary>
        public ListData(string address, string candidate, string candidateValue, string candidateRate)
        {
            this.Address = address;
            this.Candidate = candidate;
            this.CandidateValue = candidateValue;
            this.CandidateRate = candidateRate;
        }

        [XmlAttribute("Address")]
        public string Address
        {
            get { return this.address_; }
            set { this.address_ = value; }
        }

        [XmlAttribute("StartPos")]
        public int StartPos
        {
            get { return this.startPos_; }
            set { this.startPos_ = value; }
        }

        [XmlAttribute("EndPos")]
        public int EndPos
        {
            get { return this.endPos_; }
            set { this.endPos_ = value; }
        }

        [XmlAttribute("Candidate")]
        public string Candidate
        {
            get { return this.candidate_; }
            set { this.candidate_ = value; }
        }

        [XmlAttribute("CandidateValue")]
        public string CandidateValue
        {
            get { return this.candidateValue_; }
            set { this.candidateValue_ = value; }
        }

        [XmlAttribute("CandidateRate")]
        public string CandidateRate
        {
            get { return this.candidateRate_; }
            set { this.candidateRate_ = value; }
        }

        [XmlAttribute("InitValue")]
        public int InitValue
        {
            get { return this.initValue_; }
            set { this.initValue_ = value; }
        }

        /// <summary>
        /// Sends Candidate through LanguageXmlSettings.getTranslatedValue and splits whatever the
        /// lookup returns on spl. The resulting list therefore follows the translated text, not the
        /// stored string.
        /// </summary>
        public List<string> GetCandidateList(char spl = SEPARATER)
        {
            List<string> stringList = new List<string>();
            Common.Utility.StringManipulations.ToStringValueList(Xml.LanguageXmlSettings.getTranslatedValue(this.Candidate), out stringList, spl);

            return stringList;
        }

        /// <summary>
        /// Same lookup-then-split, parsed as ints. If the lookup returns TuningGain's "1|2|3|4"
        /// unchanged, the result is 1, 2, 3 and 4.
        /// </summary>
        public List<int> GetCandidateValueIntList(char spl = SEPARATER)
        {
            List<int> intList = new List<int>();
            Common.Utility.StringManipulations.ToIntValueList(Xml.LanguageXmlSettings.getTranslatedValue(this.CandidateValue), out intList, spl);

            return intList;
        }

        /// <summary>
        /// Same lookup-then-split, parsed as doubles. For InertiaRate's "0.8|1.6|3.2" returned
        /// unchanged, the list is 0.8, 1.6 and 3.2.
        /// </summary>
        public List<double> GetCandidateRateList(char spl = SEPARATER)
        {
            List<double> doubleList = new List<double>();
            Common.Utility.StringManipulations.ToDoubleValueList(Xml.LanguageXmlSettings.getTranslatedValue(this.CandidateRate), out doubleList, spl);

            return doubleList;
        }
    }

    /// <summary>
    /// A read-only status display. Unlike ListData it has no rates, no position range and no
    /// initial value, and its auto-properties have no defaults.
    /// </summary>
    public class StatusData
    {
        public StatusData()
        {
        }

        public StatusData(string address, string candidate, string candidateValue)
        {
            this.Address = address;
            this.Candidate = candidate;
            this.CandidateValue = candidateValue;
            // Starts as null. XmlSerializer omits a null attribute, so TooltipCandidate appears in
            // the file only when a caller assigns it.
            this.TooltipCandidate = null;
        }

        [XmlAttribute("Address")]
        public string Address { get; set; }

        [XmlAttribute("Candidate")]
        public string Candidate { get; set; }

        [XmlAttribute("CandidateValue")]
        public string CandidateValue { get; set; }

        [XmlAttribute("TooltipCandidate")]
        public string TooltipCandidate { get; set; }
    }

    /// <summary>
    /// A numeric input setting: an address with an optional StartPos..EndPos range,
    /// MinValue/MaxValue bounds, a Digit count and a start value, each stored as an attribute.
    /// </summary>
    public class TextBoxData
    {
        private int startPos_;
        private int endPos_;
        private int digit_;
        private int initValue_;
        private string address_ = string.Empty;
        /// <summary>
        /// The bounds default to the full int range, so an unset or missing bound leaves that side
        /// limited only by int.
        /// </summary>
        private int minValue_ = int.MinValue;
        private int maxValue_ = int.MaxValue;

        public TextBoxData()
        {
        }

        public TextBoxData(string address)
        {
            this.Address = address;
        }

        [XmlAttribute("Address")]
        public string Address
        {
            get { return this.address_; }
            set { this.address_ = value; }
        }

        [XmlAttribute("StartPos")]
        public int StartPos
        {
            get { return this.startPos_; }
            set { this.startPos_ = value; }
        }

        [XmlAttribute("EndPos")]
        public int EndPos
        {
            get { return this.endPos_; }
            set { this.endPos_ = value; }
        }

        [XmlAttribute("MinValue")]
        public int MinValue
        {
            get { return this.minValue_; }
            set { this.minValue_ = value; }
        }

        [XmlAttribute("MaxValue")]
        public int MaxValue
        {
            get { return this.maxValue_; }
            set { this.maxValue_ = value; }
        }

        [XmlAttribute("Digit")]
        public int Digit
        {
            get { return this.digit_; }
            set { this.digit_ = value; }
        }

        [XmlAttribute("InitValue")]
        public int InitValue
        {
            get { return this.initValue_; }
            set { this.initValue_ = value; }
        }
    }

    /// <summary>
    /// Holds the inertia and viscous friction unit texts that InitUnits fills with _@_ prefixed
    /// strings. Both are written as attributes of the Units element.
    /// </summary>
    public class Units
    {
        private string inertiaUnit_ = string.Empty;
        private string viscousFrictionUnit_ = string.Empty;

        public Units()
        {
        }

        [XmlAttribute("InertiaUnit")]
        public string InertiaUnit
        {
            get { return this.inertiaUnit_; }
            set { this.inertiaUnit_ = value; }
        }

        [XmlAttribute("ViscousFrictionUnit")]
        public string ViscousFrictionUnit
        {
            get { return this.viscousFrictionUnit_; }
            set { this.viscousFrictionUnit_ = value; }
        }
    }
}

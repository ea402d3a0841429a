/*
 * Defines the XML form of the auto adjustment window's settings: which addresses, candidate lists,
 * position ranges, bounds and start values each control uses. AutoAdjustmentWindowData reuses
 * ListData, TextBoxData, StatusData and Units from the auto tuning namespace, but declares its own
 * EndStatusAddress and ImageData. InitAutoAdjustmentWindowData fills every setting with defaults,
 * and AutoAdjustmentFile.Save writes that default object. On load, XmlSerializer creates each
 * object through its parameterless constructor and then sets only the attributes and elements
 * present in the file.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZalroRo.Application.Data.Files.AutoTuningFile;

namespace ZalroRo.Application.Data.Files.AutoAdjustmentFile
{
    /// <summary>
    /// The XmlElement and XmlAttribute names are the stored format. Renaming a property is
    /// harmless, but changing one of these names stops older files from filling that value.
    /// </summary>
    [XmlRoot("AutoAdjustmentWindowData")]
    public class AutoAdjustmentWindowData
    {
        /// <summary>
        /// Initialised to 1 so that a file without a SafetyFactor attribute still deserialises to
        /// 1.
        /// </summary>
        private double safetyFactor_ = 1;
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. It leaves every element
        /// property null until InitAutoAdjustmentWindowData runs or a file supplies the value.
        /// </summary>
        public AutoAdjustmentWindowData()
        {
        }

        [XmlElement("TuningMode")]
        public ListData TuningMode { get; set; }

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

        [XmlElement("MovementRatio")]
        public TextBoxData MovementRatio { get; set; }

        [XmlElement("StartTorque")]
        public TextBoxData StartTorque { get; set; }

        [XmlElement("MaximumTorque")]
        public TextBoxData MaximumTorque { get; set; }

        [XmlElement("StartFrequency")]
        public TextBoxData StartFrequency { get; set; }

        [XmlElement("EndFrequency")]
        public TextBoxData EndFrequency { get; set; }

        [XmlElement("InertiaRate")]
        public ListData InertiaRate { get; set; }

        [XmlElement("FBFilterSetting")]
        public ListData FBFilterSetting { get; set; }

        [XmlElement("FBFilterOrder")]
        public ListData FBFilterOrder { get; set; }

        [XmlElement("FBFilterFrequency")]
        public TextBoxData FBFilterFrequency { get; set; }

        /// <summary>
        /// Serialised as one Images element that wraps an Image element for each entry.
        /// </summary>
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
        public ListData P160Range { get; set; }

        /// <summary>
        /// EndStatusAddress resolves to the type declared in this namespace, not the two-member
        /// type in the imported AutoTuningFile namespace, because C# checks the current namespace
        /// before using directives. ImageData resolves the same way.
        /// </summary>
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

        [XmlElement("SweepMovmentAmount")]
        public TextBoxData SweepMovmentAmount { get; set; }

        [XmlElement("SweepPosiMoveLimit")]
        public TextBoxData SweepPosiMoveLimit { get; set; }

        [XmlElement("SweepNegaMoveLimit")]
        public TextBoxData SweepNegaMoveLimit { get; set; }

        [XmlElement("SweepTotalMovementAmount")]
        public TextBoxData SweepTotalMovementAmount { get; set; }

        /// <summary>
        /// Each Init method builds a new object and assigns it without reading any other property,
        /// so the call order carries no dependency. Calling this on a loaded object replaces all
        /// loaded values with defaults.
        /// </summary>
        public void InitAutoAdjustmentWindowData()
        {
            // Repeats the field initializer so that a SafetyFactor changed earlier is reset as
            // well.
            this.SafetyFactor = 1;

            this.InitTuningMode();
            this.InitTunigGain();
            this.InitMovementDirection();
            this.InitMovementRatio();
            this.InitStartTorque();
            this.InitMaximumTorque();
            this.InitStartFreqency();
            this.InitEndFreqency();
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
            this.InitSweepMovmentAmount();
            this.InitSweepPosiMoveLimit();
            this.InitSweepNegaMoveLimit();
            this.InitSweepTotalMovementAmount();
        }

        private void InitTuningMode()
        {
            // The arguments are the address, the candidate text, the '|'-separated candidate
            // values and the rates. Every ListData built here has the same number of entries in
            // its values and its rates, two in this case.
            this.TuningMode = new ListData("D0921", "_@_autoAdjustmentTuningModeCandidate", "0|1", "1|1");
            this.TuningMode.InitValue = 1;
        }

        private void InitTunigGain()
        {
            this.TuningGain = new ListData("D0901", "_@_autoTuningGainCandidate", "1|2|3|4", "1|1|1|1");
            this.TuningGain.InitValue = 0;
        }

        private void InitMovementDirection()
        {
            // Four settings share R1202 and are told apart by StartPos/EndPos: MovementDirection
            // 1–1, MovementRatio 2–4, MaximumTorque 5–7 and InertiaRate 8–8. These ranges do not
            // overlap, so any further setting on this address needs a free range.
            this.MovementDirection = new ListData("R1202", "_@_autoTuningMovementDirectionCandidate", "0|1|2", "1|4|-4");
            this.MovementDirection.StartPos = 1;
            this.MovementDirection.EndPos = 1;
            this.MovementDirection.InitValue = 0;
        }

        private void InitMovementRatio()
        {
            // The single-argument constructor sets only Address. StartPos, EndPos and Digit stay 0
            // and the bounds stay at int.MinValue/int.MaxValue unless they are assigned below.
            this.MovementRatio = new TextBoxData("R1202");
            this.MovementRatio.StartPos = 2;
            this.MovementRatio.EndPos = 4;
            this.MovementRatio.MinValue = 0;
            this.MovementRatio.MaxValue = 100;
            this.MovementRatio.Digit = 2;
            // The default of 30 lies inside the 0–100 bounds above. MaximumTorque's default of 100
            // likewise lies inside 0–300.
            this.MovementRatio.InitValue = 30;
        }

        private void InitStartTorque()
        {
            // StartTorque, StartFrequency and EndFrequency each use an address that no other
            // setting here shares, and they leave StartPos/EndPos at 0.
            this.StartTorque = new TextBoxData("D923");
            this.StartTorque.MinValue = 0;
            this.StartTorque.MaxValue = 100;
            this.StartTorque.Digit = 0;
            this.StartTorque.InitValue = 0;
        }

        private void InitMaximumTorque()
        {
            this.MaximumTorque = new TextBoxData("R1202");
            this.MaximumTorque.StartPos = 5;
            this.MaximumTorque.EndPos = 7;
            this.MaximumTorque.MinValue = 0;
            this.MaximumTorque.MaxValue = 300;
            this.MaximumTorque.InitValue = 100;
        }

        private void InitStartFreqency()
        {
            this.StartFrequency = new TextBoxData("D922");
            this.StartFrequency.MinValue = 0;
            this.StartFrequency.MaxValue = 1000;
            this.StartFrequency.InitValue = 0;
        }

        private void InitEndFreqency()
        {
            // Same 0–1000 bounds as StartFrequency, but the default is 400 instead of 0.
            this.EndFrequency = new TextBoxData("D924");
            this.EndFrequency.MinValue = 0;
            this.EndFrequency.MaxValue = 1000;
            this.EndFrequency.InitValue = 400;
        }

        private void InitInertiaRate()
        {
            // The rates are stored as text, and GetCandidateRateList reads them back as doubles
            // 0.8, 1.6 and 3.2.
            this.InertiaRate = new ListData("R1202", "_@_autoTuningInertiaRateCandidate", "0|1|2", "0.8|1.6|3.2");
            this.InertiaRate.StartPos = 8;
            this.InertiaRate.EndPos = 8;
            this.InertiaRate.InitValue = 0;
        }

        private void InitImages()
        {
            this.Images = new List<ImageData>();
            // The No values 0, 1 and 2 are the same set as MovementDirection's CandidateValue list
            // "0|1|2".
            this.Images.Add(new ImageData(0, "motor_direction_round_trip.png"));
            this.Images.Add(new ImageData(1, "motor_direction_plus.png"));
            this.Images.Add(new ImageData(2, "motor_direction_minus.png"));
        }

        private void InitStatusData()
        {
            this.StatusData = new StatusData("D902", "_@_autoTuningStatusCandidate", "0|1|2|3|4|5|11|11|99");
            // Assigned after construction because the StatusData constructor sets TooltipCandidate
            // to null.
            this.StatusData.TooltipCandidate = "_@_autoTuningStatusTooltip";
        }

        private void InitMovmentAmountUnit()
        {
            // MovmentAmountUnit and SpeedUnit both use D946 at position 2. CommandUnit below uses
            // position 3 of the same address.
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
            // Unlike the other lists, Candidate here is literal '|'-separated text rather than a
            // _@_ string. GetCandidateList still passes it through the language lookup before
            // splitting it.
            this.CommandUnit = new ListData("D946", "1|0.1|0.01|0.001|0.0001|0.00001|0.000001|0.0000001", "0|1|2|3|4|5|6|7", "0|1|2|3|4|5|6|7");
            this.CommandUnit.StartPos = 3;
            this.CommandUnit.EndPos = 3;
        }

        private void InitP160Range()
        {
            // Seven entries in each list, one fewer than CommandUnit's eight, at position 1 of
            // R0320.
            this.P160Range = new ListData("R0320", "1|0.1|0.01|0.001|0.0001|0.00001|0.000001", "0|1|2|3|4|5|6", "0|1|2|3|4|5|6");
            this.P160Range.StartPos = 1;
            this.P160Range.EndPos = 1;
        }

        private void InitGain0()
        {
            // All four Gain entries share CurrentLvAddress and RestoreDeviceAddress. Only the two
            // R addresses and InitLevelData differ, with levels 130, 132, 134 and 136 for Gain0 to
            // Gain3.
            this.Gain0 = new EndStatusAddress();
            this.Gain0.InertiaAddress = "R462";
            this.Gain0.ViscousFrictionAddress = "R464";
            this.Gain0.CurrentLvAddress = "D964";
            this.Gain0.RestoreDeviceAddress = "D960";
            // 130 also equals the EndStatusAddress field default, so a Gain0 element without
            // InitLevelData loads the same level.
            this.Gain0.InitLevelData = 130;
        }

        private void InitGain1()
        {
            this.Gain1 = new EndStatusAddress();
            this.Gain1.InertiaAddress = "R522";
            this.Gain1.ViscousFrictionAddress = "R524";
            this.Gain1.CurrentLvAddress = "D964";
            this.Gain1.RestoreDeviceAddress = "D960";
            this.Gain1.InitLevelData = 132;
        }

        private void InitGain2()
        {
            this.Gain2 = new EndStatusAddress();
            this.Gain2.InertiaAddress = "R582";
            this.Gain2.ViscousFrictionAddress = "R584";
            this.Gain2.CurrentLvAddress = "D964";
            this.Gain2.RestoreDeviceAddress = "D960";
            this.Gain2.InitLevelData = 134;
        }

        private void InitGain3()
        {
            this.Gain3 = new EndStatusAddress();
            this.Gain3.InertiaAddress = "R642";
            this.Gain3.ViscousFrictionAddress = "R644";
            this.Gain3.CurrentLvAddress = "D964";
            this.Gain3.RestoreDeviceAddress = "D960";
            this.Gain3.InitLevelData = 136;
        }

        private void InitUnits()
        {
            this.Unit = new Units();
            // These strings use the same _@_ prefix as the candidate texts.
            this.Unit.InertiaUnit = "_@_autoTuningDiscInertiaUnit";
            this.Unit.ViscousFrictionUnit = "_@_autoTuningDiscViscousFrictionUnit";
        }

        private void InitSweepMovmentAmount()
        {
            // Uses the parameterless constructor and assigns Address directly. The explicit
            // int.MinValue/int.MaxValue bounds equal the TextBoxData defaults, so this value is
            // bounded only by the int range.
            this.SweepMovmentAmount = new TextBoxData();
            this.SweepMovmentAmount.Address = "D21068";
            this.SweepMovmentAmount.MinValue = int.MinValue;
            this.SweepMovmentAmount.MaxValue = int.MaxValue;
            this.SweepMovmentAmount.InitValue = 0;
            this.SweepMovmentAmount.Digit = 0;
        }

        private void InitSweepPosiMoveLimit()
        {
            this.SweepPosiMoveLimit = new TextBoxData();
            this.SweepPosiMoveLimit.Address = "D930";
            this.SweepPosiMoveLimit.MinValue = 0;
            this.SweepPosiMoveLimit.MaxValue = int.MaxValue;
            // The positive limit accepts 0 and up and defaults to 30000. The negative limit below
            // mirrors it, with a maximum of 0 and a default of -15000.
            this.SweepPosiMoveLimit.InitValue = 30000;
            this.SweepPosiMoveLimit.Digit = 3;
        }

        private void InitSweepNegaMoveLimit()
        {
            this.SweepNegaMoveLimit = new TextBoxData();
            this.SweepNegaMoveLimit.Address = "D932";
            this.SweepNegaMoveLimit.MinValue = int.MinValue;
            this.SweepNegaMoveLimit.MaxValue = 0;
            this.SweepNegaMoveLimit.InitValue = -15000;
            this.SweepNegaMoveLimit.Digit = 3;
        }

        private void InitSweepTotalMovementAmount()
        {
            this.SweepTotalMovementAmount = new TextBoxData();
            // Same full int range as SweepMovmentAmount, but with Digit 3 like the two limits.
            this.SweepTotalMovementAmount.Address = "D934";
            this.SweepTotalMovementAmount.MinValue = int.MinValue;
            this.SweepTotalMovementAmount.MaxValue = int.MaxValue;
            this.SweepTotalMovementAmount.InitValue = 0;
            this.SweepTotalMovementAmount.Digit = 3;
        }

        private void InitFBFilterSetting()
        {
            // FBFilterSetting uses position 0 of its own address. FBFilterOrder and
            // FBFilterFrequency share R684 at positions 1–1 and 2–5.
            this.FBFilterSetting = new ListData("D978", "_@_autoTuningFBFilterSettingCandidate", "0|1|2|3", "1|1|1|1");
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
            // The default of 1000 lies inside the 0–9999 bounds.
            this.FBFilterFrequency.InitValue = 1000;
        }
    }

    /// <summary>
    /// Every member is an XML attribute, so each Gain element stores its four addresses and its
    /// level on a single tag.
    /// </summary>
    public class EndStatusAddress
    {
        private string inertiaAddress_ = string.Empty;
        private string viscousFrictionAddress_ = string.Empty;
        private string currentLvAddress_ = string.Empty;
        private string restoreDeviceAddress_ = string.Empty;
        /// <summary>
        /// Used when a file's Gain element has no InitLevelData attribute.
        /// </summary>
        private int initLevelData_ = 130;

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

        [XmlAttribute("CurrentLvAddress")]
        public string CurrentLvAddress
        {
            get { return this.currentLvAddress_; }
            set { this.currentLvAddress_ = value; }
        }

        [XmlAttribute("RestoreDeviceAddress")]
        public string RestoreDeviceAddress
        {
            get { return this.restoreDeviceAddress_; }
            set { this.restoreDeviceAddress_ = value; }
        }

        [XmlAttribute("InitLevelData")]
        public int InitLevelData
        {
            get { return this.initLevelData_; }
            set { this.initLevelData_ = value; }
        }
    }

    public class ImageData
    {
        public ImageData()
        {
        }

        /// <summary>
        /// Lets InitImages build an entry in one call. The parameterless constructor above exists
        /// for XmlSerializer.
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
}

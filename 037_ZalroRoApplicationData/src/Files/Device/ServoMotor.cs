/*
 * Holds one servo motor's description and parameter set as string or int properties that
 * XmlSerializer maps onto XML attributes of a motor element, so the attribute strings, not the
 * property names, decide the file format. Every property is backed by a private field whose
 * initializer supplies the value kept when that attribute is missing from the file. Apart from
 * storage, the class matches its SjNo text, a '|'-separated list, against a requested number
 * through ContainsSjNo, which hands each list entry to IsMatchSjNo.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Data.Files.Device
{
  /// <summary>
  /// One Servo motor properties
  /// </summary>
  public class ServoMotor
  {
    #region Properties
    #region MotorProperty
    /// <summary>
    /// Driver Key
    /// </summary>
    [XmlAttribute("Dev-Key")]
    public string DriverKey
    {
      // Dev-Key contains a hyphen, which is legal in an XML attribute name but not in a C#
      // identifier, so the mapping lives only in the attribute string and must be kept if the
      // property is renamed.
      get { return driverKey_; }
      set { driverKey_ = value; }
    }

    /// <summary>
    /// Servo Motor(Main) index
    /// </summary>
    [XmlAttribute("motor_no")]
    public int MotorNo
    {
      // Starts at -1 from motorNo_, and a motor element without motor_no keeps that value after
      // deserialization because XmlSerializer assigns only the attributes it finds.
      get { return motorNo_; }
      set { motorNo_ = value; }
    }

    /// <summary>
    /// Servo motor type classification
    /// </summary>
    [XmlAttribute("classification")]
    public string MotorClassification
    {
      get { return motorClassification_; }
      set { motorClassification_ = value; }
    }
    /// <summary>
    /// Servo motor type classification key
    /// </summary>
    [XmlAttribute("classification_en")]
    public string MotorClassificationKey
    {
      // The classification text and its key are two independent strings, and nothing in this class
      // keeps them consistent, so code that edits one has to update the other itself.
      get { return motorClassificationKey_; }
      set { motorClassificationKey_ = value; }
    }

    /// <summary>
    /// Sj No
    /// </summary>
    [XmlAttribute("sj_no")]
    public string SjNo
    {
      // Holds the text that ContainsSjNo searches: one or more numbers separated by '|'. It
      // defaults to string.Empty, which makes every ContainsSjNo call on this motor return false
      // until a value is loaded or set.
      get { return sjNo_; }
      set { sjNo_ = value; }
    }

    /// <summary>
    /// Device id
    /// </summary>
    [XmlAttribute("device_and_motor_id")]
    public int DeviceId
    {
      // Same -1 default as MotorNo, taken from deviceId_.
      get { return deviceId_; }
      set { deviceId_ = value; }
    }

    /// <summary>
    /// Motor series name for display
    /// </summary>
    [XmlAttribute("series")]
    public string Series
    {
      // No method in this class reads Series; it is stored and serialized as given.
      get { return series_; }
      set { series_ = value; }
    }

    /// <summary>
    /// Motor Key
    /// </summary>
    [XmlAttribute("Mot-Key")]
    public string MotorKey 
    {
      // Mot-Key, like Dev-Key, is a hyphenated attribute name that only the XmlAttribute string
      // carries.
      get { return motorKey_; }
      set { motorKey_ = value; }
    }

    /// <summary>
    /// Motor type
    /// </summary>
    [XmlAttribute("type")]
    public string MotorType
    {
      get { return motorType_; }
      set { motorType_ = value; }
    }

    /// <summary>
    /// Rating torque
    /// </summary>
    [XmlAttribute("rating_torque")]
    public string RatingTorque
    {
      // Ratings such as torque, speed and output are kept as raw strings, so no number parsing or
      // unit handling happens on load. Whatever text the attribute holds, including an empty
      // string, comes back unchanged.
      get { return ratingTorque_; }
      set { ratingTorque_ = value; }
    }

    /// <summary>
    /// Soft type
    /// </summary>
    [XmlAttribute("soft_type")]
    public string SoftType
    {
      get { return softType_; }
      set { softType_ = value; }
    }

    /// <summary>
    /// Rating revolution speed
    /// </summary>
    [XmlAttribute("rating_rev")]
    public string RatingRev
    {
      get { return ratingRev_; }
      set { ratingRev_ = value; }
    }

    /// <summary>
    /// Peak output
    /// </summary>
    [XmlAttribute("peak_output")]
    public string PeakOutput
    {
      get { return peakOutput_; }
      set { peakOutput_ = value; }
    }

    /// <summary>
    /// Comment
    /// </summary>
    [XmlAttribute("comment")]
    public string MotorComment
    {
      // This maps to an attribute value named comment, not to an XML comment node, and
      // XmlSerializer escapes quotes and ampersands in it when writing.
      get { return motorComment_; }
      set { motorComment_ = value; }
    }

    /// <summary>
    /// Image file name
    /// </summary>
    [XmlAttribute("img")]
    public string ImageFileName
    {
      // Only the name from the img attribute is held; this class does not turn it into a path or
      // check that the file exists.
      get { return imageFileName_; }
      set { imageFileName_ = value; }
    }

    /// <summary>
    /// Max MPS for linear motor
    /// </summary>
    [XmlAttribute("max_mps")]
    public string MaxMps
    {
      // MaxMps, RatingThrust and PeakThrust sit beside the rotary ratings with no flag that
      // chooses between them; a motor whose file omits them keeps string.Empty.
      get { return maxMps_; }
      set { maxMps_ = value; }
    }

    /// <summary>
    /// Rating Thrust for linear motor
    /// </summary>
    [XmlAttribute("rating_thrust")]
    public string RatingThrust
    {
      get { return ratingThrust_; }
      set { ratingThrust_ = value; }
    }

    /// <summary>
    /// Peak Thrust for linear motor
    /// </summary>
    [XmlAttribute("peak_thrust")]
    public string PeakThrust
    {
      get { return peakThrust_; }
      set { peakThrust_ = value; }
    }
    #endregion

    #region MotorParam
    /// <summary>
    /// Each parameter property below uses an attribute name equal to its own name and stores the
    /// value as uninterpreted text. This class never converts, range-checks or orders these values.
    /// </summary>
    [XmlAttribute("P006")]
    public string P006
    {
      // Like every parameter property here, the accessors pass the text in and out with no checks.
      // A null set by code is kept, and XmlSerializer then leaves the attribute out when writing.
      get { return p006_; }
      set { p006_ = value; }
    }
    [XmlAttribute("P007")]
    public string P007
    {
      get { return p007_; }
      set { p007_ = value; }
    }

    [XmlAttribute("P008")]
    public string P008
    {
      get { return p008_; }
      set { p008_ = value; }
    }

    [XmlAttribute("P009")]
    public string P009
    {
      get { return p009_; }
      set { p009_ = value; }
    }

    [XmlAttribute("P010")]
    public string P010
    {
      get { return p010_; }
      set { p010_ = value; }
    }

    [XmlAttribute("P011")]
    public string P011
    {
      get { return p011_; }
      set { p011_ = value; }
    }

    [XmlAttribute("P012")]
    public string P012
    {
      get { return p012_; }
      set { p012_ = value; }
    }

    [XmlAttribute("P013")]
    public string P013
    {
      get { return p013_; }
      set { p013_ = value; }
    }

    [XmlAttribute("P014")]
    public string P014
    {
      get { return p014_; }
      set { p014_ = value; }
    }

    [XmlAttribute("P015")]
    public string P015
    {
      get { return p015_; }
      set { p015_ = value; }
    }

    [XmlAttribute("P016")]
    public string P016
    {
      get { return p016_; }
      set { p016_ = value; }
    }

    [XmlAttribute("P017")]
    public string P017
    {
      get { return p017_; }
      set { p017_ = value; }
    }

    [XmlAttribute("P018")]
    public string P018
    {
      get { return p018_; }
      set { p018_ = value; }
    }

    [XmlAttribute("P019")]
    public string P019
    {
      get { return p019_; }
      set { p019_ = value; }
    }

    [XmlAttribute("P020")]
    public string P020
    {
      get { return p020_; }
      set { p020_ = value; }
    }

    [XmlAttribute("P021")]
    public string P021
    {
      get { return p021_; }
      set { p021_ = value; }
    }

    [XmlAttribute("P022")]
    public string P022
    {
      get { return p022_; }
      set { p022_ = value; }
    }

    [XmlAttribute("P023")]
    public string P023
    {
      get { return p023_; }
      set { p023_ = value; }
    }

    [XmlAttribute("P024")]
    public string P024
    {
      get { return p024_; }
      set { p024_ = value; }
    }

    [XmlAttribute("P025")]
    public string P025
    {
      get { return p025_; }
      set { p025_ = value; }
    }

    [XmlAttribute("P026")]
    public string P026
    {
      get { return p026_; }
      set { p026_ = value; }
    }

    [XmlAttribute("P027")]
    public string P027
    {
      get { return p027_; }
      set { p027_ = value; }
    }

    [XmlAttribute("P028")]
    public string P028
    {
      get { return p028_; }
      set { p028_ = value; }
    }

    [XmlAttribute("P029")]
    public string P029
    {
      get { return p029_; }
      set { p029_ = value; }
    }

    [XmlAttribute("P030")]
    public string P030
    {
      get { return p030_; }
      set { p030_ = value; }
    }

    [XmlAttribute("P031")]
    public string P031
    {
      get { return p031_; }
      set { p031_ = value; }
    }

    [XmlAttribute("P032")]
    public string P032
    {
      get { return p032_; }
      set { p032_ = value; }
    }

    [XmlAttribute("P033")]
    public string P033
    {
      get { return p033_; }
      set { p033_ = value; }
    }

    [XmlAttribute("P034")]
    public string P034
    {
      get { return p034_; }
      set { p034_ = value; }
    }

    [XmlAttribute("P035")]
    public string P035
    {
      get { return p035_; }
      set { p035_ = value; }
    }

    [XmlAttribute("P036")]
    public string P036
    {
      get { return p036_; }
      set { p036_ = value; }
    }

    [XmlAttribute("P037")]
    public string P037
    {
      get { return p037_; }
      set { p037_ = value; }
    }

    [XmlAttribute("P038")]
    public string P038
    {
      get { return p038_; }
      set { p038_ = value; }
    }

    [XmlAttribute("P039")]
    public string P039
    {
      get { return p039_; }
      set { p039_ = value; }
    }

    [XmlAttribute("P040")]
    public string P040
    {
      get { return p040_; }
      set { p040_ = value; }
    }

    [XmlAttribute("P041")]
    public string P041
    {
      get { return p041_; }
      set { p041_ = value; }
    }

    [XmlAttribute("P042")]
    public string P042
    {
      get { return p042_; }
      set { p042_ = value; }
    }

    [XmlAttribute("P043")]
    public string P043
    {
      get { return p043_; }
      set { p043_ = value; }
    }
    [XmlAttribute("P044")]
    public string P044
    {
      get { return p044_; }
      set { p044_ = value; }
    }

    [XmlAttribute("P045")]
    public string P045
    {
      get { return p045_; }
      set { p045_ = value; }
    }

    [XmlAttribute("P046")]
    public string P046
    {
      get { return p046_; }
      set { p046_ = value; }
    }

    [XmlAttribute("P047")]
    public string P047
    {
      get { return p047_; }
      set { p047_ = value; }
    }
    [XmlAttribute("P048")]
    public string P048
    {
      get { return p048_; }
      set { p048_ = value; }
    }

    [XmlAttribute("P049")]
    public string P049
    {
      get { return p049_; }
      set { p049_ = value; }
    }

    [XmlAttribute("P050")]
    public string P050
    {
      get { return p050_; }
      set { p050_ = value; }
    }
    [XmlAttribute("P051")]
    public string P051
    {
      get { return p051_; }
      set { p051_ = value; }
    }
    [XmlAttribute("P052")]
    public string P052
    {
      get { return p052_; }
      set { p052_ = value; }
    }

    [XmlAttribute("P053")]
    public string P053
    {
      get { return p053_; }
      set { p053_ = value; }
    }

    [XmlAttribute("P054")]
    public string P054
    {
      get { return p054_; }
      set { p054_ = value; }
    }

    [XmlAttribute("P055")]
    public string P055
    {
      get { return p055_; }
      set { p055_ = value; }
    }

    [XmlAttribute("P056")]
    public string P056
    {
      get { return p056_; }
      set { p056_ = value; }
    }

    [XmlAttribute("P057")]
    public string P057
    {
      get { return p057_; }
      set { p057_ = value; }
    }

    [XmlAttribute("P058")]
    public string P058
    {
      get { return p058_; }
      set { p058_ = value; }
    }

    [XmlAttribute("P059")]
    public string P059
    {
      get { return p059_; }
      set { p059_ = value; }
    }

    [XmlAttribute("P060")]
    public string P060
    {
      get { return p060_; }
      set { p060_ = value; }
    }

    [XmlAttribute("P061")]
    public string P061
    {
      get { return p061_; }
      set { p061_ = value; }
    }

    [XmlAttribute("P062")]
    public string P062
    {
      get { return p062_; }
      set { p062_ = value; }
    }

    [XmlAttribute("P063")]
    public string P063
    {
      get { return p063_; }
      set { p063_ = value; }
    }

    [XmlAttribute("P064")]
    public string P064
    {
      get { return p064_; }
      set { p064_ = value; }
    }
    [XmlAttribute("P065")]
    public string P065
    {
      get { return p065_; }
      set { p065_ = value; }
    }
    [XmlAttribute("P066")]
    public string P066
    {
      get { return p066_; }
      set { p066_ = value; }
    }
    [XmlAttribute("P067")]
    public string P067
    {
      get { return p067_; }
      set { p067_ = value; }
    }
    [XmlAttribute("P068")]
    public string P068
    {
      get { return p068_; }
      set { p068_ = value; }
    }
    [XmlAttribute("P069")]
    public string P069
    {
      get { return p069_; }
      set { p069_ = value; }
    }
    [XmlAttribute("P070")]
    public string P070
    {
      get { return p070_; }
      set { p070_ = value; }
    }
    [XmlAttribute("P071")]
    public string P071
    {
      get { return p071_; }
      set { p071_ = value; }
    }
    [XmlAttribute("P072")]
    public string P072
    {
      get { return p072_; }
      set { p072_ = value; }
    }
    [XmlAttribute("P073")]
    public string P073
    {
      get { return p073_; }
      set { p073_ = value; }
    }
    [XmlAttribute("P074")]
    public string P074
    {
      get { return p074_; }
      set { p074_ = value; }
    }
    [XmlAttribute("P075")]
    public string P075
    {
      get { return p075_; }
      set { p075_ = value; }
    }
    [XmlAttribute("P076")]
    public string P076
    {
      get { return p076_; }
      set { p076_ = value; }
    }
    [XmlAttribute("P077")]
    public string P077
    {
      get { return p077_; }
      set { p077_ = value; }
    }
    [XmlAttribute("P078")]
    public string P078
    {
      get { return p078_; }
      set { p078_ = value; }
    }
    [XmlAttribute("P079")]
    public string P079
    {
      get { return p079_; }
      set { p079_ = value; }
    }
    [XmlAttribute("P080")]
    public string P080
    {
      get { return p080_; }
      set { p080_ = value; }
    }
    [XmlAttribute("P081")]
    public string P081
    {
      get { return p081_; }
      set { p081_ = value; }
    }
    /// <summary>
    /// P006 through P081 run without gaps, and the numbering jumps from here on. A file attribute
    /// with no matching property is ignored by XmlSerializer on load, so it is lost when the object
    /// is saved again.
    /// </summary>
    [XmlAttribute("P160")]
    public string P160
    {
      get { return p160_; }
      set { p160_ = value; }
    }
    /// <summary>
    /// P412 to P433 step by three.
    /// </summary>
    [XmlAttribute("P412")]
    public string P412
    {
      get { return p412_; }
      set { p412_ = value; }
    }
    [XmlAttribute("P415")]
    public string P415
    {
      get { return p415_; }
      set { p415_ = value; }
    }
    [XmlAttribute("P418")]
    public string P418
    {
      get { return p418_; }
      set { p418_ = value; }
    }
    [XmlAttribute("P421")]
    public string P421
    {
      get { return p421_; }
      set { p421_ = value; }
    }
    [XmlAttribute("P424")]
    public string P424
    {
      get { return p424_; }
      set { p424_ = value; }
    }
    [XmlAttribute("P427")]
    public string P427
    {
      get { return p427_; }
      set { p427_ = value; }
    }
    [XmlAttribute("P430")]
    public string P430
    {
      get { return p430_; }
      set { p430_ = value; }
    }
    [XmlAttribute("P433")]
    public string P433
    {
      get { return p433_; }
      set { p433_ = value; }
    }
    /// <summary>
    /// P472 to P514 step by six.
    /// </summary>
    [XmlAttribute("P472")]
    public string P472
    {
      get { return p472_; }
      set { p472_ = value; }
    }
    [XmlAttribute("P478")]
    public string P478
    {
      get { return p478_; }
      set { p478_ = value; }
    }
    [XmlAttribute("P484")]
    public string P484
    {
      get { return p484_; }
      set { p484_ = value; }
    }
    [XmlAttribute("P490")]
    public string P490
    {
      get { return p490_; }
      set { p490_ = value; }
    }
    [XmlAttribute("P496")]
    public string P496
    {
      get { return p496_; }
      set { p496_ = value; }
    }
    [XmlAttribute("P502")]
    public string P502
    {
      get { return p502_; }
      set { p502_ = value; }
    }
    [XmlAttribute("P508")]
    public string P508
    {
      get { return p508_; }
      set { p508_ = value; }
    }
    [XmlAttribute("P514")]
    public string P514
    {
      get { return p514_; }
      set { p514_ = value; }
    }
    /// <summary>
    /// P523 to P572 step by seven.
    /// </summary>
    [XmlAttribute("P523")]
    public string P523
    {
      get { return p523_; }
      set { p523_ = value; }
    }
    [XmlAttribute("P530")]
    public string P530
    {
      get { return p530_; }
      set { p530_ = value; }
    }
    [XmlAttribute("P537")]
    public string P537
    {
      get { return p537_; }
      set { p537_ = value; }
    }
    [XmlAttribute("P544")]
    public string P544
    {
      get { return p544_; }
      set { p544_ = value; }
    }
    [XmlAttribute("P551")]
    public string P551
    {
      get { return p551_; }
      set { p551_ = value; }
    }
    [XmlAttribute("P558")]
    public string P558
    {
      get { return p558_; }
      set { p558_ = value; }
    }
    [XmlAttribute("P565")]
    public string P565
    {
      get { return p565_; }
      set { p565_ = value; }
    }
    [XmlAttribute("P572")]
    public string P572
    {
      get { return p572_; }
      set { p572_ = value; }
    }
    /// <summary>
    /// From P825 on, the parameters come in pairs whose numbers end in 5 and 6, up to P896. Adding
    /// a parameter means adding a property, its XmlAttribute and a backing field together.
    /// </summary>
    [XmlAttribute("P825")]
    public string P825
    {
      get { return p825_; }
      set { p825_ = value; }
    }
    [XmlAttribute("P826")]
    public string P826
    {
      get { return p826_; }
      set { p826_ = value; }
    }
    [XmlAttribute("P835")]
    public string P835
    {
      get { return p835_; }
      set { p835_ = value; }
    }
    [XmlAttribute("P836")]
    public string P836
    {
      get { return p836_; }
      set { p836_ = value; }
    }
    [XmlAttribute("P845")]
    public string P845
    {
      get { return p845_; }
      set { p845_ = value; }
    }
    [XmlAttribute("P846")]
    public string P846
    {
      get { return p846_; }
      set { p846_ = value; }
    }
    [XmlAttribute("P855")]
    public string P855
    {
      get { return p855_; }
      set { p855_ = value; }
    }
    [XmlAttribute("P856")]
    public string P856
    {
      get { return p856_; }
      set { p856_ = value; }
    }
    [XmlAttribute("P865")]
    public string P865
    {
      get { return p865_; }
      set { p865_ = value; }
    }
    [XmlAttribute("P866")]
    public string P866
    {
      get { return p866_; }
      set { p866_ = value; }
    }
    [XmlAttribute("P875")]
    public string P875
    {
      get { return p875_; }
      set { p875_ = value; }
    }
    [XmlAttribute("P876")]
    public string P876
    {
      get { return p876_; }
      set { p876_ = value; }
    }
    [XmlAttribute("P885")]
    public string P885
    {
      get { return p885_; }
      set { p885_ = value; }
    }
    [XmlAttribute("P886")]
    public string P886
    {
      get { return p886_; }
      set { p886_ = value; }
    }
    [XmlAttribute("P895")]
    public string P895
    {
      get { return p895_; }
      set { p895_ = value; }
    }
    [XmlAttribute("P896")]
    public string P896
    {
      get { return p896_; }
      set { p896_ = value; }
    }
    #endregion
    #endregion

    #region Fields
    /// <summary>
    /// Every string field starts as string.Empty. XmlSerializer runs these initializers when it
    /// constructs the object, so properties missing from a motor element read as empty rather than
    /// null. A setter given null still stores null.
    /// </summary>
    private string driverKey_ = string.Empty;
    /// <summary>
    /// -1 is the value kept when motor_no is not supplied. A file can also contain -1 itself, so -1
    /// alone does not prove that the attribute was missing.
    /// </summary>
    private int motorNo_ = -1;
    private string motorClassification_ = string.Empty;
    private string motorClassificationKey_ = string.Empty;
    private string sjNo_ = string.Empty;
    private int deviceId_ = -1;
    private string series_ = string.Empty;
    private string motorKey_ = string.Empty;
    private string motorType_ = string.Empty;
    private string ratingTorque_ = string.Empty;
    private string softType_ = string.Empty;
    private string ratingRev_ = string.Empty;
    private string peakOutput_ = string.Empty;
    private string motorComment_ = string.Empty;
    private string imageFileName_ = string.Empty;
    private string maxMps_ = string.Empty;
    private string ratingThrust_ = string.Empty;
    private string peakThrust_ = string.Empty;
    /// <summary>
    /// Parameter fields use the property name in lower case with a trailing underscore and the same
    /// empty default. The field, the property and the attribute string have to be kept in step when
    /// one is added or renamed.
    /// </summary>
    private string p006_ = string.Empty;
    private string p007_ = string.Empty;
    private string p008_ = string.Empty;
    private string p009_ = string.Empty;
    private string p010_ = string.Empty;
    private string p011_ = string.Empty;
    private string p012_ = string.Empty;
    private string p013_ = string.Empty;
    private string p014_ = string.Empty;
    private string p015_ = string.Empty;
    private string p016_ = string.Empty;
    private string p017_ = string.Empty;
    private string p018_ = string.Empty;
    private string p019_ = string.Empty;
    private string p020_ = string.Empty;
    private string p021_ = string.Empty;
    private string p022_ = string.Empty;
    private string p023_ = string.Empty;
    private string p024_ = string.Empty;
    private string p025_ = string.Empty;
    private string p026_ = string.Empty;
    private string p027_ = string.Empty;
    private string p028_ = string.Empty;
    private string p029_ = string.Empty;
    private string p030_ = string.Empty;
    private string p031_ = string.Empty;
    private string p032_ = string.Empty;
    private string p033_ = string.Empty;
    private string p034_ = string.Empty;
    private string p035_ = string.Empty;
    private string p036_ = string.Empty;
    private string p037_ = string.Empty;
    private string p038_ = string.Empty;
    private string p039_ = string.Empty;
    private string p040_ = string.Empty;
    private string p041_ = string.Empty;
    private string p042_ = string.Empty;
    private string p043_ = string.Empty;
    private string p044_ = string.Empty;
    private string p045_ = string.Empty;
    private string p046_ = string.Empty;
    private string p047_ = string.Empty;
    private string p048_ = string.Empty;
    private string p049_ = string.Empty;
    private string p050_ = string.Empty;
    private string p051_ = string.Empty;
    private string p052_ = string.Empty;
    private string p053_ = string.Empty;
    private string p054_ = string.Empty;
    private string p055_ = string.Empty;
    private string p056_ = string.Empty;
    private string p057_ = string.Empty;
    private string p058_ = string.Empty;
    private string p059_ = string.Empty;
    private string p060_ = string.Empty;
    private string p061_ = string.Empty;
    private string p062_ = string.Empty;
    private string p063_ = string.Empty;
    private string p064_ = string.Empty;
    private string p065_ = string.Empty;
    private string p066_ = string.Empty;
    private string p067_ = string.Empty;
    private string p068_ = string.Empty;
    private string p069_ = string.Empty;
    private string p070_ = string.Empty;
    private string p071_ = string.Empty;
    private string p072_ = string.Empty;
    private string p073_ = string.Empty;
    private string p074_ = string.Empty;
    private string p075_ = string.Empty;
    private string p076_ = string.Empty;
    private string p077_ = string.Empty;
    private string p078_ = string.Empty;
    private string p079_ = string.Empty;
    private string p080_ = string.Empty;
    private string p081_ = string.Empty;
    private string p160_ = string.Empty;
    private string p412_ = string.Empty;
    private string p415_ = string.Empty;
    private string p418_ = string.Empty;
    private string p421_ = string.Empty;
    private string p424_ = string.Empty;
    private string p427_ = string.Empty;
    private string p430_ = string.Empty;
    private string p433_ = string.Empty;
    private string p472_ = string.Empty;
    private string p478_ = string.Empty;
    private string p484_ = string.Empty;
    private string p490_ = string.Empty;
    private string p496_ = string.Empty;
    private string p502_ = string.Empty;
    private string p508_ = string.Empty;
    private string p514_ = string.Empty;
    private string p523_ = string.Empty;
    private string p530_ = string.Empty;
    private string p537_ = string.Empty;
    private string p544_ = string.Empty;
    private string p551_ = string.Empty;
    private string p558_ = string.Empty;
    private string p565_ = string.Empty;
    private string p572_ = string.Empty;
    private string p825_ = string.Empty;
    private string p826_ = string.Empty;
    private string p835_ = string.Empty;
    private string p836_ = string.Empty;
    private string p845_ = string.Empty;
    private string p846_ = string.Empty;
    private string p855_ = string.Empty;
    private string p856_ = string.Empty;
    private string p865_ = string.Empty;
    private string p866_ = string.Empty;
    private string p875_ = string.Empty;
    private string p876_ = string.Empty;
    private string p885_ = string.Empty;
    private string p886_ = string.Empty;
    private string p895_ = string.Empty;
    /// <summary>
    /// XmlSerializer ignores private fields, so a field alone is neither read nor written. The
    /// public property with its XmlAttribute is what carries the value to and from the file.
    /// </summary>
    private string p896_ = string.Empty;
    #endregion

    #region Methods
    /// <summary>
    /// Check specified sjNo(can contain 'separator' and/or'wildcard') contains SjNo property 
    /// </summary>
    public bool ContainsSjNo(string sjNo, bool isPartialMatch)
    {
      // Passes this motor's SjNo as the candidate list, so an instance call behaves exactly like
      // the static overload. With SjNo at its default string.Empty, the result is false for any
      // sjNo.
      return ServoMotor.ContainsSjNo(this.SjNo, sjNo, isPartialMatch);
    }

    /// <summary>
    /// Check specified sjNo(can contain 'separator' and/or'wildcard') is contained in SjNoCanidate
    /// </summary>
    public static bool ContainsSjNo(string sjNoCanidate, string sjNo, bool isPartialMatch)
    {
      // A null or empty candidate list matches nothing, including a null or empty sjNo, and
      // returns before the helper is ever called.
      if (string.IsNullOrEmpty(sjNoCanidate)) return false;

      List<string> sjNoList;
      // The candidate text is turned into sjNoList, with '|' given as the separator, so each
      // separated number is tested on its own.
      StringManipulations.ToStringValueList(sjNoCanidate, out sjNoList, '|');

      // Exists stops at the first entry for which IsMatchSjNo returns true, so entry order changes
      // only how many entries are tested, not the result. With entries A1 and B2* and
      // isPartialMatch true, sjNo B2 matches through the second entry. With isPartialMatch false,
      // it needs an entry equal to B2.
      return sjNoList.Exists(s => IsMatchSjNo(s, sjNo, isPartialMatch));
    }

    /// <summary>
    /// Check the specified two Sj no matches or not
    /// </summary>
    private static bool IsMatchSjNo(string srcSjNo, string trgSjNo, bool isPartialMatch)
    {
      // Both is null
      if (null == srcSjNo && null == trgSjNo) return true;

      // One is null
      if ((null != srcSjNo && null == trgSjNo) ||
          (null == srcSjNo && null != trgSjNo) ||
          (isPartialMatch && srcSjNo.Length != (trgSjNo.Length + 1)) ||
          (!isPartialMatch && srcSjNo.Length != (trgSjNo.Length)))
      {
        // Reached when exactly one side is null or the lengths disagree. The null tests come first
        // in the || chain, so short-circuiting keeps the Length reads from running on a null. In
        // partial mode the entry must be exactly one character longer than the target, which
        // leaves room for a trailing '*'; in exact mode the lengths must be equal. Example: entry
        // AB* against target AB passes the partial length test (3 = 2 + 1) but fails the exact
        // one.
        return false;
      }

      // Starts as the entry unchanged and stays that way in exact mode, where a '*' is compared as
      // an ordinary character.
      string srcSjNoWithoutAsterisk = srcSjNo;

      // Only a final '*' is treated specially, and only in partial mode. If the extra character in
      // partial mode is anything else, the entry stays one character longer than the target and
      // the comparison below is false; for example, ABX against AB.
      if (isPartialMatch && srcSjNo.EndsWith("*"))
      {
        // Index of the last character, which the EndsWith test has just shown to be '*', so the
        // entry has at least one character here.
        var asteriskIndex = srcSjNo.Length - 1;
        // Remove with a single index drops everything from that index to the end, which here is
        // only the '*': AB* becomes AB.
        srcSjNoWithoutAsterisk = srcSjNo.Remove(asteriskIndex);
      }

      // This is ordinal, case-sensitive string equality, so ab* against AB is false even in
      // partial mode. Because the length test already tied the stripped entry's length to the
      // target's, the '*' only marks that the entry may stand for the target without it. AB*
      // matches AB, but not ABC or A.
      return (srcSjNoWithoutAsterisk == trgSjNo);
    }
    #endregion


  }
}

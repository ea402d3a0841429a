/*
 * Holds one servo motor record in the shape XmlSerializer binds. Each named property maps to one
 * XML attribute, and each numbered Pnnn attribute is stored in a shared 900-slot string array at
 * index nnn. ServoMotorConfig reads a list of these records. The only logic is the SjNo matching,
 * which splits SjNo on '|'. It first looks for an exact token match, then falls back to a pattern
 * match where an entry made of digits plus a single '*' is compared on digits alone.
 */
using System;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace ZalroRo.Service.Vph.DeviceConnection
{
    /// <summary>
    /// Has no explicit constructor, so XmlSerializer uses the implicit parameterless one. It then
    /// fills the object by calling the setter of each property whose attribute appears on the
    /// element; properties whose attributes are missing keep their field initializer values.
    /// </summary>
    public class ServoMotor
    {
        /// <summary>
        /// Every string field starts as string.Empty, so an attribute missing from the XML reads
        /// back as an empty string rather than null.
        /// </summary>
        private string driverKey_ = string.Empty;
        /// <summary>
        /// motorNo_ and deviceId_ start at -1, and that is the value callers get when the element
        /// has no motor_no or device_and_motor_id attribute.
        /// </summary>
        private int    motorNo_   = -1;
        private string motorClassification_ = string.Empty;
        private string motorClassificationKey_ = string.Empty;
        /// <summary>
        /// Holds a '|'-separated list such as "A12|3*". ContainsSjNo and the instance CheckSjNo
        /// call Split on it each time, so if this is set to null they throw NullReferenceException.
        /// </summary>
        private string sjNo_      = string.Empty;
        private int    deviceId_  = -1;
        private string series_    = string.Empty;
        private string motorType_ = string.Empty;
        private string softType_  = string.Empty;
        private string motorKey_  = string.Empty;
        /// <summary>
        /// The rating, max and peak values are kept as the raw attribute text. Nothing in this
        /// class parses them, checks their units or compares them, so any numeric use needs its own
        /// conversion.
        /// </summary>
        private string ratingTorque_ = string.Empty;
        private string ratingRpm_ = string.Empty;
        private string ratingRps_ = string.Empty;
        private string ratingRev_ = string.Empty;
        private string ratingDps_ = string.Empty;
        private string ratingMmps_ = string.Empty;
        private string ratingMps_ = string.Empty;
        private string ratingSpeed_ = string.Empty;
        private string maxMmps_ = string.Empty;
        private string maxMps_ = string.Empty;
        private string maxSpeed_ = string.Empty;
        private string ratingThrust_ = string.Empty;
        private string ratingOutput_ = string.Empty;
        private string peakOutput_ = string.Empty;
        private string peakThrust_ = string.Empty;
        private string peakTorque_ = string.Empty;
        /// <summary>
        /// The two inertia values come from separate attributes and are stored independently;
        /// neither is derived from the other.
        /// </summary>
        private string rotorInertiaF_ = string.Empty;
        private string rotorInertiaL_ = string.Empty;
        private string sensorType_ = string.Empty;
        private string sensorOffset_ = string.Empty;
        /// <summary>
        /// Holds only the text of the img attribute. ImageDir is a separate property, and nothing
        /// in this class joins the two into a path.
        /// </summary>
        private string imageFileName_ = string.Empty;
        private string dataVersion_ = string.Empty;
        private string motorComment_ = string.Empty;
        /// <summary>
        /// Has 900 slots, indexes 0 to 899, and the Pnnn properties use indexes from 6 up to 896.
        /// Unlike the other fields, every slot starts as null, so a Pnnn attribute missing from the
        /// XML leaves its slot null rather than empty.
        /// </summary>
        private string[] parameters_ = new string[900];

        /// <summary>
        /// The XML attribute name differs from the property name here and elsewhere. Renaming the
        /// property is harmless to reading, but changing the attribute text stops existing XML from
        /// filling this value, since attribute names must match exactly, including case and the
        /// hyphen.
        /// </summary>
        [XmlAttribute("Dev-Key")]
        public string DriverKey
        {
            get { return driverKey_; }
            set { driverKey_ = value; }
        }

        /// <summary>
        /// The serializer parses this attribute as an int. A non-numeric motor_no makes Deserialize
        /// throw InvalidOperationException instead of leaving the -1 default.
        /// </summary>
        [XmlAttribute("motor_no")]
        public int MotorNo
        {
            get { return motorNo_; }
            set { motorNo_ = value; }
        }

        [XmlAttribute("classification")]
        public string MotorClassification
        {
            get { return motorClassification_; }
            set { motorClassification_ = value; }
        }

        [XmlAttribute("classification_en")]
        public string MotorClassificationKey
        {
            get { return motorClassificationKey_; }
            set { motorClassificationKey_ = value; }
        }

        /// <summary>
        /// Each '|'-separated piece of this attribute is matched on its own by CheckSjNo. For
        /// example, "12*|B34" gives the two entries "12*" and "B34".
        /// </summary>
        [XmlAttribute("sj_no")]
        public string SjNo
        {
            get { return sjNo_; }
            set { sjNo_ = value; }
        }

        /// <summary>
        /// Bound as an int like MotorNo, so the same parsing rule applies: a non-integer value
        /// fails deserialization, and a missing attribute keeps -1.
        /// </summary>
        [XmlAttribute("device_and_motor_id")]
        public int DeviceId
        {
            get { return deviceId_; }
            set { deviceId_ = value; }
        }

        [XmlAttribute("series")]
        public string Series
        {
            get { return series_; }
            set { series_ = value; }
        }

        [XmlAttribute("type")]
        public string MotorType
        {
            get { return motorType_; }
            set { motorType_ = value; }
        }

        [XmlAttribute("soft_type")]
        public string SoftType
        {
            get { return softType_; }
            set { softType_ = value; }
        }

        /// <summary>
        /// Like Dev-Key, this attribute name contains a hyphen, and it must appear in the XML
        /// exactly as written to be bound.
        /// </summary>
        [XmlAttribute("Mot-Key")]
        public string MotorKey
        {
            get { return motorKey_; }
            set { motorKey_ = value; }
        }

        [XmlAttribute("rating_torque")]
        public string RatingTorque
        {
            get { return ratingTorque_; }
            set { ratingTorque_ = value; }
        }

        [XmlAttribute("rating_rpm")]
        public string RatingRpm
        {
            get { return ratingRpm_; }
            set { ratingRpm_ = value; }
        }

        [XmlAttribute("rating_rps")]
        public string RatingRps
        {
            get { return ratingRps_; }
            set { ratingRps_ = value; }
        }

        [XmlAttribute("rating_rev")]
        public string RatingRev
        {
            get { return ratingRev_; }
            set { ratingRev_ = value; }
        }

        [XmlAttribute("rating_dps")]
        public string RatingDps
        {
            get { return ratingDps_; }
            set { ratingDps_ = value; }
        }

        [XmlAttribute("rating_mmps")]
        public string RatingMmps
        {
            get { return ratingMmps_; }
            set { ratingMmps_ = value; }
        }

        [XmlAttribute("rating_mps")]
        public string RatingMps
        {
            get { return ratingMps_; }
            set { ratingMps_ = value; }
        }

        [XmlAttribute("rating_speed")]
        public string RatingSpeed
        {
            get { return ratingSpeed_; }
            set { ratingSpeed_ = value; }
        }


        [XmlAttribute("max_mmps")]
        public string MaxMmps
        {
            get { return maxMmps_; }
            set { maxMmps_ = value; }
        }

        [XmlAttribute("max_mps")]
        public string MaxMps
        {
            get { return maxMps_; }
            set { maxMps_ = value; }
        }

        [XmlAttribute("max_speed")]
        public string MaxSpeed
        {
            get { return maxSpeed_; }
            set { maxSpeed_ = value; }
        }

        [XmlAttribute("rating_thrust")]
        public string RatingThrust
        {
            get { return ratingThrust_; }
            set { ratingThrust_ = value; }
        }

        [XmlAttribute("rating_output")]
        public string RatingOutput
        {
            get { return ratingOutput_; }
            set { ratingOutput_ = value; }
        }

        [XmlAttribute("peak_output")]
        public string PeakOutput
        {
            get { return peakOutput_; }
            set { peakOutput_ = value; }
        }

        [XmlAttribute("peak_thrust")]
        public string PeakThrust
        {
            get { return peakThrust_; }
            set { peakThrust_ = value; }
        }

        [XmlAttribute("peak_torque")]
        public string PeakTorque
        {
            get { return peakTorque_; }
            set { peakTorque_ = value; }
        }

        [XmlAttribute("r_inertia_f")]
        public string RotorInertiaF
        {
            get { return rotorInertiaF_; }
            set { rotorInertiaF_ = value; }
        }

        [XmlAttribute("r_inertia_l")]
        public string RotorInertiaL
        {
            get { return rotorInertiaL_; }
            set { rotorInertiaL_ = value; }
        }

        [XmlAttribute("sensor_type")]
        public string SensorType
        {
            get { return sensorType_; }
            set { sensorType_ = value; }
        }

        [XmlAttribute("sensor_offset")]
        public string SensorOffset
        {
            get { return sensorOffset_; }
            set { sensorOffset_ = value; }
        }

        [XmlAttribute("img")]
        public string ImageFileName
        {
            get { return imageFileName_; }
            set { imageFileName_ = value; }
        }

        /// <summary>
        /// Kept as plain text; nothing in this class compares or checks versions.
        /// </summary>
        [XmlAttribute("data_version")]
        public string DataVersion
        {
            get { return dataVersion_; }
            set { dataVersion_ = value; }
        }

        [XmlAttribute("comment")]
        public string MotorComment
        {
            get { return motorComment_; }
            set { motorComment_ = value; }
        }

        /// <summary>
        /// Returns the live backing array, not a copy. A write through Parameters[n] is therefore
        /// seen by the matching Pnnn property, and the reverse holds too. There is no setter, so
        /// the array object itself is never replaced. Slots that no Pnnn property covers can only
        /// be filled through this array.
        /// </summary>
        public string[] Parameters
        {
            get { return parameters_; }
        }

        /// <summary>
        /// P006 through P081 form an unbroken run. Each attribute Pnnn reads and writes
        /// parameters_[nnn], and slots 0 to 5 have no attribute.
        /// </summary>
        [XmlAttribute("P006")]
        public string P006
        {
        	get { return parameters_[6];}
        	set { parameters_[6] = value; }
        }

        [XmlAttribute("P007")]
        public string P007
        {
        	get { return parameters_[7];}
        	set { parameters_[7] = value; }
        }

        [XmlAttribute("P008")]
        public string P008
        {
        	get { return parameters_[8];}
        	set { parameters_[8] = value; }
        }

        [XmlAttribute("P009")]
        public string P009
        {
        	get { return parameters_[9];}
        	set { parameters_[9] = value; }
        }

        /// <summary>
        /// The index is the attribute's number without its leading zeros, so P010 uses
        /// parameters_[10]. Any new Pnnn property must keep nnn below 900, or its accessors throw
        /// IndexOutOfRangeException on first use.
        /// </summary>
        [XmlAttribute("P010")]
        public string P010
        {
        	get { return parameters_[10];}
        	set { parameters_[10] = value; }
        }

        [XmlAttribute("P011")]
        public string P011
        {
        	get { return parameters_[11];}
        	set { parameters_[11] = value; }
        }

        [XmlAttribute("P012")]
        public string P012
        {
        	get { return parameters_[12];}
        	set { parameters_[12] = value; }
        }

        [XmlAttribute("P013")]
        public string P013
        {
        	get { return parameters_[13];}
        	set { parameters_[13] = value; }
        }

        [XmlAttribute("P014")]
        public string P014
        {
        	get { return parameters_[14];}
        	set { parameters_[14] = value; }
        }

        [XmlAttribute("P015")]
        public string P015
        {
        	get { return parameters_[15];}
        	set { parameters_[15] = value; }
        }

        [XmlAttribute("P016")]
        public string P016
        {
        	get { return parameters_[16];}
        	set { parameters_[16] = value; }
        }

        [XmlAttribute("P017")]
        public string P017
        {
        	get { return parameters_[17];}
        	set { parameters_[17] = value; }
        }

        [XmlAttribute("P018")]
        public string P018
        {
        	get { return parameters_[18];}
        	set { parameters_[18] = value; }
        }

        [XmlAttribute("P019")]
        public string P019
        {
        	get { return parameters_[19];}
        	set { parameters_[19] = value; }
        }

        [XmlAttribute("P020")]
        public string P020
        {
        	get { return parameters_[20];}
        	set { parameters_[20] = value; }
        }

        [XmlAttribute("P021")]
        public string P021
        {
        	get { return parameters_[21];}
        	set { parameters_[21] = value; }
        }

        [XmlAttribute("P022")]
        public string P022
        {
        	get { return parameters_[22];}
        	set { parameters_[22] = value; }
        }

        [XmlAttribute("P023")]
        public string P023
        {
        	get { return parameters_[23];}
        	set { parameters_[23] = value; }
        }

        [XmlAttribute("P024")]
        public string P024
        {
        	get { return parameters_[24];}
        	set { parameters_[24] = value; }
        }

        [XmlAttribute("P025")]
        public string P025
        {
        	get { return parameters_[25];}
        	set { parameters_[25] = value; }
        }

        [XmlAttribute("P026")]
        public string P026
        {
        	get { return parameters_[26];}
        	set { parameters_[26] = value; }
        }

        [XmlAttribute("P027")]
        public string P027
        {
        	get { return parameters_[27];}
        	set { parameters_[27] = value; }
        }

        [XmlAttribute("P028")]
        public string P028
        {
        	get { return parameters_[28];}
        	set { parameters_[28] = value; }
        }

        [XmlAttribute("P029")]
        public string P029
        {
        	get { return parameters_[29];}
        	set { parameters_[29] = value; }
        }

        [XmlAttribute("P030")]
        public string P030
        {
        	get { return parameters_[30];}
        	set { parameters_[30] = value; }
        }

        [XmlAttribute("P031")]
        public string P031
        {
        	get { return parameters_[31];}
        	set { parameters_[31] = value; }
        }

        [XmlAttribute("P032")]
        public string P032
        {
        	get { return parameters_[32];}
        	set { parameters_[32] = value; }
        }

        [XmlAttribute("P033")]
        public string P033
        {
        	get { return parameters_[33];}
        	set { parameters_[33] = value; }
        }

        [XmlAttribute("P034")]
        public string P034
        {
        	get { return parameters_[34];}
        	set { parameters_[34] = value; }
        }

        [XmlAttribute("P035")]
        public string P035
        {
        	get { return parameters_[35];}
        	set { parameters_[35] = value; }
        }

        [XmlAttribute("P036")]
        public string P036
        {
        	get { return parameters_[36];}
        	set { parameters_[36] = value; }
        }

        [XmlAttribute("P037")]
        public string P037
        {
        	get { return parameters_[37];}
        	set { parameters_[37] = value; }
        }

        [XmlAttribute("P038")]
        public string P038
        {
        	get { return parameters_[38];}
        	set { parameters_[38] = value; }
        }

        [XmlAttribute("P039")]
        public string P039
        {
        	get { return parameters_[39];}
        	set { parameters_[39] = value; }
        }

        [XmlAttribute("P040")]
        public string P040
        {
        	get { return parameters_[40];}
        	set { parameters_[40] = value; }
        }

        [XmlAttribute("P041")]
        public string P041
        {
        	get { return parameters_[41];}
        	set { parameters_[41] = value; }
        }

        [XmlAttribute("P042")]
        public string P042
        {
        	get { return parameters_[42];}
        	set { parameters_[42] = value; }
        }

        [XmlAttribute("P043")]
        public string P043
        {
        	get { return parameters_[43];}
        	set { parameters_[43] = value; }
        }

        [XmlAttribute("P044")]
        public string P044
        {
        	get { return parameters_[44];}
        	set { parameters_[44] = value; }
        }

        [XmlAttribute("P045")]
        public string P045
        {
        	get { return parameters_[45];}
        	set { parameters_[45] = value; }
        }

        [XmlAttribute("P046")]
        public string P046
        {
        	get { return parameters_[46];}
        	set { parameters_[46] = value; }
        }

        [XmlAttribute("P047")]
        public string P047
        {
        	get { return parameters_[47];}
        	set { parameters_[47] = value; }
        }

        [XmlAttribute("P048")]
        public string P048
        {
        	get { return parameters_[48];}
        	set { parameters_[48] = value; }
        }

        [XmlAttribute("P049")]
        public string P049
        {
        	get { return parameters_[49];}
        	set { parameters_[49] = value; }
        }

        [XmlAttribute("P050")]
        public string P050
        {
        	get { return parameters_[50];}
        	set { parameters_[50] = value; }
        }

        [XmlAttribute("P051")]
        public string P051
        {
        	get { return parameters_[51];}
        	set { parameters_[51] = value; }
        }

        [XmlAttribute("P052")]
        public string P052
        {
        	get { return parameters_[52];}
        	set { parameters_[52] = value; }
        }

        [XmlAttribute("P053")]
        public string P053
        {
        	get { return parameters_[53];}
        	set { parameters_[53] = value; }
        }

        [XmlAttribute("P054")]
        public string P054
        {
        	get { return parameters_[54];}
        	set { parameters_[54] = value; }
        }

        [XmlAttribute("P055")]
        public string P055
        {
        	get { return parameters_[55];}
        	set { parameters_[55] = value; }
        }

        [XmlAttribute("P056")]
        public string P056
        {
        	get { return parameters_[56];}
        	set { parameters_[56] = value; }
        }

        [XmlAttribute("P057")]
        public string P057
        {
        	get { return parameters_[57];}
        	set { parameters_[57] = value; }
        }

        [XmlAttribute("P058")]
        public string P058
        {
        	get { return parameters_[58];}
        	set { parameters_[58] = value; }
        }

        [XmlAttribute("P059")]
        public string P059
        {
        	get { return parameters_[59];}
        	set { parameters_[59] = value; }
        }

        [XmlAttribute("P060")]
        public string P060
        {
        	get { return parameters_[60];}
        	set { parameters_[60] = value; }
        }

        [XmlAttribute("P061")]
        public string P061
        {
        	get { return parameters_[61];}
        	set { parameters_[61] = value; }
        }

        [XmlAttribute("P062")]
        public string P062
        {
        	get { return parameters_[62];}
        	set { parameters_[62] = value; }
        }

        [XmlAttribute("P063")]
        public string P063
        {
        	get { return parameters_[63];}
        	set { parameters_[63] = value; }
        }

        [XmlAttribute("P064")]
        public string P064
        {
        	get { return parameters_[64];}
        	set { parameters_[64] = value; }
        }

        [XmlAttribute("P065")]
        public string P065
        {
        	get { return parameters_[65];}
        	set { parameters_[65] = value; }
        }

        [XmlAttribute("P066")]
        public string P066
        {
        	get { return parameters_[66];}
        	set { parameters_[66] = value; }
        }

        [XmlAttribute("P067")]
        public string P067
        {
        	get { return parameters_[67];}
        	set { parameters_[67] = value; }
        }

        [XmlAttribute("P068")]
        public string P068
        {
        	get { return parameters_[68];}
        	set { parameters_[68] = value; }
        }

        [XmlAttribute("P069")]
        public string P069
        {
        	get { return parameters_[69];}
        	set { parameters_[69] = value; }
        }

        [XmlAttribute("P070")]
        public string P070
        {
        	get { return parameters_[70];}
        	set { parameters_[70] = value; }
        }

        [XmlAttribute("P071")]
        public string P071
        {
        	get { return parameters_[71];}
        	set { parameters_[71] = value; }
        }

        [XmlAttribute("P072")]
        public string P072
        {
        	get { return parameters_[72];}
        	set { parameters_[72] = value; }
        }

        [XmlAttribute("P073")]
        public string P073
        {
        	get { return parameters_[73];}
        	set { parameters_[73] = value; }
        }

        [XmlAttribute("P074")]
        public string P074
        {
        	get { return parameters_[74];}
        	set { parameters_[74] = value; }
        }

        [XmlAttribute("P075")]
        public string P075
        {
        	get { return parameters_[75];}
        	set { parameters_[75] = value; }
        }

        [XmlAttribute("P076")]
        public string P076
        {
        	get { return parameters_[76];}
        	set { parameters_[76] = value; }
        }

        [XmlAttribute("P077")]
        public string P077
        {
        	get { return parameters_[77];}
        	set { parameters_[77] = value; }
        }

        [XmlAttribute("P078")]
        public string P078
        {
        	get { return parameters_[78];}
        	set { parameters_[78] = value; }
        }

        [XmlAttribute("P079")]
        public string P079
        {
        	get { return parameters_[79];}
        	set { parameters_[79] = value; }
        }

        [XmlAttribute("P080")]
        public string P080
        {
        	get { return parameters_[80];}
        	set { parameters_[80] = value; }
        }

        /// <summary>
        /// P081 ends the unbroken run; indexes 82 to 159 have no attribute and can only be reached
        /// through Parameters.
        /// </summary>
        [XmlAttribute("P081")]
        public string P081
        {
        	get { return parameters_[81];}
        	set { parameters_[81] = value; }
        }

        /// <summary>
        /// P160 is the only attribute between the run ending at 81 and the next group starting at
        /// 412.
        /// </summary>
        [XmlAttribute("P160")]
        public string P160
        {
        	get { return parameters_[160];}
        	set { parameters_[160] = value; }
        }

        /// <summary>
        /// P412 through P433 go up in steps of 3, giving eight attributes: 412, 415, 418, 421, 424,
        /// 427, 430 and 433. The slots in between have no attribute.
        /// </summary>
        [XmlAttribute("P412")]
        public string P412
        {
        	get { return parameters_[412];}
        	set { parameters_[412] = value; }
        }

        [XmlAttribute("P415")]
        public string P415
        {
        	get { return parameters_[415];}
        	set { parameters_[415] = value; }
        }

        [XmlAttribute("P418")]
        public string P418
        {
        	get { return parameters_[418];}
        	set { parameters_[418] = value; }
        }

        [XmlAttribute("P421")]
        public string P421
        {
        	get { return parameters_[421];}
        	set { parameters_[421] = value; }
        }

        [XmlAttribute("P424")]
        public string P424
        {
        	get { return parameters_[424];}
        	set { parameters_[424] = value; }
        }

        [XmlAttribute("P427")]
        public string P427
        {
        	get { return parameters_[427];}
        	set { parameters_[427] = value; }
        }

        [XmlAttribute("P430")]
        public string P430
        {
        	get { return parameters_[430];}
        	set { parameters_[430] = value; }
        }

        [XmlAttribute("P433")]
        public string P433
        {
        	get { return parameters_[433];}
        	set { parameters_[433] = value; }
        }

        /// <summary>
        /// P472 through P514 go up in steps of 6, giving eight attributes: 472, 478, 484, 490, 496,
        /// 502, 508 and 514.
        /// </summary>
        [XmlAttribute("P472")]
        public string P472
        {
        	get { return parameters_[472];}
        	set { parameters_[472] = value; }
        }

        [XmlAttribute("P478")]
        public string P478
        {
        	get { return parameters_[478];}
        	set { parameters_[478] = value; }
        }

        [XmlAttribute("P484")]
        public string P484
        {
        	get { return parameters_[484];}
        	set { parameters_[484] = value; }
        }

        [XmlAttribute("P490")]
        public string P490
        {
        	get { return parameters_[490];}
        	set { parameters_[490] = value; }
        }

        [XmlAttribute("P496")]
        public string P496
        {
        	get { return parameters_[496];}
        	set { parameters_[496] = value; }
        }

        [XmlAttribute("P502")]
        public string P502
        {
        	get { return parameters_[502];}
        	set { parameters_[502] = value; }
        }

        [XmlAttribute("P508")]
        public string P508
        {
        	get { return parameters_[508];}
        	set { parameters_[508] = value; }
        }

        [XmlAttribute("P514")]
        public string P514
        {
        	get { return parameters_[514];}
        	set { parameters_[514] = value; }
        }

        /// <summary>
        /// P523 through P572 go up in steps of 7, giving eight attributes: 523, 530, 537, 544, 551,
        /// 558, 565 and 572.
        /// </summary>
        [XmlAttribute("P523")]
        public string P523
        {
        	get { return parameters_[523];}
        	set { parameters_[523] = value; }
        }

        [XmlAttribute("P530")]
        public string P530
        {
        	get { return parameters_[530];}
        	set { parameters_[530] = value; }
        }

        [XmlAttribute("P537")]
        public string P537
        {
        	get { return parameters_[537];}
        	set { parameters_[537] = value; }
        }

        [XmlAttribute("P544")]
        public string P544
        {
        	get { return parameters_[544];}
        	set { parameters_[544] = value; }
        }

        [XmlAttribute("P551")]
        public string P551
        {
        	get { return parameters_[551];}
        	set { parameters_[551] = value; }
        }

        [XmlAttribute("P558")]
        public string P558
        {
        	get { return parameters_[558];}
        	set { parameters_[558] = value; }
        }

        [XmlAttribute("P565")]
        public string P565
        {
        	get { return parameters_[565];}
        	set { parameters_[565] = value; }
        }

        [XmlAttribute("P572")]
        public string P572
        {
        	get { return parameters_[572];}
        	set { parameters_[572] = value; }
        }

        /// <summary>
        /// From here the attributes come in adjacent pairs ending in 5 and 6, one pair in each of
        /// the 820s through the 890s (825/826 up to 895/896), sixteen attributes in all.
        /// </summary>
        [XmlAttribute("P825")]
        public string P825
        {
        	get { return parameters_[825];}
        	set { parameters_[825] = value; }
        }

        [XmlAttribute("P826")]
        public string P826
        {
        	get { return parameters_[826];}
        	set { parameters_[826] = value; }
        }

        [XmlAttribute("P835")]
        public string P835
        {
        	get { return parameters_[835];}
        	set { parameters_[835] = value; }
        }

        [XmlAttribute("P836")]
        public string P836
        {
        	get { return parameters_[836];}
        	set { parameters_[836] = value; }
        }

        [XmlAttribute("P845")]
        public string P845
        {
        	get { return parameters_[845];}
        	set { parameters_[845] = value; }
        }

        [XmlAttribute("P846")]
        public string P846
        {
        	get { return parameters_[846];}
        	set { parameters_[846] = value; }
        }

        [XmlAttribute("P855")]
        public string P855
        {
        	get { return parameters_[855];}
        	set { parameters_[855] = value; }
        }

        [XmlAttribute("P856")]
        public string P856
        {
        	get { return parameters_[856];}
        	set { parameters_[856] = value; }
        }

        [XmlAttribute("P865")]
        public string P865
        {
        	get { return parameters_[865];}
        	set { parameters_[865] = value; }
        }

        [XmlAttribute("P866")]
        public string P866
        {
        	get { return parameters_[866];}
        	set { parameters_[866] = value; }
        }

        [XmlAttribute("P875")]
        public string P875
        {
        	get { return parameters_[875];}
        	set { parameters_[875] = value; }
        }

        [XmlAttribute("P876")]
        public string P876
        {
        	get { return parameters_[876];}
        	set { parameters_[876] = value; }
        }

        [XmlAttribute("P885")]
        public string P885
        {
        	get { return parameters_[885];}
        	set { parameters_[885] = value; }
        }

        [XmlAttribute("P886")]
        public string P886
        {
        	get { return parameters_[886];}
        	set { parameters_[886] = value; }
        }

        [XmlAttribute("P895")]
        public string P895
        {
        	get { return parameters_[895];}
        	set { parameters_[895] = value; }
        }

        /// <summary>
        /// P896 is the highest index any attribute uses, leaving slots 897 to 899 reachable only
        /// through Parameters.
        /// </summary>
        [XmlAttribute("P896")]
        public string P896
        {
        	get { return parameters_[896];}
        	set { parameters_[896] = value; }
        }

        /// <summary>
        /// The only value here without an XmlAttribute. The serializer therefore handles it under
        /// its default mapping for public properties, not as an attribute of the motor element. It
        /// starts as null, unlike the initialised fields.
        /// </summary>
        public string ImageDir
        {
            get;
            set;
        }

        /// <summary>
        /// Returns true if sjNo matches any SjNo entry, either exactly or through a '*' pattern
        /// entry. A null sjNo returns false. A null SjNo throws, because the Split runs first.
        /// </summary>
        public bool ContainsSjNo(string sjNo)
        {
            // Split happens once here and the same array feeds both checks. An empty SjNo splits
            // into one empty entry, which exactly matches an empty sjNo.
            string[] lstSjNo    = this.SjNo.Split('|');

            // The exact check runs first, and the pattern check runs only if it fails. The result
            // equals either test succeeding, so the order only saves work.
            return (CheckSjNo(lstSjNo, sjNo, true) || CheckSjNo(lstSjNo, sjNo, false));
        }

        /// <summary>
        /// Instance form that lets the caller pick a single mode. isExact true does token equality
        /// only; isExact false does pattern matching only, so a plain entry like "B34" never
        /// matches in that mode.
        /// </summary>
        public bool CheckSjNo(string unitSjNo, bool isExact)
        {
            string[] lstSjNo = this.SjNo.Split('|');
            return CheckSjNo(lstSjNo, unitSjNo, isExact);
        }

        /// <summary>
        /// Static core of the matching, callable with any prepared list of entries. unitSjNo may
        /// itself hold several '|'-separated values, and a single match between any entry and any
        /// of them is enough. lstSjNo must not be null, because its Length is read before the null
        /// check on unitSjNo.
        /// </summary>
        public static bool CheckSjNo(string[] lstSjNo, string unitSjNo, bool isExact)
        {
            // isChecked is never changed. Every match returns true directly, so reaching the end
            // always returns false.
            bool    isChecked  = false;
            int     sjNoCount  = lstSjNo.Length;
            int     i, j;

            // A null unit value can match nothing, so it returns false before any splitting.
            if (unitSjNo == null)
            {
                return isChecked;
            }

            // The unit side is split on '|' too, so "B34|C56" is tested as two candidates against
            // every entry.
            string[] lstUnitSjNo    = unitSjNo.Split('|');

            if (isExact)
            {
                // This is a nested loop over every entry and every unit token, using C# string ==,
                // which is ordinal and case-sensitive. For example, entries {"A12","B34"} and unit
                // "x|B34" match on "B34" and return true, while "b34" would not match.
                for (i = 0; i < sjNoCount; i++)
                {
                    for (j = 0; j < lstUnitSjNo.Length; j++)
                    {
                        if (lstSjNo[i] == lstUnitSjNo[j])
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                // Only entries of the form digits plus a single '*' take part here; every other
                // entry is skipped in this mode.
                for (i = 0; i < sjNoCount; i++)
                {
                    // Removes the ASCII digits 0-9 to leave the entry's other characters. Digits
                    // from other scripts are not covered by [0-9] and therefore count as
                    // non-digits.
                    string  nonDigits = Regex.Replace(lstSjNo[i], @"[0-9]", string.Empty);

                    // An entry made only of digits leaves nothing here and is skipped, so such
                    // entries can only match in exact mode.
                    if (nonDigits.Length > 0)
                    {
                        // Keeps only the ASCII digits, in their original order. For example, "1*2"
                        // gives "12", and "*" alone gives "".
                        string  digits    = Regex.Replace(lstSjNo[i], @"[^0-9]", string.Empty);

                        // The leftover characters must be exactly one '*'. "12*", "*12" and "1*2"
                        // all qualify with digits "12", while "A12", "**12" and "12*X" are
                        // skipped.
                        if (nonDigits == "*")
                        {
                            for (j = 0; j < lstUnitSjNo.Length; j++)
                            {
                                // Each unit token is also reduced to its digits before comparing,
                                // so letters and other symbols in the unit value are ignored. For
                                // example, entry "*12" matches "X12" and "12-" but not "120". An
                                // entry of just "*" matches any unit token that contains no
                                // digits, including an empty one.
                                if (Regex.Replace(lstUnitSjNo[j], @"[^0-9]", string.Empty) == digits)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // Reached only when no entry matched in the chosen mode, and it returns false.
            return isChecked;
        }
    }
}

using System.Xml;
using System.Xml.Serialization;
using System;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    /// This is a class for holding notification_on and _off.
    /// </summary>
    public class NotificationClear
    {
        #region Public Properties

        /// <summary>
        /// Holds the device address
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlAttribute("device_address")]
        public string DeviceAddress { get; set; }

        /// <summary>
        /// XML serialization specification
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public bool DeviceAddressSpecified { get; set; }

        /// <summary>
        /// Holds the device value
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlAttribute("device_value")]
        public int DeviceValue { get; set; }

        /// <summary>
        /// XML serialization specification
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public bool DeviceValueSpecified { get; set; }

        /// <summary>
        /// Holds the device data size
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlAttribute("device_size")]
        public byte DeviceDataSizeValue { get; set; }

        /// <summary>
        /// XML serialization specification
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public bool DeviceDataSizeValueSpecified { get; set; }

        /// <summary>
        /// Holds the device data size
        /// <remarks>
        /// This is not a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public ZalroRo.DeviceValue.DeviceValueTypes DeviceDataSize
        {
            // This is a plain cast from the stored byte, and no range check is done. A device_size
            // value that matches no member of DeviceValueTypes still comes through as an unnamed
            // enum value, and it is not rejected here. DeviceValueTypes is also limited to 0
            // through 255, because it is cast from a byte.
            get { return (ZalroRo.DeviceValue.DeviceValueTypes)this.DeviceDataSizeValue; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies to the specified destination
        /// </summary>
        /// <param name="dst">Destination</param>
        public void CopyTo(NotificationClear dst)
        {
            // CopyTo only fills in values and never overwrites them. Each field is copied only
            // when the destination does not mark it as specified. When XmlSerializer reads an
            // attribute, it sets the matching *Specified property to true, so values set
            // explicitly in the destination's XML are kept and everything else falls back to this
            // instance. This means the source acts as the default or template, and dst is what
            // gets filled in.
            if (dst.DeviceAddressSpecified == false)
            {
                // The copy does not set DeviceAddressSpecified on dst. If the same destination is
                // copied into again from a different source, this value will be overwritten.
                dst.DeviceAddress = this.DeviceAddress;
            }

            if (dst.DeviceValueSpecified == false)
            {
                dst.DeviceValue = this.DeviceValue;
            }

            // The stored byte is what gets copied, not the DeviceDataSize enum view. Because of
            // this, even an undefined size value from the source is carried over unchanged.
            if (dst.DeviceDataSizeValueSpecified == false)
            {
                dst.DeviceDataSizeValue = this.DeviceDataSizeValue;
            }
        }

        #endregion
    }

    /// <summary>
    /// This class holds the sub_item data
    /// </summary>
    public class SubItem
    {
        #region Public Properties

        /// <summary>
        /// Holds the device address
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlAttribute("device_address")]
        public string DeviceAddress { get; set; }

        /// <summary>
        /// XML serialization specification
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public bool DeviceAddressSpecified { get; set; }

        /// <summary>
        /// Holds the device data size
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlAttribute("device_size")]
        public int DeviceDataSizeValue { get; set; }

        /// <summary>
        /// XML serialization specification
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public bool DeviceDataSizeValueSpecified { get; set; }

        /// <summary>
        /// Holds the device data size
        /// <remarks>
        /// This is not a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public DeviceValue.DeviceValueTypes DeviceDataSize
        {
            // In this class DeviceDataSizeValue is an int, not a byte as in NotificationClear. A
            // large device_size attribute is read without error, and it is then cast to
            // DeviceValueTypes with no check.
            get { return (DeviceValue.DeviceValueTypes)this.DeviceDataSizeValue; }
        }

        /// <summary>
        /// Holds the format
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlAttribute("format")]
        public byte FormatValue { get; set; }

        /// <summary>
        /// XML serialization specification
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public bool FormatValueSpecified { get; set; }

        /// <summary>
        /// Holds the format
        /// <remarks>
        /// This is not a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public FormatTypes Format
        {
            get { return (FormatTypes)this.FormatValue; }
        }

        /// <summary>
        /// Holds the is_clear_target
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlAttribute("is_clear_target")]
        public bool IsClearTarget { get; set; }

        /// <summary>
        /// XML serialization specification
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public bool IsClearTargetSpecified { get; set; }

        /// <summary>
        /// Holds the alarm No. format
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlAttribute("alarm_no_format")]
        public byte AlarmNoFormatValue { get; set; }

        /// <summary>
        /// XML serialization specification
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public bool AlarmNoFormatValueSpecified { get; set; }

        /// <summary>
        /// Holds the alarm No. format
        /// <remarks>
        /// This is not a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlIgnore]
        public AlarmNoFormats AlarmNoFormat
        {
            get { return (AlarmNoFormats)this.AlarmNoFormatValue; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies to the specified destination
        /// </summary>
        /// <param name="dst">Destination</param>
        public void CopyTo(SubItem dst)
        {
            // The rule here is the same as in NotificationClear.CopyTo. A field is copied from
            // this object only when dst does not mark it as specified, and none of the *Specified
            // flags on dst are changed.
            if (dst.DeviceAddressSpecified == false)
            {
                dst.DeviceAddress = this.DeviceAddress;
            }

            if (dst.DeviceDataSizeValueSpecified == false)
            {
                dst.DeviceDataSizeValue = this.DeviceDataSizeValue;
            }

            if (dst.FormatValueSpecified == false)
            {
                dst.FormatValue = this.FormatValue;
            }

            // IsClearTarget is a bool, so an unset destination cannot be told apart by its value.
            // Only IsClearTargetSpecified shows whether a false came from the XML or is just the
            // default.
            if (dst.IsClearTargetSpecified == false)
            {
                dst.IsClearTarget = this.IsClearTarget;
            }

            if (dst.AlarmNoFormatValueSpecified == false)
            {
                dst.AlarmNoFormatValue = this.AlarmNoFormatValue;
            }
        }

        /// <summary>
        /// Makes a copy
        /// </summary>
        /// <returns>Copy of this sub item</returns>
        public SubItem Copy()
        {
            // The new object starts with every *Specified flag set to false, so CopyTo brings over
            // every field. The result is a full copy of the values, but none of the fields are
            // marked as specified. The string DeviceAddress is shared by reference, which does no
            // harm because strings cannot be changed.
            SubItem d = new SubItem();
            this.CopyTo(d);
            return d;
        }

        #endregion
    }
}

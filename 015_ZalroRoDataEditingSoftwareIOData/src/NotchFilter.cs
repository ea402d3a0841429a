/*
 * Holds notch filter settings (central frequency, bandwidth ratio and depth) and lets
 * XmlSerializer read and write a fixed set of five filters as flat attributes. NotchFilters owns a
 * five-slot array and exposes each field of each slot as its own numbered property, so the XML
 * attributes read and write the array elements directly. The constructor fills every slot before
 * any property is touched, which the accessors depend on. Equality on both classes compares values
 * rather than references. OutputNotchFilterParameter is a caption, value and unit row used for
 * output.
 */
using System;
using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.IOData.Frequency
{
    /// <summary>
    /// One filter as three plain integers, with no range checks on any of them.
    /// </summary>
    public class NotchFilter
    {
        public int CentralFrequency { get; set; }

        public int BandwidthRatio { get; set; }

        public int Depth { get; set; }

        public override bool Equals(object obj)
        {
            // The as cast yields null both for a null argument and for an object of another type,
            // so both cases return false.
            NotchFilter target = obj as NotchFilter;

            if (target == null)
            {
                return false;
            }

            // Two distinct instances holding the same three values compare equal.
            return (this.CentralFrequency == target.CentralFrequency)
                && (this.BandwidthRatio == target.BandwidthRatio)
                && (this.Depth == target.Depth);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// XmlSerializer sees only the fifteen numbered attributes; the array behind them is the single
    /// store, so a value written through an attribute is the same value read through
    /// NotchFilterArray.
    /// </summary>
    public class NotchFilters
    {
        /// <summary>
        /// 常に固定で 5 つ
        /// </summary>
        [XmlIgnore()]
        public NotchFilter[] NotchFilterArray
        {
            get
            {
                // Returns the internal array itself, so changing an element's fields changes what
                // the numbered attributes serialize.
                return this.notchFilterArray_;
            }
        }

        /// <summary>
        /// Suffix n maps to array index n-1; for example depth_3 reads and writes
        /// notchFilterArray_[2].Depth, and the same pattern repeats for all five filters.
        /// </summary>
        [XmlAttribute("centerfreq_1")]
        public int CentralFrequency1
        {
            get
            {
                return this.notchFilterArray_[0].CentralFrequency;
            }
            set
            {
                // The setter writes into the existing element rather than creating one, so it
                // needs the slot the constructor filled.
                this.notchFilterArray_[0].CentralFrequency = value;
            }
        }

        [XmlAttribute("band_width_1")]
        public int BandwidthRatio1
        {
            get
            {
               return this.notchFilterArray_[0].BandwidthRatio;
            }
            set
            {
                this.notchFilterArray_[0].BandwidthRatio = value;
            }
        }

        [XmlAttribute("depth_1")]
        public int Depth1
        {
            get
            {
                return this.notchFilterArray_[0].Depth;
            }
            set
            {
                this.notchFilterArray_[0].Depth = value;
            }
        }

        [XmlAttribute("centerfreq_2")]
        public int CentralFrequency2
        {
            get
            {
                return this.notchFilterArray_[1].CentralFrequency;
            }
            set
            {
                this.notchFilterArray_[1].CentralFrequency = value;
            }
        }

        [XmlAttribute("band_width_2")]
        public int BandwidthRatio2
        {
            get
            {
                return this.notchFilterArray_[1].BandwidthRatio;
            }
            set
            {
                this.notchFilterArray_[1].BandwidthRatio = value;
            }
        }

        [XmlAttribute("depth_2")]
        public int Depth2
        {
            get
            {
                return this.notchFilterArray_[1].Depth;
            }
            set
            {
                this.notchFilterArray_[1].Depth = value;
            }
        }

        [XmlAttribute("centerfreq_3")]
        public int CentralFrequency3
        {
            get
            {
                return this.notchFilterArray_[2].CentralFrequency;
            }
            set
            {
                this.notchFilterArray_[2].CentralFrequency = value;
            }
        }

        [XmlAttribute("band_width_3")]
        public int BandwidthRatio3
        {
            get
            {
                return this.notchFilterArray_[2].BandwidthRatio;
            }
            set
            {
                this.notchFilterArray_[2].BandwidthRatio = value;
            }
        }

        [XmlAttribute("depth_3")]
        public int Depth3
        {
            get
            {
                return this.notchFilterArray_[2].Depth;
            }
            set
            {
                this.notchFilterArray_[2].Depth = value;
            }
        }

        [XmlAttribute("centerfreq_4")]
        public int CentralFrequency4
        {
            get
            {
                return this.notchFilterArray_[3].CentralFrequency;
            }
            set
            {
                this.notchFilterArray_[3].CentralFrequency = value;
            }
        }

        [XmlAttribute("band_width_4")]
        public int BandwidthRatio4
        {
            get
            {
                return this.notchFilterArray_[3].BandwidthRatio;
            }
            set
            {
                this.notchFilterArray_[3].BandwidthRatio = value;
            }
        }

        [XmlAttribute("depth_4")]
        public int Depth4
        {
            get
            {
                return this.notchFilterArray_[3].Depth;
            }
            set
            {
                this.notchFilterArray_[3].Depth = value;
            }
        }

        [XmlAttribute("centerfreq_5")]
        public int CentralFrequency5
        {
            get
            {
                return this.notchFilterArray_[4].CentralFrequency;
            }
            set
            {
                this.notchFilterArray_[4].CentralFrequency = value;
            }
        }

        [XmlAttribute("band_width_5")]
        public int BandwidthRatio5
        {
            get
            {
                return this.notchFilterArray_[4].BandwidthRatio;
            }
            set
            {
                this.notchFilterArray_[4].BandwidthRatio = value;
            }
        }

        [XmlAttribute("depth_5")]
        public int Depth5
        {
            get
            {
                return this.notchFilterArray_[4].Depth;
            }
            set
            {
                this.notchFilterArray_[4].Depth = value;
            }
        }

        /// <summary>
        /// Length is fixed at five by this initializer, and the elements are null until the
        /// constructor runs.
        /// </summary>
        private NotchFilter[] notchFilterArray_ = new NotchFilter[5];


        public NotchFilters()
        {
            // Puts a default filter with all values 0 in each slot, so the serializer's attribute
            // setters and the getters never dereference an empty slot.
            for (int i = 0; i < this.notchFilterArray_.Length; i++)
            {
                this.notchFilterArray_[i] = new NotchFilter();
            }
        }


        public override bool Equals(object obj)
        {
            // A null argument or a different type returns false before the slots are compared.
            NotchFilters target = obj as NotchFilters;

            if (target == null)
            {
                return false;
            }
            
            // Both arrays are created with length five, so indexing the target by this array's
            // length stays in range; the first slot that differs ends the loop with false.
            for (int i = 0; i < this.notchFilterArray_.Length; i++)
            {
                if (!this.notchFilterArray_[i].Equals(target.notchFilterArray_[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// One output row; the CSV writer emits each one as a DEF record in list order.
    /// </summary>
    public class OutputNotchFilterParameter
    {
        public string Caption { get; set; }

        public int Value { get; set; }

        public string Unit { get; set; }
    }

}

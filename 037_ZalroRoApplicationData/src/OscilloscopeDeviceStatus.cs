namespace ZalroRo.Application.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines the <see cref="OscilloscopeDeviceStatus" />.
    /// </summary>
    public class OscilloscopeDeviceStatus
    {
       /// <summary>
       /// Defines the <see cref="label_" />.
       /// </summary>
       private string label_ = string.Empty;
        
        /// <summary>
        /// Defines the <see cref="max_" />.
        /// </summary>
        private double max_ = 100;
       
        /// <summary>
        /// Defines the <see cref="min_" />.
        /// </summary>
        private double min_;

        /// <summary>
        /// Defines the <see cref="thresholds_" />.
        /// </summary>
        private string thresholds_ = string.Empty;

        /// <summary>
        /// Defines the <see cref="colors_" />.
        /// </summary>
        private string colors_ = string.Empty;

        /// <summary>
        /// Defines the SEPARATER.
        /// </summary>
        private const char SEPARATER = '|';

        /// <summary>
        /// Initializes a new instance of the <see cref="OscilloscopeDeviceStatus"/> class.
        /// </summary>
        public OscilloscopeDeviceStatus() { }

        /// <summary>
        /// Gets or sets the Label.
        /// </summary>
        public string Label
        {
            get { return label_; }
            set { label_ = value; }
        }

        /// <summary>
        /// Gets or sets the Max.
        /// </summary>
        public double Max
        {
            // Max starts at 100 and Min at 0, so a new instance covers the range 0 to 100 until
            // either is set. The setters do not check that Min stays below Max.
            get { return max_; }
            set { max_ = value; }
        }

        /// <summary>
        /// Gets or sets the Min.
        /// </summary>
        public double Min
        {
            get { return min_; }
            set { min_ = value; }
        }

        /// <summary>
        /// Gets or sets the Thresholds.
        /// </summary>
        public string Thresholds
        {
            get { return thresholds_; }
            // The text is stored as given, and a null value is not replaced with an empty string.
            set { thresholds_ = value; }
        }

        /// <summary>
        /// Gets or sets the Colors.
        /// </summary>
        public string Colors
        {
            get { return colors_; }
            set { colors_ = value; }
        }


        /// <summary>
        /// The GetThresholdList.
        /// </summary>
        /// <returns>The <see cref="List{double}"/>.</returns>
        public List<double> GetThresholdList( char spl = SEPARATER )
        {
            List<double> list = new List<double>();

            // Thresholds is parsed with the separator passed in, which defaults to '|'. A caller
            // using a different separator must pass the same one that was used to build the text.
            ZalroRo.Common.Utility.StringManipulations.ToDoubleValueList(Thresholds, out list,spl);

            return list;
        }

        /// <summary>
        /// The GetColorList.
        /// </summary>
        /// <returns>The <see cref="List{string}"/>.</returns>
        public List<string> GetColorList( char spl = SEPARATER )
        {
            List<string> list = new List<string>();

            // Colors is parsed on its own, with no check against the threshold list, so the two
            // lists can differ in length. Callers that pair each threshold with a colour by index
            // must allow for that.
            ZalroRo.Common.Utility.StringManipulations.ToStringValueList(Colors, out list, spl);

            return list;
        }
    }

}

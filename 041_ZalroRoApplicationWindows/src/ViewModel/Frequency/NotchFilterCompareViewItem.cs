/*
 * Keeps six notch-filter parameter items, a base item and a comp item for each of central
 * frequency, bandwidth ratio and depth. Initialize configures both items of each pair from the
 * same config entry. ReflectFromInputData and ReflectForgain have identical bodies: they copy the
 * input NotchFilter's values into the comp items, parse the string values of a NotchFilterViewItem
 * into the base items, and then call Reflect on all six. Reflect can also be called on its own to
 * push the models' current values again.
 */
using ZalroRo.Common.Graph;
using ZalroRo.Common.Mvvm;
using ZalroRo.DataEditingSoftware.IOData.Frequency;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency;

namespace ZalroRo.Application.Windows.ViewModel.Frequency
{
    /// <summary>
    /// Class of NotchFilterCompareViewItem
    /// </summary>
    public class NotchFilterCompareViewItem : NotificationBase
    {
        /// <summary>
        /// Parameter items.
        /// </summary>
        private NotchFilterParameterViewItem centralFrequencybase_ = new NotchFilterParameterViewItem();

        /// <summary>
        /// The fields ending in comp receive values from the input NotchFilter, and the fields
        /// ending in base receive values from the NotchFilterViewItem passed as basedata. The
        /// getters always return these same six instances, because no field is ever replaced.
        /// </summary>
        private NotchFilterParameterViewItem centralFrequencycomp_ = new NotchFilterParameterViewItem();

        private NotchFilterParameterViewItem bandwidthRatiobase_ = new NotchFilterParameterViewItem();

        private NotchFilterParameterViewItem bandwidthRatiocomp_ = new NotchFilterParameterViewItem();

        private NotchFilterParameterViewItem depthbase_ = new NotchFilterParameterViewItem();

        private NotchFilterParameterViewItem depthcomp_ = new NotchFilterParameterViewItem();

        /// <summary>
        /// Gets difference CentralFrequency.
        /// </summary>
        public NotchFilterParameterViewItem CentralFrequencybase
        {
            get
            {
                return this.centralFrequencybase_;
            }
        }

        /// <summary>
        /// Gets difference CentralFrequency.
        /// </summary>
        public NotchFilterParameterViewItem CentralFrequencycomp
        {
            get
            {
                return this.centralFrequencycomp_;
            }
        }

        /// <summary>
        /// Gets difference BandwidthRatio.
        /// </summary>
        public NotchFilterParameterViewItem BandwidthRatiobase
        {
            get
            {
                return this.bandwidthRatiobase_;
            }
        }

        /// <summary>
        /// Gets difference BandwidthRatio.
        /// </summary>
        public NotchFilterParameterViewItem BandwidthRatiocomp
        {
            get
            {
                return this.bandwidthRatiocomp_;
            }
        }

        /// <summary>
        /// Gets difference Depth.
        /// </summary>
        public NotchFilterParameterViewItem Depthbase
        {
            get
            {
                return this.depthbase_;
            }
        }

        /// <summary>
        /// Gets difference Depth.
        /// </summary>
        public NotchFilterParameterViewItem Depthcomp
        {
            get
            {
                return this.depthcomp_;
            }
        }
       /// <summary>
        /// Constructor
        /// </summary>
        public NotchFilterCompareViewItem()
        {
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="initInfo">init parameter</param>
        public void Initialize(NotchFilterViewItemInitInfo initInfo)
        {
            // Both items of each pair are initialized from the same config entry, so base and comp
            // start with identical settings. Every item receives the same null and true arguments.
            ZalroRo.DataEditingSoftware.WindowSettings.Frequency.NotchFilter config = initInfo.Config;
            this.centralFrequencybase_.Initialize(config.CentralFrequency, null, true);
            this.bandwidthRatiobase_.Initialize(config.BandwidthRatio, null, true);
            this.depthbase_.Initialize(config.Depth, null, true);

            this.centralFrequencycomp_.Initialize(config.CentralFrequency, null, true);
            this.bandwidthRatiocomp_.Initialize(config.BandwidthRatio, null, true);
            this.depthcomp_.Initialize(config.Depth, null, true);

        }

        /// <summary>
        /// Reflect
        /// </summary>
        /// <param name="notchFilter">NotchFilter</param>
        /// <param name="basedata">NotchFilterViewItem</param>
        public void ReflectFromInputData(ZalroRo.DataEditingSoftware.IOData.Frequency.NotchFilter notchFilter, NotchFilterViewItem basedata)
        {
            // The input values are assigned to the comp models as they are, without any parsing.
            this.centralFrequencycomp_.Model.Value = notchFilter.CentralFrequency;
            this.bandwidthRatiocomp_.Model.Value = notchFilter.BandwidthRatio;
            this.depthcomp_.Model.Value = notchFilter.Depth;
            //--------------------comparedata--------------------
            this.centralFrequencybase_.Model.Value = int.Parse(basedata.CentralFrequency.Value);
            // int.Parse throws on a null or non-integer string such as "1.5". If that happens, the
            // comp values and any earlier base values stay assigned, and Reflect is never called.
            this.bandwidthRatiobase_.Model.Value = int.Parse(basedata.BandwidthRatio.Value);
            this.depthbase_.Model.Value = int.Parse(basedata.Depth.Value);
            // Reflect runs only after all six models hold their new values.
            Reflect();
        }
        /// <summary>
        /// ReflectForgain
        /// </summary>
        /// <param name="notchFilter">input data</param>
        /// <param name="basedata">compared data</param>
        public void ReflectForgain(ZalroRo.DataEditingSoftware.IOData.Frequency.NotchFilter notchFilter, NotchFilterViewItem basedata)
        {
            // The steps are the same as in ReflectFromInputData, item by item: first the comp
            // models from notchFilter, then the base models parsed from basedata, then Reflect.
            this.centralFrequencycomp_.Model.Value = notchFilter.CentralFrequency;
            this.bandwidthRatiocomp_.Model.Value = notchFilter.BandwidthRatio;
            this.depthcomp_.Model.Value = notchFilter.Depth;
            //--------------------comparedata--------------------
            this.centralFrequencybase_.Model.Value = int.Parse(basedata.CentralFrequency.Value);
            // The same int.Parse failure applies here. A bad string stops the method partway, and
            // nothing is reflected.
            this.bandwidthRatiobase_.Model.Value = int.Parse(basedata.BandwidthRatio.Value);
            this.depthbase_.Model.Value = int.Parse(basedata.Depth.Value);
            Reflect();
        }

        /// <summary>
        /// Reflect
        /// </summary>
        public void Reflect()
        {
            // The three comp items are reflected first, then the three base items. Each call acts
            // only on its own item.
            this.centralFrequencycomp_.Reflect();
            this.bandwidthRatiocomp_.Reflect();
            this.depthcomp_.Reflect();
            //------comparedata------
            this.centralFrequencybase_.Reflect();
            this.bandwidthRatiobase_.Reflect();
            this.depthbase_.Reflect();

        }
    }
}

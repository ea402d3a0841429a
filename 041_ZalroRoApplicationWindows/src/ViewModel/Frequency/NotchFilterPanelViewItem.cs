/*
 * Holds the notch filter panel: four fixed notch filters created in the constructor, one filter
 * per configured gain, and shared minimum-frequency and bandwidth-ratio parameters. Of the gain
 * filters, only the selected gain's filter takes part in device reads, file data and output.
 * Initialize or InitializeCompare must run first, because it wires each filter to the shared
 * parameter models, the device connection and the messenger. Values move between the device
 * (through IMeasureFrequencyService), saved spectrum or response data, CSV and print output as
 * five filters: the fixed ones in slots 0 to 3 and the selected gain's filter in slot 4. Reflect
 * pushes the model values back to every view item after a change.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Service.Status;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency;
using ZalroRo.Application.Data;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.IOData.Frequency.Response;
using ZalroRo.Service.Frequency;
using System.Text;
using ZalroRo.Application.Xml;
using ZalroRo.DataEditingSoftware.IOData.Frequency.Spectrum;
using ZalroRo.Common.Mvvm;
using ZalroRo.Service.IOData;
using ZalroRo.Service;

namespace ZalroRo.Application.Windows.ViewModel.Frequency
{
    public class NotchFilterPanelViewItem : NotificationBase
    {
        private const int LOG_EVENT_ID = 28612;

        private ZalroRo.Service.ConnectingDevice connection_;
        private IShowMessage messenger_;
        private IStatusProvider statusProvider_;

        /// <summary>
        /// The constructor fills four entries; Initialize configures them by index, and every
        /// slot-based exchange treats them as slots 0 to 3.
        /// </summary>
        private ObservableCollection<NotchFilterViewItem> notchFilters_;
        /// <summary>
        /// Initialize adds one entry per configured gain; the selected entry supplies the fifth
        /// filter.
        /// </summary>
        private ObservableCollection<GainViewItem> gains_ = new ObservableCollection<GainViewItem>();

        /// <summary>
        /// Status label that UpdateCurrentGainNo queries; it stays empty when the configuration has
        /// no CurrentGainConfig.
        /// </summary>
        private string currentGainLabel_ = string.Empty;

        /// <summary>
        /// Its Model is handed to every filter, which checks calculated central frequencies against
        /// it, so changes made here apply to all of them.
        /// </summary>
        private NotchFilterParameterViewItem minFrequency_ = new NotchFilterParameterViewItem();

        private GainViewItem selectedGain_;
        /// <summary>
        /// Its Model is handed to every filter as the starting bandwidth ratio for the calculation.
        /// </summary>
        private NotchFilterParameterViewItem bandwidthRatio_ = new NotchFilterParameterViewItem();

        public ObservableCollection<NotchFilterViewItem> NotchFilters
        {
            get { return notchFilters_; }
        }

        public ObservableCollection<GainViewItem> Gains
        {
            get { return gains_; }
        }

        public GainViewItem SelectedGain
        {
            get { return selectedGain_; }
            // Setting this from the view does more than store the value: SelectGain also re-reads
            // all five filters from the device.
            set
            {
                SelectGain(value);
            }
        }

        /// <summary>
        /// Gain number last read from the device status or loaded from spectrum data; it is 0 until
        /// one of those succeeds.
        /// </summary>
        public int CurrentGainNo { get; private set; }

        public string CurrentGainTooltip { get; private set; }

        public bool IsReadOnly { get; private set; }

        public NotchFilterParameterViewItem MinFrequency
        {
            get { return minFrequency_; }
        }

        public NotchFilterParameterViewItem BandwidthRatio
        {
            get { return bandwidthRatio_; }
        }

        public NotchFilterPanelViewItem()
        {
            notchFilters_ = new ObservableCollection<NotchFilterViewItem>();
            for (int i = 0; i < 4; ++i)
            {
                notchFilters_.Add(new NotchFilterViewItem());
            }
        }

        /// <summary>
        /// 比較画面用（読み取り専用）
        /// </summary>
        public NotchFilterPanelViewItem(bool isReadOnly) : this()
        {
            // Initialize later overwrites this with initInfo.IsReadOnly.
            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// 比較画面用の初期化（デバイスは読まない）
        /// </summary>
        public void InitializeCompare(NotchFilterPanelViewItemInitInfo initInfo)
        {
            // Initialize makes no device call itself, so nothing is read from the device until a
            // gain is selected or a command runs.
            Initialize(initInfo);
        }

        /// <summary>
        /// 比較ファイルのノッチフィルタを表示する。ファイルに選択ゲインが無い場合は比較元と同じゲインを表示する。
        /// </summary>
        public void ReflectForCompareData(FrequencySpectrumData data, NotchFilterPanelViewItem baseItem)
        {
            // The base panel's gain is applied first so that ReflectFromInputData falls back to it
            // when the data stores no SelectedGain; ReflectNotchFiltersInputFromData then raises
            // SelectedGain.
            SelectGainOf(baseItem);
            ReflectFromInputData(data);
            Reflect();
        }

        public void ReflectForCompareData(FrequencyResponseData data, NotchFilterPanelViewItem baseItem)
        {
            // Response data always names its gain in MeasurementCondition.GainNo, so the base gain
            // remains selected only when that number matches no configured gain.
            SelectGainOf(baseItem);
            ReflectFromInputData(data);
            Reflect();
        }

        private void SelectGainOf(NotchFilterPanelViewItem baseItem)
        {
            // Writes the field without a notification. The current gain is kept when baseItem or
            // its selection is null, or when the base gain's No is not among this panel's gains.
            if (baseItem != null && baseItem.SelectedGain != null)
            {
                selectedGain_ = FindGain(baseItem.SelectedGain.No) ?? selectedGain_;
            }
        }

        public void Initialize(NotchFilterPanelViewItemInitInfo initInfo)
        {
            // Expects a config with at least one gain, because Gains[0] becomes the initial
            // selection. It also expects no more than four NotchFilterList entries, because they
            // index the fixed filters.
            NotchFilters notchFilters = initInfo.Config;
            GraphCursorData cursorData = initInfo.CursorData;

            connection_ = initInfo.Connection;
            messenger_ = initInfo.Messenger;
            statusProvider_ = initInfo.StatusProvider;
            IsReadOnly = initInfo.IsReadOnly;

            CurrentGain currentGain = notchFilters.CurrentGainConfig;
            if (currentGain != null)
            {
                currentGainLabel_ = currentGain.Label;

                CurrentGainTooltip = LanguageXmlSettings.getTranslatedValue(currentGain.Tooltip);
                RaisePropertyChanged(() => CurrentGainTooltip);
            }



            // These are initialized before the filters, which receive the two Model objects in
            // their init info.
            minFrequency_.Initialize(notchFilters.MinFrequency, messenger_, IsReadOnly);
            bandwidthRatio_.Initialize(notchFilters.BandwidthRatio, messenger_, IsReadOnly);

            InitializeNotchFilters(notchFilters.NotchFilterList, cursorData);
            // Appends to Gains; the collection is not cleared here.
            InitializeGains(notchFilters.GainList, cursorData);

            // The initial selection is assigned directly, so unlike SelectGain nothing is read
            // from the device.
            selectedGain_ = Gains[0];
            RaisePropertyChanged(() => SelectedGain);
        }

        public void UpdateCurrentGainNo()
        {
            if (statusProvider_ == null)
            {
                Logger.Error(LOG_EVENT_ID, "statusProvider_ is null");
                return;
            }

            try
            {
                // Reads the status item named by currentGainLabel_. For example, Data "2" sets
                // CurrentGainNo to 2, while non-numeric data keeps the previous number and raises
                // nothing.
                DeviceStatus status = statusProvider_.RecieveStatus(currentGainLabel_);

                int no = 0;
                if (int.TryParse(status.Data, out no))
                {
                    CurrentGainNo = no;
                    RaisePropertyChanged(() => CurrentGainNo);
                }
            }
            catch (ServiceException ex)
            {
                // Device errors are only logged, and CurrentGainNo keeps its last value.
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }

        }

        public void SelectCurrentGain()
        {
            // Uses the number from the last successful UpdateCurrentGainNo or from loaded spectrum
            // data.
            SelectGain(CurrentGainNo);
        }

        public void SelectGain(int gainNo)
        {
            // Expects gainNo to match a configured gain.
            GainViewItem targetGain = FindGain(gainNo);
            SelectGain(targetGain);
        }

        private void SelectGain(GainViewItem gain)
        {
            selectedGain_ = gain;
            RaisePropertyChanged(() => SelectedGain);

            // The new gain's filter is refreshed first; then all five filter models, including
            // this gain's, are read from the device.
            selectedGain_.Reflect();

            var service = Service.ServiceFactory.Instance.GetService<IMeasureFrequencyService>(connection_);
            System.Collections.Generic.List<ZalroRo.Service.Frequency.NotchFilter> recieveParameters = CreateRecieveParameters();
            try
            {
                // The service receives the five filters' models by ref. The finally block's
                // Reflect then shows whatever values they hold, whether the read succeeded or
                // failed.
                service.RecieveNotchFilter(ref recieveParameters);
                return;
            }
            catch (ServiceException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                return;
            }
            finally
            {
                Reflect();
            }
        }

        public void ReflectFromInputData(FrequencySpectrumData data)
        {
            // Falls back to the current selection when the file stores no selected gain.
            int gainNo = selectedGain_.No;
            if (data.SelectedGain != null)
            {
                gainNo = data.SelectedGain.No;
            }

            // When filter data is missing, the gain selection still applies and only the filter
            // values are skipped.
            ZalroRo.DataEditingSoftware.IOData.Frequency.NotchFilter[] nfs = null;
            if (data.NotchFilter != null)
            {
                nfs = data.NotchFilter.NotchFilterArray;
            }
            ReflectNotchFiltersInputFromData(nfs, gainNo);

            // A saved current gain replaces the number read from the device only when the file
            // contains one.
            if (data.CurrentGain != null)
            {
                CurrentGainNo = data.CurrentGain.No;
                RaisePropertyChanged(() => CurrentGainNo);
            }
        }

        public void ReflectFromInputData(FrequencyResponseData data)
        {
            MeasurementCondition condition = data.MeasurementCondition;

            // Response data is expected to carry both MeasurementCondition and NotchFilter.
            ReflectNotchFiltersInputFromData(
                data.NotchFilter.NotchFilterArray, condition.GainNo);

            // Writing the shared Models also changes the minimum and the starting ratio that every
            // filter uses; both displays are refreshed afterwards.
            minFrequency_.Model.Value = condition.NotchFilterMinFrequency;
            bandwidthRatio_.Model.Value = condition.NotchFilterBandwidthRatio;
            minFrequency_.Reflect();
            bandwidthRatio_.Reflect();
        }

        public void ToOutputData(ref FrequencySpectrumData data)
        {
            // Spectrum data records both the device's current gain and the selected gain, so a
            // later load can restore each of them.
            data.CurrentGain = new ZalroRo.DataEditingSoftware.IOData.Frequency.Spectrum.Gain()
            {
                No = CurrentGainNo
            };

            data.SelectedGain = new ZalroRo.DataEditingSoftware.IOData.Frequency.Spectrum.Gain()
            {
                No = SelectedGain.No
            };

            data.NotchFilter = ToOutputNotchFilters();
        }

        public void ToOutputData(ref FrequencyResponseData data)
        {
            // Response output stores no gain numbers here; the shared parameters go into its
            // MeasurementCondition instead.
            data.MeasurementCondition.NotchFilterMinFrequency = minFrequency_.Model.Value;
            data.MeasurementCondition.NotchFilterBandwidthRatio = bandwidthRatio_.Model.Value;

            data.NotchFilter = ToOutputNotchFilters();
        }

        /// <summary>
        /// Each filter contributes three rows (central frequency, bandwidth ratio, depth), so the
        /// four fixed filters plus the selected gain's filter give 15 rows in slot order.
        /// </summary>
        public System.Collections.Generic.List<ZalroRo.DataEditingSoftware.IOData.Frequency.OutputNotchFilterParameter> ToCsvOutputData()
        {
            System.Collections.Generic.List<ZalroRo.DataEditingSoftware.IOData.Frequency.OutputNotchFilterParameter> result =
                new System.Collections.Generic.List<ZalroRo.DataEditingSoftware.IOData.Frequency.OutputNotchFilterParameter>();

            foreach(NotchFilterViewItem item in notchFilters_)
            {
                result.AddRange(item.ToCsvOutputData());
            }

            result.AddRange(selectedGain_.NotchFilter.ToCsvOutputData());

            return result;
        }

        public void ToPrintData(ref PrintNotchFilterItem[] items)
        {
            // items needs at least five elements; the fifth receives the selected gain's filter.
            for(int i = 0; i < notchFilters_.Count; ++i)
            {
                notchFilters_[i].ToPrintData(ref items[i]);
            }

            selectedGain_.NotchFilter.ToPrintData(ref items[4]);
        }

        /// <summary>
        /// Config entry i configures fixed filter i. All of them share the connection, cursor data,
        /// messenger and the two shared parameter Models.
        /// </summary>
        private void InitializeNotchFilters(
            System.Collections.Generic.List<ZalroRo.DataEditingSoftware.WindowSettings.Frequency.NotchFilter> notchFilters, GraphCursorData cursorData)
        {
            for (int i = 0; i < notchFilters.Count; ++i)
            {
                var item = NotchFilters[i];
                var initInfo = new NotchFilterViewItemInitInfo()
                {
                    Config = notchFilters[i],
                    Connection = connection_,
                    CursorData = cursorData,
                    Messenger = messenger_,
                    MinFrequency = minFrequency_.Model,
                    BandwidhRatio = bandwidthRatio_.Model,
                    IsReadOnly = IsReadOnly
                };

                item.Initialize(initInfo);
            }
        }

        private void InitializeGains(
            System.Collections.Generic.List<ZalroRo.DataEditingSoftware.WindowSettings.Frequency.Gain> gains, GraphCursorData cursorData)
        {
            // Each gain gets its own NotchFilterViewItem, configured from that gain's NotchFilter
            // entry, even though only the selected one is exchanged with the device or files.
            foreach (var gain in gains)
            {
                var gainViewItem = new GainViewItem();
                var notchFilterInitInfo = new NotchFilterViewItemInitInfo()
                {
                    Config = gain.NotchFilter,
                    Connection = connection_,
                    CursorData = cursorData,
                    Messenger = messenger_,
                    MinFrequency = minFrequency_.Model,
                    BandwidhRatio = bandwidthRatio_.Model,
                    IsReadOnly = IsReadOnly
                };

                gainViewItem.Initialize(gain, notchFilterInitInfo);
                Gains.Add(gainViewItem);
            }
        }

        #region RecieveNotchFilter
        private ICommand onRecieveNotchFilterCommand_;
        public ICommand RecieveNotchFilterCommand
        {
            get
            {
                // The command is created once, on first access, and can execute only when the
                // panel is not read-only.
                if (onRecieveNotchFilterCommand_ == null)
                {
                    onRecieveNotchFilterCommand_ =
                        new DelegateCommand(RecieveNotchFilter, () => !IsReadOnly);
                }
                return onRecieveNotchFilterCommand_;
            }
        }

        private void RecieveNotchFilter()
        {
            var service =
                ZalroRo.Service.ServiceFactory.Instance.GetService<IMeasureFrequencyService>(connection_);
            System.Collections.Generic.List<ZalroRo.Service.Frequency.NotchFilter> recieveParameters = CreateRecieveParameters();

            try
            {
                // On success the models already hold the device values, so Reflect only has to
                // display them.
                service.RecieveNotchFilter(ref recieveParameters);
                Reflect();
            }
            catch (NotchFilterOutOfRangeException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);

                // Out-of-range values are reported by parameter caption; Reflect then shows the
                // values the models hold after the service call.
                ShowOutOfRangeMessage(ex);
                Reflect();
            }
            catch (ServiceException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                // Other service errors leave the display as it was, without calling Reflect.
                messenger_.ShowErrorMessage("notchFilterRecvDataFailure");
            }
        }

        private void ShowOutOfRangeMessage(NotchFilterOutOfRangeException e)
        {
            StringBuilder messageBulader = new StringBuilder();

            // Uses the same five filters as CreateRecieveParameters, so each reported filter model
            // can be mapped back to its view item.
            System.Collections.Generic.List<NotchFilterViewItem> notchFilterItems =
                new System.Collections.Generic.List<NotchFilterViewItem>();
            notchFilterItems.AddRange(notchFilters_);
            notchFilterItems.Add(selectedGain_.NotchFilter);

            foreach (var outOfRange in e.OutOfRangeParameters)
            {
                // Each entry pairs a filter model (Item1) with one of its parameter models
                // (Item2); pairs that match none of the five filters add no caption.
                var targetItem = notchFilterItems.Find(i => i.Model == outOfRange.Item1);

                if (targetItem != null)
                {
                    var parameter = targetItem.FindParameter(outOfRange.Item2);

                    if (parameter != null)
                    {
                        messageBulader.AppendLine(parameter.Caption);
                    }
                }
            }

            // The localized text for e.MessageKey serves as the format string, and the
            // newline-separated caption list is its argument.
            string message = LanguageXmlSettings.getValue(e.MessageKey);
            message = string.Format(message, messageBulader.ToString());
            messenger_.ShowMessage(message, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        #endregion

        #region 内部処理

        #region データ操作
        private GainViewItem FindGain(int no)
        {
            // Returns the first gain with that No, or null if there is none.
            return Gains.FirstOrDefault(g => g.No == no);
        }

        private void ReflectNotchFiltersInputFromData(
            ZalroRo.DataEditingSoftware.IOData.Frequency.NotchFilter[] notchFilters, int gainNo)
        {
            // An unknown gainNo keeps the current selection.
            var target = FindGain(gainNo);
            if (target != null)
            {
                selectedGain_ = target;
                RaisePropertyChanged(() => SelectedGain);
            }

            if (notchFilters == null)
            {
                return;
            }

            // The array needs at least five entries: four for the fixed filters, and index 4 for
            // the selected gain's filter, which is applied after the selection above.
            for (int i = 0; i < notchFilters_.Count; ++i)
            {
                notchFilters_[i].ReflectFromInputData(notchFilters[i]);
            }

            selectedGain_.NotchFilter.ReflectFromInputData(notchFilters[4]);

            RaisePropertyChanged(() => SelectedGain);
        }

        private ZalroRo.DataEditingSoftware.IOData.Frequency.NotchFilters ToOutputNotchFilters()
        {
            var notchFilters = new ZalroRo.DataEditingSoftware.IOData.Frequency.NotchFilters();
            // Passing target[i] by ref lets each view item write directly into the element of the
            // new container's array; slot 4 gets the selected gain's filter.
            var target = notchFilters.NotchFilterArray;

            for (int i = 0; i < notchFilters_.Count; ++i)
            {
                notchFilters_[i].ToOutputData(ref target[i]);
            }

            selectedGain_.NotchFilter.ToOutputData(ref target[4]);

            return notchFilters;
        }
        #endregion

        #region RecieveNotchFilter
        private System.Collections.Generic.List<ZalroRo.Service.Frequency.NotchFilter> CreateRecieveParameters()
        {
            // The device service receives the filters in this order, fixed filters first and then
            // the selected gain's. The entries carry the same parameter objects the view items
            // display.
            var recieveParameters = new System.Collections.Generic.List<ZalroRo.Service.Frequency.NotchFilter>();
            foreach (NotchFilterViewItem nf in notchFilters_)
            {
                recieveParameters.Add(nf.Model);
            }

            recieveParameters.Add(selectedGain_.NotchFilter.Model);
            return recieveParameters;
        }

        #endregion

        private void Reflect()
        {
            // Refreshes every gain's filter, not only the selected one, as well as the shared
            // parameters.
            foreach (NotchFilterViewItem nf in NotchFilters)
            {
                nf.Reflect();
            }

            foreach (GainViewItem gain in Gains)
            {
                gain.Reflect();
            }

            minFrequency_.Reflect();
            bandwidthRatio_.Reflect();
        }

        #endregion
    }
}

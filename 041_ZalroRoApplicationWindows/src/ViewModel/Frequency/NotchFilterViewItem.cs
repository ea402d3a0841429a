/*
 * Represents one notch filter as three parameter view items (central frequency, bandwidth ratio,
 * depth), plus a service model built from their Model objects and the configured device address.
 * Initialize must run before any other member; it also takes the panel's shared minimum-frequency
 * and bandwidth-ratio models and the graph cursor data. Values from saved data or the device go
 * into the Models, and Reflect pushes them to the display; they leave as file, CSV and print data.
 * One command calculates values from the graph cursors and sends them, another sends zeros, and
 * the model is updated only when the device accepts the send.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.IOData.Frequency;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.Service;
using ZalroRo.Service.Frequency;
using ZalroRo.Service.Status;
using System.Windows;
using System.Windows.Input;

namespace ZalroRo.Application.Windows.ViewModel.Frequency
{
    public class NotchFilterViewItem : NotificationBase
    {
        private const int LOG_EVENT_ID = 28614;

        private ZalroRo.Service.ConnectingDevice connection_;
        private IShowMessage messenger_;

        /// <summary>
        /// Graph cursors whose frequencies at the current time index feed the calculation in
        /// SendNotchFilter.
        /// </summary>
        private GraphCursorData cursorData_;
        /// <summary>
        /// Shared with every filter in the panel, so changes made by the panel apply here without
        /// re-initialization.
        /// </summary>
        private NotchFilterParameter minFrequency_;
        private NotchFilterParameter initBandwidthRatio_;

        /// <summary>
        /// Location of the device bit that tells whether depth is supported.
        /// </summary>
        private SupportFlag supportDepthFlag_;

        private ZalroRo.Service.Frequency.NotchFilter model_;

        /// <summary>
        /// Used only in print data.
        /// </summary>
        private string parameterNo_ = string.Empty;

        private NotchFilterParameterViewItem centralFrequency_ = new NotchFilterParameterViewItem();
        private NotchFilterParameterViewItem bandwidthRatio_ = new NotchFilterParameterViewItem();
        private NotchFilterParameterViewItem depth_ = new NotchFilterParameterViewItem();

        public bool IsReadOnly { get; private set; }

        public ZalroRo.Service.Frequency.NotchFilter Model
        {
            get { return model_; }
        }

        public NotchFilterParameterViewItem CentralFrequency
        {
            get { return centralFrequency_; }
        }

        public NotchFilterParameterViewItem BandwidthRatio
        {
            get { return bandwidthRatio_; }
        }

        public NotchFilterParameterViewItem Depth
        {
            get { return depth_; }
        }

        public NotchFilterViewItem()
        {
        }

        public void Initialize(NotchFilterViewItemInitInfo initInfo)
        {
            ZalroRo.DataEditingSoftware.WindowSettings.Frequency.NotchFilter config = initInfo.Config;

            connection_ = initInfo.Connection;
            messenger_ = initInfo.Messenger;

            cursorData_ = initInfo.CursorData;
            minFrequency_ = initInfo.MinFrequency;
            initBandwidthRatio_ = initInfo.BandwidhRatio;

            IsReadOnly = initInfo.IsReadOnly;

            parameterNo_ = config.ParameterNo;
            centralFrequency_.Initialize(config.CentralFrequency, messenger_, IsReadOnly);
            bandwidthRatio_.Initialize(config.BandwidthRatio, messenger_, IsReadOnly);
            depth_.Initialize(config.Depth, messenger_, IsReadOnly);

            supportDepthFlag_ = config.Depth.SupportFlag;

            // model_ is built from the three view items' own parameter objects, so a value written
            // on either side is seen by both.
            model_ = new ZalroRo.Service.Frequency.NotchFilter();
            model_.DeviceAddress = config.DeviceAddress;
            model_.CentralFrequency = centralFrequency_.Model;
            model_.BandwidthRatio = bandwidthRatio_.Model;
            model_.Depth = depth_.Model;
        }

        public void Reflect()
        {
            centralFrequency_.Reflect();
            bandwidthRatio_.Reflect();
            depth_.Reflect();
        }

        public void ReflectFromInputData(
            ZalroRo.DataEditingSoftware.IOData.Frequency.NotchFilter notchFilter)
        {
            // Writes into the shared Models, so model_ carries the loaded values as well.
            centralFrequency_.Model.Value = notchFilter.CentralFrequency;
            bandwidthRatio_.Model.Value = notchFilter.BandwidthRatio;
            depth_.Model.Value = notchFilter.Depth;

            Reflect();
        }

        public void ToOutputData(ref ZalroRo.DataEditingSoftware.IOData.Frequency.NotchFilter notchFilter)
        {
            notchFilter.CentralFrequency = centralFrequency_.Model.Value;
            notchFilter.BandwidthRatio = bandwidthRatio_.Model.Value;
            notchFilter.Depth = depth_.Model.Value;
        }

        /// <summary>
        /// Always returns three rows in this order; the unit texts come from localized keys.
        /// </summary>
        public System.Collections.Generic.List<OutputNotchFilterParameter> ToCsvOutputData()
        {
            OutputNotchFilterParameter centralFrequency = new OutputNotchFilterParameter()
            {
                Caption = centralFrequency_.Caption,
                Value = centralFrequency_.Model.Value,
                Unit = LanguageXmlSettings.getValue("commonUnitHertz")
            };

            OutputNotchFilterParameter bandwidthRatio = new OutputNotchFilterParameter()
            {
                Caption = bandwidthRatio_.Caption,
                Value = bandwidthRatio_.Model.Value,
                Unit = LanguageXmlSettings.getValue("commonUnitPercent")
            };

            OutputNotchFilterParameter depth = new OutputNotchFilterParameter()
            {
                Caption = depth_.Caption,
                Value = depth_.Model.Value,
                Unit = LanguageXmlSettings.getValue("commonUnitMinusDecibel")
            };

            return new System.Collections.Generic.List<OutputNotchFilterParameter>() { centralFrequency, bandwidthRatio, depth };
        }

        public void ToPrintData(ref PrintNotchFilterItem item)
        {
            item.ParameterNo = parameterNo_;
            // Print data takes each view item's Value, while CSV and file output read Model.Value.
            item.CentralFrequency = centralFrequency_.Value;
            item.BandwidthRatio = bandwidthRatio_.Value;
            item.Depth = depth_.Value;
        }

        public NotchFilterParameterViewItem FindParameter(NotchFilterParameter model)
        {
            System.Collections.Generic.List<NotchFilterParameterViewItem> parameters =
                new System.Collections.Generic.List<NotchFilterParameterViewItem>()
                {
                    centralFrequency_, bandwidthRatio_, depth_
                };

            // Matches with == on each parameter's Model and returns null when model belongs to
            // none of the three.
            return parameters.Find(i => i.Model == model);
        }

        #region NotchFilter設定

        private ICommand onSendNotchFilterCommand_;
        public ICommand SendNotchFilterCommand
        {
            get
            {
                if (onSendNotchFilterCommand_ == null)
                {
                    onSendNotchFilterCommand_ =
                        new DelegateCommand(SendNotchFilter, () => !IsReadOnly);
                }
                return onSendNotchFilterCommand_;
            }
        }

        private void SendNotchFilter()
        {
            // Cursors A and B map to columns 0 and 1; a cursor that is not valid leaves its
            // frequency unset in param.
            int timeIndex = cursorData_.TimeIndex;

            NotchFilterCalculateParameter param = new NotchFilterCalculateParameter();
            // The starting ratio comes from the panel's shared parameter, and the upper limit from
            // this filter's own bandwidth parameter.
            param.InitBandwidthRatio = initBandwidthRatio_.Value;
            param.MaxBandWidthRatio = bandwidthRatio_.MaxValue;

            if (cursorData_.CursorValidA)
            {
                param.FrequencyA = cursorData_.CursorGetValue(timeIndex, 0);
            }

            if (cursorData_.CursorValidB)
            {
                param.FrequencyB = cursorData_.CursorGetValue(timeIndex, 1);
            }

            var notchFilterService =
                ZalroRo.Service.ServiceFactory.Instance.GetService<IMeasureFrequencyService>(connection_);
            NotchFilterCalculateResult result = notchFilterService.CalculateNotchFilter(param);

            // A null result is reported to the user as no usable cursor being set.
            if (result == null)
            {
                messenger_.ShowErrorMessage("notchFilterNotSetCursor");
                return;
            }

            int centralFrequency = result.CentralFrequency;
            int bandwidthRatio = result.BandwidthRatio;

            int min = minFrequency_.Value;
            // Example: with a minimum of 100 and a calculated central frequency of 80, the user is
            // asked whether to continue, and any answer but Yes cancels the send.
            if (centralFrequency < min)
            {
                string message = LanguageXmlSettings.getValue("notchFilterSmallerFreqNotchFilterDt");
                message = string.Format(message, min);

                if (messenger_.ShowMessage(message, MessageBoxButton.YesNo, MessageBoxImage.Warning)
                        != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // Both calculated values must fit this filter's parameter ranges, or nothing is sent.
            if (!centralFrequency_.Model.IsInRange(centralFrequency) || !bandwidthRatio_.Model.IsInRange(bandwidthRatio))
            {
                messenger_.ShowErrorMessage("commonOverIntegerScopeMessage");
                return;
            }

            // The device is asked about depth support only when depth is nonzero. On an
            // unsupported device, depth is set to 0 on the shared Model before sending and stays 0
            // even if the send then fails.
            if (depth_.Model.Value != 0 && !IsDepthSupported())
            {
                messenger_.ShowMessage(
                    MessageBoxButton.OK, MessageBoxImage.Warning, "notSuppotNotchFilterDepthMessage");
                depth_.Model.Value = 0;
            }

            // The calculated frequency and ratio go into a NotchFilter built from model_, and
            // model_ itself is updated only after the device accepts it; depth is taken from
            // model_ as it stands.
            ZalroRo.Service.Frequency.NotchFilter notchFilter = new ZalroRo.Service.Frequency.NotchFilter(model_);
            notchFilter.CentralFrequency.Value = centralFrequency;
            notchFilter.BandwidthRatio.Value = bandwidthRatio;

            SendNotchFilterToDevice(notchFilter);
        }

        private bool IsDepthSupported()
        {
            var service =
                ZalroRo.Service.ServiceFactory.Instance.GetService<IMonitorStatusService>(connection_);

            ZalroRo.DeviceValue.MemoryRange range = new ZalroRo.DeviceValue.MemoryRange(
                new ZalroRo.DeviceValue.DeviceAddress(supportDepthFlag_.DeviceAddress),
                supportDepthFlag_.DeviceDataSize);

            // The configured flag's address and size form the memory range, and the service checks
            // the flag's bit within it.
            return service.IsSupported(range, supportDepthFlag_.Bit);
        }
        #endregion

        #region NotchFilter初期化
        private ICommand onClearNotchFilterCommand_;
        public ICommand ClearNotchFilterCommand
        {
            get
            {
                if (onClearNotchFilterCommand_ == null)
                {
                    // Like the send command, clearing can execute only when the item is not
                    // read-only.
                    onClearNotchFilterCommand_ =
                        new DelegateCommand(ClearNotchFilter, () => !IsReadOnly);
                }
                return onClearNotchFilterCommand_;
            }
        }

        private void ClearNotchFilter()
        {
            // All three parameters are sent as 0 through the same path as a calculated send.
            ZalroRo.Service.Frequency.NotchFilter notchFilter = new ZalroRo.Service.Frequency.NotchFilter(model_);
            notchFilter.CentralFrequency.Value = 0;
            notchFilter.BandwidthRatio.Value = 0;
            notchFilter.Depth.Value = 0;

            SendNotchFilterToDevice(notchFilter);
        }

        #endregion

        #region 内部処理

        #region SendNotchFilter

        private void SendNotchFilterToDevice(ZalroRo.Service.Frequency.NotchFilter notchFilter)
        {
            var notchFilterService =
                ZalroRo.Service.ServiceFactory.Instance.GetService<IMeasureFrequencyService>(connection_);

            try
            {
                // If SendNotchFilter throws, model_ and the display keep their previous values.
                notchFilterService.SendNotchFilter(notchFilter);
                model_.UpdateParameterValues(notchFilter);

                Reflect();
            }
            catch (ZalroRo.Service.ServiceException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                messenger_.ShowErrorMessage("notchFilterSetFailure");
            }
        }


        #endregion

        #endregion
    }
}

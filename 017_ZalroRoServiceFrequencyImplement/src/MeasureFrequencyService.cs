/*
 * Computes notch filter settings from one or two measured frequencies, writes a filter's value to
 * the device, and reads filter values back. Reading registers a RecieveNotchFilterTask with the
 * service's scheduler and waits in its Recieve method until the task stops. The task matches each
 * received long value to its filter by device address. The service then sets each filter's central
 * frequency, bandwidth ratio and depth from that value and throws one exception listing every
 * failed setting. A connection error is stored by the task and rethrown as a ServiceException once
 * the task has stopped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;
using ZalroRo.Service.DeviceAccess;
using ZalroRo.Service.Frequency;

namespace ZalroRo.Service.Frequency.Implementation
{
    using DeviceConnection = ZalroRo.DeviceControls.DeviceConnection;

    public class MeasureFrequencyService : ServiceBase, IMeasureFrequencyService
    {
        public MeasureFrequencyService() : base() 
        {
        }

        NotchFilterCalculateResult IMeasureFrequencyService.CalculateNotchFilter(NotchFilterCalculateParameter parameter)
        {
            var frequencyA = parameter.FrequencyA;
            var frequencyB = parameter.FrequencyB;
            var hasFrequencyA = frequencyA.HasValue;
            var hasFrequencyB = frequencyB.HasValue;

            // With neither frequency there is nothing to centre the filter on, so the caller gets
            // null rather than a result.
            if (hasFrequencyA== false && hasFrequencyB == false)
            {
                return null;
            }

            var result = new NotchFilterCalculateResult();
            // This initial ratio is kept when only one frequency is known; only the two-frequency
            // branch overwrites it.
            result.BandwidthRatio = parameter.InitBandwidthRatio;

            if (hasFrequencyA && hasFrequencyB)
            {
                var valueA = frequencyA.Value;
                var valueB = frequencyB.Value;
                // The centre is the geometric mean. For example, A=100 and B=400 give
                // sqrt(40000)=200.
                var centralFrequency = Math.Sqrt(valueA * valueB);
                result.CentralFrequency = (int)Math.Round(centralFrequency);
                // The ratio is the gap as a percentage of the centre: with A=100 and B=400 it is
                // |100-400|/200*100 = 150.
                var bandWidthRatio = Math.Abs(valueA - valueB) / centralFrequency * 100;
                bandWidthRatio = Math.Min(bandWidthRatio, parameter.MaxBandWidthRatio);
                // The ratio is floored and the centre is rounded, so 149.9 becomes 149. With a
                // maximum of 100, the example's 150 is capped and stored as 100.
                result.BandwidthRatio = (int)Math.Floor(bandWidthRatio);
                return result;
            }

            if (hasFrequencyA)
            {
                // With one frequency, that frequency becomes the centre.
                result.CentralFrequency = (int)Math.Round(frequencyA.Value);
                return result;
            }

            result.CentralFrequency = (int)Math.Round(frequencyB.Value);
            return result;
        }

        void IMeasureFrequencyService.SendNotchFilter(NotchFilter notchFilter)
        {
            // Writes the filter's device value as long data at its device address.
            DeviceAccesser.SendLongData
            (
                scheduler_,
                notchFilter.DeviceAddress,
                notchFilter.DeviceValue
            );
        }

        void IMeasureFrequencyService.RecieveNotchFilter(ref List<NotchFilter> notchFilters)
        {
            // The task reads one long value per filter, and the call below blocks until it
            // finishes. A connection error surfaces from Recieve as a ServiceException before any
            // parameter is touched.
            var task = new RecieveNotchFilterTask(notchFilters);
            scheduler_.RegisterTask(task);
            var filterResultList = task.Recieve();

            var settingErrorDetailsList = new List<Tuple<NotchFilter, NotchFilterParameter, int>>();
            foreach (var result in filterResultList)
            {
                var notchFilter = result.Key;
                var recievedValue = result.Value;

                // All three parameters are tried even after one fails, so a single exception can
                // report every failure.
                var parameters = new List<NotchFilterParameter>();
                parameters.Add(notchFilter.CentralFrequency);
                parameters.Add(notchFilter.BandwidthRatio);
                parameters.Add(notchFilter.Depth);

                foreach (var filterParameter in parameters)
                {
                    int convertedValue = default(int);
                    // Each of the three parameters is set from the same raw value read from the
                    // filter's address; convertedValue receives the converted value, used for the error
                    // report when setting fails.
                    if (filterParameter.TrySetValue(recievedValue, out convertedValue))
                    {
                        continue;
                    }

                    settingErrorDetailsList.Add(new Tuple<NotchFilter, NotchFilterParameter, int>(notchFilter, filterParameter, convertedValue));
                }
            }

            // The exception is thrown only after every received filter is processed. Parameters
            // that were set successfully stay set on the filters.
            if (0 < settingErrorDetailsList.Count)
            {
                throw new NotchFilterOutOfRangeException(settingErrorDetailsList, "commonReceiveDataOutOfRangeDetails");
            }
        }
    }

    public class RecieveNotchFilterTask : SequentialTask
    {
        private List<NotchFilter> notchFilters_;
        private Dictionary<NotchFilter, int> recievedValues_;
        private ConnectionException exception_;

        /// <summary>
        /// The constructor adds one long-sized memory range per filter at its device address.
        /// </summary>
        public RecieveNotchFilterTask(List<NotchFilter> notchFilters) : base(0, 0, notchFilters.Count)
        {
            notchFilters_ = notchFilters;
            recievedValues_ = new Dictionary<NotchFilter, int>();

            foreach (var filter in notchFilters)
            {
                var range = new MemoryRange(new DeviceAddress(filter.DeviceAddress), DeviceValueTypes.Long);
                base.AddMemoryRange(range);
            }

            // This handler stays attached until OnTaskStopped removes it.
            base.LongValueRecieved += OnLongValueRecieved;
        }

        public override int OnTaskExecute(DeviceConnection deviceConnection)
        {
            int ret = base.OnTaskExecute(deviceConnection);

            // The task ends once every filter has a value. Otherwise the base class's return value
            // decides whether it continues.
            if (recievedValues_.Count == notchFilters_.Count)
            {
                // 受信完了したら受信要求しない
                ret = TASK_END;
            }

            return ret;
        }

        protected override void OnTaskStopped(DeviceConnection connection, bool isForceStop)
        {
            base.LongValueRecieved -= OnLongValueRecieved;
            base.OnTaskStopped(connection, isForceStop);
        }

        protected override int OnConnectionError(ConnectionException e, ref bool isErrorReported)
        {
            base.OnConnectionError(e, ref isErrorReported);
            // The error is kept rather than thrown here so that Recieve can rethrow it to the
            // waiting caller.
            exception_ = e;
            // 受信要求ステータスに移行しない
            return TASK_END;
        }

        /// <param name="sender"><see cref="ZalroRo.DeviceControlTask.TaskBase"/> 本クラスまたは派生クラスのインスタンス。</param>
        /// <param name="e">受信データを格納する <see cref="LongValueRecievedEventArgs"/>。</param>
        private void OnLongValueRecieved(object sender, LongValueRecievedEventArgs e)
        {
            OutputLog(LogLevels.All, 1030601,
                "Task Execute/Recieve Status/Long RecievedCount={0}", e.RecievedCount);

            var currentAddress = e.InitialAddress;
            // Values arrive for consecutive addresses starting at InitialAddress. Each position is
            // matched to the filter at the current address, and then the address advances by one
            // long.
            for (int Position = 0; Position < e.RecievedCount; Position++)
            {
                OutputLog(LogLevels.All, 1030601,
                    "Recieve/DeiceAddress={0},Value={1}", currentAddress.Address, e.Values[Position]);

                var filter = notchFilters_.Find(n => currentAddress.Equals(new DeviceAddress(n.DeviceAddress)));
                // If a value for the same filter arrives again, it replaces the earlier one.
                if (false == recievedValues_.ContainsKey(filter))
                {
                    recievedValues_.Add(filter, e.Values[Position]);
                }
                else
                {
                    recievedValues_[filter] = e.Values[Position];
                }
                
                currentAddress.ToNext(DeviceValueTypes.Long);
            }
        }

        /// <summary>
        /// エラーが発生している場合はスローします。
        /// </summary>
        private void ThrowExceptionIfConnectionErrorOccured()
        {
            if (null != exception_)
            {
                var error = new ServiceException(exception_, exception_.MessageKey, exception_.MessageArgs);
                // Clearing the stored error before throwing means the same error is reported only
                // once.
                exception_ = null;
                throw error;
            }
        }

        public Dictionary<NotchFilter, int> Recieve()
        {
            Start();
            // Start and WaitForStop make this call synchronous, so the returned dictionary is
            // filled once it returns.
            WaitForStop();

            ThrowExceptionIfConnectionErrorOccured();
            // The task's own dictionary is returned, not a copy.
            return recievedValues_;
        }
    }
}

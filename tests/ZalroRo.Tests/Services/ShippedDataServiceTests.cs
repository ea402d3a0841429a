using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalroRo.Application.Data;
using ZalroRo.Application.Windows;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency.Response;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.Frequency;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Tests.ServiceFactory;
using Settings = ZalroRo.DataEditingSoftware.WindowSettings.Frequency;

namespace ZalroRo.Tests.Services
{
    /// <summary>
    /// The parameter and notch filter jobs through the factory's services, on the shipped STD and
    /// window settings, after the program's start (<see cref="ShippedApp"/>).
    /// </summary>
    [Collection("CurrentDirectory")]
    public class ShippedDataServiceTests
    {
        private static T Get<T>(ConnectingDevice connection) where T : IService => ZalroRo.Service.ServiceFactory.Instance.GetService<T>(connection);

        [Fact]
        public void ParametersSentAreReadBackEachWithItsOwnValue()
        {
            ShippedApp.Run(SendAndReadParameters);
        }

        private static void SendAndReadParameters()
        {
            ConnectingDevice connection = ShippedApp.Connect();
            var unit = Get<IProvideUnitService>(connection);
            // One long range per parameter, at the device number the STD file gives it, as the
            // parameter screen sends and reads them.
            string[] devices = new[] { "P000", "P001" }.Select(
                no => ZalroRo.Service.ServiceFactory.Instance.DeviceConnectService.GetDeviceParameter<int>("VPH", "HA", "DISC", no).DeviceNo).ToArray();
            List<MemoryRange> Ranges() => devices.Select(d => new MemoryRange(new DeviceAddress(d), DeviceValueTypes.Long)).ToList();

            var send = Get<ISendParameterService>(connection).CreateTask(0, 0, devices.Length, unit.CreateUnitMemory(), Ranges());
            send.SetSendParameter(new List<int> { 19999, 2 });
            send.Start();
            send.WaitForStop();

            var received = new Dictionary<string, int>();
            var read = Get<IReadParameterService>(connection).CreateTask(0, 0, devices.Length, unit.CreateUnitMemory(), Ranges());
            read.LongStatusRecieved += (s, e) =>
            {
                for (int i = 0; i < e.statusList.Count; i++) received.Add(e.addressList[i].Address, e.statusList[i]);
            };
            read.Start();
            read.WaitForStop();

            Assert.Equal(19999, received[devices[0]]);
            Assert.Equal(2, received[devices[1]]);
            ShippedApp.Disconnect(connection);
        }

        [Fact]
        public void NotchFilterSetFromTheCursorsIsReadBack()
        {
            ShippedApp.Run(SetNotchFilter);
        }

        private static void SetNotchFilter()
        {
            ConnectingDevice connection = ShippedApp.Connect();
            var service = Get<IMeasureFrequencyService>(connection);
            // The frequency response screen's notch filter settings, made into the service's filter as
            // the notch filter panel does.
            Settings.NotchFilters settings = FrequencyResponseReader.LoadSettingsFile(Path.Combine(
                GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion()),
                ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, "VPH", ResourceUtility.FUNCTION_ALL,
                    ResourceUtility.FileType.GUI_FrequencyResponse, ResourceUtility.MOTORCLS_ALL, "", true))).NotchFilters;
            Settings.NotchFilter config = settings.NotchFilterList[0];
            NotchFilterParameter Model(Settings.NotchFilterParameter p) =>
                new NotchFilterParameter { StartDigit = p.StartDigit, EndDigit = p.EndDigit, MinValue = p.MinValue, MaxValue = p.MaxValue, Value = p.InitValue };
            var filter = new NotchFilter
            {
                DeviceAddress = config.DeviceAddress,
                CentralFrequency = Model(config.CentralFrequency),
                BandwidthRatio = Model(config.BandwidthRatio),
                Depth = Model(config.Depth),
            };

            // Cursors A and B at 400 and 900 Hz.
            NotchFilterCalculateResult result = service.CalculateNotchFilter(new NotchFilterCalculateParameter
            {
                InitBandwidthRatio = settings.BandwidthRatio.InitValue, MaxBandWidthRatio = config.BandwidthRatio.MaxValue, FrequencyA = 400, FrequencyB = 900,
            });
            var sent = new NotchFilter(filter);
            sent.CentralFrequency.Value = result.CentralFrequency;
            sent.BandwidthRatio.Value = result.BandwidthRatio;
            service.SendNotchFilter(sent);

            var filters = new List<NotchFilter> { filter };
            service.RecieveNotchFilter(ref filters);
            Assert.Equal(new[] { 600, 83, 0 }, new[] { filter.CentralFrequency.Value, filter.BandwidthRatio.Value, filter.Depth.Value });
            ShippedApp.Disconnect(connection);
        }
    }
}

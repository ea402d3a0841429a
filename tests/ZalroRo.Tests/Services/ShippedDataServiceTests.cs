using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalroRo.Application.Data;
using ZalroRo.Application.Windows;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency.Response;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency.Spectrum;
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
            // The frequency response and spectrum screens' notch filter settings, made into the service's
            // filters as the notch filter panel does: its four fixed rows, each filled from its own entry.
            string File(ResourceUtility.FileType type) => Path.Combine(
                GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion()),
                ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, "VPH", ResourceUtility.FUNCTION_ALL, type, ResourceUtility.MOTORCLS_ALL, "", true));
            NotchFilterParameter Model(Settings.NotchFilterParameter p) =>
                new NotchFilterParameter { StartDigit = p.StartDigit, EndDigit = p.EndDigit, MinValue = p.MinValue, MaxValue = p.MaxValue, Value = p.InitValue };
            foreach (Settings.NotchFilters settings in new[] {
                FrequencyResponseReader.LoadSettingsFile(File(ResourceUtility.FileType.GUI_FrequencyResponse)).NotchFilters,
                FrequencySpectrumReader.LoadSettingsFile(File(ResourceUtility.FileType.GUI_FrequencySpectrum)).NotchFilterList })
            {
                Assert.Equal(4, settings.NotchFilterList.Count);
                // Every filter's depth, the fixed ones' and each gain's, names the device word and bit that Send
                // reads before it sends a nonzero depth.
                Assert.All(settings.NotchFilterList.Concat(settings.GainList.Select(g => g.NotchFilter)), config =>
                {
                    var flag = config.Depth.SupportFlag;
                    Assert.True(flag != null && flag.DeviceDataSizeValueSpecified && flag.BitSpecified && new DeviceAddress(flag.DeviceAddress).DeviceNo > 0, config.ParameterNo);
                });
                List<NotchFilter> filters = settings.NotchFilterList.Concat(new[] { settings.GainList[0].NotchFilter }).Select(config => new NotchFilter
                {
                    DeviceAddress = config.DeviceAddress,
                    CentralFrequency = Model(config.CentralFrequency),
                    BandwidthRatio = Model(config.BandwidthRatio),
                    Depth = Model(config.Depth),
                }).ToList();

                // Each filter set from its cursors A and B, then all read back at once as the panel reads
                // them: its notch filters and the selected gain's. Each filter gets its own value back
                // only from its own address and digit positions.
                double[][] cursors = { new double[] { 400, 900 }, new double[] { 2000, 3000 }, new double[] { 1000, 1000 }, new double[] { 500, 800 }, new double[] { 3000, 4000 } };
                for (int i = 0; i < filters.Count; i++)
                {
                    NotchFilterCalculateResult result = service.CalculateNotchFilter(new NotchFilterCalculateParameter
                    {
                        InitBandwidthRatio = settings.BandwidthRatio.InitValue, MaxBandWidthRatio = filters[i].BandwidthRatio.MaxValue,
                        FrequencyA = cursors[i][0], FrequencyB = cursors[i][1],
                    });
                    var sent = new NotchFilter(filters[i]);
                    sent.CentralFrequency.Value = result.CentralFrequency;
                    sent.BandwidthRatio.Value = result.BandwidthRatio;
                    service.SendNotchFilter(sent);
                }

                var receive = Task.Run(() => service.RecieveNotchFilter(ref filters));
                Assert.True(receive.Wait(10000), "The notch filters were not read back.");
                Assert.Equal(new[] { 600, 83, 0, 2449, 40, 0, 1000, 0, 0, 632, 47, 0, 3464, 28, 0 },
                    filters.SelectMany(f => new[] { f.CentralFrequency.Value, f.BandwidthRatio.Value, f.Depth.Value }));
            }
            ShippedApp.Disconnect(connection);
        }
    }
}

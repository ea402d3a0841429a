using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Xunit;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.MainToolBarFile;
using ZalroRo.Application.Windows;
using ZalroRo.DataEditingSoftware.ViewModels.SelectDevice;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.UnitSystem;
using DeviceAddress = ZalroRo.DeviceValue.DeviceAddress;
using RestartStatus = ZalroRo.Service.RestartStatus;

namespace ZalroRo.Tests.ServiceFactory
{
    /// <summary>
    /// The device connect service of the factory the program's start initializes, on the shipped model
    /// files and the simulated driver behind the USB host stand-in.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class VphServiceFactoryTests
    {
        private static IDeviceConnectService Service => ZalroRo.Service.ServiceFactory.Instance.DeviceConnectService;

        [Fact]
        public void DriverAndMotorAreIdentifiedFromWhatTheDriverHolds()
        {
            ShippedApp.Run(Identify);
        }

        private static void Identify()
        {
            // The driver holds the shipped HA 0.75 kW driver with its LINER motor, each value at the
            // number the code reads it from: the model words on R14000-R14400 and the SJ number at D420,
            // all longs; parameter Pn is the long at R(5000 + 2n).
            var usb = new ZalroRo.Usb.Usb();
            usb.Open();
            usb.WriteLongData("R14000", 750);
            usb.WriteLongData("R14002", 200);
            usb.WriteLongData("R14004", 12);
            usb.WriteLongData("R14400", 2);
            usb.WriteLongData("D420", 1002);
            usb.WriteLongData("R5000", 2);
            usb.WriteLongData("R5002", 2);
            usb.WriteLongData("R5004", 1);
            usb.WriteLongData("R5122", 20);
            usb.WriteLongData("R5132", 1);

            DeviceMotorSetting setting = Service.ReadDeviceMotorSetting(0);
            DeviceSelection selection = Service.SelectDevice(setting, false);

            Assert.False(setting.IsDataError);
            Assert.Equal(SelectDeviceResult.Success, selection.Result);
            Assert.Equal("VPH-HA0075", selection.SelectedDriver.DriverKey);
            Assert.Equal(750, selection.SelectedDriverOutputCapacity.OutputCapacity);
            Assert.Equal("AC", selection.SelectedDriverMainPower.MainPowerKey);
            Assert.Equal("LINER-01", selection.SelectedMotorModel.MotorKey);
            Assert.Equal("ENC-SCALE", selection.SelectedEncoderType.Key);
            Assert.Equal(20, selection.SelectedEncoderResolution.EncoderResolution);
            Assert.Equal(1, selection.SelectedEncoderInputDirection.Direction);
            Assert.Equal(1, selection.SelectedPoleSensor.Type);
            // Decide takes the last character of the driver type as the controller suffix.
            Assert.NotEmpty(selection.SelectedDriver.DriverType);

            // Go Back: the selection as SaveUserConfig stores it, at the ConnectingMotorValues indexes
            // where LoadUserConfig puts it, selects the same driver and motor.
            List<string> saved = SavedSelection(selection.SelectedDriverMainPower, selection.SelectedMotorModel, selection.SelectedEncoderType,
                selection.SelectedEncoderResolution.EncoderResolution, selection.SelectedEncoderInputDirection.Direction.ToString(), selection.SelectedPoleSensor.Type.ToString());
            DeviceSelection restored = Service.SelectDevice(saved, false);
            Assert.Equal(SelectDeviceResult.Success, restored.Result);
            Assert.Equal("VPH-HA0075", restored.SelectedDriver.DriverKey);
            Assert.Equal("LINER-01", restored.SelectedMotorModel.MotorKey);

            // Every motor model the selection lists carries both rotor inertias (RotorInertiaF/L), which
            // the auto adjustment, the auto frequency response and the wizard average.
            var models = selection.MotorProductClassificationList.SelectMany(c => c.EnumMotorSeries()).SelectMany(s => s.EnumMotorModel()).ToList();
            Assert.Equal(new[] { "DISC-01", "LINER-01" }, models.Select(m => m.MotorKey).OrderBy(k => k));
            Assert.All(models, m => Assert.True(double.Parse(m.RotorInertiaF) > 0 && double.Parse(m.RotorInertiaL) > 0, m.MotorKey));

            // The connection hands out the services the factory maps, then releases them.
            ConnectingDevice connection = Service.ConnectDevice(0, setting);
            Assert.IsType<ZalroRo.Service.UnitSystem.Implementation.ProvideUnitService>(
                ZalroRo.Service.ServiceFactory.Instance.GetService<IProvideUnitService>(connection));
            ShippedApp.Disconnect(connection);
        }

        [Fact]
        public void DriverCapacityReadsTheSameUnderACommaDecimalCulture()
        {
            // The shipped device file writes the capacity with a dot ("0.75"); a machine whose culture
            // uses a comma still reads it as 0.75 kW, the 750 the driver reports at R14000.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                using (var reader = new StreamReader(Path.Combine(ShippedApp.DataDir, "Resources", "CommonData", "settings.xxdvi")))
                {
                    var config = (ZalroRo.Service.Vph.DeviceConnection.ServoDriverConfig)new XmlSerializer(typeof(ZalroRo.Service.Vph.DeviceConnection.ServoDriverConfig)).Deserialize(reader);
                    Assert.Equal(750, config.Drivers.Single().Capacity);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DecideOnAFreshDriverSetsUpTheShippedMotor()
        {
            ShippedApp.Run(SetUp);
        }

        private static void SetUp()
        {
            // The driver as it starts reports the shipped driver and motor SJ number, but motor number 0: the
            // selection's driver check (CheckDriverCompatibility) passes and its motor check
            // (CheckMotorCompatibility) asks to set the motor up.
            DeviceMotorSetting setting = Service.ReadDeviceMotorSetting(0);
            DeviceSelection selection = Service.SelectDevice(setting, false);
            IDriver driver = selection.SelectedDriver;
            IMotorProductClassification classification = selection.MotorProductClassificationList.Single(c => c.EnumMotorSeries().SelectMany(s => s.EnumMotorModel()).Any(m => m.MotorKey == "DISC-01"));
            IMotorModel motor = classification.EnumMotorSeries().SelectMany(s => s.EnumMotorModel()).Single(m => m.MotorKey == "DISC-01");
            IEncoderType encoder = motor.EnumEncoderType().Single();
            Assert.False(setting.IsDeviceAccessPermitMode);
            Assert.Equal(new[] { driver.InputPowerType, driver.InputPowerValue, driver.MainPowerType, driver.Capacity },
                new[] { setting.InputPowerType, setting.InputVoltage, setting.MainPowerType, setting.DeviceCapacity });
            Assert.True(motor.ContainsSjNo(setting.SjNo));
            Assert.Equal(0, setting.MotorNo);

            // Yes writes the motor and its encoder as WriteMotorParameters does (hidden fields -1, the input
            // direction box's first choice, the default pole sensor) and restarts the driver (RestartDevice).
            string[] keys = { selection.SelectedDriverSeries.DriverSeriesKey, selection.SelectedDriverFunction.DriverFunctionKey, classification.MotorClassificationKey };
            Service.EnumPoleSensor(keys[0], keys[1], keys[2], motor.MotorKey, encoder.Key, out IPoleSensor sensor);
            Service.WriteDeviceMotorSetting(0, new DeviceMotorSetting
            {
                MotorNo = motor.MotorNo, EncoderNo = encoder.Type, EncoderResolution = motor.EnumEncoderResolution(encoder, out _).First().EncoderResolution,
                ScaleResolution = -1, ScalePitch = -1, PulsePerScalePitch = -1, ScaleSetRadius = -1, MagneticPoleSensorOffset = -1,
                EncoderInputDirection = encoder.IsInputDirectionVisible ? Service.EnumEncoderInputDirection(keys[0], keys[1], keys[2], null).First().Direction : -1,
                MagneticPoleSensorType = sensor?.Type ?? -1,
            });
            var usb = new ZalroRo.Usb.Usb();
            usb.WriteWordData("D900", -1);
            usb.WriteWordData("D900", -2);

            DeviceMotorSetting after = Service.ReadDeviceMotorSetting(0);
            Assert.Equal(new[] { setting.DeviceCapacity, setting.InputVoltage, setting.PowerType, setting.DeviceMotorId, motor.MotorNo, encoder.Type },
                new[] { after.DeviceCapacity, after.InputVoltage, after.PowerType, after.DeviceMotorId, after.MotorNo, after.EncoderNo });
            Assert.Equal(setting.SjNo, after.SjNo);
            Assert.Equal(motor.MotorNo, usb.ReadLongData("R0"));

            // Read from device then finds the motor it has just set up, its input direction selected.
            DeviceSelection reread = Service.SelectDevice(after, false);
            Assert.Equal(SelectDeviceResult.Success, reread.Result);
            Assert.Equal("DISC-01", reread.SelectedMotorModel.MotorKey);
            Assert.Equal(0, reread.SelectedEncoderInputDirection.Direction);
        }

        [Fact]
        public void SoftTypeSelectionWithoutAPoleSensorTakesTheDefaultSensor()
        {
            ShippedApp.Run(SoftTypeDefaultSensor);
        }

        private static void SoftTypeDefaultSensor()
        {
            // A dropped parameter file may leave the pole sensor out: the selection then takes the P068
            // default (0, None) among the shipped DISC motor's sensors, as it takes P066 for a missing direction.
            IDriverMainPower power = Service.SelectDevice(Service.ReadDeviceMotorSetting(0), false).SelectedDriverMainPower;
            IMotorModel motor = power.EnumMotorProductClassification().SelectMany(c => c.EnumMotorSeries()).SelectMany(s => s.EnumMotorModel()).Single(m => m.MotorKey == "DISC-01");
            IEncoderType encoder = motor.EnumEncoderType().Single();
            List<string> settings = SavedSelection(power, motor, encoder, motor.EnumEncoderResolution(encoder, out _).First().EncoderResolution, null, string.Empty);

            DeviceSelection selection = Service.SelectDevice(settings, false);
            Assert.Equal(SelectDeviceResult.Success, selection.Result);
            Assert.Equal(0, selection.SelectedPoleSensor.Type);
        }

        // The selection as SaveUserConfig stores it, at the ConnectingMotorValues indexes where LoadUserConfig puts it.
        private static List<string> SavedSelection(IDriverMainPower power, IMotorModel motor, IEncoderType encoder, int resolution, string direction, string poleSensor)
        {
            var saved = new string[(int)ConnectingMotorValues.ValuesMaxCount];
            saved[(int)ConnectingMotorValues.DriverSeries] = power.DriverSeriesKey;
            saved[(int)ConnectingMotorValues.DriverSubSeries] = power.DriverSubSeriesKey;
            saved[(int)ConnectingMotorValues.DriverFunction] = power.DriverFunctionKey;
            saved[(int)ConnectingMotorValues.EncoderType] = string.Empty;
            saved[(int)ConnectingMotorValues.DriverOutputCapacity] = power.OutputCapacityCaption;
            saved[(int)ConnectingMotorValues.DriverPowerInputVoltage] = power.InputPowerCaption;
            saved[(int)ConnectingMotorValues.MainPowerType] = power.MainPowerKey;
            saved[(int)ConnectingMotorValues.MotorNo] = motor.MotorNo.ToString();
            saved[(int)ConnectingMotorValues.MotorClassification] = motor.MotorClassificationKey;
            saved[(int)ConnectingMotorValues.MotorSJNo] = motor.SjNo;
            saved[(int)ConnectingMotorValues.MotorEncoder] = encoder.Type.ToString();
            saved[(int)ConnectingMotorValues.EncoderResolution] = resolution.ToString();
            saved[(int)ConnectingMotorValues.EncoderInputDirection] = direction;
            saved[(int)ConnectingMotorValues.PoleSensor] = poleSensor;
            return saved.ToList();
        }

        [Fact]
        public void RestartEndsInSuccessAndModeSwitchWritesItsValue()
        {
            ShippedApp.Run(Restart);
        }

        private static void Restart()
        {
            // The conditions as the device/motor selection builds them from the shipped main tool bar
            // settings (default.xxmtb beside the program, a copy of settings.xxmtb): the restart
            // command on D0900, the mode switch on D0960, both checked on the restart check flag.
            var toolBar = FileBase.Load<MainToolBarWindowData>(Path.Combine(
                GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion()),
                ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, "VPH", "HA", ResourceUtility.FileType.GUI_MainToolBar, ResourceUtility.MOTORCLS_ALL, string.Empty)));
            RestartCheckFlag flag = toolBar.RestartCheckFlag;
            var check = new RestartCheckCondition
            {
                Address = new DeviceAddress(flag.Address), DataType = (DeviceValueTypes)(int)flag.Size,
                PreviousRestartValue = flag.PreviousRestartValue, RestartSuccessValue = flag.RestartSuccessValue, Interval = flag.CheckIntervel,
            };
            Service.RestartCondition = new RestartCondition { Address = new DeviceAddress("D0900"), DataType = DeviceValueTypes.Word, CheckCondition = check };
            Service.SwitchFunctionModeCondition = new RestartCondition { Address = new DeviceAddress("D0960"), DataType = DeviceValueTypes.Long, CheckCondition = check };
            ConnectingDevice connection = ShippedApp.Connect();

            Service.Restart(connection);
            RestartStatus status = RestartStatus.Restarting;
            for (int i = 0; i < 500 && (status = Service.ConfirmRestartStatus(connection)) == RestartStatus.Restarting; i++) Thread.Sleep(10);
            Assert.Equal(RestartStatus.Success, status);
            Assert.Equal(RestartStatus.Normal, Service.ConfirmRestartStatus(connection));

            var usb = new ZalroRo.Usb.Usb();
            Service.SwitchToMaintenanceMode(connection);
            Assert.Equal(5, usb.ReadLongData("D960"));
            Service.SwitchToCommunicationMode(connection);
            Assert.Equal(4, usb.ReadLongData("D960"));
            ShippedApp.Disconnect(connection);
        }
    }
}

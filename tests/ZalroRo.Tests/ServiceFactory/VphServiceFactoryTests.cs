using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Service.Vph;

namespace ZalroRo.Tests.ServiceFactory
{
    /// <summary>
    /// The start as the main program does it: VphServiceFactory.Initialize with a resource manager
    /// that names the model data files, then every job through the factory's connect service on the
    /// simulated driver behind the USB host stand-in (the 039 Usb object is one per process).
    /// </summary>
    [Collection("Device")]
    public class VphServiceFactoryTests : IDisposable
    {
        private class ResourceManager : IResourceManager
        {
            public string Dir;
            public string DeviceXmlPath => Path.Combine(Dir, "devices.xml");
            public string MotorXmlPath => Path.Combine(Dir, "motors.xml");
            public string Encoder1XmlPath => Path.Combine(Dir, "encoder1.xml");
            public string Encoder2XmlPath => Path.Combine(Dir, "encoder2.xml");
            public string MagneticPoleSensorXmlPath => Path.Combine(Dir, "pole.xml");
            public string DeviceAddressXmlPath => Path.Combine(Dir, "address.xml");
            public string SelectDeviceVisibilityPath => Path.Combine(Dir, "visibility.xml");
            public string SelectDeviceWindowSettingPath => Path.Combine(Dir, "window.xml");
            public string ImageDir => Dir;
            public DeviceParameter<T> GetDeviceParameter<T>(string paramNo, string series, string classfication, string function, T defaultValue = default(T))
                => new DeviceParameter<T> { ParameterNo = paramNo, Value = defaultValue };
            public IList<DeviceParameter<T>> GetDeviceParameters<T>(string paramNo, string series, string classfication, string function, T defaultValue = default(T))
                => new List<DeviceParameter<T>>();
            public string TranslateString(string src) => src;
        }

        private static readonly string[] Addresses =
        {
            "DeviceCapacity:R100", "InputVoltage:R102", "PowerType:R104", "DeviceMotorId:R106", "SjNumber:R108",
            "MotorType:D110", "EncoderType:D111", "EncoderResolution:D112", "ScaleResolution:D113", "ScalePitch:D114",
            "ScalePitchPerPulse:D115", "ScaleSetRadius:D116", "EncoderInputDirection:D117", "MotorMaxSpeed:D118",
            "MagneticPoleSensorType:D119", "MagneticPoleSensorOffset:D120",
        };

        private readonly string dir_ = Path.Combine(Path.GetTempPath(), "vph-factory-" + Guid.NewGuid().ToString("N"));
        private readonly IDeviceConnectService service_;
        private readonly ZalroRo.Usb.Usb usb_ = new ZalroRo.Usb.Usb();

        public VphServiceFactoryTests()
        {
            Directory.CreateDirectory(dir_);
            // Two drivers of one series that differ in capacity; both carry a motor with the SJ number
            // the device holds, so only the capacity read from the device tells them apart.
            File.WriteAllText(Path.Combine(dir_, "devices.xml"), "<settings><devices>" +
                Driver("DRV1", "0.75") + Driver("DRV2", "1.5") + "</devices></settings>");
            File.WriteAllText(Path.Combine(dir_, "motors.xml"), "<settings><motors>" +
                Motor("DRV2", "MOT2") + Motor("DRV1", "MOT1") + "</motors></settings>");
            File.WriteAllText(Path.Combine(dir_, "encoder1.xml"), "<motor_keys>" +
                "<motor_encoder Mot-Key='MOT1' Enc-Key='ENC1' Pole-Key='PS1' P061='17'/>" +
                "<motor_encoder Mot-Key='MOT1' Enc-Key='ENC1' Pole-Key='PS1' P061='20'/></motor_keys>");
            File.WriteAllText(Path.Combine(dir_, "encoder2.xml"), "<enc_keys><enc-key Enc-Key='ENC1' P001='2' P060='2'/></enc_keys>");
            File.WriteAllText(Path.Combine(dir_, "pole.xml"), "<pole_keys><pole_key Pole-Key='PS1' P068='1'/></pole_keys>");
            var parameters = "";
            foreach (var a in Addresses)
            {
                var p = a.Split(':');
                parameters += string.Format("<parameter name='{0}' device_no='{1}' device_type='{2}' min_value='-100000' max_value='100000'/>",
                    p[0], p[1], p[1][0] == 'R' ? "Long" : "Word");
            }
            File.WriteAllText(Path.Combine(dir_, "address.xml"), "<settings><parameters>" + parameters + "</parameters></settings>");

            VphServiceFactory.Initialize(new VphServiceInitInfo { ImageDir = dir_, ResourceManager = new ResourceManager { Dir = dir_ } });
            service_ = VphServiceFactory.Instance.DeviceConnectService;

            // What the servo driver holds: 750 W, 200 V, input type 1 / main power 2, the motor.
            usb_.Open();
            usb_.WriteLongData("R100", 750);
            usb_.WriteLongData("R102", 200);
            usb_.WriteLongData("R104", 12);
            usb_.WriteLongData("R106", 7);
            usb_.WriteLongData("R108", 12345);
            usb_.WriteWordData("D110", 3);
            usb_.WriteWordData("D111", 2);
            usb_.WriteWordData("D112", 20);
            usb_.WriteWordData("D119", 1);
        }

        private static string Driver(string key, string capacity) =>
            $"<device Dev-Key='{key}' series_en='SERIES_A' sub_series_en='SUB_A' function_en='FUNC_A' controler='1' " +
            $"input_power_value='1' input_v_value='200' input_v_caption='200V' capacity='{capacity}' power_type_value='2' power_type_en='MAIN_A'/>";

        private static string Motor(string driverKey, string motorKey) =>
            $"<motor Dev-Key='{driverKey}' Mot-Key='{motorKey}' motor_no='3' classification_en='CLS_A' sj_no='12345' " +
            "device_and_motor_id='7' series='MS_A' type='MT_A' soft_type='VPH-FA2075A-S-N'/>";

        public void Dispose()
        {
            Directory.Delete(dir_, true);
        }

        [Fact]
        public void ConnectIdentifiesDriverMotorAndEncoders()
        {
            DeviceMotorSetting setting = service_.ReadDeviceMotorSetting(0);
            DeviceSelection selection = service_.SelectDevice(setting, false);

            Assert.Equal(SelectDeviceResult.Success, selection.Result);
            Assert.Equal("DRV1", selection.SelectedDriver.DriverKey);
            Assert.Equal("SERIES_A", selection.SelectedDriverSeries.DriverSeriesKey);
            Assert.Equal("SUB_A", selection.SelectedDriverSubSeries.DriverSubSeriesKey);
            Assert.Equal(750, selection.SelectedDriverOutputCapacity.OutputCapacity);
            Assert.Equal("MAIN_A", selection.SelectedDriverMainPower.MainPowerKey);
            Assert.Equal("MOT1", selection.SelectedMotorModel.MotorKey);
            Assert.Equal("ENC1", selection.SelectedEncoderType.Key);
            Assert.Equal(20, selection.SelectedEncoderResolution.EncoderResolution);
            Assert.Equal(1, selection.SelectedPoleSensor.Type);

            // The connection hands out the services the factory maps, then releases them.
            ConnectingDevice connection = service_.ConnectDevice(0, setting);
            Assert.IsType<ZalroRo.Service.UnitSystem.Implementation.ProvideUnitService>(
                VphServiceFactory.Instance.GetService<IProvideUnitService>(connection));
            VphServiceFactory.Instance.UnInitialize(connection);
            service_.DisconnectDevice(connection);
        }

        [Fact]
        public void RestartAndModeSwitchWriteTheirValuesAndRestartIsChecked()
        {
            var check = new RestartCheckCondition { Address = new DeviceAddress("D902"), DataType = DeviceValueTypes.Word, PreviousRestartValue = 1, RestartSuccessValue = 0, Interval = 10 };
            service_.RestartCondition = new RestartCondition { Address = new DeviceAddress("D900"), DataType = DeviceValueTypes.Word, CheckCondition = check };
            service_.SwitchFunctionModeCondition = new RestartCondition { Address = new DeviceAddress("D960"), DataType = DeviceValueTypes.Long, CheckCondition = check };
            ConnectingDevice connection = service_.ConnectDevice(0, service_.ReadDeviceMotorSetting(0));

            service_.Restart(connection);
            Assert.Equal(-2, usb_.ReadWordData("D900"));
            // The simulated driver does not restart, so the flag stays at its pre-restart value.
            RestartStatus status = RestartStatus.Restarting;
            for (int i = 0; i < 500 && (status = service_.ConfirmRestartStatus(connection)) == RestartStatus.Restarting; i++) Thread.Sleep(10);
            Assert.Equal(RestartStatus.Failed, status);
            Assert.Equal(RestartStatus.Normal, service_.ConfirmRestartStatus(connection));

            service_.SwitchToMaintenanceMode(connection);
            Assert.Equal(5, usb_.ReadLongData("D960"));
            service_.SwitchToCommunicationMode(connection);
            Assert.Equal(4, usb_.ReadLongData("D960"));

            VphServiceFactory.Instance.GetService<IProvideUnitService>(connection);
            VphServiceFactory.Instance.UnInitialize(connection);
            service_.DisconnectDevice(connection);
        }
    }
}

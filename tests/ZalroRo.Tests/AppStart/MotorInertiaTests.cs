using System.Linq;
using Xunit;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Tests.ServiceFactory;

namespace ZalroRo.Tests.AppStart
{
    /// <summary>
    /// The rotor inertia of the shipped motors as the device/motor selection (048
    /// SelectDeviceMotorViewModel) takes it from the device connect service into RotorInertiaF/L,
    /// where the auto adjustment, the auto frequency response and the wizard average them.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class MotorInertiaTests
    {
        [Fact]
        public void EveryMotorTheSelectionOffersCarriesBothRotorInertiasAboveZero()
        {
            ShippedApp.Run(Select);
        }

        private static void Select()
        {
            // The driver holds the shipped HA 0.75 kW driver with its LINER motor (as in VphServiceFactoryTests).
            var usb = new ZalroRo.Usb.Usb();
            usb.Open();
            usb.WriteLongData("R14000", 750);
            usb.WriteLongData("R14002", 200);
            usb.WriteLongData("R14004", 12);
            usb.WriteLongData("R14400", 2);
            usb.WriteLongData("D420", 10002);
            usb.WriteLongData("R5000", 2);
            usb.WriteLongData("R5002", 2);
            usb.WriteLongData("R5004", 1);
            usb.WriteLongData("R5122", 20);
            usb.WriteLongData("R5132", 1);

            IDeviceConnectService service = ZalroRo.Service.ServiceFactory.Instance.DeviceConnectService;
            DeviceSelection selection = service.SelectDevice(service.ReadDeviceMotorSetting(0), false);

            // Every motor model the selection lists under its motor classifications and series.
            var models = selection.MotorProductClassificationList.SelectMany(c => c.EnumMotorSeries()).SelectMany(s => s.EnumMotorModel()).ToList();
            Assert.Equal(new[] { "DISC-01", "LINER-01" }, models.Select(m => m.MotorKey).OrderBy(k => k));
            Assert.All(models, m => Assert.True(double.Parse(m.RotorInertiaF) > 0 && double.Parse(m.RotorInertiaL) > 0, m.MotorKey));
        }
    }
}

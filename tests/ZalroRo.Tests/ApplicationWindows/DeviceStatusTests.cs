/*
 * Tests pin down how device values turn into display text and back: DeviceStatus formats a raw
 * status value by an item's format and conversion settings, GetAlarmNo formats alarm numbers, and
 * the view model's DeviceValue divides typed input by its resolution into an integer device value.
 */
using Xunit;
using ZalroRo.Application.Windows.Device;
using ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay;
using InputValue = ZalroRo.DataEditingSoftware.ViewModels.DeviceValue;

namespace ZalroRo.Tests.ApplicationWindows
{
    public class DeviceStatusTests
    {
        [Fact]
        public void StatusValueIsShownInTheItemsFormat()
        {
            // format_value 0 decimal, 3 unsigned (hex), 5 signed (code execution, shown as decimal); convert_type 1 keeps the last digit
            Assert.Equal("150.0", DeviceStatus.ConvertToData(0.1, new Item { FormatValue = 0 }, 1500));
            // -1 read as an unsigned 32-bit value is 4294967295.
            Assert.Equal("4294967295", DeviceStatus.ConvertToData(1, new Item { FormatValue = 3 }, -1));
            Assert.Equal("-1.5", DeviceStatus.ConvertToData(0.1, new Item { FormatValue = 5 }, -15));
            Assert.Equal("7", DeviceStatus.ConvertToData(1, new Item { FormatValue = 0, ConvertTypeValue = 1 }, 1237));
        }

        [Fact]
        public void AlarmNumberInHexStyleGetsADotBeforeTheLastDigit()
        {
            Assert.Equal("01.2", DeviceStatus.GetAlarmNo("12", 1));
            Assert.Equal("123.4", DeviceStatus.GetAlarmNo("4660", 1));
            Assert.Equal("12", DeviceStatus.GetAlarmNo("12", 0));
            Assert.Equal("x1", DeviceStatus.GetAlarmNo("x1", 1));
        }

        [Fact]
        public void InputIsDividedByAResolutionThatIsNoPowerOfTen()
        {
            // 0.15 / 0.1 as doubles comes out just under 1.5, and 12.34 / 0.01 just under 1234, so
            // the expected 2 and 1234 rule out plain truncation of the double quotient.
            Assert.Equal(7, InputValue.ConvertToDeviceValue(3.5, 0.5));
            Assert.Equal(2, InputValue.ConvertToDeviceValue(0.15, 0.1));
            Assert.Equal(1234, InputValue.ConvertToDeviceValue(12.34, 0.01));
            var value = new InputValue(0, 0.5, 0, 100);
            value.Update("3.5");
            Assert.Equal(7, value.Value);
        }
    }
}

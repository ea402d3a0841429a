/*
 * Exercises the USB layer end to end. Word, long, bit and program-command data written through the
 * device API are read back unchanged, and malformed device codes are refused. Reading from a
 * closed device raises a UsbException that carries a pipe error and a message code. Each test that
 * opens the device suspends it when it ends.
 */
using ZalroRo.Common.Usb;
using Xunit;
using CoreUsb = ZalroRo.Application.Usb.Usb;

namespace ZalroRo.Tests.DeviceAccess
{
    // Through 059 Usb / 039 Usb -> 046 UsbDevice -> 047 UsbCli -> the USB host stand-in. The 039
    // Usb object is one per process, so the tests that open it share one collection.
    [Collection("Device")]
    public class UsbStackTests
    {
        [Fact]
        public void DataWrittenByDeviceCodeIsReadBack()
        {
            var usb = new ZalroRo.Usb.Usb();
            usb.Open();
            Assert.True(usb.IsOpen);
            // -2 checks that the sign survives the word round trip, and 0x12345678 puts distinct
            // bytes in every position of the long.
            usb.WriteWordData("D100", (short)-2);
            usb.WriteLongData("R14000", 0x12345678);
            Assert.Equal((short)-2, usb.ReadWordData("D100"));
            Assert.Equal(0x12345678, usb.ReadLongData("R14000"));

            // The typed bit calls below take the device type and number that SplitDeviceCode
            // returns, not the address string.
            Assert.True(CoreUsb.SplitDeviceCode("X1A", out var type, out var no));
            // Nine values with an uneven pattern make a shifted or truncated readback show up in
            // the comparison.
            var bits = new[] { true, false, true, true, false, false, false, false, true };
            var read = new bool[bits.Length];
            CoreUsb.GetUsbObjet().WriteBitData(type, no, bits.Length, bits);
            CoreUsb.GetUsbObjet().ReadBitData(type, no, bits.Length, read);
            Assert.Equal(bits, read);
            usb.Suspend();
        }

        [Fact]
        public void ProgramCommandWrittenToTheDeviceIsReadBack()
        {
            var usb = new ZalroRo.Usb.Usb();
            usb.Open();
            var cmd = new CoreUsb.ProgramCommand { Code = 0x12 };
            // FlagDT[2] = 4 is the value that comes back as Flags 0x04 after the round trip.
            cmd.FlagDT[2] = 4;
            cmd.ValDT[0] = 1000;
            cmd.ValDT[3] = 7;
            cmd.ValDT[4] = -5;
            // The write and the read use the same address 7000, so the command read back is the
            // one written here.
            Assert.True(CoreUsb.GetUsbObjet().writeProgramCode(new System.Collections.Generic.List<CoreUsb.ProgramCommand> { cmd }, 7000));

            var read = CoreUsb.GetUsbObjet().readProgramCode(7000)[0];
            Assert.Equal(0x12, read.Code);
            Assert.Equal(0x04, read.Flags);
            Assert.Equal(new[] { 1000, 7, -5 }, new[] { read.ValDT[0], read.ValDT[3], read.ValDT[4] });
            usb.Suspend();
        }

        [Fact]
        public void InvalidDeviceCodeIsRefused()
        {
            // Refused inputs: the unknown device letter K, a letter O among the digits, a
            // non-digit after X, and number 999 for type IX.
            Assert.False(CoreUsb.SplitDeviceCode("K100", out _, out _));
            Assert.False(CoreUsb.SplitDeviceCode("D1O0", out _, out _));
            Assert.False(CoreUsb.SplitDeviceCode("XG", out _, out _));
            Assert.False(CoreUsb.ConvertDeviceCode("IX", 999, out _, out _));
        }

        [Fact]
        public void AccessWithNoDeviceOpenReportsError()
        {
            var usb = CoreUsb.GetUsbObjet();
            // This closes the per-process object that the other Device tests open, which is why
            // the class stays in that collection.
            usb.CloseDevice();
            var ex = Assert.Throws<ZalroRo.Application.Usb.UsbException>(() => usb.ReadWordData(CoreUsb.DeviceTypes.DeviceD, 100));
            Assert.Equal(UsbDevice.ErrorTypes.ErrorInvalidPipeId, ex.DeviceErrorType);
            Assert.Equal(1902, ex.ErrorMessageCode);
        }
    }
}

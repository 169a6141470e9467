/*
 * Checks the HID report helpers and the device search. The checksum is a wrapping byte sum that
 * skips the last byte, and integers become little-endian bytes cut to a requested length. A search
 * that finds nothing leaves the shared screen without a device.
 */
using Xunit;

namespace client.Tests
{
    public class HIDUtilTests
    {
        [Fact]
        public void CheckSumWrapsAndLeavesOutTheLastByte()
        {
            // 0x80 + 0x90 = 0x110 wraps to 0x10, and the trailing 0xFF is not added in.
            Assert.Equal(0x10, HIDUtil.CalCheckSum(new byte[] { 0x80, 0x90, 0xFF }));
            byte[] report = { 1, 2, 3, 0 };
            HIDUtil.AddCheckSum(report);
            Assert.Equal(6, report[3]);
            Assert.True(HIDUtil.IsCheckSumCorrect(report));
            report[1] = 9;
            Assert.False(HIDUtil.IsCheckSumCorrect(report));
        }

        [Fact]
        public void ConvertIntToByteIsLittleEndianAndCut()
        {
            Assert.Equal(new byte[] { 0x34, 0x12 }, HIDUtil.ConvertIntToByte((ushort)0x1234));
            Assert.Equal(new byte[] { 0x03, 0x02 }, HIDUtil.ConvertIntToByte(0x010203, 2));
            Assert.Equal(8, HIDUtil.ConvertIntToByte(1, null).Length);
        }

        [Fact]
        public void SearchDeviceWithoutDeviceClearsTheCurrentDevice()
        {
            SoltezaDeviceColorScreen.CurrentDevice.Device = new Stubs.StandInColorScreenDevice(0x3926, 1, "A");
            Assert.Null(HIDUtil.SearchDevice());
            Assert.Null(SoltezaDeviceColorScreen.CurrentDevice.Device);
        }
    }
}

/*
 * Helpers for the device protocol. The checksum is the sum of all bytes except the last, truncated
 * to 8 bits and stored in the last byte. Device lookup takes the HID device returned for vendor
 * 0x0793, accepts it only if its product ID is listed, and records it with its type in the shared
 * current-device state. The conversion helpers give little-endian byte arrays on any host.
 */
using System;
using System.Linq;
using System.Text;
using HidSharp;

namespace client
{
    public class HIDUtil
    {
        /// <summary>
        /// Union of the two type-specific lists below; an ID outside it makes SearchDevice report
        /// no device.
        /// </summary>
        private static int[] PRODUCT_LIST = { 0x3926, 0x3927, 0x3928, 0x3929, 0x392A, 0x392B, 0x392C, 0x392D, 0x392E };
        private static int[] COLOR_SCREEN_ONE_POINT_THREE_PRODUCT_LIST = { 0x3926, 0x3927, 0x3928 };
        private static int[] COLOR_SCREEN_TWO_PRODUCT_LIST = { 0x3929, 0x392A, 0x392B, 0x392C, 0x392D, 0x392E };

        /// <summary>
        /// The long sum cast to byte keeps only its low 8 bits. For {1, 2, 255, x}, the sum 258
        /// gives 2. A one-byte array gives 0.
        /// </summary>
        public static byte CalCheckSum(byte[] data)
        {
            long sum = 0;
            for (var i = 0; i < data.Length - 1; i++)
            {
                sum += data[i];
            }
            return (byte)sum;
        }

        public static void AddCheckSum(byte[] data)
        {
            data[data.Length - 1] = CalCheckSum(data);
        }

        /// <summary>
        /// Compares the stored last byte with a checksum recomputed over the other bytes.
        /// </summary>
        public static bool IsCheckSumCorrect(byte[] data)
        {
            return data[data.Length - 1] == CalCheckSum(data);
        }

        /// <summary>
        /// Only the one device returned for the vendor is checked. If its product ID is not listed,
        /// the result is null even though another device might match.
        /// </summary>
        public static HidDevice SearchDevice()
        {
            var factory = new HidDeviceLoader();
            var device = factory.GetDeviceOrDefault(vendorID: 0x0793);
            if (device == null || !PRODUCT_LIST.Contains(device.ProductID))
            {
                // Clears the shared device so later calls don't use a device that is gone.
                SoltezaDeviceColorScreen.CurrentDevice.Device = null;
                device = null;
            }
            else
            {
                SoltezaDeviceColorScreen.CurrentDevice.Device = device;
                ProductList.CurrentProduct = ProductList.Current.FindByPid(device.ProductID);
                if (COLOR_SCREEN_ONE_POINT_THREE_PRODUCT_LIST.Contains(device.ProductID))
                {
                    SoltezaDeviceColorScreen.CurrentDevice.CurrentDeviceType = DeviceType.COLOR_SCREEN_ONE_POINT_THREE;
                    // Both device types have nine background slots, matching the nine thumbs on
                    // the screen saver page.
                    SoltezaDeviceColorScreen.CurrentDevice.CurrentBackgroundTotal = 9;
                }
                if (COLOR_SCREEN_TWO_PRODUCT_LIST.Contains(device.ProductID))
                {
                    SoltezaDeviceColorScreen.CurrentDevice.CurrentDeviceType = DeviceType.COLOR_SCREEN_TWO;
                    SoltezaDeviceColorScreen.CurrentDevice.CurrentBackgroundTotal = 9;
                }
            }
            return device;
        }

        /// <summary>
        /// 0x1234 becomes {0x34, 0x12}. Big-endian hosts reverse the bytes to keep this order.
        /// </summary>
        public static byte[] ConvertIntToByte(ushort i)
        {
            var result = BitConverter.GetBytes(i);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(result);
            return result;
        }

        /// <summary>
        /// Gives eight little-endian bytes, cut to the first length bytes when length is set.
        /// 0x010203 with length 3 gives {0x03, 0x02, 0x01}; a length over 8 still returns all
        /// eight.
        /// </summary>
        public static byte[] ConvertIntToByte(long i, int? length)
        {
            var result = BitConverter.GetBytes(i);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(result);
            if (length != null)
                return result.Take(length.Value).ToArray();
            return result;
        }
    }
}

/*
 * Drives the shared color-screen singleton against a device object whose pictures, thumbnails,
 * clock, screen-saver settings and version the tests read back. The constructor attaches a new
 * device and nine background slots before each test, since xUnit builds a fresh class instance per
 * test while the singleton carries over. Calls given true work between BeginUpdate and EndUpdate
 * and fail after it, while calls given false work on their own. ROM data is accepted only after
 * BeginROMUpdate and only when its header checksum and product ID match the attached device.
 */
using client.Stubs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Xunit;

namespace client.Tests
{
    public class SoltezaDeviceColorScreenTests
    {
        private readonly SoltezaDeviceColorScreen screen = SoltezaDeviceColorScreen.CurrentDevice;
        /// <summary>
        /// An update must carry product ID 0x3929 to apply, and a rejected update leaves version
        /// 0x010203 in place.
        /// </summary>
        private readonly StandInColorScreenDevice device = new StandInColorScreenDevice(0x3929, 0x010203, "UID-0042");

        public SoltezaDeviceColorScreenTests()
        {
            screen.Device = device;
            screen.CurrentBackgroundTotal = 9;
        }

        /// <summary>
        /// Builds a 1024-byte ROM image. It holds five header words in machine byte order, the
        /// fifth being the wrapping sum of the first four (plus one when sumRight is false). The
        /// version follows at byte 20, then zeros.
        /// </summary>
        private static byte[] Rom(int productID, int version, bool sumRight = true)
        {
            uint[] head = { 0x5555AAAA, 600, 400, (uint)productID, 0 };
            head[4] = head[0] + head[1] + head[2] + head[3] + (sumRight ? 0u : 1u);
            byte[] rom = new byte[1024];
            head.SelectMany(BitConverter.GetBytes).Concat(BitConverter.GetBytes(version)).ToArray().CopyTo(rom, 0);
            return rom;
        }

        [Fact]
        public void SyncReadsSystemInfoAndEveryThumbnailOnOneStream()
        {
            screen.BeginUpdate();
            Assert.True(screen.RequestSysInfo(true, out int version, out string uid, out byte mode, out byte order));
            Assert.Equal(0x010203, version);
            Assert.Equal("UID-0042", uid);
            Assert.Equal(device.ScreenSaverMode, mode);
            Assert.Equal(device.BackgroundOrder, order);
            for (byte i = 1; i <= 9; i++)
            {
                // Thumbnail slots are 1-based: slot i reads device.Thumbs[i - 1].
                Assert.Equal(device.Thumbs[i - 1], screen.RequestThumb(true, i));
            }
            screen.EndUpdate();
            Assert.False(screen.RequestSysInfo(true, out version, out uid, out mode, out order));
        }

        [Fact]
        public void UploadedPictureAndThumbnailLandInTheSlot()
        {
            Bitmap thumb = new Bitmap(64, 64, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            thumb.SetPixel(5, 7, Color.FromArgb(10, 20, 30));
            byte[] thumbRaw = ImageHelper.ImageToRawData(thumb);
            // A full 240 × 320 × 3 = 230400-byte picture whose bytes vary with position.
            byte[] picture = Enumerable.Range(0, 240 * 320 * 3).Select(i => (byte)(i % 251)).ToArray();

            screen.BeginUpdate();
            Assert.True(screen.UpdateImage(true, 3, picture));
            Assert.True(screen.UpdateThumb(true, 3, thumbRaw));
            screen.EndUpdate();

            Assert.Equal(picture, device.Pictures[2]);
            Assert.Equal(thumbRaw, screen.RequestThumb(false, 3));
            // Slot 4 is untouched, so writing slot 3 did not spill into it.
            Assert.Equal(device.Thumbs[3], screen.RequestThumb(false, 4));
        }

        [Fact]
        public void ClockAndScreenSaverAreSet()
        {
            DateTime time = new DateTime(2026, 2, 28, 23, 59, 58);
            Assert.True(screen.SetDateTime(time));
            Assert.Equal(time, device.Clock);

            Assert.True(screen.SetScreenSaver(1, 4));
            Assert.True(screen.RequestSysInfo(false, out _, out _, out byte mode, out byte order));
            Assert.Equal(1, mode);
            Assert.Equal(4, order);
        }

        [Fact]
        public void RomUpdateAppliesTheNewVersion()
        {
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            List<int> progress = new List<int>();
            worker.ProgressChanged += (s, e) => progress.Add(e.ProgressPercentage);

            Assert.True(screen.BeginROMUpdate());
            Assert.True(screen.SendROMData(Rom(0x3929, 0x020001), worker));
            // Progress reports end at 100 once the whole image has been sent.
            Assert.Equal(100, progress.Last());
            Assert.True(screen.RequestSysInfo(false, out int version, out _, out _, out _));
            Assert.Equal(0x020001, version);
        }

        [Fact]
        public void FailuresGiveFalseOrNull()
        {
            // With no device attached, every call below fails, including those given true after
            // BeginUpdate.
            screen.Device = null;
            screen.BeginUpdate();
            Assert.False(screen.RequestSysInfo(true, out _, out _, out _, out _));
            Assert.False(screen.RequestSysInfo(false, out _, out _, out _, out _));
            Assert.Null(screen.RequestThumb(false, 1));
            Assert.False(screen.UpdateImage(false, 1, new byte[10]));
            Assert.False(screen.UpdateThumb(true, 1, new byte[10]));
            Assert.False(screen.SetDateTime(DateTime.Now));
            Assert.False(screen.SetScreenSaver(0, 1));
            Assert.False(screen.BeginROMUpdate());
            Assert.False(screen.SendROMData(Rom(0x3929, 1), new BackgroundWorker { WorkerReportsProgress = true }));

            screen.Device = device;
            // Slot 10 lies past the nine slots set up in the constructor.
            Assert.False(screen.UpdateThumb(false, 10, new byte[10]));
            Assert.Null(screen.RequestThumb(false, 10));
            // A thumbnail one byte longer than the device's thumbnail length is refused.
            Assert.False(screen.UpdateThumb(false, 1, new byte[StandInColorScreenDevice.THUMB_LENGTH + 1]));

            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            // Without BeginROMUpdate the data is refused. After it, a bad header checksum or
            // another product ID is refused too, and the version stays 0x010203.
            Assert.False(screen.SendROMData(Rom(0x3929, 5), worker));
            Assert.True(screen.BeginROMUpdate());
            Assert.False(screen.SendROMData(Rom(0x3929, 5, false), worker));
            Assert.False(screen.SendROMData(Rom(0x3926, 5), worker));
            Assert.True(screen.RequestSysInfo(false, out int version, out _, out _, out _));
            Assert.Equal(0x010203, version);
        }
    }
}

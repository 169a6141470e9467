using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using HidSharp;

namespace client
{
    /// <summary>
    /// The link to the colour-screen device over USB HID.
    ///
    /// Every report has the device's output report length (65 for 64-byte reports): byte 0 the
    /// report ID 0, byte 1 the command, then its payload, and in the last byte the checksum of
    /// HIDUtil.AddCheckSum. Numbers are little-endian. The device answers each report with one
    /// report: byte 1 the command again, byte 2 the status (0 = done), then its data, and a
    /// checksum in the last byte.
    ///
    /// command                 payload                                  data of the answer
    /// 0x01 system info        -                                        version (4), screen-saver
    ///                                                                  mode (1), background order
    ///                                                                  (1), UID length (1), UID
    /// 0x02 date and time      year (2), month, day, hour, minute,      -
    ///                         second (1 each)
    /// 0x03 screen saver       mode (0 clock, 1 background), slot       -
    /// 0x04 picture chunk      slot (1), offset (4), count (1), bytes   -
    /// 0x05 thumbnail chunk    slot (1), offset (4), count (1), bytes   -
    /// 0x06 read thumbnail     slot (1), offset (4), count (1)          count (1), bytes
    /// 0x07 begin ROM update   -                                        - (the device restarts
    ///                                                                  into its loader)
    /// 0x08 ROM chunk          slot (1, unused), offset (4), count (1), -
    ///                         bytes
    /// 0x09 end of ROM         total length (4)                         - (the loader checks the
    ///                                                                  file and applies it)
    ///
    /// Slots count from 1. A chunk carries at most the report length less 9 bytes.
    /// </summary>
    public class SoltezaDeviceColorScreen
    {
        private const byte CMD_SYS_INFO = 0x01;
        private const byte CMD_DATE_TIME = 0x02;
        private const byte CMD_SCREEN_SAVER = 0x03;
        private const byte CMD_PICTURE_CHUNK = 0x04;
        private const byte CMD_THUMB_CHUNK = 0x05;
        private const byte CMD_READ_THUMB_CHUNK = 0x06;
        private const byte CMD_BEGIN_ROM = 0x07;
        private const byte CMD_ROM_CHUNK = 0x08;
        private const byte CMD_END_ROM = 0x09;

        /// <summary>
        /// A thumbnail is 64x64 pixels of 3 bytes.
        /// </summary>
        private const int THUMB_LENGTH = 64 * 64 * 3;
        private const int TIMEOUT = 3000;

        public static SoltezaDeviceColorScreen CurrentDevice { get; } = new SoltezaDeviceColorScreen();

        /// <summary>
        /// Set by HIDUtil.SearchDevice, null when no device is attached.
        /// </summary>
        public HidDevice Device { get; set; }
        public DeviceType CurrentDeviceType { get; set; }
        public int CurrentBackgroundTotal { get; set; }
        /// <summary>
        /// Set while a ROM update restarts the device, so that only the update searches for it.
        /// </summary>
        public bool IsUpdatingROM { get; set; }

        /// <summary>
        /// The stream kept open from BeginUpdate to EndUpdate.
        /// </summary>
        private HidStream updateStream;

        public void BeginUpdate()
        {
            EndUpdate();
            updateStream = OpenStream();
        }

        public void EndUpdate()
        {
            if (updateStream != null)
            {
                updateStream.Close();
                updateStream = null;
            }
        }

        public bool RequestSysInfo(bool useUpdateStream, out int version, out string uid, out byte screenSaverMode, out byte backgroundOrder)
        {
            byte[] data = Run(useUpdateStream, stream => Request(stream, CMD_SYS_INFO), null);
            if (data == null)
            {
                version = 0;
                uid = null;
                screenSaverMode = 0;
                backgroundOrder = 0;
                return false;
            }
            version = BitConverter.ToInt32(data, 0);
            screenSaverMode = data[4];
            backgroundOrder = data[5];
            uid = Encoding.ASCII.GetString(data, 7, data[6]);
            return true;
        }

        public byte[] RequestThumb(bool useUpdateStream, byte slot)
        {
            return Run(useUpdateStream, stream =>
            {
                byte[] thumb = new byte[THUMB_LENGTH];
                int chunkLength = ChunkLength(stream);
                for (int offset = 0; offset < THUMB_LENGTH; offset += chunkLength)
                {
                    int count = Math.Min(chunkLength, THUMB_LENGTH - offset);
                    byte[] data = Request(stream, CMD_READ_THUMB_CHUNK, ChunkHeader(slot, offset, count));
                    if (data == null || data[0] != count)
                    {
                        return null;
                    }
                    Array.Copy(data, 1, thumb, offset, count);
                }
                return thumb;
            }, null);
        }

        public bool UpdateImage(bool useUpdateStream, byte slot, byte[] raw)
        {
            return Run(useUpdateStream, stream => SendChunks(stream, CMD_PICTURE_CHUNK, slot, raw, null), false);
        }

        public bool UpdateThumb(bool useUpdateStream, byte slot, byte[] raw)
        {
            return Run(useUpdateStream, stream => SendChunks(stream, CMD_THUMB_CHUNK, slot, raw, null), false);
        }

        public bool SetDateTime(DateTime dateTime)
        {
            byte[] payload = HIDUtil.ConvertIntToByte((ushort)dateTime.Year)
                .Concat(new byte[] { (byte)dateTime.Month, (byte)dateTime.Day, (byte)dateTime.Hour, (byte)dateTime.Minute, (byte)dateTime.Second })
                .ToArray();
            return Run(false, stream => Request(stream, CMD_DATE_TIME, payload) != null, false);
        }

        public bool SetScreenSaver(byte mode, byte slot)
        {
            return Run(false, stream => Request(stream, CMD_SCREEN_SAVER, mode, slot) != null, false);
        }

        public bool BeginROMUpdate()
        {
            return Run(false, stream => Request(stream, CMD_BEGIN_ROM) != null, false);
        }

        /// <summary>
        /// Sends the whole file, reporting 0 to 100 percent through the worker, then asks the
        /// loader to apply it.
        /// </summary>
        public bool SendROMData(byte[] rom, BackgroundWorker worker)
        {
            return Run(false, stream => SendChunks(stream, CMD_ROM_CHUNK, 0, rom, worker)
                && Request(stream, CMD_END_ROM, HIDUtil.ConvertIntToByte(rom.Length, 4)) != null, false);
        }

        private HidStream OpenStream()
        {
            if (Device == null)
            {
                return null;
            }
            try
            {
                HidStream stream = Device.Open();
                stream.ReadTimeout = TIMEOUT;
                stream.WriteTimeout = TIMEOUT;
                return stream;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs a call on the stream of BeginUpdate, or on one of its own that it closes after; a
        /// missing device, a time-out or a lost device give the failed value.
        /// </summary>
        private T Run<T>(bool useUpdateStream, Func<HidStream, T> call, T failed)
        {
            HidStream stream = useUpdateStream ? updateStream : OpenStream();
            if (stream == null)
            {
                return failed;
            }
            try
            {
                return call(stream);
            }
            catch (Exception e) when (e is IOException || e is TimeoutException)
            {
                return failed;
            }
            finally
            {
                if (!useUpdateStream)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Sends one report and returns the data of the answer, or null when the answer is for
        /// another command, reports an error or fails its checksum.
        /// </summary>
        private static byte[] Request(HidStream stream, byte command, params byte[] payload)
        {
            byte[] report = new byte[stream.Device.GetMaxOutputReportLength()];
            report[1] = command;
            payload.CopyTo(report, 2);
            HIDUtil.AddCheckSum(report);
            stream.Write(report);

            byte[] answer = stream.Read();
            if (answer.Length < 4 || !HIDUtil.IsCheckSumCorrect(answer) || answer[1] != command || answer[2] != 0)
            {
                return null;
            }
            return answer.Skip(3).Take(answer.Length - 4).ToArray();
        }

        private static int ChunkLength(HidStream stream)
        {
            return stream.Device.GetMaxOutputReportLength() - 9;
        }

        private static byte[] ChunkHeader(byte slot, int offset, int count)
        {
            return new byte[] { slot }.Concat(HIDUtil.ConvertIntToByte(offset, 4)).Concat(new byte[] { (byte)count }).ToArray();
        }

        private static bool SendChunks(HidStream stream, byte command, byte slot, byte[] bytes, BackgroundWorker worker)
        {
            int chunkLength = ChunkLength(stream);
            int percent = -1;
            for (int offset = 0; offset < bytes.Length; offset += chunkLength)
            {
                int count = Math.Min(chunkLength, bytes.Length - offset);
                byte[] payload = new byte[6 + count];
                ChunkHeader(slot, offset, count).CopyTo(payload, 0);
                Array.Copy(bytes, offset, payload, 6, count);
                if (Request(stream, command, payload) == null)
                {
                    return false;
                }
                int sent = (int)((long)(offset + count) * 100 / bytes.Length);
                if (worker != null && sent != percent)
                {
                    percent = sent;
                    worker.ReportProgress(percent);
                }
            }
            return true;
        }
    }
}

// Stand-in for the colour-screen USB device, which this machine lacks: an HidSharp.HidDevice whose
// stream answers the report protocol of client.SoltezaDeviceColorScreen (its top comment has the
// command table) from the stand-in's own state. Only the tests use it.
//
// It checks each report's checksum (the low byte of the sum of every byte but the last), answers
// status 0 when done and 1 when refused, and keeps its version and UID, its clock, its screen-saver
// mode and background order, and nine slots of a main picture and a 64x64x3 thumbnail, built in as
// a plain colour per slot. At the end of the ROM it checks the header as DeviceRomControl does:
// bytes 0-3 the signature 0x5555AAAA, 4-7 and 8-11 the sizes of the two parts, 12-15 the product
// ID, 16-19 the sum of those four; its new version is the little-endian int in bytes 20-23.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HidSharp;

namespace client.Stubs
{
    public class StandInColorScreenDevice : HidDevice
    {
        public const int REPORT_LENGTH = 65;
        public const int SLOTS = 9;
        public const int THUMB_LENGTH = 64 * 64 * 3;

        private readonly int productID;

        public int Version { get; private set; }
        public string UID { get; }
        public DateTime Clock { get; private set; }
        public byte ScreenSaverMode { get; private set; }
        public byte BackgroundOrder { get; private set; } = 1;
        public byte[][] Pictures { get; } = new byte[SLOTS][];
        public byte[][] Thumbs { get; } = new byte[SLOTS][];
        /// <summary>
        /// Set by begin-ROM-update, until a valid ROM has been applied.
        /// </summary>
        public bool InLoader { get; private set; }

        private readonly List<byte> rom = new List<byte>();

        public StandInColorScreenDevice(int productID, int version, string uid)
        {
            this.productID = productID;
            Version = version;
            UID = uid;
            // The 1.3-inch family has 240x240 pictures, the 2-inch family 240x320.
            int pictureLength = productID <= 0x3928 ? 240 * 240 * 3 : 240 * 320 * 3;
            for (int i = 0; i < SLOTS; i++)
            {
                Pictures[i] = PlainColour(i, pictureLength);
                Thumbs[i] = PlainColour(i, THUMB_LENGTH);
            }
        }

        /// <summary>
        /// Every pixel of slot i in one colour of its own.
        /// </summary>
        private static byte[] PlainColour(int slot, int length)
        {
            return Enumerable.Range(0, length).Select(b => (byte)((slot + 1) * 25 + b % 3)).ToArray();
        }

        public override int VendorID => 0x0793;
        public override int ProductID => productID;
        public override int ReleaseNumberBcd => 0x0100;
        public override string DevicePath => "stand-in:" + productID;
        public override string GetFileSystemName() => DevicePath;
        public override string GetFriendlyName() => "Colour-screen stand-in";
        public override int GetMaxInputReportLength() => REPORT_LENGTH;
        public override int GetMaxOutputReportLength() => REPORT_LENGTH;
        public override int GetMaxFeatureReportLength() => 0;

        protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig)
        {
            return new Stream(this);
        }

        private static byte Sum(byte[] report)
        {
            int sum = 0;
            for (int i = 0; i < report.Length - 1; i++)
            {
                sum += report[i];
            }
            return (byte)sum;
        }

        private static int Int(byte[] bytes, int index) => BitConverter.ToInt32(bytes, index);

        /// <summary>
        /// The answer to one report.
        /// </summary>
        private byte[] Answer(byte[] report)
        {
            byte[] data = null;
            if (report.Length == REPORT_LENGTH && report[REPORT_LENGTH - 1] == Sum(report))
            {
                data = Execute(report[1], report.Skip(2).Take(REPORT_LENGTH - 3).ToArray());
            }
            byte[] answer = new byte[REPORT_LENGTH];
            answer[1] = report.Length > 1 ? report[1] : (byte)0;
            answer[2] = (byte)(data == null ? 1 : 0);
            (data ?? new byte[0]).CopyTo(answer, 3);
            answer[REPORT_LENGTH - 1] = Sum(answer);
            return answer;
        }

        /// <summary>
        /// Carries out a command; null refuses it.
        /// </summary>
        private byte[] Execute(byte command, byte[] p)
        {
            switch (command)
            {
                case 0x01:
                    byte[] uid = Encoding.ASCII.GetBytes(UID);
                    return BitConverter.GetBytes(Version).Concat(new[] { ScreenSaverMode, BackgroundOrder, (byte)uid.Length }).Concat(uid).ToArray();
                case 0x02:
                    try
                    {
                        Clock = new DateTime(BitConverter.ToUInt16(p, 0), p[2], p[3], p[4], p[5], p[6]);
                        return new byte[0];
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        return null;
                    }
                case 0x03:
                    if (p[0] > 1 || p[1] < 1 || p[1] > SLOTS)
                        return null;
                    ScreenSaverMode = p[0];
                    BackgroundOrder = p[1];
                    return new byte[0];
                case 0x04:
                case 0x05:
                case 0x06:
                    if (p[0] < 1 || p[0] > SLOTS)
                        return null;
                    byte[] slot = command == 0x04 ? Pictures[p[0] - 1] : Thumbs[p[0] - 1];
                    int offset = Int(p, 1);
                    int count = p[5];
                    if (offset < 0 || offset + count > slot.Length)
                        return null;
                    if (command == 0x06)
                        return new[] { (byte)count }.Concat(slot.Skip(offset).Take(count)).ToArray();
                    Array.Copy(p, 6, slot, offset, count);
                    return new byte[0];
                case 0x07:
                    InLoader = true;
                    rom.Clear();
                    return new byte[0];
                case 0x08:
                    if (!InLoader || Int(p, 1) != rom.Count)
                        return null;
                    rom.AddRange(p.Skip(6).Take(p[5]));
                    return new byte[0];
                case 0x09:
                    byte[] file = rom.ToArray();
                    if (!InLoader || Int(p, 0) != file.Length || file.Length < 24)
                        return null;
                    uint sum = (uint)(Int(file, 0) + Int(file, 4) + Int(file, 8) + Int(file, 12));
                    if ((uint)Int(file, 0) != 0x5555AAAA || (uint)Int(file, 16) != sum || Int(file, 12) != productID)
                        return null;
                    Version = Int(file, 20);
                    InLoader = false;
                    return new byte[0];
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each report written queues its answer; a read with no answer queued times out.
        /// </summary>
        private class Stream : HidStream
        {
            private readonly Queue<byte[]> answers = new Queue<byte[]>();

            public Stream(StandInColorScreenDevice device) : base(device)
            {
            }

            public override int ReadTimeout { get; set; }
            public override int WriteTimeout { get; set; }

            public override void Write(byte[] buffer, int offset, int count)
            {
                answers.Enqueue(((StandInColorScreenDevice)Device).Answer(buffer.Skip(offset).Take(count).ToArray()));
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (answers.Count == 0)
                    throw new TimeoutException();
                byte[] answer = answers.Dequeue();
                int length = Math.Min(count, answer.Length);
                Array.Copy(answer, 0, buffer, offset, length);
                return length;
            }

            public override void GetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override void SetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}

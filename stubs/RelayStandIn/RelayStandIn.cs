// Stand-in for the safety relay (8903, 8501/8502 of SaftyRelay8903; 8901/8902 of SaftyRelay8901) at the other
// end of the serial line. The relay is a device that can't be had here. This answers the frames that
// CProtocalProcess sends (start 0xE8, function, MCU 1 or 2, index, password, address, length, data, CRC-16/MODBUS,
// end 0xE0) as the relay's two MCUs, each holding the memory image of the product given at start:
//   0x01/0x11 read/write the image, 0x21 write it into flash, 0x02/0x12/0x22 the same for the calibration
//   space, 0x35-0x38 calibrate (MCU 1 drives its analog output high/low current/voltage for measuring).
// It stores what is written; bytes 0-1 of the configuration are the password the download checks; at the
// CRC-read address each MCU answers the CRC of the configuration it holds (address 0 up to the CRC-write
// address); the monitor data and status read as a running relay (the function blocks of its configuration
// true, inputs and outputs on, no faults, 24 V supply, 35 °C).
// Start (Linux, a pseudo-terminal pair from socat; the program opens one end, SafConfig the other):
//   socat -d -d pty,raw,echo=0,link=/tmp/relay-host pty,raw,echo=0,link=/tmp/relay-dev &
//   dotnet run --project stubs/RelayStandIn -- 8903 /tmp/relay-dev [password] [model code]
// and set CPortApp_Uart.PortName = "/tmp/relay-host". Written from the plug-ins' calls; not the maker's firmware.
using LocalTool.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Stubs
{
    /// <summary>
    /// The relay stand-in: its two MCUs' memory, flash and calibration space, answering one frame at a time
    /// (<see cref="Answer"/>) or serving a serial port (<see cref="Start"/>).
    /// </summary>
    public sealed class RelayStandIn : IDisposable
    {
        private const byte BEGIN = 0xE8;
        private const byte END = 0xE0;
        private const byte FB_TRUE = 0x55;
        private const byte FB_FALSE = 0xAA;
        private const int IMAGE_SIZE = 0x10000 + 0xFF;

        private readonly object m_Lock = new object();
        private SerialPort m_Port;
        private Thread m_Thread;

        public RelayProfile Profile { get; }

        /// <summary>
        /// The memory image of MCU 1 (index 0) and MCU 2 (index 1)
        /// </summary>
        public byte[][] Memory { get; } = { new byte[IMAGE_SIZE], new byte[IMAGE_SIZE] };

        /// <summary>
        /// Each MCU's flash: the image as it was at the last write-into-flash
        /// </summary>
        public byte[][] Flash { get; } = { new byte[IMAGE_SIZE], new byte[IMAGE_SIZE] };

        /// <summary>
        /// Each MCU's calibration space (AO1 at 0, AO2 at 16, their CRC at 32)
        /// </summary>
        public byte[][] Calibration { get; } = { new byte[IMAGE_SIZE], new byte[IMAGE_SIZE] };

        public byte[][] CalibrationFlash { get; } = { new byte[IMAGE_SIZE], new byte[IMAGE_SIZE] };

        /// <summary>
        /// The calibrate commands MCU 1 received, in order (0x35 current high, 0x36 current low,
        /// 0x37 voltage high, 0x38 voltage low)
        /// </summary>
        public List<byte> Calibrations { get; } = new List<byte>();

        /// <summary>
        /// Where each frame is logged (none by default)
        /// </summary>
        public TextWriter Log { get; set; }

        /// <summary>
        /// A relay of the profile's product: empty configuration with the password, its model code and firmware 1
        /// </summary>
        public RelayStandIn(RelayProfile profile, ushort password)
        {
            Profile = profile;
            for (int mcu = 0; mcu < 2; mcu++)
            {
                BitConverter.GetBytes(password).CopyTo(Memory[mcu], 0);
                Memory[mcu][2] = profile.ModelCode;
                Memory[mcu][profile.FirmwareAddress] = 1;
                Memory[mcu].CopyTo(Flash[mcu], 0);
            }
        }

        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: RelayStandIn <8903|8501|8502|8901> <serial port> [password] [model code]");
                return;
            }
            RelayProfile profile = RelayProfile.For(args[0]);
            if (args.Length > 3)
            {
                profile = profile.WithModelCode(byte.Parse(args[3]));
            }
            ushort password = args.Length > 2 ? ushort.Parse(args[2]) : (ushort)0;
            using (RelayStandIn relay = new RelayStandIn(profile, password) { Log = Console.Out })
            {
                relay.Start(args[1]);
                Console.WriteLine("relay " + profile.Name + " on " + args[1] + ", password " + password + "; Ctrl+C stops");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Serve the serial port: gather the bytes into frames and answer each valid one at once
        /// </summary>
        public void Start(string portName)
        {
            m_Port = new SerialPort(portName, 38400, Parity.None, 8, StopBits.One);
            m_Port.Open();
            m_Thread = new Thread(Serve) { IsBackground = true };
            m_Thread.Start();
        }

        public void Dispose()
        {
            m_Port?.Close();
            m_Thread?.Join(1000);
        }

        private void Serve()
        {
            List<byte> received = new List<byte>();
            byte[] buffer = new byte[512];
            try
            {
                while (true)
                {
                    int count = m_Port.BaseStream.Read(buffer, 0, buffer.Length);
                    received.AddRange(buffer.Take(count));
                    byte[] frame;
                    while ((frame = TakeFrame(received)) != null)
                    {
                        byte[] reply = Answer(frame);
                        if (reply != null)
                        {
                            m_Port.Write(reply, 0, reply.Length);
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException
                || e is InvalidOperationException || e is OperationCanceledException)
            {
                // the port was closed
            }
        }

        /// <summary>
        /// Take the next whole frame from the received bytes (null while it is incomplete); bytes that
        /// can't start a frame are dropped
        /// </summary>
        private static byte[] TakeFrame(List<byte> received)
        {
            while (received.Count > 1)
            {
                int length = received[0] == BEGIN ? FrameLength(received) : -1;
                if (length < 0)
                {
                    received.RemoveAt(0);
                    continue;
                }
                if (length == 0 || received.Count < length)
                {
                    return null;
                }
                byte[] frame = received.Take(length).ToArray();
                received.RemoveRange(0, length);
                return frame;
            }
            return null;
        }

        /// <summary>
        /// The length of the frame its first bytes start: -1 for an unknown function, 0 while not known yet
        /// </summary>
        private static int FrameLength(IList<byte> frame)
        {
            switch (frame[1])
            {
                case 0x01:
                case 0x02:
                    return 12;
                case 0x11:
                case 0x12:
                    return frame.Count > 8 ? 12 + frame[8] : 0;
                case 0x21:
                case 0x22:
                case 0x35:
                case 0x36:
                case 0x37:
                case 0x38:
                    return 9;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// The reply to one request frame, or null when the relay would not answer it
        /// (wrong start, end, CRC, length or MCU)
        /// </summary>
        public byte[] Answer(byte[] frame)
        {
            if (frame.Length < 9 || frame[0] != BEGIN || frame.Length != FrameLength(frame)
                || frame[frame.Length - 1] != END || (frame[2] != 1 && frame[2] != 2))
            {
                return null;
            }
            int crcLength = frame.Length == 9 ? 6 : frame.Length - 3;
            if (CCrcTool.GetCRCValue(frame, crcLength) != BitConverter.ToUInt16(frame, crcLength))
            {
                return null;
            }
            int mcu = frame[2] - 1;
            ushort address = BitConverter.ToUInt16(frame, 6);
            byte length = frame[8];
            lock (m_Lock)
            {
                switch (frame[1])
                {
                    case 0x01:
                    case 0x02:
                        Logged(frame, "read");
                        byte[] data = frame[1] == 0x01 ? Read(mcu, address, length) : Calibration[mcu].Skip(address).Take(length).ToArray();
                        return WithCrc(frame.Take(9).Concat(data));
                    case 0x11:
                    case 0x12:
                        Logged(frame, "write");
                        Array.Copy(frame, 9, frame[1] == 0x11 ? Memory[mcu] : Calibration[mcu], address, length);
                        return WithCrc(frame.Take(9));
                    case 0x21:
                        Logged(frame, "write into flash");
                        Memory[mcu].CopyTo(Flash[mcu], 0);
                        return frame;
                    case 0x22:
                        Logged(frame, "write calibration into flash");
                        Calibration[mcu].CopyTo(CalibrationFlash[mcu], 0);
                        return frame;
                    case 0x35:
                    case 0x36:
                    case 0x37:
                    case 0x38:
                        if (mcu != 0)
                        {
                            return null;
                        }
                        Logged(frame, "calibrate");
                        Calibrations.Add(frame[1]);
                        return frame;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Bytes of an MCU's memory as it reads: the stored image, with the CRC of its configuration,
        /// the monitor data and the status where the product keeps them
        /// </summary>
        private byte[] Read(int mcu, ushort address, byte length)
        {
            byte[] image = (byte[])Memory[mcu].Clone();
            ushort crc = CCrcTool.GetCRCValue(image, Profile.CrcWriteAddress);
            BitConverter.GetBytes(crc).CopyTo(image, Profile.CrcReadAddress);
            MonitorData(mcu).CopyTo(image, Profile.MonitorAddress);
            Status(mcu).CopyTo(image, Profile.StatusAddress);
            return image.Skip(address).Take(length).ToArray();
        }

        /// <summary>
        /// A running relay's monitor data: the function blocks of the configuration true (empty slots false),
        /// inputs and outputs on, no faults; 8501/8502: MCU 1 measures PI1 and sin, MCU 2 PI2 and cos (Hz),
        /// the analog outputs carry 12 mA and 8 mA
        /// </summary>
        private byte[] MonitorData(int mcu)
        {
            byte[] data = new byte[Profile.MonitorLength];
            for (int i = 0; i < Profile.FbCount; i++)
            {
                data[i] = Memory[mcu][Profile.FbAddress + i * Profile.FbLength] != 0 ? FB_TRUE : FB_FALSE;
            }
            int offset = Profile.FbCount;
            Array.Copy(BitConverter.GetBytes(Profile.InputsOn), 0, data, offset, Profile.IoWidth);
            Array.Copy(BitConverter.GetBytes(Profile.OutputsOn), 0, data, offset + Profile.IoWidth, Profile.IoWidth);
            if (Profile.Analog)
            {
                offset += 2 * Profile.IoWidth;
                BitConverter.GetBytes(mcu == 0 ? 50.0f : 49.5f).CopyTo(data, offset);
                BitConverter.GetBytes(mcu == 0 ? 25.0f : 24.5f).CopyTo(data, offset + 4);
                BitConverter.GetBytes(12.0f).CopyTo(data, offset + 8);
                BitConverter.GetBytes(8.0f).CopyTo(data, offset + 12);
                data[offset + 16] = 203;
                data[offset + 17] = 203;
            }
            return data;
        }

        /// <summary>
        /// A running MCU's status: no fault, LEDs 1-5 lit and the error LED dark, the ADC readings of
        /// 35 °C, a 24 V supply and 12 V at the coils with VDD 3.3 V
        /// </summary>
        private byte[] Status(int mcu)
        {
            byte[] status = new byte[20];
            for (int i = 2; i < 7; i++)
            {
                status[i] = 1;
            }
            ushort[] adc = { 973, 2536, 2600, 1650, 1650, 1000 };
            for (int i = 0; i < adc.Length; i++)
            {
                BitConverter.GetBytes(adc[i]).CopyTo(status, 8 + 2 * i);
            }
            return status.Take(Profile.StatusLength).ToArray();
        }

        private static byte[] WithCrc(IEnumerable<byte> bytes)
        {
            byte[] reply = bytes.Concat(new byte[3]).ToArray();
            ushort crc = CCrcTool.GetCRCValue(reply, reply.Length - 3);
            BitConverter.GetBytes(crc).CopyTo(reply, reply.Length - 3);
            reply[reply.Length - 1] = END;
            return reply;
        }

        private void Logged(byte[] frame, string what)
        {
            Log?.WriteLine("MCU{0} {1} 0x{2:X2} at {3} ({4} bytes)", frame[2], what, frame[1],
                BitConverter.ToUInt16(frame, 6), frame[8]);
        }
    }
}

using SaftyRelay8903.Calibration;
using SaftyRelay8903.CommUart;
using SaftyRelay8903.CommUart.CSerialPort;
using SaftyRelay8903.CommUart.DownloadUpload;
using SaftyRelay8903.Complier;
using SaftyRelay8903.UartProtocal;
using LocalTool.Tools;
using Stubs;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace SafConfig.Tests
{
    /// <summary>
    /// The device tests run with no other test beside them
    /// </summary>
    [CollectionDefinition(nameof(SaftyRelay8903DeviceTests), DisableParallelization = true)]
    public class SaftyRelay8903DeviceCollection
    {
    }

    /// <summary>
    /// SaftyRelay8903's device side (CPortApp_Uart, CProtocalProcess, CUartCommDoubleMcu, the configuration
    /// and calibration apps) against the relay stand-in over a socat pseudo-terminal pair, as the online bar and
    /// the calibration window drive them. The configurations are built as the compilers lay them out (the
    /// compilers read the canvas's WPF modules). Where the code refuses something, its message comes from the
    /// program's WPF resources, which can't load here: the refusal shows as that exception, and the tests check
    /// that nothing was accepted. The port waits 100 ms, then 500 ms, for each reply before it sends again, so
    /// these tests run alone.
    /// </summary>
    [Collection(nameof(SaftyRelay8903DeviceTests))]
    public class SaftyRelay8903DeviceTests
    {

        /// <summary>
        /// A relay stand-in on one end of a pseudo-terminal pair and the plug-in's port open on the other; with
        /// bServe false the stand-in only builds answers and the test plays the relay on m_Dev itself
        /// </summary>
        internal sealed class RelayLine : IDisposable
        {
            private readonly Process m_Socat;
            private readonly string m_Dir;
            public readonly string m_Dev;
            public readonly RelayStandIn m_Relay;
            public readonly CPortApp_Uart m_Port;

            public RelayLine(string product, ushort password, bool bServe = true)
            {
                // Each line gets its own directory, so the pseudo-terminal links never collide.
                m_Dir = Directory.CreateTempSubdirectory("relay").FullName;
                string host = Path.Combine(m_Dir, "host");
                string dev = m_Dev = Path.Combine(m_Dir, "dev");
                // raw and echo=0 pass bytes unaltered and never echo a request back as if it were
                // a reply.
                m_Socat = Process.Start(new ProcessStartInfo("socat",
                    "pty,raw,echo=0,link=" + host + " pty,raw,echo=0,link=" + dev) { UseShellExecute = false });
                // This waits up to 100 * 50 ms = 5 s for socat to create both links. If it
                // doesn't, the port open below is expected to fail.
                for (int i = 0; i < 100 && !(File.Exists(host) && File.Exists(dev)); i++)
                {
                    Thread.Sleep(50);
                }
                m_Relay = new RelayStandIn(RelayProfile.For(product), password);
                if (bServe)
                {
                    // With bServe false, nothing reads dev, and the test plays the relay itself.
                    m_Relay.Start(dev);
                }
                m_Port = new CPortApp_Uart { PortName = host };
                Assert.True(m_Port.OpenPort());
            }

            public void Dispose()
            {
                m_Port.ClosePort();
                m_Relay.Dispose();
                m_Socat.Kill();
                m_Socat.WaitForExit();
                Directory.Delete(m_Dir, true);
            }
        }

        private static byte[] Pattern(int length, int seed)
        {
            // Byte k is seed + 7k, wrapping at 256. Seed 0x21 gives 0x21, 0x28, 0x2F. The bytes
            // are distinct up to 256, so a shifted frame shows.
            return Enumerable.Range(0, length).Select(k => (byte)(seed + 7 * k)).ToArray();
        }

        /// <summary>
        /// A small 8903 configuration: 3 sensors, 4 logic blocks, 2 executors
        /// </summary>
        private static CCommData_Config_8903 Config8903(ushort password)
        {
            CCommData_Config_8903 cData = new CCommData_Config_8903 { m_LocalPassword = password };
            // The frame's password is written to the relay. Download_WithAnotherPassword reads it
            // back at offset 0.
            cData.m_CStructBasicInfo.m_Password = password;
            cData.m_CStructBasicInfo.m_Type = 6;
            cData.m_CStructBasicInfo.m_ConfigId = 1;
            cData.m_CStructBasicInfo.m_MbSlaveAddr = 3;
            CCommData_Config_8903.CStructArrayFBFrame cFBs = cData.m_CStructArrayFBFrame;
            for (int i = 0; i < 3; i++)
            {
                cFBs.m_arraySensor[i].SetValue(Pattern(6, 0x21 + i));
            }
            for (int i = 0; i < 4; i++)
            {
                cFBs.m_arrayLogic[i].SetValue(Pattern(12, 0x41 + i));
            }
            // Executor 1 stays empty, so a gap between filled executors must survive the round
            // trip.
            cFBs.m_arrayExecutor[0].SetValue(Pattern(4, 0x61));
            cFBs.m_arrayExecutor[2].SetValue(Pattern(4, 0x63));
            return cData;
        }

        private static byte[] Bytes8903(CCommData_Config_8903 cData)
        {
            // The test below compares this with 376 bytes of MCU memory, so the image is 376
            // bytes.
            return cData.m_CStructBasicInfo.GetValue().Concat(cData.m_CStructArrayFBFrame.GetValue()).ToArray();
        }

        /// <summary>
        /// The online bar's download of cDown, then its upload into the empty cUp
        /// </summary>
        private static ICommData_Config DownloadThenUpload(ICommConfigApp cApp, RelayLine line, ICommData_Config cDown, ICommData_Config cUp)
        {
            // This is the online bar's order: port, download, then upload.
            cApp.SetCommPort(line.m_Port);
            cApp.CommDownload(cDown);
            // Percent reaches 100 only when the whole download has finished.
            Assert.Equal(100, cApp.Percent);
            cApp.CommUpload(ref cUp);
            return cUp;
        }

        [Fact]
        public void Download8903_ThenUpload_GivesTheSameConfiguration()
        {
            using (RelayLine line = new RelayLine("8903", 1234))
            {
                CCommData_Config_8903 cDown = Config8903(1234);
                CCommData_Config_8903 cUp = (CCommData_Config_8903)DownloadThenUpload(new CCommConfigApp_8903(), line,
                    cDown, new CCommData_Config_8903());
                Assert.Equal(Bytes8903(cDown), Bytes8903(cUp));
                Assert.Equal(1, cUp.m_CStructFirmwareVer.m_FirmwareVer);
                // The second MCU is checked too, not only what the upload read.
                Assert.Equal(Bytes8903(cDown), line.m_Relay.Memory[1].Take(376));
            }
        }

        [Fact]
        public void Download8501_ThenUpload_GivesTheSameConfiguration()
        {
            using (RelayLine line = new RelayLine("8501", 0))
            {
                CCommData_Config_8501_8502 cDown = new CCommData_Config_8501_8502();
                cDown.m_cBasicInfo.m_Type = 0x15;
                cDown.m_cBasicInfo.m_ConfigId = 1;
                cDown.m_cArrayFBsFrame.m_arrayAnalogFrame[1].SetValue(Pattern(24, 0x11));
                cDown.m_cArrayFBsFrame.m_arrayCStructSensorsFrame[0].SetValue(Pattern(6, 0x21));
                cDown.m_cArrayFBsFrame.m_arrayCStructSensorsFrame[6].SetValue(Pattern(6, 0x27));
                for (int i = 0; i < 5; i++)
                {
                    cDown.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].SetValue(Pattern(16, 0x41 + i));
                }
                // 50.5 and 2.5 are exact in binary, so comparing the frames' bytes is exact.
                cDown.m_cFreqValues.m_freq_threshold_value = 50.5f;
                cDown.m_cFreqValues.m_freq_unbalance_value = 2.5f;
                cDown.m_cArrayExecutorsFrame.m_arrayCStructExecutorsFrame[3].SetValue(Pattern(6, 0x71));
                CCommData_Config_8501_8502 cUp = (CCommData_Config_8501_8502)DownloadThenUpload(new CCommConfigApp_8501(),
                    line, cDown, new CCommData_Config_8501_8502());
                Assert.Equal(cDown.m_cBasicInfo.GetValue(), cUp.m_cBasicInfo.GetValue());
                Assert.Equal(cDown.m_cArrayFBsFrame.GetValue(), cUp.m_cArrayFBsFrame.GetValue());
                Assert.Equal(cDown.m_cFreqValues.GetValue(), cUp.m_cFreqValues.GetValue());
                Assert.Equal(cDown.m_cArrayExecutorsFrame.GetValue(), cUp.m_cArrayExecutorsFrame.GetValue());
                // The CRC sits at byte 438 of MCU 2, after 438 data bytes. It is read on the test
                // host's byte order.
                Assert.Equal(cDown.CalculateDataCRC(), BitConverter.ToUInt16(line.m_Relay.Memory[1], 438));
            }
        }

        /// <summary>
        /// The download reads the relay's password first: another one is refused before anything is written,
        /// the master password 0xAAAA passes
        /// </summary>
        [Fact]
        public void Download_WithAnotherPassword_IsRefused()
        {
            using (RelayLine line = new RelayLine("8903", 1234))
            {
                CCommConfigApp_8903 cApp = new CCommConfigApp_8903();
                cApp.SetCommPort(line.m_Port);
                // Both MCUs' first 434 bytes are taken before the refused download.
                byte[] before = line.m_Relay.Memory[0].Take(434).ToArray();
                Assert.ThrowsAny<Exception>(() => cApp.CommDownload(Config8903(4321)));
                Assert.Equal(before, line.m_Relay.Memory[0].Take(434));
                Assert.Equal(before, line.m_Relay.Memory[1].Take(434));

                CCommData_Config_8903 cMaster = Config8903(4321);
                // Only m_LocalPassword changes. The frame still carries 4321, so the relay
                // afterwards stores 4321.
                cMaster.m_LocalPassword = 0xAAAA;
                cApp.CommDownload(cMaster);
                Assert.Equal(4321, BitConverter.ToUInt16(line.m_Relay.Memory[0], 0));
            }
        }

        [Fact]
        public void WriteIntoFlash_KeepsTheConfigurationInBothMcus()
        {
            using (RelayLine line = new RelayLine("8903", 0))
            {
                for (int mcu = 0; mcu < 2; mcu++)
                {
                    // Memory is preloaded directly, so only the flash write is under test.
                    Bytes8903(Config8903(0)).CopyTo(line.m_Relay.Memory[mcu], 0);
                }
                CCommConfigApp_8903 cApp = new CCommConfigApp_8903();
                cApp.SetCommPort(line.m_Port);
                cApp.Comm_WriteIntoFlash();
                for (int mcu = 0; mcu < 2; mcu++)
                {
                    Assert.Equal(Bytes8903(Config8903(0)), line.m_Relay.Flash[mcu].Take(376));
                }
                line.m_Port.ClosePort();
                Assert.False(line.m_Port.IsOpend);
            }
        }

        /// <summary>
        /// CMonitor's reads: the monitor data and status of each MCU at the product's addresses, by the rules of
        /// CCommData_MonitorOperate_8501/MonitorStatus_8501 (function blocks 0x55/0xAA, MCU 1 measures PI1 and
        /// sin, MCU 2 PI2 and cos, the ADC reference set)
        /// </summary>
        [Fact]
        public void MonitorData_ReadFromEachMcu_Parses()
        {
            using (RelayLine line = new RelayLine("8501", 0))
            {
                CUartCommDoubleMcu cUart = new CUartCommDoubleMcu();
                cUart.SetPort(line.m_Port);
                byte[] operate1 = null, operate2 = null, status1 = null, status2 = null;
                // Each MCU is read on its own, so a mix-up of the two shows in the values below.
                cUart.ReadData_MCU1(CCommData_MonitorOperate_8501.ADDRESS_Monitor, CCommData_MonitorOperate_8501.LENGTH_Monitor, ref operate1);
                cUart.ReadData_MCU2(CCommData_MonitorOperate_8501.ADDRESS_Monitor, CCommData_MonitorOperate_8501.LENGTH_Monitor, ref operate2);
                cUart.ReadData_MCU1(CCommData_MonitorStatus_8501.ADDRESS_Monitor, CCommData_MonitorStatus_8501.LENGTH_Monitor, ref status1);
                cUart.ReadData_MCU2(CCommData_MonitorStatus_8501.ADDRESS_Monitor, CCommData_MonitorStatus_8501.LENGTH_Monitor, ref status2);

                Assert.Equal(40, operate1.Length);
                // The first 18 bytes are function-block states, each 0x55 or 0xAA.
                Assert.All(operate1.Take(18).Concat(operate2.Take(18)), b => Assert.True(b == 0x55 || b == 0xAA));
                Assert.Equal(50.0f, BitConverter.ToSingle(operate1, 20));
                Assert.Equal(49.5f, BitConverter.ToSingle(operate2, 20));
                // The ADC reference at offset 14 must be set on both MCUs.
                Assert.All(new[] { status1, status2 }, s => Assert.NotEqual(0, BitConverter.ToUInt16(s, 14)));
            }
        }

        /// <summary>
        /// The calibration window's steps in order: the four outputs, save, write into flash, read back
        /// </summary>
        [Fact]
        public void CalibrationSteps_ReachTheRelay_AndTheValuesReadBack()
        {
            using (RelayLine line = new RelayLine("8502", 0))
            {
                // Every value is a multiple of 1/16, exact in binary, so equality holds after the
                // bytes round trip.
                CDataCalibrate cData = new CDataCalibrate
                {
                    m_ao1_co_high = 20.125f, m_ao1_co_low = 4.0625f, m_ao1_vo_high = 10.5f, m_ao1_vo_low = 0.25f,
                    m_ao2_co_high = 19.875f, m_ao2_co_low = 3.9375f, m_ao2_vo_high = 9.75f, m_ao2_vo_low = 0.125f
                };
                CCommCalibrateApp cApp = new CCommCalibrateApp(cData, line.m_Port);
                // This is the calibration window's order. Each output step sends one command, 0x35
                // to 0x38.
                cApp.Cali_co_high();
                cApp.Cali_co_low();
                cApp.Cali_vo_high();
                cApp.Cali_vo_low();
                cApp.SaveCalibrationValue();
                cApp.Comm_WriteIntoFlash();
                // a command sent again after a late reply comes twice in a row
                byte[] commands = line.m_Relay.Calibrations.Where((c, i) => i == 0 || c != line.m_Relay.Calibrations[i - 1]).ToArray();
                // Save and the flash write are not recorded among these. Only the four output
                // steps are, in order.
                Assert.Equal(new byte[] { 0x35, 0x36, 0x37, 0x38 }, commands);
                for (int mcu = 0; mcu < 2; mcu++)
                {
                    byte[] flash = line.m_Relay.CalibrationFlash[mcu];
                    // 32 bytes hold the eight floats. The CRC over them follows at 32, and each
                    // MCU is checked.
                    Assert.Equal(CCrcTool.GetCRCValue(flash, 32), BitConverter.ToUInt16(flash, 32));
                }

                CDataCalibrate cBack = new CDataCalibrate();
                // A fresh CDataCalibrate shows the values came from the relay.
                new CCommCalibrateApp(cBack, line.m_Port).CommUpload();
                Assert.Equal(
                    new[] { 20.125f, 4.0625f, 10.5f, 0.25f, 19.875f, 3.9375f, 9.75f, 0.125f },
                    new[] { cBack.m_ao1_co_high, cBack.m_ao1_co_low, cBack.m_ao1_vo_high, cBack.m_ao1_vo_low,
                            cBack.m_ao2_co_high, cBack.m_ao2_co_low, cBack.m_ao2_vo_high, cBack.m_ao2_vo_low });
            }
        }

        /// <summary>
        /// A byte left on the line (a late answer to an earlier request) does not stand for the next reply: the
        /// port waits for the relay's own answer, which here comes after 250 ms
        /// </summary>
        [Fact]
        public void UnicastMessage_AfterAStrayByte_WaitsForTheReply()
        {
            using (RelayLine line = new RelayLine("8903", 0, false))
            using (System.IO.Ports.SerialPort devPort = new System.IO.Ports.SerialPort(line.m_Dev, 38400))
            {
                devPort.Open();
                CProtocalProcess cProtocal = new CProtocalProcess();
                // This is a 12-byte read at address 0, the same request the CRC test below uses.
                cProtocal.SetParam(1, 0, 12);
                byte[] request = cProtocal.GenerateTxBytes_Read();
                // Answer builds the reply without sending it. The thread below sends it.
                byte[] reply = line.m_Relay.Answer(request);
                // 0xE0 is also the byte that ends a frame (see WithCrc), so a port that took any
                // byte as the reply would stop here.
                devPort.Write(new byte[] { 0xE0 }, 0, 1);
                // The stray byte reaches the host side before the request goes out.
                Thread.Sleep(300);
                Thread device = new Thread(() =>
                {
                    byte[] buffer = new byte[request.Length];
                    // Read may return fewer bytes than asked for, so this loops until the whole
                    // request is in.
                    for (int n = 0; n < buffer.Length;)
                    {
                        n += devPort.Read(buffer, n, buffer.Length - n);
                    }
                    // 250 ms outlasts the first 100 ms wait, so the port resends and the reply
                    // lands in the 500 ms wait. The resent request stays unread on dev.
                    Thread.Sleep(250);
                    devPort.Write(reply, 0, reply.Length);
                });
                device.Start();
                byte[] received = null;
                line.m_Port.UnicastMessage(request, ref received);
                // Join before the assert, so the device thread's write has finished.
                device.Join();
                Assert.Equal(reply, received);
            }
        }

        /// <summary>
        /// A read reply is taken only when its CRC, index and length match the request
        /// </summary>
        [Fact]
        public void ProtocalProcess_RejectsReplyWithWrongCrcIndexOrLength()
        {
            RelayStandIn cRelay = new RelayStandIn(RelayProfile.For("8903"), 1234);
            CProtocalProcess cProtocal = new CProtocalProcess();
            cProtocal.SetParam(1, 0, 12);
            byte[] reply = cRelay.Answer(cProtocal.GenerateTxBytes_Read());
            // The reply's payload is MCU 1's first 12 bytes.
            Assert.Equal(cRelay.Memory[0].Take(12), cProtocal.ParseRxBytes_Read(reply));

            byte[] badCrc = (byte[])reply.Clone();
            // The reply ends with 2 CRC bytes and an end byte. This flips a bit of the CRC's low
            // byte.
            badCrc[reply.Length - 3] ^= 0x01;
            // Byte 3 changes and the CRC is recomputed, so a CRC check alone passes this frame.
            byte[] badIndex = WithCrc(reply.Take(reply.Length - 3), 3);
            // One payload byte is dropped with a valid CRC, so the frame is shorter than
            // requested.
            byte[] badLength = WithCrc(reply.Take(reply.Length - 4), -1);
            foreach (byte[] bad in new[] { badCrc, badIndex, badLength })
            {
                Assert.ThrowsAny<Exception>(() => cProtocal.ParseRxBytes_Read(bad));
            }
        }

        /// <summary>
        /// The reply bytes with byte `change` altered (none for -1) and a correct CRC and end
        /// </summary>
        private static byte[] WithCrc(System.Collections.Generic.IEnumerable<byte> bytes, int change)
        {
            // The 3 extra bytes hold the CRC and the end byte.
            byte[] frame = bytes.Concat(new byte[3]).ToArray();
            if (change >= 0)
            {
                frame[change]++;
            }
            // The CRC covers everything before those 3 bytes. BitConverter writes it low byte
            // first on a little-endian host.
            BitConverter.GetBytes(CCrcTool.GetCRCValue(frame, frame.Length - 3)).CopyTo(frame, frame.Length - 3);
            frame[frame.Length - 1] = 0xE0;
            return frame;
        }
    }
}

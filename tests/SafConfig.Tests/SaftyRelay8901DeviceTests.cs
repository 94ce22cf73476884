using SaftyRelay8901.CommUart;
using SaftyRelay8901.Complier;
using System;
using System.Linq;
using Xunit;
using ICommData_Config = SaftyRelay8903.CommUart.ICommData_Config;
using RelayLine = SafConfig.Tests.SaftyRelay8903DeviceTests.RelayLine;

namespace SafConfig.Tests
{
    /// <summary>
    /// SaftyRelay8901's download and upload (CCommConfigApp_8901 on 8903's port and two-MCU protocol) against
    /// the relay stand-in playing an 8901-2A, as the online bar drives them. The configuration is laid out as
    /// CComplier_8901 lays it (the compiler reads the canvas's WPF modules). A refusal's message comes from the
    /// program's WPF resources, which can't load here: the refusal shows as that exception, and the tests check
    /// that nothing was written.
    /// </summary>
    [Collection(nameof(SaftyRelay8903DeviceTests))]
    public class SaftyRelay8901DeviceTests
    {
        /// <summary>
        /// A configuration as CComplier_8901 lays it out, with the password the download is made with
        /// </summary>
        private static CCommData_Config_8901 Config(ushort localPassword)
        {
            CCommData_Config_8901 cData = SaftyRelay8901ConfigTests.NewConfig();
            // The password check goes by m_LocalPassword. The frame's m_Password is 0x1234, not
            // 1234, and the download still passes.
            cData.m_LocalPassword = localPassword;
            return cData;
        }

        private static byte[] Bytes(CCommData_Config_8901 cData)
        {
            return cData.m_cBasicInfo.GetValue().Concat(cData.m_cSensorFrame.GetValue()).Concat(cData.m_cArrayFBsFrame.GetValue()).ToArray();
        }

        /// <summary>
        /// Download writes the configuration into both MCUs (the CRC read back matches), and upload reads the
        /// same configuration and the firmware version back
        /// </summary>
        [Fact]
        public void Download_ThenUpload_GivesTheSameConfiguration()
        {
            using (RelayLine line = new RelayLine("8901", 1234))
            {
                CCommData_Config_8901 cDown = Config(1234);
                CCommConfigApp_8901 cApp = new CCommConfigApp_8901();
                cApp.SetCommPort(line.m_Port);
                cApp.CommDownload(cDown);
                Assert.Equal(100, cApp.Percent);
                // Both MCUs must hold the same 0xCC data bytes.
                Assert.All(line.m_Relay.Memory, image => Assert.Equal(Bytes(cDown), image.Take(0xCC)));
                // The CRC follows the data at 0xCC..0xCD.
                Assert.Equal(cDown.TransCRC_Uint16ToBytes(cDown.CalculateDataCRC()), line.m_Relay.Memory[0].Skip(0xCC).Take(2));

                ICommData_Config cUp = new CCommData_Config_8901();
                cApp.CommUpload(ref cUp);
                Assert.Equal(Bytes(cDown), Bytes((CCommData_Config_8901)cUp));
                Assert.Equal(1, ((CCommData_Config_8901)cUp).m_cFirmwareVer.m_FirmwareVer);
            }
        }

        /// <summary>
        /// The download first reads the relay's password: another one is refused before anything is written,
        /// the master password 0xAAAA (the manufacturer's) passes
        /// </summary>
        [Fact]
        public void Download_WithAnotherPassword_IsRefused_WhileTheMasterPasswordPasses()
        {
            using (RelayLine line = new RelayLine("8901", 1234))
            {
                CCommConfigApp_8901 cApp = new CCommConfigApp_8901();
                cApp.SetCommPort(line.m_Port);
                // 0xCE = the 0xCC data bytes plus the 2 CRC bytes.
                byte[] before = line.m_Relay.Memory[0].Take(0xCE).ToArray();

                // A refusal raises because its message needs WPF resources. The check below shows
                // neither MCU was written.
                Assert.ThrowsAny<Exception>(() => cApp.CommDownload(Config(1111)));
                Assert.All(line.m_Relay.Memory, image => Assert.Equal(before, image.Take(0xCE)));

                // The refused download above must not have locked the relay against this one.
                CCommData_Config_8901 cMaster = Config(0xAAAA);
                cApp.CommDownload(cMaster);
                Assert.All(line.m_Relay.Memory, image => Assert.Equal(Bytes(cMaster), image.Take(0xCC)));
            }
        }
    }
}

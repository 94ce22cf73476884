/*
 * Tests the byte layout of the 8901 config frames, reading them back, and clearing them. NewConfig
 * sets distinct values in the basic info, sensor slot 1 and FB 17, the last of 18, so each value
 * can be found in the joined image.
 */
using LocalTool.Tools;
using SaftyRelay8901.Complier;
using System.Linq;
using Xunit;

namespace SafConfig.Tests
{
    public class SaftyRelay8901ConfigTests
    {
        /// <summary>
        /// The multi-byte values show the byte order: 0x1234 is expected as 34 12, and 0x0102 as 02
        /// 01.
        /// </summary>
        internal static CCommData_Config_8901 NewConfig()
        {
            CCommData_Config_8901 cData = new CCommData_Config_8901();
            cData.m_cBasicInfo.m_Password = 0x1234;
            cData.m_cBasicInfo.m_Type = 2;
            cData.m_cBasicInfo.m_ConfigId = 7;
            cData.m_cBasicInfo.m_MbSlaveAddr = 9;
            cData.m_cSensorFrame.m_arraySensorType[1] = 3;
            cData.m_cSensorFrame.m_arraySensorAddr[1] = 4;
            CCommData_Config_8901.CStructFBsFrame cFB = cData.m_cArrayFBsFrame.m_arrayCStructFBsFrame[17];
            cFB.m_TypeCode = 110;
            cFB.m_IndexIn1 = 101;
            cFB.m_IndexIn3 = 0xA0;
            cFB.m_IndexIn4 = 0x0F;
            cFB.m_IndexOut = 3;
            cFB.m_PositionX = 0x0102;
            cFB.m_PositionY = 0x0304;
            return cData;
        }

        /// <summary>
        /// The frames the download writes (basic info at 0x00, sensors at 0x0C, 18 FBs of 10 bytes at 0x18)
        /// lie end to end, and the CRC written at 0xCC is the CRC of those 204 bytes
        /// </summary>
        [Fact]
        public void Frames_LieAtTheDownloadAddresses_AndTheCrcCoversThem()
        {
            CCommData_Config_8901 cData = NewConfig();
            byte[] image = cData.m_cBasicInfo.GetValue()
                .Concat(cData.m_cSensorFrame.GetValue())
                .Concat(cData.m_cArrayFBsFrame.GetValue()).ToArray();

            // 0xCC is 204 bytes: 12 of basic info, 12 of sensors, then 18 FBs of 10 bytes (180)
            // starting at 0x18.
            Assert.Equal(0xCC, image.Length);
            // The password comes low byte first, followed by type, config id and slave address.
            Assert.Equal(new byte[] { 0x34, 0x12, 2, 7, 9 }, image.Take(5).ToArray());
            Assert.Equal(CCommData_Config_8901.CStructSensorsFrame.ADDRESS_Sensors, CCommData_Config_8901.CStructBasicInfo.LENGTH_BasicInfo);
            // Sensor types come first and addresses 6 bytes later, so slot 1 is at 0x0D for its
            // type and 0x13 for its address.
            Assert.Equal(3, image[0x0C + 1]);
            Assert.Equal(4, image[0x0C + 6 + 1]);
            // 0x18 + 17 * 10 = 194 (0xC2). The bytes are type, in1, in2 (left 0), in3, in4, out,
            // then X and Y each low byte first.
            int fb = CCommData_Config_8901.CStructFBsFrame.ADDRESS_FB + 17 * CCommData_Config_8901.CStructFBsFrame.LENGTH_FB;
            Assert.Equal(new byte[] { 110, 101, 0, 0xA0, 0x0F, 3, 0x02, 0x01, 0x04, 0x03 }, image.Skip(fb).Take(10).ToArray());
            // The CRC covers all 204 bytes and is sent low byte first.
            ushort crc = cData.CalculateDataCRC();
            Assert.Equal(CCrcTool.GetCRCValue(image, image.Length), crc);
            Assert.Equal(new byte[] { (byte)crc, (byte)(crc >> 8) }, cData.TransCRC_Uint16ToBytes(crc));
        }

        /// <summary>
        /// What an upload reads back (each frame's bytes) gives the same fields and the same CRC
        /// </summary>
        [Fact]
        public void Frames_ReadBack_GiveTheSameFieldsAndCrc()
        {
            CCommData_Config_8901 cSent = NewConfig();
            CCommData_Config_8901 cRead = new CCommData_Config_8901();
            // Each frame of a fresh config is filled from the bytes the sent frame gives, as an
            // upload would read them.
            cRead.m_cBasicInfo.SetValue(cSent.m_cBasicInfo.GetValue());
            cRead.m_cSensorFrame.SetValue(cSent.m_cSensorFrame.GetValue());
            for (int i = 0; i < 18; i++)
            {
                cRead.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].SetValue(cSent.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].GetValue());
            }

            Assert.Equal(0x1234, cRead.m_cBasicInfo.m_Password);
            Assert.Equal(7, cRead.m_cBasicInfo.m_ConfigId);
            Assert.Equal(9, cRead.m_cBasicInfo.m_MbSlaveAddr);
            Assert.Equal(2, cRead.m_cBasicInfo.m_Type);
            CCommData_Config_8901.CStructFBsFrame cFB = cRead.m_cArrayFBsFrame.m_arrayCStructFBsFrame[17];
            Assert.Equal(new object[] { (byte)110, (byte)101, (byte)0xA0, (byte)0x0F, (byte)3, (ushort)0x0102, (ushort)0x0304 },
                new object[] { cFB.m_TypeCode, cFB.m_IndexIn1, cFB.m_IndexIn3, cFB.m_IndexIn4, cFB.m_IndexOut, cFB.m_PositionX, cFB.m_PositionY });
            Assert.Equal(cSent.CalculateDataCRC(), cRead.CalculateDataCRC());
        }

        /// <summary>
        /// Compiling starts from cleared frames: ClearData empties sensors and FBs but keeps the basic info
        /// </summary>
        [Fact]
        public void ClearData_KeepsTheBasicInfo()
        {
            CCommData_Config_8901 cData = NewConfig();
            // ClearData should zero the whole sensor and FB frames while leaving the first five
            // basic-info bytes as set.
            cData.ClearData();

            Assert.Equal(new byte[] { 0x34, 0x12, 2, 7, 9 }, cData.m_cBasicInfo.GetValue().Take(5).ToArray());
            Assert.All(cData.m_cSensorFrame.GetValue(), b => Assert.Equal(0, b));
            Assert.All(cData.m_cArrayFBsFrame.GetValue(), b => Assert.Equal(0, b));
        }
    }
}

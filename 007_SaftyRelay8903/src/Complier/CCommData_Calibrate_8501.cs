/*
 * Holds the calibration values of the two analog outputs and computes the checksum stored with
 * them. Each output is a CStructCalibrate of four floats packed into 16 bytes. CalculateDataCRC
 * runs CCrcTool over AO1 followed by AO2, 32 bytes in all. The result is written at address 32,
 * just after the two blocks, as the two bytes from TransCRC_Uint16ToBytes.
 */
using LocalTool.Tools;
using System;
using System.Linq;

namespace SaftyRelay8903.Complier
{
    /// <summary>
    /// 8501/8502 模拟量输出的标定数据 (标定空间): AO1 地址 0, AO2 地址 16, 各 16 字节;
    /// 校验和写在地址 32, 为 AO1、AO2 拼接后的 CRC
    /// </summary>
    public class CCommData_Calibrate_8501 : CommUart.ICommData_Calibrate
    {
        public const ushort ADDRESS_Crc_Write = 32;

        public CStructCalibrate_AO1 m_CStructCalibrate_AO1 = new CStructCalibrate_AO1();
        public CStructCalibrate_AO2 m_CStructCalibrate_AO2 = new CStructCalibrate_AO2();

        public ushort CalculateDataCRC()
        {
            // The order must stay AO1 then AO2, matching their addresses 0 and 16; swapping them
            // changes the CRC.
            byte[] value = m_CStructCalibrate_AO1.GetValue().Concat(m_CStructCalibrate_AO2.GetValue()).ToArray();
            return CCrcTool.GetCRCValue(value, value.Length);
        }

        public ushort GetAddress_CRC_Write()
        {
            return ADDRESS_Crc_Write;
        }

        public byte[] TransCRC_Uint16ToBytes(ushort crc)
        {
            // BitConverter uses the machine's byte order, which is little-endian on x86 and x64,
            // so the CRC goes out low byte first there.
            return BitConverter.GetBytes(crc);
        }

        /// <summary>
        /// 一路模拟量输出的标定值 (16 字节, 小端 float): 电流高 0, 电流低 4, 电压高 8, 电压低 12
        /// </summary>
        public class CStructCalibrate
        {
            public const byte LENGTH = 16;

            public float m_co_high_value;
            public float m_co_low_value;
            public float m_vo_high_value;
            public float m_vo_low_value;

            /// <summary>
            /// Reads four floats at offsets 0, 4, 8 and 12, so bytes needs at least 16 elements
            /// from index 0; any extra bytes are ignored.
            /// </summary>
            public void SetValue(byte[] bytes)
            {
                m_co_high_value = BitConverter.ToSingle(bytes, 0);
                m_co_low_value = BitConverter.ToSingle(bytes, 4);
                m_vo_high_value = BitConverter.ToSingle(bytes, 8);
                m_vo_low_value = BitConverter.ToSingle(bytes, 12);
            }

            public byte[] GetValue()
            {
                // Produces exactly LENGTH (16) bytes in the same order SetValue reads them, so
                // calling GetValue after SetValue returns the same block.
                return BitConverter.GetBytes(m_co_high_value)
                    .Concat(BitConverter.GetBytes(m_co_low_value))
                    .Concat(BitConverter.GetBytes(m_vo_high_value))
                    .Concat(BitConverter.GetBytes(m_vo_low_value))
                    .ToArray();
            }
        }

        /// <summary>
        /// 模拟量输出 1 的标定值
        /// </summary>
        public class CStructCalibrate_AO1 : CStructCalibrate
        {
        }

        /// <summary>
        /// 模拟量输出 2 的标定值
        /// </summary>
        public class CStructCalibrate_AO2 : CStructCalibrate
        {
        }
    }
}

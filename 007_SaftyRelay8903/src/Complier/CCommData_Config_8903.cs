/*
 * Models the 8903 configuration image as byte-backed frames and computes its checksum. Basic info
 * is one 12-byte frame, and CStructArrayFBFrame holds fixed arrays of 10 sensor, 24 logic and 4
 * executor frames. Their GetValue results are joined in address order, and CalculateDataCRC uses
 * that same byte sequence. The properties on each frame read and write its byte buffer directly,
 * so the buffer is the only storage and a field edit shows up in the next GetValue.
 */
using LocalTool.Tools;
using System;
using System.Linq;

namespace SaftyRelay8903.Complier
{
    /// <summary>
    /// 8903 的配置数据包, 地址与长度同 CCommConfigApp_8903 的下载/上装:
    /// 基本信息 0 (12 字节), 传感器 12 + 6·i (10 个), 逻辑块 72 + 12·i (24 个),
    /// 执行器 360 + 4·i (4 个), 写入校验和 376, 固件版本 378, 监控数据 380 与 412, 读回校验和 432
    /// </summary>
    class CCommData_Config_8903 : CommUart.ICommData_Config
    {
        /// <summary>
        /// The CRC is read back from a different address than the one it is written to; these
        /// helpers supply only the addresses and the two-byte conversion.
        /// </summary>
        public const ushort ADDRESS_Crc_Read = 432;
        public const ushort ADDRESS_Crc_Write = 376;
        public const byte LENGTH_Crc = 2;

        public CStructBasicInfo m_CStructBasicInfo = new CStructBasicInfo();
        public CStructArrayFBFrame m_CStructArrayFBFrame = new CStructArrayFBFrame();
        public CStructFirmwareVer m_CStructFirmwareVer = new CStructFirmwareVer();
        /// <summary>
        /// Not part of the checksummed bytes, and ClearData does not touch it.
        /// </summary>
        public ushort m_LocalPassword;

        /// <summary>
        /// 清除传感器、逻辑块与执行器, 基本信息保留
        /// </summary>
        public void ClearData()
        {
            // Replaces every sensor, logic and executor frame with a new zeroed one; basic info,
            // firmware version and m_LocalPassword keep their values.
            m_CStructArrayFBFrame.ClearData();
        }

        /// <summary>
        /// 校验和: 基本信息、传感器、逻辑块、执行器按地址顺序拼接 (0~375)
        /// </summary>
        public ushort CalculateDataCRC()
        {
            // Basic info (12 bytes) comes first, then the function-block frames. Logic frames
            // start at 72, and 24 × 12 = 288 bytes run to 359. The 4 × 4 executor bytes then end
            // at 375, just before the CRC at 376.
            byte[] value = m_CStructBasicInfo.GetValue().Concat(m_CStructArrayFBFrame.GetValue()).ToArray();
            return CCrcTool.GetCRCValue(value, value.Length);
        }

        public ushort GetAddress_CRC_Read()
        {
            return ADDRESS_Crc_Read;
        }

        public ushort GetAddress_CRC_Write()
        {
            return ADDRESS_Crc_Write;
        }

        public byte GetLength_CRC()
        {
            return LENGTH_Crc;
        }

        public ushort TransCRC_BytesToUint16(byte[] bytes)
        {
            // Fewer than two bytes yields 0 instead of an exception; when more are given, only the
            // first two are used.
            if (bytes.Count() < 2)
            {
                return 0;
            }
            return BitConverter.ToUInt16(bytes, 0);
        }

        public byte[] TransCRC_Uint16ToBytes(ushort crc)
        {
            return BitConverter.GetBytes(crc);
        }

        /// <summary>
        /// 用户密码帧 (地址 0, 2 字节), 同 8501
        /// </summary>
        public class CStructPassword : CCommData_Config_8501_8502.CStructPassword
        {
        }

        /// <summary>
        /// 传感器帧 (6 字节: 类型、输出地址、X、Y), 同 8501
        /// </summary>
        public class CStructSensorFrame : CCommData_Config_8501_8502.CStructSensorFrame
        {
        }

        /// <summary>
        /// 固件版本 (地址 378, 1 字节), 同 8501
        /// </summary>
        public class CStructFirmwareVer : CCommData_Config_8501_8502.CStructFirmwareVer
        {
        }

        /// <summary>
        /// 定长的一帧: 按字节存放, 多字节值低字节在前
        /// </summary>
        public class CStructFrame
        {
            /// <summary>
            /// Its length is fixed at construction, and SetValue copies into it rather than
            /// replacing it, so the length never changes.
            /// </summary>
            protected byte[] byteData;

            public CStructFrame(int length)
            {
                byteData = new byte[length];
            }

            public void SetValue(byte[] bytes)
            {
                // Copies byteData.Length bytes from the start of bytes. A shorter source makes
                // Array.Copy throw, and extra bytes are ignored.
                Array.Copy(bytes, byteData, byteData.Length);
            }

            public byte[] GetValue()
            {
                // Returns a copy, so editing the returned array does not change the frame.
                return (byte[])byteData.Clone();
            }

            protected ushort GetUInt16(int offset)
            {
                // Uses BitConverter's machine byte order, low byte first on x86 and x64; offset
                // must leave two bytes inside the buffer.
                return BitConverter.ToUInt16(byteData, offset);
            }

            protected void SetUInt16(int offset, ushort value)
            {
                BitConverter.GetBytes(value).CopyTo(byteData, offset);
            }
        }

        /// <summary>
        /// 基本信息帧 (地址 0, 12 字节): 密码 0~1, 型号 2, 配置 ID 3, 从站地址 4, 其余保留
        /// </summary>
        public class CStructBasicInfo : CStructFrame
        {
            public const UInt16 ADDRESS_BasicInfo = 0x00;
            public const byte LENGTH_BasicInfo = 12;

            public CStructBasicInfo() : base(LENGTH_BasicInfo) { }

            /// <summary>
            /// Spans bytes 0 and 1; for example, setting 1234 (0x04D2) stores 0xD2 at 0 and 0x04 at
            /// 1 on a little-endian machine.
            /// </summary>
            public ushort m_Password { get { return GetUInt16(0); } set { SetUInt16(0, value); } }

            public byte m_Type { get { return byteData[2]; } set { byteData[2] = value; } }

            public byte m_ConfigId { get { return byteData[3]; } set { byteData[3] = value; } }

            public byte m_MbSlaveAddr { get { return byteData[4]; } set { byteData[4] = value; } }
        }

        /// <summary>
        /// 逻辑块帧 (12 字节): 类型 0, 输入 1~4 的地址 1~4, 输出地址 5, 时间参数 6~7, X 8~9, Y 10~11
        /// </summary>
        public class CStructLogicFrame : CStructFrame
        {
            public const byte LENGTH = 12;

            public CStructLogicFrame() : base(LENGTH) { }

            public byte m_Function_type { get { return byteData[0]; } set { byteData[0] = value; } }

            public byte m_Function_in1_add { get { return byteData[1]; } set { byteData[1] = value; } }

            public byte m_Function_in2_add { get { return byteData[2]; } set { byteData[2] = value; } }

            public byte m_Function_in3_add { get { return byteData[3]; } set { byteData[3] = value; } }

            public byte m_Function_in4_add { get { return byteData[4]; } set { byteData[4] = value; } }

            public byte m_Function_out_add { get { return byteData[5]; } set { byteData[5] = value; } }

            /// <summary>
            /// m_Time_par, m_PositionX and m_PositionY fill bytes 6 to 11, so the 12-byte frame has
            /// no spare byte.
            /// </summary>
            public ushort m_Time_par { get { return GetUInt16(6); } set { SetUInt16(6, value); } }

            public ushort m_PositionX { get { return GetUInt16(8); } set { SetUInt16(8, value); } }

            public ushort m_PositionY { get { return GetUInt16(10); } set { SetUInt16(10, value); } }
        }

        /// <summary>
        /// 执行器帧 (4 字节): X 0~1, Y 2~3; 执行器的序号即输出通道
        /// </summary>
        public class CStructExecutorFrame : CStructFrame
        {
            public const byte LENGTH = 4;

            public CStructExecutorFrame() : base(LENGTH) { }

            public ushort m_PositionX { get { return GetUInt16(0); } set { SetUInt16(0, value); } }

            public ushort m_PositionY { get { return GetUInt16(2); } set { SetUInt16(2, value); } }
        }

        /// <summary>
        /// 传感器、逻辑块与执行器的组合帧 (地址 12~375)
        /// </summary>
        public class CStructArrayFBFrame
        {
            const int NumMaxSensors = 10;
            const int NumMaxLogics = 24;
            const int NumMaxExecutors = 4;
            public CStructSensorFrame[] m_arraySensor = new CStructSensorFrame[NumMaxSensors];
            public CStructLogicFrame[] m_arrayLogic = new CStructLogicFrame[NumMaxLogics];
            public CStructExecutorFrame[] m_arrayExecutor = new CStructExecutorFrame[NumMaxExecutors];

            /// <summary>
            /// Filling the arrays here means no element is ever null, so GetValue and GetNumAll
            /// work on a fresh object.
            /// </summary>
            public CStructArrayFBFrame()
            {
                ClearData();
            }

            /// <summary>
            /// 帧的总数 (每帧一次读写)
            /// </summary>
            public int GetNumAll()
            {
                // With the fixed sizes above this is 10 + 24 + 4 = 38.
                return m_arraySensor.Length + m_arrayLogic.Length + m_arrayExecutor.Length;
            }

            public void ClearData()
            {
                for (int i = 0; i < m_arraySensor.Length; i++)
                {
                    m_arraySensor[i] = new CStructSensorFrame();
                }
                for (int i = 0; i < m_arrayLogic.Length; i++)
                {
                    m_arrayLogic[i] = new CStructLogicFrame();
                }
                for (int i = 0; i < m_arrayExecutor.Length; i++)
                {
                    m_arrayExecutor[i] = new CStructExecutorFrame();
                }
            }

            /// <summary>
            /// 按地址顺序拼接: 传感器、逻辑块、执行器
            /// </summary>
            public byte[] GetValue()
            {
                // The order is sensors, then logic, then executors; it must match the device
                // layout because the same bytes feed the CRC.
                return m_arraySensor.SelectMany(f => f.GetValue())
                    .Concat(m_arrayLogic.SelectMany(f => f.GetValue()))
                    .Concat(m_arrayExecutor.SelectMany(f => f.GetValue()))
                    .ToArray();
            }
        }
    }
}

/*
 * Models a safety relay configuration image as a tree of fixed-size byte buffers and computes a
 * CRC over it. Each nested struct class keeps a private byteData array next to typed backing
 * fields. Property setters write both the field and its bytes, SetValue copies incoming bytes and
 * re-derives the fields, and GetValue returns a fresh copy of the buffer. The outer class owns one
 * instance of each struct, and CalculateDataCRC concatenates basic info, the function-block array,
 * the frequency values and the executor array in that order before hashing them with CCrcTool.
 * Multi-byte values go through BitConverter, so their byte order is the machine's, and the
 * class-level CRC conversions use the same convention.
 */
using LocalTool.Tools;
using System;
using System.Linq;
using System.Text;

namespace SaftyRelay8903.Complier
{
    /// <summary>
    /// Implements CommUart.ICommData_Config. The ADDRESS constants on the nested classes place the
    /// struct buffers end to end: basic info starts at 0, analog blocks at 8, sensors at 56,
    /// function blocks at 100, frequency values at 388 (0x0184) and executors at 396 (0x018C).
    /// </summary>
    class CCommData_Config_8501_8502: CommUart.ICommData_Config
    {
        public const ushort ADDRESS_Crc_Read = 504;
        /// <summary>
        /// 438 equals the byte count CalculateDataCRC hashes (8 + 380 + 8 + 42), so in the write
        /// layout the CRC sits directly after the last executor byte. The firmware version at
        /// 0x01B8 (440) follows the two CRC bytes.
        /// </summary>
        public const ushort ADDRESS_Crc_Write = 438;
        /// <summary>
        /// Two bytes matches the ushort from CalculateDataCRC and the array built by
        /// TransCRC_Uint16ToBytes.
        /// </summary>
        public const byte LENGTH_Crc = 2;

        /// <summary>
        /// Each sub-structure is created once along with the outer object, and this class never
        /// reassigns these fields, so references to these objects stay valid.
        /// </summary>
        public CStructBasicInfo m_cBasicInfo = new CStructBasicInfo();
        public CStructArrayFBsFrame m_cArrayFBsFrame = new CStructArrayFBsFrame();
        public CStructArrayExecutorsFrame m_cArrayExecutorsFrame = new CStructArrayExecutorsFrame();
        public CStructFreqValues m_cFreqValues = new CStructFreqValues();
        public CStructFirmwareVer m_cFirmwareVer = new CStructFirmwareVer();
        public ushort m_LocalPassword;

        /// <summary>
        /// Resets only the function-block, analog and sensor frames. Basic info, frequency values,
        /// executors and firmware version keep whatever was last set.
        /// </summary>
        public void ClearData()
        {
            // Replaces every element of the frame arrays with a new instance, so a reference a
            // caller kept to an individual frame no longer belongs to this image.
            m_cArrayFBsFrame.ClearData();

        }
        /// <summary>
        /// Builds the CRC input by appending GetValue copies in a fixed order: 8 bytes of basic
        /// info, 380 bytes of analog, sensor, padding and function-block data, 8 bytes of frequency
        /// values, then 42 bytes of executors, 438 bytes in all. The firmware version is not part
        /// of the input. Reordering the parts or changing any struct length changes the resulting
        /// CRC.
        /// </summary>
        public ushort CalculateDataCRC()
        {
            // Starting from an empty array lets every step use the same Concat pattern. Each
            // ToArray materialises a new array, so the intermediates are independent copies.
            byte[] result = new byte[0];

            byte[] value_basicInfo = m_cBasicInfo.GetValue();
            byte[] value_result1 = result.Concat(value_basicInfo).ToArray();

            byte[] value_arrayFBs = m_cArrayFBsFrame.GetValue();
            byte[] value_result2 = value_result1.Concat(value_arrayFBs).ToArray();

            byte[] value_FreqValues = m_cFreqValues.GetValue();
            byte[] value_result3 = value_result2.Concat(value_FreqValues).ToArray();

            byte[] value_arrayExecutors = m_cArrayExecutorsFrame.GetValue();
            byte[] value_result4 = value_result3.Concat(value_arrayExecutors).ToArray();

            // The full length is passed so the whole 438-byte buffer is hashed. Count() on an
            // array gives its Length.
            return CCrcTool.GetCRCValue(value_result4, value_result4.Count());
        }
        /// <summary>
        /// 获取通讯帧里面crc码的位置(读)
        /// </summary>
        /// <returns></returns>
        public ushort GetAddress_CRC_Read()
        {
            return ADDRESS_Crc_Read;
        }
        /// <summary>
        /// 获取通讯帧里面crc码的位置(写)
        /// </summary>
        /// <returns></returns>
        public ushort GetAddress_CRC_Write()
        {
            return ADDRESS_Crc_Write;
        }
        /// <summary>
        /// 获取通讯帧里面crc码的长度
        /// </summary>
        /// <returns></returns>
        public byte GetLength_CRC()
        {
            return LENGTH_Crc;
        }

        //将crc从byte数组转为uint16
        public ushort TransCRC_BytesToUint16(byte[] bytes)
        {
            // Fewer than two bytes yields 0 rather than an exception, so a returned 0 can also
            // mean the input was too short.
            if(bytes.Count() < 2)
            {
                return 0;
            }
            try
            {
                // Reads the first two bytes in the machine's byte order, the inverse of
                // TransCRC_Uint16ToBytes; bytes past index 1 are ignored. On a little-endian
                // machine {0x34, 0x12} gives 0x1234. The catch rethrows unchanged, so exceptions
                // reach the caller as raised.
                return BitConverter.ToUInt16(bytes, 0);
            }
            catch (Exception)
            {
                throw;
            }
        }

        //将crc的uint16类型转为byte数组
        public byte[] TransCRC_Uint16ToBytes(ushort crc)
        {
            // Returns both bytes of BitConverter.GetBytes in order, so on a little-endian machine
            // 0x1234 becomes {0x34, 0x12}. Passing that back to TransCRC_BytesToUint16 gives
            // 0x1234 again.
            return new byte[] {BitConverter.GetBytes(crc)[0],
                               BitConverter.GetBytes(crc)[1] };
        }


        /// <summary>
        /// 帧10、基本信息帧
        /// </summary>
        public class CStructBasicInfo
        {
            public const UInt16 ADDRESS_BasicInfo = 0x00;
            public const byte LENGTH_BasicInfo = 8;
            ushort password;

            /// <summary>
            /// Writing the buffer inside the setter keeps GetValue and the CRC in step with the
            /// property without a separate serialise step.
            /// </summary>
            public ushort m_Password
            {
                get { return password; }
                set
                {
                    password = value;
                    byteData[0] = BitConverter.GetBytes(value)[0];
                    byteData[1] = BitConverter.GetBytes(value)[1];
                }
            }
            byte type;
            public byte m_Type
            {
                get { return type; }
                set
                {
                    type = value;
                    byteData[2] = value;
                }
            }
            byte configID;
            public byte m_ConfigId
            {
                get { return configID; }
                set
                {
                    configID = value;
                    byteData[3] = value;
                }
            }
            
            byte mbSlaveAddr;
            public byte m_MbSlaveAddr
            {
                get { return mbSlaveAddr; }
                set
                {
                    mbSlaveAddr = value;
                    byteData[4] = value;
                }
            }

            /// <summary>
            /// Backing store that GetValue copies and CalculateDataCRC hashes. It starts as eight
            /// zero bytes.
            /// </summary>
            byte[] byteData = new byte[LENGTH_BasicInfo];
            /// <summary>
            /// Zeroes all eight bytes and, through SetValue, every typed field.
            /// </summary>
            public void ClearData()
            {
                byte[] bytes = new byte[LENGTH_BasicInfo];
                SetValue(bytes);
            }
            /// <summary>
            /// Needs at least eight bytes. A shorter array throws IndexOutOfRangeException partway
            /// through the copy, leaving byteData partly overwritten and the typed fields stale.
            /// Extra bytes are ignored.
            /// </summary>
            public void SetValue(byte[] bytes)
            {
                try
                {
                    for (int i = 0; i < LENGTH_BasicInfo; i++)
                    {
                        byteData[i] = bytes[i];
                    }
                    // Fields are re-derived after the copy. Password and slave address go through
                    // their setters, which rewrite the same bytes they just read, so the buffer
                    // ends unchanged.
                    type = byteData[2];
                    configID = byteData[3];
                    m_Password = BitConverter.ToUInt16(byteData, 0);
                    m_MbSlaveAddr = byteData[4];
                }
                catch (Exception)
                {
                    throw;
                }
            }
            /// <summary>
            /// Returns a new array so callers cannot alter byteData behind the typed fields.
            /// </summary>
            public byte[] GetValue()
            {
                try
                {
                    byte[] bytes1 = new byte[LENGTH_BasicInfo];
                    for (int j = 0; j < LENGTH_BasicInfo; j++)
                    {
                        bytes1[j] = byteData[j];
                    }
                    return bytes1;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            
        }



        /// <summary>
        /// 频率阈值
        /// </summary>
        public class CStructFreqValues
        {
            public const UInt16 ADDRESS = 0x0184;
            public const byte LENGTH = 8;

            float _freq_threshold_value;

            public float m_freq_threshold_value
            {
                get { return _freq_threshold_value; }
                set
                {
                    _freq_threshold_value = value;
                    byte[] buff = BitConverter.GetBytes(value);
                    // BitConverter.GetBytes for a float returns four bytes, so this loop fills
                    // bytes 0–3.
                    for (int i = 0; i < buff.Length; i++)
                    {
                        byteData[0 + i] = buff[i];
                    }
                }
            }
            float _freq_unbalance_value;
            public float m_freq_unbalance_value
            {
                get { return _freq_unbalance_value; }
                set
                {
                    _freq_unbalance_value = value;
                    byte[] buff = BitConverter.GetBytes(value);
                    // Same four-byte copy, shifted to bytes 4–7.
                    for (int i = 0; i < buff.Length; i++)
                    {
                        byteData[4 + i] = buff[i];
                    }
                }
            }

            byte[] byteData = new byte[LENGTH];
            public void ClearData()
            {
                byte[] bytes = new byte[LENGTH];
                SetValue(bytes);
            }

            //将byte数组转为结构中的变量值，结构中变量类型见定义
            public void SetValue(byte[] bytes)
            {
                try
                {
                    for (int i = 0; i < LENGTH; i++)
                    {
                        byteData[i] = bytes[i];
                    }
                    // Skip/Take slices each four-byte group into its own array so ToSingle can
                    // read from index 0.
                    _freq_threshold_value = BitConverter.ToSingle(byteData.Skip(0).Take(4).ToArray(), 0);
                    _freq_unbalance_value = BitConverter.ToSingle(byteData.Skip(4).Take(4).ToArray(), 0);

                }
                catch (Exception)
                {
                    throw;
                }
            }
            //将结构中的变量值转为byte数组，结构中变量类型见定义
            public byte[] GetValue()
            {
                try
                {
                    byte[] bytes1 = new byte[LENGTH];
                    for (int j = 0; j < LENGTH; j++)
                    {
                        bytes1[j] = byteData[j];
                    }
                    return bytes1;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// 帧0、用户密码帧
        /// </summary>
        public class CStructPassword
        {
            public const UInt16 ADDRESS = 0x00;
            ushort password;
            public ushort m_Password
            {
                get { return password; }
                set
                {
                    password = value;
                    byteData[0] = BitConverter.GetBytes(value)[0];
                    byteData[1] = BitConverter.GetBytes(value)[1];
                }
            }

            public const byte LENGTH = 2;
            byte[] byteData = new byte[LENGTH];
            /// <summary>
            /// Copies as many bytes as the input holds. More than two throws
            /// IndexOutOfRangeException. A single byte overwrites only byte 0 and keeps byte 1 from
            /// before. An empty array copies nothing, and the password is re-read from the old
            /// buffer.
            /// </summary>
            public void SetValue(byte[] bytes)
            {
                try
                {
                    for (int i = 0; i < bytes.Count(); i++)
                    {
                        byteData[i] = bytes[i];
                    }
                    password = BitConverter.ToUInt16(byteData, 0);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            public byte[] GetValue()
            {
                try
                {
                    // Sized from byteData rather than LENGTH. They are equal because byteData is
                    // allocated with LENGTH.
                    byte[] bytes1 = new byte[byteData.Count()];
                    for (int j = 0; j < byteData.Count(); j++)
                    {
                        bytes1[j] = byteData[j];
                    }
                    return bytes1;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// 帧1、传感器配置帧
        /// </summary>
        public class CStructSensorFrame
        {
            public const UInt16 ADDRESS = 0x0038;
            byte _Sensor_type;
            public byte m_Sensor_type
            {
                get { return _Sensor_type; }
                set
                {
                    _Sensor_type = value;
                    byteData[0] = value;
                }
            }
            byte _Sensor_add;
            public byte m_Sensor_add
            {
                get { return _Sensor_add; }
                set
                {
                    _Sensor_add = value;
                    byteData[1] = value;
                }
            }
            ushort positionX;
            public ushort m_PositionX
            {
                get { return positionX; }
                set
                {
                    positionX = value;
                    byteData[2] = BitConverter.GetBytes(value)[0];
                    byteData[3] = BitConverter.GetBytes(value)[1];
                }
            }
            ushort positionY;
            public ushort m_PositionY
            {
                get { return positionY; }
                set
                {
                    positionY = value;
                    byteData[4] = BitConverter.GetBytes(value)[0];
                    byteData[5] = BitConverter.GetBytes(value)[1];
                }
            }
            public const byte LENGTH = 6;
            byte[] byteData = new byte[LENGTH];

            /// <summary>
            /// Same copy rule as the password frame: up to six bytes are taken, more throws, and
            /// fewer leave the tail from before.
            /// </summary>
            public void SetValue(byte[] bytes)
            {
                try
                {
                    for (int i = 0; i < bytes.Count(); i++)
                    {
                        byteData[i] = bytes[i];
                    }
                    // Type and address go through setters that write back the byte just read; the
                    // positions are read directly.
                    m_Sensor_type = byteData[0];
                    m_Sensor_add = byteData[1];

                    positionX = BitConverter.ToUInt16(byteData, 2);
                    positionY = BitConverter.ToUInt16(byteData, 4);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            public byte[] GetValue()
            {
                try
                {
                    byte[] bytes1 = new byte[byteData.Count()];
                    for (int j = 0; j < byteData.Count(); j++)
                    {
                        bytes1[j] = byteData[j];
                    }
                    return bytes1;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// 帧2、模拟量功能块配置帧
        /// </summary>
        public class CStruct_Analog_Frame
        {
            public const byte bTRUE = 0x55;
            public const byte bFALSE = 0xAA;
            public const UInt16 ADDRESS = 0x0008;
            public const byte LENGTH = 24;
            byte _function_type;
            public byte m_function_type
            {
                get { return _function_type; }
                set
                {
                    _function_type = value;
                    byteData[0] = value;
                }
            }
            byte _function_in1_add;
            public byte m_function_in1_add
            {
                get { return _function_in1_add; }
                set
                {
                    _function_in1_add = value;
                    byteData[1] = value;
                }
            }
            byte _function_out_add;
            public byte m_function_out_add
            {
                get { return _function_out_add; }
                set
                {
                    _function_out_add = value;
                    byteData[2] = value;
                }
            }
            byte _res;
            public byte m_res
            {
                get { return _res; }
                set
                {
                    _res = value;
                    byteData[3] = value;
                }
            }
            float _input_value_L;
            public float m_input_value_L
            {
                get { return _input_value_L; }
                set
                {
                    _input_value_L = value;
                    byte[] buff = BitConverter.GetBytes(value);
                    for (int i = 0; i < buff.Length; i++)
                    {
                        byteData[4 + i] = buff[i];
                    }
                }
            }
            float _input_value_H;
            public float m_input_value_H
            {
                get { return _input_value_H; }
                set
                {
                    _input_value_H = value;
                    byte[] buff = BitConverter.GetBytes(value);
                    for (int i = 0; i < buff.Length; i++)
                    {
                        byteData[8 + i] = buff[i];
                    }
                }
            }
            float _outputValue_L;
            public float m_outputValue_L
            {
                get { return _outputValue_L; }
                set
                {
                    _outputValue_L = value;
                    byte[] buff = BitConverter.GetBytes(value);
                    for (int i = 0; i < buff.Length; i++)
                    {
                        byteData[12 + i] = buff[i];
                    }
                }
            }
            float _outputValue_H;
            public float m_outputValue_H
            {
                get { return _outputValue_H; }
                set
                {
                    _outputValue_H = value;
                    byte[] buff = BitConverter.GetBytes(value);
                    for (int i = 0; i < buff.Length; i++)
                    {
                        byteData[16 + i] = buff[i];
                    }
                }
            }
            ushort positionX;
            public ushort m_PositionX
            {
                get { return positionX; }
                set
                {
                    positionX = value;
                    byteData[20] = BitConverter.GetBytes(value)[0];
                    byteData[21] = BitConverter.GetBytes(value)[1];
                }
            }
            ushort positionY;
            public ushort m_PositionY
            {
                get { return positionY; }
                set
                {
                    positionY = value;
                    byteData[22] = BitConverter.GetBytes(value)[0];
                    byteData[23] = BitConverter.GetBytes(value)[1];
                }
            }

            byte[] byteData = new byte[LENGTH];

            /// <summary>
            /// Accepts at most 24 bytes. With fewer, the floats and positions past the copied range
            /// are decoded from the earlier buffer contents. Every field is assigned directly, so
            /// no setter rewrites the buffer.
            /// </summary>
            public void SetValue(byte[] bytes)
            {
                try
                {
                    for (int i = 0; i < bytes.Count(); i++)
                    {
                        byteData[i] = bytes[i];
                    }
                    _function_type = byteData[0];
                    _function_in1_add = byteData[1];
                    _function_out_add = byteData[2];
                    _res = byteData[3];
                    _input_value_L = BitConverter.ToSingle(byteData.Skip(4).Take(4).ToArray(), 0);
                    _input_value_H = BitConverter.ToSingle(byteData.Skip(8).Take(4).ToArray(), 0);
                    _outputValue_L = BitConverter.ToSingle(byteData.Skip(12).Take(4).ToArray(), 0);
                    _outputValue_H = BitConverter.ToSingle(byteData.Skip(16).Take(4).ToArray(), 0);
                    positionX = BitConverter.ToUInt16(byteData, 20);
                    positionY = BitConverter.ToUInt16(byteData, 22);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            public byte[] GetValue()
            {
                try
                {
                    byte[] bytes1 = new byte[byteData.Count()];
                    for (int j = 0; j < byteData.Count(); j++)
                    {
                        bytes1[j] = byteData[j];
                    }
                    return bytes1;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// 帧3、继电器功能块选择帧
        /// </summary>
        public class CStructExecutorFrame
        {
            public const UInt16 ADDRESS = 0x018C;
            public const byte LENGTH = 6;
            byte _output_mode;
            public byte m_output_mode
            {
                get { return _output_mode; }
                set
                {
                    _output_mode = value;
                    byteData[0] = value;
                }
            }

            byte _function_out_add;
            public byte m_function_out_add
            {
                get { return _function_out_add; }
                set
                {
                    _function_out_add = value;
                    byteData[1] = value;
                }
            }

            ushort positionX;
            public ushort m_PositionX
            {
                get { return positionX; }
                set
                {
                    positionX = value;
                    byteData[2] = BitConverter.GetBytes(value)[0];
                    byteData[3] = BitConverter.GetBytes(value)[1];
                }
            }
            ushort positionY;
            public ushort m_PositionY
            {
                get { return positionY; }
                set
                {
                    positionY = value;
                    byteData[4] = BitConverter.GetBytes(value)[0];
                    byteData[5] = BitConverter.GetBytes(value)[1];
                }
            }

            byte[] byteData = new byte[LENGTH];

            /// <summary>
            /// Up to six bytes are taken; more throws, and fewer keep the old tail before the
            /// fields are decoded.
            /// </summary>
            public void SetValue(byte[] bytes)
            {
                try
                {
                    for (int i = 0; i < bytes.Count(); i++)
                    {
                        byteData[i] = bytes[i];
                    }
                    _output_mode = byteData[0];
                    _function_out_add = byteData[1];
                    positionX = BitConverter.ToUInt16(byteData, 2);
                    positionY = BitConverter.ToUInt16(byteData, 4);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            public byte[] GetValue()
            {
                try
                {
                    byte[] bytes1 = new byte[byteData.Count()];
                    for (int j = 0; j < byteData.Count(); j++)
                    {
                        bytes1[j] = byteData[j];
                    }
                    return bytes1;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// 帧4、功能块选择帧
        /// </summary>
        public class CStructFBsFrame
        { 
            public const UInt16 ADDRESS = 100;
            public const byte LENGTH = 16;
            byte function_type;
            public byte m_function_type
            {
                get { return function_type; }
                set
                {
                    function_type = value;
                    byteData[0] = value;
                }
            }
            byte function_in1_add;
            public byte m_function_in1_add
            {
                get { return function_in1_add; }
                set
                {
                    function_in1_add = value;
                    byteData[1] = value;
                }
            }
            byte function_in2_add;
            public byte m_function_in2_add
            {
                get { return function_in2_add; }
                set
                {
                    function_in2_add = value;
                    byteData[2] = value;
                }
            }
            byte function_in3_add;
            public byte m_function_in3_add
            {
                get { return function_in3_add; }
                set
                {
                    function_in3_add = value;
                    byteData[3] = value;
                }
            }
            byte function_in4_add;
            public byte m_function_in4_add
            {
                get { return function_in4_add; }
                set
                {
                    function_in4_add = value;
                    byteData[4] = value;
                }
            }
            byte function_out_add;
            public byte m_function_out_add
            {
                get { return function_out_add; }
                set
                {
                    function_out_add = value;
                    byteData[5] = value;
                }
            }
            ushort _time_pra;
            public ushort m_Time_pra
            {
                get { return _time_pra; }
                set
                {
                    _time_pra = value;
                    // For example, a time value of 500 (0x01F4) is stored as 0xF4, 0x01 on a
                    // little-endian machine.
                    byteData[6] = BitConverter.GetBytes(value)[0];
                    byteData[7] = BitConverter.GetBytes(value)[1];
                }
            }
            float _freq_pra;
            public float m_Freq_pra
            {
                get { return _freq_pra; }
                set
                {
                    _freq_pra = value;
                    // Four float bytes land in positions 8–11, just before the X position.
                    byte[] buff = BitConverter.GetBytes(value);
                    for (int i = 0; i < buff.Length; i++)
                    {
                        byteData[8 + i] = buff[i];
                    }
                }
            }
            ushort positionX;
            public ushort m_PositionX
            {
                get { return positionX; }
                set
                {
                    positionX = value;
                    byteData[12] = BitConverter.GetBytes(value)[0];
                    byteData[13] = BitConverter.GetBytes(value)[1];
                }
            }
            ushort positionY;
            public ushort m_PositionY
            {
                get { return positionY; }
                set
                {
                    positionY = value;
                    byteData[14] = BitConverter.GetBytes(value)[0];
                    byteData[15] = BitConverter.GetBytes(value)[1];
                }
            }
             
            byte[] byteData = new byte[LENGTH];
            /// <summary>
            /// Up to 16 bytes are taken, then every field is decoded straight from the buffer
            /// without going through the setters.
            /// </summary>
            public void SetValue(byte[] bytes)
            {
                try
                {
                    for (int i = 0; i < bytes.Count(); i++)
                    {
                        byteData[i] = bytes[i];
                    }
                    function_type = byteData[0];
                    function_in1_add = byteData[1];
                    function_in2_add = byteData[2];
                    function_in3_add = byteData[3];
                    function_in4_add = byteData[4];
                    function_out_add = byteData[5];
                    _time_pra = BitConverter.ToUInt16(byteData, 6);
                    _freq_pra = BitConverter.ToSingle(byteData.Skip(8).Take(4).ToArray(), 0);
                    positionX = BitConverter.ToUInt16(byteData, 12);
                    positionY = BitConverter.ToUInt16(byteData, 14);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            public byte[] GetValue()
            {
                try
                {
                    byte[] bytes1 = new byte[byteData.Count()];
                    for (int j = 0; j < byteData.Count(); j++)
                    {
                        bytes1[j] = byteData[j];
                    }
                    return bytes1;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 功能块、传感器、模拟量功能块组合帧
        /// </summary>
        public class CStructArrayFBsFrame
        {
            const int NumMaxAnalogFBs = 2;       //             允许的模拟量功能块个数
            const int NumMaxFBs = 18;            //             允许的功能块个数
            const int NumMaxSensors = 7;	     //             允许的传感器个数
            /// <summary>
            /// Arrays have fixed sizes. The constructor fills them, so no element is null after
            /// construction.
            /// </summary>
            public CStruct_Analog_Frame[] m_arrayAnalogFrame = new CStruct_Analog_Frame[NumMaxAnalogFBs];
            public CStructFBsFrame[] m_arrayCStructFBsFrame = new CStructFBsFrame[NumMaxFBs];
            public CStructSensorFrame[] m_arrayCStructSensorsFrame = new CStructSensorFrame[NumMaxSensors];

            public CStructArrayFBsFrame()
            {
                ClearData();
            }
            /// <summary>
            /// 27 is the number of sub-frames (2 + 18 + 7), not a byte count. Because it is a
            /// literal, it must be changed together with the NumMax constants.
            /// </summary>
            public int GetLength()
            {
                return 27;
            }
            /// <summary>
            /// Allocates a fresh zeroed object for every slot rather than clearing the existing
            /// ones.
            /// </summary>
            public void ClearData()
            {
                for (int i = 0; i < m_arrayAnalogFrame.Count(); i++)
                {
                    m_arrayAnalogFrame[i] = new CStruct_Analog_Frame();
                }
                for (int i = 0; i < m_arrayCStructFBsFrame.Count(); i++)
                {
                    m_arrayCStructFBsFrame[i] = new CStructFBsFrame();
                }
                for (int i = 0; i < m_arrayCStructSensorsFrame.Count(); i++)
                {
                    m_arrayCStructSensorsFrame[i] = new CStructSensorFrame();
                }
            }
            public byte[] GetValue()
            {
                try
                {
                    #region 打包第0组-数据
                    // 2×24 + 18×16 + 7×6 + 2 = 48 + 288 + 42 + 2 = 380 bytes. The literals 24, 16
                    // and 6 repeat the sub-frame LENGTH values, and the extra 2 are the padding
                    // bytes written below.
                    int offset_0 = m_arrayAnalogFrame.Length * 24 + m_arrayCStructFBsFrame.Length * 16 + m_arrayCStructSensorsFrame.Length * 6 + 2;
                    byte[] bytes = new byte[offset_0];
                    int index = 0;
                    // Packing follows the device offsets, not the field declaration order. Analog
                    // blocks occupy bytes 0–47 of this array (offsets 8–55), then come the
                    // sensors.
                    for (int j = 0; j < m_arrayAnalogFrame.Count(); j++) //共2帧，模拟量模块
                    {
                        byte[] byte1 = m_arrayAnalogFrame[j].GetValue();
                        for (int i = 0; i < byte1.Length; i++)
                        {
                            bytes[index] = byte1[i];
                            index++;
                        }
                    }

                    // Sensors fill bytes 48–89 of the array, offsets 56–97.
                    for (int j = 0; j < m_arrayCStructSensorsFrame.Count(); j++) //共7帧，传感器
                    {
                        byte[] byte1 = m_arrayCStructSensorsFrame[j].GetValue();
                        for (int i = 0; i < byte1.Length; i++)
                        {
                            bytes[index] = byte1[i];
                            index++;
                        }
                    }

                    // Two zero bytes at offsets 98–99 move the function blocks to address 100, the
                    // value of CStructFBsFrame.ADDRESS.
                    bytes[index] = 0;
                    index++;

                    bytes[index] = 0;
                    index++;

                    // Function blocks fill bytes 92–379, offsets 100–387, ending where
                    // CStructFreqValues.ADDRESS (388) begins. The index then equals the array
                    // length, so nothing is left unwritten.
                    for (int j = 0; j < m_arrayCStructFBsFrame.Count(); j++) //共18帧，FBs
                    {
                        byte[] byte1 = m_arrayCStructFBsFrame[j].GetValue();
                        for (int i = 0; i < byte1.Length; i++)
                        {
                            bytes[index] = byte1[i];
                            index++;
                        }
                    }
                    return bytes;
                    #endregion
                }
                catch (Exception)
                {
                    throw;
                }
            }

        }

        /// <summary>
        /// 继电器功能块选择帧
        /// </summary>
        public class CStructArrayExecutorsFrame
        {
            const int NumMaxExecutors = 7;	     //             允许的继电器个数
            public CStructExecutorFrame[] m_arrayCStructExecutorsFrame = new CStructExecutorFrame[NumMaxExecutors];

            public CStructArrayExecutorsFrame()
            {
                ClearData();
            }
            /// <summary>
            /// Returns the frame count, 7, not the 42 bytes GetValue produces.
            /// </summary>
            public int GetLength()
            {
                return NumMaxExecutors;
            }
            /// <summary>
            /// Swaps every slot for a new zeroed frame, so older references to individual frames
            /// are detached.
            /// </summary>
            public void ClearData()
            {
                for (int i = 0; i < m_arrayCStructExecutorsFrame.Count(); i++)
                {
                    m_arrayCStructExecutorsFrame[i] = new CStructExecutorFrame();
                }
            }
            public byte[] GetValue()
            {
                try
                {
                    #region 打包第0组-数据
                    // 7 × 6 = 42 bytes; the literal 6 repeats CStructExecutorFrame.LENGTH.
                    int offset_0 = m_arrayCStructExecutorsFrame.Length * 6;
                    byte[] bytes = new byte[offset_0];
                    int index = 0;

                    for (int j = 0; j < m_arrayCStructExecutorsFrame.Count(); j++) //共7帧，继电器
                    {
                        byte[] byte1 = m_arrayCStructExecutorsFrame[j].GetValue();
                        for (int i = 0; i < byte1.Length; i++)
                        {
                            bytes[index] = byte1[i];
                            index++;
                        }
                    }

                    return bytes;
                    #endregion
                }
                catch (Exception)
                {
                    throw;
                }
            }

        }

        /// <summary>
        /// 帧5、配置固件版本
        /// </summary>
        public class CStructFirmwareVer
        {
            public const UInt16 ADDRESS_FirmwareVer = 0x01B8;
            byte firmwareVer;
            public byte m_FirmwareVer
            {
                get { return firmwareVer; }
                set
                {
                    firmwareVer = value;
                    byteData[0] = value;
                }
            }
            public const byte LENGTH = 1;
            byte[] byteData = new byte[LENGTH];
            /// <summary>
            /// An empty array leaves the old byte and re-reads it; more than one byte throws
            /// IndexOutOfRangeException.
            /// </summary>
            public void SetValue(byte[] bytes)
            {
                try
                {
                    for (int i = 0; i < bytes.Count(); i++)
                    {
                        byteData[i] = bytes[i];
                    }
                    firmwareVer = byteData[0];
                }
                catch (Exception)
                {
                    throw;
                }
            }
            /// <summary>
            /// Returns a one-byte copy, so editing the result does not change the stored version.
            /// </summary>
            public byte[] GetValue()
            {
                try
                {
                    byte[] bytes1 = new byte[byteData.Count()];
                    for (int j = 0; j < byteData.Count(); j++)
                    {
                        bytes1[j] = byteData[j];
                    }
                    return bytes1;
                }
                catch (Exception)
                {
                    throw;
                }
            }

        }

    }

}

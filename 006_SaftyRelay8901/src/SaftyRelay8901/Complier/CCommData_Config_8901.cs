/*
 * Holds the 8901 configuration image as fixed-size byte blocks, with one nested class per block
 * carrying its address and length constants. Each block class keeps typed fields plus a raw byte
 * mirror: property setters update both, SetValue copies raw bytes in and re-parses the fields, and
 * GetValue returns a copy of the mirror. The blocks sit back to back: basic info at 0 (12 bytes),
 * sensors at 12 (12 bytes), then 18 function blocks of 10 bytes from 24. That layout ends at 204
 * (0xCC), the CRC write address. CalculateDataCRC joins the three blocks in that order and
 * computes a CRC over them, and ClearData resets two of them.
 */
using LocalTool.Tools;
using SaftyRelay8901.CommUart;
using System;
using System.Linq;
using System.Text;

namespace SaftyRelay8901.Complier
{
    public class CCommData_Config_8901 : ICommData_Config
    {
        /// <summary>
        /// One function-block record of 10 bytes: type code, four input indices and the output
        /// index at offsets 0–5, then the X and Y display coordinates as two-byte values in
        /// BitConverter order at offsets 6 and 8.
        /// </summary>
        public class CStructFBsFrame
        {
            public const ushort ADDRESS_FB = 24;
            public const byte LENGTH_FB    = 10;

            public byte m_TypeCode
            {
                get
                {
                    return typeCode;
                }
                set
                {
                    typeCode = value;
                    byteData[0] = value;
                }
            }
            public byte m_IndexIn1
            {
                get
                {
                    return indexIn1;
                }
                set
                {
                    indexIn1 = value;
                    byteData[1] = value;
                }
            }
            public byte m_IndexIn2
            {
                get
                {
                    return indexIn2;
                }
                set
                {
                    indexIn2 = value;
                    byteData[2] = value;
                }
            }
            public byte m_IndexIn3
            {
                get
                {
                    return indexIn3;
                }
                set
                {
                    indexIn3 = value;
                    byteData[3] = value;
                }
            }
            public byte m_IndexIn4
            {
                get
                {
                    return indexIn4;
                }
                set
                {
                    indexIn4 = value;
                    byteData[4] = value;
                }
            }
            public byte m_IndexOut
            {
                get
                {
                    return indexOut;
                }
                set
                {
                    indexOut = value;
                    byteData[5] = value;
                }
            }
            public ushort m_PositionX
            {
                get
                {
                    return positionX;
                }
                // Writes both bytes of the coordinate into offsets 6–7; on a little-endian
                // machine, for example, 300 (0x012C) is stored as 0x2C then 0x01, and SetValue
                // reads it back the same way.
                set
                {
                    positionX = value;
                    byteData[6] = BitConverter.GetBytes(value)[0];
                    byteData[7] = BitConverter.GetBytes(value)[1];
                }
            }
            public ushort m_PositionY
            {
                get
                {
                    return positionY;
                }
                set
                {
                    positionY = value;
                    byteData[8] = BitConverter.GetBytes(value)[0];
                    byteData[9] = BitConverter.GetBytes(value)[1];
                }
            }
            /// <summary>
            /// Raw 10-byte image kept in step with the fields by every setter and by SetValue;
            /// GetValue hands out a copy of it, so its length is what a record contributes to the
            /// table.
            /// </summary>
            private byte[] byteData = new byte[LENGTH_FB];
            /// <summary>
            /// Copies the given bytes from offset 0, then re-parses every field from the whole
            /// buffer. A shorter input keeps the old tail: 4 bytes change only the type and the
            /// first three input indices. More than 10 bytes throws IndexOutOfRangeException, which
            /// is rethrown after the first 10 were already copied.
            /// </summary>
            public void SetValue(byte[] bytes)
            {
                try
                {
                    for (int i = 0; i < bytes.Count(); i++)
                    {
                        byteData[i] = bytes[i];
                    }
                    // Fields are set directly rather than through the properties, because byteData
                    // already holds these values and needs no rewrite.
                    typeCode   = byteData[0];
                    indexIn1   = byteData[1];
                    indexIn2   = byteData[2];
                    indexIn3   = byteData[3];
                    indexIn4   = byteData[4];
                    indexOut   = byteData[5];
                    positionX  = BitConverter.ToUInt16(byteData, 6);
                    positionY  = BitConverter.ToUInt16(byteData, 8);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            /// <summary>
            /// Returns a fresh array, so a caller can change the result without touching this
            /// record.
            /// </summary>
            public byte[] GetValue()
            {
                try
                {
                    byte[] data   = new byte[byteData.Count()];
                    for (int i = 0; i < byteData.Count(); i++)
                    {
                        data[i] = byteData[i];
                    }
                    return data;
                }
                catch (Exception)
                {
                    throw;
                }

            }

            private byte typeCode    = 0; //模块类型
            private byte indexIn1    = 0; //输入端口1索引
            private byte indexIn2    = 0; //输入端口2索引
            private byte indexIn3    = 0; //输入端口3索引
            private byte indexIn4    = 0; //输入端口4索引
            private byte indexOut    = 0; //输出端口索引
            private ushort positionX = 0; //模块显示坐标点横坐标
            private ushort positionY = 0; //模块显示坐标点纵坐标
        }
        /// <summary>
        /// Fixed table of 18 function-block records, serialised in slot order into one 180-byte
        /// block that starts at ADDRESS_FB.
        /// </summary>
        public class CStructArrayFBsFrame
        {
            private const int NumMaxFBs = 18; //最大功能块数量

            public CStructFBsFrame[] m_arrayCStructFBsFrame = new CStructFBsFrame[NumMaxFBs];
            /// <summary>
            /// Fills every slot at construction, so GetValue never meets a null record.
            /// </summary>
            public CStructArrayFBsFrame()
            {
                for (int i = 0; i < m_arrayCStructFBsFrame.Count(); i++)
                {
                    m_arrayCStructFBsFrame[i] = new CStructFBsFrame();
                }
            }
            /// <summary>
            /// Replaces each slot with a new zeroed record instead of zeroing in place, so a
            /// reference to an old record taken earlier no longer reaches the table.
            /// </summary>
            public void ClearData()
            {
                for (int i = 0; i < m_arrayCStructFBsFrame.Count(); i++)
                {
                    m_arrayCStructFBsFrame[i] = new CStructFBsFrame();
                }
            }
            /// <summary>
            /// Concatenates each record's 10 bytes in slot order; record k starts at offset 10*k,
            /// for example slot 3 at offset 30 of the block, which is address 54.
            /// </summary>
            public byte[] GetValue()
            {
                byte[] result = new byte[0];
                for (int i = 0; i < m_arrayCStructFBsFrame.Count(); i++)
                {
                    byte[] tmps = m_arrayCStructFBsFrame[i].GetValue();
                    result = result.Concat(tmps).ToArray();
                }
                return result;
            }
        }
        /// <summary>
        /// Sensor block at address 12: bytes 0–5 hold the six sensor types and bytes 6–11 the six
        /// matching sensor addresses, so sensor k's type and address are always 6 bytes apart.
        /// </summary>
        public class CStructSensorsFrame
        {
            public const ushort ADDRESS_Sensors = 12;
            public const byte LENGTH_Sensors    = 12;

            public byte[] m_arraySensorType     = new byte[6];
            public byte[] m_arraySensorAddr     = new byte[6];
            /// <summary>
            /// Builds the 12-byte image from the two public arrays each time; since callers may
            /// replace those arrays, each must keep at least six entries.
            /// </summary>
            public byte[] GetValue()
            {
                try
                {
                    byte[] data   = new byte[LENGTH_Sensors];
                    for (int i = 0; i < 6; i++)
                    {
                        data[i] = m_arraySensorType[i];
                    }

                    for (int i = 0; i < 6; i++)
                    {
                        data[i + 6] = m_arraySensorAddr[i];
                    }
                    return data;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            /// <summary>
            /// Needs at least 12 bytes and ignores any beyond them; a shorter array throws
            /// IndexOutOfRangeException after the earlier entries have already been overwritten.
            /// </summary>
            public void SetValue(byte[] bytes)
            {
                try
                {
                    for (int i = 0; i < 6; i++)
                    {
                        m_arraySensorType[i] = bytes[i];
                    }

                    for (int i = 0; i < 6; i++)
                    {
                        m_arraySensorAddr[i] = bytes[i + 6];
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }
            /// <summary>
            /// Zeros the existing arrays in place, so callers holding them see the cleared values.
            /// </summary>
            public void ClearData()
            {
                for (int i = 0; i < 6; i++)
                {
                    m_arraySensorType[i] = 0;
                    m_arraySensorAddr[i] = 0;
                }
            }
        }
        /// <summary>
        /// Basic info block at address 0: password in bytes 0–1 (BitConverter order), type in byte
        /// 2, config ID in byte 3 and Modbus slave address in byte 4. Bytes 5–11 live only in the
        /// raw buffer and round-trip unchanged.
        /// </summary>
        public class CStructBasicInfo
        {
            public const ushort ADDRESS_BasicInfo = 0;
            public const byte LENGTH_BasicInfo = 12;

            public ushort m_Password
            {
                get
                {
                    return password;
                }
                set
                {
                    password = value;
                    byteData[0] = BitConverter.GetBytes(value)[0];
                    byteData[1] = BitConverter.GetBytes(value)[1];
                }
            }
            public byte m_Type
            {
                get
                {
                    return type;
                }
                set
                {
                    type = value;
                    byteData[2] = value;
                }
            }
            public byte m_ConfigId
            {
                get
                {
                    return configID;
                }
                set
                {
                    configID = value;
                    byteData[3] = value;
                }
            }
            public byte m_MbSlaveAddr
            {
                get
                {
                    return mbSlaveAddr;
                }
                set
                {
                    mbSlaveAddr = value;
                    byteData[4] = value;
                }
            }

            private byte[] byteData = new byte[LENGTH_BasicInfo];
            /// <summary>
            /// Routes a 12-byte zero buffer through SetValue, so the raw image and every field
            /// become zero together.
            /// </summary>
            public void ClearData()
            {
                byte[] cData = new byte[LENGTH_BasicInfo];
                SetValue(cData);
            }

            /// <summary>
            /// Takes exactly the first 12 bytes; a shorter array throws after a partial copy, and
            /// extra bytes are ignored.
            /// </summary>
            public void SetValue(byte[] bytes)
            {
                try
                {
                    for (int i = 0; i < LENGTH_BasicInfo; i++)
                    {
                        byteData[i] = bytes[i];
                    }

                    type = byteData[2];
                    configID = byteData[3];
                    // Password and slave address go through their properties, which write the same
                    // values back into byteData; type and config ID are set on the fields only,
                    // since their bytes are already in place.
                    m_Password = BitConverter.ToUInt16(byteData, 0);
                    m_MbSlaveAddr = byteData[4];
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
                    byte[] data = new byte[LENGTH_BasicInfo];
                    for (int i = 0; i < LENGTH_BasicInfo; i++)
                    {
                        data[i] = byteData[i];
                    }
                    return data;
                }
                catch (Exception)
                {
                    throw;

                }
            }

            private ushort password;
            private byte type;
            private byte configID;
            private byte mbSlaveAddr; //Modbus从站地址
        }
        /// <summary>
        /// Two-byte view of the password at address 0, the same bytes that open the basic info
        /// block, for reading or writing the password alone.
        /// </summary>
        public class CStructPassword
        {
            public const ushort ADDRESS = 0;
            public const byte LENGTH = 2;

            public ushort m_Password
            {
                get
                {
                    return password;
                }
                set
                {
                    password = value;
                    byteData[0] = BitConverter.GetBytes(value)[0];
                    byteData[1] = BitConverter.GetBytes(value)[1];
                }
            }
            /// <summary>
            /// Accepts up to 2 bytes: a single byte replaces only the first byte and parses it with
            /// the old second byte, an empty array re-parses the old value, and 3 or more throws.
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
                    byte[] data = new byte[byteData.Count()];
                    for (int i = 0; i < byteData.Count(); i++)
                    {
                        data[i] = byteData[i];
                    }
                    return data;
                }
                catch (Exception)
                {
                    throw;
                }

            }

            private ushort password;
            private byte[] byteData = new byte[2];
        }

        public ushort m_LocalPassword;

        /// <summary>
        /// Reading and writing use different CRC addresses; the write address 0xCC (204) is exactly
        /// where the 204 bytes of basic info, sensors and function blocks end.
        /// </summary>
        public const ushort ADDRESS_Crc_Read = 0xFA; 
        public const ushort ADDRESS_Crc_Write = 0xCC;
        public const byte   LENGTH_Crc        = 2;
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
        /// <summary>
        /// Reads the first two bytes in BitConverter order; fewer than two bytes yields 0 instead
        /// of throwing, and anything after the second byte is ignored.
        /// </summary>
        public ushort TransCRC_BytesToUint16(byte[] bytes)
        {
            if (bytes.Count() < 2)
            {
                return 0;
            }

            return BitConverter.ToUInt16(bytes, 0);
        }
        /// <summary>
        /// Inverse of TransCRC_BytesToUint16: the two bytes come out in the order that method reads
        /// them, so a round trip returns the same value.
        /// </summary>
        public byte[] TransCRC_Uint16ToBytes(ushort crc)
        {
            return new byte[2] { BitConverter.GetBytes(crc)[0], BitConverter.GetBytes(crc)[1] };
        }

        /// <summary>
        /// One-byte firmware version at 0xCE, two bytes after the CRC write address; it is not part
        /// of the data passed to the CRC below.
        /// </summary>
        public class CStructFirmwareVer
        {
            public const ushort ADDRESS_FirmwareVer = 0xCE;
            public const byte LENGTH = 1;

            public byte m_FirmwareVer
            {
                get
                {
                    return firmwareVer;
                }
                set
                {
                    firmwareVer = value;
                    byteData[0] = value;
                }
            }
            
            /// <summary>
            /// An input longer than one byte throws; an empty one leaves the previous version in
            /// place.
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
            public byte[] GetValue()
            {
                try
                {
                    byte[] data = new byte[byteData.Count()];
                    for (int i = 0; i < byteData.Count(); i++)
                    {
                        data[i] = byteData[i];
                    }
                    return data;
                }
                catch (Exception)
                {
                    throw;
                }

            }

            private byte firmwareVer;
            private byte[] byteData = new byte[1];
        }

        /// <summary>
        /// One instance of each block, read together by CalculateDataCRC and partly reset by
        /// ClearData.
        /// </summary>
        public CStructBasicInfo         m_cBasicInfo    = new CStructBasicInfo();
        public CStructSensorsFrame      m_cSensorFrame  = new CStructSensorsFrame();
        public CStructArrayFBsFrame     m_cArrayFBsFrame = new CStructArrayFBsFrame();
        public CStructFirmwareVer       m_cFirmwareVer = new CStructFirmwareVer();

        /// <summary>
        /// Joins basic info (12), sensors (12) and function blocks (180) in address order into 204
        /// bytes, then passes that buffer and its length cast to byte, which 204 still fits.
        /// </summary>
        public ushort CalculateDataCRC()
        {            
            // The prefix is empty, so nothing precedes the basic info in the CRC input.
            byte[] bHead = new byte[0]; // head

            byte[] bBasicInfo = m_cBasicInfo.GetValue();
            byte[] bTemp = bHead.Concat(bBasicInfo).ToArray();

            byte[] bSensorsFrame = m_cSensorFrame.GetValue();
            byte[] bTemp1 = bTemp.Concat(bSensorsFrame).ToArray();

            byte[] bArrayFBFrame = m_cArrayFBsFrame.GetValue();
            byte[] bTempAll = bTemp1.Concat(bArrayFBFrame).ToArray();

            return CCrcTool.GetCRCValue(bTempAll, (byte)bTempAll.Count());
        }

        /// <summary>
        /// Resets only the function-block table and the sensor block; basic info, the firmware
        /// version and m_LocalPassword keep their values.
        /// </summary>
        public void ClearData()
        {
            m_cArrayFBsFrame.ClearData();
            m_cSensorFrame.ClearData();
        }
    }
}

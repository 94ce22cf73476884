/*
 * Builds and checks the byte frames exchanged over UART with MCUs addressed by id. The long form
 * carries BEGIN, a function code, the MCU id, a random index, a 16-bit password, a 16-bit address,
 * a length byte, any payload, a CRC and END; the short form used for flash and calibrate commands
 * drops address, length and payload. Each exchange uses one instance in a fixed order: SetParam
 * stores id, address, length and password, a GenerateTxBytes_ method picks the function code and a
 * fresh index, and the matching ParseRxBytes_ method accepts the reply only if it echoes those
 * stored values with a valid CRC. Generators report any failure as errIllegalTXData and parsers as
 * errIllegalRXData.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using Application = SaftyRelay8903.CommUart.CAppResource;

namespace SaftyRelay8903.UartProtocal
{
    public class CProtocalProcess
    {
        //protocal define
        private const byte BEGIN = 0xe8;
        /// <summary>
        /// Last byte of every frame; parsers check it at rxBytes[iLen - 1] together with BEGIN at
        /// index 0.
        /// </summary>
        private const byte END = 0xe0;

        /// <summary>
        /// Function codes written into byte 1 by the eFunc setter; a reply must echo the same code
        /// to pass parsing.
        /// </summary>
        private const byte FC_UPLOAD = 0x01;
        private const byte FC_DOWNLOAD = 0x11;
        private const byte FC_BAKUPFLASH = 0x21;


        /// <summary>
        /// Selects which of the three function codes GenerateTxBytes_Read, _Write and _IntoFlash
        /// put into the frame.
        /// </summary>
        private enum enumFunc
        {
            eRead,
            eWrite,
            eWriteIntoFlash
        }

        enumFunc _eFunc = enumFunc.eRead;
        private enumFunc eFunc
        {
            get
            {
                return _eFunc;
            }
            set
            {
                // Setting eFunc writes m_Frame_Func as a side effect, so a generator must assign
                // eFunc before building its array, which reads m_Frame_Func. The calibrate
                // generators assign m_Frame_Func directly instead and leave _eFunc unchanged.
                switch (value)
                {
                    case enumFunc.eRead:
                        m_Frame_Func = FC_UPLOAD;
                        break;
                    case enumFunc.eWrite:
                        m_Frame_Func = FC_DOWNLOAD;
                        break;
                    case enumFunc.eWriteIntoFlash:
                        m_Frame_Func = FC_BAKUPFLASH;
                        break;
                    default:
                        break;
                }

                _eFunc = value;
            }
        }

        /// <summary>
        /// Frame state shared between a generator and the parser called after it: the parser
        /// compares the reply against these fields, so both calls must use the same instance and no
        /// other generator may run in between.
        /// </summary>
        byte m_Frame_Func;
        byte m_Frame_McuId;
        /// <summary>
        /// Random index written by each generator; a reply carrying an earlier index fails parsing.
        /// </summary>
        byte m_Frame_Index;
        ushort m_Frame_Password;
        ushort m_Frame_Address;
        byte m_Frame_length;

        /// <summary>
        /// Stores the header values for the next frame; it sets neither function code nor index.
        /// The default password 0xAAAA has equal high and low bytes, so it goes out as AA AA
        /// whatever the byte order.
        /// </summary>
        public void SetParam(byte mcuID, ushort Address, byte length, ushort password = 0xAAAA)
        {
            m_Frame_McuId = mcuID;
            m_Frame_Address = Address;
            m_Frame_length = length;
            m_Frame_Password = password;
        }






        /// <summary>
        /// Builds a 12-byte read request: header in bytes 0–8 with the requested length in byte 8,
        /// no payload, CRC of bytes 0–8 in bytes 9–10 and END in byte 11. Example: SetParam(1,
        /// 0x0010, 4) on a little-endian machine gives E8 01 01 idx AA AA 10 00 04 crcLo crcHi E0.
        /// </summary>
        public byte[] GenerateTxBytes_Read()
        {
            try
            {
                eFunc = enumFunc.eRead;

                byte[] tx = new byte[]
                {
                    BEGIN,
                    m_Frame_Func,
                    m_Frame_McuId,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00
                };

                Random random = new Random();
                // Random.Next(1, 0xff) returns 1 to 254, so the index is never 0 or 0xFF.
                m_Frame_Index = (byte)random.Next(1, 0xff);
                tx[3] = m_Frame_Index;

                // BitConverter.GetBytes follows the machine's byte order, low byte first on
                // little-endian hosts; the parsers read these fields back with
                // BitConverter.ToUInt16, so both sides use the same order.
                tx[4] = BitConverter.GetBytes(m_Frame_Password)[0];
                tx[5] = BitConverter.GetBytes(m_Frame_Password)[1];
                tx[6] = BitConverter.GetBytes(m_Frame_Address)[0];
                tx[7] = BitConverter.GetBytes(m_Frame_Address)[1];
                tx[8] = m_Frame_length;

                // The CRC covers the first 9 bytes, everything before the CRC field.
                ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(tx, 9);
                tx[9] = BitConverter.GetBytes((crc))[0];
                tx[10] = BitConverter.GetBytes(crc)[1];
                tx[11] = END;


                return tx;
            }
            catch (Exception)
            {
                // Any exception inside is replaced by a new one carrying only the errIllegalTXData
                // resource text; the original exception is not attached.
                throw new Exception(Application.Current.FindResource("errIllegalTXData") as string);
            }
        }


        /// <summary>
        /// Builds a write frame of 12 header and trailer bytes plus m_Frame_length payload bytes
        /// copied from bytesWrite. Example: length 2 gives a 14-byte array with payload at 9–10,
        /// CRC of bytes 0–10 in 11–12 and END at 13. If bytesWrite holds fewer than m_Frame_length
        /// bytes the copy throws and errIllegalTXData is raised; extra bytes are ignored.
        /// </summary>
        public byte[] GenerateTxBytes_Write(byte[] bytesWrite)
        {
            try
            {
                eFunc = enumFunc.eWrite;

                byte[] tx = new byte[12+m_Frame_length];       //12 is length of frame without payload
                tx[0] = BEGIN;
                tx[1] = m_Frame_Func;
                tx[2] = m_Frame_McuId;
                Random random = new Random();
                m_Frame_Index = (byte)random.Next(1, 0xff);
                tx[3] = m_Frame_Index;



                tx[4] = BitConverter.GetBytes(m_Frame_Password)[0];
                tx[5] = BitConverter.GetBytes(m_Frame_Password)[1];
                tx[6] = BitConverter.GetBytes(m_Frame_Address)[0];
                tx[7] = BitConverter.GetBytes(m_Frame_Address)[1];
                tx[8] = m_Frame_length;
                for (int i = 0; i < m_Frame_length; i++)
                {
                    tx[9+i] = bytesWrite[i];

                }


    
                // tx[8] equals m_Frame_length, so the CRC spans header plus payload, every byte
                // before the CRC field.
                ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(tx, (byte)(tx[8]+9));
                tx[m_Frame_length + 9] = BitConverter.GetBytes((crc))[0];
                tx[m_Frame_length + 10] = BitConverter.GetBytes(crc)[1];
                tx[m_Frame_length + 11] = END;

                return tx;
            }
            catch (Exception)
            {
                throw new Exception(Application.Current.FindResource("errIllegalTXData") as string);
            }
        }





        /// <summary>
        /// Validates a read reply and returns its payload. A reply with n data bytes is n + 12
        /// bytes long with n in byte 8, so a 4-byte answer is 16 bytes: data at 9–12, CRC of bytes
        /// 0–12 at 13–14, END at 15. Function code, MCU id, index, password and address must all
        /// equal the values stored by the preceding GenerateTxBytes_Read. The returned array's
        /// length comes from byte 8 of the reply.
        /// </summary>
        public byte[] ParseRxBytes_Read(byte[] rxBytes)
        {
            // Count() runs outside the try, so a null rxBytes throws ArgumentNullException
            // directly instead of errIllegalRXData.
            int iLen = rxBytes.Count();


            try
            {
                //check length and frame markers
                if ((rxBytes[8] == iLen - 12) && (rxBytes[0] == BEGIN) && (rxBytes[iLen - 1] == END))
                {
                    //calculate crc
                    ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(rxBytes, (byte)(rxBytes[8] + 9));
                    // The received CRC sits in the two bytes just before END and is read in the
                    // same byte order the generators write it.
                    ushort crcRec = BitConverter.ToUInt16(rxBytes, rxBytes.Count() - 3);

                    //compare crc, ID, password and address
                    if ((crc == crcRec) && (rxBytes[1] == m_Frame_Func) && (rxBytes[2] == m_Frame_McuId) && (rxBytes[3] == m_Frame_Index)
                        && (BitConverter.ToUInt16(rxBytes, 4) == m_Frame_Password) && (BitConverter.ToUInt16(rxBytes, 6) == m_Frame_Address))
                    {
                        byte[] rxData = new byte[rxBytes[8]];
                        for (int i = 0; i < rxBytes[8]; i++)
                        {
                            rxData[i] = rxBytes[9 + i];
                        }

                        return rxData;
                    }
                }

                // This exception is caught by the catch below, so callers see errIllegalRXData
                // both for a failed check and for an out-of-range index on a too-short reply.
                throw new Exception(Application.Current.FindResource("errIllegalDataRec") as string);
            }
            catch (Exception)
            {
                throw new Exception(Application.Current.FindResource("errIllegalRXData") as string);
            }
        }

        /// <summary>
        /// Validates a write acknowledgement: exactly 12 bytes in the read-request layout, CRC over
        /// bytes 0–8, header echoed. Byte 8 is compared with nothing but is covered by the CRC.
        /// Returns normally on success, otherwise throws errIllegalRXData.
        /// </summary>
        public void ParseRxBytes_Write(byte[] rxBytes)
        {
            int iLen = rxBytes.Count();


            try
            {
                //check length and frame markers
                if ((12 == iLen) && (rxBytes[0] == BEGIN) && (rxBytes[iLen - 1] == END))
                {
                    //calculate crc
                    ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(rxBytes, 9);
                    ushort crcRec = BitConverter.ToUInt16(rxBytes, rxBytes.Count() - 3);

                    //compare crc, ID, password and address
                    if ((crc == crcRec) && (rxBytes[1] == m_Frame_Func) && (rxBytes[2] == m_Frame_McuId) && (rxBytes[3] == m_Frame_Index)
                        && (BitConverter.ToUInt16(rxBytes, 4) == m_Frame_Password) && (BitConverter.ToUInt16(rxBytes, 6) == m_Frame_Address))
                    {
                        return;
                    }
                }

                throw new Exception(Application.Current.FindResource("errIllegalRXData") as string);
            }
            catch (Exception)
            {
                throw new Exception(Application.Current.FindResource("errIllegalRXData") as string);
            }
        }


        /// <summary>
        /// Builds the 9-byte flash command: BEGIN, FC_BAKUPFLASH, MCU id, index, password in bytes
        /// 4–5, CRC of bytes 0–5 in 6–7, END. Address and length from SetParam are not sent.
        /// </summary>
        public byte[] GenerateTxBytes_IntoFlash()
        {
            try
            {
                eFunc = enumFunc.eWriteIntoFlash;
                byte[] tx = new byte[]
                {
                    BEGIN,
                    m_Frame_Func,
                    m_Frame_McuId,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00
                };

                Random random = new Random();
                m_Frame_Index = (byte)random.Next(1, 0xff);
                tx[3] = m_Frame_Index;

                tx[4] = BitConverter.GetBytes(m_Frame_Password)[0];
                tx[5] = BitConverter.GetBytes(m_Frame_Password)[1];


                ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(tx, 6);
                tx[6] = BitConverter.GetBytes((crc))[0];
                tx[7] = BitConverter.GetBytes(crc)[1];
                tx[8] = END;


                return tx;
            }
            catch (Exception )
            {
                throw new Exception(Application.Current.FindResource("errIllegalTXData") as string);
            }
        }



        /// <summary>
        /// Validates a 9-byte reply to either flash command; with no address field, only CRC,
        /// function code, id, index and password are checked. The stored function code decides
        /// which command it accepts, which lets WriteIntoFlash_Calibrate use it after
        /// GenerateTxBytes_IntoFlash_Calibrate.
        /// </summary>
        public void ParseRxBytes_IntoFlash(byte[] rxBytes)
        {
            int iLen = rxBytes.Count();


            try
            {
                //check length and frame markers
                if ((9 == iLen) && (rxBytes[0] == BEGIN) && (rxBytes[iLen - 1] == END))
                {
                    //calculate crc
                    ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(rxBytes, 6);
                    ushort crcRec = BitConverter.ToUInt16(rxBytes, rxBytes.Count() - 3);

                    //compare crc, ID and password
                    if ((crc == crcRec) && (rxBytes[1] == m_Frame_Func) && (rxBytes[2] == m_Frame_McuId) && (rxBytes[3] == m_Frame_Index)
                        && (BitConverter.ToUInt16(rxBytes, 4) == m_Frame_Password))
                    {
                        return;
                    }
                }

                throw new Exception(Application.Current.FindResource("errIllegalDataRec") as string);
            }
            catch (Exception)
            {
                throw new Exception(Application.Current.FindResource("errIllegalRXData") as string);
            }
        }




        /// <summary>
        /// Builds a 9-byte frame in the flash layout whose function code is the caller's eCali
        /// byte, stored in m_Frame_Func so ParseRxBytes_Calibrate expects the same code back.
        /// </summary>
        public byte[] GenerateTxBytes_Calibrate(byte eCali)
        {
            try
            {
                m_Frame_Func = eCali;
                byte[] tx = new byte[]
                {
                    BEGIN,
                    m_Frame_Func,
                    m_Frame_McuId,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00
                };

                Random random = new Random();
                m_Frame_Index = (byte)random.Next(1, 0xff);
                tx[3] = m_Frame_Index;

                tx[4] = BitConverter.GetBytes(m_Frame_Password)[0];
                tx[5] = BitConverter.GetBytes(m_Frame_Password)[1];


                ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(tx, 6);
                tx[6] = BitConverter.GetBytes((crc))[0];
                tx[7] = BitConverter.GetBytes(crc)[1];
                tx[8] = END;


                return tx;
            }
            catch (Exception)
            {
                throw new Exception(Application.Current.FindResource("errIllegalTXData") as string);
            }
        }



        /// <summary>
        /// Same checks as ParseRxBytes_IntoFlash, matched against the code stored by
        /// GenerateTxBytes_Calibrate.
        /// </summary>
        public void ParseRxBytes_Calibrate(byte[] rxBytes)
        {
            int iLen = rxBytes.Count();


            try
            {
                //check length and frame markers
                if ((9 == iLen) && (rxBytes[0] == BEGIN) && (rxBytes[iLen - 1] == END))
                {
                    //calculate crc
                    ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(rxBytes, 6);
                    ushort crcRec = BitConverter.ToUInt16(rxBytes, rxBytes.Count() - 3);

                    //compare crc, ID and password
                    if ((crc == crcRec) && (rxBytes[1] == m_Frame_Func) && (rxBytes[2] == m_Frame_McuId) && (rxBytes[3] == m_Frame_Index)
                        && (BitConverter.ToUInt16(rxBytes, 4) == m_Frame_Password))
                    {
                        return;
                    }
                }

                throw new Exception(Application.Current.FindResource("errIllegalDataRec") as string);
            }
            catch (Exception)
            {
                throw new Exception(Application.Current.FindResource("errIllegalRXData") as string);
            }
        }





        /// <summary>
        /// Same layout and payload handling as GenerateTxBytes_Write, but the function code is
        /// fixed to 0x12 and set directly, so ParseRxBytes_Write_Calibrate expects 0x12 back.
        /// </summary>
        public byte[] GenerateTxBytes_Write_Calibrate(byte[] bytesWrite)
        {
            try
            {
                m_Frame_Func = 0x12;

                byte[] tx = new byte[12 + m_Frame_length];       //12 is length of frame without payload
                tx[0] = BEGIN;
                tx[1] = m_Frame_Func;
                tx[2] = m_Frame_McuId;
                Random random = new Random();
                m_Frame_Index = (byte)random.Next(1, 0xff);
                tx[3] = m_Frame_Index;



                tx[4] = BitConverter.GetBytes(m_Frame_Password)[0];
                tx[5] = BitConverter.GetBytes(m_Frame_Password)[1];
                tx[6] = BitConverter.GetBytes(m_Frame_Address)[0];
                tx[7] = BitConverter.GetBytes(m_Frame_Address)[1];
                tx[8] = m_Frame_length;
                for (int i = 0; i < m_Frame_length; i++)
                {
                    tx[9 + i] = bytesWrite[i];

                }



                ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(tx, (byte)(tx[8] + 9));
                tx[m_Frame_length + 9] = BitConverter.GetBytes((crc))[0];
                tx[m_Frame_length + 10] = BitConverter.GetBytes(crc)[1];
                tx[m_Frame_length + 11] = END;


                return tx;
            }
            catch (Exception)
            {
                throw new Exception(Application.Current.FindResource("errIllegalTXData") as string);
            }
        }


        /// <summary>
        /// Same 12-byte acknowledgement check as ParseRxBytes_Write; only the expected function
        /// code differs, through m_Frame_Func.
        /// </summary>
        public void ParseRxBytes_Write_Calibrate(byte[] rxBytes)
        {
            int iLen = rxBytes.Count();


            try
            {
                //check length and frame markers
                if ((12 == iLen) && (rxBytes[0] == BEGIN) && (rxBytes[iLen - 1] == END))
                {
                    //calculate crc
                    ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(rxBytes, 9);
                    ushort crcRec = BitConverter.ToUInt16(rxBytes, rxBytes.Count() - 3);

                    //compare crc, ID, password and address
                    if ((crc == crcRec) && (rxBytes[1] == m_Frame_Func) && (rxBytes[2] == m_Frame_McuId) && (rxBytes[3] == m_Frame_Index)
                        && (BitConverter.ToUInt16(rxBytes, 4) == m_Frame_Password) && (BitConverter.ToUInt16(rxBytes, 6) == m_Frame_Address))
                    {
                        return;
                    }
                }

                throw new Exception(Application.Current.FindResource("errIllegalRXData") as string);
            }
            catch (Exception)
            {
                throw new Exception(Application.Current.FindResource("errIllegalRXData") as string);
            }
        }




        /// <summary>
        /// Same 12-byte layout as GenerateTxBytes_Read with function code 0x02, which
        /// ParseRxBytes_Read_Calibrate then requires in the reply.
        /// </summary>
        public byte[] GenerateTxBytes_Read_Calibrate()
        {
            try
            {
                m_Frame_Func = 0x02;

                byte[] tx = new byte[]
                {
                    BEGIN,
                    m_Frame_Func,
                    m_Frame_McuId,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00
                };

                Random random = new Random();
                m_Frame_Index = (byte)random.Next(1, 0xff);
                tx[3] = m_Frame_Index;

                tx[4] = BitConverter.GetBytes(m_Frame_Password)[0];
                tx[5] = BitConverter.GetBytes(m_Frame_Password)[1];
                tx[6] = BitConverter.GetBytes(m_Frame_Address)[0];
                tx[7] = BitConverter.GetBytes(m_Frame_Address)[1];
                tx[8] = m_Frame_length;

                ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(tx, 9);
                tx[9] = BitConverter.GetBytes((crc))[0];
                tx[10] = BitConverter.GetBytes(crc)[1];
                tx[11] = END;


                return tx;
            }
            catch (Exception)
            {
                throw new Exception(Application.Current.FindResource("errIllegalTXData") as string);
            }
        }



        /// <summary>
        /// Same length, CRC and echo checks as ParseRxBytes_Read; returns the bytes from index 9
        /// on, their count given by byte 8.
        /// </summary>
        public byte[] ParseRxBytes_Read_Calibrate(byte[] rxBytes)
        {
            int iLen = rxBytes.Count();


            try
            {
                //check length and frame markers
                if ((rxBytes[8] == iLen - 12) && (rxBytes[0] == BEGIN) && (rxBytes[iLen - 1] == END))
                {
                    //calculate crc
                    ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(rxBytes, (byte)(rxBytes[8] + 9));
                    ushort crcRec = BitConverter.ToUInt16(rxBytes, rxBytes.Count() - 3);

                    //compare crc, ID, password and address
                    if ((crc == crcRec) && (rxBytes[1] == m_Frame_Func) && (rxBytes[2] == m_Frame_McuId) && (rxBytes[3] == m_Frame_Index)
                        && (BitConverter.ToUInt16(rxBytes, 4) == m_Frame_Password) && (BitConverter.ToUInt16(rxBytes, 6) == m_Frame_Address))
                    {
                        byte[] rxData = new byte[rxBytes[8]];
                        for (int i = 0; i < rxBytes[8]; i++)
                        {
                            rxData[i] = rxBytes[9 + i];
                        }

                        return rxData;
                    }
                }

                throw new Exception(Application.Current.FindResource("errIllegalDataRec") as string);
            }
            catch (Exception)
            {
                throw new Exception(Application.Current.FindResource("errIllegalRXData") as string);
            }
        }



        /// <summary>
        /// Short flash-layout frame with function code 0x22; its reply is checked with
        /// ParseRxBytes_IntoFlash.
        /// </summary>
        public byte[] GenerateTxBytes_IntoFlash_Calibrate()
        {
            try
            {
                m_Frame_Func = 0x22;
                byte[] tx = new byte[]
                {
                    BEGIN,
                    m_Frame_Func,
                    m_Frame_McuId,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00,
                    0x00
                };

                Random random = new Random();
                m_Frame_Index = (byte)random.Next(1, 0xff);
                tx[3] = m_Frame_Index;

                tx[4] = BitConverter.GetBytes(m_Frame_Password)[0];
                tx[5] = BitConverter.GetBytes(m_Frame_Password)[1];


                ushort crc = LocalTool.Tools.CCrcTool.GetCRCValue(tx, 6);
                tx[6] = BitConverter.GetBytes((crc))[0];
                tx[7] = BitConverter.GetBytes(crc)[1];
                tx[8] = END;


                return tx;
            }
            catch (Exception)
            {
                throw new Exception(Application.Current.FindResource("errIllegalTXData") as string);
            }
        }

    }
}

/*
 * Runs read, write, flash and calibration exchanges against MCUs with ids 1 and 2 through one
 * serial port object. SetPort must be called first; every other method sends through m_cPort and
 * fails with a NullReferenceException without it. Each exchange creates a CProtocalProcess, builds
 * a frame, sends it with UnicastMessage, which fills the reply into tmp, and parses that reply on
 * the same instance. ReadData, WriteData, their calibrate forms and both flash commits address
 * both MCUs, and the two read methods require both MCUs to return the same bytes.
 */
using LocalTool.Tools;
using System;
using System.Linq;
using SaftyRelay8903.UartProtocal;
using System.Windows;
using Application = SaftyRelay8903.CommUart.CAppResource;

namespace SaftyRelay8903.UartProtocal
{
    public class CUartCommDoubleMcu
    {

        /// <summary>
        /// Passed as the MCU id byte; replies must echo it.
        /// </summary>
        private const int MCU_1 = 1;
        private const int MCU_2 = 2;


        private SaftyRelay8903.CommUart.CSerialPort.CPortApp_Uart m_cPort;


        /// <summary>
        /// Rejects null with errNullPort; a later call may replace the port.
        /// </summary>
        public void SetPort(CommUart.CSerialPort.CPortApp_Uart cPortApp)
        {
            if (cPortApp == null)
            {
                throw new Exception(Application.Current.FindResource("errNullPort") as string);
            }
            m_cPort = cPortApp;
        }



        /// <summary>
        /// Reads length bytes at address from MCU 1 with up to three attempts. Each attempt builds
        /// a new frame with a fresh index, so a reply carrying an earlier attempt's index fails
        /// parsing. The first success breaks out; after the third failure the last exception
        /// propagates unchanged. dataRecv is replaced only on success.
        /// </summary>
        public void ReadData_MCU1(ushort address, byte length, ref byte[] dataRecv)
        {

            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] tx, tmp = null;

                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        _port.SetParam(MCU_1, address, length);
                        tx = _port.GenerateTxBytes_Read();
                        m_cPort.UnicastMessage(tx, ref tmp);
                        dataRecv = _port.ParseRxBytes_Read(tmp);

                        break;
                    }
                    catch (Exception)
                    {
                        // Failures of attempts 0 and 1 are swallowed; only the exception from
                        // attempt 2 reaches the caller.
                        if (i == 2)
                        { throw; } //only catch 3 times

                    }

                }




            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// One attempt to MCU 1 only, with no retry and no comparison against MCU 2.
        /// </summary>
        public void ReadData_MCU_Once(ushort address, byte length, ref byte[] dataRecv)
        {

            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] tx, tmp = null;


                _port.SetParam(MCU_1, address, length);
                tx = _port.GenerateTxBytes_Read();
                m_cPort.UnicastMessage(tx, ref tmp);
                dataRecv = _port.ParseRxBytes_Read(tmp);






            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// Same three-attempt read as ReadData_MCU1, addressed to MCU 2.
        /// </summary>
        public void ReadData_MCU2(ushort address, byte length, ref byte[] dataRecv)
        {
            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] tx, tmp = null;

                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        _port.SetParam(MCU_2, address, length);
                        tx = _port.GenerateTxBytes_Read();
                        m_cPort.UnicastMessage(tx, ref tmp);
                        dataRecv = _port.ParseRxBytes_Read(tmp);

                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 2)
                        { throw; } //only catch 3 times

                    }

                }


            }
            catch (Exception)
            {

                throw;
            }



        }


        /// <summary>
        /// Three-attempt read from MCU 1 using the calibrate frames with function code 0x02.
        /// </summary>
        public void ReadData_MCU1_Calibrate(ushort address, byte length, ref byte[] dataRecv)
        {

            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] tx, tmp = null;

                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        _port.SetParam(MCU_1, address, length);
                        tx = _port.GenerateTxBytes_Read_Calibrate();
                        m_cPort.UnicastMessage(tx, ref tmp);
                        dataRecv = _port.ParseRxBytes_Read_Calibrate(tmp);

                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 2)
                        { throw; } //only catch 3 times

                    }

                }




            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// Calibrate-frame read from MCU 2, three attempts.
        /// </summary>
        public void ReadData_MCU2_Calibrate(ushort address, byte length, ref byte[] dataRecv)
        {
            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] tx, tmp = null;

                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        _port.SetParam(MCU_2, address, length);
                        tx = _port.GenerateTxBytes_Read_Calibrate();
                        m_cPort.UnicastMessage(tx, ref tmp);
                        dataRecv = _port.ParseRxBytes_Read_Calibrate(tmp);

                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 2)
                        { throw; } //only catch 3 times

                    }

                }


            }
            catch (Exception)
            {

                throw;
            }



        }


        /// <summary>
        /// Reads the same range from MCU 1 and then MCU 2 and returns MCU 1's bytes only if they
        /// agree. A read failing after its three attempts throws before the comparison, and MCU 2
        /// is not asked if MCU 1 fails.
        /// </summary>
        public void ReadData(ushort address, byte length, out byte[] dataRecv)
        {
            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] mcu1Read = new byte[] { };
                byte[] mcu2Read = new byte[] { };
                ReadData_MCU1(address, length, ref mcu1Read);
                ReadData_MCU2(address, length, ref mcu2Read);

                // Walks MCU 1's bytes and throws errDiffMCUData at the first index where MCU 2
                // differs; dataRecv stays unassigned whenever anything throws.
                for (int i = 0; i < mcu1Read.Count(); i++)
                {
                    if (mcu1Read[i] != mcu2Read[i])
                    {
                        throw new Exception(Application.Current.FindResource("errDiffMCUData") as string);
                    }
                }

                dataRecv = mcu1Read;
            }
            catch (Exception)
            {

                throw;
            }

        }


        /// <summary>
        /// Writes dataWrite at address to MCU 1 and then to MCU 2, each with up to three attempts;
        /// the payload count goes to SetParam as the length byte. If MCU 1 fails three times, MCU 2
        /// is never written; if MCU 2 fails, MCU 1's write has already been acknowledged.
        /// </summary>
        public void WriteData(ushort address, byte[] dataWrite)
        {
            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] tx, tmp = null;


                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        _port.SetParam(MCU_1, address, (byte)(dataWrite.Count()));
                        tx = _port.GenerateTxBytes_Write(dataWrite);
                        m_cPort.UnicastMessage(tx, ref tmp);
                        _port.ParseRxBytes_Write(tmp);

                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 2)
                        { throw; } //only catch 3 times

                    }

                }


                // Reached only after MCU 1 acknowledged, since its loop either breaks on success
                // or rethrows.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        _port.SetParam(MCU_2, address, (byte)(dataWrite.Count()));
                        tx = _port.GenerateTxBytes_Write(dataWrite);
                        m_cPort.UnicastMessage(tx, ref tmp);
                        _port.ParseRxBytes_Write(tmp);

                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 2)
                        { throw; } //only catch 3 times

                    }

                }




            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// Sends the flash command to MCU 1 and then MCU 2, one attempt each, with Retrytimems
        /// raised to 2000 for both exchanges. Retrytimems is then set to 100 on success and failure
        /// alike, a fixed value rather than whatever it held before. Failures throw, so this never
        /// returns false.
        /// </summary>
        public bool WriteIntoFlash()
        {
            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] tx, tmp = null;

                //MCU 1
                _port.SetParam(MCU_1, 0, 0);
                tx = _port.GenerateTxBytes_IntoFlash();
                // Set after the frame is built and before sending, and left at 2000 through MCU
                // 2's exchange.
                m_cPort.Retrytimems = 2000;
                m_cPort.UnicastMessage(tx, ref tmp);
                _port.ParseRxBytes_IntoFlash(tmp);

                //MCU 2
                _port.SetParam(MCU_2, 0, 0);
                tx = _port.GenerateTxBytes_IntoFlash();
                m_cPort.UnicastMessage(tx, ref tmp);
                _port.ParseRxBytes_IntoFlash(tmp);
                m_cPort.Retrytimems = 100;
                return true;
            }
            catch (Exception)
            {
                m_cPort.Retrytimems = 100;
                throw;

            }

        }

        /// <summary>
        /// Sends calibration command eCali to MCU 1 only; the short is cast to byte, keeping its
        /// low 8 bits, and used as the function code. Retrytimems is raised and reset as in
        /// WriteIntoFlash.
        /// </summary>
        public bool Calibrate(short eCali)
        {
            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] tx, tmp = null;

                //MCU 1
                _port.SetParam(MCU_1, 0, 0);
                tx = _port.GenerateTxBytes_Calibrate((byte)eCali);
                m_cPort.Retrytimems = 2000;
                m_cPort.UnicastMessage(tx, ref tmp);
                _port.ParseRxBytes_Calibrate(tmp);
                m_cPort.Retrytimems = 100;

                return true;
            }
            catch (Exception)
            {
                m_cPort.Retrytimems = 100;
                throw;

            }

        }




        /// <summary>
        /// Calibrate-frame counterpart of ReadData taking dataRecv by ref; on a mismatch or failure
        /// dataRecv keeps the value it had on entry.
        /// </summary>
        public void ReadData_Calibrate(ushort address, byte length, ref byte[] dataRecv)
        {
            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] mcu1Read = new byte[] { };
                byte[] mcu2Read = new byte[] { };
                ReadData_MCU1_Calibrate(address, length, ref mcu1Read);
                ReadData_MCU2_Calibrate(address, length, ref mcu2Read);

                for (int i = 0; i < mcu1Read.Count(); i++)
                {
                    if (mcu1Read[i] != mcu2Read[i])
                    {
                        throw new Exception(Application.Current.FindResource("errDiffMCUData") as string);
                    }
                }

                dataRecv = mcu1Read;
            }
            catch (Exception)
            {

                throw;
            }

        }


        /// <summary>
        /// Calibrate-frame counterpart of WriteData, with the same MCU 1 then MCU 2 order and three
        /// attempts each.
        /// </summary>
        public void WriteData_Calibrate(ushort address, byte[] dataWrite)
        {
            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] tx, tmp = null;



                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        _port.SetParam(MCU_1, address, (byte)(dataWrite.Count()));
                        tx = _port.GenerateTxBytes_Write_Calibrate(dataWrite);
                        m_cPort.UnicastMessage(tx, ref tmp);
                        _port.ParseRxBytes_Write_Calibrate(tmp);


                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 2)
                        { throw; } //only catch 3 times

                    }

                }


                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        _port.SetParam(MCU_2, address, (byte)(dataWrite.Count()));
                        tx = _port.GenerateTxBytes_Write_Calibrate(dataWrite);
                        m_cPort.UnicastMessage(tx, ref tmp);
                        _port.ParseRxBytes_Write_Calibrate(tmp);

                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 2)
                        { throw; } //only catch 3 times

                    }

                }


            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// Same sequence and Retrytimems handling as WriteIntoFlash with the 0x22 frame;
        /// ParseRxBytes_IntoFlash accepts the reply because it compares against the code the
        /// calibrate generator stored.
        /// </summary>
        public bool WriteIntoFlash_Calibrate()
        {
            try
            {
                CProtocalProcess _port = new CProtocalProcess();
                byte[] tx, tmp = null;

                //MCU 1
                _port.SetParam(MCU_1, 0, 0);
                tx = _port.GenerateTxBytes_IntoFlash_Calibrate();
                m_cPort.Retrytimems = 2000;
                m_cPort.UnicastMessage(tx, ref tmp);
                _port.ParseRxBytes_IntoFlash(tmp);

                //MCU 2
                _port.SetParam(MCU_2, 0, 0);
                tx = _port.GenerateTxBytes_IntoFlash_Calibrate();
                m_cPort.UnicastMessage(tx, ref tmp);
                _port.ParseRxBytes_IntoFlash(tmp);
                m_cPort.Retrytimems = 100;
                return true;
            }
            catch (Exception)
            {
                m_cPort.Retrytimems = 100;
                throw;

            }

        }
    }
}

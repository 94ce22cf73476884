/*
 * Reads and writes the 8901 configuration over a serial link through a double-MCU UART protocol
 * object, and reports progress through a bindable Percent property. CommUpload reads the firmware
 * version, basic info, sensor frame and every function-block frame from device addresses, then
 * compares a locally computed CRC with the one the device reports. CommDownload first reads the
 * device password, then writes the function-block frames, sensor frame and basic info, writes the
 * computed CRC, and reads it back to confirm it. SetCommPort must run before any transfer, because
 * every Comm_ helper goes through the protocol object it creates.
 */
using System;
using System.Linq;
using System.Windows;
using Application = SaftyRelay8903.CommUart.CAppResource;

using SaftyRelay8901.Complier;
using LocalTool;


namespace SaftyRelay8901.CommUart
{
    public class CCommConfigApp_8901 : LocalTool.BaseINotify.BaseModel, ICommConfigApp
    {
        /// <summary>
        /// Protocol object that all reads and writes go through; it stays null until SetCommPort is
        /// called.
        /// </summary>
        SaftyRelay8901.UartProtocal.CUartCommDoubleMcu cUartCommDoubleMcu;
        private int _percent = 0;

        /// <summary>
        /// Each call builds a new protocol object bound to the given port and replaces the previous
        /// one.
        /// </summary>
        public void SetCommPort(SaftyRelay8903.CommUart.CSerialPort.CPortApp_Uart cPort)
        {
            cUartCommDoubleMcu = new UartProtocal.CUartCommDoubleMcu();
            cUartCommDoubleMcu.SetPort(cPort);
        }


        public int Percent
        {
            get
            {
                return _percent;
            }
            set
            {
                // The setter raises PropertyChanged on every assignment, so each Percent += step
                // in the helpers sends its own progress update.
                _percent = value;
                OnPropertyChanged("Percent");
            }
        }

        
        
        /// <summary>
        /// Returns without reading anything when cData is not a CCommData_Config_8901; on a CRC
        /// mismatch it throws, after the structures in cData have already been filled.
        /// </summary>
        public void CommUpload(ref ICommData_Config cData)
        {
            CCommData_Config_8901 cDataQt = cData as CCommData_Config_8901;
            if (cDataQt == null)
                return;



            Percent = 0;

#region 计算步进


            //更新步进
            int total = cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame.Length + 3;
            // The 3 covers the version, basic-info and sensor reads, and integer division rounds
            // down. With 18 frames, total is 21 and step is 99/21 = 4, so progress reaches 84
            // before the final jump to 100.
            int step  = 99/total;
#endregion


            #region 读写操作

            // Each read fills its structure through SetValue, so the CRC computed afterwards
            // covers what was just read.
            Comm_GetVerInfo(ref cDataQt.m_cFirmwareVer, ref step);
            Comm_GetBasicInfo(ref cDataQt.m_cBasicInfo, ref step);
            Comm_GetSensorsFrame(ref cDataQt.m_cSensorFrame, ref step);
            Comm_GetArrayFBsFrame(ref cDataQt.m_cArrayFBsFrame, ref step);
#endregion



            #region CRC校验

            UInt16 crcCalculate = cDataQt.CalculateDataCRC();
            UInt16 crcRead      = 0x0000;
            // The device CRC is read from the CRC read address and converted by the data object,
            // so both sides use the same byte order.
            Comm_GetCRC(ref crcRead, cDataQt);
            if (crcCalculate != crcRead)
            {
                throw new Exception(Application.Current.TryFindResource("errUpdate") as string);
            }
#endregion

            Percent = 100;
        }

        /// <summary>
        /// Nothing is written unless the password check passes. The data written here is not
        /// committed to flash by this method; Comm_WriteIntoFlash is a separate public call.
        /// </summary>
        public void CommDownload(ICommData_Config cData)
        {
            CCommData_Config_8901 cDataQt = cData as CCommData_Config_8901;
            if (cDataQt == null)
                return;


            Percent = 0;



            //更新步进
            int total = cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame.Length + 3;
            // Progress counts one step per frame plus one each for sensors and basic info; the
            // password read and the CRC exchange add none before Percent is set to 100.
            int step = 99 / total;

            CCommData_Config_8901.CStructPassword m_cDownloadPassword = new CCommData_Config_8901.CStructPassword();
            // The device password is read before any write, so a rejected download leaves the
            // device's data untouched.
            Comm_GetPassword(ref m_cDownloadPassword);



            // The download goes ahead when the local password matches the device password, or when
            // the local password equals 0xAAAA.
            if (cDataQt.m_LocalPassword != m_cDownloadPassword.m_Password && cDataQt.m_LocalPassword != 0xAAAA)
                throw new Exception(Application.Current.TryFindResource("errWrongPassword") as string);


            #region 读写操作

            // Writes run in the reverse order of the upload reads: function blocks, then sensors,
            // then basic info.
            Comm_SendArrayFBsFrame(cDataQt.m_cArrayFBsFrame, step);
            Comm_SendSensorsFrame(cDataQt.m_cSensorFrame, step);
            Comm_SendBasicInfo(cDataQt.m_cBasicInfo, step);
            #endregion

            #region CRC校验

            UInt16 crcCalculate = cDataQt.CalculateDataCRC();

            // The CRC goes to the write address and is read back from the separate read address; a
            // mismatch throws the localized errDownload message.
            Comm_SendCRC(crcCalculate, cDataQt);
            UInt16 crcRead = 0x0000;
            Comm_GetCRC(ref crcRead, cDataQt);
            if (crcCalculate != crcRead)
            {
                throw new Exception(Application.Current.TryFindResource("errDownload") as string);
            }
            #endregion

            Percent = 100;
        }

        /// <summary>
        /// Fills the structure from CStructPassword.LENGTH bytes read at its fixed address.
        /// </summary>
        private void Comm_GetPassword(ref CCommData_Config_8901.CStructPassword cStructPassword)
        {
            UInt16 addr = CCommData_Config_8901.CStructPassword.ADDRESS;
            byte   length = CCommData_Config_8901.CStructPassword.LENGTH;
            byte[] sendDataArray = null;

            cUartCommDoubleMcu.ReadData(addr, length, ref sendDataArray);

            cStructPassword.SetValue(sendDataArray);
        }
        
        #region CRC

        private void Comm_GetCRC(ref UInt16 crc, CCommData_Config_8901 cData)
        {
            UInt16 addr = cData.GetAddress_CRC_Read();
            byte   length = cData.GetLength_CRC();
            byte[] sendDataArray = null;

            cUartCommDoubleMcu.ReadData(addr, length, ref sendDataArray);

            crc = cData.TransCRC_BytesToUint16(sendDataArray);
        }

        private void Comm_SendCRC(UInt16 crc, CCommData_Config_8901 cData)
        {
            UInt16 addr = cData.GetAddress_CRC_Write();
            byte[]  sendDataArray = cData.TransCRC_Uint16ToBytes(crc);

            cUartCommDoubleMcu.WriteData(addr, sendDataArray);
        }
        #endregion

        #region 写入Flash

        /// <summary>
        /// 和其它不会立即反应到器件内Flash上的接口的区别在于，此接口会立马反映到器件Flash上。
        /// </summary>
        public void Comm_WriteIntoFlash()
        {
            // CommDownload never calls this, so a caller that wants downloaded data committed must
            // call it after CommDownload succeeds.
            cUartCommDoubleMcu.WriteIntoFlash();
        }
        #endregion

        #region 独立block的下载下载
        /// <summary>
        /// Reads one fixed-length frame per array slot, with consecutive slots at consecutive
        /// addresses. It also returns all the frames joined in slot order, which CommUpload
        /// ignores.
        /// </summary>
        private byte[] Comm_GetArrayFBsFrame(ref CCommData_Config_8901.CStructArrayFBsFrame cArrayFBsFrame, ref int step)
        {
            UInt16 addr  = CCommData_Config_8901.CStructFBsFrame.ADDRESS_FB;
            byte   length = CCommData_Config_8901.CStructFBsFrame.LENGTH_FB;

            byte[] sendDataArrayArr = new byte[0];

            for (int i = 0; i < cArrayFBsFrame.m_arrayCStructFBsFrame.Length; i++)
            {
                byte[] sendDataArray = null;
                // Slot i is at ADDRESS_FB + i * LENGTH_FB; for example, slot 2 starts two frame
                // lengths past the base. The sum is cast to UInt16.
                cUartCommDoubleMcu.ReadData((UInt16)(addr + i * length), length, ref sendDataArray);

                cArrayFBsFrame.m_arrayCStructFBsFrame[i].SetValue(sendDataArray);
                // Concat followed by ToArray copies the whole accumulated buffer on each pass, so
                // the returned array grows by one frame per slot.
                sendDataArrayArr = sendDataArrayArr.Concat<byte>(sendDataArray).ToArray();

                Percent += step;
            }
            
            return sendDataArrayArr;
        }

        /// <summary>
        /// Mirrors the read loop using the same address formula, writing the bytes each frame's
        /// GetValue produces.
        /// </summary>
        private byte[] Comm_SendArrayFBsFrame(CCommData_Config_8901.CStructArrayFBsFrame cArrayFBsFrame, int step)
        {
            UInt16 addr = CCommData_Config_8901.CStructFBsFrame.ADDRESS_FB;
            byte length = CCommData_Config_8901.CStructFBsFrame.LENGTH_FB;

            byte[] sendDataArrayArr = new byte[0];

            for (int i = 0; i < cArrayFBsFrame.m_arrayCStructFBsFrame.Length; i++)
            {
                byte[] sendDataArray = cArrayFBsFrame.m_arrayCStructFBsFrame[i].GetValue();

                cUartCommDoubleMcu.WriteData((UInt16)(addr + i * length), sendDataArray);
                sendDataArrayArr = sendDataArrayArr.Concat<byte>(sendDataArray).ToArray();

                Percent += step;
            }

            return sendDataArrayArr;
        }

        /// <summary>
        /// A single read of LENGTH_Sensors bytes from the sensor frame's fixed address; it adds one
        /// progress step.
        /// </summary>
        private byte[] Comm_GetSensorsFrame(ref CCommData_Config_8901.CStructSensorsFrame cSensorsFrame, ref int step)
        {
            UInt16 addr  = CCommData_Config_8901.CStructSensorsFrame.ADDRESS_Sensors;
            byte   length = CCommData_Config_8901.CStructSensorsFrame.LENGTH_Sensors;
            byte[] sendDataArray = null;

            cUartCommDoubleMcu.ReadData(addr, length, ref sendDataArray);

            cSensorsFrame.SetValue(sendDataArray);

            Percent += step;
            return sendDataArray;
        }

        /// <summary>
        /// Writes whatever GetValue returns, so the written length comes from the structure rather
        /// than from LENGTH_Sensors.
        /// </summary>
        private byte[] Comm_SendSensorsFrame(CCommData_Config_8901.CStructSensorsFrame cSensorsFrame, int step)
        {
            UInt16 addr = CCommData_Config_8901.CStructSensorsFrame.ADDRESS_Sensors;

            byte[] sendDataArray = cSensorsFrame.GetValue();

            cUartCommDoubleMcu.WriteData(addr, sendDataArray);

            Percent += step;
            return sendDataArray;
        }

        /// <summary>
        /// Same pattern as the sensor read, for the basic-info block.
        /// </summary>
        private byte[] Comm_GetBasicInfo(ref CCommData_Config_8901.CStructBasicInfo cBasicInfo, ref int step)
        {
            UInt16 addr = CCommData_Config_8901.CStructBasicInfo.ADDRESS_BasicInfo;
            byte   length = CCommData_Config_8901.CStructBasicInfo.LENGTH_BasicInfo;

            byte[] sendDataArray = null;
            cUartCommDoubleMcu.ReadData(addr, length, ref sendDataArray);

            cBasicInfo.SetValue(sendDataArray);

            Percent += step;
            return sendDataArray;
        }

        private byte[] Comm_SendBasicInfo(CCommData_Config_8901.CStructBasicInfo cBasicInfo, int step)
        {
            UInt16 addr = CCommData_Config_8901.CStructBasicInfo.ADDRESS_BasicInfo;
            
            byte[] sendDataArray = cBasicInfo.GetValue();
            cUartCommDoubleMcu.WriteData(addr, sendDataArray);

            Percent += step;
            return sendDataArray;
        }

        /// <summary>
        /// Read only during upload, and included in the upload progress count.
        /// </summary>
        private byte[] Comm_GetVerInfo(ref CCommData_Config_8901.CStructFirmwareVer cFirmwareVer, ref int step)
        {
            UInt16 addr = CCommData_Config_8901.CStructFirmwareVer.ADDRESS_FirmwareVer;
            byte length = CCommData_Config_8901.CStructFirmwareVer.LENGTH;

            byte[] sendDataArray = null;
            cUartCommDoubleMcu.ReadData(addr, length, ref sendDataArray);

            cFirmwareVer.SetValue(sendDataArray);

            Percent += step;
            return sendDataArray;
        }

        private byte[] Comm_SendVerInfo(CCommData_Config_8901.CStructFirmwareVer cFirmwareInfo, int step)
        {
            UInt16 addr = CCommData_Config_8901.CStructFirmwareVer.ADDRESS_FirmwareVer;

            byte[] sendDataArray = cFirmwareInfo.GetValue();
            cUartCommDoubleMcu.WriteData(addr, sendDataArray);

            Percent += step;
            return sendDataArray;
        }

        #endregion
    }
}

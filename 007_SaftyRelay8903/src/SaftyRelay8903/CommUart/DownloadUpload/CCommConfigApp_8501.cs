/*
 * Transfers a configuration between a host-side data object and a device over a serial link. On
 * download it writes the configuration group by group, and on upload it reads the groups back.
 * SetCommPort must run first, since it creates the CUartCommDoubleMcu that every read and write
 * goes through. Each transfer casts the passed object to CCommData_Config_8501_8502 and handles
 * its parts at fixed device addresses in a set order. It then compares a locally computed CRC with
 * one read from the device and throws on mismatch. Progress accumulates in m_Percent during a
 * transfer and is exposed through the notifying Percent property.
 */
using System;
using System.Linq;
using SaftyRelay8903.UartProtocal;
using SaftyRelay8903.Complier;
using LocalTool;
using System.Windows;
using Application = SaftyRelay8903.CommUart.CAppResource;

namespace SaftyRelay8903.CommUart.DownloadUpload
{
    public class CCommConfigApp_8501 : LocalTool.BaseINotify.BaseModel, ICommConfigApp
    {
        /// <summary>
        /// 串行通信口用于上下载配置数据
        /// </summary>
        private CUartCommDoubleMcu cUartCommDoubleMcu;
        /// <summary>
        /// 设置串行通信配置数据读写参数
        /// </summary>
        /// <param name="cPort"></param>
        public void SetCommPort(CSerialPort.CPortApp_Uart cPort)
        {
            // Each call replaces the channel with a fresh one bound to cPort; until this runs the
            // field is null and any transfer throws on its first read or write.
            cUartCommDoubleMcu = new CUartCommDoubleMcu();
            cUartCommDoubleMcu.SetPort(cPort);
        }
        private int _percent;
        /// <summary>
        /// Whole-number progress for binding; every assignment raises a change notification, even
        /// when the value is unchanged.
        /// </summary>
        public int Percent
        {
            get { return _percent; }
            set
            {
                _percent = value;
                OnPropertyChanged("Percent");
            }
        }
        private float _m_percent;
        /// <summary>
        /// Fractional progress that the transfer methods add their step to; keeping it as a float
        /// lets small steps accumulate, e.g. 5.82 + 5.82 = 11.64 while Percent shows 11.
        /// </summary>
        public float m_Percent
        {
            get { return _m_percent; }
            set
            {
                _m_percent = value;
                // The cast truncates toward zero, and notification happens only through Percent,
                // never for m_Percent itself.
                Percent = (int)_m_percent;
            }
        }

        #region 执行上下载

        /// <summary>
        /// 发送完整的数据结构
        /// </summary>
        /// <param name="cData"></param>
        public void CommDownload(ICommData_Config cData)
        {
            // Any object that is not the 8501/8502 configuration type makes the call return
            // silently, with nothing sent and progress untouched.
            CCommData_Config_8501_8502 c8501 = cData as CCommData_Config_8501_8502;
            if (c8501 == null)
                return;
            m_Percent = 0;

            // The +2 accounts for the basic-info and frequency-value writes, which each add one
            // step on top of the per-frame steps of the two arrays.
            float all = c8501.m_cArrayFBsFrame.GetLength() + c8501.m_cArrayExecutorsFrame.GetLength() + 2;
            // Spreads 99 points over all steps and leaves the last point for the final assignment;
            // e.g. lengths 10 and 5 give all = 17 and step ≈ 5.82.
            float step = 99 / all;
            //获取当前下位机密码
            CCommData_Config_8501_8502.CStructPassword cStructPassword=new CCommData_Config_8501_8502.CStructPassword();
            // The device password is read before anything is written, so a mismatch aborts the
            // download before this call sends any configuration data.
            Comm_GetPassword(ref cStructPassword);
            // A local password equal to 0xAAAA skips the comparison; otherwise it must equal the
            // value read from the device.
            if (c8501.m_LocalPassword != cStructPassword.m_Password && c8501.m_LocalPassword != 0xAAAA)
            {
                throw new Exception(Application.Current.TryFindResource("errWrongPassword") as string);
            }

            //下传基本信息
            Comm_SendBasicInfo(c8501.m_cBasicInfo, step);
            //下传功能块数组（包括模拟块、传感块数组，功能块数组）
            Comm_SendArrayFBsFrame(c8501.m_cArrayFBsFrame ,step);
            //下传频率值参数
            Comm_SendFreqValues(c8501.m_cFreqValues,step);
            //下传执行器数组
            CommSendExecutorsFrame(c8501.m_cArrayExecutorsFrame,step);
            //校验和
            UInt16 dataCRC = c8501.CalculateDataCRC();
            // The CRC is computed over the local data after all parts are sent and written to the
            // device's CRC write address. It is then read back from the separate CRC read address,
            // and only an equal value counts as success.
            Comm_SendCRC(dataCRC, c8501);
            UInt16 rdCRC = 0;
            Comm_GetCRC(ref rdCRC, c8501);
            if (dataCRC != rdCRC)
            {
                throw new Exception(Application.Current.TryFindResource("errDownload") as string);
            }
            // Set explicitly because the accumulated float steps stop near 99 and may be slightly
            // off through rounding.
            m_Percent = 100;
        }

        /// <summary>
        /// 获取密码
        /// </summary>
        private void Comm_GetPassword(ref CCommData_Config_8501_8502.CStructPassword cStructPassword)
        {
            // Reads the fixed-length password block and lets the struct parse it, so the caller's
            // instance receives the parsed value.
            UInt16 Address = CCommData_Config_8501_8502.CStructPassword.ADDRESS;
            byte Length = CCommData_Config_8501_8502.CStructPassword.LENGTH;
            byte[] data = null;
            cUartCommDoubleMcu.ReadData(Address, Length, out data);
            cStructPassword.SetValue(data);
        }

        /// <summary>
        /// 下传功能块数组（包括模拟块、传感块数组，功能块数组）
        /// </summary>
        private byte[] Comm_SendArrayFBsFrame(CCommData_Config_8501_8502.CStructArrayFBsFrame cArrayFBsFrame,float step)
        {
            byte[] data = new byte[0];
            // Three regions are written in order: analog frames, sensor frames, then
            // function-block frames, each with its own base address and fixed record length.
            UInt16 Address = CCommData_Config_8501_8502.CStruct_Analog_Frame.ADDRESS;
            byte Length = CCommData_Config_8501_8502.CStruct_Analog_Frame.LENGTH;
            for (int i = 0; i < cArrayFBsFrame.m_arrayAnalogFrame.Length; i++)
            {
                byte[] data_i = cArrayFBsFrame.m_arrayAnalogFrame[i].GetValue();
                // Record i goes to base + i × length, e.g. base 100 and length 20 put record 3 at
                // 160; the sum is cast to UInt16, so an address past 65535 wraps.
                cUartCommDoubleMcu.WriteData((UInt16)(Address + i * Length), data_i);
                // Collects all sent bytes into the return value; each Concat/ToArray copies the
                // whole buffer again, and CommDownload ignores the result.
                data = (data.Concat(data_i)).ToArray();
                m_Percent +=step;
            }
            Address = CCommData_Config_8501_8502.CStructSensorFrame.ADDRESS;
            Length = CCommData_Config_8501_8502.CStructSensorFrame.LENGTH;
            for (int i = 0; i < cArrayFBsFrame.m_arrayCStructSensorsFrame.Length; i++)
            {
                byte[] data_i = cArrayFBsFrame.m_arrayCStructSensorsFrame[i].GetValue();
                cUartCommDoubleMcu.WriteData((UInt16)(Address + i * Length), data_i);
                data = (data.Concat(data_i)).ToArray();
                m_Percent +=step;
            }
            Address = CCommData_Config_8501_8502.CStructFBsFrame.ADDRESS;
            Length = CCommData_Config_8501_8502.CStructFBsFrame.LENGTH;
            for (int i = 0; i < cArrayFBsFrame.m_arrayCStructFBsFrame.Length; i++)
            {
                byte[] data_i = cArrayFBsFrame.m_arrayCStructFBsFrame[i].GetValue();
                cUartCommDoubleMcu.WriteData((UInt16)(Address + i * Length), data_i);
                data = (data.Concat(data_i)).ToArray();
                m_Percent +=step;
            }
            return data;
        }

        /// <summary>
        /// 发送执行器列表
        /// </summary>
        private byte[] CommSendExecutorsFrame(CCommData_Config_8501_8502.CStructArrayExecutorsFrame cStructArrayExecutorsFrame,float step)
        {
            byte[] data = new byte[0];
            // Same addressing as the function-block regions: executor record i is written at the
            // executor base address plus i times the record length.
            UInt16 Address = CCommData_Config_8501_8502.CStructExecutorFrame.ADDRESS;
            byte Length = CCommData_Config_8501_8502.CStructExecutorFrame.LENGTH;
            for (int i = 0; i < cStructArrayExecutorsFrame.m_arrayCStructExecutorsFrame.Length; i++)
            {
                byte[] data_i = cStructArrayExecutorsFrame.m_arrayCStructExecutorsFrame[i].GetValue();
                cUartCommDoubleMcu.WriteData((UInt16)(Address + i * Length), data_i);
                data = (data.Concat(data_i)).ToArray();
                m_Percent +=step;
            }
            return data;
        }

        /// <summary>
        /// 下传基本信息
        /// </summary>
        private byte[] Comm_SendBasicInfo(CCommData_Config_8501_8502.CStructBasicInfo cBasicInfo,float step)
        {
            // Basic info goes out as one write at its fixed address; its size is whatever GetValue
            // returns, with no length check here.
            UInt16 Address = CCommData_Config_8501_8502.CStructBasicInfo.ADDRESS_BasicInfo;
            byte[] data = cBasicInfo.GetValue();
            cUartCommDoubleMcu.WriteData(Address, data);
            m_Percent +=step;
            return data;
        }

        /// <summary>
        /// 下传频率值参数
        /// </summary>
        private byte[] Comm_SendFreqValues(CCommData_Config_8501_8502.CStructFreqValues cFreqValues,float step)
        {
            // Frequency values are written as one block; CommDownload runs this between the
            // function-block and executor writes.
            UInt16 Address = CCommData_Config_8501_8502.CStructFreqValues.ADDRESS;
            byte[] data = cFreqValues.GetValue();
            cUartCommDoubleMcu.WriteData(Address, data);
            m_Percent +=step;
            return data;
        }

        /// <summary>
        /// 上传完整的数据结构
        /// </summary>
        /// <param name="cData"></param>
        public void CommUpload(ref ICommData_Config cData)
        {
            // Non-matching types return silently; cData is taken by ref, but only the object it
            // refers to is filled and the reference is never reassigned.
            CCommData_Config_8501_8502 c8501 = cData as CCommData_Config_8501_8502;
            if (c8501 == null)
                return;
            m_Percent = 0;
            // The +3 covers the three single-block reads (firmware version, basic info, frequency
            // values). The reads below run in this order: version, basic info, function-block
            // frames, frequency values, executors.
            float all = c8501.m_cArrayFBsFrame.GetLength() + c8501.m_cArrayExecutorsFrame.GetLength() + 3;
            // step is passed by ref to the readers, but none of them changes it.
            float step = 99 / all;
            //读固伟版本信息
            Comm_GetVerInfo(ref c8501.m_cFirmwareVer, ref step);
            //上传基本信息
            Comm_GetBasicInfo(ref c8501.m_cBasicInfo, ref step);
            //获取功能块数组
            Comm_GetArrayFBsFrame(ref c8501.m_cArrayFBsFrame, ref step);
            //获取频率值
            Comm_GetFreqValues(ref c8501.m_cFreqValues, ref step);
            //获取执行器
            Comm_GetArrayExecutorsFrame(ref c8501.m_cArrayExecutorsFrame, ref step);
            //数据校验和
            UInt16 dataCRC = c8501.CalculateDataCRC();
            // The CRC computed from the freshly uploaded data is compared with the device's value
            // at the CRC read address; on mismatch the local object already holds the uploaded
            // content when the exception is thrown.
            UInt16 rdCRC = 0;
            Comm_GetCRC(ref rdCRC, c8501);
            if (dataCRC != rdCRC)
            {
                throw new Exception(Application.Current.TryFindResource("errUpdate") as string);
            }
            m_Percent = 100;
        }

        /// <summary>
        /// 读固伟版本信息
        /// </summary>
        private byte[] Comm_GetVerInfo(ref CCommData_Config_8501_8502.CStructFirmwareVer cFirmwareVer, ref float step)
        {
            // Reads the firmware version block at its fixed address and parses it into the
            // caller's instance.
            UInt16 Address = CCommData_Config_8501_8502.CStructFirmwareVer.ADDRESS_FirmwareVer;
            byte Length = CCommData_Config_8501_8502.CStructFirmwareVer.LENGTH;
            byte[] data = null;
            cUartCommDoubleMcu.ReadData(Address, Length, out data);
            cFirmwareVer.SetValue(data);
            m_Percent +=step;
            return data;
        }

        /// <summary>
        /// 上传基本信息
        /// </summary>
        private byte[] Comm_GetBasicInfo(ref CCommData_Config_8501_8502.CStructBasicInfo cBasicInfo,ref float step)
        {
            UInt16 Address = CCommData_Config_8501_8502.CStructBasicInfo.ADDRESS_BasicInfo;
            byte Length = CCommData_Config_8501_8502.CStructBasicInfo.LENGTH_BasicInfo;
            byte[] data = null;
            cUartCommDoubleMcu.ReadData(Address, Length, out data);
            cBasicInfo.SetValue(data);
            m_Percent +=step;
            return data;
        }

        /// <summary>
        /// 获取频率值
        /// </summary>
        private byte[] Comm_GetFreqValues(ref CCommData_Config_8501_8502.CStructFreqValues cFreqValues,ref float step)
        {
            UInt16 Address = CCommData_Config_8501_8502.CStructFreqValues.ADDRESS;
            byte Length = CCommData_Config_8501_8502.CStructFreqValues.LENGTH;
            byte[] data = null;
            cUartCommDoubleMcu.ReadData(Address, Length, out data);
            cFreqValues.SetValue(data);
            m_Percent +=step;
            return data;
        }

        /// <summary>
        /// 获取传感器列表
        /// </summary>
        private byte[] Comm_GetSensorsFrame(ref CCommData_Config_8501_8502.CStructSensorFrame cSensorsFrame, ref float step)
        {
            // Reads only the sensor record at the region's base address, i.e. record 0, unlike the
            // loop in Comm_GetArrayFBsFrame that walks every index.
            UInt16 Address = CCommData_Config_8501_8502.CStructSensorFrame.ADDRESS;
            byte Length = CCommData_Config_8501_8502.CStructSensorFrame.LENGTH;
            byte[] data = null;
            cUartCommDoubleMcu.ReadData(Address, Length, out data);
            cSensorsFrame.SetValue(data);
            m_Percent +=step;
            return data;
        }

        /// <summary>
        /// 获取功能块数组
        /// </summary>
        private byte[] Comm_GetArrayFBsFrame(ref CCommData_Config_8501_8502.CStructArrayFBsFrame cArrayFBsFrame, ref float step)
        {
            byte[] data = new byte[0];
            // Reads into the frames already present in the caller's arrays, so the array lengths
            // set on the object decide how many records are fetched; nothing is allocated or
            // resized.
            UInt16 Address = CCommData_Config_8501_8502.CStruct_Analog_Frame.ADDRESS;
            byte Length = CCommData_Config_8501_8502.CStruct_Analog_Frame.LENGTH;
            for (int i = 0; i < cArrayFBsFrame.m_arrayAnalogFrame.Length; i++)
            {
                byte[] data_i = null;
                // Each read requests exactly one record length at base + i × length, the same
                // addresses the download writes, so a record comes back from where it was sent.
                cUartCommDoubleMcu.ReadData((UInt16)(Address + i * Length), Length, out data_i);
                cArrayFBsFrame.m_arrayAnalogFrame[i].SetValue(data_i);
                data = (data.Concat(data_i)).ToArray();
                m_Percent +=step;
            }
            Address = CCommData_Config_8501_8502.CStructSensorFrame.ADDRESS;
            Length = CCommData_Config_8501_8502.CStructSensorFrame.LENGTH;
            for (int i = 0; i < cArrayFBsFrame.m_arrayCStructSensorsFrame.Length; i++)
            {
                byte[] data_i = null;
                cUartCommDoubleMcu.ReadData((UInt16)(Address + i * Length), Length, out data_i);
                cArrayFBsFrame.m_arrayCStructSensorsFrame[i].SetValue(data_i);
                data = (data.Concat(data_i)).ToArray();
                m_Percent +=step;
            }
            Address = CCommData_Config_8501_8502.CStructFBsFrame.ADDRESS;
            Length = CCommData_Config_8501_8502.CStructFBsFrame.LENGTH;
            for (int i = 0; i < cArrayFBsFrame.m_arrayCStructFBsFrame.Length; i++)
            {
                byte[] data_i = null;
                cUartCommDoubleMcu.ReadData((UInt16)(Address + i * Length), Length, out data_i);
                cArrayFBsFrame.m_arrayCStructFBsFrame[i].SetValue(data_i);
                data = (data.Concat(data_i)).ToArray();
                m_Percent +=step;
            }
            return data;
        }
        
        /// <summary>
        /// 获取执行器列表
        /// </summary>
        private byte[] Comm_GetArrayExecutorsFrame(ref CCommData_Config_8501_8502.CStructArrayExecutorsFrame cArrayExecutorsFrame, ref float step)
        {
            byte[] data = new byte[0];
            UInt16 Address = CCommData_Config_8501_8502.CStructExecutorFrame.ADDRESS;
            byte Length = CCommData_Config_8501_8502.CStructExecutorFrame.LENGTH;
            for (int i = 0; i < cArrayExecutorsFrame.m_arrayCStructExecutorsFrame.Length; i++)
            {
                byte[] data_i = null;
                cUartCommDoubleMcu.ReadData((UInt16)(Address + i * Length), Length, out data_i);
                cArrayExecutorsFrame.m_arrayCStructExecutorsFrame[i].SetValue(data_i);
                data = (data.Concat(data_i)).ToArray();
                m_Percent +=step;
            }
            return data;
        }

        /// <summary>
        /// 写入Flash
        /// </summary>
        public void Comm_WriteIntoFlash()
        {
            // A separate public step: neither CommDownload nor CommUpload calls it, so the flash
            // write command is sent only when the caller invokes this.
            cUartCommDoubleMcu.WriteIntoFlash();
        }

        /// <summary>
        /// 发送校验和
        /// </summary>
        private void Comm_SendCRC(UInt16 crc,CCommData_Config_8501_8502 cData)
        {
            // The configuration object supplies both the write address and the byte encoding of
            // the CRC.
            UInt16 Address = cData.GetAddress_CRC_Write();
            byte[] data = cData.TransCRC_Uint16ToBytes(crc);
            cUartCommDoubleMcu.WriteData(Address, data);
        }

        /// <summary>
        /// 获取校验和
        /// </summary>
        private void Comm_GetCRC(ref UInt16 crc, CCommData_Config_8501_8502 cData)
        {
            // Reads from the CRC read address, which the configuration object keeps apart from the
            // write address used by Comm_SendCRC.
            UInt16 Address = cData.GetAddress_CRC_Read();
            byte Length = cData.GetLength_CRC();
            byte[] data = null;
            cUartCommDoubleMcu.ReadData(Address, Length, out data);
            crc = cData.TransCRC_BytesToUint16(data);
        }

        /// <summary>
        /// 读取写入地址处的校验和
        /// </summary>
        private void Comm_GetCRC_Write(ref UInt16 crc, CCommData_Config_8501_8502 cData)
        {
            // Works like Comm_GetCRC but reads back from the CRC write address instead of the read
            // address.
            UInt16 Address = cData.GetAddress_CRC_Write();
            byte Length = cData.GetLength_CRC();
            byte[] data = null;
            cUartCommDoubleMcu.ReadData(Address, Length, out data);
            crc = cData.TransCRC_BytesToUint16(data);
        }

        #endregion

    }
}

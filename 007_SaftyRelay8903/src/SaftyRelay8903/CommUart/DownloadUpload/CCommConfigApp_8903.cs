/*
 * Transfers a configuration to and from a device over a serial link, following the same pattern as
 * the 8501 class but with fewer parts and integer progress. SetCommPort must be called first to
 * create the CUartCommDoubleMcu used for every read and write. Download checks the device
 * password, writes basic info and one combined array of sensor, logic and executor frames, then
 * writes a CRC and reads one back. Upload reads basic info, the frame arrays and the firmware
 * version, then compares CRCs. Several device addresses are fixed as literals here instead of
 * coming from the configuration types.
 */
using System;
using System.Linq;
using LocalTool;
using SaftyRelay8903.UartProtocal;
using SaftyRelay8903.Complier;
using System.Windows;
using Application = SaftyRelay8903.CommUart.CAppResource;

namespace SaftyRelay8903.CommUart.DownloadUpload
{
    public class CCommConfigApp_8903 : LocalTool.BaseINotify.BaseModel, ICommConfigApp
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
            // Replaces any earlier channel; before this call the field is null and every transfer
            // throws on its first port access.
            cUartCommDoubleMcu = new CUartCommDoubleMcu();
            cUartCommDoubleMcu.SetPort(cPort);
        }
        private int _percent;
        /// <summary>
        /// Progress for bound views; every set raises a change notification, including each +=
        /// step.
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

        #region 执行上下载

        /// <summary>
        /// 发送完整的数据结构
        /// </summary>
        /// <param name="cData"></param>
        public void CommDownload(ICommData_Config cData)
        {
            // The reset happens before the type check, so a call with the wrong type still sets
            // progress to 0 before returning.
            Percent = 0;

            CCommData_Config_8903 c8903 = cData as CCommData_Config_8903;
            if (c8903 == null)
                return;
            int all = c8903.m_CStructArrayFBFrame.GetNumAll() + 2;
            // Integer division truncates: GetNumAll() = 30 gives all = 32 and step = 3, so
            // progress climbs in threes and jumps to 100 at the end. Once all exceeds 99, step is
            // 0 and progress stays at 0 until completion.
            int step = 99 / all;

            //获取当前下位机密码
            CCommData_Config_8903.CStructPassword cStructPassword = new CCommData_Config_8903.CStructPassword();
            Comm_GetPassword(ref cStructPassword);
            // A local password of 0xAAAA skips the comparison; otherwise a mismatch with the
            // device value throws before anything is written.
            if (c8903.m_LocalPassword != cStructPassword.m_Password && c8903.m_LocalPassword != 0xAAAA)
            {
                throw new Exception(Application.Current.TryFindResource("errWrongPassword") as string);
            }

            //下传基本信息
            Comm_SendBasicInfo(c8903.m_CStructBasicInfo,step);
            //下传功能块数组
            Comm_SendArrayFBsFrame(c8903.m_CStructArrayFBFrame, step);
            //校验和
            UInt16 dataCRC = c8903.CalculateDataCRC();
            // Sends the locally computed CRC to the write address and reads the device's value
            // from the read address; only equality counts as success.
            Comm_SendCRC(dataCRC, c8903);
            UInt16 rdCRC = 0;
            Comm_GetCRC(ref rdCRC, c8903);
            if (dataCRC != rdCRC)
            {
                throw new Exception(Application.Current.TryFindResource("errDownload") as string);
            }
            // Set directly because the truncated integer steps stop short of 100, e.g. at
            // multiples of 3 in the example above.
            Percent = 100;
        }

        /// <summary>
        /// 下传基本信息
        /// </summary>
        private byte[] Comm_SendBasicInfo(CCommData_Config_8903.CStructBasicInfo cBasicInfo, int step)
        {
            // One write of the whole basic-info block at its fixed address, counted as one
            // progress step.
            UInt16 Address = CCommData_Config_8903.CStructBasicInfo.ADDRESS_BasicInfo;
            byte[] data = cBasicInfo.GetValue();
            cUartCommDoubleMcu.WriteData(Address, data);
            Percent += step;
            return data;
        }

        /// <summary>
        /// 下传功能块数组（包括传感器、逻辑块、执行器）
        /// </summary>
        private byte[] Comm_SendArrayFBsFrame(CCommData_Config_8903.CStructArrayFBFrame cArrayFBsFrame, int step)
        {
            // The region bases 12, 72 and 360 are literals here, while record lengths come from
            // the frame types. Record i of a region goes to base + i × length, cast to UInt16.
            UInt16 Address_Sensor = 12;
            byte Length_Sensor = CCommData_Config_8903.CStructSensorFrame.LENGTH;
            UInt16 Address_Logic = 72;
            byte Length_Logic = CCommData_Config_8903.CStructLogicFrame.LENGTH;
            UInt16 Address_Executor = 360;
            byte Length_Executor = CCommData_Config_8903.CStructExecutorFrame.LENGTH;
            byte[] data = new byte[0];
            //传感器
            for (int i = 0; i < cArrayFBsFrame.m_arraySensor.Length; i++)
            {
                byte[] data_i = cArrayFBsFrame.m_arraySensor[i].GetValue();
                cUartCommDoubleMcu.WriteData((UInt16)(Address_Sensor + i * Length_Sensor), data_i);
                // Accumulates all sent bytes for the return value, which CommDownload does not
                // use.
                data = (data.Concat(data_i)).ToArray();
                Percent += step;
            }
            //逻辑块
            for (int i = 0; i < cArrayFBsFrame.m_arrayLogic.Length; i++)
            {
                byte[] data_i = cArrayFBsFrame.m_arrayLogic[i].GetValue();
                cUartCommDoubleMcu.WriteData((UInt16)(Address_Logic + i * Length_Logic), data_i);
                data = (data.Concat(data_i)).ToArray();
                Percent += step;
            }
            //执行器
            for (int i = 0; i < cArrayFBsFrame.m_arrayExecutor.Length; i++)
            {
                byte[] data_i = cArrayFBsFrame.m_arrayExecutor[i].GetValue();
                cUartCommDoubleMcu.WriteData((UInt16)(Address_Executor + i * Length_Executor), data_i);
                data = (data.Concat(data_i)).ToArray();
                Percent += step;
            }
            return data;
        }
        #endregion

        /// <summary>
        /// 上传完整的数据结构
        /// </summary>
        /// <param name="cData"></param>
        public void CommUpload(ref ICommData_Config cData)
        {
            // Wrong types return silently with progress untouched; the object behind cData is
            // filled in place and the reference is not reassigned.
            CCommData_Config_8903 c8903 = cData as CCommData_Config_8903;
            if (c8903 == null)
                return;
            Percent = 0;
            // Uses the same integer step as download; the reads below run basic info first, then
            // the frame arrays, then the firmware version.
            int all = c8903.m_CStructArrayFBFrame.GetNumAll() + 2;
            int step = 99 / all;
            //上传基本信息
            Comm_GetBasicInfo(ref c8903.m_CStructBasicInfo,ref step);
            //获取功能块数组
            Comm_GetArrayFBsFrame(ref c8903.m_CStructArrayFBFrame,ref step);
            //读固伟版本信息
            Comm_GetVerInfo(ref c8903.m_CStructFirmwareVer, ref step);
            //数据校验和
            UInt16 dataCRC = c8903.CalculateDataCRC();
            UInt16 rdCRC = 0;
            // Compares the CRC computed over the uploaded data with the device value; on mismatch
            // the local object already holds the uploaded content when the exception is thrown.
            Comm_GetCRC(ref rdCRC, c8903);
            if (dataCRC != rdCRC)
            {
                throw new Exception(Application.Current.TryFindResource("errUpdate") as string);
            }
            Percent = 100;
        }


        /// <summary>
        /// 读固伟版本信息
        /// </summary>
        private byte[] Comm_GetVerInfo(ref CCommData_Config_8903.CStructFirmwareVer cFirmwareVer, ref int step)
        {
            // The firmware version is read from the literal address 378, not from a constant on
            // the version type.
            UInt16 Address = 378;
            byte Length = CCommData_Config_8903.CStructFirmwareVer.LENGTH;
            byte[] data = null;
            cUartCommDoubleMcu.ReadData(Address, Length, out data);
            cFirmwareVer.SetValue(data);
            Percent += step;
            return data;
        }

        /// <summary>
        /// 写入Flash
        /// </summary>
        public void Comm_WriteIntoFlash()
        {
            // Neither transfer calls this, so the flash write command goes out only when the
            // caller invokes it.
            cUartCommDoubleMcu.WriteIntoFlash();
        }

        /// <summary>
        /// 上传基本信息
        /// </summary>
        private byte[] Comm_GetBasicInfo(ref CCommData_Config_8903.CStructBasicInfo cBasicInfo,ref int step)
        {
            UInt16 Address = CCommData_Config_8903.CStructBasicInfo.ADDRESS_BasicInfo;
            byte Length = CCommData_Config_8903.CStructBasicInfo.LENGTH_BasicInfo;
            byte[] data = null;
            cUartCommDoubleMcu.ReadData(Address, Length, out data);
            cBasicInfo.SetValue(data);
            Percent += step;
            return data;
        }

        private void Comm_GetPassword(ref CCommData_Config_8903.CStructPassword cStructPassword)
        {
            // Reads the password block so that CommDownload can compare it before any write.
            UInt16 Address = CCommData_Config_8903.CStructPassword.ADDRESS;
            byte Length = CCommData_Config_8903.CStructPassword.LENGTH;
            byte[] data = null;
            cUartCommDoubleMcu.ReadData(Address, Length, out data);
            cStructPassword.SetValue(data);
        }

        /// <summary>
        /// 发送校验和
        /// </summary>
        private void Comm_SendCRC(UInt16 crc, CCommData_Config_8903 cData)
        {
            // The configuration object supplies both the CRC's byte encoding and the write
            // address.
            UInt16 Address = cData.GetAddress_CRC_Write();
            byte[] data = cData.TransCRC_Uint16ToBytes(crc);
            cUartCommDoubleMcu.WriteData(Address, data);
        }

        /// <summary>
        /// 获取功能块数组
        /// </summary>
        private byte[] Comm_GetArrayFBsFrame(ref CCommData_Config_8903.CStructArrayFBFrame cArrayFBsFrame, ref int step)
        {
            // Uses the same literal region bases as Comm_SendArrayFBsFrame, so each record is read
            // from where download wrote it.
            UInt16 Address_Sensor = 12;
            byte Length_Sensor = CCommData_Config_8903.CStructSensorFrame.LENGTH;
            UInt16 Address_Logic = 72;
            byte Length_Logic = CCommData_Config_8903.CStructLogicFrame.LENGTH;
            UInt16 Address_Executor = 360;
            byte Length_Executor = CCommData_Config_8903.CStructExecutorFrame.LENGTH;
            byte[] data = new byte[0];
            //传感器
            for (int i = 0; i < cArrayFBsFrame.m_arraySensor.Length; i++)
            {
                byte[] data_i = null;
                // Reads one record length per element into frames the arrays already hold, so the
                // preset array lengths decide how many records are fetched.
                cUartCommDoubleMcu.ReadData((UInt16)(Address_Sensor + i * Length_Sensor), Length_Sensor, out data_i);
                cArrayFBsFrame.m_arraySensor[i].SetValue(data_i);
                data = (data.Concat(data_i)).ToArray();
                Percent += step;
            }
            //逻辑块
            for (int i = 0; i < cArrayFBsFrame.m_arrayLogic.Length; i++)
            {
                byte[] data_i = null;
                cUartCommDoubleMcu.ReadData((UInt16)(Address_Logic + i * Length_Logic), Length_Logic, out data_i);
                cArrayFBsFrame.m_arrayLogic[i].SetValue(data_i);
                data = (data.Concat(data_i)).ToArray();
                Percent += step;
            }
            //执行器
            for (int i = 0; i < cArrayFBsFrame.m_arrayExecutor.Length; i++)
            {
                byte[] data_i = null;
                cUartCommDoubleMcu.ReadData((UInt16)(Address_Executor + i * Length_Executor), Length_Executor, out data_i);
                cArrayFBsFrame.m_arrayExecutor[i].SetValue(data_i);
                data = (data.Concat(data_i)).ToArray();
                Percent += step;
            }
            return data;
        }

        /// <summary>
        /// 获取校验和
        /// </summary>
        private void Comm_GetCRC(ref UInt16 crc, CCommData_Config_8903 cData)
        {
            // Reads from the CRC read address, which is separate from the write address used in
            // Comm_SendCRC.
            UInt16 Address = cData.GetAddress_CRC_Read();
            byte Length = cData.GetLength_CRC();
            byte[] data = null;
            cUartCommDoubleMcu.ReadData(Address, Length, out data);
            crc = cData.TransCRC_BytesToUint16(data);
        }
    }
}

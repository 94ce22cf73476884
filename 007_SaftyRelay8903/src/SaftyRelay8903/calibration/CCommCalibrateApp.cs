/*
 * Runs the calibration of two analog outputs over a serial link. Every public action first reopens
 * the shared port through InitPort. It then does one of four things: sends a single calibrate
 * command, writes the eight values held in the shared CDataCalibrate to the device as two blocks
 * plus a CRC, asks the device to write to flash, or reads the two blocks back into CDataCalibrate.
 * CalibrateView binds its text boxes to that same CDataCalibrate, so uploaded values show on
 * screen. Private helpers turn transport errors into a fixed message, and each public method
 * catches every exception and shows a message instead of rethrowing.
 */
using System;
using LocalTool.Tools;
using SaftyRelay8903.CommUart;
using SaftyRelay8903.CommUart.CSerialPort;
using SaftyRelay8903.Complier;
using SaftyRelay8903.UartProtocal;
using LocalTool.BaseINotify;
using System.Windows;
using ShowMessageTool = SaftyRelay8903.Calibration.CCalibrateMessage;

namespace SaftyRelay8903.Calibration
{
    public class CCommCalibrateApp : BaseModel
    {
        /// <summary>
        /// CalibrateView binds its text boxes to this same instance. SaveCalibrationValue reads
        /// from it and CommUpload writes into it.
        /// </summary>
        public CDataCalibrate m_cDataCalibrate;
        /// <summary>
        /// CalibrationWindow passes in its own port object, so the port name chosen in its combo
        /// box is the one InitPort checks.
        /// </summary>
        private CPortApp_Uart m_cPortApp;
        public CDownloadUpload m_cDownloadUpload;
        /// <summary>
        /// Protocol layer that carries every command. It is bound to m_cPortApp once, in the
        /// constructor.
        /// </summary>
        private CUartCommDoubleMcu cUartCommDoubleMcu;        
        //table
        private ICommData_Calibrate data_Calibrate;

        public CCommCalibrateApp(CDataCalibrate cDataCalibrate,CPortApp_Uart _cPortApp)
        {
            this.m_cDataCalibrate = cDataCalibrate;
            cUartCommDoubleMcu = new CUartCommDoubleMcu();
            m_cPortApp = _cPortApp;
            // SetPort must run before any command, because every later call goes through
            // cUartCommDoubleMcu.
            cUartCommDoubleMcu.SetPort(m_cPortApp);
            data_Calibrate = new CCommData_Calibrate_8501();
        }

        /// <summary>
        /// 标定高电流
        /// </summary>
        public void Cali_co_high()
        {
            try
            {
                if (!InitPort())
                {
                    throw (new Exception("初始化通讯失败，请检查重试"));
                }
                // The enum member is cast to short and sent as the command code. The four Cali_
                // methods differ only in this code.
                cUartCommDoubleMcu.Calibrate((short)enum_Calibration.co_high);
            }
            catch (Exception)
            {
                // A failed open and a failed command both end here. This catch shows one fixed
                // text and drops the exception's own message.
                ShowMessageTool.Show("标定输出失败，请重试");
            }
        }
        /// <summary>
        /// 标定低电流
        /// </summary>
        public void Cali_co_low()
        {
            try
            {
                if (!InitPort())
                {
                    throw (new Exception("初始化通讯失败，请检查重试"));
                }
                cUartCommDoubleMcu.Calibrate((short)enum_Calibration.co_low);
            }
            catch (Exception)
            {
                ShowMessageTool.Show("标定输出失败，请重试");
            }
        }
        /// <summary>
        /// 标定高电压
        /// </summary>
        public void Cali_vo_high()
        {
            try
            {
                if (!InitPort())
                {
                    throw (new Exception("初始化通讯失败，请检查重试"));
                }
                cUartCommDoubleMcu.Calibrate((short)enum_Calibration.vo_high);
            }
            catch (Exception)
            {
                ShowMessageTool.Show("标定输出失败，请重试");
            }
        }
        /// <summary>
        /// 标定低电压
        /// </summary>
        public void Cali_vo_low()
        {
            try
            {
                if (!InitPort())
                {
                    throw (new Exception("初始化通讯失败，请检查重试"));
                }
                cUartCommDoubleMcu.Calibrate((short)enum_Calibration.vo_low);
            }
            catch (Exception)
            {
                ShowMessageTool.Show("标定输出失败，请重试");
            }
        }
        /// <summary>
        /// 保存*校准系数
        /// </summary>
        public void SaveCalibrationValue()
        {
            try
            {
                if (!InitPort())
                {
                    throw (new Exception("初始化通讯失败，请检查重试"));
                }
                // The same staging object is reused across calls, so values left from an earlier
                // upload are overwritten field by field before sending.
                var cCommData = data_Calibrate as CCommData_Calibrate_8501;
                cCommData.m_CStructCalibrate_AO1.m_co_high_value = m_cDataCalibrate.m_ao1_co_high;
                cCommData.m_CStructCalibrate_AO1.m_co_low_value = m_cDataCalibrate.m_ao1_co_low;
                cCommData.m_CStructCalibrate_AO1.m_vo_high_value = m_cDataCalibrate.m_ao1_vo_high;
                cCommData.m_CStructCalibrate_AO1.m_vo_low_value = m_cDataCalibrate.m_ao1_vo_low;
                cCommData.m_CStructCalibrate_AO2.m_co_high_value = m_cDataCalibrate.m_ao2_co_high;
                cCommData.m_CStructCalibrate_AO2.m_co_low_value = m_cDataCalibrate.m_ao2_co_low;
                cCommData.m_CStructCalibrate_AO2.m_vo_high_value = m_cDataCalibrate.m_ao2_vo_high;
                cCommData.m_CStructCalibrate_AO2.m_vo_low_value = m_cDataCalibrate.m_ao2_vo_low;
                // The writes go in order: the AO1 block at address 0, then the AO2 block at 16,
                // then the CRC. If one helper throws, the later writes are skipped.
                Comm_SendCalibrationValue_Ao1(cCommData.m_CStructCalibrate_AO1);
                Comm_SendCalibrationValue_Ao2(cCommData.m_CStructCalibrate_AO2);
                // The CRC is calculated on cCommData after both structs are filled and sent. It is
                // then written to the address the data object reports.
                ushort crc = cCommData.CalculateDataCRC();
                Comm_SendCRC(crc, cCommData);
            }
            catch (Exception exg)
            {
                // Unlike the Cali_ methods, this shows the exception's message, so the helper's
                // fixed save-failed text reaches the user.
                ShowMessageTool.Show(exg.Message);
            }
        }
        /// <summary>
        /// 写入saveflash
        /// </summary>
        public void Comm_WriteIntoFlash()
        {
            try
            {
                if (!InitPort())
                {
                    throw (new Exception("初始化通讯失败，请检查重试"));
                }
                // Sends no calibration values of its own. Per the view's flow,
                // SaveCalibrationValue is meant to run before this.
                cUartCommDoubleMcu.WriteIntoFlash_Calibrate();                
            }
            catch (Exception exg)
            {
                ShowMessageTool.Show(exg.Message);
            }
        }
        /// <summary>
        /// 上传
        /// </summary>
        public void CommUpload()
        {
            try
            {
                if (!InitPort())
                {
                    throw (new Exception("初始化通讯失败，请检查重试"));
                }
                var cCommData = data_Calibrate as CCommData_Calibrate_8501;
                // ref passes the fields themselves, so SetValue's result lands in cCommData even
                // if the struct types are value types.
                Comm_GetCalibrationValue_Ao1(ref cCommData.m_CStructCalibrate_AO1);
                Comm_GetCalibrationValue_Ao2(ref cCommData.m_CStructCalibrate_AO2);
                // Each assignment goes through a CDataCalibrate setter that raises
                // PropertyChanged, which refreshes the bound text boxes.
                m_cDataCalibrate.m_ao1_co_high = cCommData.m_CStructCalibrate_AO1.m_co_high_value;
                m_cDataCalibrate.m_ao1_co_low = cCommData.m_CStructCalibrate_AO1.m_co_low_value;
                m_cDataCalibrate.m_ao1_vo_high = cCommData.m_CStructCalibrate_AO1.m_vo_high_value;
                m_cDataCalibrate.m_ao1_vo_low = cCommData.m_CStructCalibrate_AO1.m_vo_low_value;
                m_cDataCalibrate.m_ao2_co_high = cCommData.m_CStructCalibrate_AO2.m_co_high_value;
                m_cDataCalibrate.m_ao2_co_low = cCommData.m_CStructCalibrate_AO2.m_co_low_value;
                m_cDataCalibrate.m_ao2_vo_high = cCommData.m_CStructCalibrate_AO2.m_vo_high_value;
                m_cDataCalibrate.m_ao2_vo_low = cCommData.m_CStructCalibrate_AO2.m_vo_low_value;
            }
            catch (Exception exg)
            {
                ShowMessageTool.Show(exg.Message);
            }
        }

        /// <summary>
        /// Writes the AO1 block starting at address 0 and returns the bytes it sent.
        /// SaveCalibrationValue ignores the return value.
        /// </summary>
        private byte[] Comm_SendCalibrationValue_Ao1(CCommData_Calibrate_8501.CStructCalibrate_AO1 calibrate_AO1)
        {
            try
            {
                var startadress = (ushort)0;
                var wt_values = calibrate_AO1.GetValue();
                cUartCommDoubleMcu.WriteData_Calibrate(startadress, wt_values);
                return wt_values;
            }
            catch (Exception)
            {
                // Any failure, including one inside GetValue, is replaced by a fixed message and
                // the original exception is dropped.
                throw (new Exception("保存标定值失败，请检查重试"));
            }
        }
        /// <summary>
        /// Reads CStructCalibrate.LENGTH bytes from address 0 into rt_value, then decodes them into
        /// the caller's AO1 struct.
        /// </summary>
        private byte[] Comm_GetCalibrationValue_Ao1(ref CCommData_Calibrate_8501.CStructCalibrate_AO1 calibrate_AO1)
        {
            try
            {
                var startadress = (ushort)0;
                var size = CCommData_Calibrate_8501.CStructCalibrate.LENGTH;
                byte[] rt_value = null;
                cUartCommDoubleMcu.ReadData_Calibrate(startadress, size, ref rt_value);
                calibrate_AO1.SetValue(rt_value);
                return rt_value;
            }
            catch (Exception)
            {
                throw (new Exception("上传标定值失败，请检查重试"));
            }
        }
        private byte[] Comm_SendCalibrationValue_Ao2(CCommData_Calibrate_8501.CStructCalibrate_AO2 calibrate_AO2)
        {
            try
            {
                // The AO2 block starts at address 16. It lies clear of the AO1 block only while
                // that block's length is at most 16.
                var startadress = (ushort)16;
                var wt_values = calibrate_AO2.GetValue();
                cUartCommDoubleMcu.WriteData_Calibrate(startadress, wt_values);
                return wt_values;
            }
            catch (Exception)
            {
                throw (new Exception("保存标定值失败，请检查重试"));
            }
        }
        /// <summary>
        /// Same read as for AO1, but starting at address 16 and decoding into the AO2 struct.
        /// </summary>
        private byte[] Comm_GetCalibrationValue_Ao2(ref CCommData_Calibrate_8501.CStructCalibrate_AO2 calibrate_AO2)
        {
            try
            {
                var startadress = (ushort)16;
                var size = CCommData_Calibrate_8501.CStructCalibrate.LENGTH;
                byte[] rt_value = null;
                cUartCommDoubleMcu.ReadData_Calibrate(startadress, size, ref rt_value);
                calibrate_AO2.SetValue(rt_value);
                return rt_value;
            }
            catch (Exception)
            {
                throw (new Exception("上传标定值失败，请检查重试"));
            }
        }
        /// <summary>
        /// Both the CRC's address and its byte layout come from the data object, so this method
        /// holds no fixed CRC location.
        /// </summary>
        private void Comm_SendCRC(ushort crc, CCommData_Calibrate_8501 cData)
        {
            try
            {
                var startadress = cData.GetAddress_CRC_Write();
                var wt_values = cData.TransCRC_Uint16ToBytes(crc);
                cUartCommDoubleMcu.WriteData_Calibrate(startadress, wt_values);
            }
            catch (Exception)
            {
                throw (new Exception("保存标定值失败，请检查重试"));
            }
        }
        /// <summary>
        /// Returns false without touching the port when PortName is empty, or when opening fails.
        /// Otherwise the port ends up freshly opened.
        /// </summary>
        private bool InitPort()
        {
            if (m_cPortApp.PortName == "")
            {
                return false;
            }
            if (!m_cPortApp.IsOpend)
            {
                if (!m_cPortApp.OpenPort())
                {
                    return false;
                }
            }
            else
            {
                // An already open port is closed and opened again, so every action starts from a
                // new open.
                m_cPortApp.ClosePort();
                if (!m_cPortApp.OpenPort())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Command codes for the Cali_ methods, sent unchanged as short.
        /// </summary>
        private enum enum_Calibration
        {
            co_high = 53,
            co_low = 54,
            vo_high = 55,
            vo_low = 56,
        }

    }
}

/*
 * Runs online monitoring of the relay. MonitorStart puts the canvas modules into the monitor state
 * and starts a background thread. That thread first compares the relay's configuration checksum
 * with the one computed from the compiled configuration, then repeatedly reads operating data and
 * status from each MCU. Each set of reads is posted to the UI thread, where Update parses it,
 * writes the values to ports and function blocks, and passes them on through lines and sensors.
 * SetData must be called before MonitorStart. Stopping works through m_bRunning and the identity
 * of m_cThread; an error on either thread ends monitoring, restores the modules and raises the
 * error callbacks on the UI thread.
 */
using SaftyRelay8903.CommUart.CSerialPort;
using SaftyRelay8903.Complier;
using SaftyRelay8903.Database;
using SaftyRelay8903.Product;
using SaftyRelay8903.UartProtocal;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace SaftyRelay8903.CommUart
{
    /// <summary>
    /// 在线监控: 在后台线程周期读取继电器的监控数据与两个 MCU 的状态, 交给数据解析类,
    /// 并在界面线程把值写到画布上的端口、功能块和连线, 直到停止或出错
    /// </summary>
    public class CMonitor
    {
        public delegate void Event_Exception();
        public delegate void Func_AfterError(Exception e);

        /// <summary>
        /// 监控因出错而终止 (在界面线程触发)
        /// </summary>
        public event Event_Exception EventHandlerThreadAbort;

        /// <summary>
        /// 两次读取之间的间隔 (毫秒)
        /// </summary>
        public int m_CycleMs = 200;

        private CProductBase m_cProduct;
        private CPortApp_Uart m_cPortApp;
        private ICommData_MonitorOperate m_cData_MonitorOperate;
        private ICommData_MonitorStatus m_cData_MonitorStatus;
        private CModCollection m_cModCollection;
        private ICommData_Config m_cData_Config;
        private Func_AfterError m_FuncAfterError;
        /// <summary>
        /// Both fields are written on the UI thread and read by the loop thread, hence volatile.
        /// m_cThread marks which loop is current: after a stop and restart, an older loop still
        /// inside a read sees a different thread and leaves without touching any state.
        /// </summary>
        private volatile bool m_bRunning = false;
        private volatile Thread m_cThread = null;

        public CMonitor(CProductBase cProduct, CPortApp_Uart cPortApp, ICommData_MonitorOperate cData_MonitorOperate, ICommData_MonitorStatus cData_MonitorStatus)
        {
            m_cProduct = cProduct;
            m_cPortApp = cPortApp;
            m_cData_MonitorOperate = cData_MonitorOperate;
            m_cData_MonitorStatus = cData_MonitorStatus;
            // Only the 8501 operate data object is given the product's code name; other
            // implementations get nothing here.
            CCommData_MonitorOperate_8501 cOperate_8501 = cData_MonitorOperate as CCommData_MonitorOperate_8501;
            if (cOperate_8501 != null)
            {
                cOperate_8501.productName = cProduct.m_CodeName;
            }
        }

        /// <summary>
        /// 设置画布上的模块及其编译后的配置 (继电器中的配置须与之相同)
        /// </summary>
        public void SetData(CModCollection cModCollection, ICommData_Config cData)
        {
            m_cModCollection = cModCollection;
            m_cData_Config = cData;
        }

        public void SetDelegateFuncAfterError(Func_AfterError func)
        {
            m_FuncAfterError = func;
        }

        /// <summary>
        /// 开始监控
        /// </summary>
        public void MonitorStart()
        {
            if (m_bRunning)
            {
                return;
            }
            m_bRunning = true;
            SetModulesMonitor(true);
            // The context and the error text are captured on the calling thread before the loop
            // starts, so the loop can post back to it and needs no resource lookup of its own.
            SynchronizationContext context = SynchronizationContext.Current;
            string strConfigMismatch = Application.Current.TryFindResource("errWrongData") as string;
            Thread thread = new Thread(() => MonitorLoop(context, strConfigMismatch));
            // As a background thread, the loop does not keep the process alive when the
            // application exits.
            thread.IsBackground = true;
            m_cThread = thread;
            thread.Start();
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        public void MonitorAbort()
        {
            if (!m_bRunning)
            {
                return;
            }
            m_bRunning = false;
            SetModulesMonitor(false);
        }

        private void MonitorLoop(SynchronizationContext context, string strConfigMismatch)
        {
            try
            {
                CUartCommDoubleMcu cUartCommDoubleMcu = new CUartCommDoubleMcu();
                cUartCommDoubleMcu.SetPort(m_cPortApp);

                byte[] crcBytes;
                cUartCommDoubleMcu.ReadData(m_cData_Config.GetAddress_CRC_Read(), m_cData_Config.GetLength_CRC(), out crcBytes);
                // A mismatch means the relay holds a different configuration from the one on the
                // canvas, so monitoring fails with the errWrongData text before any data is read.
                if (m_cData_Config.TransCRC_BytesToUint16(crcBytes) != m_cData_Config.CalculateDataCRC())
                {
                    throw new Exception(strConfigMismatch);
                }

                while (m_bRunning && m_cThread == Thread.CurrentThread)
                {
                    byte[] operate = null;
                    byte[] operateMCU2 = null;
                    byte[] statusMCU1 = null;
                    byte[] statusMCU2 = null;
                    // Operating data and status are read from each MCU separately, using the same
                    // address and length; nothing here compares the two.
                    cUartCommDoubleMcu.ReadData_MCU1(m_cData_MonitorOperate.GetDataAddress(), m_cData_MonitorOperate.GetDataLength(), ref operate);
                    cUartCommDoubleMcu.ReadData_MCU2(m_cData_MonitorOperate.GetDataAddress(), m_cData_MonitorOperate.GetDataLength(), ref operateMCU2);
                    cUartCommDoubleMcu.ReadData_MCU1(m_cData_MonitorStatus.GetDataAddress(), m_cData_MonitorStatus.GetDataLength(), ref statusMCU1);
                    cUartCommDoubleMcu.ReadData_MCU2(m_cData_MonitorStatus.GetDataAddress(), m_cData_MonitorStatus.GetDataLength(), ref statusMCU2);
                    // The reads take time, so a stop or restart during them drops this result
                    // instead of posting it.
                    if (!m_bRunning || m_cThread != Thread.CurrentThread)
                    {
                        return;
                    }
                    // The arrays are declared inside the loop, so each posted Update captures its
                    // own set and is not overwritten by the next iteration.
                    CDownloadUpload.Callback(context, () => Update(operate, operateMCU2, statusMCU1, statusMCU2));
                    // The pause comes after the reads and the post, so one cycle lasts the read
                    // time plus m_CycleMs: reads of 50 ms and a 200 ms pause give about 250 ms.
                    Thread.Sleep(m_CycleMs);
                }
            }
            catch (Exception e)
            {
                // An exception from a loop that was already stopped or replaced is dropped; only
                // the current loop reports.
                if (!m_bRunning || m_cThread != Thread.CurrentThread)
                {
                    return;
                }
                // Cleared before posting, so updates already queued return early and MonitorStart
                // can start again.
                m_bRunning = false;
                CDownloadUpload.Callback(context, () =>
                {
                    SetModulesMonitor(false);
                    m_FuncAfterError?.Invoke(e);
                    EventHandlerThreadAbort?.Invoke();
                });
            }
        }

        /// <summary>
        /// 解析一次读到的数据并更新画布 (界面线程)
        /// </summary>
        private void Update(byte[] operate, byte[] operateMCU2, byte[] statusMCU1, byte[] statusMCU2)
        {
            // An update posted before a stop but run after it is discarded.
            if (!m_bRunning)
            {
                return;
            }
            try
            {
                m_cData_MonitorOperate.SetValue(operate);
                CCommData_MonitorOperate_8501 cOperate_8501 = m_cData_MonitorOperate as CCommData_MonitorOperate_8501;
                if (cOperate_8501 != null)
                {
                    // Only the 8501 object takes MCU2's operating data; for the others,
                    // operateMCU2 is read but not used.
                    cOperate_8501.SetValueMCU2(operateMCU2);
                }
                m_cData_MonitorStatus.SetValue_MCU1(statusMCU1);
                m_cData_MonitorStatus.SetValue_MCU2(statusMCU2);
                // Conversion runs after both MCUs' raw data are set.
                m_cData_MonitorStatus.ConvertValue();

                List<CModuleBase> listInputPort = m_cModCollection.GetModuleList_InputPort();
                List<CModuleBase> listFBs = m_cModCollection.GetModuleList_FBs();
                List<CModuleBase> listOutputPort = m_cModCollection.GetModuleList_OutputPort();
                m_cData_MonitorOperate.UpdateValuesInputPort(ref listInputPort);
                m_cData_MonitorOperate.UpdateValuesFBs(ref listFBs);
                m_cData_MonitorOperate.UpdateValuesOutputPort(ref listOutputPort);

                // 值沿连线传递: 端口到传感器的连线, 传感器, 其余连线
                foreach (CModuleBase cMod in m_cModCollection.m_listModule)
                {
                    if (cMod is CModuleLine)
                    {
                        // The time argument is 0 here, whereas the simulator passes the elapsed
                        // milliseconds.
                        cMod.Function(0);
                    }
                }
                foreach (CModuleBase cMod in m_cModCollection.m_listModule)
                {
                    if (cMod is CModuleBase_Sensor)
                    {
                        cMod.Function(0);
                    }
                }
                foreach (CModuleBase cMod in m_cModCollection.m_listModule)
                {
                    if (cMod is CModuleLine)
                    {
                        // This second line pass carries the values the sensors just computed on to
                        // the lines they feed.
                        cMod.Function(0);
                    }
                }
            }
            catch (Exception e)
            {
                // Update already runs on the UI thread, so the cleanup is done directly; the loop
                // sees m_bRunning false and ends at its next check.
                m_bRunning = false;
                SetModulesMonitor(false);
                m_FuncAfterError?.Invoke(e);
                EventHandlerThreadAbort?.Invoke();
            }
        }

        /// <summary>
        /// 画布上的模块进入或退出监视状态 (显示数值)
        /// </summary>
        private void SetModulesMonitor(bool bEnter)
        {
            // Before SetData there are no modules to switch.
            if (m_cModCollection == null)
            {
                return;
            }
            foreach (CModuleBase cMod in m_cModCollection.m_listModule)
            {
                if (bEnter)
                {
                    cMod.StatusMonitorEnter();
                }
                else
                {
                    cMod.StatusMonitorExit();
                }
            }
        }
    }
}

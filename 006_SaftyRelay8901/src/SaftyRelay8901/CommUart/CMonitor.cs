/*
 * Runs online monitoring of a relay. MonitorStart, called on the UI thread, starts a background
 * thread that checks the relay's configuration CRC once. The thread then repeatedly reads run data
 * from MCU1 and status from both MCUs, passing each read back through the captured
 * SynchronizationContext to Show, which parses it onto the modules given by SetData. A run counter
 * and the m_bRunning flag tie each thread and its queued callbacks to one start, so a stopped or
 * restarted monitor ignores late results. Errors on either side end in Abort, which calls the
 * error delegate and then the event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using SaftyRelay8901.Database;
using SaftyRelay8901.UartProtocal;
using SaftyRelay8901.CommUart.CSerialPort;

namespace SaftyRelay8901.CommUart
{
    /// <summary>
    /// Online monitoring: while running, a background thread reads the relay's run data and the status of
    /// its two MCUs; the UI thread parses them and shows the values on the canvas's ports, blocks and lines
    /// </summary>
    public class CMonitor
    {
        public delegate void Event_Exception();
        public delegate void Func_AfterError(Exception e);

        /// <summary>
        /// Monitoring stopped on an error (raised on the UI thread)
        /// </summary>
        public event Event_Exception EventHandlerThreadAbort;

        /// <summary>
        /// The pause between two reads (ms)
        /// </summary>
        public int m_CycleMs = 200;

        private CPortApp_Uart m_cPortApp;
        private ICommData_MonitorOperate m_cData_MonitorOperate;
        private ICommData_MonitorStatus m_cData_MonitorStatus;
        private CModCollection m_cModCollection;
        private ICommData_Config m_cData_Config;
        private Func_AfterError m_FuncAfterError;
        /// <summary>
        /// Cleared by MonitorAbort or Abort and read by the read thread each cycle, hence volatile.
        /// </summary>
        private volatile bool m_bRunning;
        /// <summary>
        /// Counts starts; each thread keeps the value it was started with, and it stops and its
        /// queued results are dropped once this moves on.
        /// </summary>
        private volatile int m_nRun;

        public CMonitor(CPortApp_Uart cPortApp, ICommData_MonitorOperate cData_MonitorOperate, ICommData_MonitorStatus cData_MonitorStatus)
        {
            m_cPortApp = cPortApp;
            m_cData_MonitorOperate = cData_MonitorOperate;
            m_cData_MonitorStatus = cData_MonitorStatus;
        }

        /// <summary>
        /// The canvas's modules and their compiled configuration (the relay must hold the same)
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

        public void MonitorStart()
        {
            if (m_bRunning)
            {
                return;
            }
            m_bRunning = true;
            m_nRun++;
            int nRun = m_nRun;
            SetModulesMonitor(true);
            // Captured on the calling thread so results and errors are posted back to it.
            SynchronizationContext context = SynchronizationContext.Current;
            // Looked up on the calling thread and passed in, so the read thread needs no access to
            // application resources.
            string strMismatch = Application.Current.TryFindResource("errWrongData") as string;
            Thread thread = new Thread(() => ReadLoop(context, strMismatch, nRun)) { IsBackground = true };
            thread.Start();
        }

        public void MonitorAbort()
        {
            if (!m_bRunning)
            {
                return;
            }
            m_bRunning = false;
            SetModulesMonitor(false);
        }

        private void ReadLoop(SynchronizationContext context, string strMismatch, int nRun)
        {
            try
            {
                CUartCommDoubleMcu cUart = new CUartCommDoubleMcu();
                cUart.SetPort(m_cPortApp);
                byte[] crc = null;
                // The CRC stored in the relay must equal the one computed from the compiled canvas
                // configuration before any run data is read; a mismatch, or any exception here
                // including a missing SetData, ends in Abort.
                cUart.ReadData(m_cData_Config.GetAddress_CRC_Read(), m_cData_Config.GetLength_CRC(), ref crc);
                if (m_cData_Config.TransCRC_BytesToUint16(crc) != m_cData_Config.CalculateDataCRC())
                {
                    throw new Exception(strMismatch);
                }
                // A restart while this thread sleeps changes m_nRun, so this older thread exits
                // even though m_bRunning is true again.
                while (m_bRunning && nRun == m_nRun)
                {
                    byte[] operate = null;
                    byte[] status1 = null;
                    byte[] status2 = null;
                    cUart.ReadData_MCU1(m_cData_MonitorOperate.GetDataAddress(), m_cData_MonitorOperate.GetDataLength(), ref operate);
                    cUart.ReadData_MCU1(m_cData_MonitorStatus.GetDataAddress(), m_cData_MonitorStatus.GetDataLength(), ref status1);
                    cUart.ReadData_MCU2(m_cData_MonitorStatus.GetDataAddress(), m_cData_MonitorStatus.GetDataLength(), ref status2);
                    // The three buffers are declared inside the loop, so each posted lambda
                    // captures its own references.
                    CDownloadUpload.Callback(context, () => { if (nRun == m_nRun) Show(operate, status1, status2); });
                    // One cycle lasts the read time plus this pause.
                    Thread.Sleep(m_CycleMs);
                }
            }
            catch (Exception e)
            {
                CDownloadUpload.Callback(context, () => { if (nRun == m_nRun) Abort(e); });
            }
        }

        /// <summary>
        /// Parses one read and shows it: ports, blocks, then the sensors and lines that carry the values
        /// </summary>
        private void Show(byte[] operate, byte[] status1, byte[] status2)
        {
            // Callbacks already queued when MonitorAbort ran arrive here with the flag cleared and
            // are skipped.
            if (!m_bRunning)
            {
                return;
            }
            try
            {
                m_cData_MonitorOperate.SetValue(operate);
                m_cData_MonitorStatus.SetValue_MCU1(status1);
                m_cData_MonitorStatus.SetValue_MCU2(status2);
                // Status values are converted only after the bytes from both MCUs are set.
                m_cData_MonitorStatus.ConvertValue();
                List<CModuleBase> listInputPort = m_cModCollection.GetModuleList_InputPort();
                List<CModuleBase> listFBs = m_cModCollection.GetModuleList_FBs();
                List<CModuleBase> listOutputPort = m_cModCollection.GetModuleList_OutputPort();
                m_cData_MonitorOperate.UpdateValuesInputPort(ref listInputPort);
                m_cData_MonitorOperate.UpdateValuesFBs(ref listFBs);
                m_cData_MonitorOperate.UpdateValuesOutputPort(ref listOutputPort);
                // Sensors and lines run after the ports and blocks are updated, so they compute
                // from the values just written.
                foreach (CModuleBase cMod in m_cModCollection.GetModuleList_Sensor())
                {
                    cMod.Function(0);
                }
                foreach (CModuleBase cMod in m_cModCollection.GetModuleList_Line())
                {
                    cMod.Function(0);
                }
            }
            catch (Exception e)
            {
                Abort(e);
            }
        }

        private void Abort(Exception e)
        {
            // Makes a second call harmless, such as a thread error posted after a Show error
            // already stopped monitoring.
            if (!m_bRunning)
            {
                return;
            }
            m_bRunning = false;
            SetModulesMonitor(false);
            m_FuncAfterError?.Invoke(e);
            EventHandlerThreadAbort?.Invoke();
        }

        /// <summary>
        /// The canvas's modules enter or leave the monitor state (values shown)
        /// </summary>
        private void SetModulesMonitor(bool bEnter)
        {
            // SetData may not have been called yet, in which case there are no modules to switch.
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

/*
 * Connects a floating MonitorBar window to one product's serial-port configuration and monitoring
 * services. The constructor builds a CDownloadUpload around the product's config app, shows the
 * bar, subscribes the bar's button events to the private handlers here, and creates a CMonitor
 * that shares the same port object. Each bar action first reopens the port through InitPort, then
 * registers completion and error callbacks before starting the work; those callbacks show a prompt
 * and set the bar's m_EnumStatus back to idle. Configuration comes in through Function_GetData for
 * download and monitoring, and goes out through Function_SetData and Function_AfterUpload after an
 * upload, so the owner must assign these delegates before the user clicks the bar.
 */
using System;
using SafConfigExInterface;
using SaftyRelay8903.Complier;
using SaftyRelay8903.Database;
using SaftyRelay8903.Product;
using System.Windows;
using SafConfigExInterface.UserControls;

namespace SaftyRelay8903.CommUart.Monitor
{
    public class COnlineOperation
    {
        #region 代理委托
        /// <summary>
        /// Supplies the compiled configuration to download or monitor; a null return makes DownLoad
        /// and StartMonitor stop with a message key instead of talking to the device.
        /// </summary>
        public delegate ICommData_Config Func_GetData();
        /// <summary>
        /// 设置数据
        /// </summary>
        public delegate int Func_SetData(ICommData_Config cData, ref string strRes);
        /// <summary>
        /// 应在操作前使终端更改为zhongduansuoyou 对应界面
        /// </summary>
        /// <returns></returns>
        public delegate bool Func_BeforeDownload();
        /// <summary>
        /// Called after every upload, whatever Function_SetData returned, just before the bar goes
        /// back to idle.
        /// </summary>
        public delegate void Func_AfterUpload();
        /// <summary>
        /// 在线操作引发终止后执行函数，由外界设置，如关闭所有在线操作窗口
        /// </summary>
        public delegate void EventHandler();
        #endregion

        #region 事件

        public Func_GetData Function_GetData;
        public Func_SetData Function_SetData;
        public Func_BeforeDownload Function_BeforeDownload;
        public Func_AfterUpload Function_AfterUpload;
        /// <summary>
        /// Raised from OnWindowClose while the bar window is closing, after the bar has already
        /// stopped monitoring and closed the port.
        /// </summary>
        public EventHandler Event_OblineAbort;
        #endregion

        #region 变量
        /// <summary>
        /// 产品注册的有效库
        /// </summary>
        private CModCollection m_cModCollection;
        /// <summary>
        /// 操作产品
        /// </summary>
        private CProductBase m_cProduct;
        /// <summary>
        /// 监控条
        /// </summary>
        private MonitorBar m_WndMonitorBar;
        /// <summary>
        /// 通讯应用
        /// </summary>
        private CommUart.CSerialPort.CPortApp_Uart m_cPortApp;
        /// <summary>
        /// Shared with the MonitorBar, which binds its progress, mode text and visibility to this
        /// instance and its config app.
        /// </summary>
        public CDownloadUpload m_cDownloadUpload;
        private ICommData_MonitorOperate m_cData_MonitorOperate;
        private ICommData_MonitorStatus m_cData_MonitorStatus;
        /// <summary>
        /// Runs monitoring over the same port app and the two monitor data objects that the product
        /// created.
        /// </summary>
        private CMonitor m_cMonitor;
        /// <summary>
        /// Replaced by a new control object each time UpdateProductConfig runs, so callers must
        /// read it again after a successful upload.
        /// </summary>
        public System.Windows.Controls.UserControl monitorControl;
        #endregion

        #region public method
        public COnlineOperation(
            CModCollection cModCollection,
            CommUart.CSerialPort.CPortApp_Uart cPortApp,
            SaftyRelay8903.Product.CProductBase cProduct)
        {
            m_cModCollection = cModCollection;
            m_cProduct = cProduct;
            m_cPortApp = cPortApp;

            // 创建下载上装类
            ICommConfigApp cICommConfigApp = cProduct.New_ICommConfigApp();
            // The config app uses the same port object that the bar's port list binds to, so the
            // port the user picks is the one used for transfers.
            cICommConfigApp.SetCommPort(m_cPortApp);
            m_cDownloadUpload = new CDownloadUpload(cICommConfigApp);
            m_WndMonitorBar = new MonitorBar(m_cPortApp, m_cDownloadUpload);
            m_WndMonitorBar.ShowInTaskbar = false;
            m_WndMonitorBar.Topmost = true;

            // Each bar button maps to one private handler here; the WithRes handlers write a
            // resource key into strRes, which the bar looks up and shows.
            m_WndMonitorBar.Event_Download += new MonitorBar.Event_Handler_WithRes(DownLoad);
            m_WndMonitorBar.Event_Upload += new MonitorBar.Event_Handler_WithRes(Upload);
            m_WndMonitorBar.Event_Confirm += new MonitorBar.Event_Handler_WithRes(WriteIntoFlash);

            m_WndMonitorBar.Event_StartMonitor += new MonitorBar.Event_Handler_WithRes(StartMonitor);
            m_WndMonitorBar.Event_StopMonitor += new MonitorBar.Event_Handler(StopMonitor);
            m_WndMonitorBar.Event_CloseWindow += new MonitorBar.Event_Handler(OnWindowClose);
            m_WndMonitorBar.Show();

            // The monitor data objects are created before CMonitor and before UpdateProductConfig
            // passes them to the product's monitor control, so the control and the monitor share
            // the same data.
            m_cData_MonitorOperate = cProduct.New_ICommData_MonitorOperate();
            m_cData_MonitorStatus = cProduct.New_ICommData_MonitorStatus();
            m_cMonitor = new CMonitor(m_cProduct, m_cPortApp, m_cData_MonitorOperate, m_cData_MonitorStatus);
            // If the monitor stops on its own, AfterMonitorAbort puts the bar into the stopped
            // state.
            m_cMonitor.EventHandlerThreadAbort += new CMonitor.Event_Exception(AfterMonitorAbort);
            this.UpdateProductConfig();
        }
        /// <summary>
        /// Detaches the handlers added in the constructor; delegates built from the same target and
        /// method compare equal, so each -= removes the matching earlier subscription.
        /// </summary>
        ~COnlineOperation()
        {
             m_WndMonitorBar.Event_Download -= new MonitorBar.Event_Handler_WithRes(DownLoad);
            m_WndMonitorBar.Event_Upload -= new MonitorBar.Event_Handler_WithRes(Upload);
            m_WndMonitorBar.Event_Confirm -= new MonitorBar.Event_Handler_WithRes(WriteIntoFlash);

            m_WndMonitorBar.Event_StartMonitor -= new MonitorBar.Event_Handler_WithRes(StartMonitor);
            m_WndMonitorBar.Event_StopMonitor -= new MonitorBar.Event_Handler(StopMonitor);
            m_WndMonitorBar.Event_CloseWindow -= new MonitorBar.Event_Handler(OnWindowClose);
            m_cMonitor.EventHandlerThreadAbort -= new CMonitor.Event_Exception(AfterMonitorAbort);
        }

        public void UpdateProductConfig()
        {
            this.monitorControl = m_cProduct.New_MonitorCtl(m_cData_MonitorOperate, m_cData_MonitorStatus);
        }

        /// <summary>
        /// Returns false when there is no bar; otherwise it follows the window's Visibility, which
        /// the bar binds to CDownloadUpload.UPDownVisibility.
        /// </summary>
        public bool IfOnlineBarVisible()
        {
            if (null == m_WndMonitorBar)
            {
                return false;
            }
            else
            {
                if (System.Windows.Visibility.Visible == this.m_WndMonitorBar.Visibility)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion

        #region private method
        /// <summary>
        /// Starts the flash write; the result arrives through WriteIntoFlashComplete or
        /// ErrorHandlerAfterOpt, and both return the bar to idle.
        /// </summary>
        private void WriteIntoFlash(ref string strRes)
        {
            if (false == InitPort(ref strRes))
            {
                return;
            }
            // Callbacks are set before the operation starts so that completion or failure of this
            // run is routed back here.
            m_cDownloadUpload.SetDelegateFuncAfterWriteIntoFlash(new CDownloadUpload.Func_AfterOpt(this.WriteIntoFlashComplete));
            m_cDownloadUpload.SetDelegateFuncAfterError(new CDownloadUpload.Func_AfterError(this.ErrorHandlerAfterOpt));
            m_cDownloadUpload.WriteIntoFlash();
            m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eWriteIntoFlash;
        }
        private void DownLoad(ref string strRes)
        {
            if (false == InitPort(ref strRes))
            {
                return;
            }

            // 终端下载之前先更改为终端所有的界面
            if (false == this.Function_BeforeDownload())
            {
                return;
            }

            // 获取下载数据
            ICommData_Config cData = this.Function_GetData();
            // Null means no compiled configuration is available; the key tells the user to compile
            // first, and the port opened by InitPort stays open.
            if (null == cData)
            {
                strRes = "plsCompileFirst";
                return;
            }
            // The payload is handed to CDownloadUpload before the call. DownloadComplete only
            // prompts, so writing into flash remains a separate Confirm action.
            m_cDownloadUpload.SetData(cData);
            m_cDownloadUpload.SetDelegateFuncAfterDownload(new CDownloadUpload.Func_AfterOpt(this.DownloadComplete));
            m_cDownloadUpload.SetDelegateFuncAfterError(new CDownloadUpload.Func_AfterError(this.ErrorHandlerAfterOpt));
            m_cDownloadUpload.DownloadData();
            m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eDownloading;
        }

        private void Upload(ref string strRes)
        {
            if (false == InitPort(ref strRes))
            {
                return;
            }

            // Upload starts from a new config object made by the product, which UploadComplete
            // later reads back through GetData.
            ICommData_Config cData = m_cProduct.New_ICommConfigData();
            m_cDownloadUpload.SetData(cData);
            m_cDownloadUpload.SetDelegateFuncAfterUpload(new CDownloadUpload.Func_AfterOpt(this.UploadComplete));
            m_cDownloadUpload.SetDelegateFuncAfterError(new CDownloadUpload.Func_AfterError(this.ErrorHandlerAfterOpt));
            m_cDownloadUpload.UploadData();

            m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eUploading;
        }

        /// <summary>
        /// Starts strRes from the finishUpload resource, lets Function_SetData change it, and shows
        /// the result in both branches; only a non-negative return rebuilds monitorControl.
        /// </summary>
        private void UploadComplete()
        {
            string strRes = Application.Current.FindResource("finishUpload") as string;            
            // 更新至各监控条
            if (Function_SetData(m_cDownloadUpload.GetData(), ref strRes) < 0)
            {
                new PromptForm(strRes, null, Application.Current.FindResource("Confirmed_Button") as string);
            }
            else
            {
                new PromptForm(strRes, null, Application.Current.FindResource("Confirmed_Button") as string);
                this.UpdateProductConfig();
            }
            // 更新至本身
            this.Function_AfterUpload();

            m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eIdle;
        }

        private void DownloadComplete()
        {
            // 提示使用配置命令完成对扰动参数的配置,并提示写入FLASH
            string strRes = Application.Current.FindResource("warnNotWriteFlash1") as string +
                            Application.Current.FindResource("warnNotWriteFlash2");
            new PromptForm(strRes, null, Application.Current.FindResource("Confirmed_Button") as string);
            m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eIdle;
        }

        private void WriteIntoFlashComplete()
        {
            new PromptForm(Application.Current.FindResource("finishWriteFlash") as string, null, Application.Current.FindResource("Confirmed_Button") as string);
            m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eIdle;
        }

        /// <summary>
        /// Shared error path for download, upload, flash write and monitoring: it shows the
        /// exception text, re-enables the bar and closes the port.
        /// </summary>
        private void ErrorHandlerAfterOpt(Exception e)
        {
            new PromptForm(e.Message, null, Application.Current.FindResource("Confirmed_Button") as string);
            m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eIdle;
            m_cPortApp.ClosePort();
        }

        /// <summary>
        /// On failure it returns a resource key through strRes, and on success an empty string. A
        /// port that is already open is closed and reopened, so clicking Upload right after
        /// Download starts again on a freshly opened port.
        /// </summary>
        private bool InitPort(ref string strRes)
        {
            // 检验端口并打开
            if ("" == m_cPortApp.PortName)
            {
                strRes = "errCOMNoSelected";
                return false;
            }
            if (false == m_cPortApp.IsOpend)
            {
                if (false == m_cPortApp.OpenPort())
                {
                    strRes = "errCOMNoConnect";
                    return false;
                }
            }
            else
            {
                m_cPortApp.ClosePort();
                if (false == m_cPortApp.OpenPort())
                {
                    strRes = "errCOMNoConnect";
                    return false;
                }
            }
            strRes = "";
            return true;
        }

        /// <summary>
        /// Unlike DownLoad, a null configuration here reports errWrongData, and
        /// Function_BeforeDownload is not called.
        /// </summary>
        private void StartMonitor(ref string strRes)
        {
            if (false == InitPort(ref strRes))
            {
                return;
            }

            // 获取下载数据
            ICommData_Config cData = this.Function_GetData();
            if (null == cData)
            {
                strRes = "errWrongData";
                return;
            }

            // The module collection and the configuration go to the monitor together, and
            // monitoring errors use the same handler as transfers.
            m_cMonitor.SetData(m_cModCollection, cData);
            m_cMonitor.SetDelegateFuncAfterError(new CMonitor.Func_AfterError(this.ErrorHandlerAfterOpt));

            m_cMonitor.MonitorStart();
            m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eMonitorRunning;
        }

        private void AfterMonitorAbort()
        {
            this.StopMonitor();
        }

        /// <summary>
        /// Reached from the bar's stop button, from window closing and from a monitor abort. It
        /// sets the stopped state before aborting, and it leaves the port open, which the bar
        /// closes itself.
        /// </summary>
        private void StopMonitor()
        {
            m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eMonitorStop;
            m_cMonitor.MonitorAbort();
        }

        /// <summary>
        /// Forwards the window closing to the owner through Event_OblineAbort.
        /// </summary>
        private void OnWindowClose()
        {
            this.Event_OblineAbort();
        }
        #endregion
    }
}

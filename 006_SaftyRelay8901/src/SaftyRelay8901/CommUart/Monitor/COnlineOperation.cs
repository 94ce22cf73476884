/*
 * Runs online work with the device over a serial port. The constructor creates the UART port,
 * passes it to a product-supplied config channel wrapped in CDownloadUpload and to a CMonitor, and
 * opens a floating MonitorBar window whose button events go to the private handlers here.
 * Download, upload, flash write and monitor start each reopen the port through InitPort, which
 * reports failure as a resource key in the ref string. They then register completion and error
 * callbacks, start the operation and set the bar's status; the callbacks show a prompt and put the
 * status back. The owner must assign the public delegate fields before the related buttons are
 * used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SaftyRelay8901.Database;
using SaftyRelay8901.Complier;
using SaftyRelay8901.Product;
using SaftyRelay8901.CommUart.CSerialPort;
using SafConfigExInterface.UserControls;

namespace SaftyRelay8901.CommUart.Monitor
{
    public class COnlineOperation
    {
        /// <summary>
        /// Returning false cancels a download before any data is fetched from the owner.
        /// </summary>
        public delegate bool Func_BeforeDownload();
        public delegate ICommData_Config Func_GetData();                            // 获取最新数据以下载到目标系统（由主窗口提供）
        /// <summary>
        /// UploadComplete treats a negative result as failure. In both cases it shows whatever text
        /// strRes holds afterwards, which starts out as the "finishUpload" resource.
        /// </summary>
        public delegate int Func_SetData(ICommData_Config cData, ref string strRes);// 上载后设置到最新数据，获取状态码，需查询返回字符串（由主窗口提供）
        /// <summary>
        /// Called after every upload completion, whether or not Function_SetData succeeded, and
        /// before the status returns to idle.
        /// </summary>
        public delegate void Func_AfterUpload();
        public delegate void EventHandler();
        #region 参数
        private CModCollection m_cModCollection;             // 本地数据库类
        private CProductBase m_cProduct;                     // 产品类
        private MonitorBar m_WndMonitorBar;                  // 监视窗口
        private CPortApp_Uart m_cPortApp;                    // 通信端口类
        // 上载下载类
        public Func_GetData Function_GetData;
        public Func_SetData Function_SetData;
        public Func_BeforeDownload Function_BeforeDownload;
        public Func_AfterUpload Function_AfterUpload;
        /// <summary>
        /// Raised only from OnWindowClose, when the bar reports its window closing.
        /// </summary>
        public EventHandler Event_OblineAbort;
        /// <summary>
        /// Download, upload and flash write all share this one object, and each of them replaces
        /// its data and callbacks before starting.
        /// </summary>
        public CDownloadUpload m_cDownloadUpload;
        // 实时监控类
        private ICommData_MonitorOperate m_cData_MonitorOperate;
        private ICommData_MonitorStatus m_cData_MonitorStatus;
        private CMonitor m_cMonitor;
        #endregion
        // 控件
        public UserControl monitorControl;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="cModCollection"></param>
        /// <param name="cProduct"></param>
        public COnlineOperation(CModCollection cModCollection, CProductBase cProduct)
        {
            this.m_cModCollection = cModCollection;
            this.m_cProduct = cProduct;
            // The port is created and initialised first, because both the config channel and the
            // monitor receive this same instance, so InitPort's open and close affect both.
            this.m_cPortApp = new CPortApp_Uart();
            this.m_cPortApp.InitCommParam();
            ICommConfigApp iCommmConfig = cProduct.New_ICommConfigApp();
            iCommmConfig.SetCommPort(this.m_cPortApp);
            this.m_cDownloadUpload = new CDownloadUpload(iCommmConfig);
            // 初始化在线监视相关类
            this.m_WndMonitorBar = new MonitorBar(m_cPortApp, m_cDownloadUpload) { ShowInTaskbar = false, Topmost = true };
            this.m_WndMonitorBar.Event_Download += new MonitorBar.Event_Handler_WithRes(DownLoad);
            this.m_WndMonitorBar.Event_Upload += new MonitorBar.Event_Handler_WithRes(Upload);
            this.m_WndMonitorBar.Event_Confirm += new MonitorBar.Event_Handler_WithRes(WriteIntoFlash);
            this.m_WndMonitorBar.Event_StartMonitor += new MonitorBar.Event_Handler_WithRes(StartMonitor);
            this.m_WndMonitorBar.Event_StopMonitor += new MonitorBar.Event_Handler(StopMonitor);
            this.m_WndMonitorBar.Event_CloseWindow += new MonitorBar.Event_Handler(OnWindowClose);
            // The bar is shown as soon as this object is built.
            this.m_WndMonitorBar.Show();
            // The same two data objects go to CMonitor here and to the control built in
            // UpdateProductConfig, so both work on shared instances.
            this.m_cData_MonitorOperate = this.m_cProduct.New_ICommData_MonitorOperate();
            this.m_cData_MonitorStatus = this.m_cProduct.New_ICommData_MonitorStatus();
            this.m_cMonitor = new CMonitor(m_cPortApp, m_cData_MonitorOperate, m_cData_MonitorStatus);
            m_cMonitor.EventHandlerThreadAbort += new CMonitor.Event_Exception(AfterMonitorAbort);
            // Must run after the two data objects exist, because it passes them to the control
            // factory.
            UpdateProductConfig();
        }
        /// <summary>
        /// 析构函数
        /// </summary>
        ~COnlineOperation()
        {
            // Removing a newly built delegate works because delegate equality compares target and
            // method, not instance.
            this.m_WndMonitorBar.Event_Download -= new MonitorBar.Event_Handler_WithRes(DownLoad);
            this.m_WndMonitorBar.Event_Upload -= new MonitorBar.Event_Handler_WithRes(Upload);
            this.m_WndMonitorBar.Event_Confirm -= new MonitorBar.Event_Handler_WithRes(WriteIntoFlash);
            this.m_WndMonitorBar.Event_StartMonitor -= new MonitorBar.Event_Handler_WithRes(StartMonitor);
            this.m_WndMonitorBar.Event_StopMonitor -= new MonitorBar.Event_Handler(StopMonitor);
            this.m_WndMonitorBar.Event_CloseWindow -= new MonitorBar.Event_Handler(OnWindowClose);
            this.m_cMonitor.EventHandlerThreadAbort -= new CMonitor.Event_Exception(AfterMonitorAbort);
        }
        /// <summary>
        /// 更新当前产品设置
        /// </summary>
        public void UpdateProductConfig()
        {
            // Builds a new control on each call. Callers that kept the previous monitorControl
            // reference still hold the old one.
            this.monitorControl = m_cProduct.New_MonitorCtl(m_cData_MonitorOperate, m_cData_MonitorStatus);
        }
        /// <summary>
        /// 如果当前在线窗口可视 return true else return false
        /// </summary>
        /// <returns></returns>
        public bool IfOnlineBarVisible()
        {
            if (this.m_WndMonitorBar == null)
            {
                return false;
            }
            else
            {
                // Hidden and Collapsed both count as not visible.
                if (this.m_WndMonitorBar.Visibility == Visibility.Visible)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 写入Flash
        /// </summary>
        private void WriteIntoFlash(ref string strRes)
        {
            if (!InitPort(ref strRes))
            {
                return;
            }
            // The callbacks are registered before the start call, so completion and errors reach
            // this class's handlers.
            this.m_cDownloadUpload.SetDelegateFuncAfterWriteIntoFlash(WriteIntoFlashComplete);
            this.m_cDownloadUpload.SetDelegateFuncAfterError(ErrorHandlerAfterOpt);
            this.m_cDownloadUpload.WriteIntoFlash();
            this.m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eWriteIntoFlash;
        }
        /// <summary>
        /// 数据下载
        /// </summary>
        private void DownLoad(ref string strRes)
        {
            if (!InitPort(ref strRes))
            {
                return;
            }
            // If the owner cancels, strRes stays "" as InitPort left it, so the caller gets no
            // error key.
            if (!Function_BeforeDownload.Invoke())
            {
                return;
            }
            ICommData_Config cDataToDownload = Function_GetData.Invoke();
            if (cDataToDownload == null)
            {
                // 查询数据为空
                strRes = "plsCompileFirst";
                return;
            }
            // 把数据指针指向DownloadUpload的数据，然后调用数据下载
            m_cDownloadUpload.SetData(cDataToDownload);
            this.m_cDownloadUpload.SetDelegateFuncAfterDownload(DownloadComplete);
            this.m_cDownloadUpload.SetDelegateFuncAfterError(ErrorHandlerAfterOpt);
            this.m_cDownloadUpload.DownloadData();
            this.m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eDownloading;
        }
        /// <summary>
        /// 开始上载数据
        /// </summary>
        private void Upload(ref string strRes)
        {
            if (!InitPort(ref strRes))
            {
                return;
            }
            // A fresh empty config object from the product receives the uploaded data.
            ICommData_Config cDataToUpload = m_cProduct.New_ICommConfigData();
            // 把数据指针指向DownloadUpload的数据，然后调用数据上载
            m_cDownloadUpload.SetData(cDataToUpload);
            m_cDownloadUpload.SetDelegateFuncAfterUpload(UploadComplete);
            m_cDownloadUpload.SetDelegateFuncAfterError(ErrorHandlerAfterOpt);
            m_cDownloadUpload.UploadData();
            m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eUploading;
        }
        /// <summary>
        /// 上传数据完成后
        /// </summary>
        void UploadComplete()
        {
            string strPrompt="";
            // TryFindResource returns null for a missing key, and "as string" keeps that null
            // rather than throwing.
            strPrompt = System.Windows.Application.Current.TryFindResource("finishUpload") as string;
            // GetData returns the object that was filled by UploadData, and the owner decides
            // whether to adopt it.
            if (Function_SetData(m_cDownloadUpload.GetData(),ref strPrompt)<0)
            {
                new PromptForm(strPrompt,
                    null,
                    System.Windows.Application.Current.FindResource("Confirmed_Button") as string);
            }
            else
            {
                // Only on success is the monitor control rebuilt, after the prompt has been shown.
                new PromptForm(strPrompt,
                    null,
                    System.Windows.Application.Current.FindResource("Confirmed_Button") as string);
                // 通知使用者已上载完数据
                UpdateProductConfig();// 更新页面UI状态
            }
            this.Function_AfterUpload();
            this.m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eIdle;
        }
        /// <summary>
        /// 下载完成后
        /// </summary>
        void DownloadComplete()
        {
            // The second resource is joined by string concatenation, so it needs no cast.
            new PromptForm(
                (System.Windows.Application.Current.FindResource("warnNotWriteFlash1") as string)
                +System.Windows.Application.Current.FindResource("warnNotWriteFlash2"),
                null,
                System.Windows.Application.Current.FindResource("Confirmed_Button") as string);
            this.m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eIdle;
        }
        /// <summary>
        /// 数据写入flash完成后
        /// </summary>
        void WriteIntoFlashComplete()
        {
            new PromptForm(
                System.Windows.Application.Current.FindResource("finishWriteFlash") as string,
                null,
                System.Windows.Application.Current.FindResource("Confirmed_Button") as string);
            this.m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eIdle;
        }
        /// <summary>
        /// 在I/O操作类出现错误时自动转接到此方法（且出错时抛出异常不向上传播）
        /// </summary>
        void ErrorHandlerAfterOpt(Exception e)
        {
            // Only the exception message is shown to the user.
            new PromptForm(
                e.Message,
                null,
                System.Windows.Application.Current.FindResource("Confirmed_Button") as string);
            this.m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eIdle;
            // The close button is re-enabled and the port is closed, so the next InitPort opens it
            // fresh.
            this.m_WndMonitorBar.BtnClose.IsEnabled = true;
            this.m_cPortApp.ClosePort();
        }
        /// <summary>
        /// 在下载或上载前，连接设备
        /// </summary>
        bool InitPort(ref string strRes)
        {
            // An empty PortName means no port has been chosen, and nothing is opened.
            if (this.m_cPortApp.PortName == "") //未设置要打开的端口
            {
                strRes = "errCOMNoSelected";
                return false;
            }
            // An already-open port is closed and reopened, so every operation starts on a new
            // connection.
            if (!this.m_cPortApp.IsOpend)
            {
                if (!this.m_cPortApp.OpenPort())
                {
                    strRes = "errCOMNoConnect";
                    return false;
                }
            }
            else
            {
                this.m_cPortApp.ClosePort();
                if (!this.m_cPortApp.OpenPort())
                {
                    strRes = "errCOMNoConnect";
                    return false;
                }
            }
            // Success clears strRes, so callers can treat "" as no error.
            strRes = "";
            return true;
        }
        /// <summary>
        /// 开始实时监控模式
        /// </summary>
        void StartMonitor(ref string strRes)
        {
            if (!InitPort(ref strRes))
            {
                return;
            }
            // Monitoring uses the same current config that a download would send, and null gives
            // "errWrongData".
            ICommData_Config cDataToDownload = Function_GetData.Invoke();
            if (cDataToDownload == null)
            {
                // 查询数据为空
                strRes = "errWrongData";
                return;
            }
            this.m_cMonitor.SetData(this.m_cModCollection,cDataToDownload);
            // Errors in the monitor go to the same handler as I/O errors, which closes the port.
            this.m_cMonitor.SetDelegateFuncAfterError(ErrorHandlerAfterOpt);
            this.m_cMonitor.MonitorStart();
            this.m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eMonitorRunning;
        }
        /// <summary>
        /// 在线监视线程异常退出后系统会自动执行此函数来关闭整个监视窗口
        /// </summary>
        void AfterMonitorAbort()
        {
            // Runs when CMonitor raises its thread-abort event and stops monitoring the same way
            // the Stop button does.
            StopMonitor();
        }
        /// <summary>
        /// 结束实时监控模式
        /// </summary>
        void StopMonitor()
        {
            // The status is set to stopped before the monitor is told to abort.
            this.m_WndMonitorBar.m_EnumStatus = MonitorBar.EnumStatus.eMonitorStop;
            this.m_cMonitor.MonitorAbort();
        }
        /// <summary>
        /// 当前在线监视页面关闭时
        /// </summary>
        void OnWindowClose()
        {
            // Forwards the close to the owner through the delegate.
            this.Event_OblineAbort();
            return;
        }
    }
}

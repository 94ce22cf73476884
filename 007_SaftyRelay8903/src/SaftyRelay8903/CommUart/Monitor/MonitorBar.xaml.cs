/*
 * A floating tool window that lets the user pick a serial port, start and stop monitoring, and
 * download, upload or flash-write a configuration. Button clicks raise events that the owner
 * handles; the WithRes events return a resource key, which the bar turns into CommState text, or
 * it clears that text when the key is empty. The owner reports progress by setting m_EnumStatus,
 * whose setter enables, disables, shows and hides the buttons. The port list, transfer progress
 * and window visibility come from data bindings to the port app and CDownloadUpload.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Markup;
using SaftyRelay8903.CommUart;
using SaftyRelay8903.Complier;
using SaftyRelay8903.Database;

namespace SaftyRelay8903.CommUart.Monitor
{
    /// <summary>
    /// MonitorBar.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorBar : Window
    {
        /// <summary>
        /// Idle and MonitorStop give the same button layout, and the three transfer states share
        /// one layout that locks every button, including close.
        /// </summary>
        public enum EnumStatus
        {
            eIdle, eDownloading,eUploading,eWriteIntoFlash,
            eMonitorRunning, eMonitorStop        
        }

        #region Public delagate 
        /// <summary>
        /// The handler writes a resource key into strRes, or leaves it empty on success.
        /// </summary>
        public delegate void Event_Handler_WithRes(ref string strRes);
        public delegate void Event_Handler();
        #endregion

        #region Public Event
        public event Event_Handler_WithRes Event_Upload;
        /// <summary>
        /// 打开下载窗体
        /// </summary>
        public event Event_Handler_WithRes Event_Download;
        /// <summary>
        /// 固化配置命令
        /// </summary>
        public event Event_Handler_WithRes Event_Confirm;
        /// <summary>
        /// 开始监控
        /// </summary>
        public event Event_Handler_WithRes Event_StartMonitor;
        /// <summary>
        /// 终止监控
        /// </summary>
        public event Event_Handler Event_StopMonitor;
        public event Event_Handler Event_CloseWindow;
        #endregion

        #region private varieble
        private CommUart.CSerialPort.CPortApp_Uart m_cPortApp;
        private EnumStatus _EnumStatus;
        #endregion


        #region constructor function
        public  MonitorBar(CommUart.CSerialPort.CPortApp_Uart cPortApp, CDownloadUpload cDownloadUpload)
        {
            InitializeComponent();
            
            //使用UI控件绑定数据   ItemsSource 与SelectedValue
            portName.ItemsSource = cPortApp.PortNameCollect;
            // The selected list value is bound to the port app's PortName, which the owner's
            // InitPort checks before each operation.
            portName.SetBinding(ListBox.SelectedValueProperty, new Binding("PortName") { Source = cPortApp });

            // The progress bar and its label both read Percent from the config app; the label
            // formats it with a percent sign, so a Percent of 42 shows as 42%.
            UPDownProgress.SetBinding(ProgressBar.ValueProperty, new Binding("Percent") { Source = cDownloadUpload.m_cCommConfigApp });
            UPDownText.SetBinding(TextBlock.TextProperty, new Binding("Percent") { Source = cDownloadUpload.m_cCommConfigApp,StringFormat="{0:D}%" });
            
            this.SetBinding(TextBlock.TextProperty, new Binding("UPDownMode") { Source = cDownloadUpload });
            // The whole window's Visibility follows CDownloadUpload.UPDownVisibility, which is
            // what the owner's IfOnlineBarVisible reads.
            this.SetBinding(UIElement.VisibilityProperty, new Binding("UPDownVisibility") {Source = cDownloadUpload});
        
            m_cPortApp = cPortApp;
        }
        #endregion

        /// <summary>
        /// Setting this property applies the button layout at once; the owner sets it after
        /// starting an operation and again from its completion and error callbacks.
        /// </summary>
        public EnumStatus m_EnumStatus
        {
            get
            { return _EnumStatus; }
            set
            {
                this._EnumStatus = value;
                switch (this._EnumStatus)
                {
                    case MonitorBar.EnumStatus.eIdle:
                        this.btn_StopMonitor.IsEnabled = false;
                        this.btn_StopMonitor.Visibility = Visibility.Hidden;//隐藏停止监控按钮，显示启动监控按钮

                        this.btn_StartMonitor.IsEnabled = true;
                        this.btn_StartMonitor.Visibility = Visibility.Visible;

                        this.btn_Download.IsEnabled = true;
                        this.btn_Upload.IsEnabled = true;
                        this.btn_WriteIntoFlash.IsEnabled = true;
                        this.BtnClose.IsEnabled = true;
                        break;
                    // During a transfer the start button stays visible but disabled, and the close
                    // button is disabled until the state changes.
                    case MonitorBar.EnumStatus.eDownloading:
                    case MonitorBar.EnumStatus.eUploading:
                    case MonitorBar.EnumStatus.eWriteIntoFlash:
                        this.btn_StopMonitor.IsEnabled = false;
                        this.btn_StopMonitor.Visibility = Visibility.Hidden;

                        this.btn_StartMonitor.IsEnabled = false;
                        this.btn_StartMonitor.Visibility = Visibility.Visible;

                        this.btn_Download.IsEnabled = false;
                        this.btn_Upload.IsEnabled = false;
                        this.btn_WriteIntoFlash.IsEnabled = false;
                        this.BtnClose.IsEnabled = false;
                        break;
                    // While monitoring, the start button is swapped for the stop button, and
                    // transfers and close are locked.
                    case MonitorBar.EnumStatus.eMonitorRunning:
                        this.btn_StartMonitor.IsEnabled = false;
                        this.btn_StartMonitor.Visibility = Visibility.Hidden;
                        this.btn_StopMonitor.IsEnabled = true;
                        this.btn_StopMonitor.Visibility = Visibility.Visible;

                        this.btn_Upload.IsEnabled = false;
                        this.btn_Download.IsEnabled = false;
                        this.btn_WriteIntoFlash.IsEnabled = false;
                        this.BtnClose.IsEnabled = false;
                        break;
                    case MonitorBar.EnumStatus.eMonitorStop:
                        this.btn_StopMonitor.IsEnabled = false;
                        this.btn_StopMonitor.Visibility = Visibility.Hidden;

                        this.btn_StartMonitor.IsEnabled = true;
                        this.btn_StartMonitor.Visibility = Visibility.Visible;

                        this.btn_Upload.IsEnabled = true;
                        this.btn_Download.IsEnabled = true;
                        this.btn_WriteIntoFlash.IsEnabled = true;
                        this.BtnClose.IsEnabled = true;
                        break;
                    default:
                        break;
                }
                
            }
        }

        #region 选择串口
        private void UpdatePortName_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes the port app's name list, which the list box shows through its
            // ItemsSource.
            m_cPortApp.UpdatePortName();
        }
        #endregion

        #region 和EventHandlerForm关联的方法

        /// <summary>
        /// Raises the upload event, then shows the resource text for the returned key, or clears
        /// the status line when the handler reported nothing.
        /// </summary>
        private void Btn_Upload_Click(object sender, RoutedEventArgs e)
        {
            string strRes = "";
            this.Event_Upload(ref strRes);
            if ("" != strRes)
            {
                // FindResource throws when the key is not found, so handlers must return only keys
                // that are defined as resources.
                this.CommState.Text = this.FindResource(strRes) as string;
            }
            else
            {
                this.CommState.Text = strRes;
            }
        }

        private void Btn_Download_Click(object sender, RoutedEventArgs e)
        {
            string strRes = "";
            this.Event_Download(ref strRes);
            if ("" != strRes)
            {
                this.CommState.Text = this.FindResource(strRes) as string;
            }
            else
            {
                this.CommState.Text = strRes;
            }
        }
        private void Btn_WriteIntoFlash_Click(object sender, RoutedEventArgs e)
        {
            string strRes = "";
            this.Event_Confirm(ref strRes);
            if ("" != strRes)
            {
                this.CommState.Text = this.FindResource(strRes) as string;
            }
            else
            {
                this.CommState.Text = strRes;
            }
        }

        private void Btn_StartMonitor_Click(object sender, RoutedEventArgs e)
        {
            string strRes = "";
            this.Event_StartMonitor(ref strRes);
            if ("" != strRes)
            {
                this.CommState.Text = this.FindResource(strRes) as string;
            }
            else
            {
                this.CommState.Text = strRes;
            }
        }

        /// <summary>
        /// Stops monitoring and then closes the port here, because the owner's StopMonitor leaves
        /// it open. strRes is never set, so this always clears the status line.
        /// </summary>
        private void Btn_StopMonitor_Click(object sender, RoutedEventArgs e)
        {
            string strRes = "";
            this.Event_StopMonitor();
            m_cPortApp.ClosePort();
            if ("" != strRes)
            {
                this.CommState.Text = this.FindResource(strRes) as string;
            }
            else
            {
                this.CommState.Text = strRes;
            }
        }

        /// <summary>
        /// Runs for any close, including BtnClose: monitoring is stopped and the port closed before
        /// the owner is told through Event_CloseWindow.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Event_StopMonitor();
            m_cPortApp.ClosePort();
            this.Event_CloseWindow();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Lets the user drag the window by pressing the left mouse button anywhere on it.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        #endregion

       
    }
}

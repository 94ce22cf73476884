/*
 * Ties one product's project together: it builds the module collection, the canvas engine and all
 * the views, wires their events, and switches between editing and online monitoring. Content
 * changes from the canvas and the basic-info panel are forwarded as OnProjectContentChanged, and
 * file operations are refused while online. A build runs the product's pre-compile check into the
 * output console. Going online creates a COnlineOperation that gets compiled data from
 * GetDataUartConfig and rebuilds the canvas from uploads through SetDataUartConfig. The m_eStatus
 * setter applies the state colors, locks and toolbar enablement, and online work and calibration
 * share one lazily created serial port.
 */
using LocalTool.BaseINotify;
using LocalTool.ResourceDictionary;
using SafConfigExInterface.classUser;
using SafConfigExInterface.InterfaceProject;
using SaftyRelay8903.Calibration;
using SaftyRelay8903.CommUart;
using SaftyRelay8903.CommUart.CSerialPort;
using SaftyRelay8903.CommUart.Monitor;
using SaftyRelay8903.Complier;
using SaftyRelay8903.Database;
using SaftyRelay8903.OutputConsole;
using SaftyRelay8903.Product;
using SaftyRelay8903.View;
using SaftyRelay8903.View.ModuleView;
using SaftyRelay8903.WorkviewOperation;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SaftyRelay8903.Projects
{
    /// <summary>
    /// 一个 8903/8501/8502 工程: 画布、模块库、基本信息、输出控制台、模块视图与两个工具条,
    /// 以及编译、在线操作、标定和工程内容的保存与打开
    /// </summary>
    public class CProject : IProject
    {
        public enum Enum_ModeStatus
        {
            eEdit = 0,
            eMonitor = 2
        }

        public CModCollection m_cModuleCollection;

        /// <summary>
        /// Also passed by ref to the JSON import, so an opened project may carry a different
        /// product object.
        /// </summary>
        private CProductBase m_cProduct;

        private ICheckBeforeComplie m_cSafComplier;

        public WorkView m_WorkView;

        public ModulesListView m_ModulesListView;

        public BasicInforControl m_BaseInforView;

        public OutputConsoleWindow m_Window_OutputConsle;

        public IModuleView m_ModuleView;

        public CCanvasEngine m_cCanvasEngine;

        public MainArea m_MainArea;

        public ToolBar_Operate m_ToolBar_Operate;

        public ToolBar_Project m_ToolBar_Project;

        public CUserBase m_cUser;

        public COnlineOperation m_cOnlineOperation;

        /// <summary>
        /// 在线操作与标定共用的串口
        /// </summary>
        public CPortApp_Uart m_cPortApp;

        public COutputConsole m_cOutputConsole = new COutputConsole();

        public CProjectStatus m_cProjectStatus = new CProjectStatus();

        /// <summary>
        /// Backing field of m_eStatus; assign through the property so themes, locks and toolbar
        /// state stay in step.
        /// </summary>
        private Enum_ModeStatus _eStatus;

        public event EventHandler<BaseEventArgs> OnProjectContentChanged;

        public CProject(CProductBase cProduct)
        {
            // Runs before any view is created, using the OEM object that CProducts attached to the
            // product.
            ThemesController.Init((BaseOem)cProduct.ioem);
            m_cUser = cProduct.m_cUser;
            m_cProduct = cProduct;
            m_cModuleCollection = new CModCollection(cProduct);
            m_cCanvasEngine = new CCanvasEngine(m_cModuleCollection);
            // Canvas edits and basic-info edits both end in ContentChanged, which the host
            // receives through OnProjectContentChanged.
            m_cCanvasEngine.EventAfter_CanvasOperated += ContentChanged;
            m_Window_OutputConsle = new OutputConsoleWindow(m_cOutputConsole);
            m_Window_OutputConsle.EventAfter_DoubleClick += OutputConsle_EventAfter_DoubleClick;
            m_WorkView = new WorkView(m_cCanvasEngine);
            m_ModulesListView = new ModulesListView(m_cCanvasEngine);
            m_BaseInforView = new BasicInforControl(cProduct);
            m_BaseInforView.EventHandler_AfterOpt += ContentChanged;
            m_ToolBar_Operate = new ToolBar_Operate(m_WorkView, m_cCanvasEngine);
            m_ToolBar_Operate.EventAfter_BtnUndoClick += ToolBar_Operate_EventAfter_BtnUndoClick;
            m_ToolBar_Operate.EventAfter_BtnRedoClick += ToolBar_Operate_EventAfter_BtnRedoClick;
            m_ToolBar_Project = new ToolBar_Project(m_cProjectStatus);
            m_ToolBar_Project.EventAfter_BtnBuildClick += () => BuildProject();
            m_ToolBar_Project.EventAfter_BtnStartMonitorClick += OnlineEnter;
            m_ToolBar_Project.EventAfter_BtnCalibrateClick += Calibrate;
            m_MainArea = new MainArea(m_cCanvasEngine);
            m_MainArea.Work.m_WorkView.Content = m_WorkView;
            m_MainArea.ModuleList.m_ModuleList.Content = m_ModulesListView;
            m_MainArea.BottomLeft.Content = m_Window_OutputConsle;
            m_MainArea.BottomMiddle.Content = m_BaseInforView;
            m_MainArea.BottomRight.m_Thumbnail.Content = m_WorkView.m_ThumbNail;
            // The engine receives its view before CanvasInit, and the product creates the module
            // view only after CanvasInit.
            m_cCanvasEngine.SetupParam(m_WorkView.View);
            m_cCanvasEngine.CanvasInit(cProduct);
            m_ModuleView = cProduct.New_IModuleView(m_cCanvasEngine);
            m_MainArea.ModuleList.m_ModuleView.Content = m_ModuleView;
            // Set last because the setter uses the canvas engine, work view, module list, main
            // area and project toolbar, all of which are created above.
            m_eStatus = Enum_ModeStatus.eEdit;
        }

        /// <summary>
        /// 工程状态: 编辑或在线 (监控)
        /// </summary>
        public Enum_ModeStatus m_eStatus
        {
            get { return _eStatus; }
            // Edit mode enables the canvas again. Monitor mode disables it and clears the
            // multi-selection so nothing stays selected while locked. The chosen color then sets
            // the theme of both the main area and the toolbar.
            set
            {
                _eStatus = value;
                if (value == Enum_ModeStatus.eEdit)
                {
                    m_cProjectStatus.m_StatusText = Application.Current.TryFindResource("Editing") as string;
                    m_cProjectStatus.m_StatusColor = Color.FromRgb(182, 210, 255);
                    m_cCanvasEngine.bIsEnabled = true;
                }
                else
                {
                    m_cProjectStatus.m_StatusText = Application.Current.TryFindResource("Monitoring") as string;
                    m_cProjectStatus.m_StatusColor = Color.FromRgb(153, 218, 139);
                    m_cCanvasEngine.bIsEnabled = false;
                    m_cCanvasEngine.cFbOperation.m_cMultiSelectList.m_selectedModules.Clear();
                }
                MaskControl(value);
                m_MainArea.SetStatusTheme(m_cProjectStatus.m_StatusColor);
                m_ToolBar_Project.SetStatusTheme(m_cProjectStatus.m_StatusColor, m_cProjectStatus.m_StatusText);
            }
        }

        /// <summary>
        /// 按用户权限与工程状态锁定画布和模块库, 设置工具条按钮.
        /// 默认用户 (DEFALT_USER) 只能查看和监控; 其他用户编辑时可编辑、编译, 在线时画布与模块库锁定.
        /// 本插件没有仿真, 仿真按钮保持禁用; 有模拟量输出的产品显示标定按钮
        /// </summary>
        public void MaskControl(Enum_ModeStatus status)
        {
            // Simulation is always off and monitoring always available; the calibration button
            // shows only when the product's executor list names CMod_ExecutorAnalogCurrent.
            CUserBase.ENUM_Authority eAuthority = m_cUser.m_eAuthority;
            m_cProjectStatus.bIsEnabled_Simulate = false;
            m_cProjectStatus.bIsEnabled_Monitor = true;
            bool bCalibrate = m_cProduct.m_ListStrExecutors.Contains(nameof(CMod_ExecutorAnalogCurrent));
            m_cProjectStatus.bIsVisible_Calibrate = bCalibrate ? Visibility.Visible : Visibility.Collapsed;
            // Either condition locks everything, so a default user in edit mode gets the same
            // locked canvas as any user who is online.
            if (eAuthority == CUserBase.ENUM_Authority.DEFALT_USER || status == Enum_ModeStatus.eMonitor)
            {
                m_cProjectStatus.bIsEnabled_BuildProject = false;
                m_WorkView.LockMaskSwitchFull();
                m_ModulesListView.LockMaskSwitchFull();
                return;
            }
            m_cProjectStatus.bIsEnabled_BuildProject = true;
            m_WorkView.LockMaskSwitchNone();
            m_ModulesListView.LockMaskSwitchNone();
        }

        #region 工程内容

        public string TransToString()
        {
            string result;
            // On a negative result the user is told the save failed, but result is still returned
            // as the exporter left it.
            if (new CModuleJson().RecordExportDataToJson(m_cModuleCollection, m_cProduct, out result) < 0)
            {
                MessageBox.Show(Application.Current.TryFindResource("errSaveFail") as string);
            }
            return result;
        }

        public bool OpenProjectWithContent(string strContent)
        {
            try
            {
                // new char[1] holds a single NUL character, so only the text before the first '\0'
                // is parsed; content without one is used whole.
                strContent = strContent.Split(new char[1])[0];
                // The console and canvas are refreshed only when the import succeeds, after it may
                // have replaced the collection and the product.
                if (new CModuleJson().RecordImportDataFromJson(strContent, ref m_cModuleCollection, ref m_cProduct) < 0)
                {
                    return false;
                }
                m_cOutputConsole.ClearAllConsole();
                m_cCanvasEngine.CanvasInit(m_cProduct);
                m_cCanvasEngine.SensorAllVisualInit();
                m_cCanvasEngine.RefreshAllLine();
            }
            catch (Exception)
            {
                // Any exception during import or canvas refresh becomes false instead of reaching
                // the host.
                return false;
            }
            return true;
        }

        public void CloseProject()
        {
            m_cModuleCollection.ClearModuleCollection();
            // The undo/redo stack is static on CCanvasEngine, so it is cleared through the type
            // rather than through this project's engine.
            CCanvasEngine.m_cUndoRedoStack.Clear();
        }

        public UserControl GetItem_ToolBarOperate()
        {
            return m_ToolBar_Operate;
        }

        public UserControl GetItem_ToolBarProject()
        {
            return m_ToolBar_Project;
        }

        public UserControl GetItem_MainArea()
        {
            return m_MainArea;
        }

        public bool IfAllowed_OpenFile(ref string strRes)
        {
            return IfAllowed(ref strRes);
        }

        public bool IfAllowed_SaveFile(ref string strRes)
        {
            return IfAllowed(ref strRes);
        }

        public bool IfAllowed_SaveAsFile(ref string strRes)
        {
            return IfAllowed(ref strRes);
        }

        public bool IfAllowed_CloseFile(ref string strRes)
        {
            return IfAllowed(ref strRes);
        }

        /// <summary>
        /// 文件操作只在编辑状态允许, 在线时提示先退出在线
        /// </summary>
        private bool IfAllowed(ref string strRes)
        {
            // All four file checks share this rule: allowed in edit mode only; otherwise strRes
            // gets the localized prompt to leave monitoring.
            if (m_eStatus == Enum_ModeStatus.eEdit)
            {
                return true;
            }
            strRes = Application.Current.TryFindResource("plsExitMonitor") as string;
            return false;
        }

        private void ContentChanged()
        {
            // Result is always true with Message Operating, so the handler only learns that
            // content changed.
            OnProjectContentChanged?.Invoke(this, new BaseEventArgs { Message = MessageType.Operating, Result = true });
        }

        #endregion

        #region 编辑

        private void ToolBar_Operate_EventAfter_BtnUndoClick()
        {
            // Undo and redo are ignored while online, when the canvas is locked.
            if (m_eStatus == Enum_ModeStatus.eEdit)
            {
                CCanvasEngine.m_cUndoRedoStack.Undo();
            }
        }

        private void ToolBar_Operate_EventAfter_BtnRedoClick()
        {
            if (m_eStatus == Enum_ModeStatus.eEdit)
            {
                CCanvasEngine.m_cUndoRedoStack.Redo();
            }
        }

        private void OutputConsle_EventAfter_DoubleClick(int index)
        {
            // The console raises this only for lines with a module, so m_cMod is non-null; that
            // module becomes the only selection and the view centers on it.
            m_cModuleCollection.ClearModuleAllSelected();
            m_cOutputConsole.m_listConsole[index].m_cMod.IsSelected = true;
            m_WorkView.SetCenterByConsole(m_cOutputConsole.m_listConsole[index].m_cMod);
        }

        /// <summary>
        /// 编译前检查, 结果输出到控制台
        /// </summary>
        public bool BuildProject()
        {
            // A new checker is created for each build; GetDataUartConfig uses StartCheck's result
            // to decide whether to compile.
            m_cSafComplier = m_cProduct.New_ICheckBeforeComplie();
            m_cSafComplier.SetParam(m_cModuleCollection, m_cProduct, m_cOutputConsole);
            return m_cSafComplier.StartCheck();
        }

        #endregion

        #region 在线操作与标定

        private CPortApp_Uart GetPortApp()
        {
            // Created on first use and then shared by online operation and calibration, so both
            // use the same port object.
            if (m_cPortApp == null)
            {
                m_cPortApp = new CPortApp_Uart();
            }
            return m_cPortApp;
        }

        public void OnlineEnter()
        {
            // A second click while the online bar is still shown does not create a second session.
            if (m_cOnlineOperation != null && m_cOnlineOperation.IfOnlineBarVisible())
            {
                return;
            }
            // These delegates let the session compile the current canvas for download, check the
            // password first, and rebuild the canvas and monitor view after an upload.
            m_cOnlineOperation = new COnlineOperation(m_cModuleCollection, GetPortApp(), m_cProduct);
            m_cOnlineOperation.Function_GetData = GetDataUartConfig;
            m_cOnlineOperation.Function_SetData = SetDataUartConfig;
            m_cOnlineOperation.Function_BeforeDownload = CheckPasswordSetting;
            m_cOnlineOperation.Function_AfterUpload = SetMonitorControl;
            // An aborted session ends the same way as a normal exit.
            m_cOnlineOperation.Event_OblineAbort += OnlineExit;
            m_BaseInforView.EnterLockMode();
            SetMonitorControl();
            m_MainArea.Mode_Monitor_ON();
            // Set last so that MaskControl sees eMonitor and locks the canvas and module list.
            m_eStatus = Enum_ModeStatus.eMonitor;
        }

        public void SetMonitorControl()
        {
            // Puts the session's monitor control in the module-list slot; it is called again after
            // each upload.
            m_MainArea.ModuleList.m_ModuleList.Content = m_cOnlineOperation.monitorControl;
        }

        public void OnlineExit()
        {
            m_MainArea.Mode_Monitor_OFF();
            m_MainArea.ModuleList.m_ModuleList.Content = m_ModulesListView;
            m_BaseInforView.ExitLockMode();
            m_eStatus = Enum_ModeStatus.eEdit;
            // Dropping the session lets the next OnlineEnter build a fresh one.
            m_cOnlineOperation = null;
        }

        private void Calibrate()
        {
            // The dialog is modal, so the project waits until calibration closes; it uses the
            // shared port.
            new CalibrationWindow(GetPortApp()).ShowDialog();
        }

        /// <summary>
        /// 下载前检查通讯密码 (0~9999)
        /// </summary>
        public bool CheckPasswordSetting()
        {
            try
            {
                // Convert.ToUInt16 throws for non-numeric text or values outside 0 to 65535, and
                // the catch below handles that. For example, "12345" parses but fails the 9999
                // limit, while "70000" overflows into the catch.
                int num = Convert.ToUInt16(m_cProduct.m_strCommPassword);
                if (num > 9999)
                {
                    MessageBox.Show(Application.Current.TryFindResource("errInvailPassword") as string);
                    return false;
                }
            }
            catch (Exception)
            {
                MessageBox.Show(Application.Current.TryFindResource("errInvailPassword") as string);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 编号、检查并编译画布, 检查不通过时返回 null
        /// </summary>
        public ICommData_Config GetDataUartConfig()
        {
            // Indexes are refreshed first so that the check and the compile both see the current
            // module numbering.
            m_cModuleCollection.RefreshIndexCalculate();
            if (!BuildProject())
            {
                // Null tells the caller the canvas failed its check; the console already holds the
                // messages.
                return null;
            }
            return m_cProduct.New_IComplier().ComplieToUart(m_cModuleCollection, m_cProduct);
        }

        /// <summary>
        /// 由上装的配置重建画布
        /// </summary>
        public int SetDataUartConfig(ICommData_Config cData, ref string strRes)
        {
            IComplier complier = m_cProduct.New_IComplier();
            // Runs against the product before anything is cleared, so on a negative result the
            // current canvas is left untouched.
            if (complier.DeComplieFromUart(cData, m_cProduct) < 0)
            {
                strRes = Application.Current.FindResource("errModelMismatch") as string;
                return -1;
            }
            m_cModuleCollection.ClearModuleCollectionForUpload();
            m_cOutputConsole.ClearAllConsole();
            m_cCanvasEngine.CanvasInit(m_cProduct);
            // This second overload fills the freshly cleared collection; lines and sensor visuals
            // are then refreshed, and the host is told the content changed.
            complier.DeComplieFromUart(cData, ref m_cModuleCollection);
            m_cCanvasEngine.RefreshAllLine();
            m_cCanvasEngine.SensorAllVisualInit();
            ContentChanged();
            // 1 means success, and -1 with strRes set means the upload did not match the model.
            return 1;
        }

        #endregion
    }
}

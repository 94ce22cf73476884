/*
 * Holds one open project for a product and wires its editor views, toolbars, canvas engine, output
 * console and module collection together. The m_eStatus property is the central switch: setting it
 * updates status text and colour and enables or disables the canvas. Through MaskControl it also
 * decides which toolbar actions and views are locked for the current user's authority. Simulation
 * and online monitoring are started from toolbar events and left through callbacks from the
 * simulator bar or the online operation, each returning to edit mode. Edits, undo/redo, info
 * changes and data uploaded from the device raise OnProjectContentChanged, and open, save and
 * close are allowed only in edit mode.
 */
using LocalTool;
using LocalTool.BaseINotify;
using LocalTool.ResourceDictionary;
using LocalTool.Tools;
using Newtonsoft.Json;
using SafConfigExInterface.classUser;
using SafConfigExInterface.InterfaceProduct;
using SafConfigExInterface.InterfaceProject;
using SaftyRelay8901.CommUart;
using SaftyRelay8901.CommUart.Monitor;
using SaftyRelay8901.Complier;
using SaftyRelay8901.Database;
using SaftyRelay8901.OutputConsole;
using SaftyRelay8901.Product;
using SaftyRelay8901.Simulator;
using SaftyRelay8901.View;
using SaftyRelay8901.WorkviewOperation;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace SaftyRelay8901.Projects
{
    public class CProject:IProject
    {
        public CModCollection m_cModuleCollection;

        /// <summary>
        /// Also passed by ref to the JSON import, which can replace the product this project uses.
        /// </summary>
        private CProductBase m_cProduct;

        /// <summary>
        /// Recreated from the product on every build and every GetDataUartConfig call.
        /// </summary>
        private ICheckBeforeComplie m_cSafComplier;

        public CMonitor m_cMonitor;

        public CSimulator m_CSimulator;

        public WorkView m_WorkView;

        public ModulesListView m_ModulesListView;

        public BasicInforControl m_BaseInforView;

        public OutputConsoleWindow m_Window_OutputConsle;

        public CCanvasEngine m_cCanvasEngine;

        public MainArea m_MainArea;

        public ToolBar_Operate m_ToolBar_Operate;

        public ToolBar_Project m_ToolBar_Project;

        public CUserBase m_cUser;

        public COnlineOperation m_cOnlineOperation;

        /// <summary>
        /// Backing field; write through m_eStatus so that the UI and locks follow the change.
        /// </summary>
        private CProject.Enum_ModeStatus _eStatus;

        public MonitorBar m_MonitorBar;

        /// <summary>
        /// Null while no simulator bar is open; reset to null when the bar reports the end of
        /// simulation.
        /// </summary>
        private SimulatorBar debugBarWindow;

        /// <summary>
        /// Setting the status always re-themes the main area and project toolbar, so m_MainArea and
        /// m_ToolBar_Project must already exist; the constructor creates them before its first
        /// assignment.
        /// </summary>
        public CProject.Enum_ModeStatus m_eStatus
        {
            get
            {
                return this._eStatus;
            }
            set
            {
                this._eStatus = value;
                switch (value)
                {
                    case CProject.Enum_ModeStatus.eEdit:
                        this.m_cProjectStatus.m_StatusText = Application.Current.TryFindResource("Editing") as string;
                        this.m_cProjectStatus.m_StatusColor = Color.FromRgb(182, 210, 255);
                        // The edit branch tolerates a null canvas engine and then skips
                        // MaskControl too; the simulate and monitor branches use the engine
                        // without a check.
                        if (this.m_cCanvasEngine != null)
                        {
                            this.m_cCanvasEngine.bIsEnabled = true;
                            this.MaskControl(value);
                        }
                        break;
                    case CProject.Enum_ModeStatus.eSimulate:
                        this.m_cProjectStatus.m_StatusText = Application.Current.TryFindResource("Simulating") as string;
                        this.m_cProjectStatus.m_StatusColor = Color.FromRgb(221, 181, 111);
                        this.m_cCanvasEngine.bIsEnabled = false;
                        // Leaving edit mode drops any multi-selection on the now disabled canvas.
                        this.m_cCanvasEngine.cFbOperation.m_cMultiSelectList.Clear();
                        this.MaskControl(value);
                        break;
                    case CProject.Enum_ModeStatus.eMonitor:
                        this.m_cProjectStatus.m_StatusText = Application.Current.TryFindResource("Monitoring") as string;
                        this.m_cProjectStatus.m_StatusColor = Color.FromRgb(153, 218, 139);
                        this.m_cCanvasEngine.bIsEnabled = false;
                        this.m_cCanvasEngine.cFbOperation.m_cMultiSelectList.Clear();
                        this.MaskControl(value);
                        break;
                }
                this.m_MainArea.SetStatusTheme(this.m_cProjectStatus.m_StatusColor);
                this.m_ToolBar_Project.SetStatusTheme(this.m_cProjectStatus.m_StatusColor, this.m_cProjectStatus.m_StatusText);
            }
        }

        /// <summary>
        /// DEFALT_USER always gets monitor-only rights whatever the status; authorities from USER
        /// to USER+2 get rights per status; any other authority returns without touching the flags,
        /// which keep their previous values. Example: a USER in eSimulate gets build and monitor
        /// disabled and simulate enabled, WorkView gets LockMaskSwitchSensor and the module list is
        /// fully locked.
        /// </summary>
        public void MaskControl(CProject.Enum_ModeStatus status = CProject.Enum_ModeStatus.eEdit)
        {
            // Nothing is changed before the views are built.
            if (this.m_WorkView == null)
            {
                return;
            }
            CUserBase.ENUM_Authority eAuthority = this.m_cUser.m_eAuthority;
            if (eAuthority == CUserBase.ENUM_Authority.DEFALT_USER)
            {
                this.m_cProjectStatus.bIsEnabled_BuildProject = false;
                this.m_cProjectStatus.bIsEnabled_Monitor = true;
                this.m_cProjectStatus.bIsEnabled_Simulate = false;
                this.m_WorkView.LockMaskSwitchFull();
                this.m_ModulesListView.LockMaskSwitchFull();
                return;
            }
            // This range test depends on the numeric order of ENUM_Authority values.
            if (eAuthority < CUserBase.ENUM_Authority.USER || eAuthority > CUserBase.ENUM_Authority.USER + 2)
            {
                return;
            }
            switch (status)
            {
                case CProject.Enum_ModeStatus.eEdit:
                    this.m_cProjectStatus.bIsEnabled_BuildProject = true;
                    this.m_cProjectStatus.bIsEnabled_Monitor = true;
                    this.m_cProjectStatus.bIsEnabled_Simulate = true;
                    this.m_WorkView.LockMaskSwitchNone();
                    this.m_ModulesListView.LockMaskSwitchNone();
                    break;
                case CProject.Enum_ModeStatus.eSimulate:
                    this.m_cProjectStatus.bIsEnabled_BuildProject = false;
                    this.m_cProjectStatus.bIsEnabled_Monitor = false;
                    this.m_cProjectStatus.bIsEnabled_Simulate = true;
                    this.m_WorkView.LockMaskSwitchSensor();
                    this.m_ModulesListView.LockMaskSwitchFull();
                    break;
                case CProject.Enum_ModeStatus.eMonitor:
                    this.m_cProjectStatus.bIsEnabled_BuildProject = false;
                    this.m_cProjectStatus.bIsEnabled_Monitor = true;
                    this.m_cProjectStatus.bIsEnabled_Simulate = false;
                    this.m_WorkView.LockMaskSwitchFull();
                    this.m_ModulesListView.LockMaskSwitchFull();
                    break;
            }
        }

        /// <summary>
        /// Both objects are created at declaration, so they exist before the constructor body
        /// passes them to the console window and project toolbar.
        /// </summary>
        public COutputConsole m_cOutputConsole = new COutputConsole();

        public CProjectStatus m_cProjectStatus = new CProjectStatus();

        /// <summary>
        /// Order matters here: themes come from the product's OEM object first, and the canvas
        /// engine is built before the views that take it. SetupParam gets the WorkView canvas
        /// before CanvasInit and CanvasAddPorts, and the status is set last because its setter uses
        /// the main area, toolbar and views.
        /// </summary>
        public CProject(CProductBase cProduct)
        {
            // The cast throws InvalidCastException unless ioem derives from BaseOem; products from
            // CProducts carry a CJsonProductInfo, which does.
            ThemesController.Init((BaseOem)cProduct.ioem);
            this.m_cUser = cProduct.m_cUser;
            this.m_cModuleCollection = new CModCollection(cProduct);
            this.m_cProduct = cProduct;
            this.m_cCanvasEngine = new CCanvasEngine(this.m_cModuleCollection);
            this.m_cCanvasEngine.EventAfter_CanvasOperated += this.CanvasEngine_EventAfter_CanvasOperated;
            this.m_Window_OutputConsle = new OutputConsoleWindow(this.m_cOutputConsole);
            this.m_Window_OutputConsle.EventAfter_DoubleClick += this.OutputConsle_EventAfter_DoubleClick;
            this.m_WorkView = new WorkView(this.m_cCanvasEngine);
            this.m_ModulesListView = new ModulesListView(this.m_cCanvasEngine);
            this.m_BaseInforView = new BasicInforControl(cProduct);
            this.m_BaseInforView.EventHandler_AfterOpt += this.M_BaseInforView_EventHandler_AfterOpt;
            this.m_ToolBar_Operate = new ToolBar_Operate(this.m_WorkView, this.m_cCanvasEngine);
            this.m_ToolBar_Operate.EventAfter_BtnUndoClick += this.ToolBar_Operate_EventAfter_BtnUndoClick;
            this.m_ToolBar_Operate.EventAfter_BtnRedoClick += this.ToolBar_Operate_EventAfter_BtnRedoClick;
            this.m_ToolBar_Project = new ToolBar_Project(this.m_cProjectStatus);
            this.m_ToolBar_Project.EventAfter_BtnBuildClick += this.ToolBar_Project_EventAfter_BtnBuildClick;
            this.m_ToolBar_Project.EventAfter_BtnStartMonitorClick += this.ToolBar_Project_EventAfter_BtnStartMonitorClick;
            this.m_ToolBar_Project.EventAfter_BtnStartSimulateClick += this.ToolBar_Project_EventAfter_BtnStartSimulateClick;
            this.m_MainArea = new MainArea(this.m_cCanvasEngine);
            this.m_MainArea.m_OutConsoleControl.Content = this.m_Window_OutputConsle;
            this.m_MainArea.m_WorkView.Content = this.m_WorkView;
            this.m_MainArea.m_ModuleList.Content = this.m_ModulesListView;
            this.m_MainArea.m_BasicInforControl.Content = this.m_BaseInforView;
            this.m_MainArea.m_Thumbnail.Content = this.m_WorkView.m_ThumbNail;
            this.m_cCanvasEngine.SetupParam(this.m_WorkView.View);
            this.m_cCanvasEngine.CanvasInit(cProduct);
            this.m_cCanvasEngine.CanvasAddPorts();
            this.m_eStatus = CProject.Enum_ModeStatus.eEdit;
        }

        /// <summary>
        /// The event is raised without a null check, so a handler must be attached before the first
        /// canvas operation or this throws NullReferenceException.
        /// </summary>
        private void CanvasEngine_EventAfter_CanvasOperated()
        {
            BaseEventArgs e = new BaseEventArgs
            {
                Message = MessageType.Operating,
                Result = true
            };
            this.OnProjectContentChanged(new object(), e);
        }

        private void ToolBar_Project_EventAfter_BtnStartSimulateClick()
        {
            this.StartSimulate();
        }

        private void ToolBar_Project_EventAfter_BtnStartMonitorClick()
        {
            this.OnlineEnter();
        }

        public void OnlineEnter()
        {
            if (this.m_cOnlineOperation != null && this.m_cOnlineOperation.IfOnlineBarVisible())
            {
                return;
            }
            this.m_cOnlineOperation = new COnlineOperation(this.m_cModuleCollection, this.m_cProduct);
            this.m_cOnlineOperation.Function_GetData = new COnlineOperation.Func_GetData(this.GetDataUartConfig);
            this.m_cOnlineOperation.Function_SetData = new COnlineOperation.Func_SetData(this.SetDataUartConfig);
            this.m_cOnlineOperation.Function_BeforeDownload = new COnlineOperation.Func_BeforeDownload(this.CheckPasswordSetting);
            this.m_cOnlineOperation.Function_AfterUpload = new COnlineOperation.Func_AfterUpload(this.SetMonitorControl);
            this.m_cOnlineOperation.Event_OblineAbort += new COnlineOperation.EventHandler(this.OnlineExit);
            this.m_BaseInforView.EnterLockMode();
            // Requires m_cOnlineOperation, which was just assigned above.
            this.SetMonitorControl();
            this.m_MainArea.Mode_Monitor_ON();
            this.m_eStatus = CProject.Enum_ModeStatus.eMonitor;
        }

        public void SetMonitorControl()
        {
            this.m_MainArea.m_ModuleList.Content = this.m_cOnlineOperation.monitorControl;
        }

        /// <summary>
        /// Reverses OnlineEnter in the opposite order and drops the online operation, so the next
        /// OnlineEnter builds a new one.
        /// </summary>
        public void OnlineExit()
        {
            this.m_MainArea.Mode_Monitor_OFF();
            this.m_MainArea.m_ModuleList.Content = this.m_ModulesListView;
            this.m_BaseInforView.ExitLockMode();
            this.m_eStatus = CProject.Enum_ModeStatus.eEdit;
            this.m_cOnlineOperation = null;
        }

        /// <summary>
        /// Simulation starts only when the pre-compile check passes; otherwise a localized message
        /// is shown.
        /// </summary>
        public void StartSimulate()
        {
            if (!this.BuildProject())
            {
                MessageBox.Show(Application.Current.TryFindResource("plsCompileFirst") as string);
                return;
            }
            this.m_CSimulator = new CSimulator(this.m_cModuleCollection);
            // A new bar is created when none exists or the old one is hidden; an open, visible bar
            // only gets focus.
            if (this.debugBarWindow == null || (this.debugBarWindow != null && this.debugBarWindow.Visibility == Visibility.Hidden))
            {
                this.debugBarWindow = new SimulatorBar(this.m_CSimulator);
                this.debugBarWindow.ShowInTaskbar = false;
                this.debugBarWindow.Topmost = true;
                this.debugBarWindow.Event_OnEndSimulator += new SimulatorBar.Event_Handler(this.DebugBarWindow_Event_OnEndSimulator);
                this.debugBarWindow.Show();
                this.m_BaseInforView.EnterLockMode();
                this.m_eStatus = CProject.Enum_ModeStatus.eSimulate;
                this.m_MainArea.Mode_Simulate_ON();
                return;
            }
            this.debugBarWindow.Focus();
        }

        /// <summary>
        /// Clearing debugBarWindow lets the next StartSimulate open a new bar.
        /// </summary>
        private void DebugBarWindow_Event_OnEndSimulator()
        {
            this.debugBarWindow = null;
            this.m_BaseInforView.ExitLockMode();
            this.m_eStatus = CProject.Enum_ModeStatus.eEdit;
            this.m_MainArea.Mode_Simulate_OFF();
        }

        private void ToolBar_Project_EventAfter_BtnBuildClick()
        {
            this.BuildProject();
        }

        /// <summary>
        /// Redo and undo act only in edit mode; the undo/redo stack is static, so it is shared by
        /// every CProject instance.
        /// </summary>
        private void ToolBar_Operate_EventAfter_BtnRedoClick()
        {
            if (this.m_eStatus == CProject.Enum_ModeStatus.eEdit)
            {
                CCanvasEngine.m_cUndoRedoStack.Redo();
                BaseEventArgs e = new BaseEventArgs
                {
                    Message = MessageType.Operating,
                    Result = true
                };
                this.OnProjectContentChanged(new object(), e);
            }
        }

        private void ToolBar_Operate_EventAfter_BtnUndoClick()
        {
            if (this.m_eStatus == CProject.Enum_ModeStatus.eEdit)
            {
                CCanvasEngine.m_cUndoRedoStack.Undo();
                BaseEventArgs e = new BaseEventArgs
                {
                    Message = MessageType.Operating,
                    Result = true
                };
                this.OnProjectContentChanged(new object(), e);
            }
        }

        public UserControl GetItem_ToolBarOperate()
        {
            return this.m_ToolBar_Operate;
        }

        public UserControl GetItem_ToolBarProject()
        {
            return this.m_ToolBar_Project;
        }

        public UserControl GetItem_MainArea()
        {
            return this.m_MainArea;
        }

        /// <summary>
        /// All four IfAllowed methods follow the same rule: true only in edit mode, with strRes
        /// left unchanged; in simulate or monitor mode strRes gets a localized hint and the result
        /// is false.
        /// </summary>
        public bool IfAllowed_OpenFile(ref string strRes)
        {
            switch (this.m_eStatus)
            {
                case CProject.Enum_ModeStatus.eEdit:
                    return true;
                case CProject.Enum_ModeStatus.eSimulate:
                    strRes = (Application.Current.TryFindResource("plsExitSimulate") as string);
                    break;
                case CProject.Enum_ModeStatus.eMonitor:
                    strRes = (Application.Current.TryFindResource("plsExitMonitor") as string);
                    break;
            }
            return false;
        }

        public bool IfAllowed_SaveFile(ref string strRes)
        {
            switch (this.m_eStatus)
            {
                case CProject.Enum_ModeStatus.eEdit:
                    return true;
                case CProject.Enum_ModeStatus.eSimulate:
                    strRes = (Application.Current.TryFindResource("plsExitSimulate") as string);
                    break;
                case CProject.Enum_ModeStatus.eMonitor:
                    strRes = (Application.Current.TryFindResource("plsExitMonitor") as string);
                    break;
            }
            return false;
        }

        public bool IfAllowed_SaveAsFile(ref string strRes)
        {
            switch (this.m_eStatus)
            {
                case CProject.Enum_ModeStatus.eEdit:
                    return true;
                case CProject.Enum_ModeStatus.eSimulate:
                    strRes = (Application.Current.TryFindResource("plsExitSimulate") as string);
                    break;
                case CProject.Enum_ModeStatus.eMonitor:
                    strRes = (Application.Current.TryFindResource("plsExitMonitor") as string);
                    break;
            }
            return false;
        }

        public bool IfAllowed_CloseFile(ref string strRes)
        {
            switch (this.m_eStatus)
            {
                case CProject.Enum_ModeStatus.eEdit:
                    return true;
                case CProject.Enum_ModeStatus.eSimulate:
                    strRes = (Application.Current.TryFindResource("plsExitSimulate") as string);
                    break;
                case CProject.Enum_ModeStatus.eMonitor:
                    strRes = (Application.Current.TryFindResource("plsExitMonitor") as string);
                    break;
            }
            return false;
        }

        public event EventHandler<BaseEventArgs> OnProjectContentChanged;

        /// <summary>
        /// index comes from the console window and is not range-checked; an out-of-range value
        /// throws ArgumentOutOfRangeException. The entry's module becomes the only selection and
        /// the view centres on it.
        /// </summary>
        private void OutputConsle_EventAfter_DoubleClick(int index)
        {
            this.m_cModuleCollection.ClearModuleAllSelected();
            this.m_cOutputConsole.m_listConsole[index].m_cMod.IsSelected = true;
            this.m_WorkView.SetCenterByConsole(this.m_cOutputConsole.m_listConsole[index].m_cMod);
        }

        /// <summary>
        /// Runs only the pre-compile check from a fresh checker; its messages go to
        /// m_cOutputConsole and its result is the return value.
        /// </summary>
        public bool BuildProject()
        {
            this.m_cSafComplier = this.m_cProduct.New_ICheckBeforeComplie();
            this.m_cSafComplier.SetParam(this.m_cModuleCollection, this.m_cProduct, this.m_cOutputConsole);
            return this.m_cSafComplier.StartCheck();
        }

        public bool CheckPasswordSetting()
        {
            try
            {
                // Convert.ToUInt16 throws FormatException for non-numeric text and
                // OverflowException beyond 65535 or below 0; both are caught. Example: "0123"
                // gives 123 and passes, "12345" is above 9999 and fails, "70000" overflows and
                // fails.
                int num = Convert.ToUInt16(this.m_cProduct.m_strCommPassword);
                if (num > 9999 || num < 0)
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
        /// Indices are recalculated before the check, and a failed check returns null to the online
        /// operation instead of compiled data.
        /// </summary>
        public ICommData_Config GetDataUartConfig()
        {
            this.m_cModuleCollection.RefreshIndexCalculate();
            this.m_cSafComplier = this.m_cProduct.New_ICheckBeforeComplie();
            this.m_cSafComplier.SetParam(this.m_cModuleCollection, this.m_cProduct, this.m_cOutputConsole);
            if (!this.m_cSafComplier.StartCheck())
            {
                return null;
            }
            // The compiler is created fresh from the product for each call.
            return this.m_cProduct.New_IComplier().ComplieToUart(this.m_cModuleCollection, this.m_cProduct);
        }

        public int SetDataUartConfig(ICommData_Config cData, ref string strRes)
        {
            IComplier complier = this.m_cProduct.New_IComplier();
            if (complier.DeComplieFromUart(cData, this.m_cProduct) < 0)
            {
                strRes = ((Application.Current.FindResource("errModelMismatch") as string));
                return -1;
            }
            this.m_cModuleCollection.ClearModuleCollection();
            this.m_cOutputConsole.ClearAllConsole();
            if (this.m_cCanvasEngine == null)
            {
                // Rebuilds the canvas engine only if it is missing, binding it to the current
                // WorkView canvas.
                this.m_cCanvasEngine = new CCanvasEngine(this.m_cModuleCollection);
                this.m_cCanvasEngine.SetupParam(this.m_WorkView.View);
            }
            this.m_cCanvasEngine.CanvasInit(this.m_cProduct);
            this.m_cCanvasEngine.CanvasAddPorts();
            complier.DeComplieFromUart(cData, ref this.m_cModuleCollection);
            this.m_cCanvasEngine.RefreshAllLine();
            this.m_cCanvasEngine.SensorAllVisualInit();
            // The console is cleared again after loading, so output from the rebuild is not left
            // on screen.
            this.m_cOutputConsole.ClearAllConsole();
            BaseEventArgs e = new BaseEventArgs
            {
                Message = MessageType.Operating,
                Result = true
            };
            this.OnProjectContentChanged(new object(), e);
            return 1;
        }

        /// <summary>
        /// On a negative export result a message box reports that saving failed, but result is
        /// still returned to the caller.
        /// </summary>
        public string TransToString()
        {
            CModuleJson cModuleJson = new CModuleJson();
            string result;
            if (cModuleJson.RecordExportDataToJson(this.m_cModuleCollection, this.m_cProduct, out result) < 0)
            {
                MessageBox.Show("工程保存失败!");
            }
            return result;
        }

        public bool OpenProjectWithContent(string strContent)
        {
            bool result;
            try
            {
                CModuleJson cModuleJson = new CModuleJson();
                // new char[1] holds one '\0', so only the text before the first NUL is kept; for
                // example "{...}\0\0" becomes "{...}".
                strContent = strContent.Split(new char[1])[0];
                // A negative import result gives false before the console or canvas is touched;
                // any exception during import or canvas refresh also gives false.
                if (cModuleJson.RecordImportDataFromJson(strContent, ref this.m_cModuleCollection, ref this.m_cProduct) < 0)
                {
                    result = false;
                    return result;
                }
                this.m_cOutputConsole.ClearAllConsole();
                // The canvas is reinitialized with m_cProduct after the import, which may have
                // replaced it.
                this.m_cCanvasEngine.CanvasInit(this.m_cProduct);
                this.m_cCanvasEngine.SensorAllVisualInit();
                this.m_cCanvasEngine.RefreshAllLine();
            }
            catch (Exception)
            {
                result = false;
                return result;
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Also clears the static undo/redo stack, which would otherwise carry history into the
        /// next project.
        /// </summary>
        public void CloseProject()
        {
            this.m_cModuleCollection.ClearModuleCollection();
            CCanvasEngine.m_cUndoRedoStack.Clear();
        }

        private void M_BaseInforView_EventHandler_AfterOpt()
        {
            BaseEventArgs e = new BaseEventArgs
            {
                Message = MessageType.Operating,
                Result = true
            };
            // This handler passes the project itself as sender, whereas the other change events
            // pass a new object.
            this.OnProjectContentChanged(this, e);
        }

        /// <summary>
        /// Numeric values are fixed at 0, 1 and 2.
        /// </summary>
        public enum Enum_ModeStatus
        {
            eEdit = 0,
            eSimulate = 1,
            eMonitor = 2
        }
    }
}

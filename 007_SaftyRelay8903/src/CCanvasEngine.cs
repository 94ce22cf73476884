/*
 * Drives a WPF editing canvas by turning input from the toolbox, work view and main window into a
 * mouse state in HandlerInfo and passing it to a CRootHandler. It also turns each create, delete,
 * move, connect and channel-change notification from CFbOperation and CLineOperation into a record
 * on a static undo/redo stack. SetupParam must run before CanvasInit, which builds the handler
 * from the view and the marker rectangles. CanvasInit must run before any input method. Every
 * recorded change, every undo or redo, and every module-collection change raises
 * EventAfter_CanvasOperated.
 */
using System.Security.AccessControl;
using LocalTool.BaseINotify;
using SafConfigExInterface;
using SaftyRelay8903.Database;
using SaftyRelay8903.Product;
using SaftyRelay8903.Properties;
using SaftyRelay8903.UndoRedo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SaftyRelay8903.WorkviewOperation
{
  public class CCanvasEngine : BaseModel
  {
    #region 变量定义

    /// <summary>
    /// Created by CanvasInit and null until then, so the mouse and key methods below throw if they
    /// are called earlier.
    /// </summary>
    public CRootHandler m_CRootHandler;
    public CModCollection m_cModuleCollection;
    public CLineOperation cLineOpration;
    public CFbOperation cFbOperation;

    /// <summary>
    /// Backing value for m_ZoomRate, where 1 means 100%.
    /// </summary>
    private double _zoomRate = 1;  //缩放比例

    public ItemsControl control;  //视野

    /// <summary>
    /// 建议添加传感器时的蓝色矩形
    /// </summary>
    public Rectangle m_RectangleSuggest = new Rectangle();

    /// <summary>
    /// 传感器左上方的蓝色矩形
    /// </summary>
    public Rectangle m_RectangleSelect = new Rectangle();

    private CModuleBase fB = new CModuleBase();

    #endregion

    #region 属性

    /// <summary>
    /// When false, every mouse and key method below returns at once, so input is ignored.
    /// </summary>
    public bool bIsEnabled = true;         //标记是否接受事件处理
    /// <summary>
    /// Static so that ToolBar_Operate can reach it through the class. Each constructor replaces it,
    /// so anything bound to an earlier instance stays on the old stack.
    /// </summary>
    public static CUndoRedoStack m_cUndoRedoStack = new CUndoRedoStack();  //撤销队列

    /// <summary>
    /// 缩放比例
    /// </summary>
    public double m_ZoomRate
    {
      set
      {
        this._zoomRate = value;
        // ZoomRate is read-only and derived from this value, so its name is raised as well to
        // refresh bindings on the percentage text.
        this.OnPropertyChanged("m_ZoomRate");
        this.OnPropertyChanged("ZoomRate");
      }
      get
      {
        return this._zoomRate;
      }
    }

    /// <summary>
    /// 缩放比例(百分比)
    /// </summary>
    public string ZoomRate
    {
      get
      {
        // Percent format multiplies by 100 and rounds to a whole number, so 1.25 gives "125%" and
        // 0.5 gives "50%".
        return m_ZoomRate.ToString("0%");  //即该值乘以100后再加 "%"
      }
    }

    #endregion

    #region 构造函数

    /// <summary>
    /// Canvas 引擎
    /// </summary>
    /// <param name="cModuleCollection">模块集合</param>
    public CCanvasEngine(CModCollection cModuleCollection)
    {
      m_cModuleCollection = cModuleCollection;

      // A change in the collection's content raises EventAfter_CanvasOperated through the handler
      // below.
      cModuleCollection.OnModuleContentChanged += CModuleCollection_OnModuleContentChanged;

      // Replaces the shared static stack, so a toolbar must be built after this constructor to
      // bind to this instance.
      m_cUndoRedoStack = new CUndoRedoStack();

      m_cUndoRedoStack.EventAfter_UndoRedo += M_cUndoRedoStack_EventAfter_UndoRedo;
      
    }

    #endregion

    #region 成员函数

    //Undo类型 有操作项进行
    private void M_cUndoRedoStack_EventAfter_UndoRedo()
    {
      this.EventAfter_CanvasOperated();
    }

    private void CModuleCollection_OnModuleContentChanged(object sender, EventArgs e)
    {
      this.EventAfter_CanvasOperated();
    }

    #region 外键操作前期设定

    /// <summary>
    /// 设置建议矩形添加位置标记 以及左上方选择棋盘标记
    /// </summary>
    /// <param name="view">视野</param>
    public void SetupParam(ItemsControl view)
    {
      //视野
      this.control = view;

      //建议添加传感器时的蓝色矩形
      this.m_RectangleSuggest.Stroke = Brushes.DarkBlue;
      // Sized from the application's sensor width and height settings so the outline matches a
      // sensor on the canvas.
      this.m_RectangleSuggest.Width = Settings.Default.m_SensorWidth;
      this.m_RectangleSuggest.Height = Settings.Default.m_SensorHeight;
      this.m_RectangleSuggest.Visibility = Visibility.Hidden;
      this.m_RectangleSuggest.StrokeThickness = 3;

      //传感器左上方的蓝色矩形标记
      this.m_RectangleSelect.Width = 5;
      this.m_RectangleSelect.Height = 5;
      this.m_RectangleSelect.Fill = new SolidColorBrush(Colors.AliceBlue);
      this.m_RectangleSelect.Stroke = new SolidColorBrush(Colors.MidnightBlue);
      this.m_RectangleSelect.Opacity = 0.5;
      this.m_RectangleSelect.Visibility = Visibility.Hidden;

      // Frozen brushes can no longer be modified, so the marker's colours stay fixed from here on.
      this.m_RectangleSelect.Fill.Freeze();
      this.m_RectangleSelect.Stroke.Freeze();
    }

    #endregion

    #region 公共方法

    public void CanvasInit(CProductBase cProduct)
    {
      // Starts each product with an empty history, so undo cannot reach changes made to a
      // previously loaded product.
      m_cUndoRedoStack.Clear();

      // New operation objects are built on every call and share m_cModuleCollection. Their
      // after-events are turned into undo records by the handlers below.
      cLineOpration = new CLineOperation(this.m_cModuleCollection);
      cLineOpration.EventAfter_Connecting += CLineOpration_EventAfter_Connecting;

      cFbOperation = new CFbOperation(this.m_cModuleCollection);
      cFbOperation.Init();
      cFbOperation.EventAfter_DeleteModule += CFbOperation_EventAfter_DeleteModule;
      cFbOperation.EventAfter_DeleteModuleList += CFbOperation_EventAfter_DeleteModuleList;
      cFbOperation.EventAfter_CreateNewModule += CFbOperation_EventAfter_CreateNewModule;
      cFbOperation.EventAfter_MoveModule += CFbOperation_EventAfter_MoveModule;
      cFbOperation.EventAfter_MoveModuleList += CFbOperation_EventAfter_MoveModuleList;
      cFbOperation.EventAfter_ChanngeChannel += CFbOperation_EventAfter_ChanngeChannel;

      // Needs control from SetupParam. The rectangles exist from field initialisation but get
      // their size and style in SetupParam.
      this.m_CRootHandler = new CRootHandler(this.control,
                                             this.m_RectangleSuggest, this.m_RectangleSelect,
                                             this.cLineOpration,
                                             this.cFbOperation, m_cModuleCollection);
    }

    private void CFbOperation_EventAfter_ChanngeChannel(CModCollection PreviousCollection, CModuleBase PreviousPort, CModCollection LaterCollection, CModuleBase LaterPort)
    {
      // Two entries: removing the previous port from its collection and adding the later port to
      // its collection.
      UndoableAction[] cActionChangeChannel = new UndoableAction[2];
      cActionChangeChannel[0] = new CActionBlock(new CAction_DeleteModule(PreviousCollection, PreviousPort));
      cActionChangeChannel[1] = new CActionBlock(new CAction_AddModule(LaterCollection, LaterPort));

      // Wrapped in one block so that a single undo reverses both steps together.
      m_cUndoRedoStack.AddNewRecord(new CActionBlock(cActionChangeChannel));

      this.EventAfter_CanvasOperated();//用于撤销、重做更新
    }
    #region 添加输入输出操作 及 记录撤销

    private void CLineOpration_EventAfter_Connecting(CModuleBase cLine)
    {
      CAction_AddModule cAction_AddModule = new CAction_AddModule(m_cModuleCollection, cLine);
      // The new line is recorded as an add to the shared collection.
      m_cUndoRedoStack.AddNewRecord(new CActionBlock(cAction_AddModule));

      this.EventAfter_CanvasOperated();//用于撤销、重做更新
    }

    #endregion

    #region 增删传感器操作 及 记录撤销

    //移动传感器List 时操作（非拖动选目录 而是在workcanvas内容内上进行的）
    private void CFbOperation_EventAfter_MoveModuleList(List<CModuleBase> listMods, List<Point> listPts)
    {
      // listPts[i] is paired with listMods[i], so listPts needs at least as many items as
      // listMods. An empty list still records an empty block.
      UndoableAction[] cActionSensorMoveList = new UndoableAction[listMods.Count()];
      for (int i = 0; i < listMods.Count(); i++)
      {
        cActionSensorMoveList[i] = new CAction_Move(
        m_cModuleCollection, listPts[i], listMods[i]);
      }
      // One record for the whole selection, so one undo step covers every module in it.
      m_cUndoRedoStack.AddNewRecord(new CActionBlock(cActionSensorMoveList));

      this.EventAfter_CanvasOperated();//用于撤销、重做更新
    }

    private void CFbOperation_EventAfter_MoveModule(Point fromPt, CModuleBase cMod)
    {
      // fromPt is stored in the move action together with the module for the undo stack.
      CAction_Move cAction_MoveModule = new CAction_Move(this.m_cModuleCollection, fromPt, cMod);
      m_cUndoRedoStack.AddNewRecord(new CActionBlock(cAction_MoveModule));

      this.EventAfter_CanvasOperated();//用于撤销、重做更新
    }

    private void CFbOperation_EventAfter_CreateNewModule(CModuleBase cMod)
    {
      CAction_AddModule cAction_AddModule = new CAction_AddModule(m_cModuleCollection, cMod);
      m_cUndoRedoStack.AddNewRecord(new CActionBlock(cAction_AddModule));

      this.EventAfter_CanvasOperated();//用于撤销、重做更新
    }

    private void CFbOperation_EventAfter_DeleteModuleList(List<CModuleBase> listMod)
    {
      // Same shape as the move list: one delete action per module, all collected into a single
      // record.
      UndoableAction[] cActionSensorDeleteList = new UndoableAction[listMod.Count()];
      for (int i = 0; i < listMod.Count(); i++)
      {
        cActionSensorDeleteList[i] = new CAction_DeleteModule(m_cModuleCollection, listMod[i]);
      }
      // All deletions go into one record, so one undo step covers the whole selection.
      m_cUndoRedoStack.AddNewRecord(new CActionBlock(cActionSensorDeleteList));

      this.EventAfter_CanvasOperated();//用于撤销、重做更新
    }

    //触发记录 移除单个传感器
    private void CFbOperation_EventAfter_DeleteModule(CModuleBase cMod)
    {
      CAction_DeleteModule cActionSensorDelete = new CAction_DeleteModule(m_cModuleCollection, cMod);
      m_cUndoRedoStack.AddNewRecord(new CActionBlock(cActionSensorDelete));
      this.EventAfter_CanvasOperated();//用于撤销、重做更新
    }
    #endregion 

    #endregion

    #region 接线相关

    public void RefreshAllLine()
    {
      // Throws if called before CanvasInit, which creates cLineOpration.
      this.cLineOpration.RefreshAllLine();
    }

    #endregion


    /// <summary>
    /// 传感器还有图片进行初始化
    /// </summary>
    public void SensorAllVisualInit()
    {
      // Only items that are CModuleBase_Sensor are reset; the as-cast yields null for other module
      // kinds, which are skipped.
      foreach (var cModBase in this.m_cModuleCollection.m_listModule)
      {
        var cMod = cModBase as CModuleBase_Sensor;
        if (cMod != null)
        {
          cMod.IsSelected = false;
          cMod.NetImageVisibility = Visibility.Visible;
        }
      }
    }
    #region Toolbox 操作

    public void OnPreviewMouseLeftButtonDown_Toolbox()
    {
      // Clears the toolbox selection and icon highlight before the press is handled, so each new
      // press starts with nothing selected.
      HandlerInfo.ToolboxSelectedItem = null;
      m_cModuleCollection.ClearIcoAllSelected();  //取消高亮
    }

    public void OnMouseLeftButtonDown_Toolbox()
    {
      this.OnMouseLeftButtonDown();
    }

    public void OnMouseMove_Toolbox()
    {
      this.OnMouseMove();
    }

    public void OnMouseLeftButtonUp_Toolbox()
    {
      this.OnMouseLeftButtonUp();
    }

    public void OnMouseEnter_Toolbox()
    {
      // Entering the toolbox clears both flags, and then a move pass lets the handler react to the
      // new state.
      HandlerInfo.IsLeaveToolBox = false;
      HandlerInfo.IsEnterWorkPanel = false;

      this.OnMouseMove();
    }

    public void OnMouseLeave_Toolbox()
    {
      HandlerInfo.IsLeaveToolBox = true;
    }

    #endregion Toolbox 操作

    #region Workview 操作

    public void OnPreviewMouseLeftButtonDown_Workview()
    {
      m_cModuleCollection.ClearModuleAllSelected();  //取消高亮
    }

    public void OnMouseLeftButtonDown_Workview()
    {
      this.OnMouseLeftButtonDown();
    }

    public void OnMouseLeftButtonUp_Workview()
    {
      this.OnMouseLeftButtonUp();
    }

    public void OnMouseMove_Workview()
    {
      this.OnMouseMove();
    }

    public void OnMouseLeave_Workview()
    {
      // The flag is updated before the move pass, so the handler sees that the pointer has left
      // the work panel.
      HandlerInfo.IsEnterWorkPanel = false;

      this.OnMouseMove();
    }

    public void OnMouseEnter_Workview()
    {
      HandlerInfo.IsEnterWorkPanel = true;
    }

    public void OnKeyDown_Workview(System.Windows.Input.Key key)
    {
      this.OnKeyDown(key);
    }

    #endregion Workview 操作

    #region Mainwindow 操作

    public void OnMouseLeftButtonDown_Mainwindow()
    {
      this.OnMouseLeftButtonDown();
    }

    public void OnMouseLeftButtonUp_Mainwindow()
    {
      this.OnMouseLeftButtonUp();
    }

    public void OnMouseMove_Mainwindow()
    {
      this.OnMouseMove();
    }

    public void OnMouseLeave_Mainwindow()
    {
      // Set before the move pass so the handler sees that the pointer is outside the window.
      HandlerInfo.IsLeaveWindow = true;

      this.OnMouseMove();
    }

    public void OnMouseEnter_Mainwindow()
    {
      HandlerInfo.IsLeaveWindow = false;

      this.OnMouseMove();
    }

    #endregion Mainwindow 操作

    //移动
    private void OnMouseMove()
    {
      if (this.bIsEnabled == false)
      {
        return;
      }

      // Handler() takes no arguments, so the current event reaches it through the shared
      // HandlerInfo state set just before the call.
      HandlerInfo.MouseState = MouseState.MouseMove;
      this.m_CRootHandler.Handler();
    }

    //鼠标左键按下
    private void OnMouseLeftButtonDown()
    {
      if (this.bIsEnabled == false)
      {
        return;
      }

      HandlerInfo.MouseState = MouseState.MouseDown;
      this.m_CRootHandler.Handler();
    }

    //鼠标左键弹起
    private void OnMouseLeftButtonUp()
    {
      if (this.bIsEnabled == false)
      {
        return;
      }

      HandlerInfo.MouseState = MouseState.MouseUp;
      this.m_CRootHandler.Handler();
    }

    //按键
    private void OnKeyDown(System.Windows.Input.Key key)
    {
      if (this.bIsEnabled == false)
      {
        return;
      }

      // Only the Delete key is handled; other keys are ignored.
      if (key == System.Windows.Input.Key.Delete)
      {
        HandlerInfo.IsDeleteKeyDown = true;
        this.m_CRootHandler.Handler();
        // Reset right after the call so later mouse passes through Handler() do not see a stale
        // delete request.
        HandlerInfo.IsDeleteKeyDown = false;
      }
    }

    #endregion

    #region 事件声明

    public delegate void EventAfter_Handler();
    /// <summary>
    /// Raised without a null check in every handler above, so a subscriber must be attached before
    /// the first recorded change, undo, redo or collection change.
    /// </summary>
    public event EventAfter_Handler EventAfter_CanvasOperated;

    #endregion
  }
}

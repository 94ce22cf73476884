/*
 * Code-behind for an editing toolbar. Its zoom and reset buttons call the WorkView only when the
 * view has content, and its undo and redo buttons raise events for the owner to handle. Button
 * enablement and the zoom percentage come from bindings set up in the constructor.
 */
using SaftyRelay8903.UndoRedo;
using SaftyRelay8903.View;
using SaftyRelay8903.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using SaftyRelay8903.WorkviewOperation;
using System.Windows.Data;
using SafConfigExInterface;

namespace SaftyRelay8903
{
  /// <summary>
  /// ToolBar_Operate.xaml 的交互逻辑
  /// </summary>
  public partial class ToolBar_Operate : UserControl
  {
    private WorkView m_WorkView = null;
    private CUndoRedoStack m_cUndoRedoStack = null;

    #region 事件声明

    public event EventAfter_Handler EventAfter_BtnUndoClick;
    public event EventAfter_Handler EventAfter_BtnRedoClick;
 
    public delegate void EventAfter_Handler();

    #endregion

    public ToolBar_Operate(WorkView workView, CCanvasEngine cCanvasEngine)
    {
      InitializeComponent();
      this.m_WorkView = workView;
      // Reads the static stack at construction, so the engine must be created first. A later
      // engine that replaces the static stack leaves these bindings on the old one.
      this.m_cUndoRedoStack = CCanvasEngine.m_cUndoRedoStack;
      // The buttons grey out whenever the stack's m_bIsEnabled_Undo or m_bIsEnabled_Redo is false.
      this.btnUndo.SetBinding(Button.IsEnabledProperty, new Binding
      { 
        Path = new PropertyPath("m_bIsEnabled_Undo"),
        Source = CCanvasEngine.m_cUndoRedoStack
      });

      this.btnRedo.SetBinding(Button.IsEnabledProperty, new Binding
      {
        Path = new PropertyPath("m_bIsEnabled_Redo"),
        Source = CCanvasEngine.m_cUndoRedoStack
      });

      // Shows the engine's percentage text, which is refreshed by its m_ZoomRate setter.
      this.ZoomRate.SetBinding(TextBlock.TextProperty, new Binding
      {
        Path = new PropertyPath("ZoomRate"), 
        Source = cCanvasEngine
      });
    }

    #region ButtonClick

    private void BtnZoomOut_Click(object sender, RoutedEventArgs e)
    {
      this.ZoomOut();
    }

    private void BtnZoomIn_Click(object sender, RoutedEventArgs e)
    {
      this.ZoomIn();
    }

    private void BtnViewReset_Click(object sender, RoutedEventArgs e)
    {
      this.ViewReset();
    }

    private void BtnUndo_Click(object sender, RoutedEventArgs e)
    {
      // Raised without a null check, so the owner must subscribe before the button can be clicked.
      this.EventAfter_BtnUndoClick();
    }

    private void BtnRedo_Click(object sender, RoutedEventArgs e)
    {
      this.EventAfter_BtnRedoClick();
    }

    #endregion

    #region Public

    /// <summary>
    /// 缩小比例
    /// </summary>
    public void ZoomOut()
    {
      if (m_WorkView.Content != null)
      {
        this.m_WorkView.ZoomOut();
      }
    }

    /// <summary>
    /// 扩大比例
    /// </summary>
    public void ZoomIn()
    {
      if (m_WorkView.Content != null)
      {
        this.m_WorkView.ZoomIn();
      }
    }

    /// <summary>
    /// 重置
    /// </summary>
    public void ViewReset()
    {
      if (m_WorkView.Content != null)
      {
        this.m_WorkView.ViewDefault();
      }
    }

    #endregion
  }
}

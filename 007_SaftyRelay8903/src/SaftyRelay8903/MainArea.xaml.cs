/*
 * Hosts the main work area and forwards its mouse move, enter, leave and left-button release to
 * the CCanvasEngine given to the constructor. Ctrl+Z and Ctrl+Y are handled here through the
 * engine's static undo/redo stack. Splitter thumbs are told apart by their Name: hovering picks a
 * resize cursor, and dragging computes a clamped size from the mouse position relative to
 * m_MainArea. Mode switches show or hide the module list, and SetStatusTheme recolours the work
 * area's shadow and the status strip.
 */
using SaftyRelay8903.WorkviewOperation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SaftyRelay8903
{
    /// <summary>
    /// MainArea.xaml 的交互逻辑
    /// </summary>
    public partial class MainArea : UserControl
    {
        /// <summary>
        /// Every mouse handler below forwards to this engine, so it is set in the constructor
        /// before any of those events can fire.
        /// </summary>
        CCanvasEngine m_cCanvasEngine;
        public MainArea(CCanvasEngine cCanvasEngine)
        {
            InitializeComponent();

            m_cCanvasEngine = cCanvasEngine;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            m_cCanvasEngine.OnMouseMove_Mainwindow();
        }


        //鼠标离开Mainwindow区
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            m_cCanvasEngine.OnMouseLeave_Mainwindow();

        }

        //鼠标进入Mainwindow区
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            m_cCanvasEngine.OnMouseEnter_Mainwindow();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Key state is read from Keyboard rather than from e.Key, so the test looks at every
            // key currently held. If Z and Y are both down, Z wins and only Undo runs.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.Z))
                {
                    CCanvasEngine.m_cUndoRedoStack.Undo();
                }
                else if (Keyboard.IsKeyDown(Key.Y))
                {
                    CCanvasEngine.m_cUndoRedoStack.Redo();
                }
            }
        }
        #region Mode切换
        public void Mode_Simulate_ON()
        {
            // Collapsed rather than Hidden, so the module list gives up its layout space while
            // simulating.
            this.ModuleList.m_ModuleList.Visibility = Visibility.Collapsed;
        }

        public void Mode_Simulate_OFF()
        {
            this.ModuleList.m_ModuleList.Visibility = Visibility.Visible;
        }

        public void Mode_Monitor_ON()
        {

        }

        public void Mode_Monitor_OFF()
        {

        }
        #endregion


        public void SetStatusTheme(Color color)
        {
            // The same colour goes to the work area's drop shadow and to a new status brush. That
            // brush is frozen once assigned, so each call builds a fresh one instead of changing
            // the old one.
            this.Work.GetDropShadowEffect().Color = color;
            c_StatusColorEffect.Background = new SolidColorBrush(color);
            c_StatusColorEffect.Background.Freeze();
        }
        #region Slip
        // ======鼠标拖拽分割滑动条控件
        // 鼠标左键松开事件
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnMouseLeftButtonUp();
            // A button release also ends a splitter drag, so the resize cursor set on hover is put
            // back here.
            Cursor = Cursors.Arrow;
        }

        public void OnMouseLeftButtonUp()
        {
            m_cCanvasEngine.OnMouseLeftButtonUp_Mainwindow();
        }

        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // 拖拽距离
            OnDragDelta(e);
        }

        private void Thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            // The work/output splitter resizes vertically (SizeNS) and the other two named thumbs
            // resize horizontally. Any other thumb leaves the cursor unchanged.
            switch ((e.Source as System.Windows.Controls.Primitives.Thumb).Name)
            {
                case "ThumbBetWorkOutput":
                    Cursor = Cursors.SizeNS;
                    break;
                case "ThumbBetOutputInform":
                case "ThumbBetWorkMod":
                    Cursor = Cursors.SizeWE;
                    break;
                default:
                    return;
            }

        }

        private void Thumb_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        // 拖拽生效
        private void OnDragDelta(System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Dispatches by thumb Name; names other than these two return without change.
            switch ((e.Source as System.Windows.Controls.Primitives.Thumb).Name)
            {
                case "ThumbBetWorkMod":
                    Delta_WorkAndModulelist();
                    break;
                case "ThumbBetWorkOutput":
                    Delta_WorkAndOutputConcole();
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// 分割线拖拽改变工作区与模块库的尺寸大小
        /// </summary>
        private void Delta_WorkAndModulelist()
        {
            // 获取鼠标在主窗口的位置
            Point currentPoint = Mouse.GetPosition(this.m_MainArea);
            // Width is measured from the right edge. With ActualWidth 800, mouse X 650 gives 150;
            // X -30 becomes 0, giving 800; X 795 gives 5, which the floor below raises to 20.
            if (currentPoint.X < 0)
            {
                currentPoint.X = 0;
            }
            double width = this.m_MainArea.ActualWidth - currentPoint.X;
            if (width < 0)
            {
                width = 0;
            }
            else if (width > this.m_MainArea.ActualWidth)
            {
                width = this.m_MainArea.ActualWidth;
            }
            // The floor of 20 is applied after the upper clamp, so it holds even when ActualWidth
            // itself is under 20.
            if (width < 20)
                width = 20;
        }

        // 分割线拖拽改变工作区的尺寸大小
        private void Delta_WorkAndOutputConcole()
        {
            // 获取鼠标在主窗口的位置
            Point currentPoint = Mouse.GetPosition(this.m_MainArea);
            // Height follows mouse Y, capped 40 below the area's height and floored at 11. With
            // ActualHeight 600, Y 580 gives 560 and Y 5 gives 11.
            if (currentPoint.Y < 0)
            {
                currentPoint.Y = 0;
            }
            double height = currentPoint.Y;
            if (height < 0)
            {
                height = 0;
            }
            else if (height > this.m_MainArea.ActualHeight - 40)
            {
                height = this.m_MainArea.ActualHeight - 40;
            }
            // The floor comes last, so an area shorter than 51 still yields 11 rather than the
            // smaller cap.
            if (height < 11)
                height = 11;
        }
        #endregion

        // 调整缩略图位置
        public void Adjustment_Thumbnail()
        {
        }

        private void M_Thumbnail_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            Adjustment_Thumbnail();
        }
    }
}

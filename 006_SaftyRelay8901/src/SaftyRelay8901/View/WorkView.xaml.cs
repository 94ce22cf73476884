/*
 * Hosts the work panel: the SecondBase canvas lists the module collection inside the FirstBase
 * viewport. A right-button drag or the plain wheel pans the panel by changing its Canvas position,
 * and Ctrl plus the wheel zooms it through the sfr scale and tlt translate transforms. Mouse and
 * key events are passed on to the shared CCanvasEngine, which owns the suggest and select
 * rectangles drawn here. Pan moves add up in View_originOffsetX/Y so zooming can take them back
 * out of the cursor point, and most view changes end by redrawing the thumbnail frame. Each lock
 * switch puts a new CanvasLockMask into m_LockMask.
 */
using SaftyRelay8901.Database;
using SaftyRelay8901.WorkviewOperation;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows.Shapes;
using System.Diagnostics;

namespace SaftyRelay8901.View
{
    /// <summary>
    /// WorkView.xaml 的交互逻辑
    /// </summary>
    public partial class WorkView : UserControl
    {
        #region field
        //CanvasEngine
        private CCanvasEngine m_cCanvasEngine;

        //Rectangle (ICollection<Shape>)

        public System.Windows.Shapes.Rectangle m_RectangleSuggest = new System.Windows.Shapes.Rectangle();
        /// <summary>
        /// The constructor replaces both rectangles with the engine's own instances, so whatever
        /// the engine sets on them is what this view draws.
        /// </summary>
        public System.Windows.Shapes.Rectangle m_RectangleSelect = new System.Windows.Shapes.Rectangle();

        //Line
        public ObservableCollection<Line> m_lines = new ObservableCollection<Line>();

        //All Rectangle
        private ObservableCollection<System.Windows.Shapes.Rectangle> m_rectangles = new ObservableCollection<System.Windows.Shapes.Rectangle>();

        //IsMouseRightBtnDown
        private bool View_isMouseRightBtnDown = false;
        //LastMousePt
        private Point View_lastMousePt;

        //LastCenterPoint
        private Point lastCenterPoint;

        //RelativePoint
        private double View_originOffsetX;
        /// <summary>
        /// Running total of how far panning and recentering have moved SecondBase. Zooming
        /// subtracts it from the cursor point and ViewDefault resets it to zero.
        /// </summary>
        private double View_originOffsetY;

        //Count2MaxPanel
        private List<double> heightList = new List<double>();

        //ThumbNail
        public MyThumbNail m_ThumbNail;

        #region ElementSetting
        //model switch
        private CModuleBase lastModule = new CModuleBase();
        /// <summary>
        /// Scale recorded at the last SetCenterByConsole move; comparing it with the current scale
        /// tells whether a zoom happened since then.
        /// </summary>
        private double lastScale = 1;
        #endregion
        #endregion
        public WorkView(CCanvasEngine cCanvasEngine)
        {
            InitializeComponent();
            m_cCanvasEngine = cCanvasEngine;
            View.ItemsSource = m_cCanvasEngine.m_cModuleCollection.m_listModule;
            // These assignments must come before ElementInit adds the rectangles to the canvas;
            // otherwise the placeholder rectangles made with the fields would be shown instead of
            // the engine's.
            m_RectangleSelect = m_cCanvasEngine.m_RectangleSelect;
            m_RectangleSuggest = m_cCanvasEngine.m_RectangleSuggest;

            ElementInit();
        }

        #region Event

        #region View_Event
        public bool m_View_isMouseRightBtnDown
        {
            get
            {
                return View_isMouseRightBtnDown;
            }
            set
            {
                View_isMouseRightBtnDown = value;
                // While panning, SecondBase is cached as a bitmap rendered at three times its
                // size, so a move redraws the cached image instead of every module. Setting the
                // cache to null brings back live rendering when the pan ends.
                if (value == true)
                {
                    SecondBase.CacheMode = new BitmapCache { EnableClearType = false, RenderAtScale = 3, SnapsToDevicePixels = false };
                }
                else
                {
                    SecondBase.CacheMode = null;
                }
            }
        }

        private void Base_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.m_ThumbNail.VisualRectRender();

            m_View_isMouseRightBtnDown = true;
            Mouse.OverrideCursor = Cursors.ScrollAll;
        }

        private void FirstBase_MouseLeave(object sender, MouseEventArgs e)
        {
            if (m_View_isMouseRightBtnDown)
            {
                OnMouseLeave_WorkView();
            }
        }

        private void FirstBase_MouseEnter(object sender, MouseEventArgs e)
        {
            // Coming back in with the right button still held restarts the pan that
            // FirstBase_MouseLeave ended.
            if (Mouse.RightButton == MouseButtonState.Pressed)
            {
                Mouse.OverrideCursor = Cursors.ScrollAll;
                m_View_isMouseRightBtnDown = true;
            }
        }

        private void Base_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.m_ThumbNail.VisualRectRender();

            //Cancel MoveState
            Mouse.OverrideCursor = null;
            m_View_isMouseRightBtnDown = false;
        }

        private void FirstBase_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove_WorkView(e);
        }

        private void Base_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SecondBase.Focus();

            //View Handle Shape
            m_cCanvasEngine.OnMouseLeftButtonDown_Workview();
        }

        private void Base_MouseEnter(object sender, MouseEventArgs e)
        {
            //E method
            m_cCanvasEngine.OnMouseEnter_Workview();
        }

        private void Base_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (HandlerInfo.IsLining)
            {
                // While HandlerInfo.IsLining is set, the button-up is raised again on the element
                // directly under the cursor, so that element receives it before the engine handles
                // the release.
                Mouse.DirectlyOver.RaiseEvent(e);
            }

            //View Handle Shape
            m_cCanvasEngine.OnMouseLeftButtonUp_Workview();

            // Marked handled after the engine has run, so the release goes no further up the tree.
            e.Handled = true;
        }

        private void SecondBase_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_cCanvasEngine.OnPreviewMouseLeftButtonDown_Workview();
        }

        private void Base_MouseLeave(object sender, MouseEventArgs e)
        {
            //LMouseBtnDown means draging
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                m_cCanvasEngine.OnMouseLeave_Workview();
            }
        }

        private void Base_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            OnMouseWheel_WorkView(e);
        }

        private void Base_KeyDown(object sender, KeyEventArgs e)
        {
            m_cCanvasEngine.OnKeyDown_Workview(e.Key);
            this.m_ThumbNail.VisualRectRender();
        }

        private void SecondBase_Loaded(object sender, RoutedEventArgs e)
        {
            // The size comes from the saved settings, which LockMaskSwitchNone can change.
            // ElementSetting has to run after this because it sizes the border and guide lines
            // from SecondBase.Width and Height.
            SecondBase.Width = Properties.Settings.Default.workPanelWidth;
            SecondBase.Height = Properties.Settings.Default.workPanelHeight;

            ElementSetting();
        }
        #endregion

        #region Thumbnail_Event
        private void Thumbnail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            OnMouseDown_Thumbnail();
        }

        private void Thumbnail_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.m_ThumbNail.VisualRectRender();
        }
        #endregion
        #endregion

        #region Method

        #region View
        public void OnMouseLeave_WorkView()
        {
            this.m_ThumbNail.VisualRectRender();

            Mouse.OverrideCursor = null;
            m_View_isMouseRightBtnDown = false;
        }

        public void OnMouseDown_Thumbnail()
        {
            Point p = Mouse.GetPosition(this.m_ThumbNail);
            // Each ratio is how many times the click offset fits into the thumbnail size, so
            // dividing the panel size by it gives the panel point at the same relative place. A
            // click at 0 gives an infinite ratio and so panel coordinate 0.
            double ratioX = this.m_ThumbNail.ActualWidth / p.X;
            double ratioY = this.m_ThumbNail.ActualHeight / p.Y;

            Point lefttop = SecondBase.TranslatePoint(new Point(SecondBase.ActualWidth / ratioX, SecondBase.ActualHeight / ratioY), FirstBase);
            // The shift brings that point to half of the panel's own width and height in viewport
            // coordinates. Example: a thumbnail 200 wide clicked at 50 gives ratio 4 and panel x
            // 250 of 1000; if that point sits at viewport x 400, deltaX is 500 - 400 = 100, moving
            // the panel 100 right.
            double deltaX = -lefttop.X + SecondBase.ActualWidth / 2;
            double deltaY = -lefttop.Y + SecondBase.ActualHeight / 2;
            double a = Canvas.GetLeft(SecondBase);
            Canvas.SetLeft(SecondBase, a + deltaX);
            View_originOffsetX += deltaX;

            double b = Canvas.GetTop(SecondBase);
            Canvas.SetTop(SecondBase, b + deltaY);
            View_originOffsetY += deltaY;

            // Stores the clicked point's viewport position as measured before the move.
            lastCenterPoint.X = lefttop.X;
            lastCenterPoint.Y = lefttop.Y;
        }

        public void OnMouseUp_Thumbnail()
        {
            this.m_ThumbNail.VisualRectRender();
        }

        private void OnMouseWheel_WorkView(MouseWheelEventArgs e)
        {
            // With Ctrl held, a positive delta zooms in and any other delta zooms out, both about
            // the cursor. Without Ctrl the wheel only scrolls sideways.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (e.Delta > 0)
                {
                    m_ZoomIn(Mouse.GetPosition(FirstBase));
                }
                else
                {
                    m_ZoomOut(Mouse.GetPosition(FirstBase));
                }
            }
            else
            {
                Point position = SecondBase.TranslatePoint(new Point(0, 0), FirstBase);
                Point position1 = SecondBase.TranslatePoint(new Point(SecondBase.ActualWidth, SecondBase.ActualHeight), FirstBase);
                // Each notch moves the panel 20 units, and only while the edge moving toward the
                // viewport centre has not passed it. Scrolling down shifts left while the right
                // edge is still right of centre; scrolling up shifts right while the left edge is
                // still left of centre. lastCenterPoint moves the opposite way.
                if (e.Delta < 0 && position1.X > FirstBase.ActualWidth * 0.5)
                {
                    double nowPos = Canvas.GetLeft(SecondBase);

                    Canvas.SetLeft(SecondBase, nowPos - 20);
                    View_originOffsetX -= 20;
                    lastCenterPoint.X += 20;
                }
                else if (e.Delta > 0 && position.X < FirstBase.ActualWidth * 0.5)
                {
                    double nowPos = Canvas.GetLeft(SecondBase);

                    Canvas.SetLeft(SecondBase, nowPos + 20);
                    View_originOffsetX += 20;
                    lastCenterPoint.X -= 20;
                }
                this.m_ThumbNail.VisualRectRender();
            }
        }

        private void OnMouseMove_WorkView(MouseEventArgs e)
        {
            Point position2 = Mouse.GetPosition(FirstBase);
            if (m_View_isMouseRightBtnDown)
            {
                Point position1 = SecondBase.TranslatePoint(new Point(0, 0), FirstBase);
                Point position = SecondBase.TranslatePoint(new Point(SecondBase.ActualWidth, SecondBase.ActualHeight), FirstBase);
                // On each axis the panel follows the mouse only if the trailing edge has not
                // crossed the viewport centre. Example: the mouse going from x 100 to 130 moves
                // the panel 30 right, adds 30 to the offset and takes 30 from lastCenterPoint.X.
                if ((position2.X > View_lastMousePt.X && position1.X < FirstBase.ActualWidth * 0.5) || (position2.X < View_lastMousePt.X && position.X > FirstBase.ActualWidth * 0.5))
                {
                    double XMove = position2.X - View_lastMousePt.X;
                    double a = Canvas.GetLeft(SecondBase);

                    Canvas.SetLeft(SecondBase, a + XMove);
                    View_originOffsetX += XMove;
                    lastCenterPoint.X = lastCenterPoint.X - XMove;
                }
                if ((position2.Y > View_lastMousePt.Y && position1.Y < FirstBase.ActualHeight * 0.5) || (position2.Y < View_lastMousePt.Y && position.Y > FirstBase.ActualHeight * 0.5))
                {
                    double YMove = position2.Y - View_lastMousePt.Y;
                    double a = Canvas.GetTop(SecondBase);

                    Canvas.SetTop(SecondBase, a + YMove);
                    View_originOffsetY += YMove;
                    lastCenterPoint.Y = lastCenterPoint.Y - YMove;
                }

                View_lastMousePt = position2;
                e.Handled = true;
            }
            else
            {
                // The point is tracked even when not panning, so the first move of a new pan is
                // measured from the latest pointer position.
                View_lastMousePt = position2;
            }

            this.m_ThumbNail.VisualRectRender();
        }

        public void ZoomIn()
        {
            // The public zoom commands use the control's bottom-right corner as the zoom point.
            m_ZoomIn(new Point(this.ActualWidth, this.ActualHeight));
        }

        public void ZoomOut()
        {
            m_ZoomOut(new Point(this.ActualWidth, this.ActualHeight));
        }
        #endregion

        #region ElementSetting
        private void ElementInit()
        {
            //F element
            System.Windows.Shapes.Rectangle pp = new System.Windows.Shapes.Rectangle()
            {
                Stroke = System.Windows.Media.Brushes.LightGray,
                StrokeThickness = 1
            };
            // The order of adding fixes the m_rectangles indices: border, then suggest, then
            // select.
            SecondBase.Children.Add(pp);
            m_rectangles.Add(pp);

            SecondBase.Children.Add(m_RectangleSuggest);
            m_rectangles.Add(m_RectangleSuggest);
            SecondBase.Children.Add(m_RectangleSelect);
            m_rectangles.Add(m_RectangleSelect);

            //New Line
            LineInit();

            //new ThumbNail
            m_ThumbNail = new MyThumbNail(this);
            m_ThumbNail.m_OnMouseLeftButtonDown += Thumbnail_MouseDown;
            m_ThumbNail.m_OnMouseLeftButtonUp += Thumbnail_MouseLeftButtonUp;

            // Binds the text block's text to the collection's m_StrNumFBs property.
            m_StrNumFBs.SetBinding(TextBlock.TextProperty, new Binding("m_StrNumFBs") { Source = m_cCanvasEngine.m_cModuleCollection });
        }

        private void LineInit()
        {
            // Two dashed light blue lines; ElementSetting makes the first the left guide and the
            // second the right guide.
            Line line = new Line
            {
                StrokeDashArray = new DoubleCollection() { 5, 10 },
                Stroke = Brushes.LightBlue,
                StrokeThickness = 1,
            };
            SecondBase.Children.Add(line);
            m_lines.Add(line);

            Line lines = new Line
            {
                Stroke = Brushes.LightBlue,
                StrokeThickness = 1,
                StrokeDashArray = new DoubleCollection() { 5, 10 }
            };
            SecondBase.Children.Add(lines);
            m_lines.Add(lines);
        }

        private void ElementSetting()
        {
            m_rectangles[0].Width = SecondBase.Width;
            m_rectangles[0].Height = SecondBase.Height;
            Canvas.SetLeft(m_rectangles[0], 0);
            Canvas.SetTop(m_rectangles[0], 0);

            //left line
            m_lines[0].X1 = 0;
            m_lines[0].Y1 = 0;
            m_lines[0].X2 = 0;
            m_lines[0].Y2 = SecondBase.Height;
            // The left guide sits at one fifth of the width, the right one at 6·W·5/42 + W/6.
            // Example: with width 1260 the left line is at 252 and the right at 900 + 210 = 1110.
            // Both run the full height from the top.
            Canvas.SetLeft(m_lines[0], SecondBase.Width / 5);
            Canvas.SetTop(m_lines[0], 0);

            //right line
            m_lines[1].X1 = 0;
            m_lines[1].Y1 = 0;
            m_lines[1].X2 = 0;
            m_lines[1].Y2 = SecondBase.Height;
            Canvas.SetLeft(m_lines[1], 6 * SecondBase.Width * 5 / 42 + SecondBase.Width / 6);
            Canvas.SetTop(m_lines[1], 0);

            // The centre point starts at the middle of the panel.
            lastCenterPoint = new Point(SecondBase.Width / 2, SecondBase.Height / 2);
        }

        public void ViewDefault()
        {
            View_originOffsetX = 0d;
            View_originOffsetY = 0d;
            sfr.ScaleX = 1d;
            sfr.ScaleY = 1d;
            tlt.X = 0d;
            tlt.Y = 0d;
            sfr.CenterX = 0d;
            sfr.CenterY = 0d;
            // Set below the reset scale of 1, so right after a reset the next SetCenterByConsole
            // call sees a changed scale and does not return early.
            lastScale = 0.9;
            Canvas.SetLeft(SecondBase, 0d);
            Canvas.SetTop(SecondBase, 0d);
            lastCenterPoint = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            this.m_ThumbNail.VisualRectRender();
            m_cCanvasEngine.m_ZoomRate = this.sfr.ScaleX;
        }

        public void SetCenterByConsole(CModuleBase cMod)
        {
            // Nothing moves when this module is already the last one centred and the scale is
            // unchanged.
            if (lastCenterPoint.X == cMod.Left && lastCenterPoint.Y == cMod.Top && lastScale == this.sfr.ScaleX)
            {
                return;
            }
            else
            {
                // The default shift is lastCenterPoint minus the module position, but a move only
                // happens when the module's top-left lies outside FirstBase. If the scale has
                // changed, the shift becomes whatever brings that corner to the middle of this
                // control: a corner at (-100, 50) in an 800 by 600 control gives 500 and 250. A
                // visible module leaves the view and the stored values alone.
                Point positioncheck = cMod.TranslatePoint(new Point(0, 0), FirstBase);
                double PositionjudgeX = lastCenterPoint.X - cMod.Left; //try to move module to center 
                double PositionjudgeY = lastCenterPoint.Y - cMod.Top;
                if (positioncheck.Y < 0 || positioncheck.X < 0 || positioncheck.X > FirstBase.ActualWidth || positioncheck.Y > FirstBase.ActualHeight)
                {
                    //Zoom In mode
                    if (this.sfr.ScaleX > lastScale)
                    {
                        PositionjudgeX = (-(positioncheck.X) + (this.ActualWidth / 2));
                        PositionjudgeY = (-(positioncheck.Y) + (this.ActualHeight / 2));
                    }
                    //Zoom out mode
                    else if (this.sfr.ScaleX < lastScale)
                    {
                        PositionjudgeX = (-(positioncheck.X) + (this.ActualWidth / 2));
                        PositionjudgeY = (-(positioncheck.Y) + (this.ActualHeight / 2));
                    }

                    double a = Canvas.GetLeft(SecondBase);//getnowpos
                    Canvas.SetLeft(SecondBase, a + PositionjudgeX);
                    View_originOffsetX += PositionjudgeX;

                    double b = Canvas.GetTop(SecondBase);//getnowpos
                    Canvas.SetTop(SecondBase, b + PositionjudgeY);
                    View_originOffsetY += PositionjudgeY;

                    //next time action prepared
                    lastModule = cMod;
                    lastCenterPoint.X = cMod.Left;
                    lastCenterPoint.Y = cMod.Top;
                    lastScale = this.sfr.ScaleX;
                }
            }
            this.m_ThumbNail.VisualRectRender();
        }
        #endregion

        #region View
        private void m_ZoomIn(Point mousePos)
        {
            //ScaleX 5
            if (this.sfr.ScaleX < 5)
            {
                // Taking away the accumulated pan offset undoes the Canvas moves, so the cursor
                // can be mapped through the render transform alone.
                mousePos.X = mousePos.X - View_originOffsetX;
                mousePos.Y = mousePos.Y - View_originOffsetY;

                Point P = new Point(sfr.CenterX, sfr.CenterY);
                Point P2 = sfr.Transform(P);
                // P1 is the untransformed panel point under the cursor and becomes the new scale
                // centre. The translation P3 - P2 - P1 + P keeps that point under the cursor; a
                // scale maps its own centre to itself, so P2 equals P and this reduces to P3 - P1.
                Point P1 = SecondBase.RenderTransform.Inverse.Transform(mousePos);
                Point P3 = mousePos;
                double x = P3.X - P2.X - P1.X + P.X;
                double y = P3.Y - P2.Y - P1.Y + P.Y;
                tlt.X = x;
                tlt.Y = y;
                sfr.CenterX = P1.X;
                sfr.CenterY = P1.Y;

                sfr.ScaleX = sfr.ScaleX * 1.1;
                sfr.ScaleY = sfr.ScaleY * 1.1;
                this.m_cCanvasEngine.m_ZoomRate = this.sfr.ScaleX;
            }

            this.m_ThumbNail.VisualRectRender();
        }

        private void m_ZoomOut(Point mousePos)
        {
            // Zooming out stops once the scaled panel is no wider than 60% of the viewport.
            // Example: a 1000-wide panel in a 1200 viewport still shrinks from 0.729 to about
            // 0.656, and further steps are skipped.
            if ((SecondBase.ActualWidth * sfr.ScaleX) > FirstBase.ActualWidth * 0.6)
            {
                mousePos.X = mousePos.X - View_originOffsetX;
                mousePos.Y = mousePos.Y - View_originOffsetY;

                Point P = new Point(sfr.CenterX, sfr.CenterY);
                Point P2 = sfr.Transform(P);
                Point P1 = SecondBase.RenderTransform.Inverse.Transform(mousePos);
                Point P3 = mousePos;
                double x = P3.X - P2.X - P1.X + P.X;
                double y = P3.Y - P2.Y - P1.Y + P.Y;
                tlt.X = x;
                tlt.Y = y;
                sfr.CenterX = P1.X;
                sfr.CenterY = P1.Y;

                sfr.ScaleX = sfr.ScaleX * 0.9;
                sfr.ScaleY = sfr.ScaleY * 0.9;
                this.m_cCanvasEngine.m_ZoomRate = this.sfr.ScaleX;
            }
            this.m_ThumbNail.VisualRectRender();
        }
        #endregion

        #region LockMask
        //Switch
        public void LockMaskSwitchNone()
        {
            // Each input or output port needs 120 units of height and 753 is the minimum. Example:
            // 8 inputs and 3 outputs give max(753, 960, 360) = 960, making this control 1460 high.
            double nowCountIp = 0;
            double nowCountOp = 0;
            //set lockmask
            foreach (CModuleBase cMod in m_cCanvasEngine.m_cModuleCollection.m_listModule)
            {
                if (cMod is CModuleInputPort)
                {
                    nowCountIp += 120;
                }
                else if (cMod is CModuleOutputPort)
                {
                    nowCountOp += 120;
                }
            }
            heightList.Add(753);
            heightList.Add(nowCountIp);
            heightList.Add(nowCountOp);
            SecondBase.Height = heightList.Max();
            this.Height = heightList.Max() + 500;

            // The saved height is what the lock masks use for their full rectangle and what
            // SecondBase_Loaded applies to the panel.
            Properties.Settings.Default.workPanelHeight = heightList.Max();
            Properties.Settings.Default.Save();

            // A new mask on each switch starts with an empty geometry, so LockNone here leaves the
            // panel uncovered.
            CanvasLockMask canvaslockmask = new CanvasLockMask();
            canvaslockmask.LockNone();
            m_LockMask.Content = canvaslockmask;
        }

        public void LockMaskSwitchSensor()
        {
            // A fresh mask means the connected ports are cut from a single full-panel rectangle
            // instead of from an earlier clip.
            CanvasLockMask canvaslockmask = new CanvasLockMask();
            canvaslockmask.LockSensorOnly(m_cCanvasEngine.m_cModuleCollection);
            m_LockMask.Content = canvaslockmask;
        }

        public void LockMaskSwitchFull()
        {
            CanvasLockMask canvaslockmask = new CanvasLockMask();
            canvaslockmask.LockFull();
            m_LockMask.Content = canvaslockmask;
        }
        #endregion

        #endregion
    }
}

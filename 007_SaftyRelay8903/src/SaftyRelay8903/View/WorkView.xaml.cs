/*
 * Hosts the zoomable, pannable canvas of modules. FirstBase is the visible viewport and SecondBase
 * the canvas inside it; SecondBase is moved through Canvas.Left/Top for panning and scaled through
 * sfr, with the offset tlt, for zooming. Right-drag, the mouse wheel, thumbnail clicks and
 * thumbnail-frame drags all pan by shifting SecondBase while adding the same amount to
 * View_originOffsetX/Y, which keeps those values in step. Left-button and key events go to the
 * shared CCanvasEngine, which also supplies the module list and the selection rectangles. After
 * most view changes MyThumbNail.VisualRectRender redraws the thumbnail frame, and the lock-mask
 * methods swap in a fresh CanvasLockMask.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using SaftyRelay8903.WorkviewOperation;
using SaftyRelay8903.Database;
using SaftyRelay8903.Properties;
 

namespace SaftyRelay8903.View
{
    /// <summary>
    /// WorkView.xaml 的交互逻辑
    /// </summary>
    public partial class WorkView : UserControl
    {
        private List<double> heightList =new List<double>();
        /// <summary>
        /// Scale recorded when SetCenterByConsole last moved the view; it is compared with
        /// sfr.ScaleX to detect a zoom change since then.
        /// </summary>
        private double lastScale = 1;
        public System.Windows.Shapes.Rectangle m_RectangleSuggest = new System.Windows.Shapes.Rectangle();
        public System.Windows.Shapes.Rectangle m_RectangleSelect = new System.Windows.Shapes.Rectangle();
       
        private CCanvasEngine m_cCanvasEngine;
        public ObservableCollection<System.Windows.Shapes.Line> m_lines = new ObservableCollection<System.Windows.Shapes.Line>();
        /// <summary>
        /// Holds the frame, the suggest rectangle and the select rectangle in that order;
        /// ElementSetting relies on the frame being at index 0.
        /// </summary>
        private ObservableCollection<Rectangle> m_rectangles = new ObservableCollection<Rectangle>();
        private CModuleBase lastModule = new CModuleBase();
        private bool View_isMouseRightBtnDown;
        private Point View_lastMousePt;
        /// <summary>
        /// Point tracked against panning: in the drag and wheel paths, a pan that moves SecondBase
        /// by +d moves this point by -d. SetCenterByConsole compares it with a module's Left/Top.
        /// </summary>
        private Point lastCenterPoint;
        /// <summary>
        /// Accumulated Canvas.Left shift of SecondBase; every pan adds the same amount here and to
        /// Canvas.Left, so zooming can subtract it to turn a viewport point into a canvas point.
        /// </summary>
        private double View_originOffsetX;
        private double View_originOffsetY;

        public bool m_View_isMouseRightBtnDown
        {
            get { return View_isMouseRightBtnDown; }
            // While panning, SecondBase is drawn from a bitmap cache rendered at three times its
            // size, so it can be moved without re-rendering its content. Releasing the button
            // clears the cache so normal rendering resumes.
            set
            {
                View_isMouseRightBtnDown = value;
                if (value)
                {
                    SecondBase.CacheMode = new BitmapCache()
                    {
                        EnableClearType = false,
                        RenderAtScale = 3.0,
                        SnapsToDevicePixels = false
                    };
                }
                else
                {
                    SecondBase.CacheMode = null;
                }
            }
        }

        public MyThumbNail m_ThumbNail;
        public WorkView(CCanvasEngine cCanvasEngine)
        {
            InitializeComponent();
            m_cCanvasEngine = cCanvasEngine;
            View.ItemsSource = m_cCanvasEngine.m_cModuleCollection.m_listModule;
            // The view uses the engine's own rectangle instances, so selection feedback the engine
            // sets on them shows on this canvas once ElementInit adds them.
            m_RectangleSelect = m_cCanvasEngine.m_RectangleSelect;
            m_RectangleSuggest = m_cCanvasEngine.m_RectangleSuggest;
            // Must follow the engine assignment, since ElementInit binds the module count text to
            // the engine's module collection.
            ElementInit();
        }

        void Base_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
            m_ThumbNail.VisualRectRender();
            // Setting the flag also turns on the bitmap cache through the property setter.
            m_View_isMouseRightBtnDown = true;
            Mouse.OverrideCursor = Cursors.ScrollAll;
        }

        private void FirstBase_MouseLeave(object sender, MouseEventArgs e)
        {
            if (m_View_isMouseRightBtnDown)
            {
                // Leaving the viewport ends a right-drag pan, so the cursor and cache are reset
                // even if the button is released outside.
                OnMouseLeave_WorkView();
            }
        }

        void Base_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
            m_ThumbNail.VisualRectRender();
            Mouse.OverrideCursor = null;
            m_View_isMouseRightBtnDown = false;
        }

        void FirstBase_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove_WorkView(e);
        }

        void FirstBase_MouseEnter(object sender, MouseEventArgs e)
        {
            // Re-entering with the right button still held resumes panning, since the pan flag was
            // cleared on leave.
            if (Mouse.RightButton == MouseButtonState.Pressed)
            {
                Mouse.OverrideCursor = Cursors.ScrollAll;
                m_View_isMouseRightBtnDown = true;
            }
        }

        void Base_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            // Gives the canvas keyboard focus before the engine handles the press.
            SecondBase.Focus(); //获得焦点
            m_cCanvasEngine.OnMouseLeftButtonDown_Workview();
        }

        void Base_MouseEnter(object sender, MouseEventArgs e)
        {
            m_cCanvasEngine.OnMouseEnter_Workview();
        }

        void Base_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
            if (HandlerInfo.IsLining)
            {
                // While HandlerInfo.IsLining is set, the same event args are raised again on the
                // element directly under the pointer, before the engine's own handling.
                Mouse.DirectlyOver.RaiseEvent(e);
            }

            m_cCanvasEngine.OnMouseLeftButtonUp_Workview();
            // Marking it handled stops the release from routing further once both steps have run.
            e.Handled = true;
        }

        private void SecondBase_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_cCanvasEngine.OnPreviewMouseLeftButtonDown_Workview();
        }

        void Base_MouseLeave(object sender, MouseEventArgs e)
        {
            // Only a leave with the left button held is reported to the engine; plain hover leaves
            // are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                m_cCanvasEngine.OnMouseLeave_Workview();
            }
        }

        void Base_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            OnMouseWheel_WorkView(e);
        }

        private void Base_KeyDown(object sender, KeyEventArgs e)
        {
            m_cCanvasEngine.OnKeyDown_Workview(e.Key);
            m_ThumbNail.VisualRectRender();
        }

        private void SecondBase_Loaded(object sender, RoutedEventArgs e)
        {
            // The canvas is 1.4 times wider and 1.1 times taller than the configured work panel;
            // for example, 1000 by 600 becomes 1400 by 660. CanvasLockMask.LockFull uses the same
            // size.
            SecondBase.Width = Settings.Default.workPanelWidth * 1.4;
            SecondBase.Height = Settings.Default.workPanelHeight * 1.1;
            // Runs after sizing because ElementSetting reads SecondBase.Width and Height.
            ElementSetting();
        }

        private void Thumbnail_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marked handled first so the press stops routing further.
            e.Handled = true;
            OnMouseDown_Thumbnail();
        }

        private void Thumbnail_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_ThumbNail.VisualRectRender();
        }

        public void OnMouseLeave_WorkView()
        {
            m_ThumbNail.VisualRectRender();
            Mouse.OverrideCursor = null;
            m_View_isMouseRightBtnDown = false;
        }

        /// <summary>
        /// 小地图鼠标按下时手动定位中心点
        /// </summary>
        public void OnMouseDown_Thumbnail()
        {
            Point p2 = Mouse.GetPosition(m_ThumbNail);
            // Ratio of thumbnail size to click position; dividing the canvas size by it maps the
            // click to the matching canvas point. For example, a 200-wide thumbnail clicked at
            // x=50 gives 4, and on a 1400-wide canvas that maps to x=350.
            var scaleX = (m_ThumbNail.ActualWidth) / p2.X;
            var scaleY = (m_ThumbNail.ActualHeight) / p2.Y;
            // The canvas point is converted into viewport coordinates, which include the current
            // pan and zoom.
            Point point = SecondBase.TranslatePoint(new Point(SecondBase.ActualWidth / scaleX, SecondBase.ActualHeight / scaleY), FirstBase);
            // This shift moves the chosen point to half the canvas's width and height in viewport
            // coordinates; it is applied to Canvas.Left/Top and to the origin offsets together.
            double newX = -point.X + SecondBase.ActualWidth / 2;
            double newY = -point.Y + SecondBase.ActualHeight / 2;
            double left = Canvas.GetLeft(SecondBase);
            Canvas.SetLeft(SecondBase, left + newX);
            View_originOffsetX = View_originOffsetX + newX;
            double top = Canvas.GetTop(SecondBase);
            Canvas.SetTop(SecondBase, top + newY);
            View_originOffsetY = View_originOffsetY + newY;
            // Here the centre is set to the translated point rather than moved by the shift.
            lastCenterPoint.X = point.X;
            lastCenterPoint.Y = point.Y;
        }

        public void OnMouseUp_Thumbnail()
        {
            m_ThumbNail.VisualRectRender();
        }

        private void OnMouseWheel_WorkView(MouseWheelEventArgs e)
        {
            //放大缩小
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
            //上下左右移动
            else
            {
                // Canvas corners in viewport coordinates, used to stop scrolling once an edge
                // would cross the viewport's middle.
                Point screenLeftMostPt = SecondBase.TranslatePoint(new Point(0, 0), FirstBase);
                Point screenRightBottomtPt = SecondBase.TranslatePoint(new Point(SecondBase.ActualWidth, SecondBase.ActualHeight), FirstBase);
                //向下滚动滚轮 Up <<<<<
                if (e.Delta < 0 && screenRightBottomtPt.X > FirstBase.ActualWidth * 0.5)
                {
                    var currentX = System.Windows.Controls.Canvas.GetLeft(SecondBase);
                    System.Windows.Controls.Canvas.SetLeft(SecondBase, currentX - 20);
                    View_originOffsetX = View_originOffsetX - 20;
                    lastCenterPoint.X = lastCenterPoint.X + 20;
                }
                //向上滚动滚轮 Down >>>>
                else if (e.Delta > 0 && screenLeftMostPt.X < FirstBase.ActualWidth * 0.5)
                {
                    var currentX = Canvas.GetLeft(SecondBase);
                    Canvas.SetLeft(SecondBase, currentX + 20);
                    View_originOffsetX = View_originOffsetX + 20;
                    lastCenterPoint.X = lastCenterPoint.X - 20;
                }
                m_ThumbNail.VisualRectRender();
            }
        }

        private void OnMouseMove_WorkView(MouseEventArgs e)
        {
            Point curMousePt = Mouse.GetPosition(FirstBase);
            //手动控制
            if (this.m_View_isMouseRightBtnDown)
            {
                Point screenLeftMostPt = SecondBase.TranslatePoint(new Point(0, 0), FirstBase);
                Point screenRightBottomtPt = SecondBase.TranslatePoint(new Point(SecondBase.ActualWidth, SecondBase.ActualHeight), FirstBase);
                //水平拖动
                if ((curMousePt.X > View_lastMousePt.X && screenLeftMostPt.X < FirstBase.ActualWidth * 0.5) || (curMousePt.X < View_lastMousePt.X && screenRightBottomtPt.X > FirstBase.ActualWidth * 0.5))
                {
                    // The canvas follows the pointer by the exact pixel delta since the last move
                    // event.
                    var movement = curMousePt.X - View_lastMousePt.X;
                    var currentX = Canvas.GetLeft(SecondBase);
                    Canvas.SetLeft(SecondBase, currentX + movement);
                    View_originOffsetX = View_originOffsetX + movement;
                    lastCenterPoint.X = lastCenterPoint.X - movement;
                }
                //垂直拖动
                if ((curMousePt.Y > View_lastMousePt.Y && screenLeftMostPt.Y < FirstBase.ActualHeight * 0.5) || (curMousePt.Y < View_lastMousePt.Y && screenRightBottomtPt.Y > FirstBase.ActualHeight * 0.5))
                {
                    var movement = curMousePt.Y - View_lastMousePt.Y;
                    var currentY = Canvas.GetTop(SecondBase);
                    Canvas.SetTop(SecondBase, currentY + movement);
                    View_originOffsetY = View_originOffsetY + movement;
                    lastCenterPoint.Y = lastCenterPoint.Y - movement;
                }
                View_lastMousePt = curMousePt;
				// Marked handled so a panning move stops routing further.
				e.Handled = true;
            }
            else
            {
                // Tracking the pointer even when not panning makes the first pan move measure its
                // delta from the latest position.
                View_lastMousePt = curMousePt;
            }
            m_ThumbNail.VisualRectRender();
        }

        public void ZoomIn()
        {
            // The public zoom methods anchor on this control's bottom-right corner (ActualWidth,
            // ActualHeight) instead of on the pointer.
            m_ZoomIn(new Point(this.ActualWidth, this.ActualHeight));
        }

        public void ZoomOut()
        {
            m_ZoomOut(new Point(this.ActualWidth, this.ActualHeight));
        }

        private void ElementInit()
        {
            System.Windows.Shapes.Rectangle frame = new System.Windows.Shapes.Rectangle
            {
                Stroke = Brushes.LightGray,
                StrokeThickness = 1
            };
            // The light-grey frame is added first so it lands at index 0 of m_rectangles;
            // ElementSetting sizes it once the canvas is loaded.
            SecondBase.Children.Add(frame);
            m_rectangles.Add(frame);

            SecondBase.Children.Add(m_RectangleSuggest);
            m_rectangles.Add(m_RectangleSuggest);

            SecondBase.Children.Add(m_RectangleSelect);
            m_rectangles.Add(m_RectangleSelect);

            m_ThumbNail = new MyThumbNail(this);
            // Dragging the thumbnail's frame pans the canvas; the drag's start and end toggle the
            // bitmap cache, as right-drag panning does.
            m_ThumbNail.m_ZoomThumb.DragDelta += M_ZoomThumb_DragDelta;
            m_ThumbNail.m_ZoomThumb.DragStarted += M_ZoomThumb_DragStarted;
            m_ThumbNail.m_ZoomThumb.DragCompleted += M_ZoomThumb_DragCompleted;

            m_StrNumFBs.SetBinding(TextBlock.TextProperty, new Binding("m_StrNumFBs") { Source = m_cCanvasEngine.m_cModuleCollection });
        }
        #region 缩略图相关
        private void M_ZoomThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            SecondBase.CacheMode = null;
        }

        private void M_ZoomThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
           

            SecondBase.CacheMode = new BitmapCache()
            {
                EnableClearType = false,
                RenderAtScale = 3.0,
                SnapsToDevicePixels = false
            };
        }

        private void M_ZoomThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            double _scale;
            double _xOffset;
            double _yOffset;
            InvalidateScale(out _scale, out _xOffset, out _yOffset);

            // The frame moves only when it would stay inside the thumbnail canvas; otherwise that
            // axis is ignored for this delta.
            if (Canvas.GetLeft(m_ThumbNail.m_ZoomThumb) + e.HorizontalChange >= 0 && Canvas.GetLeft(m_ThumbNail.m_ZoomThumb) + e.HorizontalChange + m_ThumbNail.m_ZoomThumb.ActualWidth <= m_ThumbNail.m_ZoomCanvas.ActualWidth)
            {
                // Thumbnail pixels are divided by the fit scale to get canvas pixels, and the
                // canvas moves the opposite way. For example, with scale 0.1, a 5-pixel drag to
                // the right shifts SecondBase 50 pixels left.
                Canvas.SetLeft(SecondBase, Canvas.GetLeft(SecondBase) - (e.HorizontalChange / (_scale)));
                View_originOffsetX = View_originOffsetX - (e.HorizontalChange / (_scale));
                lastCenterPoint.X = lastCenterPoint.X + (e.HorizontalChange / (_scale));
                Canvas.SetLeft(m_ThumbNail.m_ZoomThumb, Canvas.GetLeft(m_ThumbNail.m_ZoomThumb) + e.HorizontalChange);
            }
            if (Canvas.GetTop(m_ThumbNail.m_ZoomThumb) + e.VerticalChange >= 0 && Canvas.GetTop(m_ThumbNail.m_ZoomThumb) + e.VerticalChange + m_ThumbNail.m_ZoomThumb.ActualHeight <= m_ThumbNail.m_ZoomCanvas.ActualHeight)
            {
                Canvas.SetTop(SecondBase, Canvas.GetTop(SecondBase) - (e.VerticalChange / (_scale)));
                View_originOffsetY = View_originOffsetY - (e.VerticalChange / (_scale));
                lastCenterPoint.Y = lastCenterPoint.Y + (e.VerticalChange / (_scale));
                Canvas.SetTop(m_ThumbNail.m_ZoomThumb, Canvas.GetTop(m_ThumbNail.m_ZoomThumb) + e.VerticalChange);
            }
        }

        /// <summary>
        /// Fits the scaled canvas into the thumbnail canvas while keeping its aspect ratio. For
        /// example, a 1400 by 660 canvas at scale 1 in a 200 by 100 thumbnail gives ratios of about
        /// 0.143 and 0.152, so scale is 0.143, xOffset is 0 and yOffset is about 2.9, which centres
        /// it vertically.
        /// </summary>
        private void InvalidateScale(out double scale, out double xOffset, out double yOffset)
        {
            double area_width = (SecondBase.ActualWidth * sfr.ScaleX);//赋予缩放值
            double area_height = (SecondBase.ActualHeight * sfr.ScaleY);
            double canvas_width = m_ThumbNail.m_ZoomCanvas.ActualWidth;
            double canvas_height = m_ThumbNail.m_ZoomCanvas.ActualHeight;
            double xScale = canvas_width / area_width;
            double yScale = canvas_height / area_height;
            scale = xScale < yScale ? xScale : yScale;
            xOffset = (canvas_width - scale * area_width) / 2;
            yOffset = (canvas_height - scale * area_height) / 2;
        }
        #endregion

        private void ElementSetting()
        {
            // Stretches the frame over the whole canvas from its origin.
            m_rectangles[0].Width = SecondBase.Width;
            m_rectangles[0].Height = SecondBase.Height;
            Canvas.SetLeft(m_rectangles[0], 0);
            Canvas.SetTop(m_rectangles[0], 0);

			//将原始方式作为坐标系调整的起始offset
			lastCenterPoint = new Point(SecondBase.Width / 2, SecondBase.Height / 2);
        }

        public void ViewDefault()
        {
            View_originOffsetX = 0;
            View_originOffsetY = 0;
            sfr.ScaleX = 1;
            sfr.ScaleY = 1;
            tlt.X = 0;
            tlt.Y = 0;
            sfr.CenterX = 0;
            sfr.CenterY = 0;
            // lastScale is set to 0.9 rather than the new scale of 1, so the next
            // SetCenterByConsole sees a scale change.
            this.lastScale = 0.9;
            Canvas.SetLeft(SecondBase, 0);
            Canvas.SetTop(SecondBase, 0);
            // The centre is reset to the middle of this control, not of the canvas as in
            // ElementSetting.
            lastCenterPoint = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            m_ThumbNail.VisualRectRender();
            m_cCanvasEngine.m_ZoomRate = sfr.ScaleX;
        }

        public void SetCenterByConsole(CModuleBase cMod)
        {
            // Skips the work when the module is already the recorded centre and the zoom has not
            // changed since.
            if (lastCenterPoint.X == cMod.Left && lastCenterPoint.Y == cMod.Top && lastScale == sfr.ScaleX)
                return;

            // Module's top-left corner in viewport coordinates; the view moves only if this corner
            // lies outside the viewport.
            Point view_origin = cMod.TranslatePoint(new Point(0, 0), FirstBase);
            // Default shift is the distance from the recorded centre to the module corner, used
            // when the zoom is unchanged.
            double dx = lastCenterPoint.X - cMod.Left;
            double dy = lastCenterPoint.Y - cMod.Top;

            if (view_origin.Y < 0 || view_origin.X < 0 || view_origin.X > FirstBase.ActualWidth || view_origin.Y > FirstBase.ActualHeight)
            {
                // When the zoom has changed in either direction, the shift instead brings the
                // module corner to the middle of this control.
                if (sfr.ScaleX > lastScale)
                {
                    dx = -view_origin.X + ActualWidth / 2;
                    dy = -view_origin.Y + ActualHeight / 2;
                }
                else if (sfr.ScaleX < lastScale)
                {
                    dx = -view_origin.X + ActualWidth / 2;
                    dy = -view_origin.Y + ActualHeight / 2;
                }
                //X
                var currentX = Canvas.GetLeft(SecondBase);
                Canvas.SetLeft(SecondBase, currentX + dx);
                // Canvas.Left and the origin offset move together, keeping the offset valid for
                // the zoom methods.
                View_originOffsetX = View_originOffsetX + dx;
                //Y
                var currentY = Canvas.GetTop(SecondBase);
                Canvas.SetTop(SecondBase, currentY + dy);
                View_originOffsetY = View_originOffsetY + dy;

                // Records the module, its corner and the current scale, so a repeated call for the
                // same module returns early.
                lastModule = cMod;
                lastCenterPoint.X = cMod.Left;
                lastCenterPoint.Y = cMod.Top;
                lastScale = sfr.ScaleX;
            }
            m_ThumbNail.VisualRectRender();
        }

        private void m_ZoomIn(Point mousePos)
        {
            // Zooming in stops once the scale reaches 5, and each step multiplies it by 1.1.
            // Starting from 1, the seventeenth step ends at about 5.05, slightly past the cap.
            if (sfr.ScaleX < 5){
                // Removing the accumulated pan turns a viewport point into the canvas's own
                // coordinates before its render transform.
                mousePos.X = mousePos.X - View_originOffsetX;
                mousePos.Y = mousePos.Y - View_originOffsetY;
                Point connPos = new Point(sfr.CenterX, sfr.CenterY);
                // A scale leaves its own centre fixed, so this equals connPos, and newXOffset
                // reduces to the pointer position minus its untransformed position.
                Point scaleConnPos = sfr.Transform(connPos);//缩放后的连接点坐标
                //求出鼠标在没有平移之前的坐标
                Point mouseOriginPos = SecondBase.RenderTransform.Inverse.Transform(mousePos);
                Point mouseZoomedPos = mousePos;//缩放之后鼠标坐标
                //求偏移量
                double newXOffset = (mouseZoomedPos.X - scaleConnPos.X) - mouseOriginPos.X + connPos.X;
                double newYOffset = (mouseZoomedPos.Y - scaleConnPos.Y) - mouseOriginPos.Y + connPos.Y;
                tlt.X = newXOffset;
                tlt.Y = newYOffset;

                // Moving the scale centre to the content point under the pointer makes the next
                // scaling grow around that point.
                sfr.CenterX = mouseOriginPos.X;
                sfr.CenterY = mouseOriginPos.Y;
                sfr.ScaleX = sfr.ScaleX * 1.1;
                sfr.ScaleY = sfr.ScaleY * 1.1;
                m_cCanvasEngine.m_ZoomRate = sfr.ScaleX;
            }
            m_ThumbNail.VisualRectRender();
        }

        private void m_ZoomOut(Point mousePos)
        {
            // Zooming out continues only while the scaled canvas is wider than 60% of the
            // viewport. For example, a 1400-wide canvas in a 1000-wide viewport stops once 1400
            // times the scale is at most 600, near scale 0.43.
            if (SecondBase.ActualWidth * sfr.ScaleX > FirstBase.ActualWidth * 0.6)
            {
                mousePos.X = mousePos.X - View_originOffsetX;
                mousePos.Y = mousePos.Y - View_originOffsetY;
                Point connPos = new Point(sfr.CenterX, sfr.CenterY);
                Point scaleConnPos = sfr.Transform(connPos);//缩放后的连接点坐标
                //求出鼠标在没有平移之前的坐标
                Point mouseOriginPos = SecondBase.RenderTransform.Inverse.Transform(mousePos);
                Point mouseZoomedPos = mousePos;//缩放之后鼠标坐标
                //求偏移量
                double newXOffset = (mouseZoomedPos.X - scaleConnPos.X) - mouseOriginPos.X + connPos.X;
                double newYOffset = (mouseZoomedPos.Y - scaleConnPos.Y) - mouseOriginPos.Y + connPos.Y;
                tlt.X = newXOffset;
                tlt.Y = newYOffset;

                sfr.CenterX = mouseOriginPos.X;
                sfr.CenterY = mouseOriginPos.Y;
                // The factor 0.9 is not the inverse of 1.1, so one step in and one step out leaves
                // the scale at 0.99.
                sfr.ScaleX = sfr.ScaleX * 0.9;
                sfr.ScaleY = sfr.ScaleY * 0.9;
                m_cCanvasEngine.m_ZoomRate = sfr.ScaleX;
            }
            m_ThumbNail.VisualRectRender();
        }

        /// <summary>
        /// 设置Mask为不阻断全图交互
        /// </summary>
        public void LockMaskSwitchNone()
        {
            // A new mask each time starts from an empty geometry, so the lock modes do not build
            // on one another; LockNone leaves it empty.
            CanvasLockMask maskControl = new CanvasLockMask();
            maskControl.LockNone();
            m_LockMask.Content = maskControl;
        }

        /// <summary>
        /// 设置Mask为阻断除逻辑盘外交互
        /// </summary>
        public void LockMaskSwitchSensor()
        {
            CanvasLockMask maskControl = new CanvasLockMask();
            // The holes reflect the modules and pin connections as they are at the time of this
            // call.
            maskControl.LockSensorOnly(m_cCanvasEngine.m_cModuleCollection);
            m_LockMask.Content = maskControl;
        }

        /// <summary>
        /// 设置Mask为阻断全部全图交互
        /// </summary>
        public void LockMaskSwitchFull()
        {
            CanvasLockMask maskControl = new CanvasLockMask();
            maskControl.LockFull();
            m_LockMask.Content = maskControl;
        }
    }
}

/*
 * Paints a scaled picture of the work panel as the background of a small canvas and frames in it
 * the part the work view shows. Left button presses and releases on the map are passed on through
 * this control's own events, for its owner to act on.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SaftyRelay8901.View
{
    /// <summary>
    /// The map of the work panel: a picture of the whole panel with the visible part framed; a click
    /// centres the work view there
    /// </summary>
    public partial class MyThumbNail : UserControl
    {
        private Canvas firstBase;
        private Canvas secondBase;

        public event MouseButtonEventHandler m_OnMouseLeftButtonDown;

        public event MouseButtonEventHandler m_OnMouseLeftButtonUp;

        public MyThumbNail(WorkView workView)
        {
            InitializeComponent();
            firstBase = workView.FirstBase;
            secondBase = workView.SecondBase;
            // A VisualBrush draws the live second base, stretched to fill, so the map follows
            // changes on the panel without copying it.
            m_ZoomCanvas.Background = new VisualBrush() { Visual = secondBase, Stretch = Stretch.Fill };
        }

        private void M_Map_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_OnMouseLeftButtonDown?.Invoke(this, e);
        }

        private void M_Map_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_OnMouseLeftButtonUp?.Invoke(this, e);
        }

        /// <summary>
        /// Frames the part of the work panel the work view shows
        /// </summary>
        public void VisualRectRender()
        {
            // A zero size means layout has not run yet, and dividing by it below would give
            // infinite or undefined sizes.
            if (secondBase.ActualWidth == 0 || secondBase.ActualHeight == 0)
            {
                return;
            }
            // The first base's corners are mapped into the second base's coordinates, then scaled
            // by map size over panel size. For example, a 700-wide visible part of a 1400-wide
            // panel on a 200-wide map gives a frame 700 × 200 / 1400 = 100 wide.
            Point firstPoint = firstBase.TranslatePoint(new Point(0, 0), secondBase);
            Point secondPoint = firstBase.TranslatePoint(new Point(firstBase.ActualWidth, firstBase.ActualHeight), secondBase);
            Rect firstRect = new Rect(firstPoint, secondPoint);
            m_ZoomThumb.Width = firstRect.Width * m_ZoomCanvas.ActualWidth / secondBase.ActualWidth;
            m_ZoomThumb.Height = firstRect.Height * m_ZoomCanvas.ActualHeight / secondBase.ActualHeight;
            Canvas.SetLeft(m_ZoomThumb, firstRect.X * m_ZoomCanvas.ActualWidth / secondBase.ActualWidth);
            Canvas.SetTop(m_ZoomThumb, firstRect.Y * m_ZoomCanvas.ActualHeight / secondBase.ActualHeight);
        }
    }
}

/*
 * Shows a scaled live copy of a workspace canvas and places a thumb over the part that is
 * currently visible. The constructor takes both canvases from the WorkView, and Init paints the
 * zoom canvas with a VisualBrush of secondBase. VisualRectRender maps firstBase's bounds into
 * secondBase coordinates and scales them to the zoom canvas size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace SaftyRelay8903.View
{
    /// <summary>
    /// MyThumbNail.xaml 的交互逻辑
    /// </summary>
    public partial class MyThumbNail : UserControl
    {
        //first size
        private Canvas firstBase;
        //second size
        private Canvas secondBase;
        public MyThumbNail(WorkView workView)
        {
            InitializeComponent();
            firstBase = workView.FirstBase;
            secondBase = workView.SecondBase;
            Init();
        }

        private void Init()
        {
            // Stretch.Fill scales the copy to the zoom canvas in both directions independently, so
            // the aspect ratio is not kept.
            VisualBrush vb = new VisualBrush()
            {
                Visual = secondBase,
                Stretch = Stretch.Fill,
            };
            m_ZoomCanvas.Background = vb;
        }

        public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

        public event MouseButtonEventHandler m_OnMouseLeftButtonUp;
        public event MouseButtonEventHandler m_OnMouseLeftButtonDown;

        private void M_Map_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void M_Map_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Scales by zoom size over secondBase size. With secondBase 2000×1000, a 200×100 zoom
        /// canvas and firstBase spanning (500,250)–(1300,650), the thumb becomes 80×40 at (50,25).
        /// A zero-size secondBase divides by zero, giving infinite or NaN double values.
        /// </summary>
        public void VisualRectRender()
        {
            Point firstPoint = firstBase.TranslatePoint(new Point(0, 0), secondBase);
            Point secondPoint = firstBase.TranslatePoint(new Point(firstBase.ActualWidth, firstBase.ActualHeight), secondBase);
            Rect firstRect = new Rect(firstPoint, secondPoint);

            Rect secondRect = new Rect(new Point(0, 0), new Point(secondBase.ActualWidth, secondBase.ActualHeight));
            m_ZoomThumb.Width = (firstRect.Width * m_ZoomCanvas.ActualWidth) / secondRect.Width;
            m_ZoomThumb.Height = (firstRect.Height * m_ZoomCanvas.ActualHeight) / secondRect.Height;
            double X = (firstPoint.X * m_ZoomCanvas.ActualWidth) / secondRect.Width;
            double Y = (firstPoint.Y * m_ZoomCanvas.ActualHeight) / secondRect.Height;

            Canvas.SetLeft(m_ZoomThumb, X);
            Canvas.SetTop(m_ZoomThumb, Y);
        }
    }
}

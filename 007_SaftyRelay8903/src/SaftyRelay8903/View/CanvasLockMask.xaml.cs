/*
 * Provides an overlay whose Clip geometry decides which part of the work area it covers. Where it
 * is drawn, it swallows keyboard and mouse events through the handlers below, which mark them
 * handled. Each Lock method merges rectangles into the shared m_FullGridGeometry and then assigns
 * it as the clip, so calling them more than once on one instance accumulates shapes. WorkView
 * creates a new instance for every switch, and a new instance starts from an empty geometry.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SaftyRelay8903.Database;
using SaftyRelay8903.Properties;

namespace SaftyRelay8903.View
{
    /// <summary>
    /// CanvasLockMask.xaml 的交互逻辑
    /// </summary>
    public partial class CanvasLockMask : UserControl
    {
        /// <summary>
        /// Starts empty; with an empty clip the mask draws nothing and lets input through.
        /// </summary>
        private PathGeometry m_FullGridGeometry = new PathGeometry();

        public CanvasLockMask()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 显示为不阻断全图交互
        /// </summary>
        public void LockNone()
        {
            m_Mask.Clip = m_FullGridGeometry;
        }

        /// <summary>
        /// 显示为阻断全部全图交互
        /// </summary>
        public void LockFull()
        {
            // Uses the same 1.4 by 1.1 multiples of the work panel size that WorkView uses for its
            // canvas, so the mask covers the whole canvas; for example, a 1000 by 600 panel gives
            // a 1400 by 660 rectangle.
            RectangleGeometry rectangleGeometry_full = new RectangleGeometry()
            {
                Rect = new Rect(0, 0, Settings.Default.workPanelWidth * 1.4, Settings.Default.workPanelHeight * 1.1)
            };
            m_FullGridGeometry = Geometry.Combine(m_FullGridGeometry, rectangleGeometry_full, GeometryCombineMode.Union, null);
            m_Mask.Clip = m_FullGridGeometry;
        }
        /// <summary>
        /// 显示为只阻断逻辑盘外全图交互
        /// </summary>
        public void LockSensorOnly(CModCollection cModCollection)
        {
            // 添加工作区
            RectangleGeometry rectangleGeometry_full = new RectangleGeometry()
            {
                Rect = new Rect(0, 0, Settings.Default.workPanelWidth, Settings.Default.workPanelHeight)
            };
            m_FullGridGeometry = Geometry.Combine(m_FullGridGeometry, rectangleGeometry_full, GeometryCombineMode.Union, null);
            // 逻辑盘的矩形添加到RectangleGeometry里
            foreach (var cMod in cModCollection.m_listModule)
            {
                // Only sensor modules with at least one input pin whose IsNetConnected is true are
                // cut out; all other modules stay covered.
                if (cMod is CModuleBase_Sensor)
                {
                    bool isNetConnected = false;
                    foreach (var cInPin in cMod.m_ListInput)
                    {
                        if (cInPin.IsNetConnected)
                        {
                            isNetConnected = true;
                            break;
                        }
                    }
                    if (isNetConnected)
                    {
                        // Exclude removes the module's rectangle from the covered area, leaving a
                        // hole through which that module still receives input.
                        m_FullGridGeometry = Geometry.Combine(m_FullGridGeometry, new RectangleGeometry()
                        {
                            Rect = cMod.GetRect()
                        }, GeometryCombineMode.Exclude, null);
                    }
                }
            }
            m_Mask.Clip = m_FullGridGeometry;
        }

        private void M_Mask_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking the event handled stops it from routing further up the element tree.
            e.Handled = true;
        }

        private void M_Mask_MouseEnter(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        private void M_Mask_MouseLeave(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        private void M_Mask_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void M_Mask_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}

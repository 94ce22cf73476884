/*
 * Builds an overlay that blocks input to the work panel by setting a clip geometry on the m_Mask
 * element. An empty clip covers nothing, a rectangle the size of the panel covers all of it, and
 * the sensor mode covers the panel except connected input ports. Each lock method builds
 * m_FullGridGeometry and then assigns it to m_Mask.Clip. The mask's handlers mark key and mouse
 * events handled, so those events stop at the mask.
 */
using SaftyRelay8901.Database;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SaftyRelay8901.View
{
    /// <summary>
    /// CanvasLockMask.xaml 的交互逻辑
    /// </summary>
    public partial class CanvasLockMask : UserControl
    {

        #region field
        //Rectangle 
        private PathGeometry m_FullGridGeometry = new PathGeometry();
        #endregion

        public CanvasLockMask()
        {
            InitializeComponent();
        }

        #region Method

        #region LockMode
        //unlock all pin
        public void LockNone()
        {
            //unlock all put no new CRectangle
            m_Mask.Clip = m_FullGridGeometry;
        }

        //lock whole pin
        public void LockFull()
        {
            // The rectangle runs from the origin to the saved panel width and height, so after the
            // union the clip covers the whole panel.
            RectangleGeometry rectangleGeometry = new RectangleGeometry
            {
                Rect = new Rect(0, 0, Properties.Settings.Default.workPanelWidth, Properties.Settings.Default.workPanelHeight)
            };
            this.m_FullGridGeometry = PathGeometry.Combine(this.m_FullGridGeometry, rectangleGeometry, GeometryCombineMode.Union, null);

            m_Mask.Clip = m_FullGridGeometry;
        }
        #endregion

        #region ElementSetting
        public void LockSensorOnly(CModCollection cModCollection)
        {
            RectangleGeometry rectangleGeometry = new RectangleGeometry
            {
                Rect = new Rect(0, 0, Properties.Settings.Default.workPanelWidth, Properties.Settings.Default.workPanelHeight)
            };
            this.m_FullGridGeometry = PathGeometry.Combine(this.m_FullGridGeometry, rectangleGeometry, GeometryCombineMode.Union, null);

            //Find and exclude IP rectangles
            foreach (CModuleBase cMod in cModCollection.m_listModule)
            {
                // Only input-port modules are looked at. A port is cut out of the mask once any of
                // its output pins has a net connected, which leaves that area open to the mouse.
                if (cMod is CModuleInputPort)
                {
                    //Judge if is connected
                    bool isConnected = false;
                    foreach (CModuleBase.CSubOutPin cSub in cMod.m_ListOutput)
                    {
                        if (cSub.IsNetConnected)
                        {
                            isConnected = true;
                            // The first connected pin settles the question, so the scan stops
                            // there.
                            break;
                        }
                    }
                    if (isConnected)
                        this.m_FullGridGeometry = PathGeometry.Combine(this.m_FullGridGeometry, cMod.rectangleGeometry, GeometryCombineMode.Exclude, null);

                }
            }

            m_Mask.Clip = m_FullGridGeometry;
        }
        #endregion

        #region Event
        /// <summary>
        /// Each mask handler marks its routed event handled so it goes no further through the
        /// controls beneath the mask.
        /// </summary>
        private void M_Mask_KeyDown(object sender, KeyEventArgs e)
        {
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
        #endregion
        #endregion
    }
}

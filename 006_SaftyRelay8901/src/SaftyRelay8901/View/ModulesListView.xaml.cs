/*
 * Toolbox panel that lists sensor, function block and other modules from the canvas engine's
 * module collection. It passes its mouse events on to that engine: each Grid mouse handler
 * forwards to the matching toolbox method. It can also lay a lock mask over the list.
 */
#region Using Derectives
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SaftyRelay8901.WorkviewOperation;
#endregion
namespace SaftyRelay8901.View
{
    /// <summary>
    /// Interaction logic for ModulesListView.xaml
    /// </summary>
    public partial class ModulesListView : UserControl
    {
        private CCanvasEngine m_cCanvasEngine;

        public ModulesListView(CCanvasEngine cCanvasEngine)
        {
            InitializeComponent();
            this.SensorListbox.ItemsSource = cCanvasEngine.m_cModuleCollection.m_SensorsModel;
            this.FBListbox.ItemsSource = cCanvasEngine.m_cModuleCollection.m_FBsModel;
            this.OtherListbox.ItemsSource = cCanvasEngine.m_cModuleCollection.m_OtherModel;
            m_cCanvasEngine = cCanvasEngine;
        }

        /// <summary>
        /// Leaving is reported only while the left button is held; a plain hover out of the panel
        /// is ignored.
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                m_cCanvasEngine.OnMouseLeave_Toolbox();
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            m_cCanvasEngine.OnMouseEnter_Toolbox();
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            m_cCanvasEngine.OnMouseMove_Toolbox();
            // Marking the move handled stops it from bubbling on to parent elements; the button-up
            // handler below does the same.
            e.Handled = true;
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            m_cCanvasEngine.OnMouseLeftButtonUp_Toolbox();
            e.Handled = true;
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_cCanvasEngine.OnPreviewMouseLeftButtonDown_Toolbox();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_cCanvasEngine.OnMouseLeftButtonDown_Toolbox();
        }


        #region Show Lock Mask
        /// <summary>
        /// 完成遮罩
        /// </summary>
        public void LockMaskSwitchFull()
        {
            // Each call builds a fresh mask and replaces whatever mask was shown before, so the
            // two switch methods can be called in any order.
            var mask = new CanvasLockMask();
            mask.LockFull();
            m_LockMask.Content = mask;
        }
        /// <summary>
        /// 清除遮罩
        /// </summary>
        public void LockMaskSwitchNone()
        {
            var mask = new CanvasLockMask();
            mask.LockNone();
            m_LockMask.Content = mask;
        }
        #endregion
    }
}

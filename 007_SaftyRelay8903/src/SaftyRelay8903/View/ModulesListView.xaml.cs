/*
 * A toolbox panel that lists sensors, function blocks, other items and executors from the canvas
 * engine's module collection. It passes its mouse activity on to that engine. It keeps no state of
 * its own beyond the engine reference, and each mouse handler calls one matching engine method.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace SaftyRelay8903.View
{
	public partial class ModulesListView : UserControl
    {
        private SaftyRelay8903.WorkviewOperation.CCanvasEngine m_cCanvasEngine;

        public ModulesListView(SaftyRelay8903.WorkviewOperation.CCanvasEngine cCanvasEngine)
		{
			// Required to initialize variables
			InitializeComponent();
            this.SensorListbox.ItemsSource = cCanvasEngine.m_cModuleCollection.m_SensorsModel;
            this.FBListbox.ItemsSource = cCanvasEngine.m_cModuleCollection.m_FBsModel;
            this.OtherListbox.ItemsSource = cCanvasEngine.m_cModuleCollection.m_OtherModel;
            this.ExecutorsListbox.ItemsSource = cCanvasEngine.m_cModuleCollection.m_ExecutorsModel;
            this.m_cCanvasEngine = cCanvasEngine;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the panel is reported only while the left button is held down.
            if (e.LeftButton==MouseButtonState.Pressed)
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
            // Marked handled so the move stops at this panel instead of bubbling to its parents;
            // the button-up handler below does the same.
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

        /// <summary>
        /// Each call builds a new mask and replaces the previous one in m_LockMask;
        /// LockMaskSwitchNone does the same with the unlocked state.
        /// </summary>
        public void LockMaskSwitchFull()
        {
            var Mask = new CanvasLockMask();
            Mask.LockFull();
            this.m_LockMask.Content = Mask;
        }
        public void LockMaskSwitchNone()
        {
            var Mask = new CanvasLockMask();
            Mask.LockNone();
            this.m_LockMask.Content = Mask;
        }
	}
}

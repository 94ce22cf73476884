/*
 * Mouse handlers for a module on the canvas. Only mouse-down has any behaviour; the enter, leave,
 * double-click and up handlers are empty.
 */
using System.Windows.Input;

namespace SaftyRelay8901.Database
{
    public partial class CModuleBase
    {
        /// <summary>
        /// A left press selects the module. Then the first input pin with a selected net, or
        /// failing that the first output pin, is marked PreConnected. The module needs at least one
        /// output pin whenever no input is selected.
        /// </summary>
        public void BaseMouseDown(object sender,MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.IsSelected = true;
            }
            foreach (var cInput in m_ListInput)
            {
                if (cInput.IsNetSelected)
                {
                    cInput.PreConnected = true;
                    return;
                }
            }
            if (m_ListOutput[0].IsNetSelected)
            {
                m_ListOutput[0].PreConnected = true;
                return;
            }
        }
        public void BaseMouseEnter(object sender, MouseEventArgs e)
        {
        }
        public void BaseMouseLeave(object sender, MouseEventArgs e)
        {
        }
        public void BaseMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }
        public void BaseMouseUp(object sender, MouseButtonEventArgs e)
        {

        }
    }
}

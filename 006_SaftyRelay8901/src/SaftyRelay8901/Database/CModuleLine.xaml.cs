/*
 * Pressing the left mouse button on the wire marks it as selected through IsSelected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SaftyRelay8901.Database
{
    public partial class CModuleLine
    {
        private void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsSelected = true;
        }
    }
}

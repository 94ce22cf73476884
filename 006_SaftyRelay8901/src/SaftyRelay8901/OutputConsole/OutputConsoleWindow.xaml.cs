/*
 * Shows the console lines in a list bound to the console's own collection. A double-click on a
 * line that names a module raises an event with that line's index, and lines without a module are
 * ignored.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace SaftyRelay8901.OutputConsole
{
    /// <summary>
    /// Shows the build console; a double-click on a line about a module hands its index on
    /// </summary>
    public partial class OutputConsoleWindow : UserControl
    {
        private COutputConsole m_cOutputConsole;

        public delegate void EventAfter_Handler(int index);

        public event EventAfter_Handler EventAfter_DoubleClick;

        public OutputConsoleWindow(COutputConsole cOutputConsole)
        {
            InitializeComponent();
            m_cOutputConsole = cOutputConsole;
            // Binding to the ObservableCollection itself makes added or cleared lines appear
            // without refreshing the list.
            ConsoleList.ItemsSource = cOutputConsole.m_listConsole;
        }

        private void ConsoleList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int index = ConsoleList.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected. The same index is then used on
            // m_listConsole, so this relies on the list showing the collection in its own order.
            if (index < 0 || m_cOutputConsole.m_listConsole[index].m_cMod == null || EventAfter_DoubleClick == null)
            {
                return;
            }
            EventAfter_DoubleClick(index);
        }
    }
}

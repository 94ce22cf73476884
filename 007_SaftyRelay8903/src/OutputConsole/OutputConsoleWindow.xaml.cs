/*
 * Binds a list to the console's collection and raises an event with the line index when a line
 * tied to a module is double-clicked.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace SaftyRelay8903.OutputConsole
{
    /// <summary>
    /// 输出控制台窗口: 显示 COutputConsole 的信息, 双击关联模块的信息时通知外界
    /// </summary>
    public partial class OutputConsoleWindow : UserControl
    {
        public delegate void EventAfter_DoubleClick_Handler(int index);

        /// <summary>
        /// 双击一条关联了模块的信息后触发, 参数为该信息的序号
        /// </summary>
        public event EventAfter_DoubleClick_Handler EventAfter_DoubleClick;

        private COutputConsole m_cOutputConsole;

        public OutputConsoleWindow(COutputConsole cOutputConsole)
        {
            InitializeComponent();
            m_cOutputConsole = cOutputConsole;
            // The list is bound to the collection itself, so list positions equal collection
            // indexes, which the double-click handler relies on.
            m_ListConsole.ItemsSource = cOutputConsole.m_listConsole;
        }

        private void ListConsole_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int index = m_ListConsole.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected. Lines without a module are ignored
            // because the handler selects and centers on that line's module.
            if (index < 0 || m_cOutputConsole.m_listConsole[index].m_cMod == null)
            {
                return;
            }
            EventAfter_DoubleClick?.Invoke(index);
        }
    }
}

/*
 * Launcher window whose title comes from the config and whose content area first shows the update
 * prompt. It handles dragging and minimising, and its close button behaves differently while an
 * update runs.
 */
using AutoUpdate.UpdateOperations;
using AutoUpdate.Views;
using System.Windows;
using System.Windows.Input;

namespace AutoUpdate
{
    /// <summary>
    /// 启动器主窗口：View 中先显示是否更新，点更新后换成更新进度
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.Title = UpdateFlow.cConfigData.title;
            this.View.Content = new AskForUpdate();
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Min_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 更新中先取消更新，恢复旧文件后窗口关闭
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (Global.processView != null && UpdateFlow.Updatestatus == UpdateStatus.Updating)
            {
                // While Updatestatus is Updating, this click only disposes the progress view and
                // returns, leaving the window open.
                Global.processView.Dispose();
                return;
            }
            this.Close();
        }
    }
}

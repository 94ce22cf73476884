/*
 * Makes the program folder the current directory before the main window opens, so relative paths
 * resolve there however the program was started.
 */
using System;
using System.IO;
using System.Windows;

namespace SafConfig
{
    /// <summary>
    /// 主程序: 在程序目录下运行 (配置文件按相对路径读取), 打开主窗口.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            new MainWindow().Show();
        }
    }
}

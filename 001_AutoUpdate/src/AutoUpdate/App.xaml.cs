/*
 * Starts the launcher by reading the config beside the executable and asking the server for newer
 * versions. If there are any, it opens the update window. If not, it starts the configured program
 * and exits.
 */
using AutoUpdate.UpdateOperations;
using System;
using System.IO;
using System.Windows;

namespace AutoUpdate
{
    /// <summary>
    /// 启动器：检查新版本，有则询问是否更新，否则启动程序
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (UpdateFlow.CheckUpdate(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UpdateFlow.ConfigFileName)))
            {
                Global.MainWindow[0] = new MainWindow();
                Global.MainWindow[0].Show();
                return;
            }
            try
            {
                // A failed launch is ignored, so the launcher still shuts down.
                UpdateFlow.updateTool.StartExe(UpdateFlow.cConfigData.bootstrap);
            }
            catch (Exception)
            {
            }
            this.Shutdown();
        }
    }
}

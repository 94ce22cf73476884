using AutoUpdate.Views;

namespace AutoUpdate
{
    /// <summary>
    /// 视图共用的窗口与视图
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// 启动器主窗口（[0]）
        /// </summary>
        public static MainWindow[] MainWindow = new MainWindow[1];
        /// <summary>
        /// 正在显示的更新进度视图
        /// </summary>
        public static ProcessView processView;
    }
}

namespace SaftyRelay8903.Calibration
{
    /// <summary>
    /// 标定步骤的提示框: 交给 LocalTool 的 ShowMessageTool (WPF 的 MessageBox).
    /// CCommCalibrateApp.cs 以 using 别名把 ShowMessageTool 指向本类, 标定方法本身不引用 WPF 类型
    /// </summary>
    public static class CCalibrateMessage
    {
        /// <summary>
        /// 在界面线程显示提示
        /// </summary>
        public static void Show(string messageBoxText)
        {
            // The text is passed through unchanged.
            LocalTool.Tools.ShowMessageTool.Show(messageBoxText);
        }
    }
}

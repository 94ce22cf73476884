namespace SaftyRelay8903.CommUart
{
    /// <summary>
    /// 串口、协议与上下载类的提示文字: 在程序资源 (WPF 的 Application.Current) 中查找.
    /// 这些类的文件以 using 别名把 Application 指向本类, 查找放在本类自己的方法里,
    /// 通讯方法本身不引用 WPF 类型, 只有取提示文字时才用到 WPF
    /// </summary>
    public class CAppResource
    {
        /// <summary>
        /// 程序的资源
        /// </summary>
        public static CAppResource Current { get; } = new CAppResource();

        /// <summary>
        /// 查找资源, 没有时抛出异常 (同 Application.FindResource)
        /// </summary>
        public object FindResource(object resourceKey)
        {
            return System.Windows.Application.Current.FindResource(resourceKey);
        }

        /// <summary>
        /// 查找资源, 没有时返回 null (同 Application.TryFindResource)
        /// </summary>
        public object TryFindResource(object resourceKey)
        {
            return System.Windows.Application.Current.TryFindResource(resourceKey);
        }
    }
}

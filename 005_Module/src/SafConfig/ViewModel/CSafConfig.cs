using SafConfig.UserManage;
using SafConfigExInterface.InterfaceProduct;

namespace SafConfig.ViewModel
{
    /// <summary>
    /// 主程序的全局对象.
    /// </summary>
    public static class CSafConfig
    {
        /// <summary>
        /// 主窗口.
        /// </summary>
        public static MainWindow[] m_MainWindow = new MainWindow[1];

        /// <summary>
        /// 当前工程的产品.
        /// </summary>
        public static IProduct cProduct;

        /// <summary>
        /// 用户管理.
        /// </summary>
        public static CUserManage cUserManage;
    }
}

using SaftyRelay8903.Database;
using SaftyRelay8903.Product;

namespace SaftyRelay8903.CommUart
{
    /// <summary>
    /// 编译器: 画布模块与配置数据包的相互转换
    /// </summary>
    public interface IComplier
    {
        /// <summary>
        /// 将画布上的模块编译为配置数据包
        /// </summary>
        ICommData_Config ComplieToUart(CModCollection cModuleCollection, CProductBase m_cProduct);

        /// <summary>
        /// 由配置数据包重建画布上的模块, 失败返回 -1
        /// </summary>
        int DeComplieFromUart(ICommData_Config cData, ref CModCollection cModuleCollection);

        /// <summary>
        /// 由配置数据包的基本信息更新产品, 型号不符返回 -1
        /// </summary>
        int DeComplieFromUart(ICommData_Config cData, CProductBase m_cProduct);
    }
}

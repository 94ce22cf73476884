using SaftyRelay8903.Database;
using SaftyRelay8903.OutputConsole;
using SaftyRelay8903.Product;

namespace SaftyRelay8903.Complier
{
    /// <summary>
    /// 编译前检查: 检查画布上的模块, 结果输出到控制台
    /// </summary>
    public interface ICheckBeforeComplie
    {
        /// <summary>
        /// 设置要检查的模块集合、产品和输出控制台
        /// </summary>
        void SetParam(CModCollection cModuleCollection, CProductBase cProduct, COutputConsole cOutputConsole);

        /// <summary>
        /// 执行检查, 没有错误时返回 true
        /// </summary>
        bool StartCheck();
    }
}

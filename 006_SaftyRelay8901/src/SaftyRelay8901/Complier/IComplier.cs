using SaftyRelay8901.CommUart;
using SaftyRelay8901.Database;
using SaftyRelay8901.OutputConsole;
using SaftyRelay8901.Product;

namespace SaftyRelay8901.Complier
{
    /// <summary>
    /// Compiles the modules of a project to the configuration bytes of its product and back
    /// </summary>
    public interface IComplier
    {
        ICommData_Config ComplieToUart(CModCollection cModuleCollection, CProductBase m_cProduct);

        int DeComplieFromUart(ICommData_Config cData, ref CModCollection cModuleCollection);

        int DeComplieFromUart(ICommData_Config cData, CProductBase m_cProduct);
    }

    /// <summary>
    /// Checks a project before it is compiled and writes what it finds to the console
    /// </summary>
    public interface ICheckBeforeComplie
    {
        void SetParam(CModCollection cModuleCollection, CProductBase cProduct, COutputConsole cOutputConsole);

        bool StartCheck();
    }
}

/*
 * Defines an executor module that extends the module base with its own port information object,
 * created empty at construction.
 */
using SaftyRelay8903.Product;
using LocalTool.BaseINotify;
using SaftyRelay8903.View.ModuleView;
using SaftyRelay8903.WorkviewOperation;

namespace SaftyRelay8903.Database
{
    public class CModuleBase_Executor : CModuleBase
    {
        public CModuleBase_Executor()
        {
        }
        public CPortInformation m_cPortInformation = new CPortInformation();
    }
}

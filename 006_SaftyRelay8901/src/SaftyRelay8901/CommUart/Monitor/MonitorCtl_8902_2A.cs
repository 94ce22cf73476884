using SaftyRelay8901.Complier;
using SaftyRelay8901.Product;

namespace SaftyRelay8901.CommUart.Monitor
{
    /// <summary>
    /// The monitor panel of the 8902-2A: the same channels and status as its twin, the 8901-2A's
    /// </summary>
    public class MonitorCtl_8902_2A : MonitorCtl_8901_2A
    {
        public MonitorCtl_8902_2A(CProductBase cProduct, CCommData_MonitorOperate_8901 cData_Operate, CCommData_MonitorStatus_8901 cData_Status)
            : base(cProduct, cData_Operate, cData_Status)
        {
        }
    }
}

/*
 * Gives output-port modules a port-information record, which CheckIfConnected copies into
 * executors.
 */
namespace SaftyRelay8903.Database
{
    public class CModuleBase_OutputPort : CModuleBase
    {
        public CPortInformation m_cPortInformation;
    }
}

namespace SaftyRelay8901.Complier
{
    /// <summary>
    /// The status of the relay's two MCUs while monitored (faults, LEDs, voltages, temperatures): 8903's,
    /// under the name 8901 uses
    /// </summary>
    public class CCommData_MonitorStatus_8901 : SaftyRelay8903.Complier.CCommData_MonitorStatus_8903
    {
    }
}

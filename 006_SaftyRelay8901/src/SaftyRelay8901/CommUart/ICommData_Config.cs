namespace SaftyRelay8901.CommUart
{
    /// <summary>
    /// The configuration bytes of a product, as compiled and as read from the relay
    /// </summary>
    public interface ICommData_Config
    {
    }

    /// <summary>
    /// Downloads and uploads a product's configuration over the serial port (members: the online side)
    /// </summary>
    public interface ICommConfigApp
    {
    }

    /// <summary>
    /// The monitor data a relay reports (members: the online side)
    /// </summary>
    public interface ICommData_MonitorOperate
    {
    }

    /// <summary>
    /// The monitor status a relay reports (members: the online side)
    /// </summary>
    public interface ICommData_MonitorStatus
    {
    }
}

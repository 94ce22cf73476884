namespace SaftyRelay8901.CommUart.CSerialPort
{
    /// <summary>
    /// The relay's serial port (names, settings, open, send and receive): 8903's, under the name 8901 uses
    /// </summary>
    public class CPortApp_Uart : SaftyRelay8903.CommUart.CSerialPort.CPortApp_Uart
    {
    }
}

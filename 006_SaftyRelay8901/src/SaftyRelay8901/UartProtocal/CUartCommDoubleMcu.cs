namespace SaftyRelay8901.UartProtocal
{
    /// <summary>
    /// Reads and writes the relay's two MCUs over the serial port: 8903's, under the name 8901 uses
    /// </summary>
    public class CUartCommDoubleMcu : SaftyRelay8903.UartProtocal.CUartCommDoubleMcu
    {
        /// <summary>
        /// Reads length bytes at address from both MCUs (they must agree), in the form 8901's callers use
        /// </summary>
        public void ReadData(ushort address, byte length, ref byte[] dataRecv)
        {
            base.ReadData(address, length, out dataRecv);
        }
    }
}

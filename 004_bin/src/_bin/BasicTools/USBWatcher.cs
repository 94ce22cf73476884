/*
 * Lists the names of the serial ports currently present, as reported by SerialPort.GetPortNames.
 */
using System.IO.Ports;

namespace LocalTool.Tools
{
    /// <summary>
    /// 串口设备查询
    /// </summary>
    public class USBWatcher
    {
        /// <summary>
        /// 可用的串口名
        /// </summary>
        public static string[] getAvaliableCommPortsName()
        {
            return SerialPort.GetPortNames();
        }
    }
}

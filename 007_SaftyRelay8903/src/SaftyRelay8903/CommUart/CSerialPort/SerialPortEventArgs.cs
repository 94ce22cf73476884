using System;

namespace SaftyRelay8903.CommUart.CSerialPort
{
    /// <summary>
    /// 串口事件的处理函数
    /// </summary>
    public delegate void SerialPortEventHandler(object sender, SerialPortEventArgs e);

    /// <summary>
    /// 串口事件参数: 端口打开结果或收到的字节
    /// </summary>
    public class SerialPortEventArgs : EventArgs
    {
        /// <summary>
        /// 端口是否已打开
        /// </summary>
        public bool isOpend = false;

        /// <summary>
        /// 收到的字节
        /// </summary>
        public byte[] receivedBytes = null;
    }
}

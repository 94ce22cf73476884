/*
 * Thin wrapper over System.IO.Ports.SerialPort that turns opening, closing and incoming data into
 * SerialPortEventHandler events. Open applies string settings and reports whether port.Open
 * succeeded through comOpenEvent instead of a return value, while Close raises comCloseEvent only
 * when closing did not throw. DataReceived reads the buffered bytes under a lock and hands them to
 * comReceiveDataEvent on the port's event thread, so subscribers run there too.
 */
#region main entry
using System;
using System.Windows;
using System.IO.Ports;
using System.Runtime.CompilerServices;

#endregion

namespace SaftyRelay8903.CommUart.CSerialPort
{
    public class CPortModel
    {
        #region 成员

        /// <summary>
        /// A single SerialPort instance is reused across every open and close.
        /// </summary>
        SerialPort port = new SerialPort();//实例化一个新的串口
        private object thisLock = new object();

        //接收到输入数据的触发事件
        public event SerialPortEventHandler comReceiveDataEvent;

        //端口打开时触发的事件
        public event SerialPortEventHandler comOpenEvent;

        //端口关闭时触发的事件
        public event SerialPortEventHandler comCloseEvent;

        #endregion//成员

        #region 方法
        /// <summary>
        /// 端口接收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {

            // DataReceived can fire when the buffer is already empty; such calls return without
            // raising an event.
            if (port.BytesToRead <= 0)
            {
                return;
            }

            //加锁防止数据混乱
            lock (thisLock)
            {
                //读取串口缓冲数据
                int count = port.BytesToRead;
                byte[] bytes = new byte[count];

                try
                {
                    // If Read throws, the zero-filled array of the full count is still forwarded
                    // below.
                    port.Read(bytes, 0, count);
                }
                catch (Exception)
                {

                }

                //将事件传递给事件处理器
                SerialPortEventArgs args = new SerialPortEventArgs();
                args.isOpend = true;
                args.receivedBytes = bytes;
                comReceiveDataEvent?.Invoke(this, args);
            }
        }
        /// <summary>
        /// 发送函数
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public bool Send(byte[] bytes)
        {
            //端口未打开
            if (!port.IsOpen)
            {
                // Sending on a closed port returns false instead of throwing.
                return false;
            }

            try
            {
                //发送数据
                port.Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 打开端口
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="baudRate"></param>
        /// <param name="dataBits"></param>
        /// <param name="stopBits"></param>
        /// <param name="parity"></param>
        public void Open(string portName, string baudRate, string dataBits, string stopBits, string parity)
        {
            // Reopening closes first, which raises comCloseEvent before the new comOpenEvent.
            if (port.IsOpen)
            {
                Close();
            }

            //设置串口的名字
            port.PortName = portName;

            //设置串口的比特率
            port.BaudRate = Convert.ToInt32(baudRate);

            //设置串口的数据位
            port.DataBits = Convert.ToInt16(dataBits);

            //设定打开端口的结果
            SerialPortEventArgs args = new SerialPortEventArgs();
            // Stop bits and parity are parsed by enum name or number, e.g. "1" gives StopBits.One
            // and "None" gives Parity.None; a bad value lands in the catch and is reported as not
            // open, whereas bad baud or data bit strings above throw to the caller.
            try
            {
                //设置串口的停止位
                port.StopBits = (StopBits)(Enum.Parse(typeof(StopBits), stopBits));
                //设置串口的校验位
                port.Parity = (Parity)(Enum.Parse(typeof(Parity), parity));
                port.WriteTimeout = 1000;

                //打开串口
                port.Open();
                // The handler is attached only after a successful open and detached in Close.
                port.DataReceived += new SerialDataReceivedEventHandler(DataReceived);
                args.isOpend = true;
            }
            catch (Exception)
            {
                args.isOpend = false;
            }

            //将事件传递给事件处理器
            comOpenEvent?.Invoke(this, args);
        }
        /// <summary>
        /// 关闭端口
        /// </summary>
        /// <returns></returns>
        public bool Close()
        {
            try
            {
                port.Close();
                port.DataReceived -= new SerialDataReceivedEventHandler(DataReceived);
            }
            catch (Exception)
            {
                return false;
            }
            // Raised only after port.Close and handler removal succeeded.
            comCloseEvent?.Invoke(this, new SerialPortEventArgs());
            return true;
        }

        #endregion//方法
    }

}

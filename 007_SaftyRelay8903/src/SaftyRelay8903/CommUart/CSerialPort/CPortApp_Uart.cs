/*
 * Wraps a CPortModel serial port in a bindable settings model and offers a blocking
 * request/response call for the relay board. The constructor subscribes to the port's open, close
 * and receive events, then fills the option lists with defaults and picks the last saved port
 * name, read back from an AES-encrypted record file. OpenPort passes the current string settings
 * to the port, and the open event sets IsOpend before port.Open returns, so OpenPort can then save
 * the name. UnicastMessage sends bytes under a lock and polls IsRxBack, which the receive handler
 * sets after appending bytes to the shared buffer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;
using Application = SaftyRelay8903.CommUart.CAppResource;

using LocalTool.BaseINotify;
using LocalTool.Tools;

namespace SaftyRelay8903.CommUart.CSerialPort
{
    public class CPortApp_Uart : BaseModel
    {
        #region 变量
        /// <summary>
        /// Set by the receive handler on the serial port's event thread and cleared by
        /// UnicastMessage before each send; volatile so the polling loop reads the latest value.
        /// </summary>
        volatile bool IsRxBack = false;
        /// <summary>
        /// Serializes UnicastMessage callers so only one send-and-wait exchange uses the shared
        /// receive buffer at a time.
        /// </summary>
        private readonly object _syncLock = new object();
        /// <summary>
        /// Extra pause after a failed attempt, before the port is closed and reopened.
        /// </summary>
        public int Retrytimems = 100;
        private const int Retry = 3;
        private const int Timeout = 500;      //ms
        private const int DefaultRxDelay = 5000;    //与继电器交互时，“主叫方"的等待时间比"被叫方”的等待时间短时，交互容易失败
        /// <summary>
        /// Accumulates bytes from every receive event since the last clear, so a reply split across
        /// several events is concatenated here.
        /// </summary>
        private List<byte> m_listBytesRecv = new List<byte>();
        #endregion

        #region 属性 : 串口相关属性
        /// <summary>
        /// Option lists for UI selection; InitCommParam replaces them with new collections.
        /// </summary>
        public ObservableCollection<string> PortNameCollect;
        public ObservableCollection<string> BaudRateCollect;
        public ObservableCollection<string> DataBitsCollect;
        public ObservableCollection<string> StopBitsCollect;
        public ObservableCollection<string> ParityCollect;
        // 通讯端口名
        private string _portName;
        public string PortName
        {
            get { return _portName; }
            set { _portName = value; OnPropertyChanged("PortName"); }
        }
        // 通讯波特率
        private string _baudRate;
        public string BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; OnPropertyChanged("BaudRate"); }
        }

        // 通讯数据位
        private string _dataBits;
        public string DataBits
        {
            get { return _dataBits; }
            set { _dataBits = value; OnPropertyChanged("DataBits"); }
        }

        // 通讯停止位
        private string _stopBits;
        public string StopBits
        {
            get { return _stopBits; }
            set { _stopBits = value; OnPropertyChanged("StopBits"); }
        }

        // 通讯奇偶检验位
        private string _parity;
        public string Parity
        {
            get { return _parity; }
            set
            {
                _parity = value; OnPropertyChanged("Parity");
            }
        }
        #endregion

        #region 变量
        CPortModel port;
        /// <summary>
        /// Mirrors the last open or close event raised by the port rather than querying the port
        /// directly.
        /// </summary>
        public bool IsOpend = false;
        /// <summary>
        /// Relative path, so the file is resolved against the process's current directory.
        /// </summary>
        const string LocalPortPath = "port.txt";
        #endregion


        #region 外部方法
        /// <summary>
        /// 串口收发：串口是否已打开从串口收发函数中判断。使用者只要提供通讯字节即可。
        /// </summary>
        /// <param name="bytesSend"></param>
        /// <param name="bytesRecv"></param>
        public void UnicastMessage(byte[] bytesSend, ref byte[] bytesRecv)
        {
            // When closed, a reopen is attempted but the call still throws, so the caller has to
            // call again once the port is open.
            if (!IsOpend)
            {
                OpenPort();
                throw new Exception((Application.Current.FindResource("errComNotOpen") as string));
            }
            lock (_syncLock)
            {
                bool state = false;
                try
                {
                    // Each attempt waits about 100 + 500 + 100 ms plus reopen time; with Retry 3
                    // and Retrytimems 100, a device that never answers makes the call throw after
                    // roughly 2.1 s.
                    for (int j = 0; j < Retry; j++)  //总共重试3次
                    {
                        // Clearing before sending drops leftover bytes from an earlier exchange so
                        // they are not taken as this reply.
                        m_listBytesRecv.Clear();
                        IsRxBack = false;
                        port.Send(bytesSend);      //往c#的串口里写入数据
                        Thread.Sleep(100);
                        // Any received byte counts as a reply; length and content are not checked,
                        // so the caller gets whatever has arrived so far.
                        if (IsRxBack)  //第一次就已经投票返回
                        {
                            IsRxBack = false;   //先设成false
                            state = true;
                            // ToArray copies the list, so later receive events cannot change the
                            // returned array.
                            bytesRecv = m_listBytesRecv.ToArray();  //收到的返回数据从m_listBytesRecv复制到bytesRecv里
                            break;//第一次已返回，只重试一次
                        }
                        Thread.Sleep(Timeout);//500 millsecs for each time
                        if (IsRxBack)  //第一次没有投票返回，再等500ms仍然返回
                        {
                            IsRxBack = false;   //先设成false
                            state = true;
                            bytesRecv = m_listBytesRecv.ToArray();  //收到的返回数据从m_listBytesRecv复制到bytesRecv里
                            break;
                        }
                        Thread.Sleep(Retrytimems);//等待 默认100ms
                        // Reopening resets the port before the next attempt, and a successful
                        // reopen also rewrites the record file.
                        ClosePort();
                        OpenPort();
                    }
                    if (!state)
                    {
                        // Reached only when no attempt saw any received data.
                        throw new Exception((Application.Current.FindResource("errResTimeOut") as string));
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// 默认以该类代码为主，不做界面的强行通讯测试按钮；
        /// 因为是交互体系，通讯板继电器板卡需要许多配套条件，强行测试没有意义，需要按照器件手册做复杂的初始化。
        /// </summary>
        public CPortApp_Uart()
        {
            //创建一个协议解析类的对象 
            port = new SaftyRelay8903.CommUart.CSerialPort.CPortModel();
            //保存端口的打开状态
            port.comOpenEvent += new SerialPortEventHandler(OpenComEvent);
            port.comCloseEvent += new SerialPortEventHandler(CloseComEvent);
            //保存串口的接收数据
            port.comReceiveDataEvent += new SerialPortEventHandler(ComReceiveDataEvent);
            //设置默认通讯参数
            InitCommParam();
        }
        ~CPortApp_Uart()
        {
            port.comOpenEvent -= new SerialPortEventHandler(OpenComEvent);
            port.comCloseEvent -= new SerialPortEventHandler(CloseComEvent);
            //保存串口的接收数据
            port.comReceiveDataEvent -= new SerialPortEventHandler(ComReceiveDataEvent);
            port.Close();

        }
        /// <summary>
        /// Builds the port list first so ReadRecordFile can match the saved name against it; the
        /// other settings offer fixed choices whose defaults (38400 baud, 8 data bits, 1 stop bit,
        /// no parity) are later passed as strings to CPortModel.Open.
        /// </summary>
        public void InitCommParam()
        {
            //串口号
            PortNameCollect = new ObservableCollection<string>();
            UpdatePortName();
            ReadRecordFile();

            //串口波特率
            this.BaudRateCollect = new ObservableCollection<string>();
            this.BaudRateCollect.Add("9600");
            this.BaudRateCollect.Add("38400");
            this.BaudRate = "38400";

            //数据位
            this.DataBitsCollect = new ObservableCollection<string>();
            this.DataBitsCollect.Add("8");
            this.DataBits = "8";

            //停止位
            this.StopBitsCollect = new ObservableCollection<string>();
            this.StopBitsCollect.Add("1");
            this.StopBits = "1";

            //校验位
            this.ParityCollect = new ObservableCollection<string>();
            this.ParityCollect.Add("None");
            this.Parity = "None";
        }
        /// <summary>
        /// 获取所有可用串口名，并添加至下拉菜单
        /// </summary>
        public void UpdatePortName()
        {
            PortNameCollect.Clear();
            string[] PortNames = SerialPort.GetPortNames();

            if (PortNames.Length == 0)
            {
                // The placeholder keeps the list non-empty so the index 0 read below is valid.
                PortNameCollect.Add("No COM found !");
            }
            else
            {
                // String sort, so for example COM10 is listed before COM2.
                Array.Sort<string>(PortNames);
                for (int i = 0; i < PortNames.Length; i++)
                {
                    PortNameCollect.Add(PortNames[i]);
                }
            }
            // Defaults to the first entry; ReadRecordFile may replace it afterwards.
            PortName = PortNameCollect[0];
        }

        #region 文件系统
        /// <summary>
        /// Stores the current PortName, AES-encrypted, at LocalPortPath; called from OpenPort after
        /// each successful open.
        /// </summary>
        void WriteRecordFile()
        {
            FileSystem _localFile = new FileSystem();
            AESSystem _aes = new AESSystem();
            //step0: 获取当前所选端口
            string input = PortName;

            //step1: AES加密
            var strNew = _aes.EncryptStringToBytes_Aes(input);
            _localFile.WriteFile(LocalPortPath, strNew, strNew.Count());

        }
        void ReadRecordFile()
        {
            FileSystem _localFile = new FileSystem();
            AESSystem _aes = new AESSystem();
            //step1: 读filesystem
            byte[] data;
            // A missing or unreadable file leaves PortName at the default chosen by
            // UpdatePortName.
            if (_localFile.ReadFile(LocalPortPath, out data) == FileSystem.RES_FileSystem.OK)
            {
                //step2: AES解密
                string strNew = _aes.DecryptStringFromBytes_Aes(data).Split(new char[] { '\0' })[0];

                //step3: 遍历本地可供打开的端口列表
                foreach (var oneEle in this.PortNameCollect)
                {
                    // The decrypted text is cut at its first '\0', and the saved name is applied
                    // only if that port is listed now, e.g. a saved COM3 is ignored when only COM1
                    // exists.
                    if (strNew == oneEle)
                    {
                        //step4: 将存储的上次的端口添加到配置系统中
                        this.PortName = oneEle;
                    }
                }
            }
        }
        #endregion

        #region 串口功能实现
        /// <summary>
        /// 打开串口
        /// </summary>
        /// <returns></returns>
        public bool OpenPort()
        {
            //打开串口
            port.Open(PortName, BaudRate, DataBits, StopBits, Parity);

            //串口打开成功写入文件系统
            {
                // IsOpend has already been updated by the open event raised inside port.Open, so
                // it reflects this attempt.
                if (IsOpend)
                {
                    WriteRecordFile();
                    return true;//串口正常打开
                }
                return false;
            }
        }
        /// <summary>
        /// 关闭串口
        /// </summary>
        /// <returns></returns>
        public bool ClosePort()
        {
            // Returns false if closing threw; on success the close event reports the new state to
            // CloseComEvent.
            return port.Close();
        }
        #endregion

        #region 事件响应
        //设置端口打开状态
        private void OpenComEvent(object sender, SerialPortEventArgs e)
        {
            IsOpend = e.isOpend;
        }

        //设置串口关闭状态
        private void CloseComEvent(object sender, SerialPortEventArgs e)
        {
            IsOpend = e.isOpend;
        }
        //将收到的数据解析成字节显示
        private void ComReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            byte[] received = e.receivedBytes;

            // Runs on the serial port's event thread, outside _syncLock, appending while
            // UnicastMessage may be sleeping.
            for (int i = 0; i < received.Count(); i++)
            {
                m_listBytesRecv.Add(received[i]);
            }

            // Set only after the bytes are appended, so a poller that sees true also finds the
            // data in the buffer.
            IsRxBack = true;  //函数里是异步返回，外部主函数无法得知函数内执行情况。增加此bool位，供外部读取
        }
        #endregion
        #endregion
    }
}

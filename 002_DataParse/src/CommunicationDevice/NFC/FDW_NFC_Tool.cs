/*
 * Drives serial-port HF NFC readers through the native hfReaderDll wrapper to find, authenticate,
 * read and write ISO 14443A cards, and reports state to a WPF front end through property-change
 * notifications and OnEventNotification. Construction loads the DLL, probes every available COM
 * port, configures each reader that answers and lists it in DeviceList, and SetCurrentDevice then
 * picks DeviceInUsing for all later card work. A single read or write goes through PollingProcess,
 * which wraps CardRead or CardWrite between opening and closing the radio. Setting ISBatch to true
 * starts a background thread that calls MagneticCardData repeatedly until ActualQuantity reaches
 * PlannedQuantity or ISBatch is cleared. Every card operation first gets the UID (GetCardNO), then
 * authenticates with the frame built by AddCrc (Decryption), then moves block ranges; native calls
 * share sendBuffer and rcvBuffer and wait on bOperatingSerial, while failures surface as localized
 * ErrContent messages.
 */
using CommunicationDevice.DeviceBase;
using LocalTool;
using LocalTool.BaseINotify;
using LocalTool.Tools;
using RFIDStation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace CommunicationDevice.NFC
{
    public class FDW_NFC_Tool : BaseModel
    {
        /// <summary>
        /// Template for antenna and timeout settings, set in the constructor; GetCardNO reuses it
        /// directly for the UID search, and the read and write routines copy antNum, antWorkTime
        /// and opTimeout from it into their own parameter blocks.
        /// </summary>
        ISO14443A_IMPARAM imOperationParams;

        /// <summary>
        /// Filled by the DisplayImInfo callback with antenna, block, signal, noise and temperature
        /// figures from the last native operation.
        /// </summary>
        ISO14443A_IMINFO im;

        /// <summary>
        /// Hex string appended to "1B" by AddCrc to form the authentication frame; when null or
        /// empty, Decryption succeeds without contacting the card.
        /// </summary>
        string PassWord;

        /// <summary>
        /// True only while CardWrite reads the card back for verification, so CardRead does not
        /// push its own progress values during that read.
        /// </summary>
        bool Checking;

        /// <summary>
        /// Result of LoadLibrary; only its sign is checked, to decide whether the DLL loaded.
        /// </summary>
        int hHFREADERDLLModule;

        /// <summary>
        /// Offset into the trimmed WriteData of the span that is CRC-checked and later compared
        /// with the read-back; with the defaults it covers bytes 192 to 319.
        /// </summary>
        public int nfcCRCstartindex = 192;

        public int nfcCRCbyteNumber = 128;

        /// <summary>
        /// How many consecutive re-presentations of an already-written card in one batch it takes
        /// before the WriteAgain message is shown.
        /// </summary>
        public int RepeatRate = 2;

        private PlayTool playTool = new PlayTool();

        /// <summary>
        /// Decimal values of all ten bytes of the uid buffer joined without separators, regardless
        /// of uid.len; used as the key stored in BatchCardList.
        /// </summary>
        string CardNO;

        /// <summary>
        /// Port names from USBWatcher, refreshed by RefreshNetwork and walked by OpenSerialPort.
        /// </summary>
        string[] netDevicePortInfo;

        /// <summary>
        /// Passed as a string to hfReaderOpenPort for every port.
        /// </summary>
        string BaudrateValue;

        /// <summary>
        /// True only after both radio calls in OpenRadioFrequency succeeded; GetCardNO uses it to
        /// tell a silent reader from an idle one, and GetTop200Byte uses it to restore the previous
        /// radio state.
        /// </summary>
        bool RadioFrequencySwitch;

        /// <summary>
        /// Flag spun on before each native card call and held true for its duration, so calls from
        /// the UI and from the batch thread do not share the buffers at once.
        /// </summary>
        public bool bOperatingSerial;

        /// <summary>
        /// 操作多少个字节。
        /// </summary>
        public int OperationNumberBytes;

        /// <summary>
        /// Expected model string; CardWrite refuses to write unless the model read from the card by
        /// GetProductsModel equals it.
        /// </summary>
        public string ProductsModel;

        private List<NFCDeviceInfo> deviceList = new List<NFCDeviceInfo>();

        /// <summary>
        /// Set when OpenSerialPort registered at least one reader; it stops OpenSerialPort from
        /// reopening ports and gates the port closing in Dispose.
        /// </summary>
        bool Equipmentavailable;

        /// <summary>
        /// Milliseconds the batch thread sleeps between write attempts.
        /// </summary>
        private int PollingFrequency = 500;

        /// <summary>
        /// UIDs already written in the current batch, indexed by ActualQuantity and sized to
        /// PlannedQuantity whenever the plan or the batch restarts.
        /// </summary>
        private string[] BatchCardList;

        /// <summary>
        /// Count of consecutive hits on an already-written card, reset when a new card appears or
        /// when the warning fires.
        /// </summary>
        private int CurrentRepeat;

        System.Threading.Thread WriteTask;

        public volatile bool WriteTaskRunState;

        public NFCDeviceInfo DeviceInUsing;

        /// <summary>
        /// Device captured when a batch starts; SetCurrentDevice prefers it over its argument so a
        /// batch resumes on the same reader after an interrupt or refresh.
        /// </summary>
        public NFCDeviceInfo PreviouslyUsedDeviceOnBatch;

        private int deviceIndex;

        /// <summary>
        /// Default of 2 matches the initial "0/2" text in progressStringValue.
        /// </summary>
        private int plannedQuantity = 2;

        /// <summary>
        /// 进度
        /// </summary>
        private float dataHandleProgress;

        /// <summary>
        /// Expected as exactly four hex digits; GetDeviceAddr parses it into the reader address.
        /// </summary>
        private string readerAddrValue;

        private string errContent;

        private byte[] _writeData;

        private byte[] _top200byte;

        private byte[] _realdata;

        private int actualQuantity;

        private int allowance;

        private float progressValue;

        private string progressStringValue = "0/2";

        bool cardBeepEnabled = true;

        private bool isBatch;

        private bool isInterrupt;

        /// <summary>
        /// Starts signalled; the batch thread waits on it before each attempt, and m_IsInterrupt
        /// resets or sets it to pause or resume the batch.
        /// </summary>
        private ManualResetEvent ma = new ManualResetEvent(true);

        /// <summary>
        /// Work buffers handed to every native call, shared by all readers and threads.
        /// </summary>
        private byte[] sendBuffer = new byte[1024];

        private byte[] rcvBuffer = new byte[1024];

        /// <summary>
        /// Raised with a new object as sender; messages used here are ShowProgress, SelectButton,
        /// ReadTag, WriteTag and ExceptionAbort.
        /// </summary>
        public event EventHandler<BaseEventArgs> OnEventNotification;

        /// <summary>
        /// Sets the default reader address "0001" and baud rate, allocates the block and UID
        /// buffers the native calls fill, then RefreshDeviceList opens the readers at once, so
        /// constructing the object already touches hardware.
        /// </summary>
        public FDW_NFC_Tool(string password)
        {
            this.PassWord = password;
            ReaderAddrValue = "0001";
            BaudrateValue = "38400";
            imOperationParams.block = new byte[1024];
            imOperationParams.uid.uid = new byte[10];
            imOperationParams.antNum = 1;
            imOperationParams.antWorkTime = 100;
            imOperationParams.opMode = 1;
            imOperationParams.opTimeout = 1000;
            CardBeepEnabled = true;

            RefreshDeviceList();
        }

        /// <summary>
        /// 设备列表 ，易于前端显示
        /// </summary>
        public List<NFCDeviceInfo> DeviceList
        {
            get { return deviceList; }
            set { deviceList = value; OnPropertyChanged("DeviceList"); }
        }

        /// <summary>
        /// 用于DeviceList列表选择索引
        /// </summary>
        public int DeviceIndex
        {
            get
            {
                return deviceIndex;
            }

            set
            {
                deviceIndex = value;
            }
        }

        /// <summary>
        /// 读到的数据处理进度
        /// </summary>
        public float DataHandleProgress
        {
            get
            {
                return dataHandleProgress;
            }

            set
            {
                // Stores a percentage but sends the raw fraction in the event; for example 0.5 is
                // stored as 50 and sent as 0.5.
                dataHandleProgress = value * 100;
                BaseEventArgs arg = new BaseEventArgs { Message = MessageType.ShowProgress, TransferData = value };
                Object s = new object();
                OnEventNotification(s, arg);
                OnPropertyChanged("DataHandleProgress");

            }
        }

        /// <summary>
        /// 读头地址
        /// </summary>
        public string ReaderAddrValue
        {
            get
            {
                return readerAddrValue;
            }

            set
            {
                readerAddrValue = value;
            }
        }

        /// <summary>
        /// 报错输出信息
        /// </summary>
        public string ErrContent
        {
            get
            {
                return errContent;
            }

            set
            {
                // Any non-empty message beeps at 900 Hz for 500 ms when beeps are on, except
                // CardHunting and batchComplete, so polling for a card during a batch and the
                // completion message stay silent.
                errContent = value;
                if (!string.IsNullOrEmpty(value))
                {
                    if (CardBeepEnabled )
                    {
                        if (value != (string)Application.Current.TryFindResource("CardHunting") && value != (string)Application.Current.TryFindResource("batchComplete"))
                        {
                            playTool.Play_Beep(900, 500);
                        }
                    }
                }

                OnPropertyChanged("ErrContent");
            }
        }

        /// <summary>
        /// 磁卡数据
        /// Trim 去掉没用的字符 保留200以后的数据
        /// </summary>
        public byte[] WriteData
        {
            get
            {
                return _writeData;
            }

            set
            {
                // Drops the first 8 bytes, so every offset CardWrite uses is relative to the
                // trimmed array; for example a 333-byte input is stored as 325 bytes and the
                // original byte 8 becomes index 0.
                value = value.Skip(8).Take(value.Length - 8).ToArray();
                _writeData = value;
            }
        }

        /// <summary>
        /// 0-200的数据
        /// </summary>
        public byte[] Top200Byte
        {
            get
            {
                return _top200byte;
            }

            set
            {
                _top200byte = value;
            }
        }

        public byte[] Realdata
        {
            get
            {
                return _realdata;
            }

            set
            {
                _realdata = value;
            }
        }

        /// <summary>
        /// 计划数量
        /// </summary>
        public int PlannedQuantity
        {
            get { return plannedQuantity; }
            set
            {
                // Zero or more replaces the plan, rebuilds BatchCardList and resets the count; a
                // negative value keeps the old plan and only shows an error. Because
                // ActualQuantity is set to 0 here, a plan of 0 immediately matches and reports the
                // batch complete.
                if (value >= 0)
                {
                    plannedQuantity = value; BatchCardList = new string[PlannedQuantity];
                    ErrContent = "";
                    ActualQuantity = 0;
                }
                else
                {
                    ErrContent = (string)Application.Current.TryFindResource("plannedQuantityLowerThanZero");
                }

                OnPropertyChanged("PlannedQuantity");
            }
        }

        /// <summary>
        /// 实际数量
        /// </summary>
        public int ActualQuantity
        {
            get { return actualQuantity; }
            set
            {
                actualQuantity = value;
                // Derived display values follow every assignment; with a plan of 5 and a count of
                // 3, Allowance becomes 2 and the text becomes "3/5".
                Allowance = PlannedQuantity - ActualQuantity;
                ProgressStringValue = ActualQuantity.ToString() + "/" + PlannedQuantity.ToString();
                // Reaching the plan clears ISBatch, which interrupts the batch thread and switches
                // the radio off, then shows batchComplete and plays the success sound when beeps
                // are on.
                if (ActualQuantity == PlannedQuantity)
                {
                    ISBatch = false;
                    ErrContent = (string)Application.Current.TryFindResource("batchComplete");
                    if (CardBeepEnabled)
                    {
                        playTool.Play_wav(System.Environment.CurrentDirectory + "/TI_H/Audio/成功1_Freesound.wav");
                    }
                }

                OnPropertyChanged("ActualQuantity");
            }
        }

        /// <summary>
        /// 余额数量
        /// </summary>
        public int Allowance
        {
            get { return allowance; }
            set { allowance = value; OnPropertyChanged("Allowance"); }
        }

        /// <summary>
        /// 进度条 完成后停止 批处理
        /// </summary>
        public float ProgressValue
        {
            get { return progressValue; }
            set
            {
                progressValue = value;
                // A full progress bar of exactly 1.0 also ends the batch through ISBatch.
                if (value == 1.0)
                {
                    ISBatch = false;
                }

                OnPropertyChanged("ProgressValue");
            }
        }

        /// <summary>
        /// 进度条比值用字符串格式
        /// </summary>
        public string ProgressStringValue
        {
            get { return progressStringValue; }
            set { progressStringValue = value; OnPropertyChanged("ProgressStringValue"); }
        }

        /// <summary>
        /// 卡提示音是否开启
        /// </summary>
        public bool CardBeepEnabled
        {
            get { return cardBeepEnabled; }
            set
            {
                cardBeepEnabled = value;
                OnPropertyChanged("CardBeepEnabled");
            }
        }

        /// <summary>
        /// 批处理是否开启
        /// </summary>
        public bool ISBatch
        {
            get { return isBatch; }
            set
            {
                // The field is set before PollingWriteTask so the new thread sees ISBatch true
                // when it checks its loop condition.
                isBatch = value;
                if (value)
                {
                    ErrContent = "";
                    PreviouslyUsedDeviceOnBatch = DeviceInUsing;
                    // A plan of zero or less, or a radio that will not switch on, undoes the flag
                    // and notifies the UI before any thread is started.
                    if (plannedQuantity <= 0)
                    {
                        ErrContent = (string)Application.Current.TryFindResource("plannedQuantityLowerOREqualZero");
                        isBatch = false;
                        OnPropertyChanged("ISBatch");
                        return;
                    }
                    if (!OpenRadioFrequency())
                    {
                        isBatch = false;
                        OnPropertyChanged("ISBatch");
                        return;
                    }
                    PollingWriteTask();
                    // The list and count are reset after the thread starts; the plan is known
                    // positive here, so setting ActualQuantity to 0 cannot trigger completion.
                    BatchCardList = new string[PlannedQuantity];
                    ErrContent = "";
                    ActualQuantity = 0;
                    BaseEventArgs arg = new BaseEventArgs { Message = MessageType.SelectButton, Result = value };
                    Object s = new object();
                    OnEventNotification(s, arg);

                }
                else
                {
                    if (WriteTask != null)
                    {
                        // Interrupt ends the worker when it next blocks in Sleep or WaitOne, where
                        // the ThreadInterruptedException is caught and the loop exits.
                        WriteTask.Interrupt();
                        ErrContent = "";
                        CloseRadioFrequency();

                    }

                    PreviouslyUsedDeviceOnBatch = null;

                }

                OnPropertyChanged("ISBatch");
            }
        }

        public bool m_IsInterrupt
        {
            get { return isInterrupt; }
            set
            {
                //先中断采集操作等待中断完成后再开始自己的操作  
                if (value)
                {
                    // Resetting the event pauses the batch thread at its next WaitOne; the current
                    // attempt is not cancelled.
                    ma.Reset();
                    if (DeviceInUsing != null)
                    {
                        ErrContent = (string)Application.Current.TryFindResource("BatchInterrupt");
                    }
                }
                else
                {
                    // When no reader is selected, resuming first reselects the remembered batch
                    // device; if that fails the error is shown and isInterrupt keeps its old
                    // value. SetCurrentDevice itself sets m_IsInterrupt to false after a match,
                    // which re-enters here with a device present and just sets the event.
                    if (DeviceInUsing == null)
                    {
                        if (SetCurrentDevice(PreviouslyUsedDeviceOnBatch?.ProductString))
                        {
                            ma.Set();
                        }
                        else
                        {
                            ErrContent = (string)Application.Current.TryFindResource("NotFroundPreviouslyUsedDevice");
                            return;
                        }
                    }
                    else
                        ma.Set();
                }
                isInterrupt = value;
                OnPropertyChanged("m_IsInterrupt");
            }
        }

        #region 设备连接 检测 打开端口 标签初始化 关闭端口

        /// <summary>
        /// Closes any open ports, empties the list, reloads the DLL and port names, then probes the
        /// ports; any exception is shown in a message box instead of propagating.
        /// </summary>
        public void RefreshDeviceList()
        {
            try
            {
                Dispose();
                this.DeviceList.Clear();
                if (RefreshNetwork())
                {
                    //打开读卡器
                    OpenSerialPort();
                }
            }
            catch (Exception e)
            {

                ShowMessageTool.Show(e.Message);
            }




        }

        /// <summary>
        /// 刷新设备列表 端口名列表 读卡连接 
        /// 调用方法。1初始化 2设备插拔监控时 
        /// </summary>
        /// <returns></returns>
        private bool RefreshNetwork()
        {
            // Returns true only when the DLL loaded and at least one port name was found; a DLL
            // failure sets an error message, an empty port list does not.
            bool refresh = false;
            hHFREADERDLLModule = 0;
            hHFREADERDLLModule = Convert.ToInt32(hfReaderDll.LoadLibrary("HFREADER.dll"));    //导入dll文件
            if (hHFREADERDLLModule <= 0)
            {
                ErrContent = (string)Application.Current.TryFindResource("LoadDllFailure");
            }
            else
            {
                netDevicePortInfo = USBWatcher.getAvaliableCommPortsName();
                if (netDevicePortInfo.Length != 0)
                {
                    refresh = true;
                }
            }
            return refresh;
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        /// <returns></returns>
        private bool OpenSerialPort()
        {
            // i counts only readers that passed configuration, so DevicePath values are 0, 1, 2
            // with no gaps.
            bool open = false;
            int i = 0;
            //已经打开的 不再循环打开 
            if (!Equipmentavailable)
            {
                for (int j = 0; j < netDevicePortInfo.Length; j++)
                {
                    string netPort = netDevicePortInfo[j];
                    // Names longer than four characters get the Win32 device prefix, for example
                    // "COM12" becomes "\\.\COM12" while "COM3" is passed unchanged.
                    if (netPort.Length > 4)
                    {
                        netPort = @"\\.\" + netPort;
                    }
                    int netHandle = hfReaderDll.hfReaderOpenPort(netPort, BaudrateValue);
                    if (netHandle != -1)
                    {
                        NFCDeviceInfo deviceInfo = new NFCDeviceInfo("STATION-NFC " + netDevicePortInfo[j], i.ToString(), netHandle);
                        // The probed reader is made DeviceInUsing only so ReadWriteConfig can
                        // address it; it is kept in the list if configuration succeeds, otherwise
                        // its port is closed, and DeviceInUsing is cleared again either way.
                        DeviceInUsing = deviceInfo;
                        if (ReadWriteConfig())
                        {
                            DeviceList.Add(deviceInfo);
                            i++;
                        }
                        else
                        {
                            hfReaderDll.hfReaderClosePort(netHandle);
                        }
                        DeviceInUsing = null;


                    }

                }
                if (DeviceList.Count > 0)
                {
                    Equipmentavailable = true;
                    open = true;
                    // Reselects the remembered batch device if there is one; with none, SetDevice
                    // gets null and matches nothing, so DeviceInUsing stays null until the caller
                    // selects a device.
                    SetCurrentDevice(PreviouslyUsedDeviceOnBatch?.ProductString);
                }
                else
                {
                    Equipmentavailable = false;
                    ErrContent = (string)Application.Current.TryFindResource("DeviceConnectionFailed");
                }
            }
            return open;
        }

        #endregion

        #region 设备选择    
        /// <summary>
        /// 获取系统ManagementObject 里属性的值
        /// </summary>
        /// <param name="hardInfo"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public string GetPropertyValue(ManagementObject hardInfo, string propertyName)
        {
            // Returns an empty string when the property value is null; a non-null value is also
            // written to the trace output as "name：value".
            string value = "";
            if (hardInfo.Properties[propertyName].Value != null)
            {
                string s = hardInfo.Properties[propertyName].Value.ToString();
                System.Diagnostics.Trace.WriteLine(propertyName + "：" + s);
                value = s;
            }
            return value;
        }

        public bool SetCurrentDevice(string ProductString)
        {
            // A remembered batch device wins over the argument; on success the interrupt is
            // lifted, which lets a paused batch continue.
            if (PreviouslyUsedDeviceOnBatch != null)
            {
                bool result = SetDevice(PreviouslyUsedDeviceOnBatch.ProductString);
                if (result)
                {
                    this.m_IsInterrupt = false;

                }
                return result;
            }
            return SetDevice(ProductString);

        }

        public bool SetDevice(string ProductString)
        {
            // Takes the first device whose ProductString matches, reapplies its reader
            // configuration and returns true on a match without checking whether that
            // configuration succeeded.
            for (int i = 0; i < DeviceList.Count; i++)
            {
                if (DeviceList[i].ProductString == ProductString)
                {
                    DeviceInUsing = DeviceList[i];
                    ReadWriteConfig();
                    return true;

                }

            }
            return false;
        }



        /// <summary>
        /// 读写配置块 
        /// </summary>
        private bool ReadWriteConfig()
        {


            // Fixed reader settings sent to the device; DeviceInUsing must be non-null, since its
            // handle is read without a null check.
            HFREADER_CONFIG configResult = new HFREADER_CONFIG();
            configResult.workMode = 0x12;
            configResult.readerAddr = 0x01;
            configResult.cmdMode = 0x01;
            configResult.afiCtrl = 0x00;
            configResult.uidSendMode = 0x01;
            configResult.tagStatus = 0x01;
            configResult.baudrate = 0x07;
            configResult.beepStatus = 0x01;
            configResult.afi = 0x01;
            if (DeviceInUsing.serialDevice < 0)
            {
                ErrContent = (string)Application.Current.TryFindResource("DeviceUnconnected");
                return false;
            }

            ushort[] arrayUInt16 = new ushort[2];
            if (!GetDeviceAddr(arrayUInt16))
            {
                return false;
            }
            hfReaderDll.hfReaderSetConfig(DeviceInUsing.serialDevice, arrayUInt16[0], arrayUInt16[1], ref configResult, sendBuffer, rcvBuffer);

            // Success is judged only by the reply carrying a non-zero source address.
            if (configResult.result.srcAddr == 0)
            {
                return false;
            }
            return true;



        }

        public bool OpenRadioFrequency()
        {
            // The flag stays false unless both radio calls below succeed, so a failed attempt
            // leaves the radio marked off.
            RadioFrequencySwitch = false;
            HFREADER_OPRESULT part = new HFREADER_OPRESULT();
            ushort[] arrayUInt16 = new ushort[2];
            if (!GetDeviceAddr(arrayUInt16))
            {
                return false;

            }
            if (DeviceInUsing == null)
            {


                ErrContent = (string)Application.Current.TryFindResource("DeviceUnconnected");

                return false;
            }

            part = default(HFREADER_OPRESULT);
            byte flag = 0x02;
            if (hfReaderDll.hfReaderCtrlRf(DeviceInUsing.serialDevice, arrayUInt16[0], arrayUInt16[1], flag, ref part, sendBuffer, rcvBuffer) < 0)
            {
                ErrContent = (string)Application.Current.TryFindResource("DeviceConfigurationFailed");
                return false;
            }
            //关闭后再打开才可以完全应用设置基站的参数
            Thread.Sleep(500);
            // The second call runs 500 ms after the first; a negative return from either call ends
            // the method with a different error message.
            flag = 0x01;
            if (hfReaderDll.hfReaderCtrlRf(DeviceInUsing.serialDevice, arrayUInt16[0], arrayUInt16[1], flag, ref part, sendBuffer, rcvBuffer) < 0)
            {
                ErrContent = (string)Application.Current.TryFindResource("OpenRadioFailed");
                return false;
            }

            RadioFrequencySwitch = true;
            return RadioFrequencySwitch;


        }


        public void CloseRadioFrequency()
        {

            ushort[] arrayUInt16 = new ushort[2];
            if (!GetDeviceAddr(arrayUInt16))
            {
                return;

            }
            if (DeviceInUsing == null)
            {
                return;
            }
            HFREADER_OPRESULT result;
            result = default(HFREADER_OPRESULT);
            // The flag is cleared even when the call fails, so later code treats the radio as off.
            if (hfReaderDll.hfReaderCtrlRf(DeviceInUsing.serialDevice, arrayUInt16[0], arrayUInt16[1], 0, ref result, sendBuffer, rcvBuffer) < 0)
            {
                ErrContent = (string)Application.Current.TryFindResource("CloseRadioFailed");
            }
            RadioFrequencySwitch = false;
        }

        /// <summary>
        /// 获取设备地址数组
        /// </summary>
        /// <param name="addArray"></param>
        /// <returns></returns>
        private bool GetDeviceAddr(ushort[] addArray)
        {
            bool addr = false;
            byte[] addrBuffer = new byte[255];
            // The first element is always 0 and the second is the reader address parsed big-endian
            // from two bytes; "0001" gives 0x00 * 256 + 0x01 = 1. Returns false unless
            // ReaderAddrValue is exactly four hex digits.
            addArray[0] = 0;
            if (GetHexInput(ReaderAddrValue, addrBuffer, 2) > 0)
            {
                //读头地址
                addArray[1] = (ushort)(addrBuffer[0] * 256 + addrBuffer[1]);
                addr = true;
            }

            return addr;
        }

        /// <summary>
        /// 获取16进制输入
        /// </summary>
        /// <param name="s">数值</param>
        /// <param name="buffer"></param>
        /// <param name="num">输出长度</param>
        /// <returns></returns>
        public int GetHexInput(string s, byte[] buffer, int num)
        {
            int i = 0;

            // Requires exactly two hex characters per requested byte, otherwise returns -1 and
            // leaves the buffer untouched; for example ("04", buffer, 1) stores 4 and returns 1.
            if (s.Length != 2 * num)
            {
                return -1;
            }

            for (i = 0; i < s.Length; i++)
            {
                char chValue = s[i];
                if ((chValue < '0' || chValue > '9') && (chValue < 'a' || chValue > 'f') && (chValue < 'A' || chValue > 'F'))
                {
                    return -1;
                }
            }
            for (i = 0; i < num; i++)
            {
                buffer[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            }
            return num;
        }
        #endregion
        #region 读写执行
        /// <summary>
        /// 读写单执行流程
        /// </summary>
        /// <param name="pollingType"></param>
        /// <param name="readWriteMode"></param>
        /// <returns></returns>
        public bool PollingProcess(PollingType pollingType, ReadWriteMode readWriteMode)
        {
            // The radio is switched on before and off after whatever mode runs, and only
            // Performance_Test does any card work; other polling types return false. The result of
            // OpenRadioFrequency is not checked, so a failure surfaces through the card calls.
            bool result = false;
            OpenRadioFrequency();
            if (pollingType == PollingType.Performance_Test)
            {
                switch (readWriteMode)
                {
                    case ReadWriteMode.Read:


                        byte[] backData = CardRead();
                        // A read counts as successful when ErrContent is empty after CardRead,
                        // which that method clears only when every chunk was read.
                        if (string.IsNullOrEmpty(ErrContent))
                        {
                            BaseEventArgs arg = new BaseEventArgs { Message = MessageType.ReadTag, FeedBackByte = backData };
                            Object s = new object();
                            OnEventNotification(s, arg);
                            result = true;
                        }

                        break;
                    case ReadWriteMode.Write:

                        result = CardWrite();
                        if (string.IsNullOrEmpty(ErrContent))
                        {
                            BaseEventArgs arg = new BaseEventArgs { Message = MessageType.WriteTag, Result = result, TransferData = DateTime.Now };
                            Object s = new object();

                            OnEventNotification(s, arg);
                        }
                        break;
                    default:
                        break;
                }

            }



            CloseRadioFrequency();
            return result;
        }

        /// <summary>
        /// 把byte[] 分成多个byte[]数组
        /// 
        /// 数组名.Length %　数组大小的余数
        /// </summary>
        /// <param name="ary"></param>
        /// <param name="subSize"></param>
        /// <returns></returns>
        public static List<byte[]> SplitAry(byte[] ary, int subSize)
        {
            // Ceiling division; for example 500 bytes with subSize 208 gives 3 chunks of 208, 208
            // and 84 bytes, and an empty array gives no chunks.
            int count = ary.Length % subSize == 0 ? ary.Length / subSize : ary.Length / subSize + 1;

            List<byte[]> subAryList = new List<byte[]>();

            for (int i = 0; i < count; i++)
            {
                int index = i * subSize;
                byte[] tempAry = ary.Skip(index).Take(subSize).ToArray();
                subAryList.Add(tempAry);
            }

            return subAryList;
        }
        /// <summary>
        /// 家用NFC 加锁 调试代码
        /// </summary>
        /// <returns></returns>
        public string AddCrc()
        {
            byte[] Top12 = new byte[1024 * 4];
            int length = 0;
            int crc = 0;

            // The hex text "1B" plus the password becomes bytes, and the CRC follows low byte
            // first; an 8-digit password gives 5 bytes plus 2 CRC bytes, returned as 14 uppercase
            // hex characters.
            length = GetHexInput("1B" + PassWord, Top12);
            crc = calCrc(Top12, length) & 0xffff;
            Top12[length + 0] = (byte)((byte)(crc >> 0 & 0xff) & 0xFF);
            Top12[length + 1] = (byte)(crc >> 8 & 0xff);
            string resultString = "";

            for (uint i = 0; i < length + 2; i++)
            {
                resultString += Top12[i].ToString("X").PadLeft(2, '0');
            }
            return resultString;
        }

        /// <summary>
        /// 计算CRC1021
        /// 暂时没有区分32768
        /// </summary>
        /// <param name="pFrame"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private int calCrc(byte[] pFrame, int len)
        {
            // Reflected CRC-16: each byte is XORed into the low end and shifted out
            // least-significant bit first with polynomial 0x8408, the bit-reversed form of 0x1021,
            // starting from 0x6363 and with no final XOR.
            int currCrc = 0;
            int ch = 0;
            int i = 0;
            int j = 0;
            currCrc = 0x6363;
            for (i = 0; i < len; i++)
            {
                ch = pFrame[i];
                ch = ch & 0xFF;
                currCrc = currCrc ^ ch;
                currCrc = currCrc & 0xffff;
                for (j = 0; j < 8; j++)
                {
                    if ((currCrc & 0x0001) == 0x0001)
                    {
                        currCrc = currCrc >> 1 ^ (0x8408);
                    }
                    else
                    {
                        currCrc >>= 1;
                    }
                }
                currCrc = currCrc & 0xffff;
            }
            return currCrc;
        }

        /// <summary>
        /// 获取16进制输入
        /// </summary>
        /// <param name="s">数值</param>
        /// <param name="buffer">输出</param>
        /// <returns></returns>
        public int GetHexInput(string s, byte[] buffer)
        {
            int i = 0;
            int num = 0;

            // Any non-hex character returns 0 with the buffer unchanged; otherwise s.Length / 2
            // bytes are written, so an odd-length string drops its last character. "1B12" gives
            // 0x1B, 0x12 and returns 2.
            for (i = 0; i < s.Length; i++)
            {
                char chValue = s[i];
                if ((chValue < '0' || chValue > '9') && (chValue < 'a' || chValue > 'f') && (chValue < 'A' || chValue > 'F'))
                {
                    return 0;
                }
            }
            num = s.Length / 2;
            for (i = 0; i < num; i++)
            {
                buffer[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            }

            return num;
        }

        /// <summary>
        /// 显示nfc信息 回调返回数据方法
        /// </summary>
        /// <param name="info"></param>
        private void DisplayImInfo(ref ISO14443A_IMINFO info)
        {
            // Native callback registered in GetCardNO; it copies diagnostic fields of each
            // operation into im.
            im.antIndex = info.antIndex;
            im.blockIndex = info.blockIndex;

            im.noise = info.noise;
            im.signal = info.signal;

            im.sofLv = info.sofLv;
            im.tempr = info.tempr;
            im.paTempr = info.paTempr;

            im.uidLen = info.uidLen;
        }

        /// <summary>
        /// 获得卡号
        /// </summary>
        public bool GetCardNO()
        {
            bool getCard = false;
            ushort[] arrayUInt16 = new ushort[2];
            if (!GetDeviceAddr(arrayUInt16))
            {
                return false;

            }

            // Without a selected reader the error is shown and the batch is paused through
            // m_IsInterrupt, which blocks the worker until a device is reselected.
            if (DeviceInUsing == null)
            {

                ErrContent = (string)Application.Current.TryFindResource("DeviceUnconnected");

                this.m_IsInterrupt = true;
                return false;
            }
            // Registers the callback that the later read and write calls pass back to the DLL.
            hfReaderDll.imCallback = DisplayImInfo;

            // No blocks are requested here, so this call only looks for a card and fills
            // imOperationParams.uid.
            imOperationParams.opMode = 0x00;
            imOperationParams.blockAddr = 0;
            imOperationParams.blockNum = 0;
            Stopwatch watch = new Stopwatch();  //获取当前时间点 是否可用完成
            watch.Start();
            while (bOperatingSerial) { };
            bOperatingSerial = true;
            int part = hfReaderDll.iso14443AImOperation(DeviceInUsing.serialDevice, arrayUInt16[0], arrayUInt16[1],

            ref imOperationParams, hfReaderDll.imCallback, sendBuffer, rcvBuffer);
            bOperatingSerial = false;
            watch.Stop();
            if (part > 0)
            {

                // A call that returns no UID means no card in the field; during a batch this shows
                // the silent CardHunting message, otherwise SeekingCardFailure.
                if (imOperationParams.uid.len > 0)
                {
                    CardNO = string.Join("", imOperationParams.uid.uid);
                    getCard = true;
                }
                else
                {
                    ErrContent = isBatch ? (string)Application.Current.TryFindResource("CardHunting") : (string)Application.Current.TryFindResource("SeekingCardFailure");
                }
            }
            else if (part == 0 && RadioFrequencySwitch)
            {
                ErrContent = (string)Application.Current.TryFindResource("DeviceNotResponding");


            }
            return getCard;
        }


        /// <summary>
        /// 验证密钥
        /// </summary>
        private bool Decryption()
        {
            bool decryption = false;
            ushort[] arrayUInt16 = new ushort[2];
            // Without a password the card is treated as already unlocked.
            if (!string.IsNullOrEmpty(PassWord))
            {
                ISO14443A_DTU result = new ISO14443A_DTU();
                result.uid.uid = new byte[10];


                result.txFrame = new byte[4096];
                result.rxFrame = new byte[4096];
                result.txBit = 0;
                byte[] bytes = new byte[1];
                GetHexInput("04", bytes, 1);

                // Expects a 4-byte reply; the transmit frame is the byte form of AddCrc's hex
                // string and the timeout is 10000.
                result.rxLen = bytes[0];
                result.txLen = (uint)GetHexInput(AddCrc(), result.txFrame);
                result.timeout = Convert.ToUInt32("10000", 10);

                while (bOperatingSerial) { };
                bOperatingSerial = true;

                int part = hfReaderDll.iso14443ADtu(
                        DeviceInUsing.serialDevice,
                        arrayUInt16[0],
                        arrayUInt16[1],
                        ref result,
                        sendBuffer, rcvBuffer);
                bOperatingSerial = false;
                // Authentication counts only when the call returns a positive value and the reply
                // flag is 0.
                if (part > 0 && result.result.flag == 0)
                {
                    decryption = true;
                }
                else
                {
                    ErrContent = (string)Application.Current.TryFindResource("DecryptionFailure");
                }

            }
            else
            {
                decryption = true;
            }
            return decryption;
        }

        /// <summary>
        /// 读卡
        /// </summary>
        private byte[] CardRead()
        {
            // Reads in 208-byte chunks, 52 four-byte blocks each, starting at block 8, so buffer
            // index 0 is block 8. With OperationNumberBytes of 500, chunks of 208, 208 and 84
            // bytes are read from blocks 8, 60 and 112 as 52, 52 and 21 blocks.
            byte[] earlier = new byte[OperationNumberBytes];
            List<byte[]> splitList = FDW_NFC_Tool.SplitAry(earlier, 208);//分批 每批字节
            //读成功的批次数
            int NumberSaved = 0;
            // Each step is 1 / (count + 0.2), so a complete read stays below 1; with 3 chunks the
            // step is 0.3125 and a full read reports 0.9375, leaving room for the caller to finish
            // the bar.
            float valueTemp = 1.0f / (float)(splitList.Count + 0.2);

            ushort[] arrayUInt16 = new ushort[2] { 0, 1 };

            if (!GetCardNO())
            {
                // On UID or authentication failure the all-zero buffer is returned and the outcome
                // is carried only by ErrContent.
                return earlier;
            }
            if (Decryption())
            {
                ISO14443A_IMPARAM readParam = new ISO14443A_IMPARAM();
                readParam.uid.uid = new byte[10];
                readParam.block = new byte[1024];
                readParam.antNum = imOperationParams.antNum;
                readParam.antWorkTime = imOperationParams.antWorkTime;
                readParam.opMode = 0x01;
                readParam.opTimeout = imOperationParams.opTimeout;


                for (int i = 0; i < splitList.Count; i++)
                {
                    if (i == 0)
                    {
                        readParam.blockAddr = 8;
                    }
                    else
                    {
                        readParam.blockAddr = (uint)(8 + i * 52);
                    }
                    readParam.blockNum = (uint)(splitList[i].Length / 4);

                    while (bOperatingSerial) { };
                    bOperatingSerial = true;
                    int imRead = hfReaderDll.iso14443AImOperation(DeviceInUsing.serialDevice,
                                                arrayUInt16[0],

                                                arrayUInt16[1], ref readParam, hfReaderDll.imCallback, sendBuffer, rcvBuffer);
                    bOperatingSerial = false;

                    if (imRead > 0 && readParam.result.flag == 0)
                    {
                        NumberSaved += 1;
                        if (!Checking)
                        {
                            DataHandleProgress = valueTemp * NumberSaved;
                        }
                        // A failed chunk is skipped and keeps zeros in its slot, which the final
                        // count turns into ReadMutilated.
                        Array.Copy(readParam.block, 0, earlier, i * 208, splitList[i].Length);
                    }

                }

            }
            else//解密失败
            {
                return earlier;
            }

            // With OperationNumberBytes of 0 there are no chunks, so this reports a complete read
            // of an empty buffer.
            if (NumberSaved == splitList.Count)//完全读取
            {
                ErrContent = "";
            }
            else//读取部分
            {
                ErrContent = (string)Application.Current.TryFindResource("ReadMutilated");
            }
        
            return earlier;
        }
        /// <summary>
        /// 卡写
        /// </summary>
        private bool CardWrite()
        {

            bool write = false;
            //写入数量
            int WriteCount = 0;
            ushort[] arrayUInt16 = new ushort[] { 0, 1 };
            List<byte[]> splitList = new List<byte[]>();

            if (!GetCardNO())
            {
                return false;
            }
            // Order is UID, data present, authentication, batch duplicate check, CRC, model check,
            // write, read-back, record; any step that fails returns false before the card is
            // changed.
            if (WriteData == null)
            {
                return false;
            }
            ///清空错误信息内容
            ErrContent = "";
            if (!Decryption())
            {
                return false;
            }
            if (ISBatch)//批量写入防止重复写相同卡
            {
                if (BatchCardList != null)
                {
                    // A card already written in this batch is never written again; with RepeatRate
                    // 2 the first repeat returns silently and the second shows WriteAgain and
                    // restarts the count.
                    if (Array.IndexOf(BatchCardList, CardNO) > -1)
                    {
                        CurrentRepeat++;
                        if (CurrentRepeat == RepeatRate) //看是不是重复2次了 弹窗提醒 全局修改重复次数
                        {
                            ErrContent = (string)Application.Current.TryFindResource("WriteAgain");
                            CurrentRepeat = 0;
                        }
                        return false;
                    }
                    CurrentRepeat = 0;
                }
                else
                {
                    return false;
                }

            }
            //计算crc 验证是否有效

            byte[] oneInNFC = new byte[nfcCRCbyteNumber];
            // WriteData must hold at least nfcCRCstartindex + nfcCRCbyteNumber bytes, 320 with the
            // defaults; this span is what the read-back later compares.
            Array.Copy(WriteData, nfcCRCstartindex, oneInNFC, 0, nfcCRCbyteNumber);

            ushort crc = CCrcTool.GetCRCValue(oneInNFC, oneInNFC.Length);


            Realdata = oneInNFC;
            byte[] toBytesInUint16 = WriteData;
            // The CRC goes to CNumberTool with offset WriteData.Length - 4, through a variable
            // referring to the same array as WriteData.
            CNumberTool.TransUint16ToBytes(crc, ref toBytesInUint16, WriteData.Length - 4);

            // Bytes 0–127 go to block 10 and bytes 192 onward to block 58; block 58 is 48 blocks,
            // 192 bytes, after block 10, so card layout mirrors WriteData offsets and bytes
            // 128–191 are not written.
            byte[] left = WriteData.Skip(0).Take(128).ToArray();
            byte[] right = WriteData.Skip(192).Take(133).ToArray();


            splitList.Add(left);
            splitList.Add(right);
            float valueTemp = 1.0f / (float)(splitList.Count + 0.2);

            // GetProductsModel authenticates again and reads the first 200 bytes, so this check
            // costs an extra card round trip before any block is written.
            if (GetProductsModel() != ProductsModel)
            {
                ErrContent = (string)Application.Current.TryFindResource("ProductsModelErr");
                return false;
            }
            ISO14443A_IMPARAM writeParam = new ISO14443A_IMPARAM();
            writeParam.uid.uid = new byte[10];
            writeParam.block = new byte[1024];
            writeParam.antNum = imOperationParams.antNum;
            writeParam.antWorkTime = imOperationParams.antWorkTime;
            writeParam.opMode = 0x02;
            writeParam.opTimeout = imOperationParams.opTimeout;

            for (int i = 0; i < splitList.Count; i++)
            {
                if (i == 0)
                {
                    writeParam.blockAddr = 10;
                }
                else
                {
                    writeParam.blockAddr = (uint)(10 + i * 48);
                }

                // Block counts truncate; a 133-byte slice writes 33 blocks, that is 132 bytes.
                writeParam.blockNum = (uint)(splitList[i].Length / 4);

                Array.Copy(splitList[i], writeParam.block, splitList[i].Length);
                while (bOperatingSerial) { };
                bOperatingSerial = true;
                int imWrite = hfReaderDll.iso14443AImOperation(DeviceInUsing.serialDevice,
                            arrayUInt16[0],

                            arrayUInt16[1], ref writeParam,
                            hfReaderDll.imCallback, sendBuffer, rcvBuffer);
                bOperatingSerial = false;
                if (imWrite > 0 && writeParam.result.flag == 0 && writeParam.blockNum > 0)
                {
                    WriteCount += 1;
                    DataHandleProgress = valueTemp * WriteCount;

                    Console.WriteLine("写入下标：{0},写入块：{1}", writeParam.blockAddr, writeParam.blockNum);
                }

            }
            if (WriteCount == splitList.Count)
            {
                write = true;
            }
            else
            {
                ErrContent = (string)Application.Current.TryFindResource("WriteMutilated");

                return false;
            }
            // Verification reads from block 8, so WriteData[192] at block 58 appears at
            // readbox[200]; OperationNumberBytes must reach 200 + Realdata.Length, 328 by default,
            // for this comparison to stay in range.
            Checking = true;
            byte[] readbox=  CardRead();
            Console.WriteLine(readbox);
            for (int i = 0; i < Realdata.Length; i++)
            {
                if (readbox[200 + i] != Realdata[i])
                {
                    ErrContent = (string)Application.Current.TryFindResource("WriteMutilated");

                    Checking = false;
                    write= false;
                    return write;
                }
            }
            Checking = false;
            if (ISBatch)
            {
                // The UID is stored at the current count before incrementing, because the
                // increment may end the batch when the plan is reached.
                BatchCardList[ActualQuantity] = CardNO;
                ActualQuantity++;
                //保证显示到100%
                DataHandleProgress = 1.0f;
                playTool.Play_Beep(3200, 100);
            }
            return write;

        }


        /// <summary>
        /// 磁卡数据
        /// </summary>
        private bool MagneticCardData()
        {
            bool result = false;
            // CardWrite returning false ends the loop after reopening ports, which acts only when
            // no reader is currently registered. An exception is retried once; a second one raises
            // ExceptionAbort and is rethrown to the batch thread, whose catch ends the loop.
            int retryCount = 1;//重试次数
            bool result1 = false;
            do
            {
                try
                {

                    result = CardWrite();
                    if (!result)
                    {
                        Exception exception = new Exception(ErrContent);
                        OpenSerialPort();
                    }
                    result1 = true;
                }
                catch (Exception)
                {
                    if (retryCount++ > 1)
                    {
                        BaseEventArgs arg = new BaseEventArgs { Message = MessageType.ExceptionAbort, Result = true };
                        Object s = new object();

                        OnEventNotification(s, arg);
                        throw;
                    }

                }
            }

            while (result1 == false);
            return result;
        }

        #endregion
        #region 批处理写入

        private void PollingWriteTask()
        {

            // A thread is started only when none is alive, so toggling ISBatch quickly reuses a
            // running worker instead of starting a second one.
            ActualQuantity = 0;
            if (WriteTask == null || !WriteTask.IsAlive)
            {
                WriteTask = new Thread(() =>   //通过线程实现后台写入无需轮询等待写入实现自动删减读取
                  {
                      try
                      {
                          while (ISBatch)
                          {
                              // Each pass waits for the resume signal, makes one write attempt,
                              // reports it as WriteTag with a timestamp and sleeps
                              // PollingFrequency milliseconds; any exception ends the thread
                              // without a message.
                              ma.WaitOne();
                              BaseEventArgs arg = new BaseEventArgs { Message = MessageType.WriteTag, Result = MagneticCardData(), TransferData = DateTime.Now };
                              Object s = new object();

                              OnEventNotification(s, arg);

                              Thread.Sleep(PollingFrequency);
                          }
                      }
                      catch (ThreadInterruptedException)
                      {

                      }
                      catch (Exception)
                      {

                      }
                  });
                WriteTask.Start();
            }

        }


        #endregion
        #region//凭证查询
        /// <summary>
        /// 实现读取NFC中数据块区的型号等
        /// </summary>
        /// <returns>型号</returns>
        public string GetProductsModel()
        {
            string result = "";
            if (Decryption())
            {
                GetTop200Byte();
                // The model is the 32 bytes starting at offset 135 of the first 200 bytes, decoded
                // as UTF-8 with NUL characters removed; authentication failure returns an empty
                // string.
                result = Encoding.UTF8.GetString(Top200Byte.Skip(135).Take(32).ToArray()).Replace("\0","");
            }
            else
            {
                return result;
            }
            return result;
        }

        /// <summary>
        /// 读取从0到200字节的数据
        /// </summary>
        /// <returns></returns>
        public byte[] GetTop200Byte()
        {
            byte[] result = new byte[200];
            ushort[] arrayUInt16 = new ushort[2] { 0, 1 };
            // Remembers whether the radio was on so that only a radio switched on here is switched
            // off again afterwards.
            bool radioWasOn = RadioFrequencySwitch;
            OpenRadioFrequency();

            if (Decryption())
            {
                ISO14443A_IMPARAM readParam = new ISO14443A_IMPARAM();
                readParam.uid.uid = new byte[10];

                readParam.block = new byte[1024];
                readParam.antNum = imOperationParams.antNum;
                readParam.antWorkTime = imOperationParams.antWorkTime;
                readParam.opMode = 0x01;
                readParam.opTimeout = imOperationParams.opTimeout;
                readParam.blockAddr = 0x08;
                // 52 blocks from block 8 return 208 bytes, of which the first 200 are kept.
                readParam.blockNum = 52;
                while (bOperatingSerial) { };
                bOperatingSerial = true;

                int imRead = hfReaderDll.iso14443AImOperation(DeviceInUsing.serialDevice,
                                        arrayUInt16[0],

                                        arrayUInt16[1], ref readParam, hfReaderDll.imCallback, sendBuffer, rcvBuffer);
                bOperatingSerial = false;
                if (imRead > 0)
                {
                    ErrContent = "";
                    Array.Copy(readParam.block, 0, result, 0, 200);
                }
                else
                {
                    ErrContent = (string)Application.Current.TryFindResource("ProductsModelErr");
                }
            }
            if (!radioWasOn)
            {
                CloseRadioFrequency();
            }

            // Top200Byte is replaced even when the read failed, in which case it holds 200 zero
            // bytes.
            this.Top200Byte = result;
            return result;
        }

        #endregion
        #region 关闭与释放

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {

            // Closes every listed reader handle and clears the selection; the list itself is
            // emptied by RefreshDeviceList, not here.
            if (Equipmentavailable)
            {
                foreach (NFCDeviceInfo deviceInfo in DeviceList)
                {
                    hfReaderDll.hfReaderClosePort(deviceInfo.serialDevice);
                    DeviceInUsing = null;

                    Equipmentavailable = false;

                }
            }
        }

        #endregion
    }

    /// <summary>
    /// 创建一个对象来储存当前设备信息。
    /// </summary>
    public class NFCDeviceInfo
    {
        //产品字符串
        public string ProductString { get; }
        //设备路径
        public string DevicePath { get; }


        /// <summary>
        /// 串口地址
        /// </summary>
        public int serialDevice { get; set; }
        /// <summary>
        /// ProductString is "STATION-NFC " plus the port name, DevicePath is the running index from
        /// OpenSerialPort, and serialDevice is the handle from hfReaderOpenPort that every native
        /// call uses.
        /// </summary>
        public NFCDeviceInfo(string productString, string devicePath, int SerialDevice)
        {
            ProductString = productString;
            DevicePath = devicePath;
            serialDevice = SerialDevice;
        }

    }
}

/*
 * Decodes the monitor-status reply of two MCUs and exposes it as bindable WPF properties: the
 * calibrated temperatures, supply voltages, fault text and LED brushes. SetValue_MCU1 and
 * SetValue_MCU2 each unpack one 20-byte block into private raw fields. ConvertValue then combines
 * the two sets of raw fields into display values. ConvertValue should therefore run after both
 * setters have been fed the current frame, or it mixes new and stale readings. The T1, T2,
 * V_PWR_In and V_PWR_Coil setters smooth the values by averaging batches of samples, so each
 * displayed value changes only once per batch.
 */
using LocalTool;
using LocalTool.BaseINotify;
using LocalTool.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SaftyRelay8903.Complier
{
    public partial class CCommData_MonitorStatus_8501 : BaseModel, CommUart.ICommData_MonitorStatus
    {
        /// <summary>
        /// Register address and byte count of the monitor block, returned to the communication
        /// layer through GetDataAddress and GetDataLength; both SetValue methods reject any array
        /// whose length is not LENGTH_Monitor.
        /// </summary>
        public const ushort ADDRESS_Monitor = 0x01E4;
        public const byte LENGTH_Monitor = 20;

        /// <summary>
        /// Holds ten LED view models, created in the constructor. ConvertValue writes indexes 0-4
        /// from MCU1 and 5-9 from MCU2, so the list must keep at least ten entries.
        /// </summary>
        public ObservableCollection<COperateLED> ListLed;
        #region private field 

        /// <summary>
        /// Localized fault messages, where index i is the text for fault bit i of the dev_fault
        /// byte; the order of the Add calls in the constructor defines this mapping.
        /// </summary>
        List<string> arrayDevFault = new List<string>();
        private bool _isConnected;
        private SolidColorBrush _pwrBackground = Brushes.LightGray;
        private SolidColorBrush _err1Background = Brushes.LightGray;
        private SolidColorBrush _err2Background = Brushes.LightGray;

        private int _Err1LedStatus;
        private int _Err2LedStatus;

        /// <summary>
        /// Raw fields filled byte for byte by SetValue_MCU1 and SetValue_MCU2 and read only by
        /// ConvertValue; each name ends with the MCU it came from.
        /// </summary>
        private byte mcu_addr_MCU1;
        private byte mcu_addr_MCU2;
        private byte dev_fault_MCU1;
        private byte dev_fault_MCU2;
        private byte status_LED_MCU1_1;
        private byte status_LED_MCU2_1;
        private byte status_LED_MCU1_2;
        private byte status_LED_MCU2_2;
        private byte status_LED_MCU1_3;
        private byte status_LED_MCU2_3;
        private byte status_LED_MCU1_4;
        private byte status_LED_MCU2_4;
        private byte status_LED_MCU1_5;
        private byte status_LED_MCU2_5;
        private byte status_LED_MCU1_6;
        private byte status_LED_MCU2_6;
        private ushort run_Temper_MCU1;
        private ushort run_Temper_MCU2;
        private ushort powerIn_MCU1;
        private ushort powerIn_MCU2;
        private ushort powerCoil_MCU1;
        private ushort powerCoil_MCU2;
        private ushort adc_vref_MCU1;
        private ushort adc_vref_MCU2;
        private ushort temper_vrefint_cal_MCU1;
        private ushort temper_vrefint_cal_MCU2;
        private ushort temper_ts_cal1_MCU1;
        private ushort temper_ts_cal1_MCU2;
        private string strFaultMCU1;
        private string strFaultMCU2;
        double _t1;
        double _t2;

        /// <summary>
        /// Sample buffers for the averaging setters; null until the first assignment, which is
        /// shown directly instead of being buffered alone.
        /// </summary>
        List<double> _listT1;
        List<double> _listT2;

        double _v_PWR_In;
        double _v_PWR_Coil;

        List<double> _list_V_PWR_In;
        List<double> _list_V_PWR_Coil;
        #endregion

        #region Clorr

        public bool m_isConnected
        {
            get
            {
                return _isConnected;
            }
            // Besides storing the flag, a true value paints the power indicator with a new green
            // brush and false resets it to light gray, so a binding to m_PWRBackground follows the
            // connection state.
            set
            {
                _isConnected = value;
                if (value)
                {
                    m_PWRBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#89C980"));
                }
                else
                {
                    m_PWRBackground = Brushes.LightGray;
                }   
                OnPropertyChanged("m_isConnected");
            }
        }
        /// <summary>
        /// 电源状态
        /// </summary>
        public SolidColorBrush m_PWRBackground
        {
            get
            {
                return _pwrBackground;
            }

            set
            {
                _pwrBackground = value;
                OnPropertyChanged("m_PWRBackground");
            }
        }
        public SolidColorBrush m_ERR1Background
        {
            get
            {
                return _err1Background;
            }

            set
            {
                _err1Background = value;
                OnPropertyChanged("m_ERR1Background");
            }
        }

        public SolidColorBrush m_ERR2Background
        {
            get
            {
                return _err2Background;
            }

            set
            {
                _err2Background = value;
                OnPropertyChanged("m_ERR2Background");
            }
        }
        /// <summary>
        /// CPU1 LED指示灯状态
        /// </summary>
        private int m_Err1LedStatus
        {
            get
            {
                return _Err1LedStatus;
            }

            // 0 selects light gray and 1 selects red; any other code keeps the previous brush but
            // still stores the code and raises the notification.
            set
            {
                _Err1LedStatus = value;
                switch (value)
                {
                    case 0:
                        m_ERR1Background = Brushes.LightGray;
                        break;
                    case 1:
                        m_ERR1Background = Brushes.Red;
                        break;
                    default:
                        break;
                }
                m_ERR1Background.Freeze();
                OnPropertyChanged("m_Err1LedStatus");
            }
        }
        /// <summary>
        /// CPU2 LED指示灯状态
        /// </summary>
        private int m_Err2LedStatus
        {
            get
            {
                return _Err2LedStatus;
            }

            set
            {
                _Err2LedStatus = value;
                switch (value)
                {
                    case 0:
                        m_ERR2Background = Brushes.LightGray;
                        break;
                    case 1:
                        m_ERR2Background = Brushes.Red;
                        break;
                    default:
                        break;
                }
                m_ERR2Background.Freeze();
                OnPropertyChanged("m_Err2LedStatus");
            }
        }
        #endregion

        /// <summary>
        /// Resource lookups use TryFindResource, so a missing key puts null into the list rather
        /// than throwing.
        /// </summary>
        public CCommData_MonitorStatus_8501()
        {
            //系统自检错误
            //CPU 之间内存比较失败
            //SPI 通信失败
            //Flash读写错误
            //RAM 读写错误
            //上电电压错误
            //回路电压错误
            arrayDevFault.Add(Application.Current.TryFindResource("errMCUSelfCheck") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errCompareRAM") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errSPIComm") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errFlash") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errRAM") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errPowerVol") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errCirVol") as string);
            strFaultMCU1 = Application.Current.TryFindResource("noError") as string;
            strFaultMCU2 = Application.Current.TryFindResource("noError") as string;


            // Exactly ten LEDs are created, matching the five status bytes per MCU that
            // ConvertValue copies into this list.
            ListLed = new ObservableCollection<COperateLED>();
            for (int i = 0; i < 10; i++)
            {
                COperateLED led = new COperateLED();
                ListLed.Add(led);
            }


        }
        public string m_strFaultMCU1
        {
            get
            {
                return strFaultMCU1;
            }

            set
            {
                // An empty string stands for no fault: ConvertValue passes "" when no fault bit is
                // set, and the setter swaps in the localized noError text.
                if (value=="")
                {
                    strFaultMCU1= Application.Current.TryFindResource("noError") as string;
                }
                else
                {
                    strFaultMCU1 = value;
                }
                OnPropertyChanged("m_strFaultMCU1");
            }
        }
        public string m_strFaultMCU2
        {
            get
            {
                return strFaultMCU2;
            }

            set
            {
                if (value=="")
                {
                    strFaultMCU2 = Application.Current.TryFindResource("noError") as string;
                }
                else
                {
                    strFaultMCU2 = value;
                }
                OnPropertyChanged("m_strFaultMCU2");
            }
        }
        /// <summary>
        /// Implements the ICommData_MonitorStatus contract that lets the caller know which register
        /// range to request for this block.
        /// </summary>
        public ushort GetDataAddress()
        {
            return ADDRESS_Monitor;
        }

        public byte GetDataLength()
        {
            return LENGTH_Monitor;
        }
        /// <summary>
        /// 电源工作电压
        /// </summary>
        public double V_PWR_In
        {
            get
            {
                return _v_PWR_In;
            }

            // Averaging scheme: the first value is shown at once and also starts the buffer; later
            // values are only buffered until ten are collected, then their mean is shown and the
            // buffer is cleared. Example: first set 24 shows 24; nine more sets of 26 leave the
            // shown value at 24 until the tenth entry, then it becomes (24+9*26)/10 = 25.8. After
            // that, a change needs ten new samples. PropertyChanged is raised on every set even
            // when the shown value did not move.
            set
            {
                if (_list_V_PWR_In == null)
                {
                    _v_PWR_In = value;
                    _list_V_PWR_In = new List<double>();
                    _list_V_PWR_In.Add(value);
                }
                else
                {
                    _list_V_PWR_In.Add(value);
                    if (_list_V_PWR_In.Count()>=10)
                    {
                        double TEMPV = 0;
                        foreach (var item in _list_V_PWR_In)
                        {
                            TEMPV += item;
                        }
                        _v_PWR_In = TEMPV / _list_V_PWR_In.Count();
                        _list_V_PWR_In.Clear();
                    }
                }

                OnPropertyChanged("V_PWR_In");
            }
        }

        /// <summary>
        /// 设备工作电压
        /// </summary>
        public double V_PWR_Coil
        {
            get
            {
                return _v_PWR_Coil;
            }

            // Same ten-sample averaging as V_PWR_In, applied to the coil voltage.
            set
            {
                if (_list_V_PWR_Coil == null)
                {
                    _v_PWR_Coil = value;
                    _list_V_PWR_Coil = new List<double>();
                    _list_V_PWR_Coil.Add(value);
                }
                else
                {
                    _list_V_PWR_Coil.Add(value);
                    if (_list_V_PWR_Coil.Count() >= 10)
                    {
                        double TEMPV = 0;
                        foreach (var item in _list_V_PWR_Coil)
                        {
                            TEMPV += item;
                        }
                        _v_PWR_Coil = TEMPV / _list_V_PWR_Coil.Count();
                        _list_V_PWR_Coil.Clear();
                    }

                }
                OnPropertyChanged("V_PWR_Coil");
            }
        }

        public double T2
        {
            get
            {
                return _t2;
            }

            // Same ten-sample averaging as V_PWR_In, applied to the MCU2 temperature.
            set
            {
                if (_listT2 == null)
                {
                    _listT2 = new List<double>();
                    _t2 = value;
                    _listT2.Add(value);
                }
                else
                {
                    _listT2.Add(value);
                    if (_listT2.Count() >= 10)
                    {
                        double TEMPV = 0;
                        foreach (var item in _listT2)
                        {
                            TEMPV += item;
                        }
                        _t2 = TEMPV / _listT2.Count();
                        _listT2.Clear();
                    }
                }

                OnPropertyChanged("T2");

            }
        }

        public double T1
        {
            get
            {
                return _t1;
            }

            // Same ten-sample averaging as V_PWR_In, applied to the MCU1 temperature.
            set
            {
                if (_listT1 == null)
                {
                    _t1 = value;
                    _listT1 = new List<double>();
                    _listT1.Add(value);
                }
                else
                {
                    _listT1.Add(value);

                    if (_listT1.Count() >= 10)
                    {
                        double TEMPV = 0;
                        foreach (var item in _listT1)
                        {
                            TEMPV += item;
                        }
                        _t1 = TEMPV / _listT1.Count();
                        _listT1.Clear();
                    }

                }
                OnPropertyChanged("T1");
            }
        }

        /// <summary>
        /// 数据转换
        /// </summary>
        public void ConvertValue()
        {
            try
            {


                // Rescales each MCU's 3.3 reference by the ratio of its calibration count to the
                // measured reference count. Example: cal 1500 and measured 1500 gives 3.3. This is
                // double division, so a zero measured count, as before any data arrives, yields
                // infinity or NaN rather than an exception.
                double VREF1 = 3.3 * temper_vrefint_cal_MCU1 / adc_vref_MCU1;
                double VREF2 = 3.3 * temper_vrefint_cal_MCU2 / adc_vref_MCU2;

                //电源工作电压输入端的电压 （ADC）
                double V_PWR_In_1 = powerIn_MCU1 * VREF1 / 4095.0 * (4.3 + 39.6) / 3.9 + 1;
                // Converts a 12-bit count to volts (count*VREF/4095), then applies the scaling
                // factor. Example with VREF 3.3 and count 1000: 0.8059 V * 43.9 / 3.9 + 1 ≈ 10.07.
                double V_PWR_In_2 = powerIn_MCU2 * VREF2 / 4095.0 * (4.3 + 39.6) / 3.9 + 1;

                //设备工作电压输出端的电压 （ADC）
                double V_PWR_Coil_1 = powerCoil_MCU1 * VREF1 / 4095.0 * (4.3 + 34.5) / 6.8;
                // Same count-to-volts step with a different scale and no offset. Example with VREF
                // 3.3 and count 1000: 0.8059 * 38.8 / 6.8 ≈ 4.60.
                double V_PWR_Coil_2 = powerCoil_MCU2 * VREF2 / 4095.0 * (4.3 + 34.5) / 6.8;

                //温度传感器校准值
                //温度传感器ADC值
                double temp_ts = temper_ts_cal1_MCU1 * VREF1 / 4095.0;
                // Both the calibration count and the running count go through the same
                // count-to-millivolt conversion; their difference is divided by 4.3 and added to
                // 30. Example with VREF 3.3: a running count 53 below calibration gives
                // 53*3.3/4095*1000 ≈ 42.7 mV, /4.3 ≈ 9.9, so about 39.9. Equal counts give exactly
                // 30.
                T1 = ((temp_ts * 1000 - run_Temper_MCU1 * VREF1 / 4095.0 * 1000.0) / 4.3 + 30.00);
                double temp_ts1 = temper_ts_cal1_MCU2 * VREF2 / 4095.0;
                T2 = ((temp_ts1 * 1000 - run_Temper_MCU2 * VREF2 / 4095.0 * 1000.0) / 4.3 + 30.00);


                // The two MCUs' readings are averaged before they enter the smoothing setters, so
                // a zeroed reading from one MCU halves the input.
                V_PWR_In = (V_PWR_In_1 + V_PWR_In_2) / 2;
                V_PWR_Coil = (V_PWR_Coil_1 + V_PWR_Coil_2) / 2;

                //故障指示
                string str = "";
                // Scans fault bits from index 0 upward and stops at the first set bit, so only the
                // lowest-indexed fault message is shown even when several bits are set; no set bit
                // leaves str empty, which the property turns into noError.
                for (int i = 0; i < arrayDevFault.Count(); i++)
                {
                    if (CNumberTool.GetBitValue(dev_fault_MCU1, (ushort)i))
                    {
                        if (str != "")
                        {
                            str += "\r\n";
                        }
                        str += arrayDevFault[i];
                        break;
                    }
                }
                m_strFaultMCU1 = str;
                str = "";
                for (int i = 0; i < arrayDevFault.Count(); i++)
                {
                    if (CNumberTool.GetBitValue(dev_fault_MCU2, (ushort)i))
                    {
                        if (str != "")
                        {
                            str += "\r\n";
                        }
                        str = arrayDevFault[i];
                        break;
                    }
                }
                m_strFaultMCU2 = str;
                // The link counts as connected as long as either MCU reports a nonzero
                // input-voltage count; only both being zero turns the indicator gray.
                if (powerIn_MCU1 == 0 && powerIn_MCU2 == 0)
                {
                    m_isConnected = false;
                }
                else
                {
                    m_isConnected = true;
                }
                
                // The sixth LED status byte of each MCU drives the separate error indicator
                // brushes rather than an entry in ListLed.
                m_Err1LedStatus = status_LED_MCU1_6;
                m_Err2LedStatus = status_LED_MCU2_6;

                // Status bytes 1-5 of MCU1 fill LEDs 0-4, and those of MCU2 fill LEDs 5-9; each
                // assignment updates that LED's brush and ON-label visibility.
                ListLed[0].m_LedStatus = status_LED_MCU1_1;
                ListLed[1].m_LedStatus = status_LED_MCU1_2;
                ListLed[2].m_LedStatus = status_LED_MCU1_3;
                ListLed[3].m_LedStatus = status_LED_MCU1_4;
                ListLed[4].m_LedStatus = status_LED_MCU1_5;


                ListLed[5].m_LedStatus = status_LED_MCU2_1;
                ListLed[6].m_LedStatus = status_LED_MCU2_2;
                ListLed[7].m_LedStatus = status_LED_MCU2_3;
                ListLed[8].m_LedStatus = status_LED_MCU2_4;
                ListLed[9].m_LedStatus = status_LED_MCU2_5;

            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// 设置0x01E4连续值
        /// </summary>
        /// <param name="bytes"></param>
        public void SetValue_MCU1(byte[] bytes)
        {
            // The length is checked before anything is read, so a short or long array changes no
            // field and throws with the localized errInvalidDataLength text.
            if (bytes.Count() != LENGTH_Monitor)
            {
                throw new Exception(Application.Current.FindResource("errInvalidDataLength") as string);
            }
            try
            {
                // Byte layout: [0] fault bitmask, [1] MCU address, [2..7] LED status codes 1-6,
                // followed by six 16-bit words at offsets 8 to 18.
                dev_fault_MCU1 = bytes[0];
                mcu_addr_MCU1 = bytes[1];
                status_LED_MCU1_1 = bytes[2];
                status_LED_MCU1_2 = bytes[3];
                status_LED_MCU1_3 = bytes[4];
                status_LED_MCU1_4 = bytes[5];
                status_LED_MCU1_5 = bytes[6];
                status_LED_MCU1_6 = bytes[7];

                // BitConverter reads in the machine's byte order, which is little-endian on the
                // usual Windows targets, so each word is low byte first.
                run_Temper_MCU1 = BitConverter.ToUInt16(bytes, 8);
                powerIn_MCU1 = BitConverter.ToUInt16(bytes, 10);
                powerCoil_MCU1 = BitConverter.ToUInt16(bytes, 12);
                adc_vref_MCU1 = BitConverter.ToUInt16(bytes, 14);

                temper_vrefint_cal_MCU1 = BitConverter.ToUInt16(bytes, 16);
                temper_ts_cal1_MCU1 = BitConverter.ToUInt16(bytes, 18);

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same 20-byte layout and length check as SetValue_MCU1, filling the MCU2 set of raw
        /// fields.
        /// </summary>
        public void SetValue_MCU2(byte[] bytes)
        {
             if (bytes.Count() != LENGTH_Monitor)
            {
                throw new Exception(Application.Current.FindResource("errInvalidDataLength") as string);
            }
            try
            {
                dev_fault_MCU2 = bytes[0];
                mcu_addr_MCU2 = bytes[1];
                status_LED_MCU2_1 = bytes[2];
                status_LED_MCU2_2 = bytes[3];
                status_LED_MCU2_3 = bytes[4];
                status_LED_MCU2_4 = bytes[5];
                status_LED_MCU2_5 = bytes[6];
                status_LED_MCU2_6 = bytes[7];

                run_Temper_MCU2 = BitConverter.ToUInt16(bytes, 8);
                powerIn_MCU2 = BitConverter.ToUInt16(bytes, 10);
                powerCoil_MCU2 = BitConverter.ToUInt16(bytes, 12);
                adc_vref_MCU2 = BitConverter.ToUInt16(bytes, 14);

                temper_vrefint_cal_MCU2 = BitConverter.ToUInt16(bytes, 16);
                temper_ts_cal1_MCU2 = BitConverter.ToUInt16(bytes, 18);

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// View model for one front-panel LED: a status code is turned into a background brush and
        /// the visibility of an ON label.
        /// </summary>
        public class COperateLED :BaseModel
        {
            #region Private field

            private Visibility _OnVisibility = Visibility.Hidden;
            private SolidColorBrush _Background = Brushes.LightGray;
            private int _LedStatus;
            #endregion

            public Visibility m_ONVisibility
            {
                get
                {
                    return _OnVisibility;
                }

                set
                {
                    _OnVisibility = value;
                    OnPropertyChanged("m_ONVisibility");
                }
            }

            public SolidColorBrush m_Background
            {
                get
                {
                    return _Background;
                }

                set
                {
                    _Background = value;
                    OnPropertyChanged("m_Background");
                }
            }
            /// <summary>
            /// LED灯状态，0 灭，1 绿灯，2 熄灭文字（ON）
            /// </summary>
            public int m_LedStatus
            {
                get
                {
                    return _LedStatus;
                }

                set
                {
                    _LedStatus = value;
                    // Codes: 0 is gray with the label hidden, 1 is green (#89C980, a new brush
                    // each time) with the label hidden, and 2 is gray with the ON label visible.
                    // Any other code keeps the previous look but is still stored and notified.
                    switch (value)
                    {
                        case 0:
                            m_Background = Brushes.LightGray;
                            m_ONVisibility = Visibility.Hidden;
                            break;
                        case 1:
                            m_Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#89C980"));
                            m_ONVisibility = Visibility.Hidden;
                            break;
                        case 2:
                            m_Background = Brushes.LightGray;
                            m_ONVisibility = Visibility.Visible;
                            break;
                        default:
                            break;
                    }
                    OnPropertyChanged("m_LedStatus");
                }
            }

        }
    }
}

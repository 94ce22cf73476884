/*
 * Holds the 20-byte status blocks read separately from two MCUs and turns them into display
 * values: LED states, supply and coil voltages, two temperatures, fault texts and a power
 * indicator. SetValue_MCU1 and SetValue_MCU2 only store raw fields. ConvertValue must run
 * afterwards to compute and publish anything, and it always combines both MCUs' latest stored
 * fields, which are zero until that MCU's block has been set. The voltage and temperature
 * properties smooth their input by averaging batches of ten. Every public setter raises a
 * property-change notification for WPF bindings.
 */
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
    public class CCommData_MonitorStatus_8903 : BaseModel, CommUart.ICommData_MonitorStatus
    {
        /// <summary>
        /// One LED whose numeric status drives a background brush and the visibility of an ON
        /// marker.
        /// </summary>
        public class COperateLED : BaseModel
        {
            private Visibility _OnVisibility = Visibility.Hidden;
            public Visibility m_ONVisibility
            {
                get { return _OnVisibility; }
                set
                {
                    _OnVisibility = value;
                    OnPropertyChanged("m_ONVisibility");
                }
            }


            private SolidColorBrush _Background = Brushes.LightGray;
            public SolidColorBrush m_Background
            {
                get { return _Background; }
                set
                {
                    _Background = value;
                    OnPropertyChanged("m_Background");
                }
            }

            private int _LedStatus = 0;
            public int m_LedStatus
            {
                get { return _LedStatus; }
                set
                {
                    _LedStatus = value;
                    // Status 0 is grey, 1 is green, and 2 is grey with the ON marker shown. Any
                    // other value is stored but leaves the brush and visibility unchanged.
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
                    }

                    OnPropertyChanged("m_LedStatus");
                }
            }
        }

        /// <summary>
        /// Ten LEDs, one per input channel. ConvertValue fills entries 0–4 from MCU1's LED bytes
        /// 1–5 and entries 5–9 from MCU2's.
        /// </summary>
        public ObservableCollection<COperateLED> ListLed;

        #region 公共外部变量寄存器读取：20字节(地址412) 
        public const ushort ADDRESS_Monitor = 412;
        /// <summary>
        /// Layout: byte 0 is the address, byte 1 the fault flags, bytes 2–7 six LED states, then
        /// six unsigned 16-bit readings at offsets 8–19 (8 + 12 = 20).
        /// </summary>
        public const byte LENGTH_Monitor = 20;
        #endregion

        private bool _isConnected = false;
        /// <summary>
        /// Set by ConvertValue from the power-in readings. The setter recolours the PWR indicator:
        /// green when true, grey when false.
        /// </summary>
        public bool m_isConnected
        {
            get { return _isConnected; }
            set
            {
                _isConnected = value;
                if (value == true)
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

        private int _Err1LedStatus = 0;

        private SolidColorBrush _pwrBackground = Brushes.LightGray;
        public SolidColorBrush m_PWRBackground
        {
            get { return _pwrBackground; }
            set
            {
                _pwrBackground = value;
                OnPropertyChanged("m_PWRBackground");
            }
        }

        private SolidColorBrush _err1Background = Brushes.LightGray;
        public SolidColorBrush m_ERR1Background
        {
            get { return _err1Background; }
            set
            {
                _err1Background = value;
                OnPropertyChanged("m_ERR1Background");
            }
        }

        private SolidColorBrush _err2Background = Brushes.LightGray;
        public SolidColorBrush m_ERR2Background
        {
            get { return _err2Background; }
            set
            {
                _err2Background = value;
                OnPropertyChanged("m_ERR2Background");
            }
        }

        /// <summary>
        /// ERR1 / ERR2 blink (LED status 2)
        /// </summary>
        public Visibility m_ERR1ONVisibility => m_Err1LedStatus == 2 ? Visibility.Visible : Visibility.Hidden;
        public Visibility m_ERR2ONVisibility => m_Err2LedStatus == 2 ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// 0 gives a grey ERR1 background and 1 gives red. Status 2 (or any other value) leaves the
        /// brush unchanged and only affects m_ERR1ONVisibility. That computed property has no
        /// setter, so its change must be announced here.
        /// </summary>
        private int m_Err1LedStatus
        {
            get
            { return _Err1LedStatus; }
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
                }
                m_ERR1Background.Freeze();

                OnPropertyChanged("m_Err1LedStatus");
                OnPropertyChanged("m_ERR1ONVisibility");
            }
        }

        private int _Err2LedStatus = 0;
        /// <summary>
        /// Same mapping as m_Err1LedStatus, applied to the ERR2 brush and m_ERR2ONVisibility.
        /// </summary>
        private int m_Err2LedStatus
        {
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
                }
                m_ERR2Background.Freeze();

                OnPropertyChanged("m_Err2LedStatus");
                OnPropertyChanged("m_ERR2ONVisibility");
            }

            get { return _Err2LedStatus; }
        }

        #region 调试：MCU1状态参数
        /// <summary>
        /// Fault texts indexed by bit number of a dev_fault byte, in the order the constructor adds
        /// them.
        /// </summary>
        private List<string> arrayDevFault;
        private byte mcu_addr_MCU1;//MCU地址
        private byte mcu_addr_MCU2;//MCU地址

        private byte dev_fault_MCU1;//MCU错误信息
        private byte dev_fault_MCU2;//MCU错误信息

        private string strFaultMCU1;
        /// <summary>
        /// An empty value is replaced by the noError resource text, so ConvertValue can pass ""
        /// when no fault bit is set.
        /// </summary>
        public string m_strFaultMCU1
        {
            set
            {
                if (value == "")
                    strFaultMCU1 = Application.Current.TryFindResource("noError") as string;
                else
                    strFaultMCU1 = value;

                OnPropertyChanged("m_strFaultMCU1");
            }
            get { return strFaultMCU1; }
        }

        private string strFaultMCU2;
        public string m_strFaultMCU2
        {
            set
            {
                if (value == "")
                    strFaultMCU2 = Application.Current.TryFindResource("noError") as string;
                else
                    strFaultMCU2 = value;

                OnPropertyChanged("m_strFaultMCU2");
            }
            get { return strFaultMCU2; }
        }

        /// <summary>
        /// LED bytes 1–5 of each MCU feed ListLed; byte 6 feeds that MCU's ERR LED.
        /// </summary>
        private byte status_LED_MCU1_1;//LED状态
        private byte status_LED_MCU2_1;

        private byte status_LED_MCU1_2;//LED状态
        private byte status_LED_MCU2_2;

        private byte status_LED_MCU1_3;//LED状态
        private byte status_LED_MCU2_3;

        private byte status_LED_MCU1_4;//LED状态
        private byte status_LED_MCU2_4;

        private byte status_LED_MCU1_5;//LED状态
        private byte status_LED_MCU2_5;

        private byte status_LED_MCU1_6;//LED状态
        private byte status_LED_MCU2_6;

        /// <summary>
        /// The readings below are raw 16-bit counts. They stay unconverted until ConvertValue
        /// scales them into volts and degrees.
        /// </summary>
        private ushort run_Temper_MCU1;//工作温度
        private ushort run_Temper_MCU2;

        private ushort powerIn_MCU1;//电源电压检测 
        private ushort powerIn_MCU2;

        private ushort powerCoil_MCU1;//线圈电压检测
        private ushort powerCoil_MCU2;

        private ushort adc_vref_MCU1;//内置参考电压     
        private ushort adc_vref_MCU2;

        private ushort temper_vrefint_cal_MCU1;//内部参考电压    
        private ushort temper_vrefint_cal_MCU2;

        private ushort temper_ts_cal1_MCU1;//内部参考温度   
        private ushort temper_ts_cal1_MCU2;

        #endregion

        #region 转换后的参数值
        /// <summary>
        /// The order of the seven texts below fixes the bit mapping: bit 0 maps to the first text
        /// and bit 6 to the last. Bit 7 of a fault byte has no text and is never reported.
        /// </summary>
        public CCommData_MonitorStatus_8903()
        {
            arrayDevFault = new List<string>();
            arrayDevFault.Add(Application.Current.TryFindResource("errMCUSelfCheck") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errCompareRAM") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errSPIComm") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errFlash") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errRAM") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errPowerVol") as string);
            arrayDevFault.Add(Application.Current.TryFindResource("errCirVol") as string);

            strFaultMCU1 = Application.Current.TryFindResource("noError") as string;
            strFaultMCU2 = Application.Current.TryFindResource("noError") as string;

            ListLed = new ObservableCollection<COperateLED>();

            // One LED per input channel, matching the ten assignments in ConvertValue.
            for (int i = 0; i < CCommData_MonitorOperate_8903.InCount; i++)
            {
                ListLed.Add(new COperateLED());
            }
        }
        #endregion

        #region ICommData_MonitorStatus 接口成员

        public ushort GetDataAddress()
        {
            return ADDRESS_Monitor;
        }

        public byte GetDataLength()
        {
            return LENGTH_Monitor;
        }

        private double _v_PWR_In;
        /// <summary>
        /// The first value is shown immediately and starts the sample list. After that, values are
        /// only collected until the list holds ten, then the shown value becomes their mean and the
        /// list empties. For example, the first average arrives on the tenth set and includes the
        /// first value, and each later average covers exactly ten sets. A notification fires on
        /// every set, even when the shown value is unchanged.
        /// </summary>
        public double V_PWR_In
        {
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

                    if (_list_V_PWR_In.Count() >= 10)
                    {
                        double Sum = 0;
                        foreach (double d in _list_V_PWR_In)
                        {
                            Sum += d;
                        }

                        _v_PWR_In = Sum / _list_V_PWR_In.Count();
                        _list_V_PWR_In.Clear();
                    }
                }

                OnPropertyChanged("V_PWR_In");
            }
            get
            {
                return _v_PWR_In;
            }
        }

        private double _v_PWR_Coil;
        /// <summary>
        /// Same ten-sample batching as V_PWR_In, for the coil voltage.
        /// </summary>
        public double V_PWR_Coil
        {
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
                        double Sum = 0;
                        foreach (double d in _list_V_PWR_Coil)
                        {
                            Sum += d;
                        }

                        _v_PWR_Coil = Sum / _list_V_PWR_Coil.Count();
                        _list_V_PWR_Coil.Clear();
                    }
                }

                OnPropertyChanged("V_PWR_Coil");
            }
            get
            {
                return _v_PWR_Coil;
            }
        }

        private double _t2;
        /// <summary>
        /// Same ten-sample batching as V_PWR_In, for the second MCU's temperature.
        /// </summary>
        public double T2
        {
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
                        double Sum = 0;
                        foreach (double d in _listT2)
                        {
                            Sum += d;
                        }

                        _t2 = Sum / _listT2.Count();
                        _listT2.Clear();
                    }
                }

                OnPropertyChanged("T2");
            }
            get
            {
                return _t2;
            }
        }

        private double _t1;
        /// <summary>
        /// Same ten-sample batching as V_PWR_In, for the first MCU's temperature.
        /// </summary>
        public double T1
        {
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
                        double Sum = 0;
                        foreach (double d in _listT1)
                        {
                            Sum += d;
                        }

                        _t1 = Sum / _listT1.Count();
                        _listT1.Clear();
                    }
                }

                OnPropertyChanged("T1");
            }
            get
            {
                return _t1;
            }
        }

        /// <summary>
        /// A null list means no sample has been set yet; the setters use it to show their first
        /// value without averaging.
        /// </summary>
        List<double> _listT1;
        List<double> _listT2;

        List<double> _list_V_PWR_In;
        List<double> _list_V_PWR_Coil;

        /// <summary>
        /// Uses the raw fields stored by both SetValue calls. Results are pushed through the
        /// smoothing setters and the LED and fault properties, so each call updates the whole
        /// status view.
        /// </summary>
        public void ConvertValue()
        {
            try
            {
                //转换后的数据
                double vdd_MCU1 = 3.3 * temper_vrefint_cal_MCU1 / adc_vref_MCU1;
                // VDD = 3.3 × calibration count / measured reference count. For example, 1500 /
                // 1500 gives 3.3. With a zero reference count the double division yields NaN or
                // infinity instead of throwing, and that value then enters the averages.
                double vdd_MCU2 = 3.3 * temper_vrefint_cal_MCU2 / adc_vref_MCU2;

                // A 12-bit count (4095 full scale) times VDD gives volts at the pin, which are
                // scaled by 43.9/3.9 (about 11.26) and offset by 1. For example, count 2000 at VDD
                // 3.3 gives 1.612 V × 11.26 + 1 ≈ 19.14.
                double v_PWR_In_MCU1 = powerIn_MCU1 * vdd_MCU1 / 4095 * 43.9 / 3.9 + 1;
                double v_PWR_In_MCU2 = powerIn_MCU2 * vdd_MCU2 / 4095 * 43.9 / 3.9 + 1;

                // Same pin voltage scaled by 38.8/6.8 (about 5.71). For example, count 2000 at VDD
                // 3.3 gives about 9.20.
                double v_PWR_Coil_MCU1 = powerCoil_MCU1 * vdd_MCU1 / 4095 * 38.8 / 6.8;
                double v_PWR_Coil_MCU2 = powerCoil_MCU2 * vdd_MCU2 / 4095 * 38.8 / 6.8;

                double vtemper_1 = (temper_ts_cal1_MCU1 * vdd_MCU1) / 4095;
                // Takes the difference between the stored and running counts in millivolts,
                // divides it by 4.3 and adds 30. For example, with ts_cal 1000, run_Temper 950 and
                // VDD 3.3: (805.86 - 765.57) / 4.3 + 30 ≈ 39.37.
                T1 = (vtemper_1 * 1000 - run_Temper_MCU1 * vdd_MCU1 / 4095 * 1000) / 4.3 + 30;

                double vtemper_2 = (temper_ts_cal1_MCU2 * vdd_MCU2) / 4095;
                T2 = (vtemper_2 * 1000 - run_Temper_MCU2 * vdd_MCU2 / 4095 * 1000) / 4.3 + 30;

                // Both MCUs' readings are averaged first, and that mean then goes through the
                // ten-sample smoothing.
                V_PWR_In = (v_PWR_In_MCU1 + v_PWR_In_MCU2) / 2;
                V_PWR_Coil = (v_PWR_Coil_MCU1 + v_PWR_Coil_MCU2) / 2;

                //错误信息字符串
                string strFaultList_MCU1 = "";
                // The break stops at the lowest set bit, so only one text is reported. For
                // example, a fault byte 0x06 (bits 1 and 2) yields only the second text, and the
                // line-break join never runs.
                for (int i = 0; i < arrayDevFault.Count(); i++)
                {
                    if (((ushort)dev_fault_MCU1).GetBitValue((ushort)i))
                    {
                        if (strFaultList_MCU1 != "")
                            strFaultList_MCU1 += "\r\n";

                        strFaultList_MCU1 += arrayDevFault[i];
                        break;
                    }
                }
                // An empty result becomes the noError text in the setter.
                m_strFaultMCU1 = strFaultList_MCU1;


                strFaultList_MCU1 = "";
                // Same lowest-set-bit search for MCU2's fault byte.
                for (int i = 0; i < arrayDevFault.Count(); i++)
                {
                    if (((ushort)dev_fault_MCU2).GetBitValue((ushort)i))
                    {
                        if (strFaultList_MCU1 != "")
                            strFaultList_MCU1 += "\r\n";

                        strFaultList_MCU1 = arrayDevFault[i];
                        break;
                    }
                }
                m_strFaultMCU2 = strFaultList_MCU1;

                // The power indicator is on if either MCU reports a nonzero power-in count.
                if (powerIn_MCU1 == 0 && powerIn_MCU2 == 0)
                    m_isConnected = false;
                else
                    m_isConnected = true;

                // The sixth LED byte of each MCU drives its ERR LED.
                m_Err1LedStatus = status_LED_MCU1_6;
                m_Err2LedStatus = status_LED_MCU2_6;

                // The first five LED bytes of MCU1 fill entries 0–4 and those of MCU2 fill entries
                // 5–9.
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
        /// Checks the length, then copies MCU1's block into its raw fields using the layout above.
        /// The 16-bit values are read in host byte order. Nothing visible changes until
        /// ConvertValue runs.
        /// </summary>
        public void SetValue_MCU1(byte[] bytes)
        {
            if (bytes.Count() != LENGTH_Monitor)
            {
                // The message is the resource key itself, not a looked-up text.
                throw new Exception("errInvalidDataLength");
            }

            try
            {
                mcu_addr_MCU1 = bytes[0];
                dev_fault_MCU1 = bytes[1];

                status_LED_MCU1_1 = bytes[2];
                status_LED_MCU1_2 = bytes[3];
                status_LED_MCU1_3 = bytes[4];
                status_LED_MCU1_4 = bytes[5];
                status_LED_MCU1_5 = bytes[6];
                status_LED_MCU1_6 = bytes[7];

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
        /// Same length check and layout as SetValue_MCU1, stored into the MCU2 fields.
        /// </summary>
        public void SetValue_MCU2(byte[] bytes)
        {
            if (bytes.Count() != LENGTH_Monitor)
            {
                throw new Exception("errInvalidDataLength");
            }

            try
            {
                mcu_addr_MCU2 = bytes[0];
                dev_fault_MCU2 = bytes[1];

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
        #endregion
    }
}

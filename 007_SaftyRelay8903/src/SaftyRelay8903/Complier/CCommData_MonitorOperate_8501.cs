/*
 * Turns a fixed 40-byte monitor block into display entries for each I/O channel and into
 * function-block truth values, then copies them into the modules of a logic diagram.
 * GetDataAddress and GetDataLength report where the block is read from (0x01BC) and how long it
 * is. SetValue parses the first frame and calls DataConvert for the on/off states and fault texts;
 * then it fills in the frequency and analog readings. SetValueMCU2 adds two more frequencies from
 * a second frame. The Update methods read the state those calls leave behind, and productName
 * decides which channel slots each reading fills.
 */
using LocalTool.BaseINotify;
using LocalTool.Tools;
using SaftyRelay8903.CommUart;
using SaftyRelay8903.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace SaftyRelay8903.Complier
{
    public partial class CCommData_MonitorOperate_8501 : BaseModel, ICommData_MonitorOperate
    {
        /// <summary>
        /// One displayed channel: m_bValue is the logic state that goes into the diagram,
        /// m_strValue is the text shown, m_strStatus holds fault text, and the two brushes follow
        /// the text.
        /// </summary>
        public class COperateValue : BaseModel
        {
            private bool bValue;
            public bool m_bValue
            {
                get { return bValue; }
                set { bValue = value; OnPropertyChanged("m_bValue"); }
            }
            public string m_strValue
            {
                get { return strValue; }
                set
                {
                    // Returning early on unchanged text means a repeated frame neither rebuilds
                    // the brushes nor raises a notification.
                    if ( strValue == value )
                    {
                        return;
                    }
                    strValue = value;
                    // Only the exact texts OFF and ON change colours. Any other text, such as ERR
                    // or "12.50Hz", keeps the brushes set by the last ON or OFF but is still
                    // shown.
                    if ( value == OFF )
                    {
                        m_PicBackground = Brushes.Black;
                        m_LEDBackground = Brushes.LightGray;
                    }
                    else if ( value == ON )
                    {
                        m_PicBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#89C980"));
                        m_LEDBackground = Brushes.Yellow;
                    }
                    // Freezing makes each brush unmodifiable, which lets WPF use it from threads
                    // other than the one that created it.
                    m_PicBackground.Freeze();
                    m_LEDBackground.Freeze();
                    OnPropertyChanged("m_strValue");
                }
            }
            public string m_strStatus
            {
                get { return strStatus; }
                set
                {
                    strStatus = value;
                    OnPropertyChanged("m_strStatus");
                }
            }
            public SolidColorBrush m_PicBackground
            {
                get { return picBackground; }
                set
                {
                    picBackground = value;
                    OnPropertyChanged("m_PicBackground");
                }
            }
            public SolidColorBrush m_LEDBackground
            {
                get { return ledBackground; }
                set
                {
                    ledBackground = value;
                    OnPropertyChanged("m_LEDBackground");
                }
            }

            /// <summary>
            /// Starts as OFF to match the initial black and light-gray brushes, so the first OFF
            /// assignment returns early and the first ON one is what changes colours.
            /// </summary>
            private string strValue = OFF;
            private string strStatus = "";
            private SolidColorBrush picBackground = new SolidColorBrush(System.Windows.Media.Colors.Black);
            private SolidColorBrush ledBackground = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }
        /// <summary>
        /// Sizes of cInValues and cOutValues. The code indexes inputs up to 8 and outputs up to 5,
        /// so these counts must not shrink.
        /// </summary>
        public const int InCount = 9; 
        public const int OutCount = 6;
        /// <summary>
        /// Number of function-block result bytes at the start of the frame; it also serves as the
        /// base offset for every field after them.
        /// </summary>
        private const int NumMaxFBs = 18;
        public const ushort ADDRESS_Monitor = 0x01BC;
        /// <summary>
        /// Frame layout: bytes 0–17 hold block results, 18 the DI mask, 19 the DO mask, 20–23 p1,
        /// 24–27 sin, 28–31 ao1, 32–35 ao2, 36 and 37 the two output type bytes, and 38–39 the
        /// fault word. That uses exactly 40 bytes.
        /// </summary>
        public const byte LENGTH_Monitor = 40;
        public const string OFF = "OFF";//灰
        public const string ON = "ON";//绿
        public const string ERROR = "ERR";

        /// <summary>
        /// Indexed by a diagram module's m_IndexCalculate minus one, so an index of 1 maps to byte
        /// 0 of the frame.
        /// </summary>
        public bool[] bValueFunc = new bool[ NumMaxFBs ];
        public string productName = "";

        /// <summary>
        /// Each block result byte must be exactly one of these two values; any other byte rejects
        /// the frame.
        /// </summary>
        private const byte bTRUE = 0x55;
        private const byte bFALSE = 0xAA;

        public ObservableCollection<COperateValue> cInValues;
        public ObservableCollection<COperateValue> cOutValues;

        /// <summary>
        /// status_p2 and status_cos are written only by SetValueMCU2. status_ao1 and status_ao2 are
        /// also read by UpdateValuesOutputPort.
        /// </summary>
        private float status_p1;
        private float status_sin;
        private float status_p2;
        private float status_cos;
        private float status_ao1;
        private float status_ao2;
        private string unit;

        /// <summary>
        /// Both collections are filled once here and never resized, so bindings and index-based
        /// access stay valid for the life of the object.
        /// </summary>
        public CCommData_MonitorOperate_8501()
        {
            cInValues = new ObservableCollection<COperateValue>();
            cOutValues = new ObservableCollection<COperateValue>();
            for ( int i = 0; i < InCount; i++ )
                cInValues.Add( new COperateValue() );
            for ( int i = 0; i < OutCount; i++ )
                cOutValues.Add( new COperateValue() );
        }
        public ushort GetDataAddress()
        {
            return ADDRESS_Monitor;
        }

        public byte GetDataLength()
        {
            return LENGTH_Monitor;
        }

        public void SetValue( byte[] bytes )
        {
            // bytes.Count() must equal 40 exactly; a shorter or longer buffer is rejected before
            // any state changes.
            if ( bytes.Count() != CCommData_MonitorOperate_8501.LENGTH_Monitor )
            {
                throw new Exception( Application.Current.FindResource( "errInvalidDataLength" ) as string );
            }
            try
            {
                byte statusDI = bytes[ NumMaxFBs ];
                byte statusDO = bytes[ NumMaxFBs + 1 ];

                // BitConverter reads each float in the host byte order from four consecutive
                // bytes; the offsets are 18 plus 2, 6, 10 and 14.
                status_p1 = BitConverter.ToSingle( bytes, NumMaxFBs + 2 );
                status_sin = BitConverter.ToSingle( bytes, NumMaxFBs + 6 );
                status_ao1 = BitConverter.ToSingle( bytes, NumMaxFBs + 10 );
                status_ao2 = BitConverter.ToSingle( bytes, NumMaxFBs + 14 );

                byte ucIUType1 = bytes[ NumMaxFBs + 18 ];
                byte ucIUType2 = bytes[ NumMaxFBs + 19 ];
                UInt16 status_io_Fault = BitConverter.ToUInt16( bytes, NumMaxFBs + 20 );

                // DataConvert runs before the block bytes are checked, so a frame rejected below
                // has already updated the on/off and fault display, and bValueFunc may be partly
                // overwritten.
                DataConvert( statusDI, statusDO, status_io_Fault );

                for ( int i = 0; i < NumMaxFBs; i++ )
                {
                    if ( bytes[ i ] == bTRUE )
                        bValueFunc[ i ] = true;
                    else if ( bytes[ i ] == bFALSE )
                        bValueFunc[ i ] = false;
                    else
                        throw new Exception( Application.Current.FindResource( "errIllegalMonitorDataRec" ) as string );
                }

                // For an "8501" product, p1 and sin go to input slots 5 and 6; otherwise they go
                // to slots 0 and 2. This complements DataConvert, which places the DI bits in
                // slots 0–4 unless the product is "8502".
                if ( productName.Contains( "8501" ) )
                {
                    // Each slot is first reset to "0.0Hz" with m_bValue false, so a zero reading
                    // shows that text. Only a nonzero reading sets the value, for example 12.5
                    // gives "12.50Hz" and true.
                    cInValues[ 5 ].m_bValue = false;
                    cInValues[ 5 ].m_strValue = $"0.0Hz";
                    cInValues[ 6 ].m_bValue = false;
                    cInValues[ 6 ].m_strValue = $"0.0Hz";
                    if ( status_p1 != 0 )
                    {
                        cInValues[ 5 ].m_bValue = true;
                        cInValues[ 5 ].m_strValue = $"{status_p1.ToString( "f2" )}Hz";
                    }
                    if ( status_sin != 0 )
                    {
                        cInValues[ 6 ].m_bValue = true;
                        cInValues[ 6 ].m_strValue = $"{status_sin.ToString( "f2" )}Hz";
                    }
                }
                else
                {
                    cInValues[0].m_bValue = false;
                    cInValues[0].m_strValue = $"0.0Hz";
                    cInValues[2].m_bValue = false;
                    cInValues[2].m_strValue = $"0.0Hz";
                    if ( status_p1 != 0 )
                    {
                        cInValues[0].m_bValue = true;
                        cInValues[0].m_strValue = $"{status_p1.ToString( "f2" )}Hz";
                    }
                    if ( status_sin != 0 )
                    {
                        cInValues[2].m_bValue = true;
                        cInValues[2].m_strValue = $"{status_sin.ToString( "f2" )}Hz";
                    }
                    // When both type bytes are zero, SetValue returns here and outputs 4 and 5
                    // keep the ON/OFF/ERR text DataConvert gave them from the DO bits.
                    if ( ucIUType1 == 0 && ucIUType2 == 0 )
                        return;
                    cOutValues[4].m_bValue = false;
                    cOutValues[4].m_strValue = $"0.0";
                    cOutValues[5].m_bValue = false;
                    cOutValues[5].m_strValue = $"0.0";
                    if ( status_ao1 != 0 )
                    {
                        cOutValues[4].m_bValue = true;
                        // A type byte of 203 selects the "mA" suffix and any other nonzero setting
                        // selects "V". For example, ao1 = 4.0 with type 203 shows "4.00mA". The
                        // brushes stay as DataConvert left them.
                        cOutValues[4].m_strValue = $"{status_ao1.ToString( "f2" )}{( ucIUType1 == 203 ? "mA" : "V" )}";
                    }
                    if ( status_ao2 != 0 )
                    {
                        cOutValues[5].m_bValue = true;
                        cOutValues[5].m_strValue = $"{status_ao2.ToString( "f2" )}{( ucIUType2 == 203 ? "mA" : "V" )}";
                    }
                }
            }
            catch ( Exception )
            {
                // The bare rethrow keeps the original stack trace; the catch adds no handling of
                // its own.
                throw;
            }
        }

        /// <summary>
        /// Reads the second frame's p2 and cos floats at the same offsets as p1 and sin. No length
        /// check is done, so the buffer needs at least 28 bytes. They go to slots 7 and 8 for
        /// "8501" and to slots 1 and 3 otherwise, using the same zero-reset pattern.
        /// </summary>
        public void SetValueMCU2(byte[] bytes)
        {
            status_p2 = BitConverter.ToSingle(bytes, NumMaxFBs + 2);
            status_cos = BitConverter.ToSingle(bytes, NumMaxFBs + 6);
            if (productName.Contains("8501"))
            {
                cInValues[7].m_bValue = false;
                cInValues[7].m_strValue = $"0.0Hz";
                cInValues[8].m_bValue = false;
                cInValues[8].m_strValue = $"0.0Hz";
                if (status_p2 != 0)
                {
                    cInValues[7].m_bValue = true;
                    cInValues[7].m_strValue = $"{status_p2.ToString("f2")}Hz";
                }
                if (status_cos != 0)
                {
                    cInValues[8].m_bValue = true;
                    cInValues[8].m_strValue = $"{status_cos.ToString("f2")}Hz";
                }
            }
            else
            {
                cInValues[1].m_bValue = false;
                cInValues[1].m_strValue = $"0.0Hz";
                cInValues[3].m_bValue = false;
                cInValues[3].m_strValue = $"0.0Hz";
                if (status_p2 != 0)
                {
                    cInValues[1].m_bValue = true;
                    cInValues[1].m_strValue = $"{status_p2.ToString("f2")}Hz";
                }
                if (status_cos != 0)
                {
                    cInValues[3].m_bValue = true;
                    cInValues[3].m_strValue = $"{status_cos.ToString("f2")}Hz";
                }
            }
        }

        /// <summary>
        /// Fault word bits, each tested with CNumberTool.GetBitValue: bits 0–3 mark a pulse-check
        /// fault on inputs 0–3, bits 4–7 an imbalance on the same inputs, bit 8 faults on inputs 5
        /// and 6, bit 9 faults on inputs 7 and 8, and bits 10–13 a short circuit on outputs 0–3.
        /// </summary>
        private void DataConvert( byte statusDI, byte statusDO, UInt16 status_io_Fault )
        {
            for ( int i = 0; i < 4; i++ )
            {
                // Statuses are cleared on every frame. Input texts are appended, so one input can
                // show both the pulse-check and the imbalance message. Output text is assigned.
                cInValues[ i ].m_strStatus = "";
                cOutValues[i].m_strStatus = "";
                if ( CNumberTool.GetBitValue( status_io_Fault, (UInt16)( i ) ) )
                {
                    cInValues[ i ].m_strStatus += Application.Current.FindResource( "errPulseCheck" ) as string;
                }
                if ( CNumberTool.GetBitValue( status_io_Fault, (UInt16)( i + 4 ) ) )
                {
                    cInValues[ i ].m_strStatus += Application.Current.FindResource( "errChannelmbalance" ) as string;
                }
                if ( CNumberTool.GetBitValue( status_io_Fault, (UInt16)(i + 10)) )
                {
                    cOutValues[ i ].m_strStatus = Application.Current.FindResource( "errShortCircuit" ) as string;
                }
            }
            cInValues[4].m_strStatus = "";
            cInValues[5].m_strStatus = "";
            cInValues[6].m_strStatus = "";
            cInValues[7].m_strStatus = "";
            cInValues[8].m_strStatus = "";
            if (CNumberTool.GetBitValue(status_io_Fault, 8))
            {
                cInValues[5].m_strStatus = Application.Current.FindResource("ProximitySwitchSampleUnbalanceFault") as string;
                cInValues[6].m_strStatus = Application.Current.FindResource("ProximitySwitchSampleUnbalanceFault") as string;
            }
            if (CNumberTool.GetBitValue(status_io_Fault, 9))
            {
                cInValues[7].m_strStatus = Application.Current.FindResource("EncodersSampleUnbalanceFault") as string;
                cInValues[8].m_strStatus = Application.Current.FindResource("EncodersSampleUnbalanceFault") as string;
            }

            // DI bits 0–4 go to inputs 4–8 for an "8502" product and to inputs 0–4 otherwise. For
            // example, statusDI = 0x05 on a non-8502 product turns inputs 0 and 2 ON and inputs 1,
            // 3 and 4 OFF.
            for ( int i = 0; i < 5; i++ )
            {
                if ( (statusDI & (1 << i)) == 0 )
                {
                    if (productName.Contains("8502"))
                    {
                        cInValues[i + 4].m_bValue = false;
                        cInValues[i + 4].m_strValue = OFF;
                    }
                    else
                    {
                        cInValues[i].m_bValue = false;
                        cInValues[i].m_strValue = OFF;
                    }
                }
                else
                {
                    if (productName.Contains("8502"))
                    {
                        cInValues[i + 4].m_bValue = true;
                        cInValues[i + 4].m_strValue = ON;
                    }
                    else
                    {
                        cInValues[i].m_bValue = true;
                        cInValues[i].m_strValue = ON;
                    }
                }
            }
            // An output with fault text shows ERR and keeps its previous m_bValue. Outputs 4 and 5
            // never get status text, so they always follow DO bits 4 and 5; for example, 0x21
            // turns outputs 0 and 5 ON.
            for ( int i = 0; i < OutCount; i++ )
            {
                if ( cOutValues[ i ].m_strStatus != "" )
                {
                    cOutValues[ i ].m_strValue = ERROR;
                }
                else if ( ( statusDO & ( 1 << i ) ) == 0 )
                {
                    cOutValues[i].m_bValue = false;
                    cOutValues[i].m_strValue = OFF;
                }
                else
                {
                    cOutValues[i].m_bValue = true;
                    cOutValues[i].m_strValue = ON;
                }
            }
        }
        /// <summary>
        /// Sets each block's first output from its result flag and then refreshes its inputs from
        /// GetValue. ValueText is written only for a true result; a false result leaves it as it
        /// was. An m_IndexCalculate outside 1–18 throws.
        /// </summary>
        public void UpdateValuesFBs( ref List<CModuleBase> m_listFBs )
        {
            foreach ( var item in m_listFBs )
            {
                item.m_ListOutput[ 0 ].m_Value.objValue = bValueFunc[ item.m_IndexCalculate - 1 ];
                if ( bValueFunc[ item.m_IndexCalculate - 1 ] == true )
                {
                    item.m_ListOutput[ 0 ].m_Value.ValueText = "1";
                }
                for ( int i = 0; i < item.m_ListInput.Count; i++ )
                {
                    item.m_ListInput[i].m_Value = item.m_ListInput[i].GetValue();
                }
            }
        }
        /// <summary>
        /// Input ports are matched to cInValues by list position, so the list order must follow the
        /// channel order and hold at most nine ports.
        /// </summary>
        public void UpdateValuesInputPort(ref List<CModuleBase> m_listInputPort)
        {
            for (int i = 0; i < m_listInputPort.Count; i++)
            {
                m_listInputPort[i].m_ListOutput[0].m_Value.objValue = cInValues[i].m_bValue;
            }
        }
        /// <summary>
        /// For "8502" only, walks back from each output port through first-input connections and
        /// writes live values into modules upstream. For analog executors it goes two more steps to
        /// a linearization module, which gets ao1 or ao2 depending on whether the port name
        /// contains "AOUT1" or "AOUT2".
        /// </summary>
        public void UpdateValuesOutputPort(ref List<CModuleBase> m_listOutputPort)
        {
            if (productName.Contains("8502"))
            {
                foreach (var item2 in m_listOutputPort)
                {
                    CModuleBase mod_IO = item2.m_ListInput[0].GetModuleConnected();

                    if (mod_IO != null)
                    {
                        mod_IO = mod_IO.m_ListInput[0].GetModuleConnected();
                        if (mod_IO is CMod_ExecutorAnalogCurrent || mod_IO is CMod_ExecutorAnalogVoltage)
                        {
                            string strPortName = ((CModuleBase_Executor)mod_IO).m_cPortInformation.m_PortName;

                            if (mod_IO != null)
                            {
                                mod_IO = mod_IO.m_ListInput[0].GetModuleConnected();
                                if (mod_IO != null)
                                {
                                    mod_IO = mod_IO.m_ListInput[0].GetModuleConnected();
                                    if (mod_IO is CMod_Linearization_Current)
                                    {
                                        if (strPortName.Contains("AOUT1"))
                                        {
                                            mod_IO.m_ListOutput[0].m_Value.objValue = status_ao1;
                                        }
                                        if (strPortName.Contains("AOUT2"))
                                        {
                                            mod_IO.m_ListOutput[0].m_Value.objValue = status_ao2;
                                        }
                                    }
                                    if (mod_IO is CMod_Linearization_Voltage)
                                    {
                                        if (strPortName.Contains("AOUT1"))
                                        {
                                            mod_IO.m_ListOutput[0].m_Value.objValue = status_ao1;
                                        }
                                        if (strPortName.Contains("AOUT2"))
                                        {
                                            mod_IO.m_ListOutput[0].m_Value.objValue = status_ao2;
                                        }
                                    }
                                }
                            }
                        }
                        else if (mod_IO is CMod_ExecutorRelay || mod_IO is CMod_ExecutorSemiconductor)
                        {
                            // For relay or semiconductor executors: if reset logic is found two
                            // steps back, its second input's chain is followed four more steps and
                            // that module shows input 4. Otherwise the walk continues to a
                            // CModuleSensorFloat and feeds input 0 (proximity) or input 2
                            // (encoder) to the module above it.
                            mod_IO = mod_IO.m_ListInput[0].GetModuleConnected();
                            if (mod_IO != null)
                            {
                                mod_IO = mod_IO.m_ListInput[0].GetModuleConnected();
                                if (mod_IO is CMod_ResetLogic_Automatic || mod_IO is CMod_ResetLogic_Falling || mod_IO is CMod_ResetLogic_Rising)
                                {
                                    mod_IO = mod_IO.m_ListInput[1].GetModuleConnected().m_ListInput[0].GetModuleConnected().m_ListInput[0].GetModuleConnected().m_ListInput[0].GetModuleConnected();
                                    mod_IO.m_ListOutput[0].m_Value.objValue = cInValues[4].m_bValue;
                                }
                                else
                                {
                                    mod_IO = mod_IO.m_ListInput[0].GetModuleConnected();
                                    while (!(mod_IO is CModuleSensorFloat))
                                    {
                                        mod_IO = mod_IO.m_ListInput[0].GetModuleConnected();
                                    }
                                    if (mod_IO is CMod_Proximity)
                                    {
                                        mod_IO.m_ListInput[0].GetModuleConnected().m_ListOutput[0].m_Value.objValue = cInValues[0].m_bValue;
                                    }
                                    else if (mod_IO is CMod_Encoder)
                                    {
                                        mod_IO.m_ListInput[0].GetModuleConnected().m_ListInput[0].GetModuleConnected().m_ListOutput[0].m_Value.objValue = cInValues[2].m_bValue;
                                    }
                                }
                            }
                            
                        }
                    }
                }
            }
            // Runs for every product: output ports are matched to cOutValues by position, and
            // ValueText is set to "1" only when the output is true.
            for (int i = 0; i < m_listOutputPort.Count; i++)
            {
                m_listOutputPort[i].m_ListInput[0].m_Value.objValue = cOutValues[i].m_bValue;
                if (cOutValues[i].m_bValue == true)
                {
                    m_listOutputPort[i].m_ListInput[0].m_Value.ValueText = "1";
                }
            }
        }
    }
}

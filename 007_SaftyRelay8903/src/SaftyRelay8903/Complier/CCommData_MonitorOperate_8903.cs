/*
 * Decodes a 32-byte monitor block into on/off states for 10 input channels and 4 output channels,
 * plus 24 function-block flags, and copies those values into lists of modules. SetValue checks the
 * block length and reads the DI word, the DO word and the fault double word that follow the 24
 * flag bytes. It hands them to DataConvert, which refreshes the observable channel objects, and
 * only then parses the flag bytes. The three Update methods read whatever the last SetValue left
 * behind, so they are meant to be called after it.
 */
using LocalTool.BaseINotify;
using LocalTool.Tools;
using SaftyRelay8903.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SaftyRelay8903.Complier
{
    public class CCommData_MonitorOperate_8903 : BaseModel, CommUart.ICommData_MonitorOperate
    {
        /// <summary>
        /// Display state of one channel: a boolean, an OFF/ON/ERR text, a fault text and two
        /// brushes. Each setter raises a change notification so bound views repaint.
        /// </summary>
        public class COperateValue : BaseModel
        {
            private bool bValue = false;
            public bool m_bValue
            {
                set
                {
                    bValue = value;
                    OnPropertyChanged("m_bValue");
                }
                get
                {
                    return bValue;
                }
            }
            private string strValue = "OFF";
            public string m_strValue
            {
                set
                {
                    // Brushes change only when the text actually changes. For ERR neither branch
                    // runs, so the brushes keep the colours of the previous OFF or ON. Freeze
                    // makes each brush immutable, which WPF requires before a brush created on one
                    // thread can be used on another.
                    if (strValue != value)
                    {
                        strValue = value;
                        if (value == OFF)
                        {
                            m_PicBackground = Brushes.Black;
                            m_LEDBackground = Brushes.LightGray;
                        }
                        else if (value == ON)
                        {
                            m_PicBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#89C980"));
                            m_LEDBackground = Brushes.Yellow;
                        }

                        m_PicBackground.Freeze();
                        m_LEDBackground.Freeze();
                        OnPropertyChanged("m_strValue");
                    }
                }
                get
                {
                    return strValue;
                }
            }
            private string strStatus = "";
            public string m_strStatus
            {
                set
                {
                    strStatus = value;
                    OnPropertyChanged("m_strStatus");
                }
                get
                {
                    return strStatus;
                }
            }
            private SolidColorBrush picBackground = new SolidColorBrush(Colors.Black);
            public SolidColorBrush m_PicBackground
            {
                set
                {
                    picBackground = value;
                    OnPropertyChanged("m_PicBackground");
                }
                get
                {
                    return picBackground;
                }
            }
            private SolidColorBrush ledBackground = new SolidColorBrush(Colors.LightGray);
            public SolidColorBrush m_LEDBackground
            {
                set
                {
                    ledBackground = value;
                    OnPropertyChanged("m_LEDBackground");
                }
                get
                {
                    return ledBackground;
                }
            }
        }

        public const int InCount = 10;
        public const int OutCount = 4;
        private const int NumMaxFBs = 24;
        public const ushort ADDRESS_Monitor = 380;
        /// <summary>
        /// The block is 24 function-block bytes, then the DI word (offsets 24–25), the DO word
        /// (26–27) and the fault double word (28–31): 24 + 2 + 2 + 4 = 32.
        /// </summary>
        public const byte LENGTH_Monitor = 32;

        public const string OFF = "OFF";
        public const string ON = "ON";
        public const string ERROR = "ERR";

        /// <summary>
        /// Only these two byte values are accepted for a function-block flag; SetValue throws on
        /// any other value.
        /// </summary>
        const Byte bTRUE = 0x55;
        const Byte bFALSE = 0xaa;

        public ObservableCollection<COperateValue> cInValues;
        public ObservableCollection<COperateValue> cOutValues;
        /// <summary>
        /// One flag per function block. SetValue fills it and UpdateValuesFBs reads it at
        /// m_IndexCalculate minus one.
        /// </summary>
        public bool[] bValueFunc = new bool[NumMaxFBs];

        public CCommData_MonitorOperate_8903()
        {
            cInValues = new ObservableCollection<COperateValue>();
            cOutValues = new ObservableCollection<COperateValue>();

            for (int i = 0; i < InCount; i++)
            {
                cInValues.Add(new COperateValue());
            }

            for (int i = 0; i < OutCount; i++)
            {
                cOutValues.Add(new COperateValue());
            }
        }

        #region ICommData_MonitorOperate 接口成员

        public ushort GetDataAddress()
        {
            return ADDRESS_Monitor;
        }

        public byte GetDataLength()
        {
            return LENGTH_Monitor;
        }

        public void SetValue(byte[] bytes)
        {
            // A block of any other length is rejected before anything is read, so BitConverter
            // never reads past the end.
            if (bytes.Count() != LENGTH_Monitor)
            {
                throw new Exception(Application.Current.FindResource("errInvalidDataLength") as string);
            }

            try
            {
                // BitConverter uses the host byte order, little-endian on x86/x64, so byte 24 is
                // the low byte of the DI word.
                ushort statusDI = BitConverter.ToUInt16(bytes, NumMaxFBs);
                ushort statusDO = BitConverter.ToUInt16(bytes, NumMaxFBs + 2);
                uint statusFault = BitConverter.ToUInt32(bytes, NumMaxFBs + 4);

                // Channel states are published before the flag bytes are checked. If byte 5 is
                // invalid, the channels already show the new data, bValueFunc[0..4] hold new
                // values and [5..23] keep the previous read.
                DataConvert(statusDI, statusDO, statusFault);

                for (int i = 0; i < NumMaxFBs; i++)
                {
                    if (bytes[i] == bTRUE)
                    {
                        bValueFunc[i] = true;
                        continue;
                    }
                    else if (bytes[i] == bFALSE)
                    {
                        bValueFunc[i] = false;
                        continue;
                    }
                    else
                      throw new Exception(Application.Current.FindResource("errIllegalMonitorDataRec") as string);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        private void DataConvert(ushort statusDI, ushort statusDO, uint statusFault)
        {
            // Fault bits 0–9 add the errPulseCheck text and bits 10–19 the errChannelmbalance text
            // for inputs 0–9. For example, input 3 with bits 3 and 13 set gets both texts,
            // separated by a line break.
            for (int i = 0; i < InCount; i++)
            {
                cInValues[i].m_strStatus = "";

                if (statusFault.GetBitValue((ushort)i))
                    cInValues[i].m_strStatus += Application.Current.FindResource("errPulseCheck") as string;

                if (statusFault.GetBitValue((ushort)(i + InCount)))
                {
                    if (cInValues[i].m_strStatus != "")
                        cInValues[i].m_strStatus += "\r\n";

                    cInValues[i].m_strStatus += Application.Current.FindResource("errChannelmbalance") as string;
                }
            }

            // Outputs 1–3 take the short-circuit text from fault bits 20–22 (bit i - 1 + 20).
            // Output 0 has no fault bit, so its status is never written here and stays empty.
            for (int i = 1; i < OutCount; i++)
            {
                cOutValues[i].m_strStatus = "";
                if (statusFault.GetBitValue((ushort)(i - 1 + 20)))
                    cOutValues[i].m_strStatus = Application.Current.FindResource("errShortCircuit") as string;
            }

            for (int i = 0; i < InCount; i++)
            {
                // DI bit i drives input i directly; bits 10–15 are not read.
                if ((statusDI & (1 << i)) == 0)
                {
                    cInValues[i].m_bValue = false;
                    cInValues[i].m_strValue = OFF;
                }
                else
                {
                    cInValues[i].m_bValue = true;
                    cInValues[i].m_strValue = ON;
                }
            }

            for (int i = 0; i < OutCount; i++)
            {
                // A non-empty fault text overrides the DO bit: the output shows ERR and its
                // m_bValue keeps the value from the last read without a fault.
                if (cOutValues[i].m_strStatus != "")
                {
                    cOutValues[i].m_strValue = ERROR;
                    continue;
                }

                // Outputs start at DO bit 2, so output 0 reads bit 2 and output 3 reads bit 5.
                // Bits 0, 1 and 6–15 are not read.
                if ((statusDO & (1 << (i + 2))) == 0)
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
        /// Each module's first output takes bValueFunc at m_IndexCalculate - 1, so the index is
        /// 1-based and must lie in 1..24 or the array access throws. ValueText is set to "1" only
        /// for a true flag; a false flag leaves the text unchanged. Each module's inputs are then
        /// refreshed from GetValue, in list order, right after its own output is written.
        /// </summary>
        public void UpdateValuesFBs(ref List<CModuleBase> m_listFBs)
        {
            foreach (CModuleBase Module in m_listFBs)
            {
                Module.m_ListOutput[0].m_Value.objValue = bValueFunc[Module.m_IndexCalculate - 1];

                if (bValueFunc[Module.m_IndexCalculate - 1])
                    Module.m_ListOutput[0].m_Value.ValueText = "1";

                for (int i = 0; i < Module.m_ListInput.Count; i++)
                {
                    Module.m_ListInput[i].m_Value = Module.m_ListInput[i].GetValue();
                }
            }
        }

        public void UpdateValuesInputPort(ref List<CModuleBase> m_listInputPort)
        {
            // Port i in the list takes input channel i, so the list may hold at most InCount (10)
            // entries or indexing cInValues throws.
            for (int i = 0; i < m_listInputPort.Count; i++)
            {
                m_listInputPort[i].m_ListOutput[0].m_Value.objValue = cInValues[i].m_bValue;
            }
        }

        public void UpdateValuesOutputPort(ref List<CModuleBase> m_listOutputPort)
        {
            // Outputs use the same positional mapping and allow at most OutCount (4) entries. As
            // with function blocks, ValueText is forced to "1" only when the output is on.
            for (int i = 0; i < m_listOutputPort.Count; i++)
            {
                m_listOutputPort[i].m_ListInput[0].m_Value.objValue = cOutValues[i].m_bValue;

                if (cOutValues[i].m_bValue)
                    m_listOutputPort[i].m_ListInput[0].m_Value.ValueText = "1";
            }
        }

    }
}

/*
 * Decodes the 24-byte monitor block at 0xD2 into display state for six inputs, five outputs and 18
 * function blocks, and copies that state onto the diagram's module lists. SetValue checks the
 * length, hands the digital-input, digital-output and fault words to DataConvert, which fills the
 * bindable COperateValue collections, and then maps each function-block byte to a bool. The three
 * UpdateValues methods read the values cached by the last SetValue. Ports are matched by list
 * position and function blocks by their 1-based m_IndexCalculate.
 */
using LocalTool.BaseINotify;
using LocalTool.Tools;
using SaftyRelay8901.CommUart;
using SaftyRelay8901.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SaftyRelay8901.Complier
{
    public class CCommData_MonitorOperate_8901 : BaseModel,  ICommData_MonitorOperate
    {
        /// <summary>
        /// Bindable state of one port: a bool, an ON/OFF/ERR text, a fault text, and two brushes
        /// that follow the text.
        /// </summary>
        public class COperateValue : BaseModel
        {
            public bool m_bValue
            {
                get { return bValue; }
                set
                {
                    bValue = value;
                    OnPropertyChanged("m_bValue");
                }
            }
            /// <summary>
            /// Repeated values are ignored, so brushes and notification change only on a real
            /// change. OFF and ON each pick a brush pair; any other text, such as ERR, keeps the
            /// previous colours. Both brushes are frozen afterwards, which lets WPF share them
            /// across threads.
            /// </summary>
            public string m_strValue
            {
                get { return strValue; }
                set
                {
                    if (strValue == value)
                    {
                        return;
                    }
                    strValue = value;
                    if (value == OFF)
                    {
                        m_PicBackground = System.Windows.Media.Brushes.Black;
                        m_LEDBackground = System.Windows.Media.Brushes.LightGray;
                    }
                    else if(value == ON)
                    {
                        m_PicBackground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#89C980") );
                        m_LEDBackground = System.Windows.Media.Brushes.Yellow;
                    }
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
            public System.Windows.Media.SolidColorBrush m_PicBackground
            {
                get { return picBackground; }
                set
                {
                    picBackground = value;
                    OnPropertyChanged("m_PicBackground");
                }
            }
            public System.Windows.Media.SolidColorBrush m_LEDBackground
            {
                get { return ledBackground; }
                set
                {
                    ledBackground = value;
                    OnPropertyChanged("m_LEDBackground");
                }
            }

            private bool bValue;
            /// <summary>
            /// Starts as OFF, matching the initial black and light-grey brushes, so a first
            /// assignment of OFF is a no-op.
            /// </summary>
            private string strValue = OFF;
            private string strStatus = "";

            private System.Windows.Media.SolidColorBrush picBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            private System.Windows.Media.SolidColorBrush ledBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }

        public const int InCount  = 6;
        public const int OutCount = 5;
        /// <summary>
        /// Filled by the constructor with InCount and OutCount entries; DataConvert writes them by
        /// index.
        /// </summary>
        public ObservableCollection<COperateValue> cInValues;
        public ObservableCollection<COperateValue> cOutValues;

        public const string OFF = "OFF";
        public const string ON = "ON";
        public const string ERROR = "ERR";

        private const int NumMaxFBs = 18;//最大功能块数量

        public ushort GetDataAddress()
        {
            return ADDRESS_Monitor;
        }
        public byte GetDataLength()
        {
            return LENGTH_Monitor;
        }

        private const byte bTRUE = 0x55; //FB为真时，Modbus返回值
        private const byte bFALSE = 0xAA; //FB为假时，Modbus返回值
        /// <summary>
        /// The block holds 18 function-block bytes, then the DI, DO and fault words at offsets 18,
        /// 20 and 22.
        /// </summary>
        public const ushort ADDRESS_Monitor = 0xD2;
        public const byte   LENGTH_Monitor = 24;
        /// <summary>
        /// bValueFunc[k] holds the state of function block k+1 from the last SetValue.
        /// </summary>
        public bool[] bValueFunc = new bool[NumMaxFBs];
        /// <summary>
        /// Fills both collections up front, so DataConvert and the Update methods can index inputs
        /// 0–5 and outputs 0–4 directly.
        /// </summary>
        public CCommData_MonitorOperate_8901()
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

        /// <summary>
        /// Any length other than 24 throws with a localised message. Port words are decoded before
        /// the block bytes are checked, so if byte k is neither 0x55 nor 0xAA, the exception leaves
        /// port state updated and bValueFunc updated only for blocks before k.
        /// </summary>
        public void SetValue(byte[] bytes)
        {
            if (bytes.Count() != LENGTH_Monitor)
            {
                throw new Exception( System.Windows.Application.Current.FindResource("errInvalidDataLength") as string);
            }
            try
            {
                ushort statusDI    = BitConverter.ToUInt16(bytes, 18);
                ushort statusDO    = BitConverter.ToUInt16(bytes, 20);
                ushort statusFault = BitConverter.ToUInt16(bytes, 22);
                DataConvert(statusDI, statusDO, statusFault);

                for (int i = 0; i < NumMaxFBs; i++)
                {
                    if (bytes[i] == bTRUE)
                    {
                        bValueFunc[i] = true;
                    }
                    else if (bytes[i] == bFALSE)
                    {
                        bValueFunc[i] = false;
                    }
                    else
                    {
                        throw new Exception(System.Windows.Application.Current.FindResource("errIllegalMonitorDataRec") as string);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gives the i-th module's first output the state of input i, so list order must match the
        /// device inputs and the list may hold at most six modules.
        /// </summary>
        public void UpdateValuesInputPort(ref List<CModuleBase> m_listInputPort)
        {
            for (int i = 0; i < m_listInputPort.Count; i++)
            {
                m_listInputPort[i].m_ListOutput[0].m_Value.objValue = cInValues[i].m_bValue;
            }
        }
        /// <summary>
        /// Each block reads entry m_IndexCalculate - 1, so that index must be 1–18. ValueText is
        /// set to "1" only when true, and a false state leaves the earlier text. Each input then
        /// refreshes its value through GetValue.
        /// </summary>
        public void UpdateValuesFBs(ref List<CModuleBase> m_listFBs)
        {
            foreach (var item in m_listFBs)
            { 
                item.m_ListOutput[0].m_Value.objValue = bValueFunc[item.m_IndexCalculate - 1];
                if (bValueFunc[item.m_IndexCalculate - 1])
                {
                    item.m_ListOutput[0].m_Value.ValueText = "1";
                }
                for (int i = 0; i < item.m_ListInput.Count; i++)
                {
                    item.m_ListInput[i].m_Value = item.m_ListInput[i].GetValue();

                }

                
            }
        }
        /// <summary>
        /// Gives the i-th module's first input the state of output i; at most five modules, and
        /// ValueText is written only for true.
        /// </summary>
        public void UpdateValuesOutputPort(ref List<CModuleBase> m_listOutputPort)
        {
            for (int i = 0; i < m_listOutputPort.Count; i++)
            {
                m_listOutputPort[i].m_ListInput[0].m_Value.objValue = cOutValues[i].m_bValue;
                if (cOutValues[i].m_bValue)
                {
                    m_listOutputPort[i].m_ListInput[0].m_Value.ValueText = "1";
                }
            }
        }



        /// <summary>
        /// Fault bits 0–5 flag pulse-check errors for inputs 0–5 and bits 6–11 channel imbalance;
        /// for example, 0x1041 gives input 0 both messages joined by CRLF and marks output 1.
        /// </summary>
        private void DataConvert(ushort statusDI, ushort statusDO, ushort statusFault)
        {
             // 处理6个输入端口的状态及故障
            for (int i = 0; i < InCount; i++)
            {
                cInValues[i].m_strStatus = "";

                // 当前有脉冲检测异常
                if (CNumberTool.GetBitValue(statusFault, (UInt16)i))
                {
                    cInValues[i].m_strStatus += Application.Current.TryFindResource("errPulseCheck") as string;
                }

                // 当前通道不平衡故障
                if (CNumberTool.GetBitValue(statusFault, (UInt16)(i + InCount)))
                {
                    if (cInValues[i].m_strStatus != "")
                    {
                        cInValues[i].m_strStatus += "\r\n";
                    }
                    cInValues[i].m_strStatus += Application.Current.TryFindResource("errChannelmbalance") as string;
                }
            }

            // 处理继电器的故障
            for (int i = 1; i < OutCount; i++)
            {
                // Output 0 is skipped, so this method never sets its status; bits 12–15 map to
                // outputs 1–4, for example bit 15 to output 4.
                cOutValues[i].m_strStatus = "";

                // 当前有继电器安全触点异常
                if (CNumberTool.GetBitValue(statusFault, (UInt16)(i - 1 + 12)))
                {
                    cOutValues[i].m_strStatus = Application.Current.TryFindResource("errShortCircuit") as string;
                }
            }

            // 处理状态值
            for (int i = 0; i < InCount; i++)
            {
                // DI bit i gives input i; for example, statusDI 0x0005 turns inputs 0 and 2 ON and
                // the rest OFF.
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
                // An output with a fault shows ERR and keeps its previous bool. Otherwise DO bit
                // i+1 gives output i, so bit 0 is not read and 0x0006 turns outputs 0 and 1 ON.
                if (cOutValues[i].m_strStatus != "")
                {
                    cOutValues[i].m_strValue = ERROR;
                }
                else if ((statusDO & (1 << (i + 1))) == 0)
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
    }
}

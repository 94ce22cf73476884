/*
 * Modules that stand for physical input channels. They hold port information and a list of allowed
 * sensor types, and expose an output pin that returns its own stored value. When connected,
 * CheckIfConnected follows each line from the output to the sensor module behind it and records
 * that sensor in the port information. It also copies the port information into the sensor.
 * SelfCheck only reports a port whose output is not wired, as an ignorable message. Two concrete
 * variants set up boolean and float pins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace SaftyRelay8903.Database
{
    public class CModuleBase_InputPort : CModuleBase
    {
        /// <summary>
        /// Holds the connected-module reference that CheckIfConnected updates, and the data copied
        /// into each sensor found.
        /// </summary>
        public CPortInformation m_cPortInformation;
    }

    public class CModuleInputPort : CModuleBase_InputPort
    {
        /// <summary>
        /// 2020.1.12新增，对输入端口接入的传感器类型进行了限制
        /// </summary>
        public List<Type> m_listSensorTypeSupported = new List<Type>();

        /// <summary>
        /// 没有连接任何设备即计数使用，无用户检查
        /// </summary>
        public bool CheckIfUsed()
        {
            // Returns true when the output net is not connected, meaning nothing is attached to
            // this port, and false otherwise.
            if (!m_ListOutput[0].IsNetConnected)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 2020.1.12新增
        /// </summary>
        public void SetSensorTypesSupported(List<Type> listTypes)
        {
            // Appends to the existing list, so repeated calls accumulate and duplicates are kept.
            foreach (var type in listTypes)
            {
                m_listSensorTypeSupported.Add(type);
            }
        }
        /// <summary>
        /// 2020.1.12新增
        /// </summary>
        public bool CheckIfSensorTypeSupported(Type type)
        {
            // Type.Equals matches only the exact type, so a subclass of a listed sensor type is
            // reported as unsupported.
            if (m_listSensorTypeSupported.FindIndex(s => { return s.Equals(type); }) < 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Both relationship methods return a new empty list, so deleting or restoring this port
        /// affects no other module.
        /// </summary>
        public override List<CModuleBase> DeleteRelationship()
        {
            return new List<CModuleBase>();
        }
        public override List<CModuleBase> RecoverRelationship()
        {
            return new List<CModuleBase>();
        }
        /// <summary>
        /// Searches every line attached to the outputs for one whose downstream pin belongs to
        /// cModule. When several lines match, the last one found wins. When none match, a new empty
        /// CModuleBase is returned instead of null, so callers cannot detect "not found" by a null
        /// check.
        /// </summary>
        public CModuleBase GetConnectedLine(CModuleBase cModule)
        {
            CModuleBase result = new CModuleBase();
            for (int i = 0; i < m_ListOutput.Count; i++)
            {
                for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count(); j++)
                {
                    CModuleLine BackModLine = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CModuleLine;
                    if (BackModLine != null)
                    {
                        for (int k = 0; k < BackModLine.m_ListOutput.Count; k++)
                        {
                            for (int u = 0; u < BackModLine.m_ListOutput[k].m_ListPinConnected.Count; u++)
                            {
                                if (BackModLine.m_ListOutput[k].m_ListPinConnected[u].m_Parent == cModule)
                                {
                                    result = BackModLine;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 自检接口
        /// </summary>
        /// <param name="listCheckRes">返回的检查结果，未查出问题可以不添加任何记录</param>
        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            // base.SelfCheck is not called. The only possible entry is an eIgnore message, the
            // display name followed by the "Unused" resource, added when the output is unwired.
            Boolean bIfInputFloat = false;
            Boolean bIfOutputFloat = false;
            CCheckRes checkRes = new CCheckRes();
            CheckIfConnected(ref bIfInputFloat, ref bIfOutputFloat);
            if (bIfOutputFloat)
            {
                checkRes.strConsole = string.Format(m_DisplayName + FindResource("Unused"));

                checkRes.res = CCheckRes.EnumComplierRes.eIgnore;
                listCheckRes.Add(checkRes);
            }
        }
        /// <summary>
        /// 设置输入输出的状态
        /// </summary>
        /// <param name="bIfInputFloat">输入是否悬空</param>
        /// <param name="bIfOutputFloat">输出是否有效</param>
        protected override void CheckIfConnected(ref Boolean bIfInputFloat, ref Boolean bIfOutputFloat)
        {
            // An unwired output replaces the connected module with a new empty CModuleBase instead
            // of null. Otherwise each sensor reached through a line becomes the connected module,
            // with the last one found winning, and receives a copy of this port's information
            // through SetInformation.
            bIfInputFloat = false;
            bIfOutputFloat = false;
            if (!m_ListOutput[0].IsNetConnected)
            {
                bIfOutputFloat = true;
                m_cPortInformation.m_ConnectedModule = new CModuleBase();   //为与其他模块输出端口区分，在这里更新一下端口的cPortInformation信息
                return;
            }
            for (int i = 0; i < m_ListOutput.Count; i++)
            {
                for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count(); j++)
                {
                    CModuleLine BackModLine = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CModuleLine;
                    if (BackModLine != null)
                    {
                        for (int k = 0; k < BackModLine.m_ListOutput.Count; k++)
                        {
                            for (int u = 0; u < BackModLine.m_ListOutput[k].m_ListPinConnected.Count; u++)
                            {
                                CModuleBase_Sensor ModuleRight = BackModLine.m_ListOutput[k].m_ListPinConnected[u].m_Parent as CModuleBase_Sensor;
                                if (ModuleRight != null)
                                {
                                    m_cPortInformation.m_ConnectedModule = ModuleRight;
                                    ModuleRight.m_cPortInformation.SetInformation(m_cPortInformation);
                                }
                            }
                        }
                    }
                }
            }
        }

        public override CSubOutPin NewSubOutPin(int index)
        {
            // Makes every output pin of an input port a CSubOutPin_InputPort, so reads return the
            // pin's own stored value.
            return new CSubOutPin_InputPort(this, index);
        }
        public class CSubOutPin_InputPort : CSubOutPin
        {
            public CSubOutPin_InputPort(CModuleBase parent, int index) : base(parent, index)
            {
            }
            public override CValue GetValue()
            {
                // 对于Input模块，它的Value值从属性面板设置，不需要借助Pin间接赋值Value
                return m_Value;
            }
        }

        public override void ValueInit()
        {
            // 对于Input模块，它的Value值不从属性面板设置，从属性面板设置没有意义
            m_ListOutput[0].m_Value.objValue = 0;
        }

        private DrawingImage drawingImage;
        public override void UIInit()
        {
            drawingImage = GetImage(GetType().Name);
            // Freezing makes the WPF drawing read-only, which lets it be shared without change
            // notifications.
            drawingImage.Freeze();
        }
    }

    #region 数字量输入模块
    public class CMod_Input_Boolean : CModuleInputPort
    {
        public int m_NoChannel;
        public CMod_Input_Boolean()
        {
            m_TypeName = "CMod_Input_Boolean";
            m_DisplayName = "CMod_Input_Boolean";
            m_TypeCode = 207;
            m_IndexCalculate = 101;

            m_BottomTitlevalue = null;

            // One input pin and one output pin, both boolean and starting at false.
            PinInitData(new List<CModuleBase.CPinInit>()
            {
                new CModuleBase.CPinInit()
                {
                    cValue=new CModuleBase.CValue()
                    {
                        objValue=false,
                        type=CModuleBase.CValue.eValueType.eBoolean
                    }
                }
            }, new List<CModuleBase.CPinInit>()
            {
                new CModuleBase.CPinInit()
                {
                    cValue=new CModuleBase.CValue()
                    {
                        objValue=false,
                        type=CModuleBase.CValue.eValueType.eBoolean
                    }
                }
            });
        }
    }
    #endregion
    #region 模拟量输入模块
    public class CMod_Input_Float : CModuleInputPort
    {
        public int m_NoChannel;
        public CMod_Input_Float()
        {
            m_TypeName = "CMod_Input_Float";
            m_DisplayName = "CMod_Input_Float";
            m_TypeCode = 205;
            m_IndexCalculate = 102;

            m_BottomTitlevalue = null;

            // One input pin and one output pin, both declared as 32-bit float.
            PinInitData(new List<CModuleBase.CPinInit>()
            {
                new CModuleBase.CPinInit()
                {
                    cValue=new CModuleBase.CValue()
                    {
                        objValue=false,
                        type=CModuleBase.CValue.eValueType.eFloat32_t
                    }
                }
            }, new List<CModuleBase.CPinInit>()
            {
                new CModuleBase.CPinInit()
                {
                    cValue=new CModuleBase.CValue()
                    {
                        objValue=false,
                        type=CModuleBase.CValue.eValueType.eFloat32_t
                    }
                }
            });
        }
    }
    #endregion
}

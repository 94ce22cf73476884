/*
 * A sink module for a physical output. Its single input pin receives a line from the logic. During
 * connection checking it pushes its port information and port number into each executor feeding
 * that line, and records that executor as its connected module. It also keeps a list of executor
 * types it accepts, which callers query by exact type. DeleteRelationship and RecoverRelationship
 * return empty lists, so the port is never detached through them. CMod_OutputBoolean is the
 * boolean relay output.
 */
using SaftyRelay8903.Properties;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace SaftyRelay8903.Database
{
    public class CModuleOutputPort : CModuleBase_OutputPort
    {
        public List<System.Type> m_listExecutorTypeSupported = new List<System.Type>();
        private DrawingImage drawingImage;


        /// <summary>
        /// Returns true when no net is attached to the input pin, that is, when the port is free.
        /// </summary>
        public bool CheckIfUsed()
        {
            if (!(m_ListInput[0].IsNetConnected))
                return true;
            return false;
        }

        /// <summary>
        /// Appends to the list without clearing it, so repeated calls keep earlier entries and
        /// duplicates.
        /// </summary>
        public void SetExecutorTypesSupported(List<System.Type> listTypes)
        {
            foreach (var item in listTypes)
            {
                m_listExecutorTypeSupported.Add(item);
            }
        }

        /// <summary>
        /// Matches by exact type equality, so a subclass of an accepted type is not accepted.
        /// </summary>
        public bool CheckIfExcutorTypeSupported(System.Type type)
        {
            if (m_listExecutorTypeSupported.FindIndex(s => s.Equals(type)) < 0)
                return false;
            return true;
        }
        /// <summary>
        /// Returns an empty list and detaches nothing.
        /// </summary>
        public override List<CModuleBase> DeleteRelationship()
        {
            return new List<CModuleBase> { };
        }

        public override List<CModuleBase> RecoverRelationship()
        {
            return new List<CModuleBase> { };
        }


        /// <summary>
        /// Returns the line feeding this port when that line's source module is cModule. Otherwise
        /// it returns a new, empty CModuleBase rather than null.
        /// </summary>
        public CModuleBase GetConnectedLine(CModuleBase cModule)
        {
            CModuleBase cOutLine = new CModuleBase();
            CModuleLine cModuleLine = m_ListInput[0].GetModuleConnected() as CModuleLine;
            if (cModuleLine != null && cModuleLine.m_ListInput[0].GetModuleConnected() == cModule)
            {
                cOutLine = cModuleLine;
            }
            return cOutLine;
        }

        /// <summary>
        /// CheckIfConnected runs first and, as a side effect, fills executors with port data. A
        /// floating input adds one eIgnore entry naming the port, and a connected port adds
        /// nothing.
        /// </summary>
        public override void SelfCheck(ref List<CModuleBase.CCheckRes> listCheckRes)
        {
            bool bIfInputFloat = false;
            bool bIfOutputFloat = false;
            CCheckRes data = new CCheckRes();
            this.CheckIfConnected(ref bIfInputFloat, ref bIfOutputFloat);
            if (bIfInputFloat)
            {
                // If the Unused resource is missing, the null-conditional leaves the message as
                // the display name alone.
                data.strConsole = string.Format(this.m_DisplayName + this.FindResource("Unused")?.ToString());
                data.res = CCheckRes.EnumComplierRes.eIgnore;
                listCheckRes.Add(data);
            }

        }

        /// <summary>
        /// Reading the input pulls the value through the connected line. The result is not used.
        /// </summary>
        public override void Function(int time_ms)
        {
            CModuleBase.CValue outValue = m_ListInput[0].GetValue();
            return;
        }

        public override CSubInPin NewSubInPin(int index)
        {
            return new CSubInPin_OutputPort(this, index);
        }

        /// <summary>
        /// Resets output 0 to false.
        /// </summary>
        public override void ValueInit()
        {
            m_ListOutput[0].m_Value.objValue = false;
        }

        /// <summary>
        /// Loads the image named after the runtime type and freezes it, which makes it
        /// unmodifiable.
        /// </summary>
        public override void UIInit()
        {
            drawingImage = GetImage(this.GetType().Name);
            drawingImage.Freeze();
        }


        /// <summary>
        /// A floating input sets bIfInputFloat and replaces m_ConnectedModule with an empty
        /// CModuleBase. Otherwise, every executor feeding the attached line gets this port's
        /// information and port number. If there are several executors, the last one becomes
        /// m_ConnectedModule. bIfOutputFloat is always left false.
        /// </summary>
        protected override void CheckIfConnected(ref bool bIfInputFloat, ref bool bIfOutputFloat)
        {
            bIfInputFloat = false;
            bIfOutputFloat = false;
            if (!(m_ListInput[0].IsNetConnected))
            {
                bIfInputFloat = true;
                this.m_cPortInformation.m_ConnectedModule = new CModuleBase();
                return;
            }


            var vLine = m_ListInput[0].GetModuleConnected() as CModuleLine;

            if (vLine != null)
            {

                //陆续检查线连接的管脚，这些管脚所在的module都可追溯其输出口信息
                for (int i = 0; i < vLine.m_ListInput.Count; i++)
                {
                    if (vLine.m_ListInput[i].m_cPinConnected != null)
                    {
                        CModuleBase_Executor module = vLine.m_ListInput[i].GetModuleConnected() as CModuleBase_Executor;
                        if (module != null)
                        {
                            module.m_cPortInformation.SetInformation(this.m_cPortInformation);
                            this.m_cPortInformation.m_ConnectedModule = module;
                            module.m_OutputPortNo = this.m_OutputPortNo; //把端口号写进去
                        }
                    }

                }
            }

        }
        public class CSubInPin_OutputPort : CModuleBase.CSubInPin
        {
            public CSubInPin_OutputPort(CModuleBase parent, int index)
                : base(parent, index)
            {

            }
            /// <summary>
            /// Returns null when unattached. Otherwise it copies only objValue from the upstream
            /// pin into this pin's own value object.
            /// </summary>
            public override CModuleBase.CValue GetValue()
            {   //检查
                if (m_cPinConnected == null) return null;
                m_Value.objValue = m_cPinConnected.GetValue().objValue;
                return m_Value;
            }
        }
    }


    /// <summary>
    /// Relay output with port number 0 and one boolean pin on each side, both starting at false.
    /// m_NoChannel is not set here.
    /// </summary>
    public class CMod_OutputBoolean : CModuleOutputPort
    {
        public int m_NoChannel;

        public CMod_OutputBoolean()
        {
            m_OutputPortNo = 0;
            m_TypeName = "CMod_OutputBoolean";
            m_DisplayName = "继电器输出";
            m_TypeCode = 239;
            m_BottomTitlevalue = null;
            PinInitData(new List<CModuleBase.CPinInit>()
                   {
                       new CModuleBase.CPinInit()
                       {
                           cValue = new CModuleBase.CValue() { objValue = false, type = CModuleBase.CValue.eValueType.eBoolean }
                       },
                   }, new List<CModuleBase.CPinInit>()
                   {
                       new CModuleBase.CPinInit()
                       {
                           cValue = new CModuleBase.CValue() { objValue = false, type = CModuleBase.CValue.eValueType.eBoolean }
                       },
                   });
        }

    }

}

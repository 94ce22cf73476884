/*
 * Defines the magnetic door-switch sensor with one boolean input and one boolean output, both
 * starting false, plus value and port initialisers for that single-pin layout.
 */
using System.Collections.Generic;
using System.Windows;
using SaftyRelay8903.WorkviewOperation;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// 磁安门传感器 ：主要用来检测柜子的门是否关好
    /// </summary>
    public class CMod_MagneticSwitch:CModuleSensor
    {
        public CMod_MagneticSwitch()
            : base()
        {
            //base声明的基类成员为公共成员
            this.m_TypeName = "MagneticSwitch";
            this.m_DisplayName = FindResource("Mod_DisplayName_MagneticSwitch") as string;
            this.m_TypeCode = 6;
            this.m_BottomTitlevalue = null;
            this.PinInitData(new List<CPinInit>{ new CPinInit{cValue = new CValue{objValue = false,type = CValue.eValueType.eBoolean}}},
                new List<CPinInit> { new CPinInit{cValue = new CValue{objValue = false,type = CValue.eValueType.eBoolean}}});

        }

        public override void ValueInit()
        {
            // Only output 0 is reset to false; the input value is left as it is.
            this.m_ListOutput[0].m_Value.objValue = false;
        }

        /// <summary>
        /// The one-and-one counts match the single input and single output set up in the
        /// constructor.
        /// </summary>
        public override void UIInit()
        {
            //改了输入接口数目之后这里的UI一定要改
            PortInit(1, 1);
        }
    }
}

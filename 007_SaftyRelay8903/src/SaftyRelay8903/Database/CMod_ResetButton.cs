/*
 * Defines the reset-button sensor with one boolean input and one boolean output, both starting
 * false.
 */
using System.Collections.Generic;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// 复位按钮
    /// </summary>
    public class CMod_ResetButton : CModuleSensor
    {
        public CMod_ResetButton()
            : base()
        {
            //base声明的基类成员为公共成员
            this.m_TypeName = "ResetButton";
            this.m_DisplayName = FindResource("Mod_DisplayName_ResetButton") as string;
            this.m_TypeCode = 9;
            this.m_BottomTitlevalue = null;
            this.PinInitData(
                new List<CPinInit>
                { 
                    new CPinInit
                    {
                        cValue = new CValue
                        {
                            objValue = false,
                            type = CValue.eValueType.eBoolean
                        }
                    }
                },
                new List<CPinInit> { 
                    new CPinInit
                    {
                        cValue = new CValue
                        {
                            objValue = false,
                            type = CValue.eValueType.eBoolean
                        }
                    }
                });

        }

        /// <summary>
        /// 电路编译前模块自检：只做基类的检查
        /// </summary>
        /// <param name="listCheckRes"></param>
        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            // Its wiring rule (reaching pin index 1 of a reset logic module) is enforced in the
            // compile checker's sensor-location pass, not here.
            base.SelfCheck(ref listCheckRes);
        }
    }
}

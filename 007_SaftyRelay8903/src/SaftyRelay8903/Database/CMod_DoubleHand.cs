/*
 * Defines the two-hand button sensor, with one boolean input and one boolean output that both
 * start true. Before compiling, it checks that its output reaches a two-hand logic module through
 * one intermediate module, and adds a warning if none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SaftyRelay8903.WorkviewOperation;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// 双手按钮
    /// </summary>
    public class CMod_DoubleHand : CModuleSensor
    {
        public CMod_DoubleHand()
            : base()
        {
            //base声明的基类成员为公共成员
            this.m_TypeName = "DoubleHand";
            this.m_DisplayName = FindResource("Mod_DisplayName_DoubleHand") as string;
            this.m_TypeCode = 8;
            this.m_BottomTitlevalue = null;
            // The first list describes the input pins and the second the output pins.
            this.PinInitData(
                new List<CPinInit>
                { 
                    new CPinInit
                    {
                        cValue = new CValue
                        {
                            objValue = true,
                            type = CValue.eValueType.eBoolean
                        }
                    }
                },
                new List<CPinInit> { 
                    new CPinInit
                    {
                        cValue = new CValue
                        {
                            objValue = true,
                            type = CValue.eValueType.eBoolean
                        }
                    }
                });

        }

        /// <summary>
        /// 电路编译前模块自检标准：
        /// 1.双手按钮必须连接一个双手逻辑
        /// </summary>
        /// <param name="listCheckRes"></param>
        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            // The base checks run first, so their results come before this module's own warning.
            base.SelfCheck(ref listCheckRes);

            for (int iOutPinCount = 0; iOutPinCount < this.m_ListOutput.Count; iOutPinCount++)
            {
                for (int iRelated = 0; iRelated < this.m_ListOutput[iOutPinCount].m_ListPinConnected.Count(); iRelated++)
                {
                    CModuleBase m = this.m_ListOutput[iOutPinCount].m_ListPinConnected[iRelated].m_Parent;
                    // Follows the same hop pattern as the reset-button rule in the compile
                    // checker. For example, button → X → two-hand logic passes, but wiring the
                    // button straight into the logic does not, because the logic's own output is
                    // tested instead.
                    if (m != null && m.m_ListOutput[iOutPinCount].m_ListPinConnected[0] != null)
                    {
                        if (m.m_ListOutput[iOutPinCount].m_ListPinConnected[0].m_Parent is CMod_DoubleHandLogic)
                        {
                            //一定有一个
                            return;
                        }
                    }
                }
            }
            // A single warning is added only when no connection on any output reached a two-hand
            // logic module.
            CCheckRes checkRes = new CCheckRes();
            checkRes.res = CCheckRes.EnumComplierRes.eWarning;
            checkRes.strConsole = string.Format(FindResource("DoubleHandNotConnect") as string);
            listCheckRes.Add(checkRes);
        }
    }
}

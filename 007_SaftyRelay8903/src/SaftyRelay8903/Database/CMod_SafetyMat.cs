/*
 * Defines the safety-mat sensor with one boolean input and one boolean output, both starting
 * false. It has no overrides, so checks and initialisation come from CModuleSensor.
 */
using System.Collections.Generic;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// 安全垫模块
    /// </summary>
    public class CMod_SafetyMat : CModuleSensor
    {
        public CMod_SafetyMat()
            : base()
        {
            //base声明的基类成员为公共成员
            this.m_TypeName = "SafetyMat";
            this.m_DisplayName = FindResource("Mod_DisplayName_SafetyMat") as string;
            this.m_TypeCode = 5;
            this.m_BottomTitlevalue = null;
            // The first list describes the single input pin and the second the single output pin.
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
                });
        }

    }

}

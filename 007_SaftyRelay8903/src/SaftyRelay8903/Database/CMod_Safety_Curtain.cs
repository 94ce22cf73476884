/*
 * Defines the safety light-curtain sensor with one boolean input and one boolean output, both
 * starting false. Checks and initialisation are inherited from CModuleSensor unchanged.
 */
using System.Collections.Generic;
using SaftyRelay8903.WorkviewOperation;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// 安全光栅传感器
    /// </summary>
    public class CMod_Safety_Curtain : CModuleSensor
    {
        public CMod_Safety_Curtain()
            : base()
        {
            //base声明的基类成员为公共成员
            this.m_TypeName = "Safety_Curtain";
            this.m_DisplayName = FindResource("Mod_DisplayName_Safety_Curtain") as string;
            this.m_TypeCode = 7;
            this.m_BottomTitlevalue = null;
            // Input and output pin types are fixed here at construction, as the existing note
            // requires.
            this.PinInitData(
                new List<CPinInit>
                { 
                    new CPinInit
                    {
                        cValue = new CValue
                        {
                            objValue = false,
                            //注意 每个输入引脚的类型必须固定 在该模块初始化的时候就定义 必须和其后的逻辑相同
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
                            //最终输出的引脚
                            type = CValue.eValueType.eBoolean
                        }
                    }
                });

        }

    }
}

/*
 * Defines the direction-indicator sensor with one boolean input and one boolean output, both
 * starting false; it keeps the base class's self-check unchanged.
 */
using System.Collections.Generic;
using System.Windows;
using SaftyRelay8903.WorkviewOperation;


namespace SaftyRelay8903.Database
{
    /// <summary>
    /// 方向指示
    /// </summary>
    public class CMod_Encoder_Direction : CModuleSensor
    {
        public CMod_Encoder_Direction()
            : base()
        {
            //base声明的基类成员为公共成员
            this.m_TypeName = "Encoder_Direction";
            // The display name is read from resources, so it follows the current language
            // dictionary; the type name stays fixed.
            this.m_DisplayName = FindResource("Mod_DisplayName_Encoder_Direction") as string;
            this.m_TypeCode = 13;
            this.m_BottomTitlevalue = null;
            // The first list holds the input pins and the second the output pins, and each gets
            // one entry here.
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
    }
}

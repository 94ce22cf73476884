/*
 * Defines the safety-curtain sensor module, type code 7, with one boolean input and one output pin
 * that start false. Its display name comes from resources, and all layout and simulation behavior
 * is inherited from CModuleSensor.
 */
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8901.Database
{
    public class CMod_Safety_Curtain : CModuleSensor
    {
        public CMod_Safety_Curtain()
        {
            m_TypeName = "Safety_Curtain";
            m_DisplayName = FindResource("Mod_DisplayName_Safety_Curtain") as string;
            m_TypeCode = 7;
            m_BottomTitlevalue = null;
            PinInitData(new List<CPinInit>()
            {
                new CPinInit(){cValue = new CValue(){ objValue = false,type = CValue.eValueType.eBoolean } },
            },
            new List<CPinInit>()
            {
                new CPinInit(){cValue = new CValue(){ objValue = false,type = CValue.eValueType.eBoolean } },
            });

        }
    }
}

/*
 * Defines the safety-mat sensor module, type code 5, with one boolean input and one output pin
 * that start false. Its display name comes from resources, and all layout and simulation behavior
 * is inherited from CModuleSensor.
 */
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8901.Database
{
    public class CMod_SafetyMat : CModuleSensor
    {
        public CMod_SafetyMat()
        {
            m_TypeName = "SafetyMat";
            m_DisplayName = FindResource("Mod_DisplayName_SafetyMat") as string;
            m_TypeCode = 5;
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

/*
 * Declares the dual and single emergency-stop sensor modules. Each constructor only sets its type
 * name, localized display name and type code, and creates one input and one output boolean pin
 * starting false. Layout and behavior are left to CModuleSensor.
 */
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8901.Database
{
    public class CMod_E_Stop_Dual : CModuleSensor
    {
        public CMod_E_Stop_Dual()
        {
            m_TypeName = "E_Stop_Dual";
            m_DisplayName = FindResource("Mod_DisplayName_E_Stop_Dual") as string;
            // Type code 1 here and 2 for the single variant give the two modules distinct codes
            // besides their type names.
            m_TypeCode = 1;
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

    public class CMod_E_Stop_Single : CModuleSensor
    {
        public CMod_E_Stop_Single()
        {
            m_TypeName = "E_Stop_Single";
            m_DisplayName = FindResource("Mod_DisplayName_E_Stop_Single") as string;
            m_TypeCode = 2;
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

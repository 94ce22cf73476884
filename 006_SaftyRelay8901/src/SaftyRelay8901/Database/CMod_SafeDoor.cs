/*
 * Declares the dual and single safety-door sensor modules, type codes 3 and 4. Each constructor
 * sets the type name, a display name looked up from resources, and one input and one output
 * boolean pin starting false. Everything else comes from CModuleSensor.
 */
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8901.Database
{
    public class CMod_SafeDoor_Dual : CModuleSensor
    {
        public CMod_SafeDoor_Dual()
        {
            m_TypeName = "SafeDoor_Dual";
            m_DisplayName = FindResource("Mod_DisplayName_SafeDoor_Dual") as string;
            m_TypeCode = 3;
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
    /// <summary>
    /// Differs from the dual variant only in type name, resource key and type code.
    /// </summary>
    public class CMod_SafeDoor_Single : CModuleSensor
    {
        public CMod_SafeDoor_Single()
        {
            m_TypeName = "SafeDoor_Single";
            m_DisplayName = FindResource("Mod_DisplayName_SafeDoor_Single") as string;
            m_TypeCode = 4;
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

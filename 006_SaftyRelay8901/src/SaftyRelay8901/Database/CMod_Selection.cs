/*
 * Defines the selection sensor module, type code 12, with one boolean input and one output pin
 * starting false. It looks up its display name under the key Mod_DisplayName_Selectiony and
 * inherits everything else from CModuleSensor.
 */
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8901.Database
{
    public class CMod_Selection : CModuleSensor
    {
        public CMod_Selection()
        {
            m_TypeName = "Selection";
            m_DisplayName = FindResource("Mod_DisplayName_Selectiony") as string;
            m_TypeCode = 12;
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

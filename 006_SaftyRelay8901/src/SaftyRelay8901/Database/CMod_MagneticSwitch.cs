/*
 * Defines the magnetic-switch sensor module with one boolean input and one output pin starting
 * false.
 */
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8901.Database
{
    public class CMod_MagneticSwitch : CModuleSensor
    {
        public CMod_MagneticSwitch()
        {
            m_TypeName = "MagneticSwitch";
            m_DisplayName = FindResource("Mod_DisplayName_MagneticSwitch") as string;
            m_TypeCode = 6;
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
        /// <summary>
        /// Resets only the first output value to false; it does not call the base version.
        /// </summary>
        public override void ValueInit()
        {
            m_ListOutput[0].m_Value.objValue = false;
        }

        /// <summary>
        /// Lays out one input button and one output port, the same call the base UIInit makes.
        /// </summary>
        public override void UIInit()
        {
            PortInit(1, 1);
        }
    }
}

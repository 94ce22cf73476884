/*
 * Declares the encoder float sensor module, type code 0x16, with one float input pin and one float
 * output pin starting at 0.0. It keeps the base slider defaults of 0 to 400000 with ticks every
 * 100, while typed-in values are checked against the encoder limit of 4000000.
 */
namespace SaftyRelay8903.Database
{
    using System.Collections.Generic;
    using System.Windows;

    public class CMod_Encoder : CModuleSensorFloat
    {
        public CMod_Encoder()
        {
            base.m_TypeName = "Encode";
            base.m_DisplayName = base.FindResource("Mod_DisplayName_Encode") as string;
            base.m_TypeCode = 0x16;
            base.m_BottomTitlevalue = null;
            base.PinInitData(new List<CModuleBase.CPinInit>
            {
                new CModuleBase.CPinInit { cValue = new CModuleBase.CValue { objValue = 0.0, type = CModuleBase.CValue.eValueType.eFloat32_t } }
            }, new List<CModuleBase.CPinInit>
            {
                new CModuleBase.CPinInit { cValue = new CModuleBase.CValue { objValue = 0.0, type = CModuleBase.CValue.eValueType.eFloat32_t } }
            });
        }

        public override void StatusMonitorEnter()
        {
            base.eStatus = CModuleBase.EnumStatus.eSta_Monitor;
            base.IsSelected = false;
            base.ValueTextVisibility = Visibility.Hidden;
        }
    }
}

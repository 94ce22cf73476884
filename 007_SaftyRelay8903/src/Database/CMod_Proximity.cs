/*
 * Declares the proximity float sensor module with type code 0x15, one float input pin and one
 * float output pin starting at 0.0, and a slider ceiling of 2000. Entering monitor state sets the
 * status to monitor, deselects the module and hides its value text.
 */
namespace SaftyRelay8903.Database
{
    using LocalTool.Tools;
    using System.Collections.Generic;
    using System.Windows;

    public class CMod_Proximity : CModuleSensorFloat
    {
        public CMod_Proximity()
        {
            base.m_TypeName = "Proximity";
            base.m_DisplayName = base.FindResource("Mod_DisplayName_Proximity") as string;
            base.m_TypeCode = 0x15;
            base.m_BottomTitlevalue = null;
            sliderMaxvalue = 2000;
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
            // The status setter acts only on edit and simulate, so in monitor state the slider
            // keeps whatever enablement it had.
            eStatus = CModuleBase.EnumStatus.eSta_Monitor;
            IsSelected = false;
            ValueTextVisibility = Visibility.Hidden;
        }
    }
}

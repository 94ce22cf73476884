/*
 * Declares the heartbeat float sensor module, type code 0xb, with one float input pin and one
 * float output pin starting at 0.0 and a slider running from 0 to 10 with ticks every 0.1.
 */
namespace SaftyRelay8903.Database
{
    using LocalTool.Tools;
    using System.Collections.Generic;
    using System.Windows;

    public class CMod_HeartBeatSensor : CModuleSensorFloat
    {
        public CMod_HeartBeatSensor()
        {
            base.m_TypeName = "HeartBeatSensor";
            base.m_DisplayName = base.FindResource("Mod_DisplayName_HeartbeatSensor") as string;
            base.m_TypeCode = 0xb;
            base.m_BottomTitlevalue = null;
            // These three limits are read only in PortInit, so they must be in place before
            // PortInit runs.
            sliderMaxvalue = 10;
            sliderTickFrequency = 0.1;
            sliderMinValue = 0;
            base.PinInitData(new List<CModuleBase.CPinInit>
            {
                new CModuleBase.CPinInit { cValue = new CModuleBase.CValue { objValue = 0.0, type = CModuleBase.CValue.eValueType.eFloat32_t } }
            }, new List<CModuleBase.CPinInit>
            {
                new CModuleBase.CPinInit { cValue = new CModuleBase.CValue { objValue = 0.0, type = CModuleBase.CValue.eValueType.eFloat32_t } }
            });
        }

        /// <summary>
        /// Adds no checks of its own, so the result list receives only what the base sensor check
        /// appends.
        /// </summary>
        public override void SelfCheck(ref List<CModuleBase.CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
        }

    }
}

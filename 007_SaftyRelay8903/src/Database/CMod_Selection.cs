/*
 * Defines a sensor module with type code 10 and no bottom title. Its display name comes from a
 * resource. It has two pin lists, each holding one boolean pin that starts at false.
 */
using System.Collections.Generic;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// 选择开关 (8501 的传感器列表所列). 类型码取 10: 006 的选择开关用 12,
    /// 而 12 在本插件中是 CMod_E_Stop_Dual_NoPulse, 10 是传感器类型码 1~13 中唯一空着的
    /// </summary>
    public class CMod_Selection : CModuleSensor
    {
        public CMod_Selection()
            : base()
        {
            this.m_TypeName = "Selection";
            this.m_DisplayName = FindResource("Mod_DisplayName_Selection") as string;
            this.m_TypeCode = 10;
            this.m_BottomTitlevalue = null;
            this.PinInitData(new List<CPinInit> { new CPinInit { cValue = new CValue { objValue = false, type = CValue.eValueType.eBoolean } } },
                new List<CPinInit> { new CPinInit { cValue = new CValue { objValue = false, type = CValue.eValueType.eBoolean } } });
        }
    }
}

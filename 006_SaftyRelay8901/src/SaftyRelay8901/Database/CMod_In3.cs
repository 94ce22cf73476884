/*
 * Defines the CH3 float input-port module, with one float pin on each side starting at 0.0. Its
 * type code 210 and calculation index 100 set it apart from the other port modules.
 */
using System.Collections.Generic;

namespace SaftyRelay8901.Database
{
    public class CMod_In3 : CModuleInputPort
    {
        public int m_NoChannel = 0;

        public CMod_In3()
        {
            this.m_TypeName = "CMod_In3";
            this.m_DisplayName = "CMod_In_CH3";
            this.m_TypeCode = 210;
            this.m_IndexCalculate = 100;
            this.m_BottomTitlevalue = null;
            // The first list builds the input-side pin and the second the pin offered to the next
            // module. Both use the float type.
            this.PinInitData(
                new List<CModuleBase.CPinInit>()
                {
                    //(输出端)最新针脚值的初始化类
                    new CModuleBase.CPinInit(){cValue=new CModuleBase.CValue(){ objValue = 0.0,type=CModuleBase.CValue.eValueType.eFloat32_t} }
                },
                new List<CModuleBase.CPinInit>() {
                    //输出给"下一个模块"的针脚图形的初始化数据
                    new CModuleBase.CPinInit(){cValue=new CModuleBase.CValue(){ objValue = 0.0,type=CModuleBase.CValue.eValueType.eFloat32_t} }
                }
                );
        }
    }
}

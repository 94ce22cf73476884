/*
 * Defines the M0 boolean input-port module, with one boolean pin on each side starting at false.
 * It uses type code 211 and calculation index 101, the same index value CMod_Input1 sets.
 */
using System.Collections.Generic;

namespace SaftyRelay8901.Database
{
    public class CMod_M0 : CModuleInputPort
    {
        public int m_NoChannel = 0;

        public CMod_M0()
        {
            this.m_TypeName = "CMod_M0";
            this.m_DisplayName = "CMod_M0_CH4";
            this.m_TypeCode = 211;
            this.m_IndexCalculate = 101;
            this.m_BottomTitlevalue = null;
            // The first list builds the input-side pin and the second the pin offered to the next
            // module. Both are boolean and start false.
            this.PinInitData(
                new List<CModuleBase.CPinInit>()
                {
                    //(输出端)最新针脚值的初始化类
                    new CModuleBase.CPinInit(){ cValue=new CModuleBase.CValue(){objValue = false,type=CModuleBase.CValue.eValueType.eBoolean}}
                },
                new List<CModuleBase.CPinInit>() {
                    //输出给"下一个模块"的针脚图形的初始化数据
                    new CModuleBase.CPinInit(){ cValue=new CModuleBase.CValue(){objValue = false,type=CModuleBase.CValue.eValueType.eBoolean}}
                }
                );
        }
    }
}

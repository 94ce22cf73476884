/*
 * Defines the Out_Reset1 module type on the CModuleInputPort base. The constructor sets its names,
 * type code 215 and m_IndexCalculate 105, then registers one Boolean input and one Boolean output
 * pin, both defaulting to false.
 */
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8901.Database
{
    public class CMod_Out_Reset1 : CModuleInputPort
    {
        /// <summary>
        /// Starts at 0, and the constructor does not assign it.
        /// </summary>
        public int m_NoChannel = 0; // 表示在系统级配置中的索引号
        public CMod_Out_Reset1()
        {
            this.m_TypeName = "Out_Reset1";
            this.m_DisplayName = "Out_Reset_Out1";
            this.m_TypeCode = 215; // 这个应该是随便写的，这个应根据功能块来定，或者和模块种类是无关的。
            this.m_IndexCalculate = 105;
            this.m_BottomTitlevalue = null;

            CPinInit initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> listInit = new List<CPinInit>();
            listInit.Add(initPin);

            CPinInit out_initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> out_listInit = new List<CPinInit>();
            out_listInit.Add(out_initPin);
            PinInitData(listInit, out_listInit);
        }

    }


}

/*
 * Defines the Line module type: the constructor sets its names and type code, then gives
 * PinInitData one input and one output pin default, each Boolean false.
 */
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8901.Database
{
    public class CMod_Line : CModuleLine
    {
        public CMod_Line()
        {
            this.m_TypeName = "Line";
            this.m_DisplayName = "Line";
            this.m_TypeCode = 223; // 这个应该是随便写的，这个应根据功能块来定，或者和模块种类是无关的。
            this.m_BottomTitlevalue = null;
            // The input and output defaults are separate CValue objects, so changing one pin's
            // default does not affect the other.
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

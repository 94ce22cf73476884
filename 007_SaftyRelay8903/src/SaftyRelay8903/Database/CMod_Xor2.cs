/*
 * Two-input XOR gate: Function sets the boolean output true only when the two inputs differ. It
 * reads both inputs on each call and keeps no state between calls.
 */
using System;
using System.Collections.Generic;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// 异或门
    /// </summary>
    public class CMod_Xor2 : ModuleBase.CModuleFunctionBlockControl
    {
        public CMod_Xor2()
            : base()
        {
            m_TypeName = "Xor2";
            m_DisplayName = FindResource("Mod_DisplayName_Xor2") as string;
            m_IcoName = FindResource("IcoplayName_" + GetType().Name) as string;
            m_TypeCode = 113;

            m_TopTitlevalue = "Xor2";
            m_BottomTitlevalue = null;
            
            // Two boolean inputs and one boolean output, all defaulting to false.
            PinInitData(new List<CPinInit>() { new CPinInit() { title = "", cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } }, new CPinInit() { title = "", cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } } }, new List<CPinInit>() { new CPinInit() { title = "", cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } } });
        }
        public override void ValueInit()
        {
            // Resetting to false matches what two false inputs produce.
            m_ListOutput[0].m_Value.objValue = false;
            
            return;
        }

        public override void UIInit()
        {
            PortInit();
        }
        public override void Function(int time_ms)
        {
            bool input0 = Convert.ToBoolean(m_ListInput[0].GetValue().objValue);//输入
            bool input1 = Convert.ToBoolean(m_ListInput[1].GetValue().objValue);//输入
            bool result = false;
            // Truth table: equal inputs give false; false/true or true/false give true.
            if(input0 == input1)
            {
                result = false;
            }
            else
            {
                result = true;
            }
            m_ListOutput[0].m_Value.objValue = result;
        }
    }
}

/*
 * Passes a configured frequency to a numeric output while its boolean input is true, and outputs 0
 * while the input is false. The frequency parameter, in Hz, is checked and formatted by
 * CheckDalayValue. Function reads it afresh on every call, so the result depends only on the
 * current input and parameter.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// CMod_FrequencyOutput频率输出
    /// </summary>
    public class CMod_FrequencyOutput : ModuleBase.CModuleFunctionBlockControl
    {
        private bool bRisingEdge;
        private bool bLastInput0;
        private int timeCountStart;

        public CMod_FrequencyOutput()
            : base()
        {
            m_TypeName = "FrequencyOutput";
            m_DisplayName = FindResource("Mod_DisplayName_FrequencyOutput") as string;
            m_IcoName = FindResource("IcoplayName_" + GetType().Name) as string;
            m_TypeCode = 115;
            m_TopTitlevalue = "FrequencyOutput";
            m_BottomTitlevalue = null;
            // One frequency parameter from 0.1 to 10.0 Hz, default 4.0.
            ParameterInitData(new List<Parameter>() { new Parameter() { explain = Application.Current.FindResource("FBParam_Freq") as string, Unit = "Hz", initValue = "4.0", LowerLimit="0.1", UpperLimit="10.0", FuncCheckIfLegal = this.CheckDalayValue } });//频率大于0.1hz
            // The input is boolean and defaults to false; the output is a 32-bit float pin
            // defaulting to 0.0.
            PinInitData(new List<CPinInit>() { new CPinInit() { title = "  ", cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } } }, new List<CPinInit>() { new CPinInit() { title = "  ", cValue = new CValue() { objValue = 0.0, type = CValue.eValueType.eFloat32_t } } });
        }
        /// <summary>
        /// Accepts digits with an optional dot and fraction, then checks them against the
        /// parameter's limits. Accepted text is rewritten with two decimals, so "4" becomes "4.00".
        /// Any exception returns false.
        /// </summary>
        public bool CheckDalayValue(string strNewText, Parameter parameter, ref string strTrim)
        {
            try
            {
                //输入数据的格式不符合检测格式
                if(!System.Text.RegularExpressions.Regex.IsMatch(strNewText, @"^([0-9]{1,}[.][0-9]*)$")
                    && !System.Text.RegularExpressions.Regex.IsMatch(strNewText, @"^[0-9]{1,}$"))
                {
                    return false;
                }
                //将参数转换为float类型
                float res = Convert.ToSingle(strNewText);
                if (res < Convert.ToSingle(parameter.LowerLimit) || res > Convert.ToSingle(parameter.UpperLimit))
                    return false;
                else
                    strTrim = res.ToString("f2");
            }
            catch (Exception )
            {
                return false;
            }
            return true;

        }
        public override void Function(int time_ms)
        {
            bool input = Convert.ToBoolean(m_ListInput[0].GetValue().objValue);
            double output = 0;
            // Example: with the parameter at 4.00, a true input writes 4.0 and a false input
            // writes 0.
            if(input)
            {
                output = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[0]);
            }
            bLastInput0 = input;

            m_ListOutput[0].m_Value.objValue = output;
            
        }

        public override void ValueInit()
        {
            m_ListOutput[0].m_Value.objValue = false;
            bRisingEdge = false;
            bLastInput0 = false;
            timeCountStart = 0;
            return ;
        }

        public override void UIInit()
        {
            PortInit();//根据输入输出管脚数目来就行初始化
            return ;
        }
    }
}

/*
 * Implements an off-delay timer block. A rising input drives the boolean output true at once, and
 * after the input falls the output stays true for the configured time before going false. Function
 * is called with a running millisecond time and keeps the previous input, a falling-edge flag and
 * the edge time in fields between calls, so ValueInit must reset them before a run. The single
 * time parameter is entered in seconds and validated by CheckDalayValue.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// DELAY OFF延时动作时间大 于该输入的电平持续时间
    /// 延时动作时间小 于该输入的电平持续时间
    /// </summary>
    public class CMod_DelayOFF : ModuleBase.CModuleFunctionBlockControl
    {
        /// <summary>
        /// Set on a falling edge and cleared on a rising one; a low input keeps the output true
        /// only while this flag is set.
        /// </summary>
        private bool bFallingEdge;
        private bool bLastInput0;
        /// <summary>
        /// The time_ms value captured at the last edge; elapsed time is measured from it.
        /// </summary>
        private int timeCountStart;

        public CMod_DelayOFF()
            : base()
        {
            m_TypeName = "DelayOFF";
            m_DisplayName = FindResource("Mod_DisplayName_DelayOFF") as string;
            m_IcoName = FindResource("IcoplayName_" + GetType().Name) as string;
            m_TypeCode = 111;
            m_TopTitlevalue = "DelayOFF";
            m_BottomTitlevalue = null;
            // One time parameter in seconds, 0.1 to 65.5, default 4.0. Function reads it in
            // milliseconds, so 65.5 becomes 65500.
            ParameterInitData(new List<Parameter>() { new Parameter() { explain = Application.Current.FindResource("FBParam_Time") as string, Unit = "s", initValue = "4.0", LowerLimit="0.1", UpperLimit="65.5", FuncCheckIfLegal = this.CheckDalayValue } });
            // One boolean input defaulting to false and one boolean output defaulting to true.
            PinInitData(new List<CPinInit>() { new CPinInit() { title = "  ", cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } } }, new List<CPinInit>() { new CPinInit() { title = "  ", cValue = new CValue() { objValue = true, type = CValue.eValueType.eBoolean } } });
        }

        /// <summary>
        /// Accepts only plain digits with an optional dot and fraction ("4", "4.", "12.5", but not
        /// ".5" or "-1"), and the value must lie within the parameter's limits. On success strTrim
        /// gets one decimal place, so "12" becomes "12.0". Any conversion exception yields false.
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
                    strTrim = res.ToString("0.0");
            }
            catch (Exception )
            {
                return false;
            }
            return true;

        }
        public override void Function(int time_ms)
        {
            bool result = false;
            bool input0 = Convert.ToBoolean(m_ListInput[0].GetValue().objValue);//输入
            // Seconds to milliseconds: 4.0 becomes 4000.
            int param = Convert.ToInt32(Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[0]) * 1000);//时间参数(ms)
            // Falling edge: start timing. A zero time turns the output off at once.
            if (bLastInput0 && !input0)
            {
                bFallingEdge = true;
                timeCountStart = time_ms;
                if (param == 0)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            else if (!bLastInput0 && input0)
            {
                bFallingEdge = false;
                timeCountStart = time_ms;
                result = true;
            }
            else
            {
                if (!input0)
                {
                    if (bFallingEdge)
                    {
                        // Example: with 4000 ms and a falling edge at 10000, the output stays true
                        // through 13999 and goes false from 14000.
                        if ((time_ms - timeCountStart) >= param)
                        {
                            result = false;
                            // Pins the start so the elapsed difference stays exactly param on
                            // later low cycles. This keeps the output false without letting the
                            // difference keep growing.
                            timeCountStart = (time_ms - param);
                        }
                        else
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        // A low input with no preceding falling edge gives false, as does a low
                        // input right after ValueInit.
                        result = false;
                    }
                }
                else
                {
                    result = true;
                }
            }

            bLastInput0 = input0;

            m_ListOutput[0].m_Value.objValue = result;
        }

        public override void ValueInit()
        {
            // The output starts true and no edge is remembered, so a first low input reads as
            // steady low rather than as a falling edge.
            m_ListOutput[0].m_Value.objValue = true;
            bFallingEdge = false;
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

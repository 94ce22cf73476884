/*
 * Compares a numeric frequency input against a configured threshold and sets its boolean output
 * true while the input is below it. The threshold moves with the previous output: it is raised
 * while the output is true and lowered while it is false, by the ratio set through
 * setFrequencyComparison, which gives the comparison hysteresis. The block keeps its state only in
 * the output pin, so ValueInit's reset to false decides the first threshold.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// Frequency_Monitor频率监视
    /// </summary>
    public class CMod_Frequency_Monitor : ModuleBase.CModuleFunctionBlockControl
    {
        private bool bRisingEdge;
        private bool bLastInput0;
        private int timeCountStart;
        /// <summary>
        /// Relative band around the threshold. It is 0 until setFrequencyComparison is called, and
        /// while it is 0 both thresholds equal the parameter.
        /// </summary>
        private float m_FrequencyComparison;

        public CMod_Frequency_Monitor()
            : base()
        {
            m_TypeName = "FrequencyMonitor";
            m_DisplayName = FindResource("Mod_DisplayName_FrequencyMonitor") as string;
            m_IcoName = FindResource("IcoplayName_" + GetType().Name) as string;
            m_TypeCode = 114;
            m_TopTitlevalue = "FrequencyMonitor";
            m_BottomTitlevalue = null;
            // Threshold parameter in Hz from 0.0 to 400000.0, default 4.0.
            ParameterInitData(new List<Parameter>() { new Parameter() { explain = Application.Current.FindResource("FBParam_Freq") as string, Unit = "Hz", initValue = "4.0", LowerLimit="0.0", UpperLimit="400000.0", FuncCheckIfLegal = this.CheckDalayValue } });
            // The input pin is declared as a string-typed value holding 0; the output is boolean.
            PinInitData(new List<CPinInit>() { new CPinInit() { title = "  ", cValue = new CValue() { objValue = 0, type = CValue.eValueType.estring } } }, new List<CPinInit>() { new CPinInit() { title = "  ", cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } } });
        }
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
                    strTrim = res.ToString("F2");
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
            CModuleBase.CValue value = m_ListInput[0].GetValue();
            // A boolean value is not a frequency, so the call returns without touching the output,
            // which keeps its last result.
            if(value.objValue is bool)
            {
                return;
            }
            double input = Convert.ToDouble(value.objValue);
            // The cast relies on the output holding a bool, which the pin default and ValueInit
            // ensure.
            bool lastResult = (bool)(m_ListOutput[0].m_Value.objValue);
            double frequency = 0;
            // Example with parameter 4.0 and ratio 0.1: while the output is false, the input must
            // drop below 3.6 to turn it true. Once true, it stays true until the input reaches
            // 4.4.
            if (lastResult)//如果上次的检测结果为true,则这次需要增加反馈频率检测范围
            {
                frequency = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[0]) * (1 + m_FrequencyComparison);
            }
            else
            {
                frequency = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[0]) * (1 - m_FrequencyComparison);
            }
            
            result = (input < frequency)?true:false;
            
            m_ListOutput[0].m_Value.objValue = result;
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
        /// <summary>
        /// 设置频率比较的范围比
        /// </summary>
        /// <param name="FrequencyComparison"></param>
        public void setFrequencyComparison(float FrequencyComparison)
        {
            // Takes effect from the next Function call. No range is enforced here, so a ratio of 1
            // makes the false-state threshold 0.
            m_FrequencyComparison = FrequencyComparison;
        }
    }
}

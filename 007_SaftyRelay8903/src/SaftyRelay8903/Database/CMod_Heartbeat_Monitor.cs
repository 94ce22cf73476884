/*
 * Checks a numeric frequency input against a configured minimum: the boolean output is true only
 * when the input is non-zero and above the parameter. A boolean value on the input makes Function
 * return early, leaving the previous output in place. No earlier input affects the result.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// CMod_Heartbeat_Monitor心跳监视
    /// </summary>
    public class CMod_Heartbeat_Monitor : ModuleBase.CModuleFunctionBlockControl
    {
        private bool bRisingEdge;
        private bool bLastInput0;
        private int timeCountStart;

        public CMod_Heartbeat_Monitor()
            : base()
        {
            m_TypeName = "Heartbeat_Monitor";
            m_DisplayName = FindResource("Mod_DisplayName_Heartbeat_Monitor") as string;
            m_IcoName = FindResource("IcoplayName_" + GetType().Name) as string;
            m_TypeCode = 116;
            m_TopTitlevalue = "Heartbeat_Monitor";
            m_BottomTitlevalue = null;
            // Minimum frequency parameter from 0.1 to 10.0 Hz, default 4.0, validated by
            // CheckDalayValue.
            ParameterInitData(new List<Parameter>() { new Parameter() { explain = Application.Current.FindResource("FBParam_Freq") as string, Unit = "Hz", initValue = "4.0", LowerLimit="0.1", UpperLimit="10.0", FuncCheckIfLegal = this.CheckDalayValue } });
            // The input is float and defaults to 0.0. The output pin defaults to true, though
            // ValueInit sets it to false.
            PinInitData(new List<CPinInit>() { new CPinInit() { title = "  ", cValue = new CValue() { objValue = 0.0, type = CValue.eValueType.eFloat32_t } } }, new List<CPinInit>() { new CPinInit() { title = "  ", cValue = new CValue() { objValue = true, type = CValue.eValueType.eBoolean } } });
        }
        /// <summary>
        /// Accepts digits with an optional dot and fraction inside the parameter's limits and
        /// rewrites them with two decimals, so "5" becomes "5.00". Any exception gives false.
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
            bool result = false;//检测结果
            CModuleBase.CValue value = m_ListInput[0].GetValue();
            if(value.objValue is bool)
            {
                return;
            }
            double input = Convert.ToDouble(value.objValue);
            // Zero is treated as no heartbeat and always yields false, without consulting the
            // parameter.
            if(input == 0)
            {
                result = false;
            }
            else
            {
                double param = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[0]);
                // The comparison is strictly greater: with the parameter at 4.0, an input of 5
                // gives true and an input of exactly 4 gives false.
                result = (input > param)?true:false;
            }
            
            m_ListOutput[0].m_Value.objValue = result;
        }

        public override void ValueInit()
        {
            // Starts false, so the block reports no heartbeat until a qualifying frequency
            // arrives.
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

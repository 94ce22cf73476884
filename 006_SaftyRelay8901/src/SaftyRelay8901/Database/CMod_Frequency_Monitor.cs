/*
 * Implements a frequency-monitor function block with three float frequency inputs, four boolean
 * mode inputs M0–M3, one output and four editable thresholds validated by CheckDalayValue. Each
 * cycle Function reads all seven pins, writes the values back into the pins' own registers, then
 * picks a rule by mode. With no mode active it tests the standstill threshold; M0 sets the output
 * to 1 without any comparison; M1, M2 and M3 each test one of the three overspeed thresholds, in
 * that order. A threshold test passes only when all three inputs are strictly below it. SelfCheck
 * reports an unwired output and a block with every input unwired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SaftyRelay8901.Database
{
    public class CMod_Frequency_Monitor : CModuleFunctionBlockControl
    {

        public CMod_Frequency_Monitor()
        {
            m_TypeName = "FrequencyMonitor";
            m_DisplayName = this.FindResource("Mod_DisplayName_" + "FrequencyMonitor") as string;
            m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as string;
            m_TypeCode = 114;
            m_TopTitlevalue = "FrequencyMonitor";
            m_BottomTitlevalue = null;
            // Function reads these by position (index 0 standstill, 1–3 overspeed 1–3), so their
            // order is part of the contract. All four start at 0.1 Hz and share one validator.
            this.ParameterInitData(new List<Parameter>
            {
                //StopMonitorvalue
                new Parameter(){explain ="停机监控",initValue = "0.1",unit="Hz",FuncCheckIfLegal=CheckDalayValue },
                //speedAlarmMonitorvalue1
                new Parameter(){explain ="超速监控1",initValue = "0.1",unit="Hz",FuncCheckIfLegal=CheckDalayValue },
                //speedAlarmMonitorvalue2
                new Parameter(){explain ="超速监控2",initValue = "0.1",unit="Hz",FuncCheckIfLegal=CheckDalayValue },
                //speedAlarmMonitorvalue3
                new Parameter(){explain ="超速监控3",initValue ="0.1",unit="Hz",FuncCheckIfLegal=CheckDalayValue },
            });

            // Function and SelfCheck address these pins by index 0–6 (In1–In3, then M0–M3), so
            // inserting or reordering entries shifts every lookup.
            var Input1 = new List<CModuleBase.CPinInit>()
            {
                //( In1通道)最新针脚值的初始化类
                new CModuleBase.CPinInit(){cValue = new CModuleBase.CValue(){type=CModuleBase.CValue.eValueType.eFloat32_t,objValue = 0d},title = "In1"},
                new CModuleBase.CPinInit(){cValue = new CModuleBase.CValue(){type=CModuleBase.CValue.eValueType.eFloat32_t,objValue = 0d},title = "In2"},//( In2通道)最新针脚值的初始化类
                new CModuleBase.CPinInit(){cValue = new CModuleBase.CValue(){type=CModuleBase.CValue.eValueType.eFloat32_t,objValue = 0d},title = "In3"},//(In3通道)最新针脚值的初始化类
                new CModuleBase.CPinInit(){cValue = new CModuleBase.CValue(){type=CModuleBase.CValue.eValueType.eBoolean,objValue = false},title = "M0"},//(M0通道)最新针脚值的初始化类
                new CModuleBase.CPinInit(){cValue = new CModuleBase.CValue(){type=CModuleBase.CValue.eValueType.eBoolean,objValue = false},title = "M1"},//(M1通道)最新针脚值的初始化类
                new CModuleBase.CPinInit(){cValue = new CModuleBase.CValue(){type=CModuleBase.CValue.eValueType.eBoolean,objValue = false},title = "M2"},//(M2通道)最新针脚值的初始化类
                new CModuleBase.CPinInit(){cValue = new CModuleBase.CValue(){type=CModuleBase.CValue.eValueType.eBoolean,objValue = false},title = "M3"},//(M3通道)最新针脚值的初始化类
            };
            //输出给"下一个模块"的针脚图形的初始化数据     
            var Output1 = new List<CModuleBase.CPinInit>() {
                    new CModuleBase.CPinInit(){title="",cValue=new CModuleBase.CValue(){objValue = false,type=CModuleBase.CValue.eValueType.eBoolean} }
             };
            // Registers the seven inputs and the single boolean output that carries the block's
            // result.
            PinInitData(Input1, Output1);
        }

        /// <summary>
        /// 模块自定义检查是否合法的函数，用户在"请输入数字"输入框内输入数或文本时会触发这个函数
        /// </summary>
        /// <param name="strNewText">用户编辑过的文本</param>
        /// <param name="strTrim">整理后的文本</param>
        /// <returns>返回true为合法</returns>
        private bool CheckDalayValue(string strNewText, ref string strTrim)
        {
            try
            {
                // Accepts digits, optionally followed by a dot and more digits, so "12", "12." and
                // "12.5" pass. Signs, exponents, spaces and a leading dot as in ".5" fail before
                // any conversion is tried.
                if (!(Regex.IsMatch(strNewText, "^([0-9]{1,}[.][0-9]*)$")|| Regex.IsMatch(strNewText, "^[0-9]{1,}$")))
                {//文本不会包含正则定义的内容，文本不合法，返回false
                    return false;
                };
                // Any exception from the conversion lands in the catch below and makes the text
                // illegal.
                float fValue = Convert.ToSingle(strNewText);
                // The range is 0.1 to 4,000,000 inclusive. "0.1" converts to a float slightly
                // above the double 0.1 literal, so the lower bound itself is accepted, while
                // "0.05" is rejected.
                if (fValue < 0.1 || fValue > 4000000)
                {
                    return false;
                }
                // strTrim is set only on success and always shows one decimal, e.g. "7" becomes
                // "7.0" and "12.36" becomes "12.4".
                strTrim = string.Format("{0:f1}", fValue);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Appends entries to the caller's list and never removes any. The two checks are
        /// independent, so one call can add two errors.
        /// </summary>
        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            //1，监测函数的主体输入输出接口是否连接
            CModuleBase IN1connect = m_ListInput[0].GetModuleConnected();
            CModuleBase IN2connect = m_ListInput[1].GetModuleConnected();
            CModuleBase IN3connect = m_ListInput[2].GetModuleConnected();
            CModuleBase M0connect = m_ListInput[3].GetModuleConnected();
            CModuleBase M1connect = m_ListInput[4].GetModuleConnected();
            CModuleBase M2connect = m_ListInput[5].GetModuleConnected();
            CModuleBase M3connect = m_ListInput[6].GetModuleConnected();

            // An output with no connected pin is an error. Its text is the display name followed
            // by the OutConnectFail resource.
            if (m_ListOutput[0].m_ListPinConnected.Count <= 0)
            {
                CCheckRes ccheckres = new CCheckRes();
                ccheckres.res = CCheckRes.EnumComplierRes.eError;
                ccheckres.strConsole = string.Format(m_DisplayName + this.FindResource("OutConnectFail"));
                listCheckRes.Add(ccheckres);
            }

            // The block fails only when all seven inputs are unwired; a single wired pin of any
            // kind is enough to pass.
            if (IN1connect == null && IN2connect == null && IN3connect == null && M0connect == null && M1connect == null && M2connect == null && M3connect == null)
            {
                CCheckRes ccheckres = new CCheckRes();
                ccheckres.res = CCheckRes.EnumComplierRes.eError;
                ccheckres.strConsole = string.Format(m_DisplayName + this.FindResource("InConnectFail"));
                listCheckRes.Add(ccheckres);
            }
        }

        /// <summary>
        /// 用于模块信号输出（在模块之间输出一个值，这个值用于传递给下一个模块）
        /// </summary>
        /// <param name="time_ms">运行周期时间</param>
        public override void Function(int time_ms)
        {
            // A null value is treated as an unwired pin: the matching local below stays 0 and that
            // pin's register is not touched.
            CModuleBase.CValue In1cValue = m_ListInput[0].GetValue();
            CModuleBase.CValue In2cValue = m_ListInput[1].GetValue();
            CModuleBase.CValue In3cValue = m_ListInput[2].GetValue();
            CModuleBase.CValue m0cValue = m_ListInput[3].GetValue();
            CModuleBase.CValue m1cValue = m_ListInput[4].GetValue();
            CModuleBase.CValue m2cValue = m_ListInput[5].GetValue();
            CModuleBase.CValue m3cValue = m_ListInput[6].GetValue();

            double inputSensorData1 = 0;
            double inputSensorData2 = 0;
            double inputSensorData3 = 0;
            double MData0 = 0;
            double MData1 = 0;
            double MData2 = 0;
            double MData3 = 0;
            object result1 = 0;

            // Thresholds are read from the stored parameter list on every call, so an edited value
            // applies on the next cycle.
            double Threshold = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[0]);
            double onavilavalue0 = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[1]);
            double onavilavalue1 = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[2]);
            double onavilavalue2 = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[3]);

            //根据输入端的连接数量，决定安全策略
            if (In1cValue != null)
            {
                // The value is stored back as a double. For the M pins this puts 0.0 or 1.0 in
                // place of the boolean.
                inputSensorData1 = Convert.ToDouble(In1cValue.objValue);
                //根据输入端数值更新当前寄存器中的值
                m_ListInput[0].m_Value.objValue = inputSensorData1;
            }

            if (In2cValue != null)
            {
                inputSensorData2 = Convert.ToDouble(In2cValue.objValue);
                //根据输入端数值更新当前寄存器中的值
                m_ListInput[1].m_Value.objValue = inputSensorData2;
            }

            if (In3cValue != null)
            {
                inputSensorData3 = Convert.ToDouble(In3cValue.objValue);
                //根据输入端数值更新当前寄存器中的值
                m_ListInput[2].m_Value.objValue = inputSensorData3;
            }

            if (m0cValue != null)
            {
                MData0 = Convert.ToDouble(m0cValue.objValue);
                //根据输入端数值更新当前寄存器中的值
                m_ListInput[3].m_Value.objValue = MData0;
            }

            if (m1cValue != null)
            {
                MData1 = Convert.ToDouble(m1cValue.objValue);
                //根据输入端数值更新当前寄存器中的值
                m_ListInput[4].m_Value.objValue = MData1;
            }

            if (m2cValue != null)
            {
                MData2 = Convert.ToDouble(m2cValue.objValue);
                //根据输入端数值更新当前寄存器中的值
                m_ListInput[5].m_Value.objValue = MData2;
            }

            if (m3cValue != null)
            {
                MData3 = Convert.ToDouble(m3cValue.objValue);
                //根据输入端数值更新当前寄存器中的值
                m_ListInput[6].m_Value.objValue = MData3;
            }

            // The "no mode" case covers M pins that are all unwired or all reading 0. Example with
            // threshold 0.1: inputs 0, 0, 0.05 give 1 and return. Inputs 0, 0.2, 0 give 0 and fall
            // through; no M branch fires, so the final write sends 0.
            if ((m0cValue == null && m1cValue == null && m2cValue == null && m3cValue == null) ||
                (MData0 == 0 && MData1 == 0 && MData2 == 0 && MData3 == 0))
            {
                if (inputSensorData1 > Threshold || inputSensorData2 > Threshold || inputSensorData3 > Threshold)
                {
                    result1 = 0;
                }
                // A value exactly equal to the threshold is neither above nor below it, so result1
                // keeps 0. Unwired inputs count as 0, which is below any threshold the validator
                // allows, so they never block a pass.
                if (inputSensorData1 < Threshold && inputSensorData2 < Threshold && inputSensorData3 < Threshold)
                {
                    result1 = 1;
                }
                if ((int)result1 == 1)
                {
                    m_ListOutput[0].m_Value.objValue = result1;
                    return;
                }
            }
            // M0 takes priority over M1–M3 and returns 1 whenever it is active, whatever the
            // frequencies are.
            if (m0cValue != null && MData0 > 0)
            {
                result1 = 1;//满足需求之后result=1，需要外界可以继续对比。
                if ((int)result1 == 1)
                {
                    //基于安全设计的逻辑,最后将状态付给输出端相应的函数的值中赋值给输出端的输出值.
                    m_ListOutput[0].m_Value.objValue = result1;
                    return;
                }
            }
            // M1 uses overspeed threshold 1 (parameter index 1). If this test fails, result1 stays
            // 0 and control falls through, so an active M2 or M3 can still produce 1 in the same
            // cycle.
            if (m1cValue != null && MData1 > 0)
            {
                if (inputSensorData1 > onavilavalue0 || inputSensorData2 > onavilavalue0 || inputSensorData3 > onavilavalue0)
                {
                    result1 = 0;
                }
                if (inputSensorData1 < onavilavalue0 && inputSensorData2 < onavilavalue0 && inputSensorData3 < onavilavalue0)
                {
                    result1 = 1;//满足需求之后result=1，需要外界可以继续对比。
                }
                if ((int)result1 == 1)
                {
                    //基于安全设计的逻辑,最后将状态付给输出端相应的函数的值中赋值给输出端的输出值.
                    m_ListOutput[0].m_Value.objValue = result1;
                    return;
                }
            }
            // M2 uses overspeed threshold 2 (parameter index 2) and falls through on failure in
            // the same way as M1.
            if (m2cValue != null && MData2 > 0)
            {
                if (inputSensorData1 > onavilavalue1 || inputSensorData2 > onavilavalue1 || inputSensorData3 > onavilavalue1)
                {
                    result1 = 0;
                }
                if (inputSensorData1 < onavilavalue1 && inputSensorData2 < onavilavalue1 && inputSensorData3 < onavilavalue1)
                {
                    result1 = 1;//满足需求之后result=1，需要外界可以继续对比。
                }
                if ((int)result1 == 1)
                {
                    //基于安全设计的逻辑,最后将状态付给输出端相应的函数的值中赋值给输出端的输出值.
                    m_ListOutput[0].m_Value.objValue = result1;
                    return;
                }
            }
            // M3 uses overspeed threshold 3 (parameter index 3). Unlike the earlier branches, it
            // writes result1 and returns whether its test passed or failed.
            if (m3cValue != null && MData3 > 0)
            {
                if (inputSensorData1 > onavilavalue2 || inputSensorData2 > onavilavalue2 || inputSensorData3 > onavilavalue2)
                {
                    result1 = 0;
                }
                if (inputSensorData1 < onavilavalue2 && inputSensorData2 < onavilavalue2 && inputSensorData3 < onavilavalue2)
                {
                    result1 = 1;//满足需求之后result=1，需要外界可以继续对比。
                }
                //基于安全设计的逻辑,最后将状态付给输出端相应的函数的值中赋值给输出端的输出值.
                m_ListOutput[0].m_Value.objValue = result1;
                return;
            }
            //基于安全设计的逻辑,最后将状态付给输出端相应的函数的值中赋值给输出端的输出值.
            m_ListOutput[0].m_Value.objValue = result1;
        }

        /// <summary>
        /// 用于初始化最新值
        /// </summary>
        public override void ValueInit()
        {
            // Puts a boolean false on the output before a run. Function later writes int 0 or 1 to
            // the same pin.
            m_ListOutput[0].m_Value.objValue = false;
        }

        public override void UIInit()
        {
            //只会执行1次
            PortInit();
        }
    }
}

/*
 * A function block that maps an input value linearly from the input range (x1, x2) onto an output
 * voltage range (y1, y2). Its four parameters are checked as they are typed and then read by index
 * in Function and SelfCheck. SelfCheck requires an encoder or proximity sensor on the input side
 * and an analog voltage executor on the output side, reached through the line modules in between.
 * CheckIfConnected follows those lines and calls DoSpecialConnection. DoSpecialConnection sets the
 * input-range limits for the sensor type and clamps every stored parameter value into its limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Text.RegularExpressions;

namespace SaftyRelay8903.Database
{
    public class CMod_Linearization_Voltage : CModuleFunctionBlockControl
    {
        public CMod_Linearization_Voltage()
        {
            m_TypeName = "Linearization_Voltage";
            m_DisplayName = this.FindResource("Mod_DisplayName_Linearization_Voltage") as string;
            m_IcoName = this.FindResource("IcoplayName_" + GetType().Name) as string;
            m_TypeCode = 118;
            m_TopTitlevalue = "Linearization_Voltage";
            m_BottomTitlevalue = null;
            // The order here is input lower, input upper, output lower, output upper. Function and
            // SelfCheck read the values by index 0 to 3, so reordering these entries changes the
            // formula.
            ParameterInitData(new List<CModuleBase.Parameter>()
            {
                new CModuleBase.Parameter()
                {
                    explain=FindResource("FBParam_FrequencySamplingLower") as string,
                    Unit="Hz",
                    initValue="0.00",
                    UpperLimit="400000.0",
                    LowerLimit="0.00",
                    //2019.12.5 新增，参数合法性检测回调
                    FuncCheckIfLegal=CheckInputValue,
                },
                new CModuleBase.Parameter()
                {
                    explain=FindResource("FBParam_FrequencySamplingUpper") as string,
                    Unit="Hz",
                    initValue="400000",
                    UpperLimit="400000.0",
                    LowerLimit="0.00",
                    //2019.12.5 新增，参数合法性检测回调
                    FuncCheckIfLegal=CheckInputValue,
                },
                new CModuleBase.Parameter()
                {
                    explain=FindResource("FBParam_OutLower") as string,
                    Unit="V",
                    initValue="0",
                    UpperLimit="10",
                    LowerLimit="0",
                    //2019.12.5 新增，参数合法性检测回调
                    FuncCheckIfLegal=CheckOutputValue,
                },
                new CModuleBase.Parameter()
                {
                    explain=FindResource("FBParam_OutUpper") as string,
                    Unit="V",
                    initValue="10",
                    UpperLimit="10",
                    LowerLimit="0",
                    //2019.12.5 新增，参数合法性检测回调
                    FuncCheckIfLegal=CheckOutputValue,
                }
            });
            // One input pin and one output pin. The output pin is typed as a 32-bit float and
            // receives the clamped result of Function.
            PinInitData(new List<CModuleBase.CPinInit>()
            {
                new CModuleBase.CPinInit()
                {
                    title="  ",cValue=new CModuleBase.CValue()
                    {
                        objValue=0.0,
                        type=CModuleBase.CValue.eValueType.estring
                    }
                }
            }, new List<CModuleBase.CPinInit>()
            {
                new CModuleBase.CPinInit()
                {
                    title="  ",cValue=new CModuleBase.CValue()
                    {
                        objValue=0.0,
                        type=CModuleBase.CValue.eValueType.eFloat32_t
                    }
                }
            });
        }
        //2019.12.5 新增，参数合法性检测回调
        public bool CheckInputValue(string strNewText, CModuleBase.Parameter parameter, ref string strTrim)
        {
            // Accepts only unsigned decimal text: digits, optionally followed by a dot and more
            // digits. "-1", ".5" and "1e3" are rejected. "5." is accepted. A value that does not
            // parse, or that lies outside the parameter's current limits, returns false, and so
            // does any exception. The limits are read at call time, so they follow whatever
            // DoSpecialConnection last set. On success the value is normalised to two decimals,
            // for example "12.5" becomes "12.50".
            try
            {
                if (Regex.IsMatch(strNewText, @"^([0-9]{1,}[.][0-9]*)$") || (Regex.IsMatch(strNewText, @"^[0-9]{1,}$")))
                {
                    {
                        float value = Convert.ToSingle(strNewText);
                        if (value < Convert.ToSingle(parameter.LowerLimit) || value > Convert.ToSingle(parameter.UpperLimit))
                        {
                            return false;
                        }
                        // strTrim is written only on success, so a rejected entry leaves the
                        // caller's text untouched.
                        strTrim = value.ToString("f2");
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
        //2019.12.5 新增，参数合法性检测回调
        public bool CheckOutputValue(string strNewText, CModuleBase.Parameter parameter, ref string strTrim)
        {
            try
            {
                if (Regex.IsMatch(strNewText, @"^([0-9]{1,}[.][0-9]*)$") || (Regex.IsMatch(strNewText, @"^[0-9]{1,}$")))
                {
                    {
                        float value = Convert.ToSingle(strNewText);
                        if (value < Convert.ToSingle(parameter.LowerLimit) || value > Convert.ToSingle(parameter.UpperLimit))
                        {
                            return false;
                        }
                        strTrim = value.ToString();
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
        private bool bRisingEdge;
        private bool bLastInput0;
        private int timeCountStart;
        /// <summary>
        /// 功能块功能
        /// </summary>
        public override void Function(int time_ms)
        {
            // Reads the current input value and the four parameters, evaluates the line through
            // (x1, y1) and (x2, y2) at the input value, clamps the result and writes it to the
            // output. Example: with x1=0, x2=400000, y1=0, y2=10 and an input of 100000, Line_Y
            // gives (10*100000 + 400000*0)/400000 = 2.5, which is written out unchanged.
            double temp = 0;
            CModuleBase.CValue cValue0 = m_ListInput[0].GetValue();       //Tx
            // A boolean input returns at once, so the output keeps its previous value, which is
            // false right after ValueInit.
            if (cValue0.objValue is bool)
                return;
            double intmod1X1 = Convert.ToDouble(cValue0.objValue);           //Tx为频率值
            double intmod1X2 = Convert.ToDouble(((CParam_FB)m_Param).m_ParameterValueLsit[0]); //x1
            double intmod1X3 = Convert.ToDouble(((CParam_FB)m_Param).m_ParameterValueLsit[1]); //x2
            double intmod1Y1 = Convert.ToDouble(((CParam_FB)m_Param).m_ParameterValueLsit[2]); //y1
            double intmod1Y2 = Convert.ToDouble(((CParam_FB)m_Param).m_ParameterValueLsit[3]); //y2

            temp = Line_Y(intmod1X2, intmod1X3, intmod1Y1, intmod1Y2, intmod1X1);
            // The final output is held in the range 0 to 12.5, whatever y1 and y2 are. An input
            // beyond x2 can therefore push the output above y2, but not past 12.5.
            temp = temp > 12.5 ? 12.5 : temp;
            temp = temp < 0 ? 0 : temp;
            m_ListOutput[0].m_Value.objValue = temp;
        }
        /// <summary>
        /// Computes ((Y2-Y1)*(X-X1) + (X2-X1)*Y1)/(X2-X1), which equals Y1 +
        /// (Y2-Y1)*(X-X1)/(X2-X1). The result is capped at 16383 before Function applies its own
        /// clamp. SelfCheck reports X1 &gt;= X2 as an error, because equal values would divide by
        /// zero in double arithmetic.
        /// </summary>
        private double Line_Y(double X1, double X2, double Y1, double Y2, double X)
        {
            double Y = 0;
            double m1 = 0;
            double temp1 = Y2 - Y1;
            m1 = X - X1;
            double s1 = temp1 * m1;
            m1 = X2 - X1;
            m1 = m1 * Y1;
            Y = (s1 + m1) / (X2 - X1);

            return (Y > 16383) ? 16383 : Y;
        }

        /// <summary>
        /// 自检接口
        /// </summary>
        /// <param name="listCheckRes">返回的检查结果，未查出问题可以不添加任何记录</param>
        public override void SelfCheck(ref List<CModuleBase.CCheckRes> listCheckRes)
        {
            // The base checks run first. The checks below only add further error entries to the
            // same list.
            base.SelfCheck(ref listCheckRes);

            double param1, param2, param3, param4;
            #region Input连线检测
            // Input[0] is wired to a line module, and that line's own Input[0] leads to the real
            // upstream module, which must be an encoder or a proximity sensor. An unconnected
            // input returns here, which also skips the output and parameter checks.
            if (m_ListInput[0].GetModuleConnected() != null)
            {
                CModuleBase ModuleLeft = m_ListInput[0].GetModuleConnected().m_ListInput[0].GetModuleConnected();
                if (ModuleLeft != null)
                {
                    if (!(ModuleLeft is CMod_Encoder) && !(ModuleLeft is CMod_Proximity))
                    {
                        CModuleBase.CCheckRes checkRes2 = new CModuleBase.CCheckRes();
                        checkRes2.res = CModuleBase.CCheckRes.EnumComplierRes.eError;
                        checkRes2.strConsole = string.Format(this.FindResource("LinearizationModuleInputRequirements") as string);
                        listCheckRes.Add(checkRes2);
                    }
                }
            }
            else
            {
                return;
            }
            #endregion
            #region Output连线检测
            if (m_ListOutput[0].m_ListPinConnected.Count != 0)
            {
                // Each connected pin belongs to a line module. Only the first module reached
                // through that line's Output[0] is checked, and it must be an analog voltage
                // executor.
                foreach (var m in m_ListOutput[0].m_ListPinConnected)
                {
                    CModuleBase ModuleRight = m.m_Parent.m_ListOutput[0].m_ListPinConnected[0].m_Parent;
                    if (ModuleRight != null)
                    {
                        if (!(ModuleRight is CMod_ExecutorAnalogVoltage))
                        {
                            CModuleBase.CCheckRes checkRes2 = new CModuleBase.CCheckRes();
                            checkRes2.res = CModuleBase.CCheckRes.EnumComplierRes.eError;
                            checkRes2.strConsole = string.Format(this.FindResource("LinearizationModuleOutputRequirements_voltage") as string);
                            listCheckRes.Add(checkRes2);
                        }
                    }
                }
            }
            #endregion
            // param5 is x1, param1 is x2, param2 is y1 and param3 is y2. Each range must be
            // strictly increasing. The defaults 0/400000 and 0/10 pass, while x1 = x2 = 100 is
            // reported.
            double param5 = Convert.ToDouble(((CParam_FB)m_Param).m_ParameterValueLsit[0]);
            param1 = Convert.ToDouble(((CParam_FB)m_Param).m_ParameterValueLsit[1]);
            param2 = Convert.ToDouble(((CParam_FB)m_Param).m_ParameterValueLsit[2]);
            param3 = Convert.ToDouble(((CParam_FB)m_Param).m_ParameterValueLsit[3]);
            #region 参数1>=参数2
            if (param5 >= param1)
            {
                CModuleBase.CCheckRes checkRes2 = new CModuleBase.CCheckRes();
                checkRes2.res = CModuleBase.CCheckRes.EnumComplierRes.eError;
                checkRes2.strConsole = string.Format(this.FindResource("LinearizationModuleInputLimitError") as string);
                listCheckRes.Add(checkRes2);
            }
            #endregion
            #region 参数3>=参数4
            if (param2 >= param3)
            {
                CModuleBase.CCheckRes checkRes2 = new CModuleBase.CCheckRes();
                checkRes2.res = CModuleBase.CCheckRes.EnumComplierRes.eError;
                checkRes2.strConsole = string.Format(this.FindResource("LinearizationModuleoutputputLimitError") as string);
                listCheckRes.Add(checkRes2);
            }
            #endregion
        }
        /// <summary>
        /// 数值初始化
        /// </summary>
        public override void ValueInit()
        {
            // The output is reset to a boolean false. Function replaces it with a double once a
            // non-boolean input arrives.
            m_ListOutput[0].m_Value.objValue = false;

            this.bRisingEdge = false;
            this.bLastInput0 = false;
            this.timeCountStart = 0;
        }
        public override void UIInit()
        {
            PortInit();
        }
        /// <summary>
        /// 模块的特殊连线操作
        /// </summary>
        /// <param name="ModuleToConnect">与线性化模块连接的下一个模块（非线性化模块）</param>
        public void DoSpecialConnection(CModuleBase ModuleToConnect)
        {
            // Sets the limits of both input-range parameters by sensor type: 0 to 2000 for a
            // proximity sensor and 0 to 400000 for an encoder. Other module types, such as
            // executors, keep the current limits. Every stored value is then clamped into its
            // limits and reapplied through ParamTransFromStringArray. For example, an x2 of
            // "400000" becomes "2000.00" once a proximity sensor is found.
            if (ModuleToConnect is CMod_Proximity)
            {
                m_ParameterLsit[0].UpperLimit = "2000";
                m_ParameterLsit[0].LowerLimit = "0.00";

                m_ParameterLsit[1].UpperLimit = "2000";
                m_ParameterLsit[1].LowerLimit = "0.00";
            }
            else if (ModuleToConnect is CMod_Encoder)
            {
                m_ParameterLsit[0].UpperLimit = "400000";
                m_ParameterLsit[0].LowerLimit = "0.00";
                m_ParameterLsit[1].UpperLimit = "400000";
                m_ParameterLsit[1].LowerLimit = "0.00";
            }            
            List<string> listParamTem = new List<string>();
            for (int i = 0; i < m_ParameterLsit.Count; i++)
            {
                listParamTem.Add(GetValueInRange(((CParam_FB)m_Param).m_ParameterValueLsit[i], m_ParameterLsit[i].LowerLimit, m_ParameterLsit[i].UpperLimit));
            }
            ParamTransFromStringArray(listParamTem);
        }
        /// <summary>
        /// Returns the violated limit formatted with two decimals when the value lies outside the
        /// range, otherwise the original string unchanged. Example: ("2500", "0.00", "2000") gives
        /// "2000.00", and ("150", "0.00", "2000") gives "150". Text that Convert.ToSingle cannot
        /// parse throws.
        /// </summary>
        public string GetValueInRange(string value, string LowerLimit, string UpperLimit)
        {
            string result = "0";
            float valuedata = Convert.ToSingle(value);
            float LowerLimitdata = Convert.ToSingle(LowerLimit);
            float UpperLimitdata = Convert.ToSingle(UpperLimit);
            if (valuedata < LowerLimitdata)
            {
                result = LowerLimitdata.ToString("f2");
            }
            else
            {
                if (valuedata > UpperLimitdata)
                {
                    result = UpperLimitdata.ToString("f2");
                }
                else
                {
                    result = value;
                }
            }
            return result;
        }
        /// <summary>
        /// 设置输入输出的状态
        /// </summary>
        /// <param name="bIfInputFloat">输入是否悬空</param>
        /// <param name="bIfOutputFloat">输出是否有效</param>
        protected override void CheckIfConnected(ref Boolean bIfInputFloat, ref Boolean bIfOutputFloat)
        {
            // The input is marked floating if any input pin has no net. When the output has no
            // net, the method returns early and no limits are adjusted.
            bIfInputFloat = false;
            bIfOutputFloat = false;
            foreach (var pin in m_ListInput)
            {
                if (!pin.IsNetConnected)
                {
                    bIfInputFloat = true;
                }
            }
            if (!m_ListOutput[0].IsNetConnected)
            {
                bIfOutputFloat = true;
                return;
            }
            // Each line leaving the output is followed to its downstream pins, and every executor
            // found is passed to DoSpecialConnection. This only re-clamps the values, because
            // executors do not change the limits.
            for (int i = 0; i < m_ListOutput.Count; i++)
            {
                for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count(); j++)
                {
                    CModuleLine BackModLine = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CModuleLine;
                    if (BackModLine != null)
                    {
                        for (int k = 0; k < BackModLine.m_ListOutput.Count; k++)
                        {
                            for (int u = 0; u < BackModLine.m_ListOutput[k].m_ListPinConnected.Count; u++)
                            {
                                CModuleBase_Executor ModuleRight = BackModLine.m_ListOutput[k].m_ListPinConnected[u].m_Parent as CModuleBase_Executor;
                                if (ModuleRight != null)
                                {
                                    DoSpecialConnection(ModuleRight);
                                }
                            }
                        }
                    }
                }
            }
            #region 找Input[0]后一个模块
            // The sensor pass runs after the executor pass, so the sensor-specific limits and the
            // clamping they cause are applied last.
            CModuleLine FrontModLine = m_ListInput[0].GetModuleConnected() as CModuleLine;
            if (FrontModLine != null)
            {
                for (int m = 0; m < FrontModLine.m_ListInput.Count; m++)
                {
                    if (FrontModLine.m_ListInput[m].m_cPinConnected != null)
                    {
                        CModuleBase_Sensor ModuleLeft = FrontModLine.m_ListInput[m].GetModuleConnected() as CModuleBase_Sensor;
                        if (ModuleLeft != null)
                        {
                            DoSpecialConnection(ModuleLeft);
                        }
                    }
                }
            }
            #endregion
        }
    }
}

/*
 * Maps a frequency input linearly from a configured input range in Hz onto an output current range
 * in mA, and writes the result, limited to 0 to 25, to a float output. Function reads four
 * parameters on each call and hands them to Line_Y. SelfCheck reports errors when the module
 * behind the input is not an encoder or proximity block, when the module behind the output is not
 * an analog current executor, or when either range is empty or inverted. CheckIfConnected walks
 * the attached lines to find executors and sensors and calls DoSpecialConnection, which resets the
 * input-range limits for the sensor type and clamps the stored values into the new limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// Linearization_Current电流线性化
    /// </summary>
    public class CMod_Linearization_Current : ModuleBase.CModuleFunctionBlockControl
    {
        private bool bRisingEdge;
        private bool bLastInput0;
        private int timeCountStart;

        public CMod_Linearization_Current()
            : base()
        {
            m_TypeName = "Linearization_Current";
            m_DisplayName = FindResource("Mod_DisplayName_Linearization_Current") as string;
            m_IcoName = FindResource("IcoplayName_" + GetType().Name) as string;
            m_TypeCode = 117;

            m_TopTitlevalue = "Linearization_Current";
            m_BottomTitlevalue = null;
            //参数初始化
            ParameterInitData(new List<Parameter>()
            {
                new Parameter(){  explain =   FindResource("FBParam_FrequencySamplingLower")    as string ,Unit="Hz",initValue = "0.00" , UpperLimit="400000.0" , LowerLimit="0.00" , FuncCheckIfLegal=this.CheckInputValue},
                new Parameter(){  explain =   FindResource("FBParam_FrequencySamplingUpper")    as string , Unit="Hz",initValue = "400000" ,UpperLimit="400000.0" , LowerLimit="0.00" ,FuncCheckIfLegal=this.CheckInputValue},
                new Parameter(){  explain =   FindResource("FBParam_OutLower") as string ,Unit="mA",initValue = "0" ,UpperLimit="20" , LowerLimit="0"  ,FuncCheckIfLegal=this.CheckOutputValue},
                new Parameter(){  explain =   FindResource("FBParam_OutUpper") as string ,Unit="mA",initValue = "10" ,UpperLimit="20" , LowerLimit="0"  ,FuncCheckIfLegal=this.CheckOutputValue}
            });
            // Parameters are ordered input lower, input upper (Hz, 0 to 400000), output lower,
            // output upper (mA, 0 to 20). Function, SelfCheck and DoSpecialConnection address them
            // by these indices 0 to 3. The input pin holds a value declared as string; the output
            // is float.
            PinInitData(new List<CPinInit>() { new CPinInit() { title = "  ", cValue = new CValue() { objValue = 0.0, type = CValue.eValueType.estring } } }, new List<CPinInit>() { new CPinInit() { title = "  ", cValue = new CValue() { objValue = 0.0, type = CValue.eValueType.eFloat32_t } } });
        }
        /// <summary>
        /// 检验参数是否合法
        /// </summary>
        /// <param name="strNewText"></param>
        /// <param name="parameter"></param>
        /// <param name="strTrim"></param>
        /// <returns></returns>
        public bool CheckInputValue(string strNewText, Parameter parameter, ref string strTrim)
        {
            // Accepts digits with an optional dot and fraction within the parameter's limits and
            // normalizes them to two decimals, so "400000" becomes "400000.00". Any exception
            // gives false.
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

        /// <summary>
        /// 检验参数是否合法
        /// </summary>
        /// <param name="strNewText"></param>
        /// <param name="parameter"></param>
        /// <param name="strTrim"></param>
        /// <returns></returns>
        public bool CheckOutputValue(string strNewText, Parameter parameter, ref string strTrim)
        {
            // Applies the same checks as CheckInputValue, but the accepted value is written back
            // with default float formatting, so "10" stays "10" and "4.50" becomes "4.5".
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
                    strTrim = res.ToString();
            }
            catch (Exception )
            {
                return false;
            }
            return true;

        }

        public override void Function(int time_ms)
        {
            double result = 0;//检测结果
            CModuleBase.CValue value = m_ListInput[0].GetValue();
            // A boolean on the input is not a frequency, so the output keeps its last value.
            if(value.objValue is bool)
            {
                return;
            }
            double input = Convert.ToDouble(value.objValue);
            double Input_Lower = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[0]);
            double Input_Upper = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[1]);
            double Output_Lower = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[2]);
            double Output_Upper = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[3]);
            
            // Example: with input range 0 to 400000 Hz and output 0 to 10 mA, an input of 200000
            // gives 5 mA. An input of 500000 extrapolates to 12.5, because only the limits below
            // cap the result, not the output upper parameter.
            result = Line_Y(Input_Lower,Input_Upper,Output_Lower,Output_Upper,input);
            // Caps the current at 25 and floors it at 0, so an input below the input range that
            // extrapolates to a negative value outputs 0.
            result = (result > 25)?25:result;
            result = (result < 0)?0:result;
            m_ListOutput[0].m_Value.objValue = result;
        }
        /// <summary>
        /// Computes ((Y2-Y1)*(X-X1) + (X2-X1)*Y1) / (X2-X1), which equals Y1 +
        /// (Y2-Y1)*(X-X1)/(X2-X1), the line through (X1,Y1) and (X2,Y2). X_X1 is reused to hold the
        /// second product.
        /// </summary>
        private double Line_Y(double X1/*输入下限*/,double X2/*输入上限*/,double Y1/*输出下限*/,double Y2/*输出上限*/,double X/*需要被转换的值*/)
        {
            double X_X1 = 0;
            double result = 0;
            double Y2_Y1 = Y2 - Y1;
            X_X1 = X - X1;
            double tempmul = Y2_Y1 * X_X1;
            X_X1 = X2 - X1;
            X_X1 = X_X1 * Y1;
            result = (tempmul + X_X1)/(X2 - X1);
            // Results above 16383 are cut to 16383 before Function's own 0 to 25 limit applies.
            return (result>16383)?16383:result;
        }

        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            // Base checks run first, so their results come before this block's in listCheckRes.
            base.SelfCheck(ref listCheckRes);
            //检测输入端
            if (m_ListInput[0].GetModuleConnected() != null)
            {
                // Looks two connections back: first the module on input 0, then whatever feeds
                // that module's first input. That second module must be an encoder or a proximity
                // block.
                CModuleBase modSense = m_ListInput[0].GetModuleConnected().m_ListInput[0].GetModuleConnected();
                if (modSense != null && !(modSense is CMod_Encoder) && !(modSense is CMod_Proximity))
                {
                    CModuleBase.CCheckRes cCheckRes = new CModuleBase.CCheckRes();
                    cCheckRes.res = CModuleBase.CCheckRes.EnumComplierRes.eError;
                    cCheckRes.strConsole = string.Format(FindResource("LinearizationModuleInputRequirements") as string);
                    listCheckRes.Add(cCheckRes);
                }
            }
            //对输出端进行检测
            if (m_ListOutput[0].m_ListPinConnected.Count > 0)
            {
                foreach (var item in m_ListOutput[0].m_ListPinConnected)
                {
                    // For each pin on output 0, follows its module's first output to the first
                    // module it feeds. That module must be an analog current executor.
                    CModuleBase modExecutor = item.m_Parent.m_ListOutput[0].m_ListPinConnected[0].m_Parent;
                    if (modExecutor != null && !(modExecutor is CMod_ExecutorAnalogCurrent))
                    {
                        CModuleBase.CCheckRes cCheckRes = new CModuleBase.CCheckRes();
                        cCheckRes.res = CModuleBase.CCheckRes.EnumComplierRes.eError;
                        cCheckRes.strConsole = string.Format(FindResource("LinearizationModuleOutputRequirements_current") as string);
                        listCheckRes.Add(cCheckRes);
                    }
                }
            }
            // Both ranges must be strictly increasing. Equal input limits would make the divisor
            // in Line_Y zero, so this setting is reported as an error.
            double Input_Lower = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[0]);
            double Input_Upper = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[1]);
            double Output_Lower = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[2]);
            double Output_Upper = Convert.ToDouble((m_Param as CParam_FB).m_ParameterValueLsit[3]);
            //检查参数设置的合法性
            if(Input_Lower >= Input_Upper)
            {
                CModuleBase.CCheckRes cCheckRes = new CModuleBase.CCheckRes();
                cCheckRes.res = CModuleBase.CCheckRes.EnumComplierRes.eError;
                cCheckRes.strConsole = string.Format(FindResource("LinearizationModuleInputLimitError") as string);
                listCheckRes.Add(cCheckRes);
            }
            if(Output_Lower >= Output_Upper)
            {
                CModuleBase.CCheckRes cCheckRes = new CModuleBase.CCheckRes();
                cCheckRes.res = CModuleBase.CCheckRes.EnumComplierRes.eError;
                cCheckRes.strConsole = string.Format(FindResource("LinearizationModuleoutputputLimitError") as string);
                listCheckRes.Add(cCheckRes);
            }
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
        /// 进行特殊与传感器或者执行器的连接
        /// </summary>
        /// <param name="ModuleToConnect"></param>
        public void DoSpecialConnection(CModuleBase ModuleToConnect)
        {
            // Proximity sensors get input limits of 0 to 2000 Hz and encoders 0 to 400000. Any
            // other module leaves the limits unchanged, and only the clamping below runs.
            if (ModuleToConnect is CMod_Proximity)
            {
                this.m_ParameterLsit[0].UpperLimit = "2000";
                this.m_ParameterLsit[0].LowerLimit = "0.00";
                this.m_ParameterLsit[1].UpperLimit = "2000";
                this.m_ParameterLsit[1].LowerLimit = "0.00";
            }
            else if (ModuleToConnect is CMod_Encoder)
            {
                this.m_ParameterLsit[0].UpperLimit = "400000";
                this.m_ParameterLsit[0].LowerLimit = "0.00";
                this.m_ParameterLsit[1].UpperLimit = "400000";
                this.m_ParameterLsit[1].LowerLimit = "0.00";
            }
            //当设定的上下限变化时，如果打开的模块显示的、
            //参数值超出了新参数的范围，那么就把这个值
            //调整为新参数的范围值，防止出现参数异常，
            //导致crc校验码生成出错
            List<string> sList = new List<string>();
            // Runs over every parameter, including the two output ones. Each stored value is
            // clamped to its current limits before all four are written back together.
            for (int i = 0; i < m_ParameterLsit.Count; i++)
            {
                sList.Add(GetValueInRange((m_Param as CParam_FB).m_ParameterValueLsit[i],
                    this.m_ParameterLsit[i].LowerLimit,
                    this.m_ParameterLsit[i].UpperLimit));
            }
            ParamTransFromStringArray(sList);
        }
        /// <summary>
        /// 根据给定的范围，将给定的值调整到此范围内
        /// </summary>
        /// <param name="value"></param>
        /// <param name="LowerLimit"></param>
        /// <param name="UpperLimit"></param>
        /// <returns></returns>
        public string GetValueInRange(string value, string LowerLimit, string UpperLimit)
        {
            string result = "0";
            // Example: value "3000" with limits "0.00" and "2000" returns "2000.00". A value
            // already in range comes back as the same string, without reformatting. A non-numeric
            // string makes Convert.ToSingle throw, and nothing here catches it.
            float ValueFloat = Convert.ToSingle(value);
            float LowerLimitFloat = Convert.ToSingle(LowerLimit);
            float UpperLimitFloat = Convert.ToSingle(UpperLimit);
            if (ValueFloat < LowerLimitFloat)
            {

                result = LowerLimitFloat.ToString("f2");
            }
            else if (ValueFloat > UpperLimitFloat)
            {
                result = UpperLimitFloat.ToString("f2");
            }
            else
            {
                result = value;
            }
            return result;
        }
        protected override void CheckIfConnected(ref bool bIfInputFloat, ref bool bIfOutputFloat)
        {
            // Marks the input side as floating if any input pin lacks a net, and the output side
            // if output 0 lacks one.
            bIfInputFloat = false;
            bIfOutputFloat = false;
            foreach (var rin in m_ListInput)
            {
                if (!rin.IsNetConnected)
                    bIfInputFloat = true;

            }
            if (!m_ListOutput[0].IsNetConnected)
            {
                bIfOutputFloat = true;
            }
            else
            {
                //搜索这个模块输出端连接的线
                for (int i = 0; i < m_ListOutput.Count; i++)
                {
                    for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count(); j++)
                    {
                        CModuleLine module = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CModuleLine;
                        if (module != null)
                        {
                            //这条线连接的所有模块
                            for (int m = 0; m < module.m_ListOutput.Count; m++)
                            {
                                for (int n = 0; n < module.m_ListOutput[m].m_ListPinConnected.Count(); n++)
                                {
                                    ModuleBase.CModuleBase_Executor moduleLineConnected = module.m_ListOutput[m].m_ListPinConnected[n].m_Parent as ModuleBase.CModuleBase_Executor;
                                    if (moduleLineConnected != null)
                                    {
                                        //连接的模块是执行器,那么入口处的输入端需要做出特殊处理
                                        //进行特殊的与模块的连接,满足连接规则
                                        //进行特殊与传感器或者执行器的连接
                                        DoSpecialConnection(moduleLineConnected);
                                    }
                                }
                            }

                        }
                    }
                }
                {
                    //搜索这个模块的第一个入口连接的线
                    CModuleLine module = m_ListInput[0].GetModuleConnected() as CModuleLine;
                    // Next, the line on input 0 is scanned and each sensor feeding it is passed to
                    // DoSpecialConnection. This runs after the executor pass, so a sensor's limits
                    // are the last applied. The input side is searched only when the output is
                    // connected.
                    if (module != null)
                    {
                        //这条线连接的所有模块
                        for (int k = 0; k < module.m_ListInput.Count; k++)
                        {
                            // Skips line inputs with nothing attached before asking for the
                            // connected module.
                            if (module.m_ListInput[k].m_cPinConnected != null)
                            {
                                ModuleBase.CModuleBase_Sensor moduleLineConnected = module.m_ListInput[k].GetModuleConnected() as ModuleBase.CModuleBase_Sensor;
                                if (moduleLineConnected != null)
                                {
                                    //进行特殊与传感器或者执行器的连接
                                    //进行特殊的与模块的连接,满足连接规则
                                    DoSpecialConnection(moduleLineConnected);
                                }
                            }
                        }

                    }
                }
            }
        }
    }
}

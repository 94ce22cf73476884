/*
 * Implements a falling-edge reset block with the same X/Y inputs and single boolean output as the
 * automatic reset, but it releases only on a 1-to-0 change of Y. bLastXStart carries Y from one
 * Function call to the next, so each call is one sample and the edge depends on the previous call.
 * The field starts false, so a Y already at 0 on the first cycle is not an edge. SelfCheck applies
 * the same upstream reset-button checks as the automatic variant.
 */
using System;
using System.Collections.Generic;

namespace SaftyRelay8901.Database
{
    public class CMod_ResetLogic_Falling : CModuleFunctionBlockControl
    {
        /// <summary>
        /// 上一次检测到的检测信号（Y）的状态。
        /// </summary>
        private bool bLastXStart;
        public CMod_ResetLogic_Falling()
        {
            m_TypeName = "ResetLogic_Falling";
            m_DisplayName = this.FindResource("Mod_DisplayName_" + "ResetLogic_Falling") as string;
            m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as string;
            m_TypeCode = 108;
            m_TopTitlevalue = "Falling Edge";
            m_BottomTitlevalue = "Reset";
            // Input 0 is X and input 1 is Y; Function and SelfCheck both rely on this order.
            this.PinInitData(
                        new List<CModuleBase.CPinInit>()
                        {
                            //( X通道)最新针脚值的初始化类
                        new CModuleBase.CPinInit(){title="",cValue=new CModuleBase.CValue(){objValue = false,type=CModuleBase.CValue.eValueType.eBoolean} },

                        //(Y通道)最新针脚值的初始化类
                        new CModuleBase.CPinInit(){title="",cValue=new CModuleBase.CValue(){objValue = false,type=CModuleBase.CValue.eValueType.eBoolean} }
                        },
                        new List<CModuleBase.CPinInit>() {
                            //输出给"下一个模块"的针脚图形的初始化数据
                                new CModuleBase.CPinInit(){title="",cValue=new CModuleBase.CValue(){objValue = false,type=CModuleBase.CValue.eValueType.eBoolean} }
                        }
                        );
        }

        /// <summary>
        /// Trace with X=1 throughout: Y=1 writes nothing and stores 1; Y=0 next writes true; a
        /// further Y=0 is no edge and writes nothing, so the output stays true until X drops to 0.
        /// </summary>
        public override void Function(int time_ms)
        {
            //基本参数初始化
            bool bXStart = Convert.ToBoolean(m_ListInput[0].GetValue().objValue);           //X通道启动按钮
            bool bCheck = Convert.ToBoolean(m_ListInput[1].GetValue().objValue);            //Y通道检测按钮信号
            bool bOutput = false;                                                           //输出逻辑初始化


            // A false X rewrites false on every cycle, whatever Y does.
            if (bXStart == false)           //如果启动按钮没有被按下
            {
                //不解除复位按钮锁定
                bOutput = false;

                //输出值更新
                m_ListOutput[0].m_Value.objValue = bOutput;
            }
            else    // 启动按钮被按下则按照下列逻辑进行工作
            {
                // Without an edge nothing is written, so the output keeps its previous value.
                if (bLastXStart == true && bCheck == false)      //上一次检测信号为1，这次为0（下降沿）
                {
                    bOutput = true;        //解锁复位按钮

                    //更新输出值
                    m_ListOutput[0].m_Value.objValue = bOutput;
                }
                
            }
            // This runs whether X is true or false. If Y falls while X is false, the edge is used
            // up, and raising X afterwards does not release the output.
            bLastXStart = bCheck;       //记录本次检测信号的状态
        }

        /// <summary>
        /// The base checks run first. Nothing is added when Y, or the module feeding Y's source, is
        /// unwired. A non-sensor source is an error; a sensor that is not CMod_ResetButton or
        /// CMod_8501Reset is a warning.
        /// </summary>
        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
            CModuleBase CheckBtn = m_ListInput[1].GetModuleConnected();
            if (CheckBtn == null)//检查bChcek接口是否连接
            {
                return;
            }
            CModuleBase CheckBtn_conneck = CheckBtn.m_ListInput[0].GetModuleConnected();
            if (CheckBtn_conneck == null)//检查bChcek对应按钮接口是否连接
            {
                return;
            }

            if (!(CheckBtn_conneck is CModuleBase_Sensor))//检查bCheck的接口是否连接到传感器，如果没有就报错
            {
                CCheckRes ccheckres = new CCheckRes();
                ccheckres.res = CCheckRes.EnumComplierRes.eError;
                ccheckres.strConsole = string.Format(this.FindResource("ResetXStartNotConnect") as string);
                listCheckRes.Add(ccheckres);
            }
            else if (!(CheckBtn_conneck is CMod_ResetButton)&&!(CheckBtn_conneck is CMod_8501Reset))//检查bCheck的接口是否连接到复位按钮，如果没有就报警
            {
                CCheckRes ccheckres = new CCheckRes();
                ccheckres.res = CCheckRes.EnumComplierRes.eWarning;
                ccheckres.strConsole = string.Format(this.FindResource("ResetXStartNotConnect") as string);
                listCheckRes.Add(ccheckres);
            }
        }

        /// <summary>
        /// 用于初始化最新值
        /// </summary>
        public override void ValueInit()
        {
            // Neither bLastXStart nor the output is reset here.
            m_ListInput[0].m_Value.objValue = false;    //X通道启动按钮初始为false，防止复位按钮一开始就工作
        }

        public override void UIInit()
        {
            //只会执行1次
            PortInit();
        }
    }
}

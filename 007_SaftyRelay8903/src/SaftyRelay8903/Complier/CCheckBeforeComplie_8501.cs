/*
 * Runs the pre-compile checks over the whole module collection and reports every finding to the
 * output console. SetParam must be called first, because StartCheck and both check passes read the
 * collection, product and console it stores. StartCheck clears the console, lets each module run
 * its own SelfCheck, then applies the cross-module wiring rules in CheckSensorlocation. Success is
 * decided only by asking the console whether it holds errors afterwards. On success the
 * collection's changed flag is cleared, and a timestamped success or failure line is written
 * either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using SaftyRelay8903.Database;
using SaftyRelay8903.Product;
using SaftyRelay8903.OutputConsole;

namespace SaftyRelay8903.Complier
{
    //这个类是编译其它模块的入口
    public class CCheckBeforeComplie_8501 : FrameworkElement,ICheckBeforeComplie
    {
        /// <summary>
        /// 模块的集合
        /// </summary>
        CModCollection m_cModCollection;
        /// <summary>
        /// 新建的或者打开现有的硬件型号
        /// </summary>
        CProductBase m_cProduct;
        /// <summary>
        /// 输出所产生的错误或者点击编译之后的输出
        /// </summary>
        COutputConsole m_cOutputConsole;

        /// <summary>
        /// Stores the references used by every other method here; StartCheck dereferences the
        /// console at once, so it must run after this call.
        /// </summary>
        public void SetParam(CModCollection cModuleCollection, CProductBase cProduct, COutputConsole cOutputConsole)
        {
            this.m_cModCollection = cModuleCollection;
            this.m_cProduct = cProduct;
            this.m_cOutputConsole = cOutputConsole;
        }
        /// <summary>
        /// 这个方法的作用：
        /// 1.检查模块自身的错误  模块连接与逻辑模块的错误  没有模块进入编译   如双手按钮必须与其他模块相连接在逻辑模块   光电开关等等
        /// 2.编译     
        /// </summary>
        /// <returns></returns>
        public bool StartCheck()
        {
            // Clearing first keeps messages from an earlier run from counting in the error test
            // made after both checks.
            m_cOutputConsole.ClearAllConsole();
            // Texts come from application resources through TryFindResource, so a missing key
            // yields null rather than an exception.
            m_cOutputConsole.AddConsoleInfo((Application.Current.TryFindResource("runCModCheck") as string));
            // The returned bool is ignored; this pass affects the result only through what it
            // writes to the console.
            SelfCheck();
            CheckSensorlocation();

            m_cOutputConsole.AddConsoleInfo((Application.Current.TryFindResource("runCompiler") as string));
            // Both check passes have written to the console by now, so the outcome depends only on
            // whether either of them reported an error there.
            if (m_cOutputConsole.CheckIfNoErr())
            {
                m_AddConsoleInfo(true);
                //到这说明编译成功了，可以认为现在工作区的所有信息与上一次保存过的相同了
                m_cModCollection.m_bFlagContentChanged = false;
                return true;
            }
            m_AddConsoleInfo(false);
            return false;
        }
        /// <summary>
        /// 自身检测
        /// </summary>
        private bool SelfCheck()   
        {
            bool bResult = true;
            foreach (CModuleBase cMod in m_cModCollection.m_listModule)
            {
                // A fresh list per module lets each result be tagged with the module that produced
                // it when it is copied to the console.
                List<CModuleBase.CCheckRes> listCheckRes = new List<CModuleBase.CCheckRes>();
                cMod.SelfCheck(ref listCheckRes);

                foreach (CModuleBase.CCheckRes item in listCheckRes)
                {
                    m_cOutputConsole.AddConsole(item.strConsole, item.res, cMod);
                }
            }
            return bResult;
        }

        /// <summary>
        /// 使用编码器监测时，编码器应与转速输入模块之间直接连，两者之间不允许接其他的模块；
        /// 使用接近开关作为优化功能the traffic-flow signal时，运输带每转一圈，接近开关动作一次；
        /// 用户只可选择编码器或者接近开关中的一种 选择编码器为默认监测。
        /// </summary>
        private void CheckSensorlocation()
        {
            // The type tests below are independent ifs, so a module is tested against each rule
            // whose type it matches.
            foreach (CModuleBase item in m_cModCollection.m_listModule)
            {
                if (item is CModuleBase_Executor)
                {//执行器检查与频率的模块相连接
                    string strErr = "";
                    // An executor with nothing wired to its first input is skipped rather than
                    // reported.
                    if (item.m_ListInput[0].GetModuleConnected() == null)
                    {
                        continue;
                    }
                    // Walks two hops upstream through input 0: the module feeding the executor,
                    // then the module feeding that one. A null at the second hop fails both type
                    // tests below.
                    CModuleBase m = item.m_ListInput[0].GetModuleConnected().m_ListInput[0].GetModuleConnected();
                    if (m is CMod_Encoder || m is CMod_Proximity)
                    {
                        strErr = m.m_DisplayName + Application.Current.TryFindResource("OutConnectFail")?.ToString();
                        m_cOutputConsole.AddConsole(strErr, CModuleBase.CCheckRes.EnumComplierRes.eError, item);
                        // Returning ends the whole scan, so modules after this executor are
                        // neither checked nor given the frequency comparison setting.
                        return;
                    }
                }

                // For every module on any output pin, the first connection on that module's output
                // at the same pin index must lead to a heartbeat monitor; each connection that
                // does not adds its own error.
                if (item is CMod_HeartBeatSensor)//心跳传感器的检测  应为自动脉冲生成器
                {
                    for (int iOutPinCount = 0; iOutPinCount < item.m_ListOutput.Count; iOutPinCount++)
                    {
                        for (int iRelated = 0; iRelated < item.m_ListOutput[iOutPinCount].m_ListPinConnected.Count(); iRelated++)
                        {
                            CModuleBase m = item.m_ListOutput[iOutPinCount].m_ListPinConnected[iRelated].m_Parent;

                            if (m != null && m.m_ListOutput[iOutPinCount].m_ListPinConnected[0] != null)
                            {
                                CModuleBase m1 = m.m_ListOutput[iOutPinCount].m_ListPinConnected[0].m_Parent;
                                if (!(m1 is CMod_Heartbeat_Monitor))
                                {
                                    m_cOutputConsole.AddConsole(Application.Current.TryFindResource("HeartBeatSensorError") as string,
                                        CModuleBase.CCheckRes.EnumComplierRes.eError, item); 
                                }
                            }
                        }
                    }
                }

                if (item is CMod_Heartbeat_Monitor)
                {
                    if (item.m_ListInput[0].GetModuleConnected() != null)
                    {
                        // Mirror of the sensor rule: two hops upstream through input 0 must reach
                        // a heartbeat sensor. An unconnected monitor is not reported.
                        if (!(item.m_ListInput[0].GetModuleConnected().m_ListInput[0].GetModuleConnected() is CMod_HeartBeatSensor))
                        {
                            m_cOutputConsole.AddConsole(Application.Current.TryFindResource("HeartBeatSensorError") as string,
                                CModuleBase.CCheckRes.EnumComplierRes.eError, item);
                        }
                    }
                }

                if (item is CMod_ResetButton)
                {
                    for (int iOutPinCount = 0; iOutPinCount < item.m_ListOutput.Count; iOutPinCount++)
                    {
                        for (int iRelated = 0; iRelated < item.m_ListOutput[iOutPinCount].m_ListPinConnected.Count(); iRelated++)
                        {
                            CModuleBase m = item.m_ListOutput[iOutPinCount].m_ListPinConnected[iRelated].m_Parent;

                            if (m != null && m.m_ListOutput[iOutPinCount].m_ListPinConnected[0] != null)
                            {
                                CModuleBase m1 = m.m_ListOutput[iOutPinCount].m_ListPinConnected[0].m_Parent;
                                int m1Index=m.m_ListOutput[iOutPinCount].m_ListPinConnected[0].m_index;
                                // The second hop must be one of the three reset logic types and
                                // must land on that module's pin with index 1. For example, button
                                // → X → rising reset logic at index 0 is reported, while the same
                                // target at index 1 passes.
                                if ((!(m1 is CMod_ResetLogic_Automatic) && !(m1 is CMod_ResetLogic_Falling) && !(m1 is CMod_ResetLogic_Rising)) || m1Index != 1)
                                {
                                    m_cOutputConsole.AddConsole(Application.Current.TryFindResource("ResetNotConnect") as string,
                                        CModuleBase.CCheckRes.EnumComplierRes.eError, item);
                                }
                            }
                        }
                    }
                }

                //set MbFrequency_Comparison
                if (item is CMod_Frequency_Monitor)
                {
                    CMod_Frequency_Monitor frequencyMonitor = item as CMod_Frequency_Monitor;
                    // This is not a check but a setting step: each frequency monitor takes the
                    // product's comparison value during the scan.
                    frequencyMonitor.setFrequencyComparison(m_cProduct.m_MbFrequencyComparison);
                }
            }
        }

        /// <summary>
        /// Writes success through AddConsoleInfo and failure through AddConsoleErr. The timestamp
        /// uses the current culture's date format.
        /// </summary>
        private void m_AddConsoleInfo(bool isSuccess)
        {
            if (isSuccess)
            {
                m_cOutputConsole.AddConsoleInfo(DateTime.Now.ToString()+":"+Application.Current.TryFindResource("Compile")?.ToString()+" : Success");              
            }
            else
            {
                m_cOutputConsole.AddConsoleErr(DateTime.Now.ToString() + ":" + Application.Current.TryFindResource("Compile")?.ToString()+" : Failed");
            }
        }
    }
}

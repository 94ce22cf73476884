/*
 * Checks a module diagram before compiling and reports findings to an output console. SetParam
 * must supply the module collection, product and console before StartCheck runs. StartCheck clears
 * the console, collects each module's self-check results, and applies reset-button and safety-mat
 * wiring rules. It then counts the check as passed only if the console holds no errors, in which
 * case it also clears the collection's content-changed flag. Results are reported only as console
 * entries marked warning or error, each tied to a module where one is known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using SaftyRelay8901.Database;

using SaftyRelay8901.OutputConsole;
using SaftyRelay8901.Complier;
using SaftyRelay8901.Product;


namespace SaftyRelay8901.Complier
{
    public class CCheckBeforeComplie_8901 : FrameworkElement, ICheckBeforeComplie
    {
        private CModCollection  m_cModCollection;
        private CProductBase    m_cProduct;

        private COutputConsole  m_cOutputConsole;


        /// <summary>
        /// The largest number of safety-mat modules a diagram may contain; CheckIfSafetyMatExist
        /// reports an error above it.
        /// </summary>
        private const int   NUM_Of_SafetyMatSupported = 1;


        #region Interface

        public void SetParam(CModCollection cModuleCollection, CProductBase cProduct, COutputConsole cOutputConsole)
        {
            m_cModCollection    = cModuleCollection;
            m_cProduct          = cProduct;

            m_cOutputConsole    = cOutputConsole;
        }

        /// <summary>
        /// Each module fills its own result list, and every entry is passed to the console with its
        /// severity and the module it came from.
        /// </summary>
        private bool SelfCheck()
        {
            bool res = true;
            foreach (CModuleBase m in m_cModCollection.m_listModule)
            {
                List<CModuleBase.CCheckRes> cResArray = new List<CModuleBase.CCheckRes>();
                m.SelfCheck(ref cResArray);
                foreach (CModuleBase.CCheckRes cRes in cResArray)
                {
                    m_cOutputConsole.AddConsole(cRes.strConsole, cRes.res, m);
                }
            }

            return res;
        }


        /// <summary>
        /// Returns at the first module that is not an input or output port. The empty-project
        /// warning is therefore added only when the collection holds nothing but ports, or nothing
        /// at all.
        /// </summary>
        void CheckIfEmpty()
        {
            foreach (CModuleBase m in m_cModCollection.m_listModule)
            {
                if (m is CModuleInputPort || m is CModuleOutputPort)
                    continue;

                return;
            }

            m_cOutputConsole.AddConsole(Application.Current.TryFindResource("errEmptyProject") as string, CModuleBase.CCheckRes.EnumComplierRes.eWarning, null);
        }


        public bool StartCheck()
        {
            // Clearing first means the error check below sees only the findings from this run.
            m_cOutputConsole.ClearAllConsole();



            m_cOutputConsole.AddConsoleInfo(Application.Current.TryFindResource("runCModCheck") as string);
            SelfCheck();
            CheckIfSafetyMatExist();

            m_cOutputConsole.AddConsoleInfo(Application.Current.TryFindResource("runCompiler") as string);
            // Pass or fail depends only on the console contents, so errors added by SelfCheck or
            // by the safety-mat rules both cause failure.
            if (m_cOutputConsole.CheckIfNoErr())
            {
                m_AddConsoleInfo(true);
                // The flag is cleared only on success, so a failed check leaves the diagram marked
                // as changed.
                m_cModCollection.m_bFlagContentChanged = false;
                return true;
            }

            m_AddConsoleInfo(false);
            return false;
        }

        private void m_AddConsoleInfo(bool isSuccess)
        {
            if (isSuccess)
            {
                m_cOutputConsole.AddConsoleInfo(DateTime.Now.ToString() + ":" + Application.Current.TryFindResource("Compile") + " : Success");
            }
            else
            {
                m_cOutputConsole.AddConsoleErr(DateTime.Now.ToString() + ":" + Application.Current.TryFindResource("Compile") + " : Failed");
            }
        }


        /// <summary>
        /// Counts safety mats and remembers the last one found, checks how each reset button's
        /// outputs are wired, and then enforces the limit on safety mats. With exactly one mat, it
        /// also rejects any other kind of sensor.
        /// </summary>
        public void CheckIfSafetyMatExist()
        {
            bool bNeedWarningToUserNoSaftyMatUsed = false;

            //统计当前产品中，连接了几个Safety_Mat
            int numOfSafetyMat = 0;
            CModuleBase cModSft = null;
            foreach (CModuleBase m in m_cModCollection.m_listModule)
            {
                if (m is CMod_SafetyMat)
                {
                    numOfSafetyMat++;
                    cModSft = m;
                }
            }


            //检查Reset的输出引脚，其中1号引脚 ----是否 需要连接到Safety_Mat      *同时*       ----是否 连接到Safety_Mat       的1号引脚
            /*
             * 板卡的Reset是明确检查其所有引脚的情况的，而不是简单地判断是否没连接
             * 这样的话，如果Reset只连接了2-4号引脚，那板卡的Reset部分就会直接被跳过不执行。
             * ----但这种情况其实根本还不懂要不要WarningToUser，因为你只是在Reset的某个输出引脚连接了别的设备，其它输出引脚你怎么保证其它设备就完全可靠了你就有任务权利去删掉红绿灯等报警设备？
             * ----当然要告诉用户，这个报警通路已近不可用了
             */
            foreach (CModuleBase m in m_cModCollection.m_listModule)
            {
                if (m is CMod_ResetButton)
                {
                    // Walks every input pin connected to every output pin of the reset button.
                    for (int pinSelf = 0; pinSelf < m.m_ListOutput.Count(); pinSelf++)
                    {
                        int numOfPinConnected = m.m_ListOutput[pinSelf].m_ListPinConnected.Count();

                        for (int pinCon = 0; pinCon < numOfPinConnected; pinCon++)
                        {
                            CModuleBase.CSubInPin pInputConnected = m.m_ListOutput[pinSelf].m_ListPinConnected[pinCon];
                            CModuleBase cFBs;
                            if (pInputConnected == null || (cFBs = pInputConnected.m_Parent) == null)
                                continue;

                            // The follow-on hop uses output pin number pinSelf of the connected
                            // module and its first connection, so the reset button's pin number
                            // selects the pin on that module as well.
                            CModuleBase.CSubInPin pOutputConnected = cFBs.m_ListOutput[pinSelf].m_ListPinConnected[0];
                            if (pOutputConnected == null)
                                continue;

                            CModuleBase cSft = pOutputConnected.m_Parent;
                            int cIndex = cFBs.m_ListOutput[pinSelf].m_ListPinConnected[0].m_index;//使连接到FBs上的引脚编号


                            // A connection counts as correct only when it ends at an automatic,
                            // falling or rising reset-logic module, on the pin whose index is 1.
                            if ((cSft is CMod_ResetLogic_Automatic || cSft is CMod_ResetLogic_Falling || cSft is CMod_ResetLogic_Rising) && cIndex == 1/*判断是否连接FBs的1号输出端口*/)
                            {
                                continue;
                            }
                            else
                            {
                                // The same wiring problem is a warning when the diagram has no
                                // safety mat and an error when it has one. Only the error breaks
                                // out of this pin's loop, so at most one error is reported per
                                // reset output pin.
                                if (numOfSafetyMat == 0)
                                {
                                    m_cOutputConsole.AddConsole(Application.Current.TryFindResource("ResetNotConnect") as string, CModuleBase.CCheckRes.EnumComplierRes.eWarning, m);
                                }
                                else
                                {
                                    m_cOutputConsole.AddConsole(Application.Current.TryFindResource("ResetNotConnect") as string, CModuleBase.CCheckRes.EnumComplierRes.eError, m);
                                    break;
                                }
                            }
                        }
                    }
                }
            }


            // Having no mat ends the check here, and more than NUM_Of_SafetyMatSupported reports
            // one error against the last mat found; only exactly one mat goes on to the sensor
            // check.
            if (numOfSafetyMat == 0)
                return;
            else if (numOfSafetyMat > NUM_Of_SafetyMatSupported)
            {
                string strWarning = string.Format((Application.Current.TryFindResource("errMaxSaftyMatSupported1") as string) + NUM_Of_SafetyMatSupported + Application.Current.TryFindResource("errMaxSaftyMatSupported2"));
                m_cOutputConsole.AddConsole(strWarning, CModuleBase.CCheckRes.EnumComplierRes.eError, cModSft);
                return;
            }


            //从此处开始，表示numOfSafetyMat=1的情况
            //检查是否有其它感应器是不连接到Safety_Mat的
            //统计当前产品中，是否有连接到不是Sft的感应器
            foreach(CModuleBase m  in m_cModCollection.m_listModule)
            {
                // Safety mats, safety curtains and reset buttons may sit alongside the mat; any
                // other sensor type produces a single error.
                if(m is CModuleBase_Sensor && !(m is CMod_SafetyMat) && !(m is CMod_Safety_Curtain) && !(m is CMod_ResetButton))
                {
                    bNeedWarningToUserNoSaftyMatUsed = true;
                }
            }

            if (bNeedWarningToUserNoSaftyMatUsed)
            {
                m_cOutputConsole.AddConsole(Application.Current.TryFindResource("errSaftyMatNotConjunct") as string, CModuleBase.CCheckRes.EnumComplierRes.eError, cModSft);
            }
        }
        #endregion
    }
}

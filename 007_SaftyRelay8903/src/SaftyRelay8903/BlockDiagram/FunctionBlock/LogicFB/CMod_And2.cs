/*
 * Ten boolean function blocks for a block diagram: two- and three-input AND and OR, NOT, a
 * two-hand interlock, three reset latches and an on-delay timer. Each constructor sets the block's
 * names, icon resource key, type code and pin lists. ValueInit clears output 0 before a run,
 * UIInit builds the ports, and Function is called once per cycle with a millisecond time, reading
 * inputs by index and writing output 0. The two-hand, edge-reset and timer blocks keep edge,
 * state-machine or timer fields between calls; DoubleHandLogic and DelayON reset theirs in
 * ValueInit. The interlock and reset blocks override SelfCheck to look two modules upstream and
 * append warnings or errors to a shared list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// Two-input AND: output 0 is true only while both inputs read true.
    /// </summary>
    public class CMod_And2 : CModuleFunctionBlockControl
    {
        public CMod_And2()
        {
            this.m_TypeName = "And2";
            this.m_DisplayName = this.FindResource("Mod_DisplayName_And2") as String;
            // The icon key is built from the runtime class name, so renaming the class changes
            // which resource is looked up.
            this.m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as String;
            // The classes here use type codes 101 through 110, one per class, so a new block needs
            // a code not already taken.
            this.m_TypeCode = 101;
            this.m_TopTitlevalue = "And2";
            this.m_BottomTitlevalue = null;

            // The first list becomes the input pins and the second the output pins, in the index
            // order that Function reads through m_ListInput and m_ListOutput.
            PinInitData(new List<CPinInit>
            {
                new CPinInit
                {
                    // Every pin starts as a boolean false, so an unconnected input reads false
                    // until something drives it.
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
                new CPinInit
                {
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
            }, new List<CPinInit> {
                new CPinInit
                {
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                }
            });

        }

        /// <summary>
        /// Clears the output before a run; the gate holds no other state.
        /// </summary>
        override public void ValueInit()
        {
            this.m_ListOutput[0].m_Value.objValue = false;
        }

        /// <summary>
        /// 初始化块图控件显示，因为资源加载的问题不能在构造函数中初始化显示
        /// </summary>
        override public void UIInit()
        {
            PortInit();
        }

        /// <summary>
        /// Stateless: the output depends only on this cycle's inputs, and time_ms is ignored.
        /// </summary>
        override public void Function(int time_ms)
        {
            // Convert.ToBoolean returns false for a null object, so a pin whose value is null
            // counts as false.
            bool data1 = Convert.ToBoolean(this.m_ListInput[0].GetValue().objValue);
            bool data2 = Convert.ToBoolean(this.m_ListInput[1].GetValue().objValue);
            // Both operands were already read into locals, so the non-short-circuit & gives the
            // same result as &&.
            bool result = data1 & data2;
            this.m_ListOutput[0].m_Value.objValue = result;
        }
    }


    /// <summary>
    /// Three-input AND: output 0 is true only when all three inputs read true.
    /// </summary>
    public class CMod_And3 : CModuleFunctionBlockControl
    {
        public CMod_And3()
        {
            this.m_TypeName = "And3";
            this.m_DisplayName = this.FindResource("Mod_DisplayName_And3") as String;
            this.m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as String;
            this.m_TypeCode = 102;
            this.m_TopTitlevalue = "And3";
            this.m_BottomTitlevalue = null;

            PinInitData(new List<CPinInit>
            {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
            }, new List<CPinInit> {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                }
            });

        }

        /// <summary>
        /// The output is true only for true, true, true; any single false input makes it false.
        /// </summary>
        override public void Function(int time_ms)
        {
            bool data1 = Convert.ToBoolean(this.m_ListInput[0].GetValue().objValue);
            bool data2 = Convert.ToBoolean(this.m_ListInput[1].GetValue().objValue);
            bool data3 = Convert.ToBoolean(this.m_ListInput[2].GetValue().objValue);
            bool result = data1 & data2 & data3;
            this.m_ListOutput[0].m_Value.objValue = result;
        }

        override public void ValueInit()
        {
            this.m_ListOutput[0].m_Value.objValue = false;
        }

        override public void UIInit()
        {
            PortInit();
        }

    }

    /// <summary>
    /// Two-input OR: output 0 is true while at least one input reads true.
    /// </summary>
    public class CMod_Or2 : CModuleFunctionBlockControl
    {
        public CMod_Or2()
        {
            m_TypeName = "Or2";
            this.m_DisplayName = this.FindResource("Mod_DisplayName_Or2") as String;
            this.m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as String;
            this.m_TypeCode = 103;
            this.m_TopTitlevalue = "Or2";
            this.m_BottomTitlevalue = null;

            PinInitData(new List<CPinInit>
            {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
            }, new List<CPinInit> {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                }
            });

        }

        /// <summary>
        /// Stateless, like the AND blocks: the result is recomputed from both inputs every cycle.
        /// </summary>
        override public void Function(int time_ms)
        {
            bool data1 = Convert.ToBoolean(this.m_ListInput[0].GetValue().objValue);
            bool data2 = Convert.ToBoolean(this.m_ListInput[1].GetValue().objValue);
            bool result = data1 | data2;
            this.m_ListOutput[0].m_Value.objValue = result;
        }

        override public void ValueInit()
        {
            this.m_ListOutput[0].m_Value.objValue = false;
        }

        override public void UIInit()
        {
            PortInit();
        }

    }


    /// <summary>
    /// Three-input OR: output 0 is true while any of the three inputs reads true.
    /// </summary>
    public class CMod_Or3 : CModuleFunctionBlockControl
    {
        public CMod_Or3()
        {
            m_TypeName = "Or3";
            this.m_DisplayName = this.FindResource("Mod_DisplayName_Or3") as String;
            this.m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as String;
            this.m_TypeCode = 104;
            this.m_TopTitlevalue = "Or3";
            this.m_BottomTitlevalue = null;

            PinInitData(new List<CPinInit>
            {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
            }, new List<CPinInit> {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                }
            });

        }

        /// <summary>
        /// The output is false only when all three inputs are false.
        /// </summary>
        override public void Function(int time_ms)
        {
            bool data1 = Convert.ToBoolean(this.m_ListInput[0].GetValue().objValue);
            bool data2 = Convert.ToBoolean(this.m_ListInput[1].GetValue().objValue);
            bool data3 = Convert.ToBoolean(this.m_ListInput[2].GetValue().objValue);
            bool result = data1 | data2 | data3;
            this.m_ListOutput[0].m_Value.objValue = result;
        }

        override public void ValueInit()
        {
            this.m_ListOutput[0].m_Value.objValue = false;
        }

        override public void UIInit()
        {
            PortInit();
        }

    }

    /// <summary>
    /// Inverter with one input and one output.
    /// </summary>
    public class CMod_Not : CModuleFunctionBlockControl
    {
        public CMod_Not()
        {
            m_TypeName = "Not";
            this.m_DisplayName = this.FindResource("Mod_DisplayName_Not") as String;
            this.m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as String;
            this.m_TypeCode = 105;
            this.m_TopTitlevalue = "Not";
            this.m_BottomTitlevalue = null;

            PinInitData(new List<CPinInit>
            {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
            }, new List<CPinInit> {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                }
            });
        }

        /// <summary>
        /// The output is the inverse of input 0, so an unconnected input that reads false drives
        /// the output true.
        /// </summary>
        override public void Function(int time_ms)
        {
            bool data1 = !Convert.ToBoolean(this.m_ListInput[0].GetValue().objValue);

            this.m_ListOutput[0].m_Value.objValue = data1;
        }

        /// <summary>
        /// Sets the output to false even though a false input gives true; the correct value appears
        /// after the first Function call.
        /// </summary>
        override public void ValueInit()
        {
            this.m_ListOutput[0].m_Value.objValue = false;
        }

        override public void UIInit()
        {
            PortInit();
        }

    }


    /// <summary>
    /// Two-hand interlock: output 0 goes true only when both inputs are pressed after both were
    /// released, the second press comes within 400 ms of the first, and both stay held.
    /// </summary>
    public class CMod_DoubleHandLogic : CModuleFunctionBlockControl
    {
        /// <summary>
        /// eRisingEdge_ing is entered on a press and kept until the matching release, so it means
        /// the button is held and was pressed after startup. eStandingBy holds only until the first
        /// edge.
        /// </summary>
        enum FSM_Button
        {
            eRisingEdge_ing,
            eFallingEdge_ing,
            eStandingBy
        };

        /// <summary>
        /// Stages of one two-hand cycle: waiting for both hands off, ready, one hand down, both
        /// down and operating.
        /// </summary>
        enum FSM_Doublehand
        {
            eIdle,
            eReady,
            e1Down,
            e2Down,
            eOperate,
        };

        /// <summary>
        /// The main state; it is the enum's first member, eIdle, until ValueInit sets it
        /// explicitly.
        /// </summary>
        FSM_Doublehand fsm;
        FSM_Button fsm1;
        FSM_Button fsm2;
        /// <summary>
        /// Inputs from the previous cycle, compared with the current ones to detect presses and
        /// releases.
        /// </summary>
        bool bLastXIn1;
        bool bLastXIn2;
        /// <summary>
        /// Time in milliseconds at which the current 400 ms pairing window was opened.
        /// </summary>
        int timeCountStart;

        public CMod_DoubleHandLogic()
        {
            this.m_TypeName = "DoubleHandLogic";
            this.m_DisplayName = this.FindResource("Mod_DisplayName_DoubleHandLogic") as String;
            this.m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as String;
            this.m_TypeCode = 106;
            // Unlike the plain gates, this block shows a text on both the top and bottom titles.
            this.m_TopTitlevalue = "Two Hand";
            this.m_BottomTitlevalue = "TYPE IIIC";

            PinInitData(new List<CPinInit>
            {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
            }, new List<CPinInit> {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                }
            });

        }

        /// <summary>
        /// Puts the state machine at the start of a cycle; call it before the first Function of a
        /// run.
        /// </summary>
        override public void ValueInit()
        {
            this.m_ListOutput[0].m_Value.objValue = false;
            // Treating both inputs as previously pressed means a button already held at startup
            // gives no press edge. It must be released and pressed again before it can count.
            bLastXIn1 = true;
            bLastXIn2 = true;
            timeCountStart = 0;
            this.fsm1 = FSM_Button.eStandingBy;
            this.fsm2 = FSM_Button.eStandingBy;
            this.fsm = FSM_Doublehand.eIdle;
        }

        override public void UIInit()
        {
            PortInit();
        }

        /*双手流程
 * 
 */
        override public void Function(int time_ms)
        {
            // Updates the two button states from edges first, then runs the main state machine,
            // then stores the inputs for the next cycle's edge check.
            bool xin1 = Convert.ToBoolean(this.m_ListInput[0].GetValue().objValue);
            bool xin2 = Convert.ToBoolean(this.m_ListInput[1].GetValue().objValue);
            bool bTouchDown = false;
            // When an input has not changed, fsm1 keeps its previous value, so a held button stays
            // eRisingEdge_ing across cycles.
            if (xin1 && !bLastXIn1)
            {
                fsm1 = FSM_Button.eRisingEdge_ing;
            }
            else if (!xin1 && bLastXIn1)
            {
                fsm1 = FSM_Button.eFallingEdge_ing;
            }

            if (xin2 && !bLastXIn2)
            {
                fsm2 = FSM_Button.eRisingEdge_ing;
            }
            else if (!xin2 && bLastXIn2)
            {
                fsm2 = FSM_Button.eFallingEdge_ing;
            }

            // Each continue moves to a later stage, and every stage reached that way breaks. For
            // example, eOperate goes to eIdle; eIdle goes to eReady only if both inputs are off;
            // eReady then breaks because neither button is held. The loop therefore ends within a
            // few passes.
            while (true)
            {
                // A new cycle can start only when both inputs are off. While any hand stays down,
                // the block stays idle and the output stays false.
                if (fsm == FSM_Doublehand.eIdle)
                {
                    if (!xin1 && !xin2)
                    {
                        timeCountStart = time_ms;
                        fsm = FSM_Doublehand.eReady;
                        bTouchDown = false;
                        continue;
                    }
                    break;
                }

                // eReady is entered with both hands off. A press moves on in this same call, and
                // pressing both in the same cycle reaches eOperate and gives true at once.
                if (fsm == FSM_Doublehand.eReady)
                {
                    // The window start is refreshed on every ready pass, so the 400 ms count
                    // begins at the cycle of the first press.
                    timeCountStart = time_ms;
                    if (fsm1 == FSM_Button.eRisingEdge_ing && fsm2 == FSM_Button.eRisingEdge_ing)
                    {
                        fsm = FSM_Doublehand.eOperate;
                    }
                    else if (fsm1 == FSM_Button.eRisingEdge_ing)
                    {
                        fsm = FSM_Doublehand.e1Down;
                    }
                    else if (fsm2 == FSM_Button.eRisingEdge_ing)
                    {
                        fsm = FSM_Doublehand.e2Down;
                    }
                    else
                    {
                        // Nothing pressed yet, so stay in eReady.
                        fsm = FSM_Doublehand.eReady;
                        break;
                    }
                    bTouchDown = false;
                    continue;
                }

                // Input 1 is down and input 2 is awaited. The stage always breaks, so a result is
                // decided on a later cycle.
                if (fsm == FSM_Doublehand.e1Down)
                {
                    if (fsm1 == FSM_Button.eRisingEdge_ing)
                    {
                        // Example: input 1 is pressed at 1000 ms. Input 2 pressed at 1200 gives
                        // eOperate, and the output turns true on the next cycle if both are still
                        // held. If input 2 is still up at 1400, the block returns to idle and both
                        // hands must be lifted.
                        if (time_ms - timeCountStart >= 400)
                        {
                            timeCountStart = time_ms;
                            fsm = FSM_Doublehand.eIdle;
                            break;
                        }
                        else if (fsm2 == FSM_Button.eRisingEdge_ing)
                        {
                            // Both held: move to eOperate. The output stays false for this cycle
                            // because the state breaks below.
                            fsm = FSM_Doublehand.eOperate;
                            timeCountStart = time_ms;
                        }
                    }
                    bTouchDown = false;
                    break;
                }

                // Mirror of e1Down with the roles of the inputs swapped, timed from the cycle
                // input 2 was pressed.
                if (fsm == FSM_Doublehand.e2Down)
                {
                    if (fsm2 == FSM_Button.eRisingEdge_ing)
                    {
                        if (time_ms - timeCountStart >= 400)
                        {
                            timeCountStart = time_ms;
                            fsm = FSM_Doublehand.eIdle;
                        }
                        else if (fsm1 == FSM_Button.eRisingEdge_ing)
                        {
                            fsm = FSM_Doublehand.eOperate;
                        }
                    }
                    bTouchDown = false;
                    break;
                }

                // The output is true only while both buttons stay held.
                if (fsm == FSM_Doublehand.eOperate)
                {
                    // Releasing either hand drops to eIdle in this same call. A new cycle then
                    // waits until both hands are off.
                    if (fsm1 != FSM_Button.eRisingEdge_ing || fsm2 != FSM_Button.eRisingEdge_ing)
                    {
                        fsm = FSM_Doublehand.eIdle;
                        bTouchDown = false;
                        continue;
                    }
                    else
                    {
                        bTouchDown = true;
                    }
                    break;
                }

            }
            // These are stored after the state machine so that the next call can see this cycle's
            // presses and releases as edges.
            bLastXIn1 = xin1;
            bLastXIn2 = xin2;

            this.m_ListOutput[0].m_Value.objValue = bTouchDown;
        }

        /// <summary>
        /// Extends the base check by looking at what feeds the modules wired to the two inputs. A
        /// shared source gives a warning, a non-sensor source gives an error, and a sensor of
        /// another type gives a warning.
        /// </summary>
        override public void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
            CModuleBase mod1 = this.m_ListInput[0].GetModuleConnected();
            CModuleBase mod2 = this.m_ListInput[1].GetModuleConnected();
            // With no input wired, there is nothing to check beyond the base.
            if (mod1 == null && mod2 == null)
            {
                return;
            }
            else if (mod1 != null && mod2 != null)
            {
                // Two hops upstream: the module feeding input 0 of whatever drives each of this
                // block's inputs.
                CModuleBase mod12 = mod1.m_ListInput[0].GetModuleConnected();
                CModuleBase mod22 = mod2.m_ListInput[0].GetModuleConnected();
                if (mod12 == null  || mod22 == null)
                {
                    return;
                }
                // Both channels trace back to the same module, so the two hands are not
                // independent.
                if (mod12 == mod22)
                {
                    CCheckRes checkRes = new CCheckRes();
                    checkRes.res = CCheckRes.EnumComplierRes.eWarning;
                    checkRes.strConsole = string.Format(this.FindResource("DoubleHandConnectWrong") as string);
                    listCheckRes.Add(checkRes);
                }
            }

            // Per-channel checks. A channel whose upstream source is unconnected ends the whole
            // check, so channel 2 is skipped in that case.
            if (mod1 != null)
            {
                CModuleBase mod12 = mod1.m_ListInput[0].GetModuleConnected();
                if (mod12 == null)
                {
                    return;
                }
                // A source that is not a sensor gives an error and stops the check, so channel 2
                // is not examined.
                if (!(mod12 is CModuleBase_Sensor))
                {
                    CCheckRes checkRes = new CCheckRes();
                    checkRes.res = CCheckRes.EnumComplierRes.eError;
                    checkRes.strConsole = string.Format(this.FindResource("DoubleHandXin1NotConnectToSensor") as string);
                    listCheckRes.Add(checkRes);
                    return;
                }
                else if(!(mod12 is CMod_DoubleHand))
                {
                    // The source is a sensor but not the two-hand sensor type, so the wiring is
                    // allowed with a warning.
                    CCheckRes checkRes = new CCheckRes();
                    checkRes.res = CCheckRes.EnumComplierRes.eWarning;
                    checkRes.strConsole = string.Format(this.FindResource("DoubleHandXin1NotConnect") as string);
                    listCheckRes.Add(checkRes);
                }
            }
            // Same checks for input 2, with their own message keys.
            if (mod2 != null)
            {
                CModuleBase mod22 = mod2.m_ListInput[0].GetModuleConnected();
                if (mod22 == null)
                {
                    return;
                }
                if (!(mod22 is CModuleBase_Sensor))
                {
                    CCheckRes checkRes = new CCheckRes();
                    checkRes.res = CCheckRes.EnumComplierRes.eError;
                    checkRes.strConsole = string.Format(this.FindResource("DoubleHandXin2NotConnectToSensor") as string);
                    listCheckRes.Add(checkRes);
                    return;
                }
                else if (!(mod22 is CMod_DoubleHand))
                {
                    CCheckRes checkRes = new CCheckRes();
                    checkRes.res = CCheckRes.EnumComplierRes.eWarning;
                    checkRes.strConsole = string.Format(this.FindResource("DoubleHandXin2NotConnect") as string);
                    listCheckRes.Add(checkRes);
                }
            }
        }
    }

    /// <summary>
    /// Reset latch: input 0 enables it, and the output latches true on a false-to-true change of
    /// input 1 while input 0 is true.
    /// </summary>
    public class CMod_ResetLogic_Rising : CModuleFunctionBlockControl
    {
        /// <summary>
        /// Input 1 from the previous cycle. As a field it starts false, so on the first call an
        /// input 1 that is already true counts as a press.
        /// </summary>
        bool bLastXStart;

        public CMod_ResetLogic_Rising()
        {
            this.m_TypeName = "ResetLogic_Rising";
            this.m_DisplayName = this.FindResource("Mod_DisplayName_ResetLogic_Rising") as String;
            this.m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as String;
            this.m_TypeCode = 107;
            this.m_TopTitlevalue = "Rising Edge";
            this.m_BottomTitlevalue = "Reset";

            PinInitData(new List<CPinInit>
            {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
            }, new List<CPinInit> {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                }
            });

        }

        override public void ValueInit()
        {
            this.m_ListOutput[0].m_Value.objValue = false;
        }

        override public void UIInit()
        {
            PortInit();
        }

        /// <summary>
        /// The output is written only when it changes. Otherwise the pin keeps its last value,
        /// which makes the block a latch.
        /// </summary>
        override public void Function(int time_ms)
        {
            bool data1 = Convert.ToBoolean(this.m_ListInput[0].GetValue().objValue);
            bool data2 = Convert.ToBoolean(this.m_ListInput[1].GetValue().objValue);
            bool result = false;
            // Input 0 false clears the latch at once, whatever input 1 does.
            if (!data1)
            {
                result = false;
                this.m_ListOutput[0].m_Value.objValue = result;
            }
            else if (!bLastXStart)
            {
                // Example: with input 0 true, input 1 going false then true sets the output true.
                // It stays true after input 1 is released, until input 0 goes false.
                if(data2)
                {
                    result = true;
                    this.m_ListOutput[0].m_Value.objValue = result;
                }
            }
            // Updated on every cycle, including while input 0 is false. A press made while
            // disabled is used up, so input 1 must be released and pressed again after input 0
            // returns.
            bLastXStart = data2;
        }

        /// <summary>
        /// Checks only the start input, input 1. The module feeding that input's driver should be a
        /// sensor, preferably the reset-button type; both findings use the same message key.
        /// </summary>
        override public void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
            // Input 0 is not checked here.
            CModuleBase mod1 = this.m_ListInput[1].GetModuleConnected();
            if (mod1 == null)
            {
                return;
            }
            else 
            {
                CModuleBase mod12 = mod1.m_ListInput[0].GetModuleConnected();
                if (mod12 == null)
                {
                    return;
                }
                // A non-sensor source is an error; a sensor of another type is only a warning.
                if (!(mod12 is CModuleBase_Sensor))
                {
                    CCheckRes checkRes = new CCheckRes();
                    checkRes.res = CCheckRes.EnumComplierRes.eError;
                    checkRes.strConsole = string.Format(this.FindResource("ResetXStartNotConnect") as string);
                    listCheckRes.Add(checkRes);
                }
                else if(!(mod12 is CMod_ResetButton))
                {
                    CCheckRes checkRes = new CCheckRes();
                    checkRes.res = CCheckRes.EnumComplierRes.eWarning;
                    checkRes.strConsole = string.Format(this.FindResource("ResetXStartNotConnect") as string);
                    listCheckRes.Add(checkRes);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Same latch as the rising version, but it sets on input 1 going from true to false while
    /// input 0 is true.
    /// </summary>
    public class CMod_ResetLogic_Falling : CModuleFunctionBlockControl
    {
        bool bLastXStart;

        public CMod_ResetLogic_Falling()
        {
            this.m_TypeName = "ResetLogic_Falling";
            this.m_DisplayName = this.FindResource("Mod_DisplayName_ResetLogic_Falling") as String;
            this.m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as String;
            this.m_TypeCode = 108;
            this.m_TopTitlevalue = "Falling Edge";
            this.m_BottomTitlevalue = "Reset";

            PinInitData(new List<CPinInit>
            {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
            }, new List<CPinInit> {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                }
            });

        }

        /// <summary>
        /// The output is true after a release of input 1 while enabled, and false as soon as input
        /// 0 drops. Otherwise it keeps its last value.
        /// </summary>
        override public void Function(int time_ms)
        {
            bool data1 = Convert.ToBoolean(this.m_ListInput[0].GetValue().objValue);
            bool data2 = Convert.ToBoolean(this.m_ListInput[1].GetValue().objValue);
            bool result = false;
            if (!data1)
            {
                result = false;
                this.m_ListOutput[0].m_Value.objValue = result;
            }
            else if (bLastXStart && !data2)
            {
                {
                    // Example: with input 0 true, input 1 true on one cycle and false on the next
                    // sets the output true. It stays set until input 0 goes false.
                    result = true;
                    this.m_ListOutput[0].m_Value.objValue = result;
                }
            }
            // As in the rising version, edges seen while input 0 is false are used up.
            bLastXStart = data2;
        }

        /// <summary>
        /// Same upstream wiring check as the rising-edge reset, applied to input 1.
        /// </summary>
        override public void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
            CModuleBase mod1 = this.m_ListInput[1].GetModuleConnected();
            if (mod1 == null)
            {
                return;
            }
            else
            {
                CModuleBase mod12 = mod1.m_ListInput[0].GetModuleConnected();
                if (mod12 == null)
                {
                    return;
                }
                if (!(mod12 is CModuleBase_Sensor))
                {
                    CCheckRes checkRes = new CCheckRes();
                    checkRes.res = CCheckRes.EnumComplierRes.eError;
                    checkRes.strConsole = string.Format(this.FindResource("ResetXStartNotConnect") as string);
                    listCheckRes.Add(checkRes);
                }
                else if (!(mod12 is CMod_ResetButton))
                {
                    CCheckRes checkRes = new CCheckRes();
                    checkRes.res = CCheckRes.EnumComplierRes.eWarning;
                    checkRes.strConsole = string.Format(this.FindResource("ResetXStartNotConnect") as string);
                    listCheckRes.Add(checkRes);
                    return;
                }
            }
        }

        override public void ValueInit()
        {
            this.m_ListOutput[0].m_Value.objValue = false;
        }

        override public void UIInit()
        {
            PortInit();
        }
    }

    /// <summary>
    /// Level-triggered reset: with input 0 true, input 1 true sets the output, which stays true
    /// after input 1 drops, until input 0 goes false.
    /// </summary>
    public class CMod_ResetLogic_Automatic : CModuleFunctionBlockControl
    {
        public CMod_ResetLogic_Automatic()
        {
            this.m_TypeName = "ResetLogic_Automatic";
            this.m_DisplayName = this.FindResource("Mod_DisplayName_ResetLogic_Automatic") as String;
            this.m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as String;
            this.m_TypeCode = 109;
            this.m_TopTitlevalue = "Automatic";
            this.m_BottomTitlevalue = "Reset";

            PinInitData(new List<CPinInit>
            {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                },
            }, new List<CPinInit> {
                new CPinInit
                {
                    title = "",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                }
            });

        }

        /// <summary>
        /// Stores no edge history, so input 1 held high sets the output again on the cycle input 0
        /// becomes true.
        /// </summary>
        override public void Function(int time_ms)
        {
            bool data1 = Convert.ToBoolean(this.m_ListInput[0].GetValue().objValue);
            bool data2 = Convert.ToBoolean(this.m_ListInput[1].GetValue().objValue);
            bool result = false;
            if (!data1)
            {
                result = false;
                this.m_ListOutput[0].m_Value.objValue = result;
                return;
            }
            else 
            {
                // With input 0 true and input 1 false, the output is left unchanged, which keeps
                // an earlier set.
                if (data2)
                {
                    result = true;
                    this.m_ListOutput[0].m_Value.objValue = result;
                    return;
                }
            }
        }

        /// <summary>
        /// Same upstream wiring check as the edge-triggered resets, applied to input 1.
        /// </summary>
        override public void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
            CModuleBase mod1 = this.m_ListInput[1].GetModuleConnected();
            if (mod1 == null)
            {
                return;
            }
            else
            {
                CModuleBase mod12 = mod1.m_ListInput[0].GetModuleConnected();
                if (mod12 == null)
                {
                    return;
                }
                if (!(mod12 is CModuleBase_Sensor))
                {
                    CCheckRes checkRes = new CCheckRes();
                    checkRes.res = CCheckRes.EnumComplierRes.eError;
                    checkRes.strConsole = string.Format(this.FindResource("ResetXStartNotConnect") as string);
                    listCheckRes.Add(checkRes);
                }
                else if (!(mod12 is CMod_ResetButton))
                {
                    CCheckRes checkRes = new CCheckRes();
                    checkRes.res = CCheckRes.EnumComplierRes.eWarning;
                    checkRes.strConsole = string.Format(this.FindResource("ResetXStartNotConnect") as string);
                    listCheckRes.Add(checkRes);
                    return;
                }
            }
        }

        override public void ValueInit()
        {
            this.m_ListOutput[0].m_Value.objValue = false;
        }

        override public void UIInit()
        {
            PortInit();
        }
    }


    /// <summary>
    /// On-delay timer: the output turns true once input 0 has stayed true for the configured time,
    /// and false at once when it drops.
    /// </summary>
    public class CMod_DelayON : CModuleFunctionBlockControl
    {
        /// <summary>
        /// Set on a press and cleared on a release; the output can only turn true while it is set.
        /// </summary>
        bool bRisingEdge;
        bool bLastInput0;
        int timeCountStart;//上一个计时是计时的起点

        public CMod_DelayON()
        {
            this.m_TypeName = "DelayON";
            this.m_DisplayName = this.FindResource("Mod_DisplayName_DelayON") as String;
            this.m_IcoName = this.FindResource("IcoplayName_" + this.GetType().Name) as String;
            this.m_TypeCode = 110;
            this.m_TopTitlevalue = "DelayON";
            this.m_BottomTitlevalue = null;
            // One parameter in seconds, 0.1 to 65.5, default 4.0. Its text value is read back
            // through m_Param in Function.
            ParameterInitData(new List<Parameter>
            {
                new Parameter
                {
                    // The label comes from application-level resources, unlike the names above,
                    // which are looked up on the control.
                    explain = (Application.Current.FindResource("FBParam_Time") as string),
                    Unit = "s",
                    initValue = "4.0",
                    LowerLimit = "0.1",
                    UpperLimit = "65.5",
                    FuncCheckIfLegal = CheckDalayValue,
                },
            });
            PinInitData(new List<CPinInit>
            {
                new CPinInit
                {
                    title = "In",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                }
            }, new List<CPinInit> {
                new CPinInit  //普通引脚
                {
                    title = "out",
                    cValue = new CValue(){objValue = false, type = CValue.eValueType.eBoolean},
                }
            });

        }

        /// <summary>
        /// Validates a typed delay. It returns true and writes a one-decimal form into strTrim only
        /// when the text is plain digits, optionally with a decimal point, and lies within the
        /// parameter's limits.
        /// </summary>
        public bool CheckDalayValue(string strNewText, Parameter parameter, ref string strTrim)
        {
            try
            {
                // Accepts forms such as "12", "3." and "4.56". It rejects a leading point, a sign,
                // an exponent and an empty string.
                if (!System.Text.RegularExpressions.Regex.IsMatch(strNewText, "^([0-9]{1,}[.][0-9]*)$")
                    && !System.Text.RegularExpressions.Regex.IsMatch(strNewText, @"^[0-9]{1,}$"))
                {
                    return false;
                }
                // Any conversion error lands in the catch below and gives false, leaving strTrim
                // unchanged.
                float v = Convert.ToSingle(strNewText);
                if(v < Convert.ToSingle(parameter.LowerLimit) || v > Convert.ToSingle(parameter.UpperLimit))
                {
                    return false;
                }
                // Example: "12" becomes "12.0" and "4.56" becomes "4.6".
                strTrim = v.ToString("0.0");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses time_ms differences to measure how long input 0 has been true; the delay is read
        /// from the parameter on every cycle.
        /// </summary>
        override public void Function(int time_ms)
        {
            bool data = false;
            bool input0 = Convert.ToBoolean(this.m_ListInput[0].GetValue().objValue);
            // Seconds become milliseconds, so the default 4.0 gives 4000.
            int delayTime = Convert.ToInt32(Convert.ToDouble((this.m_Param as CModuleFunctionBlockControl.CParam_FB).m_ParameterValueLsit[0]) * 1000);
            // Press: the timer starts at this cycle's time. The output stays false unless the
            // delay is zero.
            if (bLastInput0 == false && input0 != false)
            {
                bRisingEdge = true;
                timeCountStart = time_ms;
                if (delayTime == 0)
                {
                    data = true;
                }
                else
                {
                    data = false;
                }
            }
            else if (bLastInput0 == true && !input0)
            {
                // Release: the timer stops and the output drops at once, with no off-delay.
                bRisingEdge = false;
                timeCountStart = time_ms;
                data = false;
            }
            else if (input0)
            {
                // Held: the output is true once the elapsed time reaches the delay.
                if (bRisingEdge)
                {
                    if ((time_ms - timeCountStart) >= delayTime)
                    {
                        data = true;
                        // Pins the start so that the elapsed time stays exactly at the delay.
                        // Example: with the start at 1000 and a delay of 4000, at 6000 the start
                        // moves to 2000 and the difference stays 4000 instead of growing.
                        timeCountStart = time_ms - delayTime;
                    }
                    else
                    {
                        data = false;
                    }
                }
                else
                {
                    data = false;
                }
            }
            else
            {
                data = false;
            }
            bLastInput0 = input0;
            this.m_ListOutput[0].m_Value.objValue = data;
        }

        /// <summary>
        /// Clears the output and the timer state. Because the last input becomes false, an input
        /// already true on the next call counts as a press and starts timing.
        /// </summary>
        override public void ValueInit()
        {
            this.m_ListOutput[0].m_Value.objValue = false;
            bRisingEdge = false;
            bLastInput0 = false;
            timeCountStart = 0;
        }

        /// <summary>
        /// Display setup is done here rather than in the constructor, as in the other blocks.
        /// </summary>
        override public void UIInit()
        {
            PortInit();
        }
    }

}

/*
 * Defines function blocks: plain gates that compute one boolean output from their inputs on each
 * Function call, and stateful blocks (two-hand, reset, on delay, off delay) that keep edge and
 * timer state between calls. Each block is set up in its constructor through GateInit or DelayInit
 * with a type name and type code. ValueInit, where overridden, resets the state. Function(time_ms)
 * receives a time in milliseconds that the timers measure intervals against. The two-hand and
 * reset blocks add SelfCheck rules on which sensors feed their inputs.
 */
using System;
using System.Collections.Generic;

namespace SaftyRelay8901.Database
{
    public class CMod_And2 : CModuleFunctionBlockControl
    {
        public CMod_And2()
        {
            // GateInit names the block, looks up its display name and icon, and sets the type code
            // (101 here). It also gives the block two boolean inputs and one boolean output; the
            // other gates differ only in these arguments and their Function.
            GateInit("And2", 101, 2);
        }

        public override void Function(int time_ms)
        {
            m_ListOutput[0].m_Value.objValue = Input(0) & Input(1);
        }
    }

    public class CMod_And3 : CModuleFunctionBlockControl
    {
        public CMod_And3()
        {
            GateInit("And3", 102, 3);
        }

        public override void Function(int time_ms)
        {
            m_ListOutput[0].m_Value.objValue = Input(0) & Input(1) & Input(2);
        }
    }

    public class CMod_Or2 : CModuleFunctionBlockControl
    {
        public CMod_Or2()
        {
            GateInit("Or2", 103, 2);
        }

        public override void Function(int time_ms)
        {
            m_ListOutput[0].m_Value.objValue = Input(0) | Input(1);
        }
    }

    public class CMod_Or3 : CModuleFunctionBlockControl
    {
        public CMod_Or3()
        {
            GateInit("Or3", 104, 3);
        }

        public override void Function(int time_ms)
        {
            m_ListOutput[0].m_Value.objValue = Input(0) | Input(1) | Input(2);
        }
    }

    public class CMod_Not : CModuleFunctionBlockControl
    {
        public CMod_Not()
        {
            GateInit("Not", 105, 1);
        }

        public override void Function(int time_ms)
        {
            m_ListOutput[0].m_Value.objValue = !Input(0);
        }
    }

    public class CMod_Xnor2 : CModuleFunctionBlockControl
    {
        public CMod_Xnor2()
        {
            GateInit("Xnor2", 112, 2);
        }

        public override void Function(int time_ms)
        {
            // == on two booleans is true when they match, which is XNOR.
            m_ListOutput[0].m_Value.objValue = Input(0) == Input(1);
        }
    }

    public class CMod_Xor2 : CModuleFunctionBlockControl
    {
        public CMod_Xor2()
        {
            GateInit("Xor2", 113, 2);
        }

        public override void Function(int time_ms)
        {
            // != on two booleans is true when they differ, which is XOR.
            m_ListOutput[0].m_Value.objValue = Input(0) != Input(1);
        }
    }

    /// <summary>
    /// Two-hand logic (type IIIC): on only when both inputs rise within 400 ms and stay on
    /// </summary>
    public class CMod_DoubleHandLogic : CModuleFunctionBlockControl
    {
        /// <summary>
        /// Edge state of one button: a rising or falling edge stays latched until the opposite
        /// edge.
        /// </summary>
        private enum FSM_Button
        {
            eRisingEdge_ing,
            eFallingEdge_ing,
            eStandingBy
        }

        private enum FSM_Doublehand
        {
            eIdle,
            eReady,
            e1Down,
            e2Down,
            eOperate
        }

        /// <summary>
        /// eIdle waits for both buttons released, eReady for a first press, e1Down or e2Down for
        /// the other press within 400 ms, and eOperate holds while both stay pressed.
        /// </summary>
        private FSM_Doublehand fsm;
        private FSM_Button fsm1;
        private FSM_Button fsm2;
        private bool bLastXIn1;
        private bool bLastXIn2;
        private int timeCountStart;

        public CMod_DoubleHandLogic()
        {
            GateInit("DoubleHandLogic", 106, 2);
            // Set after GateInit, which overwrites both titles.
            m_TopTitlevalue = "Two Hand";
            m_BottomTitlevalue = "TYPE IIIC";
        }

        public override void ValueInit()
        {
            m_ListOutput[0].m_Value.objValue = false;
            // Starting the last levels at true means a button already held at the start gives no
            // rising edge, so it cannot count as a press.
            bLastXIn1 = true;
            bLastXIn2 = true;
            timeCountStart = 0;
            fsm1 = FSM_Button.eStandingBy;
            fsm2 = FSM_Button.eStandingBy;
            fsm = FSM_Doublehand.eIdle;
        }

        private static FSM_Button Edge(FSM_Button fsmButton, bool xin, bool bLast)
        {
            if (xin && !bLast)
                return FSM_Button.eRisingEdge_ing;
            if (!xin && bLast)
                return FSM_Button.eFallingEdge_ing;
            return fsmButton;
        }

        public override void Function(int time_ms)
        {
            bool xin1 = Input(0);
            bool xin2 = Input(1);
            bool bTouchDown = false;
            fsm1 = Edge(fsm1, xin1, bLastXIn1);
            fsm2 = Edge(fsm2, xin2, bLastXIn2);
            // One call can pass through several states: continue evaluates the new state in the
            // same call, and break ends the call.
            while (true)
            {
                if (fsm == FSM_Doublehand.eIdle)
                {
                    if (!xin1 && !xin2)
                    {
                        timeCountStart = time_ms;
                        fsm = FSM_Doublehand.eReady;
                        continue;
                    }
                    break;
                }
                if (fsm == FSM_Doublehand.eReady)
                {
                    // Reset on every call in eReady, so the 400 ms window starts at the call where
                    // the first press is seen.
                    timeCountStart = time_ms;
                    if (fsm1 == FSM_Button.eRisingEdge_ing && fsm2 == FSM_Button.eRisingEdge_ing)
                        fsm = FSM_Doublehand.eOperate;
                    else if (fsm1 == FSM_Button.eRisingEdge_ing)
                        fsm = FSM_Doublehand.e1Down;
                    else if (fsm2 == FSM_Button.eRisingEdge_ing)
                        fsm = FSM_Doublehand.e2Down;
                    else
                        break;
                    continue;
                }
                if (fsm == FSM_Doublehand.e1Down || fsm == FSM_Doublehand.e2Down)
                {
                    FSM_Button fsmFirst = fsm == FSM_Doublehand.e1Down ? fsm1 : fsm2;
                    FSM_Button fsmSecond = fsm == FSM_Doublehand.e1Down ? fsm2 : fsm1;
                    if (fsmFirst == FSM_Button.eRisingEdge_ing)
                    {
                        // Example: button 1 rises at t=100 (e1Down, start 100) and button 2 rises
                        // at t=300; since 200 < 400 the block enters eOperate. If 400 ms pass
                        // first, it falls back to eIdle and both buttons must be released again.
                        if (time_ms - timeCountStart >= 400)
                        {
                            timeCountStart = time_ms;
                            fsm = FSM_Doublehand.eIdle;
                        }
                        else if (fsmSecond == FSM_Button.eRisingEdge_ing)
                        {
                            fsm = FSM_Doublehand.eOperate;
                            timeCountStart = time_ms;
                        }
                    }
                    // This branch always ends the call, so the output is false on the call that
                    // enters eOperate and turns true on the next one if both are still held.
                    break;
                }
                // In eOperate, releasing either button drops to eIdle, which in the same call
                // moves on to eReady only if both are released.
                if (fsm1 != FSM_Button.eRisingEdge_ing || fsm2 != FSM_Button.eRisingEdge_ing)
                {
                    fsm = FSM_Doublehand.eIdle;
                    continue;
                }
                bTouchDown = true;
                break;
            }
            bLastXIn1 = xin1;
            bLastXIn2 = xin2;
            m_ListOutput[0].m_Value.objValue = bTouchDown;
        }

        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
            CheckSourceSensor(ref listCheckRes, 0, new[] { typeof(CMod_DoubleHand) }, "DoubleHandXin1NotConnect");
            CheckSourceSensor(ref listCheckRes, 1, new[] { typeof(CMod_DoubleHand) }, "DoubleHandXin2NotConnect");
        }
    }

    /// <summary>
    /// Reset on the rising edge of the check input (Y) while the start input (X) is on
    /// </summary>
    public class CMod_ResetLogic_Rising : CModuleFunctionBlockControl
    {
        /// <summary>
        /// Holds the previous level of input 1 (the check input), which the edge test in Function
        /// compares against.
        /// </summary>
        private bool bLastXStart;

        public CMod_ResetLogic_Rising()
        {
            GateInit("ResetLogic_Rising", 107, 2);
            m_TopTitlevalue = "Rising Edge";
            m_BottomTitlevalue = "Reset";
        }

        public override void Function(int time_ms)
        {
            bool bXStart = Input(0);
            bool bCheck = Input(1);
            // Otherwise the output keeps its last value and stays latched until input 0 drops. For
            // example, with input 0 on, input 1 going 0 then 1 sets the output true; input 1
            // falling back leaves it true.
            if (!bXStart)
            {
                m_ListOutput[0].m_Value.objValue = false;
            }
            else if (!bLastXStart && bCheck)
            {
                m_ListOutput[0].m_Value.objValue = true;
            }
            bLastXStart = bCheck;
        }

        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
            CheckSourceSensor(ref listCheckRes, 1, new[] { typeof(CMod_ResetButton), typeof(CMod_8501Reset) }, "ResetXStartNotConnect");
        }
    }

    /// <summary>
    /// On delay: the output follows the input on after the time, off at once
    /// </summary>
    public class CMod_DelayON : CModuleFunctionBlockControl
    {
        private bool bRisingEdge;
        private bool bLastInput0;
        private int timeCountStart;

        public CMod_DelayON()
        {
            DelayInit("DelayON", 110);
        }

        public override void Function(int time_ms)
        {
            bool input0 = Input(0);
            // A parameter of 4.0 s gives 4000 ms.
            int delayTime = DelayMs();
            bool data = false;
            if (!bLastInput0 && input0)
            {
                bRisingEdge = true;
                timeCountStart = time_ms;
                // True at once only for a zero delay; otherwise false until the time runs out.
                data = delayTime == 0;
            }
            else if (bLastInput0 && !input0)
            {
                bRisingEdge = false;
                timeCountStart = time_ms;
            }
            else if (input0 && bRisingEdge && time_ms - timeCountStart >= delayTime)
            {
                data = true;
                // Pins the elapsed time at exactly the delay so later calls keep passing. Example:
                // delay 4000, rising at t=1000: false until t=5000, then true.
                timeCountStart = time_ms - delayTime;
            }
            bLastInput0 = input0;
            m_ListOutput[0].m_Value.objValue = data;
        }

        public override void ValueInit()
        {
            m_ListOutput[0].m_Value.objValue = false;
            bRisingEdge = false;
            // With the last level false, an input already on in the first call counts as a rising
            // edge.
            bLastInput0 = false;
            timeCountStart = 0;
        }
    }

    /// <summary>
    /// Off delay: the output follows the input on at once, off after the time
    /// </summary>
    public class CMod_DelayOFF : CModuleFunctionBlockControl
    {
        private bool bFallingEdge;
        private bool bLastInput0;
        private int timeCountStart;

        public CMod_DelayOFF()
        {
            DelayInit("DelayOFF", 111);
            m_ListOutput[0].m_Value.objValue = true;
        }

        public override void Function(int time_ms)
        {
            bool input0 = Input(0);
            int param = DelayMs();
            bool result;
            if (bLastInput0 && !input0)
            {
                bFallingEdge = true;
                timeCountStart = time_ms;
                // On the falling edge the output stays true for the delay unless the delay is 0.
                // Example: delay 2000, fall at t=1000: true through t=2999, false from t=3000.
                result = param != 0;
            }
            else if (input0)
            {
                bFallingEdge = false;
                timeCountStart = time_ms;
                result = true;
            }
            else if (bFallingEdge && time_ms - timeCountStart < param)
            {
                result = true;
            }
            else
            {
                result = false;
                if (bFallingEdge)
                {
                    // Pins the elapsed time at the delay once it has run out, as DelayON does.
                    timeCountStart = time_ms - param;
                }
            }
            bLastInput0 = input0;
            m_ListOutput[0].m_Value.objValue = result;
        }

        public override void ValueInit()
        {
            // The output starts true, but the first call with input off and no falling edge yet
            // sets it false.
            m_ListOutput[0].m_Value.objValue = true;
            bFallingEdge = false;
            bLastInput0 = false;
            timeCountStart = 0;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using SaftyRelay8901.Database;

namespace SaftyRelay8901.Simulator
{
    /// <summary>
    /// Runs the project's logic as the relay would, on a timer, until stopped: the sensors take what the user
    /// clicks on them, the function blocks compute in their order, the lines carry the values on to the outputs
    /// </summary>
    public class CSimulator
    {
        /// <summary>
        /// The period of one run of the logic (ms)
        /// </summary>
        public int m_CycleMs = 20;

        private CModCollection m_cModCollection;
        private DispatcherTimer m_Timer;
        private Stopwatch m_Watch = new Stopwatch();

        public CSimulator(CModCollection cModCollection)
        {
            m_cModCollection = cModCollection;
        }

        /// <summary>
        /// Puts the modules into the simulate state (sensors clickable, values shown) and starts the timer
        /// </summary>
        public void Start()
        {
            if (m_Timer != null)
            {
                return;
            }
            foreach (CModuleBase cMod in m_cModCollection.m_listModule)
            {
                cMod.ValueInit();
                cMod.StatusSimulateEnter();
            }
            m_Watch.Restart();
            m_Timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(m_CycleMs) };
            m_Timer.Tick += (sender, e) => Step((int)m_Watch.ElapsedMilliseconds);
            m_Timer.Start();
        }

        /// <summary>
        /// Stops the timer and brings the modules back to the edit state
        /// </summary>
        public void Stop()
        {
            if (m_Timer == null)
            {
                return;
            }
            m_Timer.Stop();
            m_Timer = null;
            m_Watch.Stop();
            foreach (CModuleBase cMod in m_cModCollection.m_listModule)
            {
                cMod.StatusSimulateExit();
                if (cMod is CModuleLine)
                {
                    cMod.m_LinBackground = false;
                }
            }
        }

        /// <summary>
        /// One run of the logic, time_ms after the start: sensors, function blocks (in their calculation
        /// order), lines, output ports
        /// </summary>
        private void Step(int time_ms)
        {
            List<CModuleBase> listModule = m_cModCollection.GetModuleList_Sensor();
            listModule.AddRange(m_cModCollection.GetModuleList_FBs());
            listModule.AddRange(m_cModCollection.GetModuleList_Line());
            listModule.AddRange(m_cModCollection.GetModuleList_OutputPort());
            foreach (CModuleBase cMod in listModule)
            {
                cMod.Function(time_ms);
            }
        }
    }
}

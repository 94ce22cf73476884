using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace SaftyRelay8901.Simulator
{
    /// <summary>
    /// The simulation bar: shown while the simulator runs; ending it (button or closing) stops the simulator
    /// </summary>
    public partial class SimulatorBar : Window
    {
        public delegate void Event_Handler();

        /// <summary>
        /// The simulation has ended
        /// </summary>
        public event Event_Handler Event_OnEndSimulator;

        private CSimulator m_cSimulator;

        public SimulatorBar(CSimulator cSimulator)
        {
            InitializeComponent();
            m_cSimulator = cSimulator;
            m_cSimulator.Start();
        }

        private void BtnEnd_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            m_cSimulator.Stop();
            Event_OnEndSimulator?.Invoke();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}

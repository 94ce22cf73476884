/*
 * Toolbar whose build, simulate, monitor and calibrate buttons raise parameterless events for the
 * owner to handle. Whether a button is enabled, and whether the calibrate button and caption are
 * visible, is bound to properties of the CProjectStatus passed to the constructor. SetStatusTheme
 * sets the status text and its colour.
 */
using SaftyRelay8903.Projects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace SaftyRelay8903
{
    /// <summary>
    /// ToolBar_Project.xaml 的交互逻辑
    /// </summary>
    public partial class ToolBar_Project : UserControl
    {
        /// <summary>
        /// One no-argument signature serves all four click events; a subscriber knows which button
        /// was pressed only from the event it attached to.
        /// </summary>
        public delegate void EventAfter_Handler();
        public event EventAfter_Handler EventAfter_BtnBuildClick;
        public event EventAfter_Handler EventAfter_BtnStartSimulateClick;
        public event EventAfter_Handler EventAfter_BtnStartMonitorClick;
        public event EventAfter_Handler EventAfter_BtnCalibrateClick;  
        public ToolBar_Project(CProjectStatus cProjectStatus)
        {
            InitializeComponent();
            // Each binding names cProjectStatus as its Source, so it reads from that object
            // regardless of the control's DataContext. bIsVisible_Calibrate drives both the
            // calibrate button and its caption.
            btnBuildProject.SetBinding(IsEnabledProperty, new Binding("bIsEnabled_BuildProject") { Source = cProjectStatus });
            btnSimulateProject.SetBinding(IsEnabledProperty, new Binding("bIsEnabled_Simulate") { Source = cProjectStatus });
            btnMonitor.SetBinding(IsEnabledProperty, new Binding("bIsEnabled_Monitor") { Source = cProjectStatus });
            btnCalibrate.SetBinding(VisibilityProperty, new Binding("bIsVisible_Calibrate") { Source = cProjectStatus });
            txt_Calibrate.SetBinding(VisibilityProperty, new Binding("bIsVisible_Calibrate") { Source = cProjectStatus });
        }

        private void BtnBuildProject_Click(object sender, RoutedEventArgs e)
        {
            // The build, simulate and monitor handlers invoke their events directly and expect a
            // subscriber to be attached. The calibrate handler uses ?.Invoke and does nothing
            // without one.
            this.EventAfter_BtnBuildClick();
        }

        private void BtnSimulateProject_Click(object sender, RoutedEventArgs e)
        {
            this.EventAfter_BtnStartSimulateClick();
        }

        private void BtnMonitor_Click(object sender, RoutedEventArgs e)
        {
            this.EventAfter_BtnStartMonitorClick();
        }

        public void SetStatusTheme(Color color,string str)
        {
            this.t_Status.Text = str;
            // Creates a new brush on each call and freezes it after assignment.
            t_Status.Foreground = new SolidColorBrush(color);
            t_Status.Foreground.Freeze();
        }

        private void btnCalibrate_Click(object sender, RoutedEventArgs e)
        {
            this.EventAfter_BtnCalibrateClick?.Invoke();
        }
    }
}

/*
 * Hosts the calibration view and a port selector, both using one CPortApp_Uart. The combo box
 * lists PortNameCollect, and its SelectedValue binding (two-way by default) writes the choice into
 * PortName, which InitPort checks before each action. The update button calls UpdatePortName on
 * the same object.
 */
using SaftyRelay8903.CommUart.CSerialPort;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SaftyRelay8903.Calibration
{
    /// <summary>
    /// Interaction logic for CalibrationWindow.xaml
    /// </summary>
    public partial class CalibrationWindow : Window
    {
        private CPortApp_Uart m_cPortApp;

        public CalibrationWindow(CPortApp_Uart _cPortApp)
        {
            InitializeComponent();
            m_cPortApp = _cPortApp;
            // A new data object and app are made for each window, so the values start at zero
            // until uploaded or typed in.
            var calibV = new CalibrateView(new CCommCalibrateApp(new CDataCalibrate() ,m_cPortApp));
            //comboBox comm
            portName.ItemsSource = m_cPortApp.PortNameCollect;
            portName.SetBinding(ComboBox.SelectedValueProperty,
                new Binding("PortName")
                {
                    Source = m_cPortApp
                });
            mainGrid.Children.Add(calibV);
        }

        private void UpdatePortName_Click(object sender, RoutedEventArgs e)
        {
            m_cPortApp.UpdatePortName();
        }

    }

}

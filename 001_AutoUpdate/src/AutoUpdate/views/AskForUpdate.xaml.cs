/*
 * Dialog that offers the pending versions before updating. It shows the software name and the
 * notes of each listed version, and a radio button picks a target version, filling
 * UpdateFlow.selectionlistVer with every listed version at or below it. The user can then start
 * the update, or skip it and launch the configured program. Starting the update enlarges the main
 * window and replaces its content with a new ProcessView.
 */
using AutoUpdate.Database;
using AutoUpdate.Tools;
using AutoUpdate.UpdateOperations;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace AutoUpdate.Views
{
    /// <summary>
    /// AskForUpdate.xaml 的交互逻辑
    /// </summary>
    public partial class AskForUpdate : UserControl
    {
        /// <summary>
        /// Reads UpdateFlow.cConfigData and UpdateFlow.listVer, so both must be filled before this
        /// control is created.
        /// </summary>
        public AskForUpdate()
        {
            InitializeComponent();
            this.SoftwareName.Text = UpdateFlow.cConfigData.name;
            foreach (CFileDatabase.CSoftwareVersion ver in UpdateFlow.listVer)
            {
                this.UpdateInfo.Text += ver.content + "\r\n";
            }
            // The logo is loaded from Ads\Logo.ico in the application's launch folder rather than
            // from embedded resources.
            this.m_Logo.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/Ads/Logo.ico", UriKind.RelativeOrAbsolute));
        }
        /// <summary>
        /// 选择更新版本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rb_Click(object sender, RoutedEventArgs e)
        {
            // Each radio button's Tag carries the version it stands for; the previous selection is
            // cleared so that repeated clicks replace it instead of piling up.
            string value = (sender as RadioButton).Tag.ToString();
            if (UpdateFlow.selectionlistVer.Count > 0)
            {
                UpdateFlow.selectionlistVer.Clear();
            }
            foreach (CFileDatabase.CSoftwareVersion ver in UpdateFlow.listVer)
            {
                string currentVer = ver.ver;
                // Keeps the versions not newer than the chosen one: with 1.1, 1.2 and 1.3 listed
                // and 1.2 chosen, the selection becomes 1.1 and 1.2.
                if (CompareVersion(currentVer, value) <= 0)
                {
                    UpdateFlow.selectionlistVer.Add(ver);
                }
            }
        }

        /// <summary>
        /// Compares part by part as integers and treats missing parts as 0: "1.2" equals "1.2.0",
        /// and "1.10" is above "1.9" because 10 &gt; 9; a non-numeric part makes Convert.ToInt32
        /// throw.
        /// </summary>
        private static int CompareVersion(string a, string b)
        {
            string[] pa = a.Split('.');
            string[] pb = b.Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                int x = i < pa.Length ? Convert.ToInt32(pa[i]) : 0;
                int y = i < pb.Length ? Convert.ToInt32(pb[i]) : 0;
                if (x != y) return x.CompareTo(y);
            }
            return 0;
        }
        /// <summary>
        /// 忽略本次更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit true hides the update button;
            // unchecked or indeterminate shows it again.
            if (this.IgnoreUpdate.IsChecked == true)
            {
                this.UpdateButton.Visibility = Visibility.Hidden;
                this.StartupButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.UpdateButton.Visibility = Visibility.Visible;
                this.StartupButton.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// 开始更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateClick(object sender, RoutedEventArgs e)
        {
            Global.MainWindow[0].Width = 700;
            Global.MainWindow[0].Height = 450;
            Global.MainWindow[0].Left -= 170;
            // Creating the ProcessView starts the background update at once, so this click is what
            // begins the download.
            Global.processView = new ProcessView();
            Global.MainWindow[0].View.Content = Global.processView;
            //更新版本界面样式
            Global.MainWindow[0].Background = new SolidColorBrush(Colors.White);
            Global.MainWindow[0].BorderBrush = new SolidColorBrush(Colors.Blue);
            Global.MainWindow[0].BorderThickness = new Thickness(0.3);
            Global.MainWindow[0].Min.Template = this.FindResource("MainWindowButton0") as ControlTemplate;
            Global.MainWindow[0].close.Template = this.FindResource("MainWindowButton0") as ControlTemplate;
            Global.MainWindow[0].PicBlue.Visibility = Visibility.Visible;
            Global.MainWindow[0].PicWhite.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 点击启动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartupClick(object sender, RoutedEventArgs e)
        {
            // Launch errors are ignored so that the window still closes.
            try
            {
                string bootstrap = UpdateFlow.cConfigData.bootstrap;
                UpdateFlow.updateTool.StartExe(bootstrap);
            }
            catch (Exception)
            {
            }
            Global.MainWindow[0].Close();
        }


        private void listViewScroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Subtracts the wheel delta from the offset, so a positive delta (scrolling up) moves
            // the view up by that amount; marking the event handled stops it from being processed
            // further.
            this.scroll.ScrollToVerticalOffset(this.scroll.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}

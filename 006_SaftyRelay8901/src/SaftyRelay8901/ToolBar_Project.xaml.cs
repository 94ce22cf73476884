/*
 * Provides the project toolbar. Its Build, Simulate and Monitor buttons each raise an event for an
 * owner to act on, and a status text shows a label in a color the caller chooses. Each button's
 * enabled state is bound once, in the constructor, to a flag on the project-status object passed
 * in, so that object's flags decide which actions are available.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using SaftyRelay8901.View;
using SaftyRelay8901.Projects;
using SaftyRelay8901.WorkviewOperation;

namespace SaftyRelay8901
{
    /// <summary>
    /// ToolBar_Project.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ToolBar_Project : UserControl
    {
        #region 열겨형 멤버
        // 델리게이트
        public delegate void EventAfter_Handler();
        #endregion 열겨형 멤버

        #region 이벤트 핸들러
        /// <summary>
        /// The three events carry no data, so a subscriber has to read whatever state it needs
        /// itself.
        /// </summary>
        public event EventAfter_Handler EventAfter_BtnBuildClick;
        public event EventAfter_Handler EventAfter_BtnStartSimulateClick;
        public event EventAfter_Handler EventAfter_BtnStartMonitorClick;
        #endregion 이벤트 핸들러


        //===================================================================================================
        // 생성자
        public ToolBar_Project( SaftyRelay8901.Projects.CProjectStatus cProjectStatus)
        {
            InitializeComponent();

            // 프로젝트 상태
            Binding buildIsEnabledBinding = new Binding("bIsEnabled_BuildProject");
            // Each of the three bindings reads a flag by name from the same status object passed
            // to the constructor.
            buildIsEnabledBinding.Source = cProjectStatus;
            btnBuildProject.SetBinding(IsEnabledProperty, buildIsEnabledBinding);

            Binding simulateIsEnabledBinding = new Binding("bIsEnabled_Simulate");
            simulateIsEnabledBinding.Source = cProjectStatus;
            btnSimulateProject.SetBinding(IsEnabledProperty, simulateIsEnabledBinding);

            Binding monitorIsEnabledBinding = new Binding("bIsEnabled_Monitor");
            monitorIsEnabledBinding.Source = cProjectStatus;
            btnMonitor.SetBinding(IsEnabledProperty, monitorIsEnabledBinding);
        }


        //===================================================================================================  
        // 빌드 버튼에 대한 핸들러
        private void BtnBuildProject_Click(object sender, RoutedEventArgs e)
        {
            // Invokes the event directly, so a handler has to be attached before Build is clicked.
            EventAfter_BtnBuildClick();
        }

        //===================================================================================================  
        // 시뮬레이트 버튼에 대한 핸들러
        private void BtnSimulateProject_Click(object sender, RoutedEventArgs e)
        {
            EventAfter_BtnStartSimulateClick();
        }
        
        //===================================================================================================  
        // 모니터 버튼에 대한 핸들러
        private void BtnMonitor_Click(object sender, RoutedEventArgs e)
        {
            EventAfter_BtnStartMonitorClick();
        }

        //===================================================================================================  
        // 상태표시 UI색을 전체적으로 바꾸어준다.
        public void SetStatusTheme( Color color ,string str )
        {
            t_Status.Text = str;
            // A new brush is made on each call and then frozen, which makes it read-only and lets
            // WPF skip change tracking for it.
            t_Status.Foreground = new SolidColorBrush(color);
            t_Status.Foreground.Freeze();
        }
    }
}

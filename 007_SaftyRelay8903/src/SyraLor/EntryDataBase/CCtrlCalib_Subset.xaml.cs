/*
 * A calibration step control with one action button, a step label, a waiting text, and text boxes
 * added at run time through NewTextBox. Clicking the button enters waiting mode and runs
 * Event_StartCalib_Thread on a BackgroundWorker. On completion, back on the thread that started
 * the worker, Event_CompleteCalib is raised; then Dele_OperateCalibFlow is raised with the current
 * m_step unless the work failed, and the control leaves waiting mode. The m_ properties write
 * straight into the named XAML elements when set, so the control's display is driven by assigning
 * them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LocalTool.Tools;
using System.Windows.Media.Animation;
using System.ComponentModel;
using LocalTool.BaseINotify;

namespace SyraLor.EntryDataBase
{
    /// <summary>
    /// CCtrlCalib_Subset.xaml 的交互逻辑
    /// </summary>
    public partial class CCtrlCalib_Subset : CBaseControl
    {
        public delegate void Event_Handler();
        public event Event_Handler Event_StartCalib_Thread;
        public event Event_Handler Event_StartCalib;
        public event Event_Handler Event_CompleteCalib;

        public delegate void Event_Handler_WithIntArg(int index);
        public event Event_Handler_WithIntArg Dele_OperateCalibFlow;

        /// <summary>
        /// One worker is reused for every run. Its handlers are attached on each click and detached
        /// on completion, so each run calls them once.
        /// </summary>
        private BackgroundWorker m_worker = new BackgroundWorker();

        private string _strBtnContent;
        private string _strLabelContent;

        private bool _bIsWaiting;

        private int _step;
        public CCtrlCalib_Subset()
        {
            InitializeComponent();

            // Assigning through the properties rather than the fields gives the control its idle
            // look at once: label shown, waiting text hidden, button enabled, and both contents
            // empty.
            m_bIsWaiting = false;
            m_strBtnContent = "";
            m_strLabelContent = "";
            txtBlockWaiting.IsEnabled = true;
        }
        #region Property
        public string m_strBtnContent
        {
            get => _strBtnContent; set
            {
                // The setter pushes the value into btnAction's content as well as raising the
                // change notification.
                _strBtnContent = value;
                btnAction.Content = _strBtnContent;
                OnPropertyChanged("m_strBtnContent");
            }
        }
        public string m_strLabelContent
        {
            get => _strLabelContent; set
            {
                _strLabelContent = value;
                lableSequence.Content = _strLabelContent;
                OnPropertyChanged("m_strLabelContent");
            }
        }
        public bool m_bIsWaiting
        {
            get => _bIsWaiting; set
            {
                _bIsWaiting = value;
                // Waiting swaps the step label for the waiting text and disables the button, so
                // the button cannot be clicked again while the worker runs.
                if (value)
                {
                    lableSequence.Visibility = Visibility.Hidden;
                    txtBlockWaiting.Visibility = Visibility.Visible;
                    btnAction.IsEnabled = false;
                }
                else
                {
                    lableSequence.Visibility = Visibility.Visible;
                    txtBlockWaiting.Visibility = Visibility.Hidden;
                    btnAction.IsEnabled = true;
                }
            }
        }
        public int m_step
        {
            get => _step; set
            {
                _step = value;
                // The step is also kept in btnAction.Tag; on completion, m_step is the value
                // passed to Dele_OperateCalibFlow.
                btnAction.Tag = value;
            }
        }
        #endregion
        public TextBox NewTextBox( string strLable)
        {
            var ret = new TextBox();
            // A null caption adds no label. Otherwise the label goes into WrapContent just before
            // the box, so caption and box sit side by side.
            if (strLable != null)
            {
                var label = new Label();
                label.Content = strLable;
                WrapContent.Children.Add(label);
            }

            // 禁止使用不去全选
            ret.Style = this.Resources["ErrTipsInputStyle"] as Style;
            // Until the box has focus, a mouse press only focuses it and is marked handled. The
            // click therefore doesn't place the caret, and the select-all done on focus stays in
            // place.
            MouseButtonEventHandler _OnPreviewMouseDown = (object sender, MouseButtonEventArgs e) =>
            {
                (e.Source as TextBox).Focus();
                e.Handled = true;
            };

            // When focus leaves, the press handler is attached again for the next entry.
            RoutedEventHandler OnLostFocus = (object sender, RoutedEventArgs e) =>
            {
                (e.Source as TextBox).PreviewMouseDown += _OnPreviewMouseDown;
            };

            // On focus the whole text is selected and the press handler is removed, so later
            // clicks inside the box edit normally.
            RoutedEventHandler OnGotFocus = (object sender, RoutedEventArgs e) =>
            {
                var temp = e.Source as TextBox;
                temp.SelectAll();
                temp.PreviewMouseDown -= _OnPreviewMouseDown;
            };

            KeyEventHandler OnKeyDown = (object sender, KeyEventArgs e) =>
            {
                // Return and Escape both just move focus to DummyBox, which raises LostFocus on
                // this box.
                if (e.Key == Key.Return)
                {
                    DummyBox.Focus();
                }
                else if (e.Key == Key.Escape)
                {
                    DummyBox.Focus();
                }
            };
            ret.PreviewMouseDown += _OnPreviewMouseDown;
            ret.LostFocus += OnLostFocus;
            ret.GotFocus += OnGotFocus;
            ret.KeyDown += OnKeyDown;

            // ------ Start 按钮边色 过渡色变化动画
            string strHeadColor = "#45C4ED";
            // While a box has focus, btnAction's background fades from #45C4ED to white over one
            // second, and fades back when focus leaves. The triggers sit on the text box, but the
            // animations target the button.
            var HeadAnim_Clochwise_Start = new ColorAnimation()
            {
                From = (Color)ColorConverter.ConvertFromString(strHeadColor),
                To = (Color)ColorConverter.ConvertFromString("#FFFFFF"),
                Duration = new Duration(TimeSpan.FromSeconds(1)),
            };
            Storyboard.SetTarget(HeadAnim_Clochwise_Start, btnAction);
            // The path goes through Background and then SolidColorBrush.Color, so it expects
            // btnAction.Background to be a SolidColorBrush, which the last step below sets.
            Storyboard.SetTargetProperty(HeadAnim_Clochwise_Start, new PropertyPath("(0).(1)", Control.BackgroundProperty, SolidColorBrush.ColorProperty));
            Storyboard HeadAnim_Clochwise = new Storyboard();
            HeadAnim_Clochwise.Children.Add(HeadAnim_Clochwise_Start);

            var HeadAnim_Anticlochwise_Start = new ColorAnimation()
            {
                From = (Color)ColorConverter.ConvertFromString("#FFFFFF"),
                To = (Color)ColorConverter.ConvertFromString(strHeadColor),
                Duration = new Duration(TimeSpan.FromSeconds(1)),
            };
            Storyboard.SetTarget(HeadAnim_Anticlochwise_Start, btnAction);
            Storyboard.SetTargetProperty(HeadAnim_Anticlochwise_Start, new PropertyPath("(0).(1)", Control.BackgroundProperty, SolidColorBrush.ColorProperty));
            Storyboard HeadAnim_Anticlochwise = new Storyboard();
            HeadAnim_Anticlochwise.Children.Add(HeadAnim_Anticlochwise_Start);

            BeginStoryboard HeadAnim_Clochwise_BeginStoryboard = new BeginStoryboard();
            HeadAnim_Clochwise_BeginStoryboard.Storyboard = HeadAnim_Clochwise;
            EventTrigger HeadAnim_Clochwise_BeginStoryboard_EventTrigger = new EventTrigger()
            {
                RoutedEvent = TextBox.GotFocusEvent,
            };
            HeadAnim_Clochwise_BeginStoryboard_EventTrigger.Actions.Add(HeadAnim_Clochwise_BeginStoryboard);

            BeginStoryboard HeadAnim_Anticlochwise_BeginStoryboard = new BeginStoryboard();
            HeadAnim_Anticlochwise_BeginStoryboard.Storyboard = HeadAnim_Anticlochwise;
            EventTrigger HeadAnim_Anticlochwise_BeginStoryboard_EventTrigger = new EventTrigger()
            {
                RoutedEvent = TextBox.LostFocusEvent,
            };
            HeadAnim_Anticlochwise_BeginStoryboard_EventTrigger.Actions.Add(HeadAnim_Anticlochwise_BeginStoryboard);

            // Each call adds one more pair of triggers, so every box created here animates the
            // same button.
            ret.Triggers.Add(HeadAnim_Clochwise_BeginStoryboard_EventTrigger);
            ret.Triggers.Add(HeadAnim_Anticlochwise_BeginStoryboard_EventTrigger);
            WrapContent.Children.Add(ret);
            // Gives the button the SolidColorBrush that the animations target, starting at the
            // same colour; each call replaces it with a fresh brush of that colour.
            btnAction.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(strHeadColor));

            return ret;
        }
        #region 以下为功能函数
        #region 窗体事件
        private void BtnAction_Click(object sender, RoutedEventArgs e)
        {
            m_bIsWaiting = true;
            try
            {
                // Handlers are attached for each run and removed in M_worker_RunWorkerCompleted,
                // so repeated clicks don't stack them.
                m_worker.DoWork += M_worker_DoWork;
                m_worker.RunWorkerCompleted += M_worker_RunWorkerCompleted;
                m_worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                ShowMessageTool.Show(ex.Message);
                return;
            }
        }

        private void M_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool b_next = true;
            // Only a run that was not cancelled and has an Error stops the flow: the message is
            // shown and Dele_OperateCalibFlow is skipped. Event_CompleteCalib is raised either
            // way.
            if (e.Cancelled == false && e.Error != null)
            {
                b_next = false;
                ShowMessageTool.Show(e.Error.Message);
            }

            if (Event_CompleteCalib != null)
            {
                Event_CompleteCalib();
            }

            if (b_next)
            {
                if (Dele_OperateCalibFlow != null)
                {
                    Dele_OperateCalibFlow(m_step);
                }
            }
            // Detaching here lets the next click attach the handlers afresh. Waiting mode ends
            // last, which re-enables the button.
            m_worker.DoWork -= M_worker_DoWork;
            m_worker.RunWorkerCompleted -= M_worker_RunWorkerCompleted;
            m_bIsWaiting = false;
        }

        private void M_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on the worker thread, so Event_StartCalib_Thread subscribers run off the
            // UI thread. An exception they throw comes back as e.Error in the completed handler.
            if (Event_StartCalib_Thread != null)
            {
                Event_StartCalib_Thread();
            }
        }
        #endregion

        #endregion
    }
}

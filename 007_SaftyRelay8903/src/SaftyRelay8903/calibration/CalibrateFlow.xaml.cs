/*
 * Builds a left-to-right chain of calibration step labels in FlowPanel and reveals them
 * progressively. NewFlow appends a step, with an arrow label before every step but the first, so
 * children alternate step, arrow, step, and all start collapsed. Setting ShowItemCount runs
 * SetShowCount, which shows a prefix of the children, hides the rest and colors them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SaftyRelay8903.Calibration
{
    /// <summary>
    /// CalibrateFlow.xaml 的交互逻辑
    /// </summary>
    public partial class CalibrateFlow : UserControl
    {
        public CalibrateFlow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The arrow goes only between steps, so n steps give 2n-1 children.
        /// </summary>
        public void NewFlow(string strFlow)
        {
            Label ArrowLabel;
            if (FlowPanel.Children.Count != 0)
            {
                ArrowLabel = new Label();
                ArrowLabel.Style = FindResource("ArrowLabel") as Style;
                ArrowLabel.Visibility = Visibility.Collapsed;
                FlowPanel.Children.Add(ArrowLabel);
            }

            Label flowLabel = new Label();
            flowLabel.Style = FindResource("StepLabel") as Style;
            flowLabel.Content = strFlow;
            flowLabel.Visibility = Visibility.Collapsed;
            FlowPanel.Children.Add(flowLabel);
        }

        private int showItemCount = 0;
        public int ShowItemCount
        {
            get { return showItemCount; }
            set 
            { 
                showItemCount = value;
                // Assigning the property re-applies visibility at once; calling SetShowCount
                // directly leaves the stored field unchanged.
                SetShowCount(showItemCount);
            }
        }

        public void SetShowCount(int count)
        {
            // Zero shows only children 0 and 1, the first step and the arrow after it.
            if (count == 0)
            {
                for (int i = 0; i < FlowPanel.Children.Count; i++)
                {
                    Label flowLable = FlowPanel.Children[i] as Label;
                    if (flowLable != null)
                    {
                        if (i <= 1)
                            flowLable.Visibility = Visibility.Visible;
                        else
                            flowLable.Visibility = Visibility.Hidden;
                    }
                }
                return;
            }

            // Negative counts, or counts above the child count, leave the panel untouched.
            if (count > 0 && count <= FlowPanel.Children.Count)
            {
                // Shifted by three to size the visible prefix: with 5 children and count 1,
                // children 0 to 3 show and child 4 is hidden.
                count = count + 3;
                for (int i = 0; i < count && i < FlowPanel.Children.Count; i++)
                {
                    Label flowLable = FlowPanel.Children[i] as Label;
                    if (flowLable != null)
                    {
                        // The last shown child turns red unless it is the panel's final child;
                        // other shown children except the first and any with a Tag are grayed.
                        if (i == count - 1 && i != FlowPanel.Children.Count - 1)
                        {
                            flowLable.Foreground = new SolidColorBrush(Colors.Red);//显示至的颜色
                        }
                        else if(i!=0 && flowLable.Tag==null)
                        {
                            flowLable.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#898989"));
                        }
                        flowLable.Visibility = Visibility.Visible;
                    }
                }

                for (int i = count; i < FlowPanel.Children.Count; i++)
                {
                    Label flowLable = FlowPanel.Children[i] as Label;
                    if (flowLable != null)
                    {
                        flowLable.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
    }
}

/*
 * Builds one titled group for a calibration screen: a bold title above an indented stack of step
 * controls. The title property reads and writes the TextBlock's text directly, and AddControl
 * appends elements below the title in call order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyraLor.EntryDataBase
{
    /// <summary>
    /// 标定界面中的一组步骤: 标题及其下的步骤控件
    /// </summary>
    public class CCtrl_Calib_Titletip : UserControl
    {
        private TextBlock m_TitleText = new TextBlock() { FontWeight = FontWeights.Bold, Margin = new Thickness(4, 6, 4, 2) };
        private StackPanel m_PanelControls = new StackPanel() { Margin = new Thickness(12, 0, 0, 4) };

        public CCtrl_Calib_Titletip()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(m_TitleText);
            panel.Children.Add(m_PanelControls);
            // Only the bottom edge has thickness, so groups stacked one after another are divided
            // by a single light-gray line.
            Content = new Border() { BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 0, 0, 1), Child = panel };
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string m_strLableTitle
        {
            get { return m_TitleText.Text; }
            set { m_TitleText.Text = value; }
        }

        /// <summary>
        /// 在标题下添加一个步骤控件
        /// </summary>
        public void AddControl(UIElement element)
        {
            m_PanelControls.Children.Add(element);
        }
    }
}

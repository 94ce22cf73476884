/*
 * Builds a window with a message and one button entirely in code and shows it modally from the
 * constructor, so creating one blocks until the user closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace SafConfigExInterface.UserControls
{
    /// <summary>
    /// 提示窗口: 显示一条消息和一个确认按钮, 模态
    /// </summary>
    public class PromptForm : Window
    {
        public PromptForm(string text, string title, string buttonText)
        {
            Button button = new Button { Content = buttonText, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(10) };
            // The button only closes the window; no result is returned.
            button.Click += (sender, e) => Close();
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10) });
            panel.Children.Add(button);
            Content = panel;
            Title = title ?? "";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // ShowDialog runs inside the constructor, so every property must be set before this
            // line.
            ShowDialog();
        }
    }
}

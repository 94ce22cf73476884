/*
 * Custom modal message box with one, two or three buttons. Each constructor fills in the title,
 * text and button captions and collapses the unused buttons. It then calls ShowDialog itself, so
 * creating the window blocks until it closes, after which the caller reads MessageBoxResult.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace SaftyRelay8901.View
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {

        /// <summary>
        /// Stays at its default, MessageBoxResult.None, if the window closes without a click on any
        /// handled button.
        /// </summary>
        public MessageBoxResult MessageBoxResult { get; private set; }

        public MessageWindow(string title, string textcontent, string b1content,
            string b2content, string b3content)
        {
            InitializeComponent();
            TextTitle.Text = title;
            this.Title = title;
            this.TextContent.Text = textcontent;
            this.b1.Content = b1content;
            this.b1.ToolTip = b1content;
            this.b2.Content = b2content;
            this.b2.ToolTip = b2content;
            this.b3.Content = b3content;
            this.b3.ToolTip = b3content;
            this.ShowDialog();
        }
        public MessageWindow(string title, string textcontent, string b1content,
            string b2content)
        {
            InitializeComponent();
            TextTitle.Text = title;
            this.Title = title;
            this.TextContent.Text = textcontent;
            this.b1.Content = b1content;
            this.b1.ToolTip = b1content;
            this.b2.Content = b2content;
            this.b2.ToolTip = b2content;
            this.b3.Visibility = Visibility.Collapsed;
            this.ShowDialog();
        }
        /// <summary>
        /// With one button only b1 is shown, so a click can answer only OK, or Cancel through the
        /// close button.
        /// </summary>
        public MessageWindow(string title, string textcontent, string bcontent)
        {
            InitializeComponent();
            TextTitle.Text = title;
            this.Title = title;
            this.TextContent.Text = textcontent;
            this.b1.Content = bcontent;
            this.b1.ToolTip = bcontent;
            this.b2.Visibility = Visibility.Collapsed;
            this.b3.Visibility = Visibility.Collapsed;
            this.ShowDialog();
        }
        #region Event
        /// <summary>
        /// Maps the clicked button by its name: b1 to OK, b2 to No, b3 to Cancel. A source that is
        /// not a Button leaves the window open; a button with any other name closes it without
        /// setting a result.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = e.Source as Button;
            if (button == null)
            {
                return;
            }
            else if (button.Name == "b1")
            {
                MessageBoxResult = MessageBoxResult.OK;
            }
            else if (button.Name == "b2")
            {
                MessageBoxResult = MessageBoxResult.No;
            }
            else if (button.Name == "b3")
            {
                MessageBoxResult = MessageBoxResult.Cancel;
            }
            Close();
        }
        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing through the title close button counts as Cancel, the same answer as b3.
            MessageBoxResult = MessageBoxResult.Cancel;
            Close();
        }
        #endregion


    }
}

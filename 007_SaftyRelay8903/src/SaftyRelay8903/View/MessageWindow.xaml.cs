/*
 * A modal message dialog with one, two or three buttons whose captions and matching tooltips come
 * from the caller. Each constructor fills in the text and then calls ShowDialog itself.
 * Construction therefore blocks until the window closes, and the caller reads MessageBoxResult
 * after the constructor returns.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace SaftyRelay8903.View
{
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Stays at the enum default None unless a button or the close button sets it before
        /// closing.
        /// </summary>
        public MessageBoxResult MessageBoxResult
        {
            get;
            private set;
        }

        public MessageWindow(string title, string textcontent, string b1content, string b2content, string b3content)
        {
            InitializeComponent();
            TextTitle.Text = title;
            this.Title = title;
            TextContent.Text = textcontent;
            b1.Content = b1content;
            b1.ToolTip = b1content;
            b2.Content = b2content;
            b2.ToolTip = b2content;
            b3.Content = b3content;
            b3.ToolTip = b3content;
            this.ShowDialog();
        }

        public MessageWindow(string title, string textcontent, string b1content, string b2content)
        {
            InitializeComponent();
            TextTitle.Text = title;
            this.Title = title;
            TextContent.Text = textcontent;
            b1.Content = b1content;
            b1.ToolTip = b1content;
            b2.Content = b2content;
            b2.ToolTip = b2content;
            // Unused buttons are Collapsed so they take no space in the layout.
            b3.Visibility = Visibility.Collapsed;
            this.ShowDialog();
        }

        public MessageWindow(string title, string textcontent, string bcontent)
        {
            InitializeComponent();
            TextTitle.Text = title;
            this.Title = title;
            TextContent.Text = textcontent;
            b1.Content = bcontent;
            b1.ToolTip = bcontent;
            b2.Visibility = Visibility.Collapsed;
            b3.Visibility = Visibility.Collapsed;
            this.ShowDialog();
        }

        /// <summary>
        /// Maps by button name: b1 gives OK, b2 No, b3 Cancel; a click whose source is not a Button
        /// is ignored and leaves the window open.
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = e.Source as Button;
            if (btn == null) return;

            if (btn.Name == "b1")
            {
                this.MessageBoxResult = MessageBoxResult.OK;
            }
            else if (btn.Name == "b2")
            {
                this.MessageBoxResult = MessageBoxResult.No;
            }
            else if (btn.Name == "b3")
            {
                this.MessageBoxResult = MessageBoxResult.Cancel;
            }
            this.Close();
        }
        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        /// <summary>
        /// Closing with this button counts as Cancel, the same result as b3.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = MessageBoxResult.Cancel;
            this.Close();
        }
    }
}

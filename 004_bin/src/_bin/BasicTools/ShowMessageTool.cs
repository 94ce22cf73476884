/*
 * Shows WPF message boxes for callers that may run off the UI thread. Six overloads take their
 * parameters as a leading run of text, caption, buttons, icon, default result and options. Each of
 * these wraps MessageBox.Show in Application.Current.Dispatcher.Invoke and returns the result the
 * lambda writes into a local. The shorter ones fill in missing arguments with OK or None values
 * rather than calling the full overload. No state is kept between calls.
 */
using System;
using System.Windows;

namespace LocalTool.Tools
{
    /// <summary>
    /// 显示消息工具  统一消息提示
    /// </summary>
    public class ShowMessageTool
    {
        /// <summary>
        /// Dispatcher.Invoke runs the lambda synchronously on the UI thread, directly if already on
        /// it, so the caller blocks until the box closes. It needs a running WPF Application, since
        /// a null Application.Current throws NullReferenceException here.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            // None is only a placeholder so the local is definitely assigned; the finished Invoke
            // has overwritten it before the return.
            MessageBoxResult messageBoxResult = MessageBoxResult.None;

            // With BeginInvoke instead, the method would return None before the user answers.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                messageBoxResult = MessageBox.Show(messageBoxText, caption, button, icon, defaultResult, options);
            }));

            return messageBoxResult;
        }

        /// <summary>
        /// Same as the full overload with MessageBoxOptions.None, so no special display options
        /// apply.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            MessageBoxResult messageBoxResult = MessageBoxResult.None;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                messageBoxResult = MessageBox.Show(messageBoxText, caption, button, icon, defaultResult, MessageBoxOptions.None);
            }));

            return messageBoxResult;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            MessageBoxResult messageBoxResult = MessageBoxResult.None;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                messageBoxResult = MessageBox.Show(messageBoxText, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None);
            }));

            return messageBoxResult;
        }

        /// <summary>
        /// MessageBoxImage.None is passed here, so the box shows no icon.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            MessageBoxResult messageBoxResult = MessageBoxResult.None;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                messageBoxResult = MessageBox.Show(messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
            }));

            return messageBoxResult;
        }

        /// <summary>
        /// Shows a single OK button.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            MessageBoxResult messageBoxResult = MessageBoxResult.None;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                messageBoxResult = MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
            }));

            return messageBoxResult;
        }

        /// <summary>
        /// Calls the one-argument MessageBox.Show, so WPF applies its own defaults instead of the
        /// explicit values the other overloads pass.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            MessageBoxResult messageBoxResult = MessageBoxResult.None;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                messageBoxResult = MessageBox.Show(messageBoxText);
            }));

            return messageBoxResult;
        }


        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            return MessageBoxResult.None;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return MessageBoxResult.None;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBoxResult.None;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button)
        {
            return MessageBoxResult.None;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            return MessageBoxResult.None;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            return MessageBoxResult.None;
        }

        public static MessageBoxResult Show(string messageBoxText, MessageBoxOptions options)
        {
            return MessageBoxResult.None;
        }

    }
}

/*
 * Attached properties that turn any element into a drop target. Setting the OnDrop command enables
 * AllowDrop and hooks drag-over and drop, and a second property carries any channel object. When
 * data dragged by this library reaches the element, both channels are packed into DropEventArgs.
 * The command's CanExecute then decides the drag-over effect and whether Execute runs on drop.
 */
using System.Windows;
using System.Windows.Input;

namespace CZDragDrop
{
    /// <summary>
    /// 放置目标: 为元素附加一个通道对象和一个命令, 拖动源放下时以 DropEventArgs 执行命令
    /// </summary>
    public static class DropTarget
    {
        public static readonly DependencyProperty OnDropProperty =
            DependencyProperty.RegisterAttached("OnDrop", typeof(ICommand), typeof(DropTarget),
                new PropertyMetadata(null, OnOnDropChanged));

        public static readonly DependencyProperty DroptargetChannelProperty =
            DependencyProperty.RegisterAttached("DroptargetChannel", typeof(object), typeof(DropTarget),
                new PropertyMetadata(null));

        public static void SetOnDrop(UIElement element, ICommand command)
        {
            element.SetValue(OnDropProperty, command);
        }

        public static ICommand GetOnDrop(UIElement element)
        {
            return element.GetValue(OnDropProperty) as ICommand;
        }

        public static void SetDroptargetChannel(UIElement element, object channel)
        {
            element.SetValue(DroptargetChannelProperty, channel);
        }

        public static object GetDroptargetChannel(UIElement element)
        {
            return element.GetValue(DroptargetChannelProperty);
        }

        private static void OnOnDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            // Handlers are hooked only when the value goes from null to a command, so replacing
            // one command with another does not hook them twice. Clearing the command leaves them
            // hooked, and they then find no command and allow nothing.
            if (element == null || e.OldValue != null)
            {
                return;
            }
            element.AllowDrop = true;
            element.DragOver += Element_DragOver;
            element.Drop += Element_Drop;
        }

        /// <summary>
        /// 由拖放数据与目标元素生成命令参数, 不是 CZDragDrop 的拖放时返回 null
        /// </summary>
        private static DropEventArgs GetDropEventArgs(UIElement target, DragEventArgs e)
        {
            // Data in another format, or data that is not a UIElement, gives null, and the target
            // then refuses the drop.
            UIElement source = e.Data.GetData(Draggable.DataFormat) as UIElement;
            if (source == null)
            {
                return null;
            }
            return new DropEventArgs()
            {
                m_DragChannel = DragSource.GetDragSourceWithChannel(source),
                m_DropChannel = GetDroptargetChannel(target)
            };
        }

        private static void Element_DragOver(object sender, DragEventArgs e)
        {
            UIElement target = (UIElement)sender;
            DropEventArgs args = GetDropEventArgs(target, e);
            ICommand command = GetOnDrop(target);
            // Move is shown only when the drag comes from this library, a command is set and it
            // accepts these arguments. Marking the event handled stops the routed event from
            // reaching further handlers.
            e.Effects = (args != null && command != null && command.CanExecute(args)) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private static void Element_Drop(object sender, DragEventArgs e)
        {
            UIElement target = (UIElement)sender;
            DropEventArgs args = GetDropEventArgs(target, e);
            ICommand command = GetOnDrop(target);
            // The same three checks as during drag-over run again before Execute.
            if (args != null && command != null && command.CanExecute(args))
            {
                command.Execute(args);
            }
            e.Handled = true;
        }
    }

    /// <summary>
    /// 放置命令的参数: 拖动源与放置目标各自的通道对象
    /// </summary>
    public class DropEventArgs
    {
        public object m_DragChannel;

        public object m_DropChannel;
    }
}

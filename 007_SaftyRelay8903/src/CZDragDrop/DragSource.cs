/*
 * Lets any element become a drag source by setting one attached property; the first time the
 * property goes from null to a value, the element's left-button press and mouse move are hooked to
 * one shared Draggable. Draggable remembers the pressed element and the press point. Once the
 * pointer moves far enough with the button held, it raises the start event, runs a blocking move
 * drag whose data is the element itself under DataFormat, and then raises the end event.
 */
using System.Windows;
using System.Windows.Input;

namespace CZDragDrop
{
    /// <summary>
    /// 拖动源: 为元素附加一个通道对象, 按住左键移动超过系统拖动距离时开始拖放
    /// </summary>
    public static class DragSource
    {
        /// <summary>
        /// The channel value is not put into the drag data; its change from null is what attaches
        /// the element.
        /// </summary>
        public static readonly DependencyProperty DragSourceWithChannelProperty =
            DependencyProperty.RegisterAttached("DragSourceWithChannel", typeof(object), typeof(DragSource),
                new PropertyMetadata(null, OnDragSourceWithChannelChanged));

        /// <summary>
        /// 所有拖动源共用的拖动过程, 拖动开始与结束时触发事件
        /// </summary>
        public static Draggable m_Draggable = new Draggable();

        public static void SetDragSourceWithChannel(UIElement element, object channel)
        {
            element.SetValue(DragSourceWithChannelProperty, channel);
        }

        public static object GetDragSourceWithChannel(UIElement element)
        {
            return element.GetValue(DragSourceWithChannelProperty);
        }

        private static void OnDragSourceWithChannelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            // Only a null-to-value change attaches, so replacing one channel with another does not
            // hook the mouse handlers a second time; setting the value back to null does not
            // detach them.
            if (element != null && e.OldValue == null && e.NewValue != null)
            {
                m_Draggable.Attach(element);
            }
        }
    }

    /// <summary>
    /// 拖动过程
    /// </summary>
    public class Draggable
    {
        public delegate void Event_OnDragStart_Handler(UIElement uIElement);
        public delegate void Event_OnDragEnd_Handler();

        private Event_OnDragStart_Handler m_OnDragStart;
        private Event_OnDragEnd_Handler m_OnDragEnd;

        /// <summary>
        /// 开始拖动, 参数为拖动源; a handler added again is still called once
        /// </summary>
        public event Event_OnDragStart_Handler Event_OnDragStart
        {
            add
            {
                // Removing before adding keeps the handler in the delegate at most once, so one
                // remove is always enough to take it out.
                m_OnDragStart -= value;
                m_OnDragStart += value;
            }
            remove
            {
                m_OnDragStart -= value;
            }
        }

        /// <summary>
        /// 拖动结束 (放下或取消); a handler added again is still called once
        /// </summary>
        public event Event_OnDragEnd_Handler Event_OnDragEnd
        {
            add
            {
                m_OnDragEnd -= value;
                m_OnDragEnd += value;
            }
            remove
            {
                m_OnDragEnd -= value;
            }
        }

        /// <summary>
        /// 拖放数据中拖动源的格式名
        /// </summary>
        public const string DataFormat = "CZDragDrop.DragSource";

        private UIElement m_PressedElement;
        private Point m_StartPoint;

        internal void Attach(UIElement element)
        {
            element.PreviewMouseLeftButtonDown += Element_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove += Element_PreviewMouseMove;
        }

        private void Element_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press point is taken relative to the window (GetPosition(null)), the same way
            // later moves are measured, so their difference is the pointer's travel.
            m_PressedElement = sender as UIElement;
            m_StartPoint = e.GetPosition(null);
        }

        private void Element_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            UIElement element = sender as UIElement;
            // A drag starts only when the move happens over the element that was pressed and the
            // left button is still held; pressing on one element and moving over another does
            // nothing.
            if (element == null || element != m_PressedElement || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector move = e.GetPosition(null) - m_StartPoint;
            // Reaching the threshold on either axis is enough. If both thresholds were 4, a move
            // of (1, 5) starts a drag, but (3, 3) does not.
            if (System.Math.Abs(move.X) < SystemParameters.MinimumHorizontalDragDistance
                && System.Math.Abs(move.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            // Clearing the pressed element first makes every later move return early until the
            // next press, so one press cannot start a second drag.
            m_PressedElement = null;
            m_OnDragStart?.Invoke(element);
            // DoDragDrop blocks until the drop or the cancel, so the end event that follows fires
            // only after the target has handled the drop.
            DragDrop.DoDragDrop(element, new DataObject(DataFormat, element), DragDropEffects.Move);
            m_OnDragEnd?.Invoke();
        }
    }
}

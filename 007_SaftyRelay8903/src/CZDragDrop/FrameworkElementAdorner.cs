/*
 * A highlight drawn over an element, kept in that element's adorner layer. Update adds it on first
 * use and redraws it, and Remove takes it out. A small record class holds one such adorner.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace CZDragDrop
{
    /// <summary>
    /// 一个带装饰层的元素记录 (拖动时高亮可放置的目标)
    /// </summary>
    public class FrameworkElement
    {
        public FrameworkElementAdorner adorner;
    }

    /// <summary>
    /// 可放置目标的高亮框
    /// </summary>
    public class FrameworkElementAdorner : Adorner
    {
        private AdornerLayer m_AdornerLayer;

        public FrameworkElementAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // The adorner is not hit-testable, so the highlight never catches the mouse or drag
            // events meant for the element below it.
            IsHitTestVisible = false;
        }

        /// <summary>
        /// 显示 (首次加入装饰层) 并重绘高亮框
        /// </summary>
        public void Update()
        {
            if (m_AdornerLayer == null)
            {
                m_AdornerLayer = AdornerLayer.GetAdornerLayer(AdornedElement);
                // With no adorner layer above the element nothing is shown, and the next Update
                // tries again.
                if (m_AdornerLayer == null)
                {
                    return;
                }
                m_AdornerLayer.Add(this);
            }
            InvalidateVisual();
        }

        /// <summary>
        /// 从装饰层移除
        /// </summary>
        public void Remove()
        {
            if (m_AdornerLayer != null)
            {
                m_AdornerLayer.Remove(this);
                m_AdornerLayer = null;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Fills the element's whole render size with translucent blue and draws a 2-unit
            // DodgerBlue border.
            Rect rect = new Rect(AdornedElement.RenderSize);
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x40, 0x1E, 0x90, 0xFF)), new Pen(Brushes.DodgerBlue, 2), rect);
        }
    }
}

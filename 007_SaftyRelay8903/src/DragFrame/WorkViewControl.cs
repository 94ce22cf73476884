/*
 * Wraps the canvas in a bordered slot and hands out the border's drop shadow so its color can show
 * the project state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace SaftyRelay8903.DragFrame
{
    /// <summary>
    /// 主区域中放置画布的框: 画布外一圈阴影, 颜色表示工程状态
    /// </summary>
    public class WorkViewControl : UserControl
    {
        /// <summary>
        /// ShadowDepth 0 spreads the shadow evenly around all four sides as a glow, and the blur
        /// radius of 10 sets how far it reaches.
        /// </summary>
        private DropShadowEffect m_DropShadowEffect = new DropShadowEffect() { ShadowDepth = 0, BlurRadius = 10 };

        /// <summary>
        /// 放置画布 (WorkView)
        /// </summary>
        public ContentControl m_WorkView = new ContentControl();

        public WorkViewControl()
        {
            Content = new Border()
            {
                Margin = new Thickness(4),
                Effect = m_DropShadowEffect,
                Child = m_WorkView
            };
        }

        /// <summary>
        /// 画布阴影 (由工程状态设置颜色)
        /// </summary>
        public DropShadowEffect GetDropShadowEffect()
        {
            // Returns the same instance that is applied to the border, so changing its Color
            // updates the frame at once.
            return m_DropShadowEffect;
        }
    }
}

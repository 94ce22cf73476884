/*
 * Stacks two content slots vertically: the module library or monitor view on top and the product's
 * module view below.
 */
using System.Windows;
using System.Windows.Controls;

namespace SaftyRelay8903.DragFrame
{
    /// <summary>
    /// 主区域右上: 模块库 (在线时为监控界面) 及其下的产品模块视图
    /// </summary>
    public class ControlListViewControl : UserControl
    {
        /// <summary>
        /// 放置模块库或监控界面
        /// </summary>
        public ContentControl m_ModuleList = new ContentControl();

        /// <summary>
        /// 放置产品的模块视图 (通道分配)
        /// </summary>
        public ContentControl m_ModuleView = new ContentControl();

        public ControlListViewControl()
        {
            Grid grid = new Grid();
            // The star row takes whatever height the auto row leaves, so the module view keeps its
            // natural height while the list grows or shrinks with the window.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(m_ModuleList, 0);
            Grid.SetRow(m_ModuleView, 1);
            grid.Children.Add(m_ModuleList);
            grid.Children.Add(m_ModuleView);
            Content = grid;
        }
    }
}

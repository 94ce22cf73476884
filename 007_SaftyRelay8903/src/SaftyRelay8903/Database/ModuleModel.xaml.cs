/*
 * Draws one toolbox entry in the left panel, showing a module's image and display name. Hovering
 * swaps the entry's background, and a mouse press marks it selected with a one-pixel border. The
 * press also stores the entry in HandlerInfo.ToolboxSelectedItem, where the drag into the work
 * area can find it; the class name is kept in the control's Name.
 */
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SaftyRelay8903.WorkviewOperation;
using LocalTool.BaseINotify;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// 左侧面板 传感器和逻辑模块 ModuleModel.xaml 的交互逻辑
    /// 左侧面板的显示模块
    /// </summary>
    public partial class ModuleModel : UserControl
    {
        /// <summary>
        /// 鼠标悬浮的时候的一层背景颜色
        /// </summary>
        private SolidColorBrush Over = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8903_Sensors_MouseOverBackground").ToString()));
        /// <summary>
        /// 模块在左侧面板被选中时候的层背景颜色
        /// </summary>
        private SolidColorBrush Selected =
            new SolidColorBrush(Color.FromRgb(0x01, 0x40, 0xA2));
        /// <summary>
        /// 每个传感器或者逻辑模块  用来表示是否被鼠标选中  默认是false
        /// </summary>
        private bool isSelected = false;
        /// <summary>
        /// 用来将模块显示在左侧面板的组件工具
        /// </summary>
        /// <param name="className"></param>
        /// <param name="displayName"></param>
        /// <param name="image"></param>
        public ModuleModel(string className,string displayName, DrawingImage image)
        {
            InitializeComponent();
            // WPF requires Name to be a valid element name, so className must meet that rule.
            Name = className;
            name.Text = displayName;
            Pic.Source = image;

            //冻结图像和画刷  更高效的访问形式
            if (image != null)
            {
                // Freezing happens only when an image is supplied, and it applies to the image
                // object that was passed in; with a null image the brushes stay unfrozen.
                Pic.Source.Freeze();
                Over.Freeze();
                Selected.Freeze();
            }
        }
        /// <summary>
        /// 左侧面板有鼠标滑动时的属性
        /// </summary>
        public new bool IsMouseOver
        {
            // Set-only property hiding the base IsMouseOver; it only repaints the background and
            // does not track state.
            set
            {
                Item.Background = value ? Over : Brushes.Transparent;
            }
        }
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            // Selected draws a one-pixel border in the selection brush; deselected removes the
            // border by making it transparent and zero thickness.
            set
            {
                isSelected = value;
                if (value)
                {
                    //被选择时的状态
                    Item.BorderBrush = Selected;
                    Item.BorderThickness = new Thickness(1);
                    return;
                }
                //默认时的状态
                Item.BorderBrush = Brushes.Transparent;
                Item.BorderThickness = new Thickness(0);
            }
        }

        private void Item_MouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOver = true;
        }

        private void Item_MouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOver = false;
        }

        /// <summary>
        /// 鼠标左键按下时 就会被拖拽事件识别  用来向右侧面板传送事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The entry is marked selected before it is published, so whatever reads
            // ToolboxSelectedItem sees it already highlighted.
            IsSelected = true;
            HandlerInfo.ToolboxSelectedItem = this;//得到大类型
        }
    }
}

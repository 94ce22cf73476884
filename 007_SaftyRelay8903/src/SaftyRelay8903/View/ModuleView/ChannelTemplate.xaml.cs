using System.Windows.Controls;

namespace SaftyRelay8903.View.ModuleView
{
    /// <summary>
    /// 模块视图中的一个通道: 端子图片、所接模块的图片与通道名; Item 为拖动源和放置目标
    /// </summary>
    public partial class ChannelTemplate : UserControl
    {
        public ChannelTemplate()
        {
            InitializeComponent();
        }
    }
}

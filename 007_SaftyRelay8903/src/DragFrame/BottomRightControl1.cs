using System.Windows.Controls;

namespace SaftyRelay8903.DragFrame
{
    /// <summary>
    /// 主区域右下: 画布缩略图
    /// </summary>
    public class BottomRightControl1 : UserControl
    {
        /// <summary>
        /// 放置缩略图 (MyThumbNail)
        /// </summary>
        public ContentControl m_Thumbnail = new ContentControl();

        public BottomRightControl1()
        {
            Content = m_Thumbnail;
        }
    }
}

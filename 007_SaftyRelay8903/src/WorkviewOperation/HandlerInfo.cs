using SaftyRelay8903.Database;

namespace SaftyRelay8903.WorkviewOperation
{
    /// <summary>
    /// 状态机处理所需的全局状态信息
    /// </summary>
    public static class HandlerInfo
    {
        /// <summary>
        /// 鼠标状态
        /// </summary>
        public static MouseState MouseState;

        /// <summary>
        /// 工具箱
        /// </summary>
        public static ModuleModel ToolboxSelectedItem;
        /// <summary>
        /// 是否离开工具箱
        /// </summary>
        public static bool IsLeaveToolBox { get; set; }
        /// <summary>
        /// 进入工作区
        /// </summary>
        public static bool IsEnterWorkPanel { get; set; }
        /// <summary>
        /// 是否创建新的功能块
        /// </summary>
        public static bool IsCreateNewItem { get; set; }
        /// <summary>
        /// 是否进入删除区域
        /// </summary>
        public static bool IsEnterDeleteBase { get; set; }
        /// <summary>
        /// 是否离开删除区域
        /// </summary>
        public static bool IsLeaveDeleteBase { get; set; }
        /// <summary>
        /// 按下Del删除键
        /// </summary>
        public static bool IsDeleteKeyDown { get; set; }
        /// <summary>
        /// 删除所有
        /// </summary>
        public static bool IsDeleteAll { get; set; }
        /// <summary>
        /// 显示方式转换
        /// </summary>
        public static bool IsDoubleClick { get; set; }
        /// <summary>
        /// 创建是否完成
        /// </summary>
        public static int IsCompleteCreateNewItem { get; set; }
        /// <summary>
        /// 线创建过程
        /// </summary>
        public static bool IsLining { get; set; }
        /// <summary>
        /// 离开工作区
        /// </summary>
        public static bool IsLeaveWindow { get; set; }
    }

}

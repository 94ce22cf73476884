namespace SaftyRelay8903.Properties
{
    /// <summary>
    /// 画布与模块的尺寸设置
    /// </summary>
    public sealed class Settings
    {
        private static readonly Settings defaultInstance = new Settings();

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// 工作区宽度 (画布为其 1.4 倍)
        /// </summary>
        public double workPanelWidth { get; set; } = 1000;

        /// <summary>
        /// 工作区高度 (画布为其 1.1 倍)
        /// </summary>
        public double workPanelHeight { get; set; } = 800;

        /// <summary>
        /// 传感器宽度
        /// </summary>
        public double m_SensorWidth { get; set; } = 120;

        /// <summary>
        /// 传感器高度
        /// </summary>
        public double m_SensorHeight { get; set; } = 120;

        /// <summary>
        /// 功能块宽度
        /// </summary>
        public double m_FBWidth { get; set; } = 100;

        /// <summary>
        /// 功能块高度
        /// </summary>
        public double m_FBHeight { get; set; } = 100;
    }
}

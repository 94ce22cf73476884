namespace LocalTool.BaseINotify
{
    /// <summary>
    /// 业务逻辑向视图层交互数据类型
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// 通信切换：由操作者进行操作
        /// </summary>
        CommunicationSwitching,

        /// <summary>
        /// 工程的参数变更
        /// </summary>
        ProjectParameterChang,

        /// <summary>
        /// 监控：由操作者操作
        /// </summary>
        MonitorSwitch,

        /// <summary>
        /// 批处理
        /// </summary>
        BatchSwitch,

        /// <summary>
        /// 读
        /// </summary>
        NFC_Read,

        /// <summary>
        /// 写
        /// </summary>
        NFC_Write,

        /// <summary>
        /// 进度条
        /// </summary>
        NFC_RW_Progress,

        /// <summary>
        /// 通信超时
        /// </summary>
        CommunicationTimeout,

        /// <summary>
        /// 警告提示
        /// </summary>
        WarningTip,

        /// <summary>
        /// 工程操作中
        /// </summary>
        Operating,

        /// <summary>
        /// 显示进度
        /// </summary>
        ShowProgress,

        /// <summary>
        /// 按钮选择状态
        /// </summary>
        SelectButton,

        /// <summary>
        /// 读标签
        /// </summary>
        ReadTag,

        /// <summary>
        /// 写标签
        /// </summary>
        WriteTag,

        /// <summary>
        /// 异常中止
        /// </summary>
        ExceptionAbort,
    }
}

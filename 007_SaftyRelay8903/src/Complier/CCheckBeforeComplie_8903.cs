namespace SaftyRelay8903.Complier
{
    /// <summary>
    /// 8903 的编译前检查: 模块自检 (引脚未连接的传感器、执行器无法编译) 以及
    /// 8501 检查器对心跳传感器/心跳监控、复位按钮/复位逻辑的连接检查, 这些模块 8903 同样提供
    /// </summary>
    public class CCheckBeforeComplie_8903 : CCheckBeforeComplie_8501
    {
    }
}

namespace SaftyRelay8903.Complier
{
    /// <summary>
    /// 8502 的编译前检查. 8502 与 8501 共用编译器与配置数据包 (CComplier_8501),
    /// 其模块 (编码器、接近开关、复位按钮、频率监控、线性化) 正是 8501 检查器所查的, 故沿用其检查
    /// </summary>
    public class CCheckBeforeComplie_8502 : CCheckBeforeComplie_8501
    {
    }
}

namespace SaftyRelay8903.View.ModuleView
{
    /// <summary>
    /// 产品的模块视图 (继电器端子图, 可拖动通道重新分配)
    /// </summary>
    public interface IModuleView
    {
        /// <summary>
        /// 按画布当前的输入输出端口重建视图
        /// </summary>
        void Init();
    }
}

namespace SaftyRelay8903.UndoRedo
{
    /// <summary>
    /// 可撤销的操作
    /// </summary>
    public interface UndoableAction
    {
        /// <summary>
        /// 撤销该操作
        /// </summary>
        void Undo();

        /// <summary>
        /// 重做该操作
        /// </summary>
        void Redo();
    }
}

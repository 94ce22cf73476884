/*
 * Declares three enums: canvas operation states, mouse event kinds and drag directions. No member
 * has an explicit value, so each takes its position starting at 0.
 */
namespace SaftyRelay8903.WorkviewOperation
{
    /// <summary>
    /// 画布操作状态机的状态
    /// </summary>
    public enum StateMachine
    {
        /// <summary>
        /// idle is 0, so it is the default of any StateMachine field that is never assigned.
        /// </summary>
        idle,
        ModulesListSelected,
        CreateTemporayModule,
        PreCancelCreateModule,
        WorkViewSelected,
        WorkViewDrag,
        DragPause,
        Lining,
        MultiSelect,
        MultiSelect_Succeed,
        MultiDrag,
        DeleteModule,
        CreateNewMudule
    }

    /// <summary>
    /// 鼠标状态
    /// </summary>
    public enum MouseState
    {
        MouseMove,
        MouseDown,
        MouseUp
    }

    /// <summary>
    /// 拖动方向
    /// </summary>
    public enum Direct
    {
        Horizonal,
        Vertical
    }
}

/*
 * Runs a polled state machine that turns mouse and keyboard input on a block-diagram workspace
 * into module creation, selection, dragging, deletion and wiring. Each Handler call reads the
 * pointer position relative to the workspace and the static HandlerInfo flags (last mouse event,
 * toolbox selection, enter/leave flags, Delete key), acts for the current state, and picks the
 * next state. Module work goes to CFbOperation and line work goes to CLineOperation, so this class
 * only sequences their calls. Fields such as fB, StartPoint, mousePositionOnModule and
 * leaveWindowLastState carry data from one Handler call to the next, so later states depend on
 * what earlier states stored.
 */
using SaftyRelay8903.Database;
using System;

namespace SaftyRelay8903.WorkviewOperation
{
    /// <summary>
    /// HandlerInfo must hold the current event and flags before each Handler call. This class reads
    /// them all and resets only the toolbox-related flags and IsLining.
    /// </summary>
    public class CRootHandler
    {
        /// <summary>
        /// 线操作类
        /// </summary>
        private CLineOperation cLineOpration;
        /// <summary>
        /// 模块操作类
        /// </summary>
        private CFbOperation cFbOperation;
        /// <summary>
        /// FB实例集合
        /// </summary>
        private CModCollection m_cModuleCollection;
        /// <summary>
        /// 目标区域显示区域框
        /// </summary>
        private System.Windows.Shapes.Rectangle m_RectangleSuggest;

        /// <summary>
        /// Rubber-band selection rectangle. UpdateDragSeleRect places and sizes it while the button
        /// is held. SelectRectControl uses it for selection, then shrinks it to zero size at the
        /// origin and collapses it.
        /// </summary>
        private System.Windows.Shapes.Rectangle m_RectangleSelect;

        ///<summary>
        ///当前状态机状态
        ///</summary>
        private StateMachine _state;

        /// <summary>
        /// 功能块控制画布
        /// </summary>
        private System.Windows.Controls.ItemsControl control;

        /// <summary>
        /// 记录起始拖动点
        /// </summary>
        private System.Windows.Point StartPoint;
        /// <summary>
        /// 记录实时位置
        /// </summary>
        private System.Windows.Point CurrentPoint;
        /// <summary>
        /// 被选中控件在工作区的位置
        /// </summary>
        public System.Windows.Point fromPoint;
        /// <summary>
        /// 被点击时鼠标在功能块上的位置
        /// </summary>
        private System.Windows.Point mousePositionOnModule;
        /// <summary>
        /// 临时用的功能块类
        /// </summary>
        private CModuleBase fB = new CModuleBase();

        /// <summary>
        /// Remembers which state (creating, single drag or multi-drag) was running when the pointer
        /// left the window, so DragPause knows whether to resume or commit it.
        /// </summary>
        private StateMachine leaveWindowLastState;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="m_control">工作区画布</param>
        public CRootHandler(System.Windows.Controls.ItemsControl m_control, System.Windows.Shapes.Rectangle rectangleSuggest, System.Windows.Shapes.Rectangle rectangleSelect,
            CLineOperation cLine, CFbOperation cFb, CModCollection cMCollect)
        {
            // The ItemsControl is the coordinate reference for every Mouse.GetPosition call in
            // Handler, and its ActualWidth and ActualHeight bound the selection rectangle.
            control = m_control;

            m_RectangleSuggest = rectangleSuggest;

            m_RectangleSelect = rectangleSelect;

            cLineOpration = cLine;

            cFbOperation = cFb;

            m_cModuleCollection = cMCollect;
        }

        /// <summary>
        /// Handler switches on _state directly, but every transition is written through this
        /// property so the cursor follows the wiring mode.
        /// </summary>
        private StateMachine state
        {
            get
            {
                return _state;
            }
            set
            {
                // Entering Lining shows the pen cursor. Leaving Lining clears the override. Every
                // other transition leaves the cursor as it is.
                if (value == StateMachine.Lining)
                {
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Pen;
                }
                else if (_state == StateMachine.Lining)
                {
                    // This compares the old value, so it must run before _state is overwritten
                    // below.
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }
                _state = value;
            }
        }
        /// <summary>
        /// 创建传感器时链接输入通道
        /// </summary>
        private bool OnConnnectSensorWithInputPort(CModuleBase cSensor)
        {
            // Looks for a free input port for the new sensor. If there is none, the temporary
            // sensor is discarded and false is returned, so the MouseUp branch in
            // CreateTemporayModule stops before confirming creation.
            CModuleInputPort cInputPort = cFbOperation.GetAvailableInputPort(cSensor);

            if (cInputPort == null)
            {
                // The temporary sensor is removed before the modal message box blocks the thread.
                cFbOperation.OnCreateNewItemCancel(cSensor);
                System.Windows.MessageBox.Show("当前没有可用的输入通道用于连接此类型传感器！");
                return false;
            }
            return ConnnectSensorWithInputPort(cSensor, cInputPort);
        }
        /// <summary>
        /// 创建传感器时链接输入通道
        /// </summary>
        public bool ConnnectSensorWithInputPort(CModuleBase cSensor, CModuleBase cInputPort)
        {
            // The line starts at the sensor's first input pin and ends at the port's first output
            // pin. Both pin lists must hold at least one pin, or the [0] index fails.
            cLineOpration.SetStartPin(cSensor.m_ListInput[0]);       //设置功能快出引脚
            cLineOpration.SetEndPin(cInputPort.m_ListOutput[0]);  //设置输入端口引脚
            // Unlike interactive wiring, both pins are set before CreateNewLine. LineConnecting is
            // then called with the sensor, and the method returns true whatever LineConnecting
            // reports.
            cLineOpration.CreateNewLine();

            cLineOpration.LineConnecting(cSensor);

            return true;
        }
        /// <summary>
        /// 创建控制器店连接输出端口
        /// </summary>
        public bool ConnnectExecutorWithOutPort(CModuleBase cExecutor, CModuleBase coutput)
        {
            // This mirrors the sensor case in the opposite direction: from the executor's first
            // output pin to the output port's first input pin. Both lists must be non-empty.
            cLineOpration.SetStartPin(cExecutor.m_ListOutput[0]);   //设置起始引脚
            cLineOpration.SetEndPin(coutput.m_ListInput[0]);   //设置结束引脚
            cLineOpration.CreateNewLine();

            cLineOpration.LineConnecting(cExecutor);

            return true;
        }
        /// <summary>
        /// 创建控制器时链接输出通道
        /// </summary>
        private bool OnConnnectExecutorWithOutPort(CModuleBase cExecutor)
        {
            // If no output port is free, the temporary executor is cancelled and false is
            // returned, so the caller skips creation confirmation.
            CModuleOutputPort cOutput = cFbOperation.GetAvailableOutputPort(cExecutor);
            if(cOutput == null)
            {
                cFbOperation.OnCreateNewItemCancel(cExecutor);
                System.Windows.MessageBox.Show("当前没有可用的输出通道！");
                return false;
            }

            return ConnnectExecutorWithOutPort(cExecutor, cOutput);
        }
        /// <summary>
        /// 创建新功能块
        /// </summary>
        private void CreateNewItemComfirm(CModuleBase cMod, System.Windows.Point pt)
        {
            // Finishes a creation that was paused outside the window. OnCreateNewItemConfirm
            // receives cMod by ref and may replace it. Both outcomes reset the three toolbox flags
            // and deselect the module, but only success refreshes all lines. Setting cMod to null
            // clears only this parameter, not the caller's fB.
            if (cFbOperation.OnCreateNewItemConfirm(pt, ref cMod))
            {
                HandlerInfo.IsCreateNewItem = false;
                HandlerInfo.IsLeaveToolBox = false;
                HandlerInfo.ToolboxSelectedItem = null;
                if (cMod != null)
                {                    cMod.IsSelected = false;
                    cMod = null;
                }
                VisualRectControl(pt);
                cLineOpration.RefreshAllLine();
            }
            else
            {
                HandlerInfo.IsCreateNewItem = false;
                HandlerInfo.IsLeaveToolBox = false;
                HandlerInfo.ToolboxSelectedItem = null;
                if (cMod != null)
                {
                    cMod.IsSelected = false;
                    cMod = null;
                }
                VisualRectControl(pt);
            }
        }
        /// <summary>
        /// 拖拽功能块
        /// </summary>
        private void ItemDragComfirm(CModuleBase cMod, System.Windows.Point pt)
        {
            // Commits the drag of the field fB at pt. The cursor is updated and all lines are
            // refreshed whether or not OnDrag_Confirm accepts the position; only the order of
            // those two calls differs.
            if (cFbOperation.OnDrag_Confirm(pt, fB))
            {
                cLineOpration.RefreshAllLine();
                VisualRectControl(pt);
            }
            else
            {
                VisualRectControl(pt);
                cLineOpration.RefreshAllLine();
            }
        }
        /// <summary>
        /// 根据鼠标的坐标来选择功能块
        /// </summary>
        private void SelectRectControl(System.Windows.Point point)
        {
            // While the left button is held, this only makes the rectangle visible and does not
            // select anything yet.
            if(System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                m_RectangleSelect.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            //根据选择框的矩形的大小来判断选择
            cFbOperation.SelectModuleByRect(m_RectangleSelect);
            // The rectangle is reset after selection so the next rubber-band drag does not start
            // from, or select with, stale geometry.
            System.Windows.Controls.Canvas.SetLeft(m_RectangleSelect, 0);
            System.Windows.Controls.Canvas.SetTop(m_RectangleSelect, 0);
            m_RectangleSelect.Width = 0;
            m_RectangleSelect.Height = 0;
            m_RectangleSelect.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// 根据鼠标状态设置光标
        /// </summary>
        private void VisualRectControl(System.Windows.Point point)
        {
            //左键按住不放才能到这里
            if(System.Windows.Input.Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                // With the button released, any override is dropped so the normal cursor returns.
                System.Windows.Input.Mouse.OverrideCursor = null;
                return;
            }

            // Dragging outside the window shows the "No" cursor. Inside the window the cursor is
            // left unchanged.
            if(HandlerInfo.IsLeaveWindow)
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.No;
                return;
            }            
        }
        /// <summary>
        /// 更新多选框
        /// </summary>
        private void UpdateDragSeleRect(System.Windows.Point pt1, System.Windows.Point pt2)
        {
            //计算选择框的坐标和大小
            double left, top, width, height;
            // Normalises two corners into a top-left point and non-negative size, so dragging in
            // any direction works. Example: start (100,50) and current (40,80) give left 40, width
            // 60, top 50, height 30.
            if (pt2.X < pt1.X)
            {
                left = pt2.X;
                width =pt1.X - pt2.X;
            }
            else
            {
                left = pt1.X;
                width = pt2.X - pt1.X;
            }

            if (pt2.Y < pt1.Y)
            {
                top = pt2.Y;
                height = pt1.Y - pt2.Y;
            }
            else
            {
                top = pt1.Y;
                height = pt2.Y - pt1.Y;
            }
            // Canvas.SetLeft and SetTop position the rectangle only if its parent panel is a
            // Canvas.
            System.Windows.Controls.Canvas.SetLeft(m_RectangleSelect, left);
            System.Windows.Controls.Canvas.SetTop(m_RectangleSelect, top);
            m_RectangleSelect.Width = width;
            m_RectangleSelect.Height = height;
        }
        /// <summary>
        /// 状态机处理
        /// </summary>
        public void Handler()
        {
            // The pointer position is read once per call relative to the workspace. MultiSelect
            // and PreCancelCreateModule read it again.
            System.Windows.Point mousePosition = System.Windows.Input.Mouse.GetPosition (control);
            // Each call handles one recorded mouse event for the current state. Delete-key checks
            // in idle, WorkViewSelected and MultiSelect_Succeed take precedence over the mouse
            // event.
            switch (_state)
            {
                case StateMachine.idle:
                    // Idle always clears any cursor override left by a previous mode.
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    //判断是否删除
                    if (HandlerInfo.IsDeleteKeyDown)
                    {
                        // Deletes every selected module and then empties the selection list. This
                        // class never resets IsDeleteKeyDown, so while it stays set, every idle
                        // call runs this branch.
                        if (cFbOperation.m_cMultiSelectList.m_selectedModules.Count != 0)
                        {
                            cFbOperation.DeleteModule(cFbOperation.m_cMultiSelectList.m_selectedModules);
                            cFbOperation.m_cMultiSelectList.m_selectedModules.Clear();
                        }
                        state = StateMachine.idle;
                        break;
                    }
                    switch (HandlerInfo.MouseState)
                    {
                        case MouseState.MouseMove:
                            state = StateMachine.idle;
                            break;
                        case MouseState.MouseDown:
                            {
                                // A click in the work panel is tested in priority order: a pin
                                // first, then a module, and otherwise empty space.
                                if (HandlerInfo.IsEnterWorkPanel)
                                {
                                    CModuleBase.CSubPin cPin = null;      //初始化鼠标选择的线索引引脚为空
                                    if (cLineOpration.IfAnyPinSelected(ref cPin))         //如果有功能块引脚被选中
                                    {
                                        // Only the start pin is set here. The end pin is chosen on
                                        // MouseUp in the Lining state, and the setter switches to
                                        // the pen cursor.
                                        cLineOpration.SetStartPin(cPin);   //配置线起始引脚
                                        cLineOpration.CreateNewLine();                          //创建新的一条线
                                        state = StateMachine.Lining;
                                        HandlerInfo.IsLining = true;
                                        break;
                                    }
                                    else if (cFbOperation.IfAnyModuleSelected())  //如果是功能块被选中
                                    {
                                        // The first selected module becomes the drag target.
                                        // fromPoint keeps its original Left and Top, and
                                        // mousePositionOnModule keeps the grab offset inside it,
                                        // which WorkViewDrag subtracts so the module stays under
                                        // the pointer at the same spot.
                                        fB = cFbOperation.m_cMultiSelectList.m_selectedModules[0];
                                        fromPoint.X = fB.Left;
                                        fromPoint.Y = fB.Top;
                                        mousePositionOnModule = System.Windows.Input.Mouse.GetPosition(fB);
                                        state = StateMachine.WorkViewSelected;
                                        break;
                                    }
                                    else
                                    {
                                        // A click on empty space starts a rubber-band selection
                                        // from this point. With the button down, SelectRectControl
                                        // only shows the rectangle.
                                        this.StartPoint = System.Windows.Input.Mouse.GetPosition(control);
                                        state = StateMachine.MultiSelect;
                                        this.SelectRectControl(StartPoint);
                                    }
                                    break;
                                 }
                                else if (HandlerInfo.ToolboxSelectedItem != null)
                                {
                                    // A press outside the work panel with a toolbox item chosen
                                    // begins the drag-from-toolbox path.
                                    state = StateMachine.ModulesListSelected;
                                    break;
                                }
                                else
                                    state = StateMachine.idle;
                                break;
                            }
                        case MouseState.MouseUp:
                            state = StateMachine.idle;
                            break;
                        default:
                            state = StateMachine.idle;
                            break;
                    }
                    break;
                case StateMachine.ModulesListSelected:
                    switch (HandlerInfo.MouseState)
                    {
                        case MouseState.MouseMove:
                            // Creation starts only once the pointer has left the toolbox, entered
                            // the work panel and still has the left button held. Until then the
                            // state stays ModulesListSelected.
                            if (HandlerInfo.IsLeaveToolBox && HandlerInfo.IsEnterWorkPanel && System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)        //如果鼠标已经移出工具箱并且进入工作区
                            {
                                // The current selection is cleared so the new module is the only
                                // one involved.
                                cFbOperation.ClearAllSelected();
                                if (HandlerInfo.ToolboxSelectedItem == null)
                                {
                                    // The toolbox item must still be set at this point. Otherwise
                                    // a plain Exception is thrown out of Handler.
                                    throw new Exception();
                                }
                                String name = HandlerInfo.ToolboxSelectedItem.Name;
                                // CreateNewItem builds the module from the toolbox item's Name and
                                // returns it through fB. The state moves to CreateTemporayModule
                                // even if it returns false; only IsCreateNewItem depends on the
                                // result.
                                if (cFbOperation.CreateNewItem(name, ref fB))
                                {
                                    HandlerInfo.IsCreateNewItem = true;
                                }
                                state = StateMachine.CreateTemporayModule;
                            }
                            else
                            {
                                state = StateMachine.ModulesListSelected;
                            }
                            break;
                        case MouseState.MouseDown:
                            if (HandlerInfo.ToolboxSelectedItem != null)
                            {
                                state = StateMachine.ModulesListSelected;
                            }
                            else
                            {
                                state = StateMachine.idle;
                            }
                            break;
                        case MouseState.MouseUp:
                            // Releasing before reaching the work panel abandons the toolbox drag.
                            HandlerInfo.IsCreateNewItem = false;
                            state = StateMachine.idle;
                            break;
                        default:
                            state = StateMachine.idle;
                            break;
                    }
                    break;
                case StateMachine.CreateTemporayModule:
                    switch (HandlerInfo.MouseState)
                    {
                        case MouseState.MouseMove:
                            // The temporary module follows the pointer. The toolbox check comes
                            // before the window check, so moving back over the toolbox wins.
                            if (cFbOperation.OnCreateNewItem(mousePosition, fB))
                            {
                                VisualRectControl(mousePosition);
                            }
                            if (!HandlerInfo.IsLeaveToolBox)
                            {
                                // Returning to the toolbox does not cancel at once.
                                // PreCancelCreateModule keeps tracking and cancels only if the
                                // button is released there.
                                state = StateMachine.PreCancelCreateModule;
                                break;
                            }
                            if (HandlerInfo.IsLeaveWindow)
                            {
                                // Leaving the window pauses creation and records this state so
                                // DragPause can resume or confirm it.
                                state = StateMachine.DragPause;
                                leaveWindowLastState = StateMachine.CreateTemporayModule;
                            }
                            break;
                        case MouseState.MouseDown:
                            state = StateMachine.CreateTemporayModule;
                            break;
                        case MouseState.MouseUp:
                            // The state is set to idle first, so the early breaks after a failed
                            // port connection still leave the machine idle. In that case the
                            // helper has already cancelled the module.
                            state = StateMachine.idle;
                            // The runtime type decides the wiring: sensors get an input port and
                            // executors get an output port. Other modules are confirmed without
                            // automatic wiring.
                            if (fB is CModuleBase_Sensor)                //如果是传感器，那么需要马上链接输入通道和它
                            {
                                if(!OnConnnectSensorWithInputPort(fB))       //链接输入通道
                                {
                                    break;
                                }
                            }
                            else if(fB is CModuleBase_Executor)    //如果是控制器，那么需要链接到输出端口
                            {
                                if(!OnConnnectExecutorWithOutPort(fB))    //链接输出通道
                                {
                                    break;
                                }
                            }
                            // Confirmation runs after the automatic wiring. On success the module
                            // is deselected, fB is released and all lines are redrawn. On failure
                            // it is only deselected and released.
                            if (cFbOperation.OnCreateNewItemConfirm(mousePosition, ref fB))
                            {
                                if (fB != null)
                                {                                    fB.IsSelected = false;
                                    fB = null;
                                }
                                VisualRectControl(mousePosition);
                                cLineOpration.RefreshAllLine();
                            }
                            else
                            {
                                if (fB != null)
                                    fB.IsSelected = false;
                                fB = null;
                                VisualRectControl(mousePosition);
                            }

                            // The toolbox flags are reset on both confirmation outcomes, so the
                            // next toolbox drag starts clean.
                            HandlerInfo.IsCreateNewItem = false;
                            HandlerInfo.IsLeaveToolBox = false;
                            HandlerInfo.ToolboxSelectedItem = null;
                            break;
                        default:
                            state = StateMachine.idle;
                            break;
                    }
                    break;
                case StateMachine.WorkViewSelected:                                       //选中功能块时状态
                    // Delete in the single-selection state removes all selected modules and
                    // returns to idle.
                    if (HandlerInfo.IsDeleteKeyDown)                                         //如果是“del”键按下
                    {
                        if(cFbOperation.m_cMultiSelectList.m_selectedModules.Count != 0)
                        {
                           cFbOperation.DeleteModule(cFbOperation.m_cMultiSelectList.m_selectedModules);
                           cFbOperation.m_cMultiSelectList.m_selectedModules.Clear();
                        }
                        state = StateMachine.idle;
                        break;
                    }
                    switch (HandlerInfo.MouseState)
                    {
                        case MouseState.MouseMove:
                            {
                                // Dragging begins only on a move with the left button held and a
                                // module type that IsAllowDrag permits. Ports and lines therefore
                                // stay selected but never move.
                                if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed
                &&IsAllowDrag(fB))     //左键按下
                                {
                                    // The pointer and module start positions are saved before the
                                    // state becomes WorkViewDrag, so CFbOperation can measure the
                                    // drag from them.
                                    cFbOperation.SaveLastPoint(mousePosition);
                                    cFbOperation.SaveModuleLastPoint(fB);
                                    state = StateMachine.WorkViewDrag;
                                }
                                else
                                {
                                    state = StateMachine.WorkViewSelected;
                                }
                            }
                            break;
                        case MouseState.MouseDown:
                            state = StateMachine.WorkViewSelected;
                            break;
                        case MouseState.MouseUp:
                            state = StateMachine.idle;
                            break;
                        default:
                            state = StateMachine.idle;
                            break;
                    }
                    break;
                case StateMachine.WorkViewDrag:
                    switch (HandlerInfo.MouseState)
                    {
                        case MouseState.MouseMove:
                            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)  //左键按下
                            {
                                // This local hides the field of the same name. Subtracting the
                                // grab offset gives the module's new top-left: pointer (200,150)
                                // with grab offset (30,10) gives (170,140).
                                System.Windows.Point CurrentPoint = new System.Windows.Point(mousePosition.X - mousePositionOnModule.X, mousePosition.Y - mousePositionOnModule.Y);
                                if (cFbOperation.OnDrag(CurrentPoint, fB))              //如果创建功能块时进行拖动
                                {
                                    VisualRectControl(CurrentPoint);
                                    // Lines attached to fB are redrawn only when OnDrag accepts
                                    // the new position.
                                    cLineOpration.LineMoving(fB);                       //更新线
                                }
                            }
                            else                                                    //左键没有按下
                            {
                                {
                                    // If the button is already up on a move, the drag is committed
                                    // here at the raw pointer position, without the grab-offset
                                    // correction used above.
                                    cFbOperation.OnDrag_Confirm(mousePosition, fB);
                                    VisualRectControl(mousePosition);
                                    cLineOpration.RefreshAllLine();
                                    state = StateMachine.idle;
                                    break;
                                }
                            }
                            // Leaving the window pauses the drag. Entering the delete area
                            // switches to the DeleteModule state.
                            if (HandlerInfo.IsLeaveWindow)
                            {
                                state = StateMachine.DragPause;
                                leaveWindowLastState = StateMachine.WorkViewDrag;
                            }
                            else
                            {
                                state = StateMachine.WorkViewDrag;
                                if (HandlerInfo.IsEnterDeleteBase)
                                    state = StateMachine.DeleteModule;
                            }
                            break;
                        case MouseState.MouseDown:
                            state = StateMachine.WorkViewDrag;
                            break;
                        case MouseState.MouseUp:
                            // MouseUp commits at the raw pointer position through the same helper
                            // DragPause uses.
                            ItemDragComfirm(fB, mousePosition);
                            state = StateMachine.idle;
                            break;
                        default:
                            state = StateMachine.idle;
                            break;
                    }
                    break;
                case StateMachine.Lining:
                    switch (HandlerInfo.MouseState)
                    {
                        case MouseState.MouseMove:
                            // The loose end of the new line follows the pointer.
                            cLineOpration.LineMoving(System.Windows.Input.Mouse.GetPosition(control));
                            state = StateMachine.Lining;
                            break;
                        case MouseState.MouseDown:
                            state = StateMachine.Lining;
                            break;
                        case MouseState.MouseUp:
                            CModuleBase.CSubPin endPin = null;      //临时变量，记录鼠标松开时选择的引脚
                            // Any of three failures deletes the half-built line: no pin under the
                            // pointer, SetEndPin rejecting the pin, or LineConnecting failing for
                            // the field fB.
                            if (!cLineOpration.IfAnyPinSelected(ref endPin))      //检查是否有引脚被选中
                            {
                                cLineOpration.Line_Delete();
                            }
                            else if(!cLineOpration.SetEndPin(endPin))                            //设置终点设置相连的引脚
                            {
                                cLineOpration.Line_Delete();
                            }
                            else if(!cLineOpration.LineConnecting(fB))                          //设置终点之后，获取更新坐标以及创建依赖关系
                            {
                                cLineOpration.Line_Delete();
                            }
                           // Every MouseUp path ends here, and the setter drops the pen cursor
                           // because the state leaves Lining.
                           state = StateMachine.idle;
                            HandlerInfo.IsLining = false;
                            break;
                        default:
                            break;
                    }
                    break;
                case StateMachine.MultiSelect: 
                    // The field is refreshed on each call so the clamp below works on the current
                    // pointer.
                    CurrentPoint = System.Windows.Input.Mouse.GetPosition(control);   //传入坐标获取实时坐标
                    switch (HandlerInfo.MouseState)
                    {
                        case MouseState.MouseMove:
                            {
                                //边界坐标控制
                                if (CurrentPoint.X < 0)   { CurrentPoint.X = 0; }
                                // The corner is clamped to the workspace. For example, with
                                // ActualWidth 800, x values of -20 and 850 become 0 and 800.
                                if (CurrentPoint.X > control.ActualWidth) { CurrentPoint.X = control.ActualWidth; }
                                if (CurrentPoint.Y < 0)    { CurrentPoint.Y = 0; }
                                if (CurrentPoint.Y > control.ActualHeight) { CurrentPoint.Y = control.ActualHeight; }
                                // While the button is held this only shows the rectangle. If the
                                // button is already released, it applies the selection and resets
                                // the rectangle, and the state then goes to idle rather than
                                // MultiSelect_Succeed.
                                this.SelectRectControl(CurrentPoint);
                                if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                                {
                                    this.UpdateDragSeleRect(StartPoint, CurrentPoint);
                                }
                                else
                                {
                                    //如果鼠标左键已经松开
                                    state = StateMachine.idle;
                                }
                                break;
                            }
                        case MouseState.MouseDown:
                            state = StateMachine.MultiSelect;
                            break;
                        case MouseState.MouseUp:
                            {
                                // The button is up by now, so this applies the selection. The
                                // machine enters MultiSelect_Succeed only if at least one module
                                // was caught.
                                this.SelectRectControl(CurrentPoint);
                                if (cFbOperation.m_cMultiSelectList.m_selectedModules.Count != 0)
                                {
                                    state = StateMachine.MultiSelect_Succeed;
                                }
                                else                 
                                {
                                    state = StateMachine.idle;
                                }
                                break;
                            }
                        default:
                            break;
                    }
                    break;
                case StateMachine.MultiSelect_Succeed:                                 //多选状态
                    // If the list is empty, fB is deleted as a fallback. Both paths end in idle.
                    if (HandlerInfo.IsDeleteKeyDown)                                   //如果是“del”键按下
                    {
                        if (cFbOperation.m_cMultiSelectList.m_selectedModules.Count != 0)
                        {
                            cFbOperation.DeleteModule(cFbOperation.m_cMultiSelectList.m_selectedModules);
                            cFbOperation.m_cMultiSelectList.m_selectedModules.Clear();
                        }
                        else if(fB != null)
                        {
                            cFbOperation.DeleteModule(fB);
                        }
                        state = StateMachine.idle;
                        break;
                    }
                    switch (HandlerInfo.MouseState)
                    {
                        case MouseState.MouseMove:
                            {
                                if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)         //左键按下
                                {
                                    // The anchor point for moving every selected module is
                                    // recorded before switching to MultiDrag.
                                    cFbOperation.SavePointMultiDrag(mousePosition);
                                    state = StateMachine.MultiDrag; //状态转移
                                }    
                                else
                                {
                                    state = StateMachine.MultiSelect_Succeed;
                                }
                            }
                            break;
                        case MouseState.MouseDown:
                            if (HandlerInfo.IsEnterWorkPanel)
                            {
                                CModuleBase.CSubPin selectedpin = null;      //初始化鼠标选择的线索引引脚为空
                                // Pressing on a pin starts wiring even while a group is selected,
                                // in the same way as from idle.
                                if (cLineOpration.IfAnyPinSelected(ref selectedpin))         //如果有功能块引脚被选中
                                {
                                    cLineOpration.SetStartPin(selectedpin);   //配置线起始引脚
                                    cLineOpration.CreateNewLine();                          //创建新的一条线
                                    state = StateMachine.Lining;
                                    HandlerInfo.IsLining = true;
                                    break;
                                }
                                else if (cFbOperation.IfAnyModuleSelected())  //如果是功能块被选中，保持多选状态
                                {
                                    // Clicking a module leaves the state unchanged, so the group
                                    // stays selected for a drag.
                                    break;
                                }
                                else if (cFbOperation.CheckIfSelectNull())  //如果点击该区域不是控件而是空白区域
                                {
                                    // An empty-area click records the point and keeps the group
                                    // selection.
                                    cFbOperation.SaveLastPoint(mousePosition);
                                    state = StateMachine.MultiSelect_Succeed;
                                }
                                else
                                {
                                    // This starts a new rubber band from here without first
                                    // showing the rectangle, unlike the idle path.
                                    this.StartPoint = System.Windows.Input.Mouse.GetPosition(control);
                                    state = StateMachine.MultiSelect;
                                }
                            }
                            else if (HandlerInfo.ToolboxSelectedItem != null)
                            {
                                state = StateMachine.ModulesListSelected;
                            }
                            break;
                        case MouseState.MouseUp:
                            // Releasing keeps the group selected.
                            state = StateMachine.MultiSelect_Succeed;
                            break;
                        default:
                            break;
                    }
                    break;
                case StateMachine.MultiDrag: //多选拖拽
                    switch (HandlerInfo.MouseState)
                    {
                        case MouseState.MouseMove:
                            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                            {
                                // All selected modules move by the pointer's offset from the saved
                                // anchor. Their lines are updated in the loop below.
                                cFbOperation.OnMultiDrag(mousePosition);
                            }
                            else
                            {
                                // If the button is released during a move, the group position is
                                // committed and lines are redrawn, the same as a MouseUp.
                                cFbOperation.OnMultiDrag_Confirm(mousePosition);
                                cLineOpration.RefreshAllLine();
                                state = StateMachine.idle;
                                break;
                            }
                            foreach (CModuleBase cMod in cFbOperation.m_cMultiSelectList.m_selectedModules)
                            {
                                cLineOpration.LineMoving(cMod);
                            }
                            if (HandlerInfo.IsLeaveWindow)
                            {
                                // Leaving the window pauses the group drag and records it for
                                // DragPause.
                                state = StateMachine.DragPause;
                                leaveWindowLastState = StateMachine.MultiDrag;
                            }
                            else
                            {
                                state = StateMachine.MultiDrag;
                            }
                            break;
                        case MouseState.MouseUp:
                            // MouseUp commits the group move and redraws every line before
                            // returning to idle.
                            cFbOperation.OnMultiDrag_Confirm(mousePosition);
                            cLineOpration.RefreshAllLine();
                            state = StateMachine.idle;
                            break;
                        case MouseState.MouseDown:
                            state = StateMachine.MultiDrag;
                            break;
                        default:
                            break;
                    }
                    break;
                case StateMachine.PreCancelCreateModule:
                    switch (HandlerInfo.MouseState)
                    {
                        case MouseState.MouseMove:
                            // The temporary module keeps following the pointer over the toolbox.
                            // Moving back into the work panel resumes normal creation.
                            mousePosition = System.Windows.Input.Mouse.GetPosition(control);
                            if (cFbOperation.OnCreateNewItem(mousePosition, fB))
                            {
                                VisualRectControl(mousePosition);
                            }
                            state = StateMachine.PreCancelCreateModule;
                            if (HandlerInfo.IsLeaveToolBox && HandlerInfo.IsEnterWorkPanel)
                            {
                                state = StateMachine.CreateTemporayModule;
                            }
                            break;
                        case MouseState.MouseDown:
                            state = StateMachine.PreCancelCreateModule;
                            break;
                        case MouseState.MouseUp:
                            mousePosition = System.Windows.Input.Mouse.GetPosition(control);
                            // Releasing over the toolbox removes the temporary module.
                            cFbOperation.OnCreateNewItemCancel(fB);         //清除新创建的功能块
                            VisualRectControl(mousePosition);
                            state = StateMachine.idle;
                            break;
                        default:
                            state = StateMachine.idle;
                            break;
                    }
                    break;
                case StateMachine.DragPause:
                    {
                        // The paused state reacts only to moves. A held button resumes the
                        // interrupted state, and a released button commits it at the current
                        // position.
                        if (HandlerInfo.MouseState == MouseState.MouseMove)
                        {
                            switch (leaveWindowLastState)
                            {
                                case StateMachine.CreateTemporayModule:
                                    if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                                    {
                                        state = StateMachine.CreateTemporayModule;
                                    }
                                    else
                                    {
                                        this.CreateNewItemComfirm(fB, mousePosition);
                                        state = StateMachine.idle;
                                    }
                                    break;
                                case StateMachine.WorkViewDrag:
                                    if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                                    {
                                        state = StateMachine.WorkViewDrag;
                                    }
                                    else if (System.Windows.Input.Mouse.RightButton == System.Windows.Input.MouseButtonState.Pressed)
                                    {
                                        state = StateMachine.WorkViewDrag;
                                    }
                                    else
                                    {
                                        this.ItemDragComfirm(fB, mousePosition);
                                        state = StateMachine.idle;
                                    }
                                    break;
                                case StateMachine.MultiDrag:
                                    if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                                    {
                                        state = StateMachine.MultiDrag;
                                    }
                                    else
                                    {
                                        // A paused group drag is committed in the same way as in
                                        // MultiDrag.
                                        cFbOperation.OnMultiDrag_Confirm(mousePosition);
                                        cLineOpration.RefreshAllLine();
                                        state = StateMachine.idle;
                                    }
                                    break;
                                default:
                                    break;

                            }
                            // Cleared after each handled move so a stale value cannot resume an
                            // earlier drag. If no state was recorded, the machine stays in
                            // DragPause.
                            leaveWindowLastState = StateMachine.idle;
                        }
                    }
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// 判断当前功能块是否允许拖拽，判断功能块属性
        /// </summary>
        private bool IsAllowDrag(CModuleBase cModuleBase)
        {
            // Ports and lines are fixed in place. Every other CModuleBase subtype may be dragged.
            // Only WorkViewSelected uses this check.
            if (cModuleBase is CModuleInputPort || cModuleBase is CModuleOutputPort || cModuleBase is CModuleLine)
            {
                return false;
            }
            return true;
        }
    }
}

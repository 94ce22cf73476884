/*
 * Runs a mouse-driven state machine for a WPF work canvas: each call to Handler reads the shared
 * static HandlerInfo flags and the live mouse buttons, then advances one step through creating a
 * module from the toolbox, selecting and dragging one module, rubber-band selecting and dragging a
 * group, drawing a line between pins, or deleting the selection. Geometry and model changes are
 * handed to CFbOperation, line work to CLineOperation and line removal to CModCollection, while
 * CRootHandler only keeps the state, the module in flight (fB) and the drag bookkeeping between
 * calls. Two canvas rectangles are driven from here: one previews where a module will land, the
 * other is the rubber band. Sensor modules get an automatic line to an input port whenever they
 * are placed, moved, or restored by undo or redo. HandlerInfo must already describe the current
 * mouse event when Handler is called, because the handler never reads event arguments itself.
 */
using System;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SaftyRelay8901.Database;

namespace SaftyRelay8901.WorkviewOperation
{
    /// <summary>
    /// Keeps the interaction state between successive Handler calls; the six collaborators passed
    /// to the constructor are stored as they are and used for every later step.
    /// </summary>
    class CRootHandler
    {
        CLineOperation cLineOpration;
        CFbOperation cFbOperation;
        CModCollection m_cModuleCollection;
        /// <summary>
        /// The suggest rectangle is the placement preview that follows a module being created or
        /// dragged; the select rectangle is the rubber band drawn during multi-select and is reset
        /// to zero size when hidden.
        /// </summary>
        Rectangle m_RectangleSuggest, m_RectangleSelect;
        /// <summary>
        /// Backing field for state; all transitions go through the state property so that the
        /// cursor stays in step with line drawing.
        /// </summary>
        private StateMachine _state;
        ItemsControl control;
        public CRootHandler(ItemsControl m_control, Rectangle rectangleSuggest, Rectangle rectangleSelect, CLineOperation cLine, CFbOperation cFb, CModCollection cMCollect)
        {
            control = m_control;
            m_RectangleSuggest = rectangleSuggest;
            m_RectangleSelect = rectangleSelect;
            cLineOpration = cLine;
            cFbOperation = cFb;
            m_cModuleCollection = cMCollect;
        }
        /// <summary>
        /// The setter compares the new value with the old one before storing it: entering Lining
        /// switches the global cursor to a pen, leaving Lining clears the override, and any other
        /// transition leaves the cursor alone, so Lining to Lining keeps the pen.
        /// </summary>
        private StateMachine state
        {
            get
            {
                return _state;
            }
            set
            {
                /*当鼠标进入连线状态时改变鼠标显示样式*/
                if (value == StateMachine.Lining)
                {
                    Mouse.OverrideCursor = Cursors.Pen;
                }
                else if (_state == StateMachine.Lining)
                {
                    Mouse.OverrideCursor = null;
                }
                _state = value;
            }
        }
        Point StartPoint;//多选矩形起始点
        Point CurrentPoint;//多选矩形终止点
        /// <summary>
        /// Module currently being created, dragged or used when a line is finished; it starts as a
        /// fresh CModuleBase rather than null, and it is set to null after a creation is confirmed
        /// or rejected.
        /// </summary>
        CModuleBase fB = new CModuleBase();
        /// <summary>
        /// Records the selected module's Left and Top at the moment the button goes down on it.
        /// </summary>
        public Point fromPoint = new Point();
        /// <summary>
        /// Grab offset of the mouse inside the pressed module, subtracted during a drag so the
        /// module keeps the same point under the cursor instead of jumping its top-left corner to
        /// the mouse.
        /// </summary>
        Point mousePositionOnModule = new Point();
        /// <summary>
        /// Remembers which drag (create, single or multi) was interrupted when the mouse left the
        /// window, so DragPause knows whether to resume it or confirm it; it is reset to idle after
        /// each move handled in DragPause.
        /// </summary>
        private StateMachine leaveWindowLastState;
        /// <summary>
        /// Starts from the sensor's first input sub-pin and asks cFbOperation which input port the
        /// sensor should feed; if none is found it returns with only the start pin set and no line
        /// created. Otherwise the port's first output sub-pin becomes the end pin, the line is
        /// created and connected for this sensor, and the sensor's net image is shown. The pins are
        /// held inside cLineOpration, so SetStartPin and SetEndPin must come before CreateNewLine
        /// and LineConnecting.
        /// </summary>
        void ConnnectSensorWithInputPort(CModuleBase cSensor)
        {
            cLineOpration.SetStartPin(cSensor.m_ListInput[0]);
            CModuleInputPort cInputPort = cFbOperation.GetInterestedInputPort(cSensor);
            if (cInputPort == null)
            {
                return;
            }
            cLineOpration.SetEndPin(cInputPort.m_ListOutput[0]);
            cLineOpration.CreateNewLine();
            cLineOpration.LineConnecting(cSensor);
            cSensor.NetImageVisibility = Visibility.Visible;
        }
        /// <summary>
        /// Finishes a creation when the button is released while the creation drag is paused
        /// outside the window. On success a sensor is wired to its input port and all lines are
        /// redrawn; in both outcomes the toolbox flags are cleared, the module is deselected and
        /// the preview rectangle is updated.
        /// </summary>
        void CreateNewItemComfirm(CModuleBase cMod, Point pt)
        {
            if (cFbOperation.OnCreateNewItemConfirm(pt, ref cMod))
            {
                if (cMod is CModuleBase_Sensor)
                {
                    ConnnectSensorWithInputPort(cMod);
                }
                HandlerInfo.IsCreateNewItem = false;
                HandlerInfo.IsLeaveToolBox = false;
                HandlerInfo.ToolboxSelectedItem = null;
                if (cMod != null)
                {
                    cMod.IsSelected = false;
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
        /// Moves a sensor's automatic link: it takes the line attached to the sensor's first input
        /// sub-pin, removes it from the module collection, and connects the sensor again to
        /// whatever input port cFbOperation now picks. If any step throws, for example when cSensor
        /// is null, the exception is discarded and the remaining steps are skipped, so callers
        /// never see a failure.
        /// </summary>
        public void RebuildSensorConnection(CModuleBase_Sensor cSensor)
        {
            try
            {
                CModuleLine cLine = cSensor.m_ListInput[0].GetModuleConnected() as CModuleLine;
                m_cModuleCollection.DeleteModule(cLine);
                ConnnectSensorWithInputPort(cSensor);
            }
            catch { }
        }
        /// <summary>
        /// Completes a single-module drag at pt: when cFbOperation accepts the new position, a
        /// moved sensor gets its link rebuilt, since a new place may pick a different input port.
        /// Both outcomes redraw all lines and update the preview rectangle.
        /// </summary>
        void ItemDragComfirm(CModuleBase cMod, Point pt)
        {
            if (cFbOperation.OnDrag_Confirm(pt, cMod))
            {
                if (cMod is CModuleBase_Sensor)
                {
                    RebuildSensorConnection(cMod as CModuleBase_Sensor);
                }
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
        /// While the left button is held this only makes the rubber band visible. Once it is
        /// released, the rectangle is passed to SelectModuleByRect while its bounds are still in
        /// place, and only then moved to 0,0, shrunk to zero size and hidden, so the next selection
        /// starts from an empty band.
        /// </summary>
        private void SelectRectControl(Point point)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                m_RectangleSelect.Visibility = Visibility.Visible;
            }
            else
            {
                cFbOperation.SelectModuleByRect(m_RectangleSelect);
                Canvas.SetLeft(m_RectangleSelect, 0);
                Canvas.SetTop(m_RectangleSelect, 0);
                m_RectangleSelect.Width = 0;
                m_RectangleSelect.Height = 0;
                m_RectangleSelect.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// With the button released it clears the cursor override and hides the preview. With the
        /// button held outside the window it hides the preview and shows the No cursor. Otherwise
        /// cFbOperation may move or resize the preview rectangle through the ref argument, and the
        /// cursor becomes a cross only when that call returns true; on false the cursor is left as
        /// it was.
        /// </summary>
        private void VisualRectControl(Point point)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Mouse.OverrideCursor = null;
                m_RectangleSuggest.Visibility = Visibility.Hidden;
                return;
            }
            if (HandlerInfo.IsLeaveWindow)
            {
                m_RectangleSuggest.Visibility = Visibility.Hidden;
                Mouse.OverrideCursor = Cursors.No;
            }
            else
            {
                if (cFbOperation.VisualRectControl(ref m_RectangleSuggest, point, fB))
                {
                    Mouse.OverrideCursor = Cursors.Cross;
                }
            }

        }
        /// <summary>
        /// Input ports, output ports and lines cannot be dragged on their own; any other module
        /// type can. A null module matches none of the type tests and so returns true.
        /// </summary>
        private bool IsAllowDrag(CModuleBase cModuleBase)
        {

            if (cModuleBase is CModuleInputPort || cModuleBase is CModuleOutputPort || cModuleBase is CModuleLine)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Turns two arbitrary corners into a top-left position and a positive size, so the band
        /// works in every drag direction. Example: start (100,80) and current (40,120) give Left
        /// 40, Top 80, Width 60, Height 40.
        /// </summary>
        private void UpdateDragSeleRect(Point pt1, Point pt2)
        {
            double Left;
            if (pt2.X < pt1.X)
            {
                Left = pt2.X;
            }
            else
            {
                Left = pt1.X;
            }
            double Top;
            if (pt2.Y < pt1.Y)
            {
                Top = pt2.Y;
            }
            else
            {
                Top = pt1.Y;
            }
            double Width = Math.Abs(pt2.X - pt1.X);
            double Height = Math.Abs(pt2.Y - pt1.Y);
            Canvas.SetLeft(m_RectangleSelect, Left);
            Canvas.SetTop(m_RectangleSelect, Top);
            m_RectangleSelect.Width = Width;
            m_RectangleSelect.Height = Height;
        }
        /// <summary>
        /// Performs one transition per call; pt is the mouse position relative to the canvas
        /// control, read once at entry and shared by most states. Each state branches on
        /// HandlerInfo.MouseState, and many branches assign the state they are already in, which
        /// only matters for the cursor logic in the setter.
        /// </summary>
        public void Handler()
        {
            Point pt = Mouse.GetPosition(control);
            switch (state)
            {
                case StateMachine.idle:
                    {
                        // Idle always drops any cursor override left by a previous drag.
                        Mouse.OverrideCursor = null;
                        // The Delete key takes priority over the mouse in this call: every
                        // selected module is deleted, the selection list is emptied, and the mouse
                        // state is not examined.
                        if (HandlerInfo.IsDeleteKeyDown)
                        {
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
                                // A press inside the work panel is resolved in order: a pin under
                                // the cursor starts a line, otherwise a selected module starts a
                                // possible drag, otherwise empty space starts a rubber band.
                                if (HandlerInfo.IsEnterWorkPanel)
                                {
                                    CModuleBase.CSubPin cPin = null;
                                    if (cLineOpration.IfAnyPinSelected(ref cPin))
                                    {
                                        // Only the start pin is known at press time; the end pin
                                        // is decided on release in the Lining state. Setting
                                        // Lining through the property switches the cursor to a
                                        // pen.
                                        cLineOpration.SetStartPin(cPin);
                                        cLineOpration.CreateNewLine();
                                        state = StateMachine.Lining;
                                        HandlerInfo.IsLining = true;
                                    }
                                    else
                                    {
                                        if (cFbOperation.IfAnyModuleSelected())
                                        {
                                            // The first module in the selection list becomes the
                                            // drag subject, and the mouse offset inside it is
                                            // taken now so a later drag keeps that offset.
                                            fB = cFbOperation.m_cMultiSelectList.m_selectedModules[0];
                                            fromPoint.X = fB.Left;
                                            fromPoint.Y = fB.Top;
                                            mousePositionOnModule = Mouse.GetPosition(fB);
                                            state = StateMachine.WorkViewSelected;
                                        }
                                        else
                                        {
                                            // The press point anchors the rubber band;
                                            // SelectRectControl makes the band visible because the
                                            // button is down.
                                            StartPoint = Mouse.GetPosition(control);
                                            state = StateMachine.MultiSelect;
                                            SelectRectControl(StartPoint);
                                        }
                                    }
                                }
                                else
                                {
                                    // A press outside the panel with a toolbox item chosen
                                    // prepares a creation drag; with no item the state is left
                                    // unchanged.
                                    if (HandlerInfo.ToolboxSelectedItem != null)
                                    {
                                        state = StateMachine.ModulesListSelected;
                                    }

                                }
                                break;
                            case MouseState.MouseUp:
                                state = StateMachine.idle;
                                break;
                            default:
                                state = StateMachine.idle;
                                break;
                        }
                    }
                    break;
                case StateMachine.ModulesListSelected:
                    {
                        switch (HandlerInfo.MouseState)
                        {
                            case MouseState.MouseMove:
                                // The temporary module is created only after the cursor has left
                                // the toolbox, entered the panel and the button is still held; the
                                // previous selection is cleared first.
                                if ((HandlerInfo.IsLeaveToolBox) && (HandlerInfo.IsEnterWorkPanel) && (Mouse.LeftButton == MouseButtonState.Pressed))
                                {
                                    cFbOperation.ClearAllSelected();
                                    // A missing toolbox item raises a plain Exception here, which
                                    // propagates out of Handler.
                                    string Model = (HandlerInfo.ToolboxSelectedItem == null) ? throw new Exception() : HandlerInfo.ToolboxSelectedItem.Name;
                                    // CreateNewItem may replace fB through the ref argument, and
                                    // IsCreateNewItem is raised only on success, but the state
                                    // moves to CreateTemporayModule either way.
                                    if (cFbOperation.CreateNewItem(Model, ref fB))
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
                                // Releasing before the creation drag has started abandons it and
                                // returns to idle.
                                HandlerInfo.IsCreateNewItem = false;
                                state = StateMachine.idle;
                                break;
                            default:
                                state = StateMachine.idle;
                                break;
                        }
                    }
                    break;
                case StateMachine.CreateTemporayModule:
                    {
                        switch (HandlerInfo.MouseState)
                        {
                            case MouseState.MouseMove:
                                // The new module follows the cursor, and the preview rectangle is
                                // updated only when OnCreateNewItem accepts the position. A
                                // sensor's net image is hidden while it moves because its
                                // automatic link is only made on confirmation.
                                if (cFbOperation.OnCreateNewItem(pt, fB))
                                {
                                    VisualRectControl(pt);
                                }
                                CModuleBase_Sensor cSensor = fB as CModuleBase_Sensor;
                                if (cSensor != null)
                                {
                                    cSensor.NetImageVisibility = System.Windows.Visibility.Hidden;
                                }
                                // Moving back over the toolbox switches to PreCancelCreateModule,
                                // where a release cancels the creation; leaving the window pauses
                                // the drag and records which drag to resume.
                                if (!HandlerInfo.IsLeaveToolBox)
                                {
                                    state = StateMachine.PreCancelCreateModule;
                                }
                                else
                                {
                                    if (HandlerInfo.IsLeaveWindow)
                                    {
                                        state = StateMachine.DragPause;
                                        leaveWindowLastState = StateMachine.CreateTemporayModule;
                                    }
                                    else
                                    {
                                        state = StateMachine.CreateTemporayModule;
                                    }

                                }
                                break;
                            case MouseState.MouseDown:
                                state = StateMachine.CreateTemporayModule;
                                break;
                            case MouseState.MouseUp:
                                // State goes to idle before confirming, so the outcome of the
                                // confirmation does not change the next state.
                                state = StateMachine.idle;
                                if (cFbOperation.OnCreateNewItemConfirm(pt, ref fB))
                                {
                                    // A confirmed sensor subscribes to its undo/redo event so its
                                    // link is rebuilt after an undo or redo, is wired to its input
                                    // port, and has its net image shown again.
                                    if (fB is CModuleBase_Sensor)
                                    {
                                        (fB as CModuleBase_Sensor).EventAfter_UndoRedoCompleted += CRootHandler_EventAfter_UndoRedoCompleted;
                                        ConnnectSensorWithInputPort(fB);
                                        fB.NetImageVisibility = System.Windows.Visibility.Visible;
                                    }
                                    // The new module is deselected and fB is released, so the next
                                    // interaction starts with no module in flight.
                                    if (fB != null)
                                    {
                                        fB.IsSelected = false;
                                        fB = null;
                                    }
                                    VisualRectControl(pt);
                                    cLineOpration.RefreshAllLine();
                                }
                                else
                                {
                                    if (fB != null)
                                    {
                                        fB.IsSelected = false;
                                        fB = null;
                                    }
                                    VisualRectControl(pt);
                                }

                                // The toolbox flags are cleared whatever the confirmation
                                // returned, so the same toolbox item is not reused by the next
                                // press.
                                HandlerInfo.IsCreateNewItem = false;
                                HandlerInfo.IsLeaveToolBox = false;
                                HandlerInfo.ToolboxSelectedItem = null;
                                break;
                            default:
                                state = StateMachine.idle;
                                break;
                        }
                    }
                    break;
                case StateMachine.WorkViewSelected:
                    {
                        // Same Delete key handling as idle, so a single selected module can be
                        // deleted before any drag starts.
                        if (HandlerInfo.IsDeleteKeyDown)
                        {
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
                                // A drag starts only when the button is still held and fB is not a
                                // port or line. The current mouse point and the module position
                                // are stored in cFbOperation before WorkViewDrag begins.
                                if ((Mouse.LeftButton == MouseButtonState.Pressed)&&(IsAllowDrag(fB)))
                                {
                                    cFbOperation.SaveLastPoint(pt);
                                    cFbOperation.SaveModuleLastPoint(fB);
                                    state = StateMachine.WorkViewDrag;
                                }
                                else
                                {
                                    state = StateMachine.WorkViewSelected;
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
                    }
                    break;
                case StateMachine.WorkViewDrag:
                    {
                        switch (HandlerInfo.MouseState)
                        {
                            case MouseState.MouseMove:
                                // The sensor's net image stays hidden during the drag;
                                // ConnnectSensorWithInputPort shows it again only when it finds a
                                // port after the drop.
                                CModuleBase_Sensor cSensor = fB as CModuleBase_Sensor;
                                if (cSensor != null)
                                {
                                    cSensor.NetImageVisibility = System.Windows.Visibility.Hidden;
                                }
                                if (Mouse.LeftButton == MouseButtonState.Pressed)
                                {
                                    // The module's top-left is the mouse position minus the grab
                                    // offset. Example: grabbed at (10,5) inside the module with
                                    // the mouse at (200,120), the target is (190,115).
                                    Point pt2 = new Point(pt.X - mousePositionOnModule.X, pt.Y - mousePositionOnModule.Y);
                                    // When OnDrag accepts the position, the preview rectangle and
                                    // every line attached to fB follow it.
                                    if (cFbOperation.OnDrag(pt2, fB))
                                    {
                                        VisualRectControl(pt2);
                                        cLineOpration.LineMoving(fB);
                                    }

                                }
                                else
                                {
                                    // A release noticed during a move is treated as a drop; the
                                    // break skips the window and delete-area checks below.
                                    ItemDragComfirm(fB, pt);
                                    state = StateMachine.idle;
                                    break;
                                }
                                // Leaving the window pauses the drag; otherwise hovering over the
                                // delete area switches to the DeleteModule state.
                                if (HandlerInfo.IsLeaveWindow)
                                {
                                    state = StateMachine.DragPause;
                                    leaveWindowLastState = StateMachine.WorkViewDrag;
                                }
                                else
                                {
                                    state = StateMachine.WorkViewDrag;
                                    if (HandlerInfo.IsEnterDeleteBase)//拖拽到垃圾桶释放模块
                                    {
                                        state = StateMachine.DeleteModule;
                                    }
                                }
                                break;
                            case MouseState.MouseDown:
                                state = StateMachine.WorkViewDrag;
                                break;
                            case MouseState.MouseUp:
                                // A release confirms the drop at the raw mouse point pt, not the
                                // offset point used while moving.
                                ItemDragComfirm(fB, pt);
                                state = StateMachine.idle;
                                break;
                            default:
                                state = StateMachine.idle;
                                break;
                        }
                    }
                    break;
                case StateMachine.Lining:
                    {
                        switch (HandlerInfo.MouseState)
                        {
                            case MouseState.MouseMove:
                                // The loose end of the new line follows the cursor until the
                                // button is released.
                                cLineOpration.LineMoving(Mouse.GetPosition(control));
                                state = StateMachine.Lining;
                                break;
                            case MouseState.MouseDown:
                                state = StateMachine.Lining;
                                break;
                            case MouseState.MouseUp:
                                // The new line is kept only if a pin lies under the cursor,
                                // SetEndPin accepts it and LineConnecting accepts the link; any
                                // failed check deletes the line started at the press. The state
                                // then returns to idle, which also restores the cursor through the
                                // setter.
                                CModuleBase.CSubPin cPin = null;
                                if (!cLineOpration.IfAnyPinSelected(ref cPin))
                                {
                                    cLineOpration.Line_Delete();
                                }
                                else
                                {
                                    if (!cLineOpration.SetEndPin(cPin))
                                    {
                                        cLineOpration.Line_Delete();
                                    }
                                    else
                                    {
                                        if (!cLineOpration.LineConnecting(fB))
                                        {
                                            cLineOpration.Line_Delete();
                                        }
                                    }
                                }
                                state = StateMachine.idle;
                                HandlerInfo.IsLining = false;
                                break;
                        }
                    }
                    break;
                case StateMachine.MultiSelect:
                    {
                        CurrentPoint = Mouse.GetPosition(control);
                        switch (HandlerInfo.MouseState)
                        {
                            case MouseState.MouseMove:
                                //设置边界条件
                                if (CurrentPoint.X < 0)
                                {
                                    CurrentPoint.X = 0;
                                }
                                if (CurrentPoint.X > control.ActualWidth)
                                {
                                    CurrentPoint.X = control.ActualWidth;
                                }
                                if (CurrentPoint.Y < 0)
                                {
                                    CurrentPoint.Y = 0;
                                }
                                if (CurrentPoint.Y > control.ActualHeight)
                                {
                                    CurrentPoint.Y = control.ActualHeight;
                                }

                                // The point has been clamped to the canvas first; for example, on
                                // an 800 by 600 control a mouse at (-20, 650) becomes (0, 600), so
                                // the band never extends past the edges. If the button was already
                                // released, SelectRectControl performs the selection and hides the
                                // band, and the state goes to idle instead of MultiSelect_Succeed.
                                SelectRectControl(CurrentPoint);
                                if (Mouse.LeftButton == MouseButtonState.Pressed)
                                {
                                    UpdateDragSeleRect(StartPoint, CurrentPoint);
                                }
                                else
                                {
                                    state = StateMachine.idle;
                                }
                                break;
                            case MouseState.MouseDown:
                                state = StateMachine.MultiSelect;
                                break;
                            case MouseState.MouseUp:
                                // On release the band selects the modules it covers, and the state
                                // becomes MultiSelect_Succeed only when at least one module was
                                // selected.
                                SelectRectControl(CurrentPoint);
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
                    }
                    break;
                case StateMachine.MultiSelect_Succeed:
                    {
                        // With nothing in the selection list the Delete key falls back to deleting
                        // fB, the last single module handled, when it is not null.
                        if (HandlerInfo.IsDeleteKeyDown)
                        {
                            if (cFbOperation.m_cMultiSelectList.m_selectedModules.Count != 0)
                            {
                                cFbOperation.DeleteModule(cFbOperation.m_cMultiSelectList.m_selectedModules);
                                cFbOperation.m_cMultiSelectList.m_selectedModules.Clear();
                            }
                            else
                            {
                                if (fB != null)
                                {
                                    cFbOperation.DeleteModule(fB);
                                }

                            }

                            state = StateMachine.idle;
                            break;
                        }
                        switch (HandlerInfo.MouseState)
                        {
                            case MouseState.MouseMove:
                                // Moving with the button held starts a group drag; the start point
                                // is saved in cFbOperation so later moves can be measured against
                                // it.
                                if (Mouse.LeftButton == MouseButtonState.Pressed)
                                {
                                    cFbOperation.SavePointMultiDrag(pt);
                                    state = StateMachine.MultiDrag;
                                }
                                else
                                {
                                    state = StateMachine.MultiSelect_Succeed;
                                }
                                break;
                            case MouseState.MouseDown:
                                // A press inside the panel starts a line when a pin is under the
                                // cursor. A press on a selected module leaves the state unchanged,
                                // so the group can be dragged next. Otherwise either the start
                                // point is saved while staying in this state, or a new rubber band
                                // begins.
                                if (HandlerInfo.IsEnterWorkPanel)
                                {
                                    CModuleBase.CSubPin cPin = null;
                                    if (cLineOpration.IfAnyPinSelected(ref cPin))
                                    {
                                        cLineOpration.SetStartPin(cPin);
                                        cLineOpration.CreateNewLine();
                                        state = StateMachine.Lining;
                                        HandlerInfo.IsLining = true;
                                    }
                                    else
                                    {
                                        if (cFbOperation.IfAnyModuleSelected())
                                        {
                                        }
                                        else
                                        {
                                            if (cFbOperation.CheckIfSelectNull())
                                            {
                                                cFbOperation.SaveLastPoint(pt);
                                                state = StateMachine.MultiSelect_Succeed;
                                            }
                                            else
                                            {
                                                if (HandlerInfo.IsEnterWorkPanel)
                                                {
                                                    StartPoint = Mouse.GetPosition(control);
                                                    state = StateMachine.MultiSelect;
                                                }
                                                else
                                                {
                                                    if (HandlerInfo.ToolboxSelectedItem != null)
                                                    {
                                                        state = StateMachine.ModulesListSelected;
                                                    }
                                                    else
                                                    {
                                                        state = StateMachine.idle;
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A press outside the panel with a toolbox item chosen starts
                                    // a creation and drops the group interaction.
                                    if (HandlerInfo.ToolboxSelectedItem != null)
                                    {
                                        state = StateMachine.ModulesListSelected;
                                    }
                                }

                                break;
                            case MouseState.MouseUp:
                                state = StateMachine.MultiSelect_Succeed;
                                break;
                        }
                    }
                    break;
                case StateMachine.MultiDrag:
                    {
                        switch (HandlerInfo.MouseState)
                        {
                            case MouseState.MouseMove:
                                // While the button is held every selected module is shifted. A
                                // release noticed during a move confirms the group position,
                                // rebuilds the link of each selected sensor and redraws all lines
                                // before returning to idle.
                                if (Mouse.LeftButton == MouseButtonState.Pressed)
                                {
                                    cFbOperation.OnMultiDrag(pt);
                                }
                                else
                                {
                                    cFbOperation.OnMultiDrag_Confirm(pt);
                                    foreach (CModuleBase cModuleBase in cFbOperation.m_cMultiSelectList.m_selectedModules)
                                    {
                                        if (cModuleBase is CModuleBase_Sensor)
                                        {
                                            RebuildSensorConnection(cModuleBase as CModuleBase_Sensor);
                                        }
                                    }
                                    cLineOpration.RefreshAllLine();
                                    state = StateMachine.idle;
                                    break;
                                }
                                // Lines attached to every selected module are moved along with it.
                                foreach (CModuleBase cModuleBase in cFbOperation.m_cMultiSelectList.m_selectedModules)
                                {
                                    cLineOpration.LineMoving(cModuleBase);
                                }
                                // Leaving the window pauses the group drag so it can resume or be
                                // confirmed when the mouse comes back.
                                if (HandlerInfo.IsLeaveWindow)
                                {
                                    state = StateMachine.DragPause;
                                    leaveWindowLastState = StateMachine.MultiDrag;
                                }
                                else
                                {
                                    state = StateMachine.MultiDrag;
                                }
                                break;
                            case MouseState.MouseUp:
                                // Same confirmation as a release noticed during a move: group
                                // position, sensor links, then a full line redraw.
                                cFbOperation.OnMultiDrag_Confirm(pt);
                                foreach (CModuleBase cModuleBase in cFbOperation.m_cMultiSelectList.m_selectedModules)
                                {
                                    if (cModuleBase is CModuleBase_Sensor)
                                    {
                                        RebuildSensorConnection(cModuleBase as CModuleBase_Sensor);
                                    }
                                }
                                cLineOpration.RefreshAllLine();
                                state = StateMachine.idle;
                                break;
                            case MouseState.MouseDown:
                                state = StateMachine.MultiDrag;
                                break;
                        }
                    }
                    break;
                case StateMachine.PreCancelCreateModule:
                    {
                        switch (HandlerInfo.MouseState)
                        {
                            case MouseState.MouseMove:
                                pt = Mouse.GetPosition(control);
                                // While the cursor is back over the toolbox the pending module
                                // still tracks the mouse; once it has left the toolbox and entered
                                // the panel again, the normal creation state resumes.
                                if (cFbOperation.OnCreateNewItem(pt, fB))
                                {
                                    VisualRectControl(pt);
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
                                pt = Mouse.GetPosition(control);
                                // Releasing over the toolbox discards the pending module through
                                // OnCreateNewItemCancel and hides the preview, since the button is
                                // up.
                                cFbOperation.OnCreateNewItemCancel(fB);
                                VisualRectControl(pt);
                                state = StateMachine.idle;
                                break;
                            default:
                                state = StateMachine.idle;
                                break;
                        }
                    }
                    break;
                case StateMachine.DragPause:
                    {
                        // DragPause reacts only to move events. With the button still held it
                        // resumes the interrupted drag, and with the button up it confirms that
                        // drag at pt as if it had been dropped there. When no recorded drag
                        // matches, the state stays DragPause.
                        if (HandlerInfo.MouseState == MouseState.MouseMove)
                        {
                            switch (leaveWindowLastState)
                            {
                                case StateMachine.CreateTemporayModule:
                                    {
                                        if (Mouse.LeftButton == MouseButtonState.Pressed)
                                        {
                                            state = StateMachine.CreateTemporayModule;
                                        }
                                        else
                                        {
                                            CreateNewItemComfirm(fB, pt);
                                            state = StateMachine.idle;
                                        }

                                    }
                                    break;
                                case StateMachine.WorkViewDrag:
                                    {
                                        if (Mouse.LeftButton == MouseButtonState.Pressed)
                                        {
                                            state = StateMachine.WorkViewDrag;
                                        }
                                        else
                                        {
                                            ItemDragComfirm(fB, pt);
                                            state = StateMachine.idle;
                                        }

                                    }
                                    break;
                                case StateMachine.MultiDrag:
                                    {
                                        if (Mouse.LeftButton == MouseButtonState.Pressed)
                                        {
                                            state = StateMachine.MultiDrag;
                                        }
                                        else
                                        {
                                            cFbOperation.OnMultiDrag_Confirm(pt);
                                            foreach (CModuleBase cModuleBase in cFbOperation.m_cMultiSelectList.m_selectedModules)
                                            {
                                                if (cModuleBase is CModuleBase_Sensor)
                                                {
                                                    RebuildSensorConnection(cModuleBase as CModuleBase_Sensor);
                                                }
                                            }
                                            cLineOpration.RefreshAllLine();
                                            state = StateMachine.idle;
                                        }
                                    }
                                    break;
                            }
                            // The remembered drag is cleared after each handled move, so a later
                            // pause must record it again.
                            leaveWindowLastState = StateMachine.idle;
                        }
                    }
                    break;
                case StateMachine.CreateNewMudule:
                    break;
                case StateMachine.DeleteModule:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the sensor's link after undo or redo; a module that is not a sensor casts to
        /// null, and the resulting exception is absorbed inside RebuildSensorConnection.
        /// </summary>
        private void CRootHandler_EventAfter_UndoRedoCompleted(CModuleBase cMod)
        {
            RebuildSensorConnection(cMod as CModuleBase_Sensor);
        }
    }


    /// <summary>
    /// Static flags shared by the input event handlers and CRootHandler. There is one set for the
    /// whole process, and Handler both reads them and resets the creation flags and IsLining.
    /// </summary>
    public static class HandlerInfo
    {
        /// <summary>
        /// Kind of the most recent mouse event; every state in Handler branches on it.
        /// </summary>
        public static MouseState MouseState;
        /// <summary>
        /// 当鼠标离开工具栏时该标志位被设置为 true
        /// </summary>
        public static bool IsLeaveToolBox { get; set; }
        /// <summary>
        /// Read by Handler to tell presses and moves inside the work panel from those outside it.
        /// </summary>
        public static bool IsEnterWorkPanel { get; set; }

        public static bool IsCreateNewItem { get; set; }
        /// <summary>
        /// Toolbox entry chosen for creation; its Name is passed to CreateNewItem, and it is set to
        /// null once a creation is confirmed or rejected.
        /// </summary>
        public static ModuleModel ToolboxSelectedItem;
        /// <summary>
        /// When true during a single-module drag, Handler switches to the DeleteModule state.
        /// </summary>
        public static bool IsEnterDeleteBase { get; set; }
        public static bool IsLeaveDeleteBase { get; set; }
        public static bool IsDeleteKeyDown { get; set; }
        public static bool IsDeleteAll { get; set; }
        public static bool IsDoubleClick { get; set; }
        public static int IsCompleteCreateNewItem { get; set; }
        /// <summary>
        /// Raised when a line drag starts and cleared when the line is finished or discarded.
        /// </summary>
        public static bool IsLining { get; set; }
        /// <summary>
        /// 当鼠标移出工作画布时该标志位被设置为 true
        /// </summary>
        public static bool IsLeaveWindow { get; set; }
    }

}

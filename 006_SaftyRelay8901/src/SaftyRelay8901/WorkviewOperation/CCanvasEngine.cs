/*
 * Routes mouse and key input from the toolbox, the work view and the main window into the shared
 * HandlerInfo state and then into the root handler, which edits through the line and function
 * block operations. Those operations raise an event after each edit, and each event becomes an
 * undo record. One canvas event is raised after an edit, an undo or redo, or a change inside a
 * module. SetupParam must give the view before CanvasInit builds the handler, and CanvasInit must
 * run before ports are created, lines are refreshed or any input is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LocalTool.BaseINotify;
using SaftyRelay8901.Database;
using SaftyRelay8901.Product;
using SaftyRelay8901.UndoRedo;

namespace SaftyRelay8901.WorkviewOperation
{
    /// <summary>
    /// The canvas engine: hands the mouse and keys of the views to the state machine and records every
    /// edit of the canvas on the undo stack
    /// </summary>
    public class CCanvasEngine : BaseModel
    {
        private CRootHandler m_CRootHandler;
        public CModCollection m_cModuleCollection;
        public CLineOperation cLineOpration;
        public CFbOperation cFbOperation;
        public ItemsControl control;

        /// <summary>
        /// Where a dragged sensor would be wired to an input port
        /// </summary>
        public Rectangle m_RectangleSuggest = new Rectangle();

        /// <summary>
        /// The rubber band of a multiple selection
        /// </summary>
        public Rectangle m_RectangleSelect = new Rectangle();

        /// <summary>
        /// False while simulating or monitoring: the canvas takes no edit
        /// </summary>
        public bool bIsEnabled = true;

        /// <summary>
        /// The field is static, so all engines share it. Each constructor replaces it, so the last
        /// engine created owns the stack that Record writes to.
        /// </summary>
        public static CUndoRedoStack m_cUndoRedoStack = new CUndoRedoStack();

        private double _zoomRate = 1;

        public delegate void EventAfter_Handler();

        public event EventAfter_Handler EventAfter_CanvasOperated;

        /// <summary>
        /// Setting the zoom notifies both the number and its percentage text, so bindings to either
        /// one refresh.
        /// </summary>
        public double m_ZoomRate
        {
            get { return _zoomRate; }
            set
            {
                _zoomRate = value;
                OnPropertyChanged("m_ZoomRate");
                OnPropertyChanged("ZoomRate");
            }
        }

        /// <summary>
        /// The zoom as a percentage (bound by the operate toolbar)
        /// </summary>
        public string ZoomRate
        {
            get { return m_ZoomRate.ToString("0%"); }
        }

        public CCanvasEngine(CModCollection cModuleCollection)
        {
            m_cModuleCollection = cModuleCollection;
            // Changes made inside modules raise the same canvas event as edits do, but they add no
            // undo record.
            cModuleCollection.OnModuleContentChanged += (sender, e) => CanvasOperated();
            m_cUndoRedoStack = new CUndoRedoStack();
            m_cUndoRedoStack.EventAfter_UndoRedo += CanvasOperated;
        }

        private void CanvasOperated()
        {
            EventAfter_CanvasOperated?.Invoke();
        }

        /// <summary>
        /// Sets up the view the state machine works on and the two helper rectangles
        /// </summary>
        public void SetupParam(ItemsControl view)
        {
            control = view;
            m_RectangleSuggest.Stroke = Brushes.DarkBlue;
            m_RectangleSuggest.Width = Properties.Settings.Default.m_SensorWidth;
            m_RectangleSuggest.Height = Properties.Settings.Default.m_SensorHeight;
            m_RectangleSuggest.Visibility = Visibility.Hidden;
            m_RectangleSuggest.StrokeThickness = 3;
            m_RectangleSelect.Fill = Brushes.AliceBlue;
            m_RectangleSelect.Stroke = Brushes.MidnightBlue;
            m_RectangleSelect.Opacity = 0.5;
            m_RectangleSelect.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Starts a canvas for the product: the operations, the port places from its channel lists and the
        /// state machine; the undo stack starts empty
        /// </summary>
        public void CanvasInit(CProductBase cProduct)
        {
            // Clearing first keeps undo from reaching edits made on an earlier canvas.
            m_cUndoRedoStack.Clear();
            cLineOpration = new CLineOperation(m_cModuleCollection);
            // A new line is recorded as an add, so undoing it removes the line again.
            cLineOpration.EventAfter_Connecting += cLine => Record(new CAction_AddModule(m_cModuleCollection, cLine));
            cFbOperation = new CFbOperation(m_cModuleCollection);
            cFbOperation.Init(cProduct.m_listStrInputCHs, cProduct.m_listStrOutputCHs, cProduct.m_InputAndOutputSpacing);
            cFbOperation.EventAfter_CreateNewModule += cMod => Record(new CAction_AddModule(m_cModuleCollection, cMod));
            cFbOperation.EventAfter_DeleteModule += cMod => Record(new CAction_DeleteModule(m_cModuleCollection, cMod));
            // A multiple delete or move is recorded as one block, so one undo reverses the whole
            // group. Each moved module is paired with the start point at the same index.
            cFbOperation.EventAfter_DeleteModuleList += listMod => Record(listMod.Select(x => new CAction_DeleteModule(m_cModuleCollection, x)).ToArray());
            cFbOperation.EventAfter_MoveModule += (pt, cMod) => Record(new CAction_Move(m_cModuleCollection, pt, cMod));
            cFbOperation.EventAfter_MoveModuleList += (listMods, listPts) => Record(listMods.Select((x, i) => new CAction_Move(m_cModuleCollection, listPts[i], x)).ToArray());
            // The handler takes the view set by SetupParam, so SetupParam must have run before
            // this.
            m_CRootHandler = new CRootHandler(control, m_RectangleSuggest, m_RectangleSelect, cLineOpration, cFbOperation, m_cModuleCollection);
        }

        /// <summary>
        /// Places the product's input and output ports
        /// </summary>
        public void CanvasAddPorts()
        {
            cFbOperation.CreatePort();
        }

        /// <summary>
        /// Wraps the actions in one block, pushes it and raises the canvas event, so listeners see
        /// the edit at once.
        /// </summary>
        private void Record(params UndoableAction[] actions)
        {
            m_cUndoRedoStack.AddNewRecord(new CActionBlock(actions));
            CanvasOperated();
        }

        public void RefreshAllLine()
        {
            cLineOpration.RefreshAllLine();
        }

        /// <summary>
        /// Shows every sensor unselected with its wiring mark
        /// </summary>
        public void SensorAllVisualInit()
        {
            foreach (var cMod in m_cModuleCollection.m_listModule.OfType<CModuleBase_Sensor>())
            {
                cMod.IsSelected = false;
                cMod.NetImageVisibility = Visibility.Visible;
            }
        }

        public void OnPreviewMouseLeftButtonDown_Toolbox()
        {
            // A preview event runs before the normal press, so the toolbox choice and the icon
            // selection are cleared before the press itself is handled.
            HandlerInfo.ToolboxSelectedItem = null;
            m_cModuleCollection.ClearIcoAllSelected();
        }

        public void OnMouseLeftButtonDown_Toolbox()
        {
            Handle(MouseState.MouseDown);
        }

        public void OnMouseMove_Toolbox()
        {
            Handle(MouseState.MouseMove);
        }

        public void OnMouseLeftButtonUp_Toolbox()
        {
            Handle(MouseState.MouseUp);
        }

        public void OnMouseEnter_Toolbox()
        {
            // Entering the toolbox marks the pointer as off the work panel and sends a move, so
            // the state machine sees the new location flags at once.
            HandlerInfo.IsLeaveToolBox = false;
            HandlerInfo.IsEnterWorkPanel = false;
            Handle(MouseState.MouseMove);
        }

        public void OnMouseLeave_Toolbox()
        {
            HandlerInfo.IsLeaveToolBox = true;
        }

        public void OnPreviewMouseLeftButtonDown_Workview()
        {
            // Runs before the normal mouse-down, so the selection is cleared before the handler
            // decides what the press selects.
            m_cModuleCollection.ClearModuleAllSelected();
        }

        public void OnMouseLeftButtonDown_Workview()
        {
            Handle(MouseState.MouseDown);
        }

        public void OnMouseLeftButtonUp_Workview()
        {
            Handle(MouseState.MouseUp);
        }

        public void OnMouseLeave_Workview()
        {
            HandlerInfo.IsEnterWorkPanel = false;
            Handle(MouseState.MouseMove);
        }

        public void OnMouseEnter_Workview()
        {
            HandlerInfo.IsEnterWorkPanel = true;
        }

        /// <summary>
        /// The Delete key deletes the selection
        /// </summary>
        public void OnKeyDown_Workview(Key key)
        {
            // The delete flag is set only for one handler call and is then reset, so a later mouse
            // event is never taken as a delete. The bIsEnabled check keeps simulation and
            // monitoring from deleting.
            if (bIsEnabled && key == Key.Delete)
            {
                HandlerInfo.IsDeleteKeyDown = true;
                m_CRootHandler.Handler();
                HandlerInfo.IsDeleteKeyDown = false;
            }
        }

        public void OnMouseLeftButtonUp_Mainwindow()
        {
            Handle(MouseState.MouseUp);
        }

        public void OnMouseMove_Mainwindow()
        {
            Handle(MouseState.MouseMove);
        }

        public void OnMouseLeave_Mainwindow()
        {
            // Leaving and entering the window are sent as mouse moves carrying the window flag.
            HandlerInfo.IsLeaveWindow = true;
            Handle(MouseState.MouseMove);
        }

        public void OnMouseEnter_Mainwindow()
        {
            HandlerInfo.IsLeaveWindow = false;
            Handle(MouseState.MouseMove);
        }

        private void Handle(MouseState mouseState)
        {
            // While disabled, input is dropped before HandlerInfo changes, so the shared state
            // stays as it was at the last accepted event.
            if (!bIsEnabled)
            {
                return;
            }
            HandlerInfo.MouseState = mouseState;
            m_CRootHandler.Handler();
        }
    }
}

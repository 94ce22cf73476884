/*
 * Drives editing of function-block modules on the work canvas: creating ports and modules,
 * dragging one or many modules, confirming or rolling back placement, deleting, and rubber-band
 * selection. A CPositionFilter built over the same CModCollection makes every placement decision,
 * while this class keeps the drag anchor points and sets the mouse cursor to show whether a spot
 * is valid. A drag follows a fixed order: save the start point (SaveModuleLastPoint or
 * SavePointMultiDrag), call OnDrag or OnMultiDrag on each mouse move, then call the matching
 * _Confirm method on release. Confirmed changes call RefreshIndexCalculate on the collection and
 * raise the EventAfter_ events so listeners can redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SaftyRelay8901.Database;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls;
namespace SaftyRelay8901.WorkviewOperation
{
    //这是一个要根据实际产品进行改写的类
    //Function Block操作类
    public class CFbOperation
    {
        //位置限制器
        private CPositionFilter m_cPositionFilter;

        /// <summary>
        /// Raised after a single delete, with the module already removed from the collection and
        /// indexes refreshed.
        /// </summary>
        public event EventAfter_DeleteModule_Handler EventAfter_DeleteModule;
        public delegate void EventAfter_DeleteModule_Handler(CModuleBase cMod);
        /// <summary>
        /// Raised once per batch delete with the whole list, before CheckNumOfFBs and
        /// RefreshIndexCalculate run.
        /// </summary>
        public event EventAfter_DeleteModuleList_Handler EventAfter_DeleteModuleList;
        public delegate void EventAfter_DeleteModuleList_Handler(System.Collections.Generic.List<CModuleBase> listMod);
        /// <summary>
        /// Raised by OnCreateNewItemConfirm only after the placement and the CheckNumOfFBs count
        /// check have both passed.
        /// </summary>
        public event EventAfter_CreateNewModule_Handler EventAfter_CreateNewModule;
        public delegate void EventAfter_CreateNewModule_Handler(CModuleBase cMod);
        /// <summary>
        /// Raised by OnDrag_Confirm with the position the module had before the drag (m_fromPoint),
        /// so handlers can compare it with the module's new position.
        /// </summary>
        public event EventAfter_MoveModule_Handler EventAfter_MoveModule;
        public delegate void EventAfter_MoveModule_Handler(System.Windows.Point pt, CModuleBase cMod);
        /// <summary>
        /// Raised by OnMultiDrag_Confirm; listPts holds each module's previously saved position, in
        /// the same order as listMods.
        /// </summary>
        public event EventAfter_MoveModuleList_Handler EventAfter_MoveModuleList;
        public delegate void EventAfter_MoveModuleList_Handler(System.Collections.Generic.List<CModuleBase> listMods, System.Collections.Generic.List<System.Windows.Point> listPts);
        

        /// <summary>
        /// Cursor point of the last drag step in OnDrag that passed both axis checks; SaveLastPoint
        /// can also set it.
        /// </summary>
        private Point m_LastPoint;
        /// <summary>
        /// Cursor point of the previous multi-drag step; each OnMultiDrag call moves the modules by
        /// the difference from this point, then replaces it.
        /// </summary>
        private Point m_MultiLastPoint;
        /// <summary>
        /// Module top-left captured by SaveModuleLastPoint before a single drag; OnDrag_Confirm
        /// uses it as the final fallback position and to detect a drag that ended where it started.
        /// </summary>
        private Point m_fromPoint;
        private CModCollection m_cModuleCollection;
        /// <summary>
        /// Shared selection state: SelectModuleByRect and IfAnyModuleSelected fill it, and the
        /// multi-drag methods read it.
        /// </summary>
        public CMultiSelectList m_cMultiSelectList = new CMultiSelectList();
        /// <summary>
        /// Class names passed to CreateNewModuleByClassName by CreatePort; Init sets them.
        /// </summary>
        public List<string> m_StrListInputPortName;
        public List<string> m_StrListOutputPortName;

        //多选类
        public class CMultiSelectList
        {
            //多选Module的集合
            public double m_Left = 0;
            /// <summary>
            /// Together with m_Left these form the selection's bounding box; after Clear all four
            /// are 0, so RefreshPosition on an empty selection gives a zero-size rectangle at the
            /// origin.
            /// </summary>
            public double m_Top = 0;
            public double m_Right = 0;
            public double m_Bottom = 0;
            /// <summary>
            /// Cursor position minus the box's left and top at the moment SaveOffsets ran; the
            /// multi-drag X and Y checks use them together with UnionRect.
            /// </summary>
            public double offset_x;
            public double offset_y;
            //多选module的外接长方形
            public Rect UnionRect;
            //那些Module是选中状态的
            public List<CModuleBase> m_SelectedSensors = new List<CModuleBase>();
            /// <summary>
            /// Every selected module; m_SelectedSensors is the subset that are CModuleBase_Sensor,
            /// and only Add and Clear keep the two lists in step.
            /// </summary>
            public List<CModuleBase> m_selectedModules = new List<CModuleBase>();
            /// <summary>
            /// One cursor-to-module vector per entry of m_selectedModules, in the same order;
            /// OnMultiDrag_Confirm indexes both lists with the same i, so the order must not change
            /// between SaveOffsets and that call.
            /// </summary>
            public List<Vector> m_ModulesVector = new List<Vector>();
            public void Add(CModuleBase cMod)
            {
                this.m_selectedModules.Add(cMod);
                if (cMod is CModuleBase_Sensor)
                {
                    this.m_SelectedSensors.Add(cMod);
                }
            }
            /// <summary>
            /// Leaves m_ModulesVector and UnionRect as they were; SaveOffsets and RefreshPosition
            /// rebuild them.
            /// </summary>
            public void Clear()
            {
                this.m_SelectedSensors.Clear();
                this.m_selectedModules.Clear();
                this.m_Left = 0;
                this.m_Top = 0;
                this.m_Right = 0;
                this.m_Bottom = 0;
            }
            /// <summary>
            /// Rebuilds the bounding box. When sensors are selected, left and right come from the
            /// sensors alone, while top and bottom always span every selected module. Example: a
            /// sensor at Left 50, width 40, plus a non-sensor at Left 10, Top 200, height 30, gives
            /// Left 50, Right 90 and a Bottom of at least 230.
            /// </summary>
            public void RefreshPosition()
            {
                if (this.m_selectedModules.Count != 0)
                {
                    //初始值为所选元件中的第一个
                    if (this.m_SelectedSensors.Count != 0)
                    {
                        this.m_Left = m_SelectedSensors[0].Left;
                        this.m_Top = m_SelectedSensors[0].Top;
                        this.m_Right = m_SelectedSensors[0].Left + m_SelectedSensors[0].ActualWidth;
                        this.m_Bottom = m_SelectedSensors[0].Top + m_SelectedSensors[0].ActualHeight;
                        foreach (CModuleBase cMod in m_SelectedSensors)
                        {
                            if (cMod.Left < this.m_Left)
                                this.m_Left = cMod.Left;
                            if (cMod.Left + cMod.ActualWidth > this.m_Right)
                                this.m_Right = cMod.Left + cMod.ActualWidth;
                        }
                    }
                    else
                    {
                        this.m_Left = m_selectedModules[0].Left;
                        this.m_Top = m_selectedModules[0].Top;
                        this.m_Right = m_selectedModules[0].Left + m_selectedModules[0].ActualWidth;
                        this.m_Bottom = m_selectedModules[0].Top + m_selectedModules[0].ActualHeight;
                        foreach (CModuleBase cMod in m_selectedModules)
                        {
                            if (cMod.Left < this.m_Left)
                                this.m_Left = cMod.Left;
                            if (cMod.Left + cMod.ActualWidth > this.m_Right)
                                this.m_Right = cMod.Left + cMod.ActualWidth;
                        }
                    }
                    // Runs over every selected module, so the vertical extent includes non-sensors
                    // even in the sensor branch; it can only widen the values seeded above.
                    foreach (CModuleBase cMod in m_selectedModules)//这个会覆盖上面
                    {
                        if (cMod.Top < this.m_Top)
                            this.m_Top = cMod.Top;
                        if (cMod.Top + cMod.ActualHeight > this.m_Bottom)
                            this.m_Bottom = cMod.Top + cMod.ActualHeight;
                    }
                }
                // Built even when nothing is selected, from whatever values the fields hold.
                this.UnionRect = new Rect(new Point(this.m_Left, this.m_Top), new Point(this.m_Right, this.m_Bottom));
            }
            /// <summary>
            /// Records where the cursor sits relative to the box and to each module. Example: pt
            /// (150,120) with m_Left 100 and m_Top 80 gives offsets (50,40), and a module at
            /// (110,90) gets the vector (40,30). RefreshPosition must run first so the box is
            /// current.
            /// </summary>
            public void SaveOffsets(Point pt)
            {
                this.offset_x = pt.X - this.m_Left;
                this.offset_y = pt.Y - this.m_Top;
                this.m_ModulesVector.Clear();
                foreach (CModuleBase cMod in m_selectedModules)
                {
                    Vector v = new Vector(pt.X - cMod.Left, pt.Y - cMod.Top);
                    this.m_ModulesVector.Add(v);
                }
            }
        }
        /// <summary>
        /// 初始化需要产品传入一些数据
        /// </summary>
        /// <param name="cModuleCollection">产品的实际集合，可以将产品的集合转换为这个父集合来实现多产品统一管理</param>
        public CFbOperation(CModCollection cModuleCollection)
        {
            // The position filter shares this collection, so the modules created or deleted here
            // are the ones it checks against.
            this.m_cModuleCollection = cModuleCollection;
            m_cPositionFilter = new CPositionFilter(this.m_cModuleCollection);
        }
        //参数都需要配置文件来配置
        public void Init(System.Collections.Generic.List<string> strListInputPortName, System.Collections.Generic.List<string> strListOutputPortName, int m_InputAndOutputSpacing)
        {
            // Must run before CreatePort, which reads both name lists; the filter receives the
            // port counts and the spacing.
            this.m_StrListInputPortName = strListInputPortName;
            this.m_StrListOutputPortName = strListOutputPortName;
            this.m_cPositionFilter.Init(strListInputPortName.Count(), strListOutputPortName.Count(), m_InputAndOutputSpacing);
        }

        /// <summary>
        /// 创建一个新的端口
        /// </summary>
        public void CreatePort()
        {
            // Creates one module per configured name, inputs first and then outputs; each list is
            // indexed from 0, and PlacePort receives that index to lay out the port.
            CModuleBase cMod;
            for (int i = 0; i < this.m_StrListInputPortName.Count(); i++)
            {
                cMod = this.m_cModuleCollection.CreateNewModuleByClassName(m_StrListInputPortName[i]);
                this.m_cPositionFilter.PlacePort(cMod, i);
            }
            for (int i = 0; i < this.m_StrListOutputPortName.Count(); i++)
            {
                cMod = this.m_cModuleCollection.CreateNewModuleByClassName(m_StrListOutputPortName[i]);
                this.m_cPositionFilter.PlacePort(cMod, i);
            }
        }

        /// <summary>
        /// 删除元件，一个第一联动反馈模块和一个过渡电阻模块
        /// </summary>
        /// <param name="cMod"></param>
        public void DeleteModule(CModuleBase cMod)
        {
            // A null module is ignored, and no event is raised.
            if (cMod == null)
            {
                return;
            }
            this.m_cModuleCollection.DeleteModule(cMod);
            // The string CheckNumOfFBs returns is not examined on delete.
            this.m_cModuleCollection.CheckNumOfFBs();

            this.m_cModuleCollection.RefreshIndexCalculate();
            this.EventAfter_DeleteModule(cMod);
        }

        //一次性删掉一堆FB
        public void DeleteModule(System.Collections.Generic.List<CModuleBase> listMods)
        {
            // An empty list does nothing and raises no event.
            if (listMods.Count() == 0)
                return;
            for (int i = 0; i < listMods.Count(); i++)//先删再重画，重画的时候会重新添加引用
            {
                this.m_cModuleCollection.DeleteModule(listMods[i]);
            }
            this.EventAfter_DeleteModuleList(listMods);//同上
            this.m_cModuleCollection.CheckNumOfFBs();
            this.m_cModuleCollection.RefreshIndexCalculate();
        }

        /// <summary>
        /// 创建一个元件，CreateNewItem和OnCreateNewItem是一个功能但为了开放鼠标点击哪个位置而不是点到元件中心构成的，最终亮起来的元件是鼠标左键点击的地方
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="cMod"></param>
        /// <returns></returns>
        public bool CreateNewItem(string typeName, ref CModuleBase cMod)
        {
            // Returns false, with cMod null, when the class name yields no module. Otherwise the
            // module starts hidden, semi-transparent and already selected, and OnCreateNewItem
            // then shows it at the cursor.
            cMod = this.m_cModuleCollection.CreateNewModuleByClassName(typeName);
            if (cMod == null)
            {
                return false;
            }

            cMod.Visibility = Visibility.Hidden;
            cMod.Opacity = 0.8;
            cMod.IsSelected = true;
            return true;
        }
        public bool OnCreateNewItem(Point pt, CModuleBase cMod)
        {
            if (cMod == null)
            {
                return false;
            }
            // Centres the module on the cursor. Example: pt (200,150) with a 40 by 20 module gives
            // (180,140), and PosGridManage returns those coordinates.
            Point Pos = PosGridManage(cMod, pt.X - (cMod.ActualWidth / 2), pt.Y - (cMod.ActualHeight / 2));

            cMod.Visibility = Visibility.Visible;
            cMod.Opacity = 1;

            // When the filter rejects the current spot outright, the module still follows the
            // cursor, showing a No cursor, so the user can keep dragging.
            if (!this.m_cPositionFilter.CheckIfValid(cMod))
            {
                Mouse.OverrideCursor = Cursors.No;
                //放置元件，方便拖动
                this.m_cPositionFilter.DragModule(cMod, Pos.X, Pos.Y);
                return true;
            }

            //use the code below to show whether a module can be placed at some location
            bool fValidX = true;
            bool fValidY = true;

            // The axis checks use the raw cursor point, not the centred position.
            fValidX = this.m_cPositionFilter.CheckXValid(cMod, pt);
            fValidY = this.m_cPositionFilter.CheckYValid(cMod, pt);


            // A sensor that fails an axis check keeps whatever cursor was already set; other
            // modules show No.
            if (fValidX && fValidY)
            {
                Mouse.OverrideCursor = Cursors.Cross;
            }
            else if (!(cMod is CModuleBase_Sensor))//如果不是Sensor元件，鼠标变成禁止拖放的样子
            {
                Mouse.OverrideCursor = Cursors.No;
            }
            //the code above is used to show whether a module can be placed at some location

            this.m_cPositionFilter.DragModule(cMod, Pos.X, Pos.Y);
            return true;
        }
        public void OnCreateNewItemCancel(CModuleBase cMod)
        {
            Mouse.OverrideCursor = null;
            // Removes the preview module made by CreateNewItem.
            this.m_cModuleCollection.DeleteModule(cMod);
        }
        public bool OnCreateNewItemConfirm(Point pt, ref CModuleBase cMod)
        {
            Mouse.OverrideCursor = null;
            if (cMod == null)
            {
                return false;
            }

            // A failed placement deletes the preview and nulls the caller's reference but still
            // returns true, so callers must test cMod for null to tell this case from success.
            if (!this.m_cPositionFilter.TryToPlaceModule(cMod))
            {
                this.m_cModuleCollection.DeleteModule(cMod);
                cMod = null;
                return true;
            }

            // Stores the placed position so later drags can fall back to it.
            cMod.SaveModuleLastPt();

            // A non-null string means the block count check failed: the message is shown, the
            // module is removed and false is returned, while cMod still refers to the deleted
            // module.
            string strErrorMsg = this.m_cModuleCollection.CheckNumOfFBs();
            if (strErrorMsg != null)
            {
                MessageBox.Show(strErrorMsg);
                this.m_cModuleCollection.DeleteModule(cMod);
                return false;
            }

            EventAfter_CreateNewModule(cMod);
            this.m_cModuleCollection.RefreshIndexCalculate();
            return true;
        }

        /// <summary>
        /// 移动元件时候的操作，这就是在普通读写模式下拖动一个元件时发生的操作
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="cMod"></param>
        /// <returns></returns>
        public bool OnDrag(Point pt, CModuleBase cMod)
        {
            if (cMod == null)
            {
                return false;
            }
            // The module follows the cursor even at an invalid spot; only the cursor shape
            // changes.
            if (!this.m_cPositionFilter.CheckIfValid(cMod))
            {
                Mouse.OverrideCursor = Cursors.No;
                this.m_cPositionFilter.DragModule(cMod, pt.X, pt.Y);
                return true;
            }

            //use the code below to show whether a module can be placed at some location
            bool fValidX = true;
            bool fValidY = true;

            fValidX = this.m_cPositionFilter.CheckXValid(cMod, pt);
            fValidY = this.m_cPositionFilter.CheckYValid(cMod, pt);


            // The module's last point is saved only when both axes are valid, so it holds the last
            // fully valid drag position, which OnDrag_Confirm falls back to.
            if (fValidX && fValidY)
            {
                Mouse.OverrideCursor = Cursors.Cross;
                m_LastPoint = pt;
                cMod.SaveModuleLastPt();
            }
            else
            {
                Mouse.OverrideCursor = Cursors.No;
            }

            this.m_cPositionFilter.DragModule(cMod, pt.X, pt.Y);
            return true;
        }
        public bool OnDrag_Confirm(Point toPoint, CModuleBase cMod)
        {
            Mouse.OverrideCursor = null;
            if (cMod == null)
            {
                return false;
            }

            //允许移动元件为空就弹回原来的位置
            if (!this.m_cPositionFilter.TryToPlaceModule(cMod))
            {
                // Fallback order: the filter's own placement first, then the last valid drag
                // point, then the start position m_fromPoint.
                Point last = new Point(cMod.m_ModuleLastPt.X, cMod.m_ModuleLastPt.Y);
                if (!this.m_cPositionFilter.PlaceModule(last, cMod))//如果不成功，就无条件回退到上次保存的地点来放置Module
                {
                    this.m_cPositionFilter.PlaceModule(m_fromPoint, cMod);
                }
            }

            //已经在上面的操作都结束了再来读元件的最终的位置信息，防止在还没结束移动就时就开始加载移动结束以后的图形（第一联动在绘图过程中改变位置会导致绘图错误）是一个锁
            double Left = 0;
            double Top = 0;
            cMod.GetPosition(ref Left, ref Top);
            Point toPoint_New = new Point(Left, Top);

            // Ending where it started counts as no move: no event is raised, indexes are not
            // refreshed, and false is returned.
            if (toPoint_New.Equals(this.m_fromPoint))
            {
                //非同轴连线的指示图形恢复显示
                cMod.NetImageVisibility = Visibility.Visible;
                return false;
            }

            // Passes the start point, not the end point.
            this.EventAfter_MoveModule(m_fromPoint, cMod);

            // Updated after the event, so during the event m_ModuleLastPt still holds the last
            // valid drag point.
            cMod.SaveModuleLastPt();

            this.m_cModuleCollection.RefreshIndexCalculate();
            return true;
        }
        /// <summary>
        /// 拖动多选元件时，根据鼠标位置计算出坐标
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        private Point GetPointOnMultiDrag(Point pt)
        {
            // Checks the selection's bounding box rather than each module, and keeps the previous
            // coordinate on any axis that fails. Example: last point (100,100), cursor (130,90), X
            // valid and Y invalid gives (130,100).
            bool fValidX = false;
            //如果有Sensor类元件在其中，就要检查Sensor类元件是否可以放置在鼠标指定的位置，并找个合适的地方来放
            //如果没有Sensor类元件在其中，就要检查Module类元件是否可以放置在鼠标指定的位置
            if (m_cMultiSelectList.m_SelectedSensors.Count != 0)
            {
                // If any sensor is selected, the X check applies the "Sensor" rule to the whole
                // box; otherwise it applies "default".
                fValidX = this.m_cPositionFilter.CheckXValid("Sensor", pt, this.m_cMultiSelectList.UnionRect, this.m_cMultiSelectList.offset_x);
            }
            else
            {
                fValidX = this.m_cPositionFilter.CheckXValid("default", pt, this.m_cMultiSelectList.UnionRect, this.m_cMultiSelectList.offset_x);
            }
            bool fValidY = this.m_cPositionFilter.CheckYValid(pt, this.m_cMultiSelectList.UnionRect, this.m_cMultiSelectList.offset_y);
            Point Pt;

            if ((fValidX) && (!fValidY))
                Pt = new Point(pt.X, m_MultiLastPoint.Y);
            else if ((!fValidX) && (fValidY))
                Pt = new Point(m_MultiLastPoint.X, pt.Y);
            else if ((!fValidX) && (!fValidY))
                Pt = new Point(m_MultiLastPoint.X, m_MultiLastPoint.Y);
            else
                Pt = pt;

            return Pt;
        }
        private bool onMultiDrag(Point pt, CModuleBase cMod)
        {
            //拖动一个元件并返回这个元件是否越出了允许的画布范围
            this.m_cPositionFilter.DragModule(cMod, pt.X, pt.Y);
            // Moves the module first, then reports the filter's CheckIfIntersect result; the
            // module stays moved either way.
            if (!this.m_cPositionFilter.CheckIfIntersect(cMod))
                return false;
            return true;
        }
        /// <summary>
        /// 移动多选的元件
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public bool OnMultiDrag(Point pt)
        {
            // Returns false when nothing is selected; otherwise returns true even if some modules
            // landed in invalid spots.
            if (m_cMultiSelectList.m_selectedModules.Count == 0)
            {
                return false;
            }

            bool fOk = true;
            Point Pt = GetPointOnMultiDrag(pt);

            foreach (CModuleBase cMod in m_cMultiSelectList.m_selectedModules)
            {
                //将拖动的合法的元件的显示状态设置为隐藏
                var cModSensor = cMod as CModuleBase_Sensor;
                if (cModSensor != null)
                {
                    cModSensor.NetImageVisibility = Visibility.Hidden;
                }

                // Every module shifts by the same delta from the previous step. Example: a module
                // at (50,60), last point (100,100) and Pt (110,95) moves to (60,55).
                if (!this.onMultiDrag(new Point(cMod.Left + Pt.X - m_MultiLastPoint.X, cMod.Top + Pt.Y - m_MultiLastPoint.Y), cMod))
                {
                    fOk = false;
                }

                // fOk is not reset inside the loop, so once a module fails, that module and every
                // later one get the No cursor.
                if (fOk)
                    cMod.Cursor = Cursors.Cross;
                else
                    cMod.Cursor = Cursors.No;
            }

            this.m_cMultiSelectList.RefreshPosition();//刷新多选元件的外接矩形
            // Must come after the moves, because the next step measures its delta from this point.
            m_MultiLastPoint = Pt;

            return true;
        }
        
        //The following functions are used to  do something when mouse is UP.
        //转换释放鼠标后的最终位置
        //一个批量处理的版本
        public void OnMultiDrag_Confirm(System.Windows.Point pt)
        {
            // Relies on m_ModulesVector matching m_selectedModules index by index;
            // SavePointMultiDrag sets this up before the drag.
            int count = m_cMultiSelectList.m_selectedModules.Count();
            List<Point> listOfValue = new List<Point>();
            for (int i = 0; i < count; i++)
            {
                CModuleBase cMod = m_cMultiSelectList.m_selectedModules[i];
                if (cMod != null)
                {
                    if (!this.m_cPositionFilter.TryToPlaceModule(cMod))
                    {
                        //trim leftup
                        double trim_x = m_MultiLastPoint.X - m_cMultiSelectList.m_ModulesVector[i].X;
                        double trim_y = m_MultiLastPoint.Y - m_cMultiSelectList.m_ModulesVector[i].Y;
                        Point Pt = new Point(trim_x, trim_y);
                        if (!this.m_cPositionFilter.PlaceModule(Pt, cMod))
                        {
                            this.m_cPositionFilter.PlaceModule(new Point(cMod.m_ModuleLastPt.X, cMod.m_ModuleLastPt.Y), cMod);
                        }
                    }

                    // Captured before SaveModuleLastPt overwrites it, so the event receives each
                    // module's previous position.
                    listOfValue.Add(cMod.m_ModuleLastPt);
                    cMod.SaveModuleLastPt();
                }
            }
            this.m_cModuleCollection.RefreshIndexCalculate();

            EventAfter_MoveModuleList(m_cMultiSelectList.m_selectedModules, listOfValue);

            Mouse.OverrideCursor = null;
        }
        public void SaveLastPoint(Point point)
        {
            m_LastPoint = point;
        }
        public void SaveModuleLastPoint(CModuleBase cMod)
        {
            // Call before a single drag starts; OnDrag_Confirm compares against this point and
            // falls back to it.
            double Left = 0;
            double Top = 0;
            cMod.GetPosition(ref Left, ref Top);
            this.m_fromPoint = new Point(Left, Top);
        }
        public void SavePointMultiDrag(Point pt)
        {
            // Call on mouse-down of a multi-drag, once the selection is final: sets the anchor,
            // recomputes the box and records the offsets in the current list order.
            this.m_MultiLastPoint = pt;
            this.m_cMultiSelectList.RefreshPosition();
            this.m_cMultiSelectList.SaveOffsets(pt);
        }
        //==========================================
        //多选module的处理方法的集合
        public void ClearAllSelected()
        {
            // Clears both this class's selection lists and the collection's selected flags.
            m_cMultiSelectList.Clear();
            m_cModuleCollection.ClearModuleAllSelected();
        }
        public bool IfAnyModuleSelected()
        {
            // Syncs the multi-select list with the modules the collection reports as selected.
            // Only selected[0] is tested for membership. If it is new, the list is rebuilt from
            // the collection; if it is already known, the selected modules move to the front and
            // the rest keep their order. Example: [A,B,C] with C selected becomes [C,A,B].
            List<CModuleBase> selected;

            selected = this.m_cModuleCollection.GetModuleAllSelected();
            if (selected.Count == 0)
            {
                m_cMultiSelectList.Clear();
                return false;
            }

            if (!m_cMultiSelectList.m_selectedModules.Contains(selected[0]))//重新选择新的
            {
                m_cMultiSelectList.Clear();
                foreach (CModuleBase cMod in selected)
                {
                    m_cMultiSelectList.Add(cMod);
                }
            }
            else//现在选中的在原集合中
            {
                foreach (CModuleBase cMod in selected)
                {
                    m_cMultiSelectList.m_selectedModules.Remove(cMod);
                }
                //将本次选定的放置集合的最前面，思路就是把原集合清空，把集合的顺序换一下，想出来的不让i不乱跑的办法
                List<CModuleBase> selected_new = new List<CModuleBase>();
                foreach (CModuleBase cMod in selected)
                {
                    selected_new.Add(cMod);
                }
                foreach (CModuleBase cMod in m_cMultiSelectList.m_selectedModules)
                {
                    selected_new.Add(cMod);
                }
                // A new list replaces the old one; m_SelectedSensors is left as it was.
                m_cMultiSelectList.m_selectedModules = selected_new;
            }
            return true;
        }
        //选中上方按钮且长方形框住的元器件
        public bool CheckIfSelectNull()
        {
            // If any sensor is in the selection, only the sensors get IsSelected; otherwise every
            // selected module does. Returns false only when both lists are empty.
            if(m_cMultiSelectList.m_SelectedSensors.Count != 0)
            {
                foreach (CModuleBase cMod in m_cMultiSelectList.m_SelectedSensors)
                {
                    cMod.IsSelected = true;
                }
                return true;
            }
            if (m_cMultiSelectList.m_selectedModules.Count != 0)
            {
                foreach (CModuleBase cMod in m_cMultiSelectList.m_selectedModules)
                {
                    cMod.IsSelected = true;
                }
                return true;
            }
            return false;
        }
        public void SelectModuleByRect(System.Windows.Shapes.Rectangle rect)
        {
            // Takes only modules lying entirely inside the rectangle, and skips lines and input
            // and output ports. Each module's rectangle uses the width member for its width and
            // ActualHeight for its height.
            ClearAllSelected();
            m_cMultiSelectList.Clear();
            // Canvas.GetLeft and Canvas.GetTop return NaN when the attached value was never set.
            double Left = Canvas.GetLeft(rect);
            double Top = Canvas.GetTop(rect);
            Rect Sel = new Rect(Left, Top, rect.Width, rect.Height);
            foreach (CModuleBase cMod in this.m_cModuleCollection.m_listModule)
            {
                Rect recModule = new Rect(cMod.Left, cMod.Top, cMod.width, cMod.ActualHeight);
                if (Sel.Contains(recModule))
                {
                    if (Double.IsNaN(Left))
                        break;
                    if (Double.IsNaN(Top))
                        return;
                    if (!(cMod is CModuleLine) && !(cMod is CModuleInputPort) && !(cMod is CModuleOutputPort))
                    {
                        cMod.IsSelected = true;
                        m_cMultiSelectList.Add(cMod);
                    }
                }
            }
            return;
        }
        //================================================
        //是关于显示非同轴连接指示直线的编辑操作
        public bool VisualRectControl(ref System.Windows.Shapes.Rectangle rectangle, Point point, CModuleBase cMod)
        {
            // Only a sensor that the filter maps to an input port gets the indicator; otherwise
            // false is returned and the rectangle is left untouched.
            if (!(cMod is CModuleBase_Sensor))
            {
                return false;
            }
            CModuleInputPort cPort = this.m_cPositionFilter.GetPortBySensorPos(cMod);
            if (cPort == null)
            {
                return false;
            }

            return this.VisualRect(ref rectangle, point, cMod, cPort);
        }
        /// <summary>
        /// 获取感兴趣的input port,传进来的是sensor，传出来的是input port
        /// </summary>
        /// <param name="cSensor"></param>
        /// <returns></returns>
        public CModuleInputPort GetInterestedInputPort(CModuleBase cSensor)
        {
            return this.m_cPositionFilter.GetPortBySensorPos(cSensor);
        }
        //显示连线标志，以调整真正光幕的位置
        private bool VisualRect(ref System.Windows.Shapes.Rectangle rectangle, Point pt, CModuleBase cMod, CModuleBase port)
        {
            if (cMod == null)
            {
                return false;
            }
            // The horizontal position depends only on the canvas width and the module width.
            // Example: canvas width 1000 and module width 50 give 110 - 30.5 = 79.5; the top
            // aligns with the port.
            Canvas.SetLeft(rectangle, (m_cPositionFilter.m_CanvasWidth * 0.11) - cMod.ActualWidth * 0.61);
            Canvas.SetTop(rectangle, port.Top);
            //若考虑到元件静态库可能引入第三方元件，如漫反射光电传感器等，需要修改ActualWidth为60

            if (this.m_cPositionFilter.CheckIfPosLegal(cMod) == false ||
                (port.m_ListOutput[0].IsNetConnected && port.m_ListOutput[0].m_ListPinConnected[0].m_Parent != cMod.m_ListInput[0].GetModuleConnected()))
            {
                // Red when the filter rejects the position, or when the port's first output is
                // already wired to a module other than the one connected to the sensor's first
                // input.
                rectangle.Stroke = System.Windows.Media.Brushes.IndianRed;
            }
            else if (IsApproachin(Canvas.GetLeft(rectangle), Canvas.GetTop(rectangle), cMod.Left, cMod.Top))
            {
                // Nearness is measured between the rectangle's top-left and the module's top-left.
                rectangle.Stroke = System.Windows.Media.Brushes.MediumBlue;
            }
            else
            {
                rectangle.Stroke = System.Windows.Media.Brushes.DarkBlue;
            }
            rectangle.Visibility = Visibility.Visible;
            return true;
        }

        //判断是否为同轴连线情况，即判断感应器x,y轴是否在一条线上,是就说明走同轴连线显示线自动长到完美位置
        private bool IsApproachin(double x1, double y1, double x2, double y2)
        {
            // True when the points lie within 60 horizontally and 15 vertically. Example: (40,100)
            // and (90,110) differ by 50 and 10, so the result is true.
            if (Math.Abs(x1 - x2) <= 60 && Math.Abs(y1 - y2) <= 15)
            {
                return true;
            }
            return false;
        }
        private Point PosGridManage(CModuleBase cMod, double x, double y)
        {
            double tempX = x;
            double tempY = y;
            Point pt = new Point(tempX, tempY);
            if (m_cPositionFilter.CheckXValid(cMod, pt))
                x = tempX;
            if (m_cPositionFilter.CheckYValid(cMod, pt))
                y = tempY;
            pt = new Point(x, y);
            return pt;
        }
    }
}

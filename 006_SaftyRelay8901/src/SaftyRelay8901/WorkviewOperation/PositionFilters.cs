/*
 * Checks and sets where modules may sit on the work canvas, with sensors kept in a left column and
 * function blocks in a middle band. Init must run first: it reads the panel width from settings,
 * derives the column edges in Sector, and builds the fixed points for input and output ports. Drop
 * handling runs CheckIfPosLegal, then CheckIfValid, then the private PlaceModule, which snaps a
 * sensor onto an input port point. CheckIfValid stores its overlap result in m_IntersectInfo, and
 * CheckIfModIntersect, IsDirectSpear and the public PlaceModule later read that stored result.
 */
using SaftyRelay8901.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SaftyRelay8901.WorkviewOperation
{
    /// <summary>
    /// Holds the canvas geometry and answers placement questions against the modules in
    /// m_cModuleCollection.m_listModule.
    /// </summary>
    public class CPositionFilter
    {
        /// <summary>
        /// Source of every module tested for overlap or port hits; set once by the constructor.
        /// </summary>
        public CModCollection m_cModuleCollection;
        /// <summary>
        /// Filled by Init in port order, so list index i is input port i; PlacePort and the sensor
        /// snapping read it by that index.
        /// </summary>
        public List<Point> m_ListInputPortPoint;
        public List<Point> m_ListOutputPortPoint;
        /// <summary>
        /// Set only in Init, from the workPanelWidth setting.
        /// </summary>
        public double m_CanvasWidth
        {
            get;
            private set;
        }
        public double m_CanvasHeight
        {
            get;
            private set;
        }


        List<double> heightList = new List<double>();

        /// <summary>
        /// Result of the last CheckIfValid call; methods that read it see stale data until
        /// CheckIfValid runs again for the module in hand.
        /// </summary>
        public CIntersectInfo m_IntersectInfo = new CIntersectInfo();
        /// <summary>
        /// Column edges along X: Sector[0] ends the sensor column and Sector[1] ends the function
        /// block band; both are zero until Init runs.
        /// </summary>
        private double[] Sector = new double[4];

        public CPositionFilter(CModCollection cModuleCollection)
        {
            m_cModuleCollection = cModuleCollection;
        }
        /// <summary>
        /// Has to run before any check, since the checks compare against Sector and the port lists.
        /// numOfInputPort and numOfOutputPort set how many points are built, and
        /// m_InputAndOutputSpacing sets the vertical step between input points.
        /// </summary>
        public void Init(int numOfInputPort, int numOfOutputPort, int m_InputAndOutputSpacing)
        {
            m_CanvasWidth = Properties.Settings.Default.workPanelWidth;
            // For a width of 1200 this gives Sector[0] = 240.
            Sector[0] = m_CanvasWidth / 5;
            // Works out to 5W/7 + W/6, about 0.88 of the width; for 1200 that is 857.14 + 200 =
            // 1057.14.
            Sector[1] = 6 * m_CanvasWidth * 5 / 42 + (m_CanvasWidth / 6);
            Sector[2] = m_CanvasWidth;

            m_ListInputPortPoint = new List<Point>();
            m_ListOutputPortPoint = new List<Point>();

            for (int i = 0; i < numOfInputPort; i++)
            {
                Point point = new Point();
                point.X = m_CanvasWidth * 0.11;
                point.Y = m_InputAndOutputSpacing * i + 16;
                // Multiplying by 20 and then dividing by 20 leaves the value unchanged, so this
                // rounds to the nearest whole unit: width 1200 and spacing 100 give (132, 16),
                // (132, 116) and so on.
                point.X = Math.Round(point.X * 20 / 20);
                point.Y = Math.Round(point.Y * 20 / 20);
                m_ListInputPortPoint.Add(point);
            }
            for (int i = 0; i < numOfOutputPort; i++)
            {
                Point point = new Point();
                // Output points use a fixed step of 125, whatever spacing was passed in.
                point.X = m_CanvasWidth * 30 / 32 - 40;
                point.Y = 125 * i + 16;
                // Snaps to the nearest multiple of 20. Width 1200 gives X = 1085, which becomes
                // 1080; row 0 has Y = 16, which becomes 20, and row 1 has Y = 141, which becomes
                // 140.
                point.X = Math.Round(point.X / 20) * 20;
                point.Y = Math.Round(point.Y / 20) * 20;

                m_ListOutputPortPoint.Add(point);
            }
        }
        /// <summary>
        /// Returns true for a position that fits its module type. Fully on the panel: a sensor
        /// needs Left + width/4 within Sector[0], and a function block has to lie wholly between
        /// Sector[0] and Sector[1]. Any other type passes. Off the panel, only a sensor hanging
        /// slightly past the left edge passes.
        /// </summary>
        public bool CheckIfPosLegal(CModuleBase cMod)
        {
            if (IsEnterWorkPanel(cMod))
            {
                if (cMod is CModuleBase_Sensor &&
                    cMod.Left + cMod.ActualWidth / 2 < 0)
                {
                    return false;
                }
                // Lets a sensor cross the sensor column's edge by up to three quarters of its
                // width. With a width of 80 and Sector[0] = 240, Left = 180 passes (200 is not
                // over 240), while Left = 221 fails.
                if (cMod is CModuleBase_Sensor && cMod.Left + cMod.ActualWidth / 4 > Sector[0])
                {
                    return false;
                }
                if (cMod is CModuleFunctionBlockControl)
                {
                    if (cMod.Left < Sector[0])
                    {
                        return false;
                    }
                    if (cMod.Left + cMod.ActualWidth > Sector[1])
                    {
                        return false;
                    }
                }

            }
            else
            {
                // A sensor of width 80 with Left = -15 passes, since -20 < -15 < 0. Left = -25, or
                // a module off the panel on any other side, returns false.
                if (cMod is CModuleBase_Sensor && cMod.Left > -cMod.ActualWidth * 0.25 && cMod.Left < 0)
                {
                    return true;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// True only when the module's whole rectangle lies in the panel: from 0 to the canvas
        /// width, and from 0 to the workPanelHeight setting.
        /// </summary>
        public bool IsEnterWorkPanel(CModuleBase cMod)
        {
            if (cMod.Left < 0 ||
               cMod.Left + cMod.ActualWidth > m_CanvasWidth ||
               cMod.Top < 0 ||
               cMod.Top + cMod.ActualHeight > Properties.Settings.Default.workPanelHeight)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Null gives false. Otherwise it rebuilds m_IntersectInfo, and it returns false when the
        /// module's unpadded rectangle overlaps any module gathered by the padded search.
        /// </summary>
        public bool CheckIfValid(CModuleBase cMod = null)
        {
            if (cMod == null)
            {
                return false;
            }
            // The search pads each rectangle by 5 on every side, so neighbours within a 10-unit
            // gap are gathered too. The test on the next line uses unpadded rectangles, so such
            // near neighbours do not cause a failure by themselves.
            m_IntersectInfo = IsRectIntersect(cMod);
            if (m_IntersectInfo.CheckInterSect(cMod))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 判断移动的是否是参照传感器
        /// </summary>
        /// <param name="cMod"></param>
        /// <returns></returns>
        public bool CheckIfModIntersect(CModuleBase cMod)
        {
            // Tests against one stored module only, interMod, and not against every module
            // gathered.
            if (m_IntersectInfo.interMod != null)
            {
                if (m_IntersectInfo.IsModInterSect(cMod))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// pt is the grab point and offset is its distance from the rectangle's left edge, so pt.X
        /// - offset is the left edge and pt.X + (rect.Width - offset) is the right edge. Only
        /// "Sensor" uses the column from 0 to Sector[0]; every other type string uses the band from
        /// Sector[0] to Sector[1].
        /// </summary>
        public bool CheckXValid(string type, Point pt, Rect rect, double offset)
        {
            if (type == "Sensor")
            {
                if (pt.X - offset < 0 || pt.X + (rect.Width - offset) > Sector[0])
                {
                    return false;
                }
            }
            else
            {
                if (pt.X - offset < Sector[0] ||
                    pt.X + (rect.Width - offset) > Sector[1])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Here pt is the module's top-left corner. Types that are neither sensor nor function
        /// block are not checked and return true.
        /// </summary>
        public bool CheckXValid(CModuleBase cMod, Point pt)
        {
            if (cMod is CModuleBase_Sensor)
            {
                if (pt.X < 0 || pt.X + cMod.ActualWidth > Sector[0])
                {
                    return false;
                }
            }
            if (cMod is CModuleFunctionBlockControl)
            {
                if (pt.X <Sector[0] ||
                    pt.X + cMod.ActualWidth > Sector[1])
                {
                    return false;
                }
            }


            return true;
        }


        /// <summary>
        /// The vertical version of the offset check: the top edge is pt.Y - offset and the bottom
        /// edge is pt.Y + rect.Height - offset, and both must lie within the panel height.
        /// </summary>
        public bool CheckYValid(Point pt, Rect rect, double offset)
        {
            if (pt.Y - offset < 0)
            {
                return false;
            }

            if (pt.Y + (rect.Height - offset) > Properties.Settings.Default.workPanelHeight)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// pt is the top-left corner; the module's ActualHeight must fit between 0 and
        /// workPanelHeight.
        /// </summary>
        public bool CheckYValid(CModuleBase cMod, Point pt)
        {
            if (pt.Y < 0)
            {
                return false;
            }

            if (pt.Y + cMod.ActualHeight > Properties.Settings.Default.workPanelHeight)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断是否插入参照传感器
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="last_pt"></param>
        /// <param name="direct"></param>
        /// <returns></returns>
        public bool IsDirectSpear(CModuleBase cMod, Point pt, Point last_pt, Direct direct)
        {
            // True when the move from last_pt to pt goes past the stored module on its far side
            // along the given axis, for example moving left with pt.X already below interMod.Left.
            // With no stored module, or any other Direct value, it returns false.
            if (m_IntersectInfo.interMod != null)
            {
                switch (direct)
                {
                    case Direct.Horizonal:
                        if (pt.X < last_pt.X &&
                            pt.X < m_IntersectInfo.interMod.Left)
                        {
                            return true;
                        }
                        if (pt.X > last_pt.X &&
                            pt.X > m_IntersectInfo.interMod.Left + m_IntersectInfo.interMod.ActualWidth)
                        {
                            return true;
                        }
                        return false;
                    case Direct.Vertical:
                        if (pt.Y < last_pt.Y && pt.Y < m_IntersectInfo.interMod.Top)
                        {
                            return true;
                        }
                        if (pt.Y > last_pt.Y && pt.Y > m_IntersectInfo.interMod.Top + m_IntersectInfo.interMod.ActualHeight)
                        {
                            return true;
                        }
                        return false;

                }
            }

            return false;
        }

        /// <summary>
        /// 将元件箱里的元件拖到工作区后放置这个元件
        /// </summary>
        /// <param name="fromPoint"></param>
        /// <param name="cMod"></param>
        /// <returns></returns>
        public bool PlaceModule(Point fromPoint, CModuleBase cMod)
        {
            // A sensor ignores fromPoint: it takes the position of the module two links back along
            // input 0. A break in either link returns false, and the sensor is left where it was.
            if (cMod is CModuleBase_Sensor)
            {
                CModuleBase lCMod = cMod.m_ListInput[0].GetModuleConnected();
                if (lCMod == null)
                {
                    return false;
                }
                CModuleBase llCMod = lCMod.m_ListInput[0].GetModuleConnected();
                if (llCMod == null)
                {
                    return false;
                }
                SetModulePos(cMod, llCMod.Left, llCMod.Top);
            }
            else
            {
                SetModulePos(cMod, fromPoint.X, fromPoint.Y);
            }

            // Reads the overlap result from the last CheckIfValid, so the sensor is tested against
            // that stored module only, plus the column rules.
            if (m_IntersectInfo.IsModInterSect(cMod) || !CheckIfPosLegal(cMod))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes the move straight to the module's own Drag.
        /// </summary>
        public void DragModule(CModuleBase cMod, double left, double top)
        {
            cMod.Drag(left, top);
        }

        private void SetModulePos(CModuleBase cMod, double left, double top)
        {
            cMod.SetPosition(left, top);
        }

        /// <summary>
        /// 当元件箱内的元件试着拖到工作区内,放置时执行的函数
        /// </summary>
        /// <param name="cMod"></param>
        /// <returns></returns>
        public bool TryToPlaceModule(CModuleBase cMod)
        {
            // Any exception thrown during the checks or the snapping makes this return false.
            try
            {
                if (!CheckIfPosLegal(cMod))
                {
                    return false;
                }

                // Needs to come before PlaceModule, because it refreshes m_IntersectInfo.
                if (!CheckIfValid(cMod))
                {
                    return false;
                }
                // The overlap checks run on the drop position, before a sensor is snapped to its
                // port point, so the snapped position is not checked again.
                if (!PlaceModule(cMod))
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 判断放置的元件是否合法
        /// </summary>
        /// <param name="cMod"></param>
        /// <returns></returns>
        private bool PlaceModule(CModuleBase cMod)
        {
            // Non-sensor modules are not moved and always pass.
            if (cMod is CModuleBase_Sensor)
            {
                // Snapping by overlap comes first; the connection is used only when the sensor
                // overlaps no port box.
                int index = GetPortIndexBySensorPos(cMod);
                if (index != -1)
                {
                    SetModulePos(cMod, m_ListInputPortPoint[index].X, m_ListInputPortPoint[index].Y);
                }
                else
                {
                    // With the input net selected, the index comes from the connection. A missing
                    // link throws, and TryToPlaceModule turns that into false.
                    if (cMod.m_ListInput[0].IsNetSelected)
                    {
                        index = GetPortIndexBySensorConn(cMod);
                        SetModulePos(cMod, m_ListInputPortPoint[index].X, m_ListInputPortPoint[index].Y);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;

        }
        /// <summary>
        /// 放置传感器
        /// </summary>
        /// <param name="cMod"></param>
        /// <returns></returns>
        public CModuleInputPort GetPortBySensorPos(CModuleBase cMod)
        {
            // Collects the input port modules whose rectangles overlap the sensor, together with
            // each overlap rectangle.
            List<Rect> listRect = new List<Rect>();
            List<CModuleInputPort> listPt = new List<CModuleInputPort>();
            try
            {
                //简化判断是否放置到端口上方
                foreach (CModuleBase cModBase in m_cModuleCollection.m_listModule)
                {
                    if (cModBase is CModuleInputPort)
                    {
                        Rect targetRect = cModBase.GetRect();
                        Rect intRect = cMod.GetRect();
                        targetRect.Intersect(intRect);
                        if (!targetRect.IsEmpty)
                        {
                            listRect.Add(targetRect);
                            listPt.Add(cModBase as CModuleInputPort);
                        }
                    }
                }
                // No overlap gives null, and one overlap gives that port directly.
                if (listRect.Count == 0)
                {
                    return null;
                }
                if (listRect.Count == 1)
                {
                    return listPt[0];
                }
                // The tallest overlap wins, and a tie keeps the port found first in the
                // collection.
                int largestRangeForPort = 0;
                for (int i = 1; i < listRect.Count; i++)
                {
                    if (listRect[i].Height > listRect[largestRangeForPort].Height)
                    {
                        largestRangeForPort = i;
                    }
                }
                return listPt[largestRangeForPort];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Follows input 0 through two connected modules and subtracts 101 from the last one's
        /// m_IndexCalculate; a value of 103 gives index 2. Neither hop is checked for null.
        /// </summary>
        public int GetPortIndexBySensorConn(CModuleBase cMod)
        {
            return (cMod.m_ListInput[0].GetModuleConnected().m_ListInput[0].GetModuleConnected().m_IndexCalculate - 101);
        }
        /// <summary>
        /// 放置传感器
        /// </summary>
        /// <param name="cMod"></param>
        /// <returns></returns>
        public int GetPortIndexBySensorPos(CModuleBase cMod)
        {
            // Works like GetPortBySensorPos, but against the fixed input port points from Init
            // instead of port modules, and returns the list index, or -1.
            List<Rect> listRect = new List<Rect>();
            List<int> listPt = new List<int>();
            try
            {
                //赋值端口顺序 插入点到传感器距离关系
                for (int i = 0; i < m_ListInputPortPoint.Count(); i++)
                {
                    Point pt = m_ListInputPortPoint[i];
                    // Each port point is treated as the top-left corner of a 60 by 60 box.
                    Rect targetRect = new Rect(pt.X, pt.Y, 60, 60);
                    Rect intRect = new Rect(cMod.Left, cMod.Top, cMod.ActualWidth, cMod.ActualHeight);
                    targetRect.Intersect(intRect);
                    if (!targetRect.IsEmpty)
                    {
                        listRect.Add(targetRect);
                        listPt.Add(i);
                    }
                }
                // No box hit gives -1, and the private PlaceModule then falls back to the
                // connection.
                if (listPt.Count == 0)
                {
                    return -1;
                }
                if (listPt.Count == 1)
                {
                    return listPt[0];
                }
                // The tallest overlap wins, and a tie keeps the lower index. With spacing 50 the
                // boxes span Y 16–76, 66–126 and 116–176. A sensor from 60 to 120 that overlaps
                // them along X overlaps them by 16, 54 and 4, so index 1 is returned.
                int largestRangeForPort = 0;
                for (int i = 0; i < listRect.Count; i++)
                {
                    if (listRect[largestRangeForPort].Height < listRect[i].Height)
                    {
                        largestRangeForPort = i;
                    }

                }
                return listPt[largestRangeForPort];

            }
            catch
            {
                return -1;
            }

        }

        /// <summary>
        /// Moves an input or output port to the i-th point of the matching list; other types are
        /// not moved. An i outside the list throws.
        /// </summary>
        public void PlacePort(CModuleBase port, int i)
        {
            if (port is CModuleInputPort)
            {
                SetModulePos(port, m_ListInputPortPoint[i].X, m_ListInputPortPoint[i].Y);
            }
            else if (port is CModuleOutputPort)
            {
                SetModulePos(port, m_ListOutputPortPoint[i].X, m_ListOutputPortPoint[i].Y);
            }

        }
        /// <summary>
        /// Skips ports, lines and cMod itself. Every module whose padded rectangle overlaps cMod's
        /// is added to the result.
        /// </summary>
        private CIntersectInfo IsRectIntersect(CModuleBase cMod)
        {
            CIntersectInfo intersectInfo = new CIntersectInfo();
            foreach (CModuleBase cModuleBase in m_cModuleCollection.m_listModule)
            {
                if (!(cModuleBase is CModuleInputPort) &&
                   !(cModuleBase is CModuleOutputPort) &&
                   !(cModuleBase is CModuleLine))
                {
                    if (cMod != cModuleBase)
                    {
                        // Width comes from the width member and height from ActualHeight, each
                        // padded by 5 per side.
                        Rect rect1 = new Rect(cMod.Left - 5, cMod.Top - 5, cMod.width + 10, cMod.ActualHeight + 10);
                        Rect rect2 = new Rect(cModuleBase.Left - 5, cModuleBase.Top - 5, cModuleBase.width + 10, cModuleBase.ActualHeight + 10);
                        Rect rect = Rect.Intersect(rect1, rect2);
                        if (!rect.IsEmpty)
                        {
                            // Overwritten on every hit, so at the end interMod and interRect hold
                            // the last overlapping module in collection order.
                            intersectInfo.interMod = cModuleBase;
                            intersectInfo.interRect = rect;
                            intersectInfo.Add(cModuleBase);
                        }
                    }
                }
            }

            return intersectInfo;
        }
        /// <summary>
        /// 检查当前模块是否会和其他模块发生冲突
        /// </summary>
        /// <param name="cMod"></param>
        /// <returns></returns>
        public bool CheckIfIntersect(CModuleBase cMod)
        {
            // Returns true when the area is clear: false for null, and false at the first other
            // module whose rectangle, padded by 10 per side, touches cMod's.
            if (cMod == null)
            {
                return false;
            }
            foreach (CModuleBase cModuleBase in m_cModuleCollection.m_listModule)
            {
                if (!(cModuleBase is CModuleInputPort) &&
                        !(cModuleBase is CModuleOutputPort) &&
                        !(cModuleBase is CModuleLine))
                {
                    if (cMod != cModuleBase)
                    {
                        Rect rect1 = new Rect(cMod.Left - 10, cMod.Top - 10, cMod.ActualWidth + 20, cMod.ActualHeight + 20);
                        Rect rect2 = new Rect(cModuleBase.Left - 10, cModuleBase.Top - 10, cModuleBase.ActualWidth + 20, cModuleBase.ActualHeight + 20);
                        // Padding by 10 on both rectangles rejects modules less than 20 units
                        // apart; ports and lines are not tested.
                        if (rect1.IntersectsWith(rect2))
                        {
                            return false;
                        }
                    }
                }
            }


            return true;
        }
        /// <summary>
        /// 当前选中元件与第一个相交元件信息
        /// </summary>
        public class CIntersectInfo
        {
            /// <summary>
            /// Set by IsRectIntersect to the last module found; it stays null when nothing
            /// overlapped.
            /// </summary>
            public CModuleBase interMod;
            public Rect interRect;

            /// <summary>
            /// Tests unpadded rectangles against interMod only; with no interMod it returns false.
            /// </summary>
            public bool IsModInterSect(CModuleBase cMod)
            {
                if (interMod != null)
                {
                    Rect r1 = new Rect(cMod.Left, cMod.Top, cMod.ActualWidth, cMod.ActualHeight);
                    Rect r2 = new Rect(interMod.Left, interMod.Top, interMod.ActualWidth, interMod.ActualHeight);
                    if (r1.IntersectsWith(r2))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// 所有相交元件
            /// </summary>
            private List<CModuleBase> interModsCollect = new List<CModuleBase>();

            /// <summary>
            /// True if the module's unpadded rectangle overlaps any gathered module.
            /// </summary>
            private bool isModInterSect(CModuleBase cMod)
            {
                foreach (var item in interModsCollect)
                {
                    Rect r1 = new Rect(cMod.Left, cMod.Top, cMod.ActualWidth, cMod.ActualHeight);
                    Rect r2 = new Rect(item.Left, item.Top, item.ActualWidth, item.ActualHeight);
                    if (r1.IntersectsWith(r2))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Duplicates are not filtered; IsRectIntersect adds each module at most once per
            /// search.
            /// </summary>
            public void Add(CModuleBase cMod)
            {
                interModsCollect.Add(cMod);
            }

            /// <summary>
            /// 检查是否发生碰撞
            /// </summary>
            /// <param name="cMod"></param>
            /// <returns></returns>
            public bool CheckInterSect(CModuleBase cMod)
            {
                // An empty collection means the padded search found nothing, so there can be no
                // unpadded overlap either.
                if (interModsCollect.Count <= 0)
                {
                    return false;
                }
                if (isModInterSect(cMod))
                {
                    return true;
                }
                return false;
            }
        }
    }
}

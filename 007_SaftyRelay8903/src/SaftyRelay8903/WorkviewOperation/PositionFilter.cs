/*
 * Checks where a draggable module may sit on the work canvas: inside the canvas bounds and clear
 * of other block modules. Init must run first, because the bounds stay zero until then and every
 * module of nonzero size fails the edge checks. CheckIfValid scans the module collection and
 * stores the first nearby neighbour in m_IntersectInfo. PlaceModule, CheckIfModIntersect and
 * IsDirectSpear then read that stored neighbour without rescanning. The stored neighbour therefore
 * stays stale until the next CheckIfValid or TryToPlaceModule call.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using SaftyRelay8903.Database;

namespace SaftyRelay8903.WorkviewOperation
{
    public class CPositionFilter
    {
        /// <summary>
        /// Holds the result of the latest neighbour scan and is replaced wholesale by each
        /// CheckIfValid call.
        /// </summary>
        public CPositionFilter.CIntersectInfo m_IntersectInfo = new CIntersectInfo();
        public CModCollection m_cModuleCollection;
        public double m_CanvasWidth { get; private set; }
        public double m_CanvasHeight { get; private set; }

        public CPositionFilter(CModCollection cModuleCollection)
        {
            m_cModuleCollection = cModuleCollection;
        }

        /// <summary>
        /// The canvas is larger than the configured panel, for example a width of 1000 gives 1400
        /// and a height of 800 gives 880.
        /// </summary>
        public void Init()
        {
            m_CanvasWidth = Properties.Settings.Default.workPanelWidth * 1.4;
            m_CanvasHeight = Properties.Settings.Default.workPanelHeight * 1.1;
        }

        public bool CheckIfPosLegal(CModuleBase cMod)
        {
            return this.IsEnterWorkPanel(cMod);
        }

        /// <summary>
        /// A module passes only if its whole rectangle lies within 0 to the canvas width and
        /// height. For example, Left 1350 with width 100 on a 1400-wide canvas ends at 1450 and
        /// fails.
        /// </summary>
        public bool IsEnterWorkPanel(CModuleBase cMod)
        {
            if (cMod.Left < 0 || cMod.Left + cMod.ActualWidth > m_CanvasWidth)
            {
                return false;
            }
            if (cMod.Top < 0 || cMod.Top + cMod.ActualHeight > m_CanvasHeight)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null module counts as invalid. Otherwise it is invalid only when its plain rectangle
        /// overlaps the neighbour that the padded scan found.
        /// </summary>
        public bool CheckIfValid(CModuleBase cMod = null)
        {
            if (cMod == null)
            {
                return false;
            }
            m_IntersectInfo = IsRectIntersect(cMod);
            if (m_IntersectInfo.CheckInterSect(cMod))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tests against the neighbour stored by the last CheckIfValid. Before any scan has found
        /// one, this returns false.
        /// </summary>
        public bool CheckIfModIntersect(CModuleBase cMod)
        {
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
        /// The offset is the distance from the module's left edge to pt, so the left edge is pt.X -
        /// offset. For example, pt.X 30 with offset 40 gives -10 and fails.
        /// </summary>
        public bool CheckXValid(string type, Point pt, Rect rect, double offset)
        {
            if (pt.X - offset< 0 || pt.X + (rect.Width - offset)>m_CanvasWidth)
            {
                return false;
            }
            return true;
        }

        public bool CheckXValid(CModuleBase cMod, Point pt)
        {
            if (pt.X < 0 || pt.X + cMod.ActualWidth > m_CanvasWidth)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works like CheckXValid on the vertical axis, with offset measured from the top edge.
        /// </summary>
        public bool CheckYValid(Point pt, Rect rect, double offset)
        {
            if (pt.Y - offset < 0)
            {
                return false;
            }
            if (pt.Y + (rect.Height - offset)>m_CanvasHeight)
            {
                return false;
            }
            return true;
        }

        public bool CheckYValid(CModuleBase cMod, Point pt)
        {
            if (pt.Y < 0)
            {
                return false;
            }
            if (pt.Y + cMod.ActualHeight > m_CanvasHeight)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true once the pointer has moved past the stored neighbour's far edge in the
        /// direction of travel. Moving left past its Left edge counts, and so does moving right
        /// past Left plus width; the vertical case works the same way. If the pointer has not moved
        /// on that axis, or no neighbour is stored, the result is false.
        /// </summary>
        public bool IsDirectSpear(CModuleBase cMod, Point pt, Point last_pt, Direct direct)
        {
            if (m_IntersectInfo.interMod != null)
            {
                switch (direct)
                {
                    case Direct.Horizonal:
                        if (pt.X < last_pt.X)
                        {
                            if (pt.X < m_IntersectInfo.interMod.Left)
                            {
                                return true;
                            }
                        }
                        else if (pt.X > last_pt.X)
                        {
                            if (pt.X > m_IntersectInfo.interMod.Left + m_IntersectInfo.interMod.ActualWidth)
                            {
                                return true;
                            }
                        }
                        break;
                    case Direct.Vertical:
                        if (pt.Y < last_pt.Y)
                        {
                            if (pt.Y < m_IntersectInfo.interMod.Top)
                            {
                                return true;
                            }
                        }
                        else if (pt.Y > last_pt.Y)
                        {
                            if (pt.Y > m_IntersectInfo.interMod.Top + m_IntersectInfo.interMod.ActualHeight)
                            {
                                return true;
                            }
                        }
                        break;
                }
            }
            return false;
        }


        /// <summary>
        /// Moves the module first, so the checks see the new position. The overlap test uses the
        /// neighbour from the last scan rather than a fresh one.
        /// </summary>
        public bool PlaceModule(Point fromPoint, CModuleBase cMod)
        {
            //将模块移到鼠标处根据碰撞情况进行模块摆放
            SetModulePos(cMod, fromPoint.X, fromPoint.Y);

            if (this.m_IntersectInfo.IsModInterSect(cMod) || !this.CheckIfPosLegal(cMod))
            {
                return false;
            }
            return true;
        }

        public void DragModule(CModuleBase cMod, double left, double top)
        {
            cMod.Drag(left, top);
        }

        private void SetModulePos(CModuleBase cMod, double left, double top)
        {
            cMod.SetPosition(left, top);
        }

        /// <summary>
        /// Bounds come first, so an off-canvas module is rejected without scanning. Any exception
        /// thrown during the checks also yields false.
        /// </summary>
        public bool TryToPlaceModule(CModuleBase cMod)
        {
            try
            {              
                if (!CheckIfPosLegal(cMod))
                {
                    return false;
                }
                if (!CheckIfValid(cMod))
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
        /// Pads both rectangles by 5 on every side, so modules within 10 units of each other become
        /// candidates. The loop stops at the first match, so only one neighbour is recorded even if
        /// several are close. The caller still decides on real overlap through CheckInterSect.
        /// </summary>
        private CIntersectInfo IsRectIntersect(CModuleBase cMod)
        {
            CIntersectInfo iRectInfo = new CIntersectInfo();
            foreach (CModuleBase cModule in m_cModuleCollection.m_listModule)
            {
                // Ports and connection lines are skipped, so only block modules can block
                // placement.
                if (cModule is CModuleInputPort || cModule is CModuleOutputPort || cModule is CModuleLine)
                {
                    continue;
                }
                if (cMod == cModule)
                {
                    continue;
                }

                Rect rect = new Rect(cMod.Left - 5, cMod.Top - 5, cMod.width + 10, cMod.ActualHeight + 10);
                Rect rect_inter = new Rect(cModule.Left - 5, cModule.Top - 5, cModule.width + 10, cModule.ActualHeight + 10);
                Rect intersect = Rect.Intersect(rect, rect_inter);
                if (!intersect.IsEmpty)
                {
                    iRectInfo.interMod = cModule;
                    iRectInfo.interRect = intersect;
                    iRectInfo.Add(cModule);
                    break;
                }             
            }
            return iRectInfo;
        }

        /// <summary>
        /// The result is true only when no block module lies within the padded distance. Each
        /// rectangle grows by 10 per side, so any gap under 20 units yields false.
        /// </summary>
        public bool CheckIfIntersect(CModuleBase cMod)
        {
            if (cMod == null)
            {
                return false;
            }
            foreach (CModuleBase cModule in m_cModuleCollection.m_listModule)
            {
                if (cModule is CModuleInputPort || cModule is CModuleOutputPort || cModule is CModuleLine)
                {
                    continue;
                }
                if (cMod == cModule)
                {
                    continue;
                }

                Rect rect = new Rect(cMod.Left - 10, cMod.Top - 10, cMod.ActualWidth + 20, cMod.ActualHeight + 20);
                Rect rect_inter = new Rect(cModule.Left - 10, cModule.Top - 10, cModule.ActualWidth + 20, cModule.ActualHeight + 20);
                if (rect.IntersectsWith(rect_inter))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Records which module was found near the tested one. interMod keeps the one neighbour
        /// used by the outer class's single-neighbour checks, while the list serves CheckInterSect.
        /// </summary>
        public class CIntersectInfo
        {
            //相交的模块信息;
            public CModuleBase interMod;
            public Rect interRect;
            private List<CModuleBase> interModsCollect = new List<CModuleBase>();

            /// <summary>
            /// Uses exact module rectangles without padding, so near misses that only the padded
            /// scan caught return false here.
            /// </summary>
            public bool IsModInterSect(CModuleBase cMod)
            {
                if (interMod != null)
                {
                    Rect factorRect = new Rect(cMod.Left, cMod.Top, cMod.ActualWidth, cMod.ActualHeight);
                    Rect intersectRect = new Rect(interMod.Left, interMod.Top, interMod.ActualWidth, interMod.ActualHeight);
                    if (factorRect.IntersectsWith(intersectRect))
                    {
                        return true;
                    }                    
                }
                return false;
            }

            /// <summary>
            /// Returns true if the module overlaps any collected neighbour. An empty list gives
            /// false.
            /// </summary>
            private bool isModInterSect(CModuleBase cMod)
            {
                foreach(CModuleBase m in interModsCollect)
                {
                    Rect factorRect = new Rect(cMod.Left, cMod.Top, cMod.ActualWidth, cMod.ActualHeight);
                    Rect intersectRect = new Rect(m.Left, m.Top, m.ActualWidth, m.ActualHeight);
                    if (factorRect.IntersectsWith(intersectRect))
                    {
                        return true;
                    }
                }
                return false;
            }

            public void Add(CModuleBase cMod)
            {
                interModsCollect.Add(cMod);
            }

            /// <summary>
            /// With nothing collected the module is clear. Since the scan adds at most one module,
            /// this checks that single neighbour.
            /// </summary>
            public bool CheckInterSect(CModuleBase cMod)
            {
                if (interModsCollect.Count<=0)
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

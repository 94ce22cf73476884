/*
 * Drives editing of modules on the workview canvas. It creates a module under the cursor, drags
 * one module or a group of selected modules, deletes them, selects by rectangle and moves a
 * connection from one port to another, all on the CModCollection passed to the constructor.
 * Position checks and moves go through a CPositionFilter built over that same collection, and most
 * committed changes raise one of the EventAfter_ events. Creating a module takes three calls:
 * CreateNewItem, then OnCreateNewItem while the module follows the cursor, then
 * OnCreateNewItemConfirm or OnCreateNewItemCancel. A single drag expects SaveModuleLastPoint
 * before OnDrag and OnDrag_Confirm, and a group drag expects SavePointMultiDrag before OnMultiDrag
 * and OnMultiDrag_Confirm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;
using SaftyRelay8903.Database;

namespace SaftyRelay8903.WorkviewOperation
{
     public class CFbOperation
    {
         /// <summary>
         /// Created over the same collection as m_cModuleCollection; every validity check, drag
         /// move and placement in this class is delegated to it, and Init simply forwards to its
         /// Init.
         /// </summary>
         private CPositionFilter m_cPositionFilter;

         /// <summary>
         /// Last cursor point at which a single-module drag passed the filter and both axis checks;
         /// SaveLastPoint can also set it.
         /// </summary>
         private Point m_LastPoint;
         /// <summary>
         /// Reference point of a group drag. SavePointMultiDrag sets it at the start, and
         /// OnMultiDrag advances it to each clamped point so that the next move is applied as a
         /// delta from it. OnMultiDrag_Confirm combines it with the saved grab vectors to compute
         /// fallback positions.
         /// </summary>
         private Point m_MultiLastPoint;
         /// <summary>
         /// Module position captured by SaveModuleLastPoint before a single drag. OnDrag_Confirm
         /// compares against it to detect no movement, uses it as the final fallback placement and
         /// reports it as the origin in EventAfter_MoveModule.
         /// </summary>
         private Point m_fromPoint;

         private CModCollection m_cModuleCollection;

         /// <summary>
         /// Current group selection, public so callers read it directly; IfAnyModuleSelected and
         /// SelectModuleByRect rebuild it.
         /// </summary>
         public CMultiSelectList m_cMultiSelectList = new CMultiSelectList();
         #region Event
         public delegate void EventAfter_DeleteModule_Handler(CModuleBase cMod);
         public event EventAfter_DeleteModule_Handler EventAfter_DeleteModule;

         public delegate void EventAfter_DeleteModuleList_Handler(List<CModuleBase> listMod);
         public event EventAfter_DeleteModuleList_Handler EventAfter_DeleteModuleList;

         public delegate void EventAfter_CreateNewModule_Handler(CModuleBase cMod);
         public event EventAfter_CreateNewModule_Handler EventAfter_CreateNewModule;

         /// <summary>
         /// ChangeChannel passes the same m_cModuleCollection reference as both the previous and
         /// the later collection.
         /// </summary>
         public delegate void EventAfter_ChangeChannel_Handler(CModCollection PreviousCollection, CModuleBase PreviousPort, CModCollection LaterCollection, CModuleBase LaterPort);
         public event EventAfter_ChangeChannel_Handler EventAfter_ChanngeChannel;

         /// <summary>
         /// Raised with the position the module had before the drag (m_fromPoint), not the new one.
         /// </summary>
         public delegate void EventAfter_MoveModule_Handler(Point pt, CModuleBase cMod);
         public event EventAfter_MoveModule_Handler EventAfter_MoveModule;

         /// <summary>
         /// listPts holds each module's previously saved point, in the same order as listMods.
         /// </summary>
         public delegate void EventAfter_MoveModuleList_Handler(List<CModuleBase> listMods, List<Point> listPts);
         public event EventAfter_MoveModuleList_Handler EventAfter_MoveModuleList;
         #endregion


         /// <summary>
         /// The position filter is built over the same collection instance, so both see the same
         /// module list.
         /// </summary>
         public CFbOperation(CModCollection cModuleCollection)
        {
            m_cModuleCollection = cModuleCollection;
            m_cPositionFilter = new CPositionFilter(m_cModuleCollection);
           
        }
         public void Init()
         {
             m_cPositionFilter.Init();
         }


         #region Delete
         /// <summary>
         /// Null is ignored. The collection's count check and index recalculation run before
         /// listeners are notified, so handlers see refreshed indices. The message string returned
         /// by CheckNumOfFBs is discarded here.
         /// </summary>
         public void DeleteModule(CModuleBase cMod)
         {
             if (cMod == null)
             {
                 return;
             }

             m_cModuleCollection.DeleteModule(cMod);
             m_cModuleCollection.CheckNumOfFBs();
             m_cModuleCollection.RefreshIndexCalculate();
             EventAfter_DeleteModule(cMod);
         }

         /// <summary>
         /// Moves ConnectedModule's connection from one port to another. The line joining it to
         /// PreviousPort is found and removed, then action runs, and only afterwards is the line
         /// joining it to LaterPort looked up. Action is therefore expected to create that new
         /// connection. Both lines are then reported to listeners.
         /// </summary>
         public void ChangeChannel(CModuleBase PreviousPort, CModuleBase LaterPort, CModuleBase ConnectedModule, Action action)
         {
             if (PreviousPort == null )
             {
                 return;
             }

             CModCollection PreviousCollection;
             // If a port is neither an input nor an output port, these placeholder instances
             // remain and are what gets deleted or reported.
             CModuleBase PreviousLine = new CModuleBase();
             CModuleBase LaterLine = new CModuleBase();

             if (PreviousPort as CModuleInputPort != null)
             {
                 PreviousLine = (PreviousPort as CModuleInputPort).GetConnectedLine(ConnectedModule);
             }
             else if (PreviousPort as CModuleOutputPort != null)
             {
                 PreviousLine = (PreviousPort as CModuleOutputPort).GetConnectedLine(ConnectedModule);
             }
             m_cModuleCollection.DeleteModule(PreviousLine);
             PreviousCollection = m_cModuleCollection;

             action();

             if (LaterPort as CModuleInputPort != null)
             {
                 LaterLine = (LaterPort as CModuleInputPort).GetConnectedLine(ConnectedModule);
             }
             else if (LaterPort as CModuleOutputPort != null)
             {
                 LaterLine = (LaterPort as CModuleOutputPort).GetConnectedLine(ConnectedModule);
             }
             // Null-conditional here, so this event can have no subscriber, unlike the other
             // events raised in this class.
             EventAfter_ChanngeChannel?.Invoke(PreviousCollection, PreviousLine, m_cModuleCollection, LaterLine);
         }
     
         /// <summary>
         /// An empty list returns with no event. Unlike the single-module overload, listeners are
         /// notified before the count check and index refresh run.
         /// </summary>
         public void DeleteModule(List<CModuleBase> listMods)
         {
            

             if (listMods.Count() == 0)
             {
                 return;
             }

             for (int i = 0; i < listMods.Count(); i++)
             {
                 m_cModuleCollection.DeleteModule(listMods[i]);
             }

             EventAfter_DeleteModuleList(listMods);
             m_cModuleCollection.CheckNumOfFBs();
             m_cModuleCollection.RefreshIndexCalculate();
         }
         #endregion

         /// <summary>
         /// First step of placement. The module is created by class name from the collection and
         /// kept hidden, translucent and selected until OnCreateNewItem first positions it. Returns
         /// false, leaving cMod null, when the collection returns null for typeName.
         /// </summary>
         public bool CreateNewItem(string typeName, ref CModuleBase cMod)
         {
            
             cMod = m_cModuleCollection.CreateNewModuleByClassName(typeName);
             if (cMod == null)
             {
                 return false;
             }
             cMod.Visibility = Visibility.Hidden;
             cMod.Opacity = 0.8;
             cMod.IsSelected = true;
             
             return true;
         }
         /// <summary>
         /// Called while the new module follows the cursor. Its top-left is placed so the cursor
         /// sits at its centre, snapped to the 20-unit grid, and it is made visible and opaque. The
         /// cursor shows No when the filter rejects the module or either axis check fails, and
         /// Cross otherwise. The module is moved to the snapped point in every case, and the method
         /// returns true for any non-null module.
         /// </summary>
         public bool OnCreateNewItem(Point pt, CModuleBase cMod)
         {
            
             if (cMod == null)
             {
                
                 return false;
             }

             // Example: a 100 by 60 module with the cursor at (215, 133) gives (165, 103), which
             // PosGridManage rounds to (160, 100).
             Point initPT = PosGridManage(cMod, pt.X - cMod.ActualWidth / 2, pt.Y - cMod.ActualHeight/2);

             cMod.Visibility = Visibility.Visible;
             cMod.Opacity = 1;

             // A rejected module skips the axis checks but is still moved, so it keeps following
             // the cursor with a No cursor.
             if (!m_cPositionFilter.CheckIfValid(cMod))
             {
                 System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.No;
                 m_cPositionFilter.DragModule(cMod, initPT.X, initPT.Y);
                 return true;
             }
             if (m_cPositionFilter.CheckXValid(cMod, pt) && m_cPositionFilter.CheckYValid(cMod, pt))
             {
                 System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Cross;
             }
             else
             {
                 System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.No;
             }
             m_cPositionFilter.DragModule(cMod, initPT.X, initPT.Y);
             return true;
         }


         /// <summary>
         /// Ends placement without keeping the module: the override cursor is cleared and the
         /// pending module is removed from the collection. No event is raised.
         /// </summary>
         public void OnCreateNewItemCancel(CModuleBase cMod)
         {
             System.Windows.Input.Mouse.OverrideCursor = null;
            
             m_cModuleCollection.DeleteModule(cMod);
             
         }


         /// <summary>
         /// Final step of placement. Returns false for a null module, and also when the
         /// collection's count check returns a message; that message is shown and the module
         /// deleted, while cMod still refers to it. When the filter cannot place the module, it is
         /// deleted and cMod set to null, yet true is returned, so the result alone does not say
         /// whether a module was added.
         /// </summary>
         public bool OnCreateNewItemConfirm(Point pt, ref CModuleBase cMod)
         {
             System.Windows.Input.Mouse.OverrideCursor = null;
             if (cMod == null)
             {
                 return false;
             }

             if (!m_cPositionFilter.TryToPlaceModule(cMod))
             {
                m_cModuleCollection.DeleteModule(cMod);
                cMod = null;
                return true;
             }
             // Records the accepted spot as the module's last good position before the count check
             // runs.
             cMod.SaveModuleLastPt();
             string checker = m_cModuleCollection.CheckNumOfFBs();
             if (checker != null)
             {
                 MessageBox.Show(checker);
                 m_cModuleCollection.DeleteModule(cMod);
                 return false;
             }
             // Listeners are notified before indices are recalculated, the reverse of the order in
             // DeleteModule(CModuleBase).
             EventAfter_CreateNewModule(cMod);
             m_cModuleCollection.RefreshIndexCalculate();
             return true;
         }


         /// <summary>
         /// Per-move handler for a single-module drag. Z-index 2 lifts the module above the others.
         /// The last good position is updated only when the filter accepts the module and both axis
         /// checks pass, which gives OnDrag_Confirm a fallback. The module always follows pt, and
         /// the cursor shows Cross or No to match.
         /// </summary>
         public bool OnDrag(Point pt, CModuleBase cMod)
         {
             if (cMod == null)
             {
                 return false;
             }

             cMod.SetValue(Canvas.ZIndexProperty, 2);

                 
             if(!m_cPositionFilter.CheckIfValid(cMod))
             {
                 System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.No;
                
                 m_cPositionFilter.DragModule(cMod, pt.X, pt.Y);
                 return true;
             }
             bool checkX = m_cPositionFilter.CheckXValid(cMod, pt);
             bool checkY = m_cPositionFilter.CheckYValid(cMod, pt);
             if (checkX && checkY)
             {
                 System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Cross;
                
                 m_LastPoint = pt;
                 cMod.SaveModuleLastPt(); 
             }
             else
             {
                 System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.No;
             }
             m_cPositionFilter.DragModule(cMod, pt.X, pt.Y);
             return true;
         }

         /// <summary>
         /// Ends a single drag and restores Z-index 1. If the filter cannot place the module where
         /// it was dropped, it tries the last good point from OnDrag, then the start point from
         /// SaveModuleLastPoint. Returns false with no event when the final position equals the
         /// start point. Otherwise it raises EventAfter_MoveModule with the start point and saves
         /// the new position as the last good one.
         /// </summary>
         public bool OnDrag_Confirm(Point toPoint, CModuleBase cMod)
         {
             System.Windows.Input.Mouse.OverrideCursor = null;

             if (cMod == null)
             {
                 return false;
             }
             cMod.SetValue(Canvas.ZIndexProperty, 1);

             if (!m_cPositionFilter.TryToPlaceModule(cMod))
             {
                 Point prevPoint = new Point(cMod.m_ModuleLastPt.X, cMod.m_ModuleLastPt.Y);
                 if (!m_cPositionFilter.PlaceModule(prevPoint, cMod))
                 {
                     m_cPositionFilter.PlaceModule(m_fromPoint, cMod);
                 }   
             }
             double x = 0;
             double y = 0;
             cMod.GetPosition(ref x, ref y);
             Point point = new Point(x, y);
             // Point.Equals compares exactly, so a module that ends at its start, for example
             // after both fallbacks, counts as not moved.
             if (point.Equals(m_fromPoint))
             {
                 return false;
             }
             EventAfter_MoveModule(m_fromPoint, cMod);
             cMod.SaveModuleLastPt();

             m_cModuleCollection.RefreshIndexCalculate();

             return true;
         }

        //Multi DragMethod
         private Point GetPointOnMultiDrag(Point pt)
         {
             // Clamps the group drag point per axis: an axis whose check fails keeps its
             // coordinate from m_MultiLastPoint, so the group slides along the other axis. The X
             // check uses the Sensor rule when any sensor is selected and the default rule
             // otherwise, both against the selection's bounding rectangle and grab offset.
             // Example: last (100, 100) and pt (130, 90) with only Y failing gives (130, 100).
             bool xbool = false;
             if (m_cMultiSelectList.m_SelectedSensors.Count() != 0 )
             {
                 xbool = m_cPositionFilter.CheckXValid("Sensor", pt, m_cMultiSelectList.UnionRect, m_cMultiSelectList.offset_x);

             }
            
             else
             {
                 xbool = m_cPositionFilter.CheckXValid("default", pt, m_cMultiSelectList.UnionRect, m_cMultiSelectList.offset_x);

             }
              
             bool ybool = m_cPositionFilter.CheckYValid(pt, m_cMultiSelectList.UnionRect, m_cMultiSelectList.offset_y);

             Point relativePt;
             if (xbool == true && ybool == false)
             {
                 relativePt = new Point(pt.X, m_MultiLastPoint.Y);
             }
             else if(xbool == false && ybool == true)
             {
                 relativePt = new Point(m_MultiLastPoint.X, pt.Y);
             }
             else if(xbool == false&& ybool ==false )
             {
                 relativePt = new Point(m_MultiLastPoint.X, m_MultiLastPoint.Y);
             }
             else
             {
                 relativePt = pt;
             }
             return relativePt;
         }
         /// <summary>
         /// Moves one module to the given top-left, then returns the filter's CheckIfIntersect
         /// result for that spot; the move happens either way.
         /// </summary>
         private bool onMultiDrag(Point pt, CModuleBase cMod)
         {

             m_cPositionFilter.DragModule(cMod, pt.X, pt.Y);
             if (!m_cPositionFilter.CheckIfIntersect(cMod)) return false;

             return true;
         }
         /// <summary>
         /// Returns false for an empty selection. Each selected module is shifted by the clamped
         /// point minus m_MultiLastPoint, so every call applies only the step since the previous
         /// one. Example: m_MultiLastPoint (100, 100) and clamped (130, 100) move every module 30
         /// units right.
         /// </summary>
         public bool OnMultiDrag(Point pt)
         {
             if (m_cMultiSelectList.m_selectedModules.Count == 0) return false;

             bool allValid = true;

             
             Point relativePt = GetPointOnMultiDrag(pt);
             foreach (var item in m_cMultiSelectList.m_selectedModules)
             {
                 item.SetValue(Canvas.ZIndexProperty, 2);
                 // allValid latches to false at the first rejected module, and the cursor is set
                 // again on every pass, so after the loop it shows No if any module was rejected.
                 if (!onMultiDrag(new Point(item.Left + (relativePt.X - m_MultiLastPoint.X), item.Top + (relativePt.Y - m_MultiLastPoint.Y)), item)) allValid = false;
                 if (allValid)
                 {
                     System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Cross;
                 }
                 else
                 {
                     System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.No;
                 }
             }


             // Refreshes the bounds and advances the reference point, so the next call's delta and
             // axis checks start from here.
             m_cMultiSelectList.RefreshPosition();
             m_MultiLastPoint = relativePt;
             return true;

         }

         /// <summary>
         /// Ends a group drag. A module the filter cannot place where it was dropped is tried at
         /// m_MultiLastPoint minus its grab vector from SaveOffsets, then at its own last saved
         /// point. listPts collects each module's previous saved point for the event.
         /// </summary>
         public void OnMultiDrag_Confirm(System.Windows.Point pt)
         {
             int count = m_cMultiSelectList.m_selectedModules.Count();

             List<Point> listPts = new List<Point>();

             for (int i= 0; i < count; i++)
             {
                 CModuleBase item = m_cMultiSelectList.m_selectedModules[i];

                 if (item != null)
                 {
                     item.SetValue(Canvas.ZIndexProperty, 1);

                     if (!m_cPositionFilter.TryToPlaceModule(item))
                     {
                         // Relies on m_ModulesVector being in m_selectedModules order, as
                         // SaveOffsets builds it. Example: grab at (200, 150) and a module at
                         // (120, 110) give vector (80, 40); if the group last reached (260, 150),
                         // the module is tried at (180, 110).
                         double left = m_MultiLastPoint.X - m_cMultiSelectList.m_ModulesVector[i].X;
                         double top = m_MultiLastPoint.Y - m_cMultiSelectList.m_ModulesVector[i].Y;
                          Point belowPoint = new Point(left, top);
                         if (!m_cPositionFilter.PlaceModule(belowPoint, item))
                         {
                             m_cPositionFilter.PlaceModule(new Point(item.m_ModuleLastPt.X, item.m_ModuleLastPt.Y), item);
                         }
                     }
                     // The old point is recorded before SaveModuleLastPt overwrites it, so the
                     // event can report where each module came from.
                     listPts.Add(item.m_ModuleLastPt);
                     item.SaveModuleLastPt();


                 }
             }

             m_cModuleCollection.RefreshIndexCalculate();
             EventAfter_MoveModuleList(m_cMultiSelectList.m_selectedModules, listPts);
             System.Windows.Input.Mouse.OverrideCursor = null;
         }

         public void SaveLastPoint(Point point)
         {
             m_LastPoint = point;
         }
         /// <summary>
         /// Expected before a single drag starts: it records the module's current position as
         /// m_fromPoint, which OnDrag_Confirm uses as the origin and final fallback.
         /// </summary>
         public void SaveModuleLastPoint(CModuleBase cMod)
         {
             double x = 0;
             double y = 0;
             cMod.GetPosition(ref x, ref y);
             m_fromPoint = new Point(x, y);

         }



         /// <summary>
         /// Expected before a group drag. The bounds are refreshed before SaveOffsets because the
         /// offsets are measured from m_Left and m_Top.
         /// </summary>
         public void SavePointMultiDrag(Point pt)
         {
             m_MultiLastPoint = pt;
             m_cMultiSelectList.RefreshPosition();
             m_cMultiSelectList.SaveOffsets(pt);
         }

         /// <summary>
         /// Clears both this group list and the selection flags held by the collection.
         /// </summary>
         public void ClearAllSelected()
         {
             m_cMultiSelectList.Clear();
             m_cModuleCollection.ClearModuleAllSelected();
         }
         /// <summary>
         /// Syncs the group with the collection's selected modules and returns whether any are
         /// selected. If the first selected module is not already in the group, the group is
         /// rebuilt from the collection's list through Add. Otherwise those modules are moved to
         /// the front with the rest kept after them, and m_SelectedSensors is left untouched.
         /// </summary>
         public bool IfAnyModuleSelected()
         {
             List<CModuleBase> list = m_cModuleCollection.GetModuleAllSelected();
      

             if(list.Count == 0)
             {
                 m_cMultiSelectList.Clear();
                 return false;

             }
             if (!m_cMultiSelectList.m_selectedModules.Contains(list[0]))
             {
                 m_cMultiSelectList.Clear();
                 foreach (var item in list)
                 {
                     m_cMultiSelectList.Add(item);
                 }
             }
             else
             {

                 // Example: group [A, B, C] with selected [C] becomes [C, A, B].
                 foreach (var item in list)
                 {
                     m_cMultiSelectList.m_selectedModules.Remove(item);
                 }
                 {
                     List<CModuleBase> _list = new List<CModuleBase>();

                     foreach (var item in list)
                     {
                         _list.Add(item);
                     }
                     foreach (var item in m_cMultiSelectList.m_selectedModules)
                     {
                         _list.Add(item);
                     }
                     m_cMultiSelectList.m_selectedModules = _list;
                 }


             }




             return true;
         }

         /// <summary>
         /// Re-marks grouped modules as selected and returns true when the group is non-empty,
         /// false when both lists are empty. When any sensors are grouped, only the sensor list is
         /// re-marked.
         /// </summary>
         public bool CheckIfSelectNull()
         {

          
             if (m_cMultiSelectList.m_SelectedSensors.Count != 0)
             {
                 foreach (var item in m_cMultiSelectList.m_SelectedSensors)
                 {
                     item.IsSelected = true;
                 }
                 return true;
             }
             else if (m_cMultiSelectList.m_selectedModules.Count != 0)
             {
                 foreach (var item in m_cMultiSelectList.m_selectedModules)
                 {
                     item.IsSelected = true;
                 }
                 return true;
             }
             return false;
         }
                   
         /// <summary>
         /// Holds the group selection: all added modules in m_selectedModules, sensors additionally
         /// in m_SelectedSensors, plus the bounding box, the grab offset from its top-left and each
         /// module's grab vector.
         /// </summary>
         public class CMultiSelectList
         {
             public List<CModuleBase> m_SelectedSensors = new List<CModuleBase>();
             public List<CModuleBase> m_selectedModules = new List<CModuleBase>();
             /// <summary>
             /// Filled by SaveOffsets in m_selectedModules order; OnMultiDrag_Confirm indexes both
             /// lists with the same i.
             /// </summary>
             public List<Vector> m_ModulesVector = new List<Vector>();
             public double m_Left = 0;
             public double m_Top = 0;
             public double m_Right = 0;
             public double m_Bottom = 0;
             /// <summary>
             /// Distance from the bounds' top-left corner to the grab point, set by SaveOffsets and
             /// passed to the filter's axis checks.
             /// </summary>
             public double offset_x;
             public double offset_y;

             public Rect UnionRect;
             public void Add(CModuleBase cMod)
             {
                 m_selectedModules.Add(cMod);
                 if (cMod as CModuleBase_Sensor != null)
                 {
                     m_SelectedSensors.Add(cMod);
                 }
             }

             /// <summary>
             /// Grab vectors, offsets and UnionRect keep their old values.
             /// </summary>
             public void Clear()
             {
                 m_SelectedSensors.Clear();
                 m_selectedModules.Clear();
                 m_Left = 0;
                 m_Top = 0;
                 m_Right = 0;
                 m_Bottom = 0;

             }
             /// <summary>
             /// Horizontal bounds come only from sensors when any are selected, otherwise from all
             /// modules; vertical bounds always span all modules. Example: a sensor at Left 40 with
             /// width 60 and a non-sensor at Left 200 give m_Left 40 and m_Right 100. With an empty
             /// selection, UnionRect is rebuilt from the stored edges, which are zero after Clear.
             /// </summary>
             public void RefreshPosition()
             {
                 if (m_selectedModules.Count != 0)
                 {
                     if (m_SelectedSensors.Count != 0)
                     {
                         m_Left = m_SelectedSensors[0].Left;
                         m_Top = m_SelectedSensors[0].Top;
                         m_Right = m_SelectedSensors[0].Left + m_SelectedSensors[0].ActualWidth;
                         m_Bottom = m_SelectedSensors[0].Top + m_SelectedSensors[0].ActualHeight;
                         foreach (var item in m_SelectedSensors)
                         {
                             if (item.Left < m_Left)
                             {
                                 m_Left = item.Left;
                             }
                             if (item.Left + item.ActualWidth > m_Right)
                             {
                                 m_Right = item.Left + item.ActualWidth;
                             }
                         }
                     }
                     else
                     {
                         m_Left = m_selectedModules[0].Left;
                         m_Top = m_selectedModules[0].Top;
                         m_Right = m_selectedModules[0].Left + m_selectedModules[0].ActualWidth;
                         m_Bottom = m_selectedModules[0].Top + m_selectedModules[0].ActualHeight;
                         foreach (var item in m_selectedModules)
                         {
                             if (item.Left < m_Left)
                             {
                                 m_Left = item.Left;
                             }
                             if (item.Left + item.ActualWidth > m_Right)
                             {
                                 m_Right = item.Left + item.ActualWidth;
                             }
                         }
                     }

                     foreach (var item in m_selectedModules)
                     {
                         if (item.Top < m_Top)
                         {
                             m_Top = item.Top;
                         }
                         if (item.Top + item.ActualHeight > m_Bottom)
                         {
                             m_Bottom = item.Top + item.ActualHeight;
                         }
                     }

                 }


                 UnionRect = new Rect(new Point(m_Left, m_Top), new Point(m_Right, m_Bottom));
             }

             /// <summary>
             /// Example: pt (150, 90) with m_Left 100 and m_Top 60 gives offsets (50, 30); a module
             /// at (120, 70) gets vector (30, 20).
             /// </summary>
             public void SaveOffsets(Point pt)
             {
                 offset_x = pt.X - m_Left;
                 offset_y = pt.Y - m_Top;

                 m_ModulesVector.Clear();
                 foreach (var item in m_selectedModules)
                 {
                     Vector vector = new Vector(pt.X - item.Left, pt.Y - item.Top);
                     m_ModulesVector.Add(vector);
                 }
             }
         }


     
         /// <summary>
         /// Replaces the selection with every module whose whole rectangle lies inside the drawn
         /// rectangle, skipping lines and ports. If the rectangle's Canvas Left or Top is NaN, the
         /// loop ends at the first contained module without selecting it.
         /// </summary>
         public void SelectModuleByRect(Rectangle rect)
         {

             ClearAllSelected();
             m_cMultiSelectList.Clear();
             
             double Left = Canvas.GetLeft(rect);
             double Top = Canvas.GetTop(rect);
             Rect _rect = new Rect(Left, Top, rect.Width, rect.Height);

             foreach (var item in m_cModuleCollection.m_listModule)
             {
                 Rect innerRect = new Rect(item.Left, item.Top, item.width ,item.ActualHeight);
               
                 if (_rect.Contains(innerRect))
                 {
                     if (double.IsNaN(Left))
                     {
                         break;
                     }
                     else if (double.IsNaN(Top))
                     {
                         break;
                     }
                     else
                     {
                         if (item as CModuleLine == null
                             && item as CModuleInputPort == null
                             && item as CModuleOutputPort == null)
                         {
                             item.IsSelected = true;
                             m_cMultiSelectList.Add(item);
                         }
                     }
                 }
           
             }
 

         }

         //获取一个传感器可以接的Port
         public CModuleInputPort GetAvailableInputPort(CModuleBase cSensor)
         {
             // Returns the first input port for which both CheckIfUsed and the sensor-type check
             // return true. Returns null when none match or any exception is thrown, for example
             // by a null cSensor.
             try
             {
                 foreach (var item in m_cModuleCollection.GetAllInputPort())
                 {
                     if ((item as CModuleInputPort).CheckIfUsed() &&
                         (item as CModuleInputPort).CheckIfSensorTypeSupported(cSensor.GetType()))
                     {
                         return item as CModuleInputPort;
                     }
                 }
                 return null;
             }
             catch
             {
                 return null;
             }
            
         }
         //获取一个执行器可以接的Port
         public CModuleOutputPort GetAvailableOutputPort(CModuleBase cExecutor)
         {
             // Same search over output ports using the executor-type check; null when none match
             // or on any exception.
             try
             {
                 foreach (var item in m_cModuleCollection.GetAllOutputPort())
                 {
                     if ((item as CModuleOutputPort).CheckIfUsed() &&
                         (item as CModuleOutputPort).CheckIfExcutorTypeSupported(cExecutor.GetType()))
                     {
                         return item as CModuleOutputPort;
                     }
                 }
                 return null;
             }
             catch
             {
                 return null;
             }

         }

         /// <summary>
         /// Snaps to a 20-unit grid. Math.Round rounds midpoints to even by default, so x 30 gives
         /// 1.5, rounds to 2 and yields 40, and x 50 gives 2.5, also rounds to 2 and yields 40.
         /// </summary>
         private Point PosGridManage(CModuleBase cMod,double x, double y)
         {
             double posX = x;
             double posY = y;

             posX = System.Math.Round((x) / 20) * 20;
             posY = System.Math.Round((y) / 20) * 20;

             return new Point(posX, posY);

         }
    }
}

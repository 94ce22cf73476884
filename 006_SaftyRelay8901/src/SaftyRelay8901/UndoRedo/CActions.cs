/*
 * Undo and redo records for canvas edits: adding, deleting and moving modules, and editing a
 * parameter. Each record keeps the module and the state needed to reverse its step. A delete is an
 * add run backwards, and every change of the module list or of positions is followed by
 * recomputing the calculation order.
 */
using System.Windows;
using LocalTool.Tools;
using SaftyRelay8901.Database;

namespace SaftyRelay8901.UndoRedo
{
    /// <summary>
    /// A module (or line) added to the canvas: undo takes it away again
    /// </summary>
    public class CAction_AddModule : UndoableAction
    {
        public CModuleBase m_cMod;

        public CModCollection m_cModCollection;

        public CAction_AddModule(CModCollection cModCollection, CModuleBase cMod)
        {
            m_cMod = cMod;
            m_cModCollection = cModCollection;
        }

        /// <summary>
        /// Redo restores the module and Undo deletes it. Both then refresh the calculation index
        /// and check the function block count, so these two follow every change of the module list.
        /// </summary>
        public void Redo()
        {
            m_cModCollection.RecoverModule(m_cMod);
            m_cModCollection.RefreshIndexCalculate();
            m_cModCollection.CheckNumOfFBs();
        }

        public void Undo()
        {
            m_cModCollection.DeleteModule(m_cMod);
            m_cModCollection.RefreshIndexCalculate();
            m_cModCollection.CheckNumOfFBs();
        }
    }

    /// <summary>
    /// A module deleted from the canvas: undo brings it back with its lines
    /// </summary>
    public class CAction_DeleteModule : UndoableAction
    {
        private CAction_AddModule m_cActionAdd;

        /// <summary>
        /// Wraps an add action for the same module, so Redo deletes and Undo restores without
        /// repeating that logic.
        /// </summary>
        public CAction_DeleteModule(CModCollection cModCollection, CModuleBase cMod)
        {
            m_cActionAdd = new CAction_AddModule(cModCollection, cMod);
        }

        public void Redo()
        {
            m_cActionAdd.Undo();
        }

        public void Undo()
        {
            m_cActionAdd.Redo();
        }
    }

    /// <summary>
    /// A module moved: undo puts it back; a sensor is then wired again to the input port it stands at
    /// </summary>
    public class CAction_Move : UndoableAction
    {
        public double m_fromX;
        public double m_fromY;
        public double m_toX;
        public double m_toY;
        public CModuleBase m_cMod;
        public CModCollection m_cModCollection;

        /// <summary>
        /// The target point is read from the module's current position, so this must be built after
        /// the move is made. The start point is passed in because the module no longer holds it.
        /// </summary>
        public CAction_Move(CModCollection cModCollection, Point fromPoint, CModuleBase cMod)
        {
            m_fromX = fromPoint.X;
            m_fromY = fromPoint.Y;
            cMod.GetPosition(ref m_toX, ref m_toY);
            m_cMod = cMod;
            m_cModCollection = cModCollection;
        }

        public void Redo()
        {
            MoveTo(m_toX, m_toY);
        }

        public void Undo()
        {
            MoveTo(m_fromX, m_fromY);
        }

        private void MoveTo(double x, double y)
        {
            m_cMod.SetPosition(x, y);
            m_cMod.SaveModuleLastPt();
            (m_cMod as CModuleBase_Sensor)?.OnUndoRedoCompleted();
            // Lines on either side are laid out again so they follow the module. These are the
            // module an input pin is connected to, and the owner of each pin an output pin feeds,
            // whenever these are lines.
            foreach (CModuleBase.CSubInPin cPin in m_cMod.m_ListInput)
            {
                (cPin.GetModuleConnected() as CModuleLine)?.LineManage();
            }
            foreach (CModuleBase.CSubOutPin cPin in m_cMod.m_ListOutput)
            {
                foreach (CModuleBase.CSubInPin cPinConnected in cPin.m_ListPinConnected)
                {
                    (cPinConnected.m_Parent as CModuleLine)?.LineManage();
                }
            }
            m_cModCollection.RefreshIndexCalculate();
        }
    }

    /// <summary>
    /// A parameter edited: undo sets the parameter it had before
    /// </summary>
    public class CAction_EditParam : UndoableAction
    {
        private CModuleBase m_cMod;
        private CModuleBase.CParam m_lastParam;
        private CModuleBase.CParam m_Param;

        /// <summary>
        /// Both parameters are deep-copied, so later edits of the live parameter object do not
        /// change what undo and redo restore. The old one is taken from the module, so this must be
        /// built before the new parameter is applied.
        /// </summary>
        public CAction_EditParam(CModuleBase.CParam param, CModuleBase cMod)
        {
            m_Param = CopyTool.DeepCopy(param);
            m_cMod = cMod;
            m_lastParam = CopyTool.DeepCopy(cMod.m_Param);
        }

        public void Redo()
        {
            m_cMod.SetContentParam(m_Param);
        }

        public void Undo()
        {
            m_cMod.SetContentParam(m_lastParam);
        }
    }
}

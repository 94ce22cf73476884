/*
 * Undoable record of a module being added: Redo restores the module to the collection and Undo
 * deletes it. Both then recompute indexes and recheck the function-block count.
 */
using System.Windows;
using SaftyRelay8903.Database;

namespace SaftyRelay8903.UndoRedo
{
	public class CAction_AddModule : UndoableAction
	{
		public CAction_AddModule(CModCollection cModCollection, CModuleBase cMod)
		{
			this.m_cMod = cMod;
			this.m_cModCollection = cModCollection;
		}

		public void Redo()
		{
			this.m_cModCollection.RecoverModule(this.m_cMod);
			this.m_cModCollection.RefreshIndexCalculate();
			this.m_cModCollection.CheckNumOfFBs();
		}

		/// <summary>
		/// The module object is kept, so a later Redo can put the same instance back.
		/// </summary>
		public void Undo()
		{
			this.m_cModCollection.DeleteModule(this.m_cMod);
			this.m_cModCollection.RefreshIndexCalculate();
			this.m_cModCollection.CheckNumOfFBs();
		}

		public Point m_toPoint;

		public CModuleBase m_cMod;

		public CModCollection m_cModCollection;
	}
}

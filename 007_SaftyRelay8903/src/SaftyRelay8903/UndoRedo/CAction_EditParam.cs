/*
 * Undoable parameter edit that swaps a module's parameters between a new set and the set it had
 * before.
 */
using LocalTool.Tools;
using SaftyRelay8903.Database;

namespace SaftyRelay8903.UndoRedo
{
	public class CAction_EditParam : UndoableAction
	{
		/// <summary>
		/// Both sets are deep copies taken here. The module's current parameters must therefore
		/// still be the old ones when this is built, and later changes to the passed object don't
		/// alter the history.
		/// </summary>
		public CAction_EditParam(CModuleBase.CParam param, CModuleBase cMod)
		{
			this.m_Param = CopyTool.DeepCopy<CModuleBase.CParam>(param);
			this.m_cMod = cMod;
			this.m_lastParam = CopyTool.DeepCopy<CModuleBase.CParam>(cMod.m_Param);
		}

		public void Redo()
		{
			this.m_cMod.SetContentParam(this.m_Param);
		}

		public void Undo()
		{
			this.m_cMod.SetContentParam(this.m_lastParam);
		}

		public CModuleBase m_cMod;

		private CModuleBase.CParam m_lastParam = new CModuleBase.CParam();

		private CModuleBase.CParam m_Param = new CModuleBase.CParam();
	}
}

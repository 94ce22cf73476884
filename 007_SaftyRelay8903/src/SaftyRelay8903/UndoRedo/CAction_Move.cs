/*
 * Undoable move of one module between two positions, followed by a redraw of every line attached
 * to its pins.
 */
using System.Windows;
using SaftyRelay8903.Database;

namespace SaftyRelay8903.UndoRedo
{
	public class CAction_Move : UndoableAction
	{
		/// <summary>
		/// The destination is read from the module's current position, so this must be built after
		/// the module has been moved; only the starting point is passed in.
		/// </summary>
		public CAction_Move(CModCollection cModCollection, Point fromPoint, CModuleBase cMod)
		{
			this.m_fromX = fromPoint.X;
			this.m_fromY = fromPoint.Y;
			cMod.GetPosition(ref this.m_toX, ref this.m_toY);
			this.m_cMod = cMod;
			this.m_cModCollection = cModCollection;
		}

		public void Redo()
		{
			this.m_cMod.SetPosition(this.m_toX, this.m_toY);
			this.RefreshLine();
		}

		public void Undo()
		{
			this.m_cMod.SetPosition(this.m_fromX, this.m_fromY);
			this.RefreshLine();
		}

		/// <summary>
		/// Line modules on both sides of the module recompute their routing. For inputs, the module
		/// each input pin connects to is checked. For outputs, the parent of every connected input
		/// pin is checked. Collection indexes are refreshed last.
		/// </summary>
		private void RefreshLine()
		{
			foreach (CModuleBase.CSubInPin csubInPin in this.m_cMod.m_ListInput)
			{
				CModuleBase moduleConnected = csubInPin.GetModuleConnected();
				if (moduleConnected != null)
				{
					CModuleLine cmoduleLine = moduleConnected as CModuleLine;
					if (cmoduleLine != null)
					{
						cmoduleLine.LineManage();
					}
				}
			}
			foreach (CModuleBase.CSubOutPin csubOutPin in this.m_cMod.m_ListOutput)
			{
				foreach (CModuleBase.CSubInPin csubInPin2 in csubOutPin.m_ListPinConnected)
				{
					CModuleLine cmoduleLine2 = csubInPin2.m_Parent as CModuleLine;
					if (cmoduleLine2 != null)
					{
						cmoduleLine2.LineManage();
					}
				}
			}
			this.m_cModCollection.RefreshIndexCalculate();
		}

		public double m_fromX;

		public double m_fromY;

		public double m_toX;

		public double m_toY;

		public CModuleBase m_cMod;

		public CModCollection m_cModCollection;
	}
}

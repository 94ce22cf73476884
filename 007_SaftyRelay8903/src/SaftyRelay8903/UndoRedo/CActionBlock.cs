/*
 * Groups several undoable actions so they undo and redo as one step. A block holds either a fixed
 * array from the params constructor or a growable list from the parameterless one, never both.
 * Redo runs the actions in stored order and Undo runs them backwards, so actions A, B, C redo as
 * A, B, C and undo as C, B, A.
 */
using System.Collections.Generic;
using System.Linq;

namespace SaftyRelay8903.UndoRedo
{
	public class CActionBlock : UndoableAction
	{
		public CActionBlock(params UndoableAction[] actionSequence)
		{
			this._actionSequence = actionSequence;
			this._listAction = null;
		}

		public CActionBlock()
		{
			this._actionSequence = null;
			this._listAction = new List<UndoableAction>();
		}

		/// <summary>
		/// Only works on a block made with the parameterless constructor, because the params
		/// constructor leaves the list null.
		/// </summary>
		public void AddAction(UndoableAction undoableAction)
		{
			this._listAction.Add(undoableAction);
		}

		public void Redo()
		{
			UndoableAction[] actionSequence = this._actionSequence;
			if (actionSequence != null)
			{
				for (int i = 0; i < actionSequence.Length; i++)
				{
					actionSequence[i].Redo();
				}
			}
			List<UndoableAction> listAction = this._listAction;
			if (listAction != null)
			{
				foreach (UndoableAction undoableAction in listAction)
				{
					undoableAction.Redo();
				}
			}
		}

		/// <summary>
		/// The reverse order lets each action undo on the state its successor left behind.
		/// </summary>
		public void Undo()
		{
			UndoableAction[] actionSequence = this._actionSequence;
			if (actionSequence != null)
			{
				foreach (UndoableAction undoableAction in actionSequence.Reverse<UndoableAction>())
				{
					undoableAction.Undo();
				}
			}
			List<UndoableAction> listAction = this._listAction;
			if (listAction != null)
			{
				for (int i = listAction.Count<UndoableAction>() - 1; i >= 0; i--)
				{
					this._listAction[i].Undo();
				}
			}
		}

		/// <summary>
		/// Joins the actions' strings with commas, using the array if set, else the list, else an
		/// empty sequence, which gives an empty string.
		/// </summary>
		public override string ToString()
		{
			return string.Join(",", from a in (this._actionSequence ?? (IEnumerable<UndoableAction>)this._listAction ?? Enumerable.Empty<UndoableAction>())
			select a.ToString());
		}

		private readonly UndoableAction[] _actionSequence;

		private readonly List<UndoableAction> _listAction = new List<UndoableAction>();
	}
}

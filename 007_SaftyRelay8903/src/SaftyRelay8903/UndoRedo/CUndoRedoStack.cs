/*
 * Keeps undo and redo history as two stacks of action blocks and exposes whether each direction is
 * available through change-notifying properties for binding. A new record clears the redo history.
 * Undo moves the top entry from the undo stack to the redo stack after undoing it, and Redo does
 * the reverse. After each undo or redo the after-event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LocalTool.BaseINotify;

namespace SaftyRelay8903.UndoRedo
{
	public class CUndoRedoStack : BaseModel
	{
		public CActionBlock m_CurrentBlock;

		/// <summary>
		/// Raises a change notification on every set, even when the value is unchanged.
		/// </summary>
		public bool m_bIsEnabled_Redo
		{
			get
			{
				return this.bIsEnabled_Redo;
			}
			set
			{
				this.bIsEnabled_Redo = value;
				base.OnPropertyChanged("m_bIsEnabled_Redo");
			}
		}

		public bool m_bIsEnabled_Undo
		{
			get
			{
				return this.bIsEnabled_Undo;
			}
			set
			{
				this.bIsEnabled_Undo = value;
				base.OnPropertyChanged("m_bIsEnabled_Undo");
			}
		}

		public event CUndoRedoStack.EventAfter_Handler EventAfter_UndoRedo;

		/// <summary>
		/// Pushing a new record discards redo history, because those entries were based on a state
		/// that no longer exists.
		/// </summary>
		public void AddNewRecord(CActionBlock cActionBlock)
		{
			this._undoStack.Push(cActionBlock);
			this._redoStack.Clear();
			this.CheckEnableBtn();
		}

		/// <summary>
		/// The after-event fires even when the undo stack was empty and nothing ran.
		/// </summary>
		public void Undo()
		{
			CUndoRedoStack.RunAction(this._undoStack, this._redoStack, delegate(UndoableAction a)
			{
				a.Undo();
			});
			this.CheckEnableBtn();
			this.EventAfter_UndoRedo();
		}

		public void Redo()
		{
			CUndoRedoStack.RunAction(this._redoStack, this._undoStack, delegate(UndoableAction a)
			{
				a.Redo();
			});
			this.CheckEnableBtn();
			this.EventAfter_UndoRedo();
		}

		/// <summary>
		/// Each flag is true exactly when its stack holds at least one entry.
		/// </summary>
		private void CheckEnableBtn()
		{
			if (this._undoStack.Count<UndoableAction>() == 0)
			{
				this.m_bIsEnabled_Undo = false;
			}
			else
			{
				this.m_bIsEnabled_Undo = true;
			}
			if (this._redoStack.Count<UndoableAction>() == 0)
			{
				this.m_bIsEnabled_Redo = false;
				return;
			}
			this.m_bIsEnabled_Redo = true;
		}

		/// <summary>
		/// Does nothing on an empty source stack. Otherwise the entry is executed before it is
		/// pushed onto the target, so the target only ever receives entries that have run.
		/// </summary>
		private static void RunAction(Stack<UndoableAction> source, Stack<UndoableAction> target, Action<UndoableAction> undoRedo)
		{
			if (source.Count == 0)
			{
				return;
			}
			UndoableAction undoableAction = source.Pop();
			undoRedo(undoableAction);
			target.Push(undoableAction);
		}

		public void Clear()
		{
			this._undoStack.Clear();
			this._redoStack.Clear();
			this.CheckEnableBtn();
		}

		private bool bIsEnabled_Redo;

		private bool bIsEnabled_Undo;

		private readonly Stack<UndoableAction> _undoStack = new Stack<UndoableAction>();

		private readonly Stack<UndoableAction> _redoStack = new Stack<UndoableAction>();

		public delegate void EventAfter_Handler();
	}
}

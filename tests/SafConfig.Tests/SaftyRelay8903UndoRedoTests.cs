/*
 * Tests the undo/redo stack with actions that write each undo or redo call into a list shared by
 * the test, so the order of those calls can be asserted. One test checks that undo unwinds a whole
 * record newest-first, nested blocks included, and that redo replays it oldest-first. The other
 * checks that a new record drops redo history and that calls past either end log nothing.
 */
using SaftyRelay8903.UndoRedo;
using System.Collections.Generic;
using Xunit;

namespace SafConfig.Tests
{
    /// <summary>
    /// SaftyRelay8903 undo/redo: the stack the canvas records its actions on
    /// </summary>
    public class SaftyRelay8903UndoRedoTests
    {
        private class LogAction : UndoableAction
        {
            private readonly string m_name;
            private readonly List<string> m_log;

            public LogAction(string name, List<string> log)
            {
                m_name = name;
                m_log = log;
            }

            public void Undo()
            {
                m_log.Add("undo " + m_name);
            }

            public void Redo()
            {
                m_log.Add("redo " + m_name);
            }
        }

        [Fact]
        public void UndoReversesTheLastBlockInReverseOrder_RedoReplaysItInOrder()
        {
            List<string> log = new List<string>();
            int operated = 0;
            CUndoRedoStack stack = new CUndoRedoStack();
            // Counts event firings: two undos plus two redos give the 4 asserted at the end.
            stack.EventAfter_UndoRedo += () => operated++;
            stack.AddNewRecord(new CActionBlock(new LogAction("a", log)));
            CActionBlock block = new CActionBlock();
            block.AddAction(new LogAction("b", log));
            block.AddAction(new LogAction("c", log));
            stack.AddNewRecord(new CActionBlock(block, new LogAction("d", log)));

            // The first undo takes the whole second record, logging d, then c and b from the
            // nested block; the second undo logs a.
            stack.Undo();
            stack.Undo();
            Assert.Equal(new[] { "undo d", "undo c", "undo b", "undo a" }, log);
            Assert.False(stack.m_bIsEnabled_Undo);
            Assert.True(stack.m_bIsEnabled_Redo);

            log.Clear();
            stack.Redo();
            Assert.Equal(new[] { "redo a" }, log);
            stack.Redo();
            Assert.Equal(new[] { "redo a", "redo b", "redo c", "redo d" }, log);
            Assert.Equal(4, operated);
        }

        [Fact]
        public void ANewRecordClearsRedo_AndAnEmptyStackDoesNothing()
        {
            List<string> log = new List<string>();
            CUndoRedoStack stack = new CUndoRedoStack();
            stack.EventAfter_UndoRedo += () => { };
            stack.AddNewRecord(new CActionBlock(new LogAction("a", log)));
            stack.Undo();
            // Recording b after undoing a leaves nothing to redo, so a cannot come back.
            stack.AddNewRecord(new CActionBlock(new LogAction("b", log)));
            Assert.False(stack.m_bIsEnabled_Redo);

            log.Clear();
            stack.Redo();
            Assert.Empty(log);
            stack.Undo();
            // The second undo finds no record left and logs nothing.
            stack.Undo();
            Assert.Equal(new[] { "undo b" }, log);
            Assert.False(stack.m_bIsEnabled_Undo);
        }
    }
}

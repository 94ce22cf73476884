/*
 * A note on the canvas whose only data is one string in a CParam_Comment. The text box shows that
 * string through a one-way binding to m_strContent, so typing never writes the parameter directly.
 * A double-click makes the box editable and remembers the text. When the box loses focus, a
 * changed text goes into a copied parameter, which is recorded for undo, applied and reported. The
 * note has no pins, so deleting or recovering it touches only the note itself. CMod_Comment gives
 * the note its type name, type code and default text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using LocalTool.Tools;
using SaftyRelay8901.UndoRedo;
using SaftyRelay8901.WorkviewOperation;

namespace SaftyRelay8901.Database
{
    /// <summary>
    /// A text note on the canvas; a double-click edits it (with undo)
    /// </summary>
    public partial class CModuleComment : CModuleBase_Comment
    {
        [Serializable]
        public class CParam_Comment : CParam
        {
            /// <summary>
            /// The note's text, read and written by m_strContent and edited in place on the canvas.
            /// </summary>
            public string strComment { get; set; }
        }

        /// <summary>
        /// The text when editing began; LostFocus compares against it to decide whether anything
        /// was edited.
        /// </summary>
        private string m_strLastComment = "";

        /// <summary>
        /// A note has no lines attached, so the list to delete holds only the note itself.
        /// </summary>
        public override List<CModuleBase> DeleteRelationship()
        {
            return new List<CModuleBase> { this };
        }

        public override List<CModuleBase> RecoverRelationship()
        {
            return new List<CModuleBase> { this };
        }

        /// <summary>
        /// A note has nothing to check, so the list is left as it is.
        /// </summary>
        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
        }

        public string m_strContent
        {
            get
            {
                // Reads "" when there is no parameter yet, so the binding never sees null.
                return (m_Param as CParam_Comment)?.strComment ?? "";
            }
            set
            {
                // Without a parameter the new text is dropped; with one, the change is raised so
                // the one-way binding shows the new text.
                if (m_Param == null)
                    return;
                (m_Param as CParam_Comment).strComment = value;
                OnPropertyChanged("m_strContent");
            }
        }

        public override List<string> ParamTransToStringArray()
        {
            // The note saves as a list of exactly one string.
            return new List<string> { m_strContent };
        }

        public override void ParamTransFromStringArray(List<string> listStrParam)
        {
            // A null or empty list leaves the text as it is; entries after the first are ignored.
            if (listStrParam != null && listStrParam.Count >= 1)
            {
                m_strContent = listStrParam[0];
            }
        }

        public override void SetContentParam(CParam cParam)
        {
            base.SetContentParam(cParam);
            // Raised after the base stores the parameter, so the box shows the new parameter's
            // text.
            OnPropertyChanged("m_strContent");
        }

        public CModuleComment()
        {
            InitializeComponent();
            SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = this });
            SetBinding(Canvas.TopProperty, new Binding("Top") { Source = this });
            // One-way, so typed text reaches the parameter only through LostFocus, where it gets
            // an undo record.
            TxtBlockComment.SetBinding(TextBox.TextProperty, new Binding("m_strContent") { Source = this, Mode = BindingMode.OneWay });
            border.SetBinding(UIElement.VisibilityProperty, new Binding("borderVisibility") { Source = this });
            PreviewMouseLeftButtonDown += CModuleComment_PreviewMouseLeftButtonDown;
            // The box is not focusable until a double-click, so a single click selects the note
            // instead of editing it.
            TxtBlockComment.Focusable = false;
        }

        private void CModuleComment_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }

        private void TxtBlockComment_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TxtBlockComment.Focusable = true;
            TxtBlockComment.BorderThickness = new Thickness(1);
            TxtBlockComment.Focus();
            TxtBlockComment.CaretIndex = TxtBlockComment.Text.Length;
            Cursor = Cursors.IBeam;
            // Kept so LostFocus can tell whether the text changed.
            m_strLastComment = TxtBlockComment.Text;
            // Handled here so the double-click goes no further up the tree.
            e.Handled = true;
        }

        private void TxtBlockComment_LostFocus(object sender, RoutedEventArgs e)
        {
            TxtBlockComment.Focusable = false;
            TxtBlockComment.BorderThickness = new Thickness(0);
            // Unchanged text records nothing. A changed text is written into a copy, and the copy
            // is pushed for undo before it replaces the current parameter.
            if (m_strLastComment != TxtBlockComment.Text)
            {
                CParam_Comment cParamNew = CopyTool.DeepCopy(m_Param as CParam_Comment);
                cParamNew.strComment = TxtBlockComment.Text;
                CCanvasEngine.m_cUndoRedoStack.AddNewRecord(new CActionBlock(new CAction_EditParam(cParamNew, this)));
                SetContentParam(cParamNew);
                Trigger_OnContenDataChanged(cParamNew);
            }
            Cursor = Cursors.Arrow;
        }
    }

    public class CMod_Comment : CModuleComment
    {
        public CMod_Comment()
        {
            m_TypeName = "CMod_Comment";
            m_DisplayName = FindResource("Mod_DisplayName_Comment") as string;
            m_IcoName = FindResource("IcoplayName_" + GetType().Name) as string;
            m_TypeCode = 222;
            m_BottomTitlevalue = null;
            // New notes start with the text "comment".
            m_Param = new CParam_Comment { strComment = "comment" };
        }
    }
}

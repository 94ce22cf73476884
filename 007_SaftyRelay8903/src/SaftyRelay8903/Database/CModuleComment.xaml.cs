/*
 * Implements the visual comment block, whose text lives in a CParam_Comment. The block's position,
 * text and border visibility are bound to its own properties. A mouse press selects the block. A
 * double-click unlocks the text box for editing and saves the current text in str. On losing
 * focus, the text box locks again, and if the text differs from str, a parameter edit is pushed
 * onto the shared undo stack.
 */
using Newtonsoft.Json;
using SaftyRelay8903.WorkviewOperation;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using SaftyRelay8903.UndoRedo;
using LocalTool.Tools;
using System.Xml.Serialization;
using System;

namespace SaftyRelay8903.Database
{
    public partial class CModuleComment : CModuleBase_Comment
    {
        //------------------------ 参数 ---------------------------//
        [Serializable]
        public class CParam_Comment : CParam
        {
            /// <summary>
            /// 注释内容
            /// </summary>
            public string strComment { get; set; }
        }

        /// <summary>
        /// A comment has no links to other modules, so deleting or restoring it touches only
        /// itself.
        /// </summary>
        public override List<CModuleBase> DeleteRelationship() => new List<CModuleBase> { this };

        public override List<CModuleBase> RecoverRelationship() => new List<CModuleBase> { this };

        /// <summary>
        /// Comments have nothing to check, so no results are added.
        /// </summary>
        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {

        }
        /// <summary>
        /// 存储参数信息
        /// </summary>
        public string m_strContent
        {
            get
            {
                // If no parameter is set yet, an empty string is returned instead of failing.
                if (m_Param == null)
                    return "";
                return (m_Param as CParam_Comment).strComment;
            }
            set
            {
                // A null parameter makes this a silent no-op, and then no change notification is
                // raised either.
                if (m_Param == null)
                    return;
                (m_Param as CParam_Comment).strComment = value;
                // The notification lets the bound text box refresh.
                OnPropertyChanged("m_strContent");
            }
        }

        /// <summary>
        /// 用于转化成字符串数组
        /// </summary>
        public override List<string> ParamTransToStringArray()
        {
            // The list has exactly one entry, the comment text, which is the layout that
            // ParamTransFromStringArray reads back.
            return new List<string> { (m_Param as CParam_Comment).strComment };
        }
        /// <summary>
        /// 字符串数组转化成参数，用于保存后成员加载
        /// </summary>
        public override void ParamTransFromStringArray(List<string>listStrParam)
        {
            // A null or empty list leaves the text unchanged, and any entries after the first are
            // ignored, so ["abc","x"] gives "abc".
            if (listStrParam == null)
                return;
            if (listStrParam.Count >= 1)
            {
                (m_Param as CParam_Comment).strComment = listStrParam[0];
                // The text is written to the parameter directly rather than through m_strContent,
                // so the notification has to be raised here.
                OnPropertyChanged("m_strContent");
            }         
        }
        /// <summary>
        /// 重载：更新当前参数结构（在界面显示前更新，用于外部刷新：引脚、参数表等）
        /// </summary>
        public override void SetContentParam(CParam cParam)
        {
            base.SetContentParam(cParam);
            // The base call replaces the parameter object, and the notification makes the bound
            // text show the new comment.
            OnPropertyChanged("m_strContent");
        }
        //------------------------ 界面 ---------------------------//


        string str = "";

        public CModuleComment()
        {
            InitializeComponent();

            // Binding Canvas.Left and Canvas.Top to Left and Top means that changing those
            // properties moves the block on the canvas.
            SetBinding(Canvas.LeftProperty, new Binding() { Source = this, Path = new PropertyPath("Left") });
            SetBinding(Canvas.TopProperty, new Binding() { Source = this, Path = new PropertyPath("Top") });
            this.TxtBlockComment.SetBinding(TextBox.TextProperty, new Binding() { Source = this, Path = new PropertyPath("m_strContent") });
            this.border.SetBinding(UIElement.VisibilityProperty, new Binding() { Source = this, Path = new PropertyPath("borderVisibility") });

            // The preview event fires before the text box sees the click, so pressing anywhere on
            // the block selects it.
            PreviewMouseLeftButtonDown += CModuleComment_PreviewMouseLeftButtonDown;

            // The text box is not focusable until a double-click, so single clicks select the
            // block instead of starting an edit.
            TxtBlockComment.Focusable = false;

        }

        /// <summary>
        /// 左键按下被选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CModuleComment_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }


        //双击获取鼠标焦点，光标定位到末尾，可以编辑
        private void TxtBlockComment_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // These steps enter edit mode: the box becomes focusable, gets a one-pixel border and
            // takes focus, and the caret moves to the end.
            TxtBlockComment.Focusable = true;
            TxtBlockComment.BorderThickness = new Thickness(1);
            TxtBlockComment.Focus();
            TxtBlockComment.CaretIndex = TxtBlockComment.Text.Length;

            Cursor = Cursors.IBeam;
            // The event is marked handled so the double-click goes no further.
            e.Handled = true;
            // The text is stored here so that LostFocus can tell whether it changed.
            str= TxtBlockComment.Text;
        }
        //失去焦点
        private void TxtBlockComment_LostFocus(object sender, RoutedEventArgs e)
        {
            // The box goes back to its read-only look: it cannot take focus and has no border.
            TxtBlockComment.Focusable = false;            
            TxtBlockComment.BorderThickness = new Thickness(0);

            // An undo record is added only when the text actually changed, so opening and closing
            // an edit with no change adds nothing.
            if (str != TxtBlockComment.Text)
            {
                //注释单独处理   编辑参数undo/redo
                CParam_Comment cParamOld = CopyTool.DeepCopy<CParam_Comment>(m_Param as CParam_Comment);
                cParamOld.strComment = TxtBlockComment.Text;
                CActionBlock action1 = new CActionBlock(new UndoableAction[] { new CAction_EditParam(cParamOld, this) });
                CCanvasEngine.m_cUndoRedoStack.AddNewRecord(action1);

            }

            // The arrow cursor replaces the I-beam that was set when editing began.
            Cursor = Cursors.Arrow;
        }

    }
}

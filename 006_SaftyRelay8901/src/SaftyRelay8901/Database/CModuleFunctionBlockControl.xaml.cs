/*
 * A function block drawn on the canvas, with a title, input pin images on the left, output pin
 * images on the right, an icon and a text box for each parameter. UIInit calls PortInit, which
 * sets the default size and builds a CParam_FB from each parameter's initValue. PortInit then lays
 * out the titles, parameter boxes and pins. listParamTextbox holds the boxes in parameter order,
 * so UpdateParam can copy m_ParameterValueLsit into them by index. A double-click makes a box
 * editable. On lost focus, a changed value that the parameter's FuncCheckIfLegal accepts goes into
 * a copied CParam_FB, which is recorded for undo, applied and reported; a rejected value shows a
 * message and the old text comes back. When the title grid's width changes, the pins are
 * repositioned and the lines on them are redrawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LocalTool.Tools;
using SaftyRelay8901.UndoRedo;
using SaftyRelay8901.WorkviewOperation;
using Image = System.Windows.Controls.Image;

namespace SaftyRelay8901.Database
{
    /// <summary>
    /// A function block on the canvas: title, pins, icon and its parameters (edited in place, with undo)
    /// </summary>
    public partial class CModuleFunctionBlockControl : CModuleBase_FBControl
    {
        /// <summary>
        /// Box i shows m_ParameterValueLsit[i] and carries i in its Tag; Bottom_Content_Drawing
        /// fills the list.
        /// </summary>
        private List<TextBox> listParamTextbox = new List<TextBox>();
        /// <summary>
        /// Candidate heights for the block; Again_Draw uses the largest.
        /// </summary>
        private List<int> wholeheightList = new List<int>();

        public class CSubOutPin_FBControl : CModuleBase.CSubOutPin
        {
            public CSubOutPin_FBControl(CModuleBase parent, int index) : base(parent, index)
            {
            }

            public override CModuleBase.CValue GetValue()
            {
                // An output pin reports its own stored value, which ValueInit sets to false for
                // the first output.
                return m_Value;
            }
        }

        public class CSubInPin_FBControl : CModuleBase.CSubInPin
        {
            public CSubInPin_FBControl(CModuleBase parent, int index) : base(parent, index)
            {
            }

            public override CModuleBase.CValue GetValue()
            {
                // An unconnected input returns null. A connected one copies the connected pin's
                // current objValue into its own m_Value on every call, so it always reflects the
                // source.
                if (m_cPinConnected == null)
                    return null;
                m_Value.objValue = m_cPinConnected.GetValue().objValue;
                return m_Value;
            }
        }

        /// <summary>
        /// The parameter values of a block, as text
        /// </summary>
        [Serializable]
        public class CParam_FB : CModuleBase.CParam
        {
            /// <summary>
            /// One text value per entry of m_ParameterLsit, in the same order; for example a delay
            /// block holds ["4.0"].
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<string> m_ParameterValueLsit;

            /// <summary>
            /// Leaves the list null; the other constructor is the one that fills it.
            /// </summary>
            public CParam_FB()
            {
            }

            public CParam_FB(List<string> parameterValueLsit)
            {
                m_ParameterValueLsit = new System.Collections.ObjectModel.ObservableCollection<string>(parameterValueLsit);
            }
        }

        public override List<CModuleBase> DeleteRelationship()
        {
            // Deleting a block also cuts the lines on its pins. The returned list holds those
            // lines and the block.
            return LinesAround(cLine => cLine.DeleteRelationship_Input(), cLine => cLine.DeleteRelationship_Output());
        }

        public override List<CModuleBase> RecoverRelationship()
        {
            return LinesAround(cLine => cLine.RecoverRelationshop_Input(), cLine => cLine.RecoverRelationshop_Output());
        }

        /// <summary>
        /// Runs the given action on each line into and out of the block; returns those lines and the block
        /// </summary>
        private List<CModuleBase> LinesAround(Action<CModuleLine> onInputLine, Action<CModuleLine> onOutputLine)
        {
            // Input lines are the modules connected to each input pin. Output lines are the
            // parents of every pin connected to each output. For example, a block with 2 inputs,
            // one of them wired, and 1 output feeding 3 lines returns 1 + 3 lines plus the block,
            // 5 in all.
            List<CModuleLine> listInputLines = m_ListInput.Select(x => x.GetModuleConnected() as CModuleLine).Where(x => x != null).ToList();
            List<CModuleLine> listOutputLines = m_ListOutput.SelectMany(x => x.m_ListPinConnected).Select(x => x.m_Parent as CModuleLine).Where(x => x != null).ToList();
            listInputLines.ForEach(onInputLine);
            listOutputLines.ForEach(onOutputLine);
            List<CModuleBase> listModuleReturned = listInputLines.Concat(listOutputLines).Cast<CModuleBase>().ToList();
            // The block comes last, after all its lines.
            listModuleReturned.Add(this);
            return listModuleReturned;
        }

        public override CModuleBase.CSubInPin NewSubInPin(int index)
        {
            return new CSubInPin_FBControl(this, index);
        }

        public override CModuleBase.CSubOutPin NewSubOutPin(int index)
        {
            return new CSubOutPin_FBControl(this, index);
        }

        public override List<string> ParamTransToStringArray()
        {
            return (m_Param as CParam_FB).m_ParameterValueLsit.ToList();
        }

        public override void ParamTransFromStringArray(List<string> listStrParam)
        {
            if (listStrParam == null)
                return;
            var workParam = m_Param as CParam_FB;
            // A list of a different length is ignored as a whole; for example, 2 strings for a
            // one-parameter delay block change nothing. Values taken here are not checked by
            // FuncCheckIfLegal.
            if (workParam.m_ParameterValueLsit.Count != listStrParam.Count)
                return;
            for (int i = 0; i < listStrParam.Count; i++)
            {
                workParam.m_ParameterValueLsit[i] = listStrParam[i];
            }
            // Both this method and ParamTransToStringArray work on the CParam_FB that PortInit
            // creates, so PortInit must run first.
            UpdateParam();
        }

        public override void SetContentParam(CModuleBase.CParam cParam)
        {
            base.SetContentParam(cParam);
            // After the base stores the new parameter, the boxes are refreshed to show its values.
            UpdateParam();
        }

        private void UpdateParam()
        {
            // Before PortInit the box list is empty, so nothing happens. After it, the value list
            // must be at least as long as the box list.
            for (int i = 0; i < listParamTextbox.Count; i++)
            {
                listParamTextbox[i].Text = (m_Param as CParam_FB).m_ParameterValueLsit[i];
            }
        }

        public CModuleFunctionBlockControl()
        {
            InitializeComponent();
            // The title grid serves as mainGrid, and the ActualWidth watch below is attached to
            // it.
            mainGrid = FBTitleGrid;
            FBTitleGrid.SizeChanged += FBTitleGrid_SizeChanged;
            FBBackground.SetBinding(Border.BorderThicknessProperty, new Binding("m_BorderThickness") { Source = this });
            FBBackground.SetBinding(Border.BorderBrushProperty, new Binding("FBBorder") { Source = this });
            this.SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = this });
            this.SetBinding(Canvas.TopProperty, new Binding("Top") { Source = this });
            this.PreviewMouseLeftButtonDown += CModuleFunctionBlockControl_PreviewMouseLeftButtonDown;
            // Watches the title grid's ActualWidth so that pins and lines follow every width
            // change.
            DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, typeof(Grid)).AddValueChanged(mainGrid, ActualWidth_ValueChanged);
        }

        private void ActualWidth_ValueChanged(object sender, EventArgs e)
        {
            // The pins move first, so each LineManage call below redraws its line against the new
            // pin positions.
            SetNetPortPosition();
            foreach (var itemInput in m_ListInput)
            {
                (itemInput.GetModuleConnected() as CModuleLine)?.LineManage();
            }
            foreach (var itemOutput in m_ListOutput)
            {
                foreach (var item in itemOutput.m_ListPinConnected)
                {
                    (item.m_Parent as CModuleLine)?.LineManage();
                }
            }
        }

        /// <summary>
        /// Sizes the block after its title is laid out
        /// </summary>
        public void Again_Draw()
        {
            wholeheightList.Clear();
            // The width is the title plus the pin image column counted twice, once for each side.
            width = FBTitleGrid.ActualWidth + 2 * NetInImageGrid.ActualWidth;
            // The height is the largest of: 70; 21 + 22 per input; 21 + 22 per output; and, with
            // more than one parameter, 70 + 20 per extra parameter + 10, plus 82 when there is a
            // bottom title. For example, 3 inputs, 1 output and 1 parameter give max(70, 87, 43) =
            // 87.
            wholeheightList.Add(70);
            wholeheightList.Add(21 + m_ListInput.Count * 22);
            wholeheightList.Add(21 + m_ListOutput.Count * 22);
            // A single parameter adds no height, and the bottom title only counts when there are
            // several parameters.
            if (m_ParameterLsit.Count > 1)
            {
                wholeheightList.Add(70 + (m_ParameterLsit.Count - 1) * 20 + 10);
                if (!String.IsNullOrEmpty(m_BottomTitlevalue))
                {
                    wholeheightList.Add(82);
                }
            }
            m_Nets.Height = wholeheightList.Max();
        }

        private void CModuleFunctionBlockControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }

        public override void ValueInit()
        {
            // The first output starts false, so the block needs at least one output pin.
            m_ListOutput[0].m_Value.objValue = false;
        }

        public override void UIInit()
        {
            PortInit();
        }

        /// <summary>
        /// Builds the block from its pins and parameters (once, from UIInit)
        /// </summary>
        public void PortInit()
        {
            // The starting size comes from the application settings; Again_Draw recomputes it once
            // the title is laid out.
            width = Properties.Settings.Default.m_FBWidth;
            height = Properties.Settings.Default.m_FBHeight;
            // A new parameter object built from the defaults replaces any previous one; for
            // example a delay block starts with ["4.0"].
            m_Param = new CParam_FB(m_ParameterLsit.Select(x => x.initValue).ToList());
            FillControlData();
            Draw_InPutandOutPut();
        }

        private void FillControlData()
        {
            FBBackground.SetBinding(Border.BackgroundProperty, new Binding("FBLinearBackground") { Source = this });
            FBTitleGrid.Children.Add(new TextBlock
            {
                Text = m_TopTitlevalue,
                Margin = new Thickness(10, 0, 10, 0),
                Foreground = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 10,
            });
            FBIco.SetBinding(TextBlock.TextProperty, new Binding("m_IcoName") { Source = this });
            FBIco.SetBinding(TextBlock.ForegroundProperty, new Binding("FBIcoColor") { Source = this });
            TextBlock tb_FBIndex = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 5, 3),
                FontSize = 9,
                Foreground = Brushes.White,
            };
            // The block's index appears at the bottom right, in row 1, column 3 of m_Nets.
            tb_FBIndex.SetBinding(TextBlock.TextProperty, new Binding("m_IndexCalculate") { Source = this });
            Grid.SetRow(tb_FBIndex, 1);
            Grid.SetColumn(tb_FBIndex, 3);
            m_Nets.Children.Add(tb_FBIndex);
            AddPinTitles(InputTit, m_ListInput.Select(x => x.m_title).ToList(), HorizontalAlignment.Left);
            AddPinTitles(OutputTit, m_ListOutput.Select(x => x.m_title).ToList(), HorizontalAlignment.Right);
            Bottom_Content_Drawing();
        }

        private void AddPinTitles(StackPanel panel, List<string> titles, HorizontalAlignment alignment)
        {
            // Titles are 12 high, with a 10-high spacer between them, so each pin row is 22, the
            // same step Again_Draw uses per pin.
            for (int i = 0; i < titles.Count; i++)
            {
                panel.Children.Add(new TextBlock
                {
                    Text = titles[i],
                    FontSize = 8,
                    Height = 12,
                    HorizontalAlignment = alignment,
                    Foreground = Brushes.White
                });
                if (i < titles.Count - 1)
                {
                    panel.Children.Add(new TextBlock { Height = 10 });
                }
            }
        }

        /// <summary>
        /// Lays out the parameter boxes (explain, value, unit) and the bottom title
        /// </summary>
        private void Bottom_Content_Drawing()
        {
            // One row per parameter: the explanation, the value box with a thin line under it,
            // then the unit.
            for (int i = 0; i < m_ParameterLsit.Count; i++)
            {
                StackPanel spp = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(3, 10, 3, 0)
                };
                // A single parameter is centred. Several parameters are left-aligned with tighter
                // margins, and the bottom panel margin changes too.
                if (m_ParameterLsit.Count > 1)
                {
                    spp.HorizontalAlignment = HorizontalAlignment.Left;
                    spp.Margin = new Thickness(10, 8, 10, 0);
                    BottomValue.Margin = new Thickness(13, 8, 13, 5);
                }
                // The Tag holds the parameter index that the handlers use. The box is not
                // focusable until a double-click, so a single click selects the block instead.
                TextBox tb = new TextBox
                {
                    Tag = i,
                    Background = Brushes.Transparent,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    BorderThickness = new Thickness(0),
                    Foreground = Brushes.White,
                    MinWidth = 15,
                    Text = m_ParameterLsit[i].initValue,
                    FontSize = 9,
                    Focusable = false
                };
                tb.MouseDoubleClick += SetValue_MouseDoubleClick;
                tb.KeyDown += SetValue_KeyDown;
                tb.LostFocus += SetValue_LostFocus;
                listParamTextbox.Add(tb);
                StackPanel stackPanelTemp = new StackPanel { Orientation = Orientation.Vertical };
                stackPanelTemp.Children.Add(tb);
                stackPanelTemp.Children.Add(new Border { Height = 1, Background = Brushes.Black });
                spp.Children.Add(new TextBlock { Text = m_ParameterLsit[i].explain, Foreground = Brushes.White, FontSize = 9, VerticalAlignment = VerticalAlignment.Center });
                spp.Children.Add(stackPanelTemp);
                spp.Children.Add(new TextBlock { Text = m_ParameterLsit[i].unit, Foreground = Brushes.White, FontSize = 9 });
                BottomValue.Children.Add(spp);
            }
            // A null bottom title adds nothing; GateInit sets it to null, so gate and delay blocks
            // show none.
            if (m_BottomTitlevalue != null)
            {
                BottomValue.Children.Add(new TextBlock
                {
                    Text = m_BottomTitlevalue,
                    FontSize = 7,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Foreground = Brushes.White
                });
            }
        }

        private void Draw_InPutandOutPut()
        {
            for (int i = 0; i < m_ListInput.Count; i++)
            {
                CSubInPin cPin = m_ListInput[i];
                // Each pin image carries its index in its Tag, which the mouse handlers use to
                // find the pin. The 12-high image plus the 10-high value text make the same 22 per
                // pin.
                cPin.image.Tag = i;
                cPin.image.Height = 12;
                cPin.image.HorizontalAlignment = HorizontalAlignment.Right;
                cPin.image.SetBinding(Image.SourceProperty, new Binding("NetImageSource") { Source = cPin });
                cPin.image.SetBinding(UIElement.EffectProperty, new Binding("inPortShadow") { Source = cPin });
                cPin.NetImageSource = CModuleBase.GetImage("NetGray");
                cPin.NetTag = i;
                cPin.image.MouseEnter += InPanel_MouseEnter;
                cPin.image.MouseLeave += InPanel_MouseLeave;
                cPin.image.MouseLeftButtonUp += InPanel_MouseLeftButtonUp;
                // Only input pins get this press handler, which deselects the block.
                cPin.image.MouseLeftButtonDown += Image_MouseLeftButtonDown;
                NetInImage.Children.Add(cPin.image);
                AddValueText(NetInImage, cPin, HorizontalAlignment.Right);
            }
            for (int j = 0; j < m_ListOutput.Count; j++)
            {
                CSubOutPin cPin = m_ListOutput[j];
                cPin.image.Tag = j;
                cPin.image.Height = 12;
                cPin.image.HorizontalAlignment = HorizontalAlignment.Left;
                cPin.image.SetBinding(Image.SourceProperty, new Binding("NetImageSource") { Source = cPin });
                cPin.image.SetBinding(UIElement.EffectProperty, new Binding("outPortShadow") { Source = cPin });
                cPin.NetImageSource = CModuleBase.GetImage("NetGrayRight");
                cPin.NetTag = j;
                cPin.image.MouseEnter += OutPanel_MouseEnter;
                cPin.image.MouseLeave += OutPanel_MouseLeave;
                cPin.image.MouseLeftButtonUp += OutPanel_MouseLeftButtonUp;
                NetOutImage.Children.Add(cPin.image);
                AddValueText(NetOutImage, cPin, HorizontalAlignment.Left);
            }
        }

        /// <summary>
        /// The pin's value, shown while simulating or monitoring
        /// </summary>
        private void AddValueText(StackPanel panel, CSubPin cPin, HorizontalAlignment alignment)
        {
            cPin.tb_ValueText.Height = 10;
            cPin.tb_ValueText.FontSize = 8.4;
            cPin.tb_ValueText.HorizontalAlignment = alignment;
            // The value text follows the pin's value, while its visibility is shared by all the
            // pins of the block.
            cPin.tb_ValueText.SetBinding(TextBlock.TextProperty, new Binding("ValueText") { Source = cPin.m_Value });
            cPin.tb_ValueText.SetBinding(TextBlock.VisibilityProperty, new Binding("ValueTextVisibility") { Source = this });
            panel.Children.Add(cPin.tb_ValueText);
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The block's PreviewMouseLeftButtonDown has already set IsSelected during tunnelling.
            // This bubbling handler runs after it, so pressing an input pin leaves the block
            // unselected.
            IsSelected = false;
        }

        private void InPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // After a click, only the clicked input stays highlighted.
            foreach (var item in m_ListInput)
            {
                item.IsNetSelected = false;
            }
            m_ListInput[Convert.ToInt32((sender as Image).Tag)].IsNetSelected = true;
        }

        private void InPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            m_ListInput[Convert.ToInt32((sender as Image).Tag)].IsNetSelected = false;
            Cursor = Cursors.Arrow;
        }

        private void InPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            m_ListInput[Convert.ToInt32((sender as Image).Tag)].IsNetSelected = true;
            Cursor = Cursors.Pen;
        }

        private void OutPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            m_ListOutput[Convert.ToInt32((sender as Image).Tag)].IsNetSelected = false;
            Cursor = Cursors.Arrow;
        }

        private void OutPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            m_ListOutput[Convert.ToInt32((sender as Image).Tag)].IsNetSelected = true;
            Cursor = Cursors.Pen;
        }

        private void OutPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Unlike an input click, clicking an output does not clear the other outputs.
            m_ListOutput[Convert.ToInt32((sender as Image).Tag)].IsNetSelected = true;
        }

        private void FBBackground_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void FBBackground_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the block's background clears the highlight of every pin.
            foreach (var item in m_ListInput)
            {
                item.IsNetSelected = false;
            }
            foreach (var item in m_ListOutput)
            {
                item.IsNetSelected = false;
            }
        }

        private void FBTitleGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The block is resized whenever the title grid's size changes.
            Again_Draw();
        }

        /// <summary>
        /// Checks the edited value; a legal one becomes the block's parameter, with an undo record
        /// </summary>
        private bool SetDelayValue(TextBox tb)
        {
            // An illegal value returns false and changes nothing. For a delay block, "70" is out
            // of range and fails, while "2" passes as "2.0", which the box then shows.
            int index = Convert.ToInt32(tb.Tag);
            string newValue = "";
            if (!m_ParameterLsit[index].FuncCheckIfLegal(tb.Text, ref newValue))
            {
                return false;
            }
            // The edit goes into a copy, and the copy is pushed for undo before SetContentParam
            // applies it and the change is reported.
            CParam_FB param = CopyTool.DeepCopy(m_Param as CParam_FB);
            param.m_ParameterValueLsit[index] = newValue;
            tb.Text = newValue;
            CCanvasEngine.m_cUndoRedoStack.AddNewRecord(new CActionBlock(new CAction_EditParam(param, this)));
            SetContentParam(param);
            Trigger_OnContenDataChanged(param);
            return true;
        }

        private void SetValue_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as TextBox;
            tb.Focusable = true;
            tb.Focus();
            Cursor = Cursors.IBeam;
            // Kept so LostFocus and Escape can compare against it or restore it.
            m_ParameterLsit[Convert.ToInt32(tb.Tag)].lastValue = tb.Text;
            e.Handled = true;
        }

        private void SetValue_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            tb.Focusable = false;
            Parameter parameter = m_ParameterLsit[Convert.ToInt32(tb.Tag)];
            // Unchanged text skips the check and records nothing. A rejected value shows the
            // parameter's explanation and unit in a message, then the old text is put back.
            if (parameter.lastValue != tb.Text && !SetDelayValue(tb))
            {
                ShowMessageTool.Show(String.Format(Application.Current.TryFindResource("FBsRangeIllegal") as string, parameter.explain, parameter.unit));
                tb.Text = parameter.lastValue;
            }
            Cursor = Cursors.Arrow;
        }

        private void SetValue_KeyDown(object sender, KeyEventArgs e)
        {
            var tb = sender as TextBox;
            // Escape first restores the old text, so the LostFocus that follows sees no change.
            // Return keeps the edit, and moving focus away raises LostFocus, which commits it.
            if (e.Key == Key.Escape)
            {
                tb.Text = m_ParameterLsit[Convert.ToInt32(tb.Tag)].lastValue;
            }
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                DummyBox.Focus();
            }
        }
    }
}

/*
 * A WPF canvas control that draws a function block and keeps its parameter values in step with
 * their on-screen text boxes. It lays out a title, input and output pin images with value labels,
 * one editable row per parameter, and an optional bottom title, all from the inherited lists
 * m_ListInput, m_ListOutput and m_ParameterLsit. PortInit must run first: it builds m_Param from
 * each parameter's initValue, then calls FillControlData and Draw_InPutandOutPut. Parameter edits
 * are validated, recorded on the undo stack and applied through SetContentParam.
 * DeleteRelationship and RecoverRelationship pass detach and reattach calls on to every
 * CModuleLine attached to the block.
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
using Image = System.Windows.Controls.Image;
using SaftyRelay8903.WorkviewOperation;
using SaftyRelay8903.UndoRedo;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// CModuleFunctionBlockControl.xaml 的交互逻辑
    /// </summary>
    public partial class CModuleFunctionBlockControl : CModuleBase_FBControl
    {
        #region 针对参数的相关临时变量
        /// <summary>
        /// Bottom_Content_Drawing fills this with one box per parameter, in parameter order.
        /// UpdateParam relies on entry i matching m_ParameterValueLsit[i].
        /// </summary>
        private List<TextBox> listParamTextbox = new List<TextBox>( );      // 记录关联的文本框
        #endregion

        #region 源拖出
        /// <summary>
        /// Output pin type that NewSubOutPin creates, so the base class builds this kind of output
        /// pin for this block.
        /// </summary>
        public class CSubOutPin_FBControl : CModuleBase.CSubOutPin
        {
            public CSubOutPin_FBControl(CModuleBase parent, int index)
                : base( parent, index )
            {

            }

            public override CModuleBase.CValue GetValue( )
            {

                // Returns the pin's own stored value as it is. It does not look anything up
                // upstream.
                return m_Value;
            }
        }
        #endregion

        #region 目标拖入
        /// <summary>
        /// Input pin type that NewSubInPin creates. Its value is always pulled from the pin it is
        /// connected to.
        /// </summary>
        public class CSubInPin_FBControl : CModuleBase.CSubInPin
        {
            public CSubInPin_FBControl(CModuleBase parent, int index)
                : base( parent, index )
            {

            }

            public override CModuleBase.CValue GetValue( )
            {
                // An unconnected input gives null rather than a default value, so callers must
                // handle null.
                if (m_cPinConnected == null)
                    return null;

                // Copies the connected pin's current objValue into this pin's own m_Value on every
                // call. The object returned is this pin's m_Value, not the connected pin's object.
                m_Value.objValue = m_cPinConnected.GetValue().objValue;
                return m_Value;
            }
        }
        #endregion

        #region 参数类
        /// <summary>
        /// Marked Serializable. SetDelayValue deep-copies instances of this class through
        /// CopyTool.DeepCopy.
        /// </summary>
        [Serializable]
        public class CParam_FB : CModuleBase.CParam
        {
            /// <summary>
            /// Parameter values held as strings, in the same order as m_ParameterLsit.
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<string> m_ParameterValueLsit;
            /// <summary>
            /// Leaves m_ParameterValueLsit null, so the list-based members below must not be used
            /// on an instance built this way.
            /// </summary>
            public CParam_FB( )
                : base( )
            {
            }

            /// <summary>
            /// Copies each string into a new collection, so later changes to the source list do not
            /// reach this parameter.
            /// </summary>
            public CParam_FB(List<string> parameterValueLsit)
            {
                m_ParameterValueLsit = new System.Collections.ObjectModel.ObservableCollection<string>( );
                foreach (var item in parameterValueLsit)
                {
                    m_ParameterValueLsit.Add( item );
                }
            }
        }
        #endregion

        #region 删除关联功能模块
        /// <summary>
        /// 删除与相连功能模块的关联
        /// </summary>
        /// <returns></returns>
        public override List<CModuleBase> DeleteRelationship( )
        {
            // Collects every line that was detached, plus this block at the end, so the caller can
            // act on all affected modules together.
            List<CModuleBase> listModuleReturned = new List<CModuleBase>( );

            for (int i = 0; i < m_ListInput.Count( ); i++)
            {
                // Only inputs connected to a CModuleLine are detached. Any other kind of connected
                // module is skipped.
                if (m_ListInput[i].GetModuleConnected() != null)
                {
                    CModuleLine cLine = (m_ListInput[i].GetModuleConnected() as CModuleLine);
                    if (cLine != null)
                    {
                        cLine.DeleteRelationship_Input( );
                        listModuleReturned.Add( cLine );
                    }
                }
            }

            for (int i = 0; i < m_ListOutput.Count; i++)
            {
                // One output can feed several pins, so every pin connected to it is visited and
                // its parent line is detached.
                for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count( ); j++)
                {
                    CModuleLine cLine = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CModuleLine;
                    if (cLine != null)
                    {
                        cLine.DeleteRelationship_Output( );
                        listModuleReturned.Add( cLine );
                    }
                }
            }

            // The block goes last, after all of its lines.
            listModuleReturned.Add( this );
            return listModuleReturned;
        }
        #endregion

        #region 重新连接功能模块
        /// <summary>
        /// 重新连接功能模块
        /// </summary>
        /// <returns></returns>
        public override List<CModuleBase> RecoverRelationship( )
        {
            // Same walk and same order as DeleteRelationship, but it calls the recover methods, so
            // the two lists line up entry for entry.
            List<CModuleBase> listModuleReturned = new List<CModuleBase>( );

            for (int i = 0; i < m_ListInput.Count( ); i++)
            {
                if (m_ListInput[i].GetModuleConnected() != null)
                {
                    CModuleLine cLine = (m_ListInput[i].GetModuleConnected() as CModuleLine);
                    if (cLine != null)
                    {
                        cLine.RecoverRelationshop_Input( );
                        listModuleReturned.Add( cLine );
                    }
                }
            }

            for (int i = 0; i < m_ListOutput.Count; i++)
            {
                for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count( ); j++)
                {
                    CModuleLine cLine = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CModuleLine;
                    if (cLine != null)
                    {
                        cLine.RecoverRelationshop_Output( );
                        listModuleReturned.Add( cLine );
                    }
                }
            }

            listModuleReturned.Add( this );
            return listModuleReturned;
        }

        #endregion

        #region 自检
        /// <summary>
        /// 自检
        /// </summary>
        /// <param name="listCheckRes"></param>
        public override void SelfCheck(ref List<CModuleBase.CCheckRes> listCheckRes)
        {
            // Adds no checks beyond those in the base class.
            base.SelfCheck( ref listCheckRes );
        }
        #endregion

        #region 插入Pin
        /// <summary>
        /// Factory overrides: the base class calls these to create pins, so this block gets the
        /// FB-specific pin types.
        /// </summary>
        public override CModuleBase.CSubInPin NewSubInPin(int index)
        {
            return new CSubInPin_FBControl( this, index );
        }
        public override CModuleBase.CSubOutPin NewSubOutPin(int index)
        {
            return new CSubOutPin_FBControl( this, index );
        }
        #endregion

        #region 辅助模块参数相互转换
        /// <summary>
        /// 辅助模块参数转换——【模块参数 To string】
        /// </summary>
        /// <returns></returns>
        public override List<string> ParamTransToStringArray( )
        {
            // Returns a new list holding the current values. m_Param must be a CParam_FB here.
            List<string> listStrParam = new List<string>( );
            foreach (var item in ((this.m_Param as CParam_FB).m_ParameterValueLsit))
            {
                listStrParam.Add( item );
            }
            return listStrParam;
        }

        /// <summary>
        /// 辅助模块参数转换——【string To 模块参数】
        /// </summary>
        /// <param name="listStrParam"></param>
        public override void ParamTransFromStringArray(List<string> listStrParam)
        {

            // A null list leaves the parameters unchanged.
            if (listStrParam == null)
                return;

            var workParam = (this.m_Param as CParam_FB);
            // The whole list is rejected if the count differs. For example, 3 parameters and 2
            // strings means nothing is applied and nothing is refreshed.
            if (workParam.m_ParameterValueLsit.Count != listStrParam.Count)
                return;

            for (int i = 0; i < listStrParam.Count; i++)
            {
                workParam.m_ParameterValueLsit[i] = listStrParam[i];
            }

            // Pushes the new values into the text boxes.
            this.UpdateParam( );
        }

        public override void SetContentParam(CModuleBase.CParam cParam)
        {
            // The base class stores the parameter first, so UpdateParam reads the new values.
            base.SetContentParam( cParam );
            this.UpdateParam( );
        }

        void UpdateParam( )
        {
            // Walks the text boxes and reads the value at the same index. The value list must hold
            // at least as many entries as there are boxes.
            for (int i = 0; i < listParamTextbox.Count; i++)
            {
                listParamTextbox[i].Text = (m_Param as CParam_FB).m_ParameterValueLsit[i];
            }
        }

        #endregion


        #region Base类
        /// <summary>
        /// Candidate heights. Again_Draw takes the largest of them as the block height.
        /// </summary>
        private List<int> wholeheightList = new List<int>();
        public CModuleFunctionBlockControl( )
        {
            InitializeComponent( );
            // The ActualWidth listener below is attached to mainGrid, which is the title grid.
            mainGrid = FBTitleGrid;
            FBTitleGrid.SizeChanged += FBTitleGrid_SizeChanged;
            // These bindings use this control as their source, so changing its border and icon
            // properties updates the visuals directly.
            FBBackground.SetBinding(Border.BorderThicknessProperty, new Binding("m_BorderThickness") { Source = this, });
            FBBackground.SetBinding(Border.BorderBrushProperty, new Binding("FBBorder") { Source = this, });
            FBIco.SetBinding(TextBlock.TextProperty, new Binding("m_IcoName") { Source = this, });
            FBIco.SetBinding(TextBlock.ForegroundProperty, new Binding("FBIcoColor") { Source = this, });


            // Binding Canvas.Left and Canvas.Top to the control's own Left and Top means setting
            // those properties moves the block on the canvas.
            this.SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = this, });//左上角x坐标属性
            this.SetBinding(Canvas.TopProperty, new Binding("Top") { Source = this, });//左上角y坐标属性

            // The preview handler runs on the way down, before the children see the click.
            // Clicking anywhere on the block therefore selects it first.
            this.PreviewMouseLeftButtonDown += CModuleFunctionBlockControl_PreviewMouseLeftButtonDown;
            this.MouseLeftButtonDown += CModuleFunctionBlockControl_MouseLeftButtonDown;
            // ActualWidth raises no change event of its own, so a property descriptor is used to
            // get a callback on every width change of mainGrid.
            var ValueChangeTrigger = DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, typeof(Grid));
            if (ValueChangeTrigger != null)
            {
                ValueChangeTrigger.AddValueChanged( mainGrid, ActualWidth_ValueChanged );
            }
        }

        /// <summary>
        /// When the width changes, the ports are repositioned and every line attached to the block
        /// is asked to re-route.
        /// </summary>
        private void ActualWidth_ValueChanged(object sender, EventArgs e)
        {
            // Ports are repositioned first. The line re-routing below then runs against the new
            // layout.
            SetNetPortPosition( );

            foreach (var itemInput in this.m_ListInput)
            {
                CModuleLine cModuleLine = (itemInput.GetModuleConnected() as CModuleLine);
                if (cModuleLine != null)
                    cModuleLine.LineManage( );
            }
            foreach (var itemOutput in this.m_ListOutput)
            {
                // Unlike the input loop, output connections are cast to CModuleLine without a null
                // check.
                foreach (var item in itemOutput.m_ListPinConnected)
                {
                    (item.m_Parent as CModuleLine).LineManage( );
                }
            }
        }

        /// <summary>
        /// Sets the block height to the largest candidate. Example: 3 inputs, 2 outputs, 4
        /// parameters and a bottom title give 70, 87, 65, 140 and 82, so the height is 140. With a
        /// single parameter only 70, 87 and 65 are compared, giving 87.
        /// </summary>
        public void Again_Draw( )
        {
            wholeheightList.Clear( );
            // Width is the title grid plus two pin-column widths, both taken from NetInImageGrid.
            width = FBTitleGrid.ActualWidth + 2 * NetInImageGrid.ActualWidth;
            // FB图标的高度
            wholeheightList.Add( 70 );
            // 输入相关端口的高度
            wholeheightList.Add((21 + m_ListInput.Count * 22));
            // 输出相关的端口的高度
            wholeheightList.Add( 21 + m_ListOutput.Count * 22 );
            // 参数的高度
            if (m_ParameterLsit != null && m_ParameterLsit.Count > 1)
            {
                // Each parameter row after the first adds 20. The bottom title's 82 is only
                // considered inside this branch, that is, when there is more than one parameter.
                wholeheightList.Add( (70 + (m_ParameterLsit.Count - 1) * 20 + 10) );
                if (!String.IsNullOrEmpty( m_BottomTitlevalue ))
                {
                    wholeheightList.Add( 82 );
                }
            }
            // The height goes on m_Nets, not on the control itself.
            m_Nets.Height = wholeheightList.Max( );
        }

        private void CModuleFunctionBlockControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Marks the block as selected.
        /// </summary>
        private void CModuleFunctionBlockControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
             IsSelected= true;//将控件置于选中状态
        }

        /// <summary>
        /// Width and height defaults come from application settings. m_ParameterLsit must not be
        /// null at this point.
        /// </summary>
        public void PortInit()
        {
            width = Properties.Settings.Default.m_FBWidth;
            height = Properties.Settings.Default.m_FBHeight;
            FBBackground.SetBinding(Border.BackgroundProperty, new Binding("FBLinearBackground") { Source = this, });
            List<string> listInitValue = new List<string>( );
            for (int i = 0; i < m_ParameterLsit.Count; i++)
            {
                listInitValue.Add( m_ParameterLsit[i].initValue );
            }
            // m_Param is built before FillControlData, so the stored values and the new text boxes
            // both start from the same initValue strings.
            m_Param = new CParam_FB( listInitValue );
            this.FillControlData( );
            this.Draw_InPutandOutPut( );
        }
        /// <summary>
        /// Adds new children on every call and clears nothing, so calling it twice duplicates the
        /// labels and parameter rows.
        /// </summary>
        public void FillControlData()
        {
            FBBackground.SetBinding(Border.BackgroundProperty, new Binding("FBLinearBackground") { Source = this, });

            // 添加FB的Title信息
            TextBlock tb_TopTitle = new TextBlock
            {
                Text = m_TopTitlevalue,
                Margin = new Thickness( 10, 0, 10, 0 ),
                Foreground = new SolidColorBrush( Colors.White ),
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 10,
            };
            // The title lives in FBTitleGrid. Its size changes fire FBTitleGrid_SizeChanged, which
            // reruns Again_Draw.
            FBTitleGrid.Children.Add( tb_TopTitle );

            //功能模块图标信息
            FBIco.SetBinding(TextBlock.TextProperty, new Binding("m_IcoName") { Source = this });
            FBIco.SetBinding(TextBlock.ForegroundProperty, new Binding("FBIcoColor") { Source = this });
            // 添加功能模块的编号信息
            TextBlock tb_FBIndex = new TextBlock
            {
                Name = "FBIndex",
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness( 0, 0, 5, 3 ),
                FontSize = 9,
                SnapsToDevicePixels = true,
                Foreground = new SolidColorBrush( Colors.White ),
                TextAlignment = TextAlignment.Center
            };
            // The block number is bound to m_IndexCalculate and placed in row 1, column 3 of
            // m_Nets.
            tb_FBIndex.SetBinding(TextBlock.TextProperty, new Binding("m_IndexCalculate") { Source = this });
            Grid.SetRow( tb_FBIndex, 1 );
            Grid.SetColumn( tb_FBIndex, 3 );
            m_Nets.Children.Add( tb_FBIndex );



            // Input labels are 12 high with a 10-high spacer between them. For example, 3 inputs
            // give label, spacer, label, spacer, label, a total of 56.
            for (int i = 0; i < m_ListInput.Count; i++)
            {
                var Intb = new TextBlock
                {
                    Text = m_ListInput[i].m_title,
                    FontSize = 8,
                    Height = 12,
                    Margin = new Thickness( 1.5, 0, 0, 0 ),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Foreground = new SolidColorBrush( Colors.White )
                };
                InputTit.Children.Add( Intb );
                TextBlock tb = new TextBlock();
                tb.Height = 10;
                // No spacer after the last label.
                if (i < m_ListInput.Count - 1)
                {
                    InputTit.Children.Add( tb );
                }
            }
            // Output labels use the same label-and-spacer pattern, aligned to the right.
            for (int i = 0; i < m_ListOutput.Count; i++)
            {
                var OutTb = new TextBlock
                {
                    Text = m_ListOutput[i].m_title,
                    FontSize = 8,
                    Height = 12,
                    Margin = new Thickness( 0, 0, 1.5, 0 ),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    Foreground = new SolidColorBrush( Colors.White )
                };
                OutputTit.Children.Add( OutTb );
                TextBlock tb = new TextBlock();
                tb.Height = 10;
                if (i < m_ListOutput.Count - 1)
                {
                    OutputTit.Children.Add( tb );
                }
            }
            // 设置底部的参数值、底部的标题的备注值
            Bottom_Content_Drawing( );
        }

        public void Bottom_Content_Drawing( )
        {
            // Builds one row per parameter: a read-only caption, an editable value over a 1-pixel
            // underline, and a unit.
            if (m_ParameterLsit.Count > 0)
            {
                for (int i = 0; i < m_ParameterLsit.Count; i++)
                {
                    // 设置文本框的内容
                    StackPanel spp = new StackPanel( );
                    spp.Orientation = Orientation.Horizontal;
                    spp.VerticalAlignment = VerticalAlignment.Bottom;
                    spp.HorizontalAlignment = HorizontalAlignment.Center;
                    spp.Margin = new Thickness( 3, 10, 3, 0 );
                    // A single parameter stays centred. With more than one, the rows are
                    // left-aligned with wider margins.
                    if (m_ParameterLsit.Count > 1)
                    {
                        spp.HorizontalAlignment = HorizontalAlignment.Left;
                        spp.Margin = new Thickness( 10, 8, 10, 0 );
                        // Runs on every iteration but always sets the same margin.
                        this.BottomValue.Margin = new Thickness( 13, 8, 13, 5 );
                    }
                    TextBox ParamTitle = new TextBox
                    {
                        IsReadOnly = true,
                        SnapsToDevicePixels = true,
                        Text = m_ParameterLsit[i].explain,
                        BorderThickness = new Thickness( 0 ),
                        Margin = new Thickness( 0, 0, 0, 0.2 ),
                        Background = new SolidColorBrush( Colors.Transparent ),
                        Foreground = new SolidColorBrush( Colors.White ),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        MinWidth = 10,
                        Height = double.NaN,
                        Width = double.NaN,
                        FontSize = 9,

                    };
                    StackPanel stackPanelTemp = new StackPanel( ) { Orientation = Orientation.Vertical };
                    // Tag holds the parameter index, which the edit handlers use to find the
                    // parameter. The text starts from initValue, which PortInit also uses for
                    // m_Param.
                    var tb = new TextBox
                    {
                        Tag = i,
                        SnapsToDevicePixels = true,
                        Background = new SolidColorBrush( Colors.Transparent ),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        AcceptsReturn = false,
                        BorderThickness = new Thickness( 0 ),
                        Foreground = new SolidColorBrush( Colors.White ),
                        MinWidth = 15,
                        Width = double.NaN,
                        Height = double.NaN,
                        Text = m_ParameterLsit[i].initValue,
                        FontSize = 9,
                        Margin = new Thickness( 0, 0, 0, 0.2 )
                    };


                    // Double-click starts an edit, Enter or Escape ends it, and losing focus
                    // commits it.
                    tb.MouseDoubleClick += SetValue_MouseDoubleClick;
                    tb.KeyDown += SetValue_KeyDown;
                    tb.LostFocus += SetValue_LostFocus;
                    Border bd = new Border() { Height = 1, Background = new SolidColorBrush( Colors.Black ) };
                    stackPanelTemp.Children.Add( tb );
                    // Added in parameter order, which keeps the index alignment UpdateParam
                    // depends on.
                    this.listParamTextbox.Add( tb );
                    stackPanelTemp.Children.Add( bd );
                    //设置单位
                    TextBox tbUnit = new TextBox
                    {
                        IsReadOnly = true,
                        SnapsToDevicePixels = true,
                        BorderThickness = new Thickness( 0 ),
                        Background = new SolidColorBrush( Colors.Transparent ),
                        Foreground = new SolidColorBrush( Colors.White ),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Height = double.NaN,
                        FontSize = 9,
                    };
                    // The unit is bound to the parameter object, so changing its Unit updates the
                    // label.
                    tbUnit.SetBinding(TextBox.TextProperty, new Binding("Unit") { Source = m_ParameterLsit[i] });
                    spp.Children.Add( ParamTitle );
                    spp.Children.Add( stackPanelTemp );
                    spp.Children.Add( tbUnit );
                    BottomValue.Children.Add( spp );
                }
            }
            // The bottom title is drawn whenever it is non-null, even when empty. Again_Draw only
            // reserves height for it when it is non-empty.
            if (m_BottomTitlevalue != null)
            {
                StackPanel stackPanelTemp = new StackPanel( ) { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Center };
                var tb = new TextBlock
                {
                    Text = m_BottomTitlevalue,
                    FontSize = 7,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Foreground = new SolidColorBrush( Colors.White )
                };
                stackPanelTemp.Children.Add( tb );
                BottomValue.Children.Add( stackPanelTemp );
            }
        }

        /// <summary>
        /// Sets up each pin's image and value text. Tag holds the pin index, which the mouse
        /// handlers use to find the pin.
        /// </summary>
        public void Draw_InPutandOutPut()
        {
            if (m_ListInput != null)
            {
                for (int i = 0; i < m_ListInput.Count; i++)
                {
                    m_ListInput[i].image.Name = String.Format( "NetIn{0}Image", i + 1 );
                    m_ListInput[i].image.Tag = i;
                    m_ListInput[i].image.Height = 12;
                    m_ListInput[i].image.Margin = new Thickness( 0 );
                    m_ListInput[i].image.HorizontalAlignment = HorizontalAlignment.Right;
                    // The Source binding set on the next line replaces this direct value. The
                    // image actually shown comes from NetImageSource.
                    m_ListInput[i].image.Source = CModuleBase.GetImage( "NetGray" );
                    m_ListInput[i].image.SetBinding(Image.SourceProperty, new Binding("NetImageSource") { Source = m_ListInput[i] });
                    m_ListInput[i].image.SetBinding(UIElement.EffectProperty, new Binding("inPortShadow") { Source = m_ListInput[i] });
                    m_ListInput[i].NetImageSource = CModuleBase.GetImage( "NetGray" );
                    m_ListInput[i].NetTag = i;
                    m_ListInput[i].image.MouseEnter += InPanel_MouseEnter;
                    m_ListInput[i].image.MouseLeave += InPanel_MouseLeave;
                    m_ListInput[i].image.MouseLeftButtonUp += InPanel_MouseLeftButtonUp;
                    m_ListInput[i].image.MouseLeftButtonDown += Image_MouseLeftButtonDown;
                    // For each pin, the image is added before its value text in the same panel.
                    this.NetInImage.Children.Add( m_ListInput[i].image ); // 输入image
                    m_ListInput[i].tb_ValueText.Height = 10;
                    m_ListInput[i].tb_ValueText.FontSize = 8.4;
                    m_ListInput[i].tb_ValueText.HorizontalAlignment = HorizontalAlignment.Right;
                    m_ListInput[i].tb_ValueText.SetBinding(TextBlock.TextProperty, new Binding("ValueText") { Source = m_ListInput[i].m_Value } );
                    // Every pin's value text is bound to this control's ValueTextVisibility, so
                    // they all show or hide together.
                    m_ListInput[i].tb_ValueText.SetBinding(TextBlock.VisibilityProperty, new Binding("ValueTextVisibility") { Source = this } );
                    this.NetInImage.Children.Add( m_ListInput[i].tb_ValueText ); // 输入值文本
                }
            }
            if (m_ListOutput != null)
            {
                for (int j = 0; j < m_ListOutput.Count; j++)
                {
                    m_ListOutput[j].image.Name = String.Format( "NetOut{0}Image", j + 1 );
                    m_ListOutput[j].image.Tag = j;
                    m_ListOutput[j].image.Margin = new Thickness(0);
                    m_ListOutput[j].image.Height = 12;
                    m_ListOutput[j].image.SetBinding(Image.SourceProperty, new Binding("NetImageSource") { Source = m_ListOutput[j] }); ;
                    m_ListOutput[j].image.SetBinding(UIElement.EffectProperty, new Binding("outPortShadow") { Source = m_ListOutput[j] });
                    m_ListOutput[j].image.HorizontalAlignment = HorizontalAlignment.Left;
                    // Outputs use the right-facing image.
                    m_ListOutput[j].NetImageSource = CModuleBase.GetImage( "NetGrayRight" );
                    m_ListOutput[j].NetTag = j;
                    m_ListOutput[j].image.MouseEnter += OutPanel_MouseEnter;
                    m_ListOutput[j].image.MouseLeave += OutPanel_MouseLeave;
                    // Outputs get no MouseLeftButtonDown handler, so clicking an output image
                    // leaves the block selected.
                    m_ListOutput[j].image.MouseLeftButtonUp += OutPanel_MouseLeftButtonUp;
                    this.NetOutImage.Children.Add( m_ListOutput[j].image ); //输出image部分
                    m_ListOutput[j].tb_ValueText.Height = 10;
                    m_ListOutput[j].tb_ValueText.Margin = new Thickness( 2, 0, 0, 0 );
                    m_ListOutput[j].tb_ValueText.FontSize = 8.4;
                    m_ListOutput[j].tb_ValueText.HorizontalAlignment = HorizontalAlignment.Left;
                    m_ListOutput[j].tb_ValueText.SetBinding(TextBlock.TextProperty, new Binding("ValueText") { Source = m_ListOutput[j].m_Value });
                    m_ListOutput[j].tb_ValueText.SetBinding(TextBlock.VisibilityProperty, new Binding("ValueTextVisibility") { Source = this } );
                    this.NetOutImage.Children.Add( m_ListOutput[j].tb_ValueText ); // 输出值文本
                }
            }
        }

        /// <summary>
        /// Runs after the preview handler has set IsSelected to true, so clicking an input pin
        /// image leaves the block deselected.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = false;
        }

        /// <summary>
        /// Clears every input's selection and then marks only the clicked one, so at most one input
        /// ends up selected.
        /// </summary>
        private void InPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (var item in m_ListInput)
            {
                item.IsNetSelected = false;
            }
            var tag_image = sender as Image;
            if (tag_image != null)
                m_ListInput[Convert.ToInt32( tag_image.Tag )].IsNetSelected = true;
        }

        /// <summary>
        /// Leaving an input image clears its highlight and restores the arrow cursor.
        /// </summary>
        private void InPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            var image = sender as Image;
            if (image != null)
                m_ListInput[Convert.ToInt32( image.Tag )].IsNetSelected = false;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Hovering an input image highlights it and shows the pen cursor.
        /// </summary>
        private void InPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            var image = sender as Image;
            if (image != null)
            {
                m_ListInput[Convert.ToInt32( image.Tag )].IsNetSelected = true;
                this.Cursor = Cursors.Pen;
            }
        }

        /// <summary>
        /// Same hover handling for outputs.
        /// </summary>
        private void OutPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            var image = sender as Image;
            if (image != null)
                m_ListOutput[Convert.ToInt32( image.Tag )].IsNetSelected = false;
            this.Cursor = Cursors.Arrow;

        }

        private void OutPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            var image = sender as Image;
            if (image != null)
            {
                m_ListOutput[Convert.ToInt32( image.Tag )].IsNetSelected = true;
                this.Cursor = Cursors.Pen;
            }
        }

        /// <summary>
        /// Marks the clicked output without clearing the others, unlike the input handler.
        /// </summary>
        private void OutPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;
            if (image != null)
                m_ListOutput[Convert.ToInt32( image.Tag )].IsNetSelected = true;
        }
        #endregion
        private void FBBackground_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                var pos = Mouse.GetPosition( this );
            }
        }
        /// <summary>
        /// Leaving the block's background clears the highlight on every pin.
        /// </summary>
        private void FBBackground_MouseLeave(object sender, MouseEventArgs e)
        {
            foreach (var item in m_ListInput)
            {
                item.IsNetSelected = false;
            }
            foreach (var item in m_ListOutput)
            {
                item.IsNetSelected = false;
            }
        }
        /// <summary>
        /// Recomputes the block height whenever the title grid changes size.
        /// </summary>
        private void FBTitleGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Again_Draw( );
        }


        #region TextBox操作部分
        /// <summary>
        /// Commits a single parameter edit. Returns false when validation fails or any step throws.
        /// </summary>
        bool SetDelayValue(TextBox tb)
        {
            try
            {
                string newValue = "";
                // The parameter's check function validates the text and writes the accepted value
                // into newValue, which may differ from what was typed.
                if (!m_ParameterLsit[Convert.ToInt32( tb.Tag )].FuncCheckIfLegal( tb.Text, m_ParameterLsit[Convert.ToInt32( tb.Tag )],ref newValue ))
                {
                    return false;
                }
                // A deep copy means the undo record holds an object separate from the current
                // m_Param.
                CParam_FB param = LocalTool.Tools.CopyTool.DeepCopy( m_Param as CParam_FB );
                // Only the edited index changes. Every other value is carried over from the copy.
                param.m_ParameterValueLsit[Convert.ToInt32( tb.Tag )] = newValue;
                // Shows the accepted value in the box.
                tb.Text = newValue;
                // The undo record is pushed before the new parameter is applied.
                CCanvasEngine.m_cUndoRedoStack.AddNewRecord( new CActionBlock( new CAction_EditParam( param, this ) ) );
                // Stores the parameter and refreshes every text box, then notifies listeners of
                // the change.
                this.SetContentParam( param );
                Trigger_OnContenDataChanged( param );
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lets the box take focus and saves the current text in lastValue. LostFocus compares
        /// against it, and Escape restores it.
        /// </summary>
        private void SetValue_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as TextBox;
            tb.Focusable = true;
            tb.Focus();
            this.Cursor = Cursors.IBeam;
            int index = Convert.ToInt32( tb.Tag );
            m_ParameterLsit[index].lastValue = tb.Text;
            // Marks the event handled so the double-click goes no further up the tree.
            e.Handled = true;
        }

        private void SetValue_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            // Makes the box non-focusable again until the next double-click.
            tb.Focusable = false;
            var index = Convert.ToInt32( tb.Tag );
            string lastValue = m_ParameterLsit[index].lastValue;
            // Commits only when the text changed. Leaving the text unchanged adds no undo record.
            if (lastValue != tb.Text)
            {
                if (!SetDelayValue( tb ))
                {
                    // The message resource is formatted with the caption, lower limit, upper limit
                    // and unit as arguments 0 to 3. The box then goes back to the saved text.
                    ShowMessageTool.Show( String.Format( Application.Current.TryFindResource( "FBsRangeIllegal" ) as string, m_ParameterLsit[index].explain, m_ParameterLsit[index].LowerLimit, m_ParameterLsit[index].UpperLimit, m_ParameterLsit[index].Unit ) );
                    tb.Text = lastValue;
                }
            }
            this.Cursor = Cursors.Arrow;
        }

        private void SetValue_KeyDown(object sender, KeyEventArgs e)
        {
            var tb = sender as TextBox;
            // Enter moves focus to DummyBox, which fires LostFocus and commits the edit there.
            if (e.Key == Key.Return)
            {
                DummyBox.Focus();
                return;
            }
            if (e.Key == Key.Escape)
            {
                int index = Convert.ToInt32(tb.Tag);
                string lastValue = m_ParameterLsit[index].lastValue;
                // The text is restored before focus moves, so LostFocus sees no change and commits
                // nothing.
                tb.Text = lastValue;
                DummyBox.Focus( );
                return;
            }
        }
        #endregion
    }
}

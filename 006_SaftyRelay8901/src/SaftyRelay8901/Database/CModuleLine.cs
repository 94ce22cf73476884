/*
 * Implements a wire between modules as a WPF element. Reading the wire's output pin runs Function,
 * which pulls the value from the connected upstream output pin, copies it to the output and
 * decides from its type whether the wire is lit. It also swaps the picture of an upstream sensor
 * to match. DeleteRelationship and RecoverRelationship detach and reattach the wire's pins from
 * their peers. LineManage passes endpoint coordinates to Bezier, and the constructor binds three
 * paths to Bezier's geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SaftyRelay8901.Database
{
    /// <summary>
    /// CModuleLine.xaml 的交互逻辑
    /// </summary>
    public class CModuleBase_Line : CModuleBase
    {
        public CModuleBase_Line()
        {
        }

      

    }

    public partial class CModuleLine : CModuleBase_Line
    {
        #region 虚函数列表
        /// <summary>
        /// Detaches inputs first, then outputs, and reports only this wire as affected;
        /// RecoverRelationship reattaches in the same order.
        /// </summary>
        public override List<CModuleBase> DeleteRelationship()
        {
            DeleteRelationship_Input();
            DeleteRelationship_Output();
            return new List<CModuleBase>(new CModuleBase[] { this });
        }
        public class CSubOutPin_Line : CSubOutPin
        {
            public CSubOutPin_Line(CModuleBase parent, int index) : base(parent,index)
            {

            }
            /// <summary>
            /// Runs the parent's Function first, so every read refreshes m_Value from upstream;
            /// when the upstream pin is another wire's output, that wire evaluates too, back to the
            /// first source.
            /// </summary>
            public override CValue GetValue()
            {
                m_Parent.Function(0);
                return this.m_Value; /* 这里的处理是和input口联动的,必须在input口前面完成计算 */
            }
        }
        public class CSubInPin_Line : CSubInPin
        {
            public CSubInPin_Line(CModuleBase parent, int index):base(parent,index)
            {

            }
            /// <summary>
            /// Copies only objValue into the pin's own CValue and keeps that CValue's type; the
            /// null returned for an unconnected pin makes Function return with the output
            /// unchanged.
            /// </summary>
            public override CValue GetValue()
            {
                if (this.m_cPinConnected == null)
                {
                    return null; // 表示未连接
                }
                CValue val = this.m_cPinConnected.GetValue();
                this.m_Value.objValue = val.objValue;
                return this.m_Value;
            }
        }
        public void DeleteRelationship_Input()
        {
            for (int i = 0; i < this.m_ListInput.Count; i++)
            {
                if (null != this.m_ListInput[i].m_cPinConnected)
                {
                    this.m_ListInput[i].m_cPinConnected.RemoveOutput(this.m_ListInput[i]);
                }
            }
        }
        /// <summary>
        /// Asks each downstream input pin to drop its link; this method does not clear the wire's
        /// own m_ListPinConnected, and RecoverRelationshop_Output walks that same list to relink.
        /// </summary>
        public void DeleteRelationship_Output()
        {
            for (int i = 0; i < this.m_ListOutput.Count(); i++)
            {
                for (int j = 0; j < this.m_ListOutput[i].m_ListPinConnected.Count(); j++)
                {
                    this.m_ListOutput[i].m_ListPinConnected[j].RemoveInput();
                }
            }
        }
        public override List<CModuleBase> RecoverRelationship()
        {
            RecoverRelationshop_Input();
            RecoverRelationshop_Output();
            return new List<CModuleBase>(new CModuleBase[] { this });
        }
        /// <summary>
        /// Expects every input pin to be connected, because m_cPinConnected is used here without
        /// the null check that DeleteRelationship_Input makes.
        /// </summary>
        public void RecoverRelationshop_Input()
        {
            for (int i = 0; i < this.m_ListInput.Count; i++)
            {
                this.m_ListInput[i].m_cPinConnected.AddOutput(this.m_ListInput[i]); 
            }
        }
        public void RecoverRelationshop_Output()
        {
            // 这里只知道哪些自己的输入pin和其他模块的输出pin连接了，
            // 如果其他模块则要知道他哪些输出pin和自己的输入pin连接
            for (int i = 0; i < this.m_ListOutput.Count(); i++)
            {
                for (int j = 0; j < this.m_ListOutput[i].m_ListPinConnected.Count(); j++)
                {
                    this.m_ListOutput[i].m_ListPinConnected[j].AddInput(this.m_ListOutput[i]); 
                }
            }
        }
        /// <summary>
        /// Whether the wire is lit follows the output pin's type, not the input's. For eUniversal,
        /// "0" or false stays off and 5 turns on. For eFloat32_t, 0.5 turns on and -0.5 stays off.
        /// For eBoolean, true converts to 1 and turns on. Any other type leaves the wire off.
        /// </summary>
        public override void Function(Int32 time_ms)
        {
            CModuleBase.CValue val = m_ListInput[0].GetValue();
            CModuleBase p = m_ListInput[0].GetModuleConnected();
            if (val == null)
                return;
            this.m_ListOutput[0].m_Value.objValue = val.objValue;
            this.m_ListOutput[0].m_Value.ValueText = val.ValueText;
            bool backColor = false;
            switch (m_ListOutput[0].m_Value.type)
            {
                case CValue.eValueType.eUniversal:
                    if (!val.objValue.ToString().Equals("0") && !val.objValue.ToString().Equals("False"))
                    {
                        backColor = true;
                    }

                    break;
                case CValue.eValueType.eFloat32_t:
                    if (Convert.ToDouble(val.objValue) > 0)
                    {
                        backColor = true;
                    }
                    break;
                case CValue.eValueType.eBoolean:
                    if (Convert.ToInt32(val.objValue) > 0)
                    {
                        backColor = true;
                    }
                    break;
                case CValue.eValueType.eInt32_t:
                    if (Convert.ToInt32(val.objValue) > 0)
                    {
                        backColor = true;
                    }
                    break;
            }
            
           // Only a sensor directly upstream is redrawn, using the image named after its runtime
           // class plus "_On" or "_Off".
           if( p is CModuleSensor)
            {
                CModuleSensor cSensor = p as CModuleSensor;
                if (backColor)
                {
                    cSensor.WiringDrawing = CModuleBase.GetImage(cSensor.GetType().Name + "_On");
                }else
                {
                    cSensor.WiringDrawing = CModuleBase.GetImage(cSensor.GetType().Name + "_Off");
                }
            }
            this.m_LinBackground = backColor; /* 所有的线改行为全部由这里自动完成，要保证执行队列中第一个执行的是 */
        }
        public override CSubInPin NewSubInPin(int index)
        {
            return new CSubInPin_Line(this,index);
        }
        public override CSubOutPin NewSubOutPin(int index)
        {
            return new CSubOutPin_Line(this, index);
        }
        public override void SelfCheck(ref List<CModuleBase.CCheckRes> listCheckRes)
        {
            return;
        }
        public override void UIInit()
        {
            LineInit();
        }
        #endregion

        #region 联动的实现
        /// <summary>
        /// Does nothing when there is no upstream module or the source is an input port. Only the
        /// first downstream pin is used; if there is none, the index throws before GenerateLinkPath
        /// runs and the empty catch swallows it. For an output-port target the end point moves 5
        /// right and down by 0.8/3 of that port's height, so a height of 60 gives 16.
        /// </summary>
        public void LineManage()
        {
            CModuleBase p = m_ListInput[0].GetModuleConnected();
            if (p == null) return;
            if(p is CModuleInputPort)
            {
                return;
            }
            try
            {
                Bezier.Node_height = (float)p.height;
                Bezier.Node_width = (float)p.width;
                CSubOutPin tp = m_ListInput[0].m_cPinConnected;
                Point sp = new Point(tp.Left, tp.Top);

                Point ep;
                if (m_ListOutput[0].m_ListPinConnected[0].m_Parent is CModuleOutputPort)
                {
                    ep = new Point(m_ListOutput[0].m_ListPinConnected[0].Left + 5, m_ListOutput[0].m_ListPinConnected[0].Top + m_ListOutput[0].m_ListPinConnected[0].m_Parent.height * 0.8 / 3);
                }
                else
                {
                    ep = new Point(m_ListOutput[0].m_ListPinConnected[0].Left, m_ListOutput[0].m_ListPinConnected[0].Top);
                }
                Bezier.GenerateLinkPath((float)sp.X, (float)sp.Y, (float)ep.X, (float)ep.Y, 1);
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// ConnectLine's stroke follows FBBackground and BorderLine's follows LineBackground, both
        /// read from this object, and all three paths draw the same Bezier geometry. ZIndex -1 puts
        /// the wire below siblings at the default 0, so modules draw over it.
        /// </summary>
        public CModuleLine()
        {
            InitializeComponent();
            Binding bind = new Binding("FBBackground");
            bind.Source = this;
            ConnectLine.SetBinding(Path.StrokeProperty, bind);
            Binding bind2 = new Binding("LineBackground");
            bind2.Source = this;
            BorderLine.SetBinding(Path.StrokeProperty, bind2);

            // In WPF a Transparent brush, unlike a null one, is still hit-tested, so this widest
            // path stays invisible but still takes mouse presses along the wire.
            this.ExtraLine.Stroke = System.Windows.Media.Brushes.Transparent;
            //绑定线的位置到坐标
            this.SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = this });
            this.SetBinding(Canvas.TopProperty, new Binding("Top") { Source = this });
            Panel.SetZIndex(this, -1);
            //绑定曲线位置
            ConnectLine.SetBinding(Path.DataProperty, new Binding("DataGeometry") { Source = Bezier });
            BorderLine.SetBinding(Path.DataProperty, new Binding("DataGeometry") { Source = Bezier });
            ExtraLine.SetBinding(Path.DataProperty, new Binding("DataGeometry") { Source = Bezier });
        }

        /// <summary>
        /// Thicknesses scale with the workPanelWidth setting; at 1000 they are 3, 4 and 20.
        /// </summary>
        public void LineInit()
        {
            this.ConnectLine.StrokeThickness = Properties.Settings.Default.workPanelWidth / 100 * 0.3;
            this.BorderLine.StrokeThickness = Properties.Settings.Default.workPanelWidth / 100 * 0.4;
            this.ExtraLine.StrokeThickness = Properties.Settings.Default.workPanelWidth / 100 * 2;
        }
    }
}

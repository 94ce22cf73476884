/*
 * A wire module that joins one upstream output pin to downstream input pins on the canvas.
 * DeleteRelationship and RecoverRelationship detach it from both ends and reattach it. Function
 * pulls the value through the line's input pin, copies it to the output pin and decides whether
 * the line counts as active. When the source is a sensor, Function also switches that sensor's
 * on/off drawing. LineManage recomputes the Bezier path between the two pins, and the constructor
 * binds all three Path elements to that path. Reading the output pin reruns Function, so each read
 * carries the current upstream value through the line.
 */
using System.Collections.Generic;
using System;

using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Linq;

using SaftyRelay8903.Properties;

namespace SaftyRelay8903.Database
{
    public partial class CModuleLine : CModuleBase_Line
    {

        #region 委托方法


        /// <summary>
        /// Unhooks the line from its upstream pin and from every downstream pin. The returned list
        /// holds only this line.
        /// </summary>
        public override List<CModuleBase> DeleteRelationship()
        {
            DeleteRelationship_Input();
            DeleteRelationship_Output();
            return new List<CModuleBase> { this };
        }

        /// <summary>
        /// Removes each of this line's input pins from the output pin it is attached to. Input pins
        /// with no connection are skipped.
        /// </summary>
        public void DeleteRelationship_Input()
        {
            for (int i = 0; i < m_ListInput.Count; i++)
            {
                if (m_ListInput[i].m_cPinConnected != null)
                {
                    m_ListInput[i].m_cPinConnected.RemoveOutput(m_ListInput[i]);
                }
            }
        }

        /// <summary>
        /// For each output pin, tells every downstream input pin attached to it to drop its input
        /// link.
        /// </summary>
        public void DeleteRelationship_Output()
        {
            for (int i = 0; i < m_ListOutput.Count(); i++)
            {
                //遍历连接的管脚
                for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count(); j++)
                {
                    m_ListOutput[i].m_ListPinConnected[j].RemoveInput();
                }
            }
        }


        /// <summary>
        /// Reverses DeleteRelationship by registering both ends again. The returned list holds only
        /// this line.
        /// </summary>
        public override List<CModuleBase> RecoverRelationship()
        {
            RecoverRelationshop_Input();
            RecoverRelationshop_Output();
            return new List<CModuleBase> { this };
        }

        /// <summary>
        /// Unlike the delete path, this has no null check, so every input pin must still hold its
        /// m_cPinConnected when this runs.
        /// </summary>
        public void RecoverRelationshop_Input()
        {
            for (int i = 0; i < m_ListInput.Count; i++)
            {
                m_ListInput[i].m_cPinConnected.AddOutput(m_ListInput[i]);
            }
        }

        /// <summary>
        /// Re-adds each output pin as the input of every downstream pin still listed in its
        /// m_ListPinConnected.
        /// </summary>
        public void RecoverRelationshop_Output()
        {
            for (int i = 0; i < m_ListOutput.Count(); i++)
            {
                //遍历连接的管脚
                for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count(); j++)
                {
                    m_ListOutput[i].m_ListPinConnected[j].AddInput(m_ListOutput[i]);
                }
            }
        }

        public override void Function(int time_ms)
        {
            // The CSubInPin_Line version of GetValue calls the upstream pin's GetValue, so this
            // also evaluates the source. It returns null when the input is unattached.
            CModuleBase.CValue outVaue = m_ListInput[0].GetValue();
            CModuleBase inputmodule = m_ListInput[0].GetModuleConnected(); //连线上的输入节点所在的模块
            // With no upstream value, the output value, the sensor image and m_LinBackground all
            // keep their previous state.
            if (outVaue == null) return;

            // Only the value and its text are copied. The output pin keeps its own type, and that
            // type picks the branch below.
            m_ListOutput[0].m_Value.objValue = outVaue.objValue;
            m_ListOutput[0].m_Value.ValueText = outVaue.ValueText;
            bool bLineCondtion = false;

            //传递到OnOff红绿灯
            switch (m_ListOutput[0].m_Value.type)
            {
                // Universal counts as active unless the text is "0" or "False". For example, 5 is
                // active, and false (whose text is "False") is inactive.
                case CModuleBase.CValue.eValueType.eUniversal:
                    if (!outVaue.objValue.ToString().Equals("0") && !outVaue.objValue.ToString().Equals("False")) bLineCondtion = true;
                    break;
                // A float is active only when strictly positive. For example, 0.5 is active, while
                // 0 and -1 are not.
                case CModuleBase.CValue.eValueType.eFloat32_t:
                    if (Convert.ToDouble(outVaue.objValue) > 0) { bLineCondtion = true; }
                    break;
                // Convert.ToInt32 turns true into 1 and false into 0, so only a true boolean makes
                // the line active.
                case CModuleBase.CValue.eValueType.eBoolean:
                    if (Convert.ToInt32(outVaue.objValue) > 0) { bLineCondtion = true; }
                    break;
                case CModuleBase.CValue.eValueType.eInt32_t:
                    if (Convert.ToInt32(outVaue.objValue) > 0) { bLineCondtion = true; }
                    break;
                // Any other type leaves the line inactive.
                default:
                    break;
            }

            // For a sensor source, the drawing is picked by the sensor's runtime type name plus
            // "_On" or "_Off", for example CMod_E_Stop_Single_On.
            if ((inputmodule is CModuleSensor))
            {
                CModuleSensor inputModuleSensor = inputmodule as CModuleSensor;
                if (bLineCondtion)
                    inputModuleSensor.WiringDrawing = GetImage(inputModuleSensor.GetType().Name + "_On");
                else
                    inputModuleSensor.WiringDrawing = GetImage(inputModuleSensor.GetType().Name + "_Off");
            }
            m_LinBackground = bLineCondtion;
        }

        /// <summary>
        /// Supplies CSubInPin_Line pins, whose GetValue pulls from the upstream pin.
        /// </summary>
        public override CModuleBase.CSubInPin NewSubInPin(int index)
        {
            return new CModuleLine.CSubInPin_Line(this, index);
        }

        /// <summary>
        /// Supplies CSubOutPin_Line pins, which rerun Function before returning their value.
        /// </summary>
        public override CModuleBase.CSubOutPin NewSubOutPin(int index)
        {
            return new CModuleLine.CSubOutPin_Line(this, index);
        }

        /// <summary>
        /// Left empty, so a line adds no self-check results.
        /// </summary>
        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {

        }

        public override void UIInit()
        {
            LineInit();
        }

        /// <summary>
        /// Recomputes the Bezier path from the upstream output pin to the first downstream input
        /// pin. Lines with no source, lines that start at an input port and lines that end at an
        /// output port keep their current path.
        /// </summary>
        public void LineManage()
        {
            CModuleBase startModule = m_ListInput[0].GetModuleConnected();

            //针对装展台特别处理
            if (startModule == null) return;
            if (startModule is CModuleInputPort) return;
            // Any exception is swallowed and the old path stays. One example is an output pin with
            // no downstream pin, where indexing m_ListPinConnected[0] throws.
            try
            {
                // The source module's size is given to Bezier before the path is generated.
                Bezier.Node_height = (float)startModule.height;
                Bezier.Node_width = (float)startModule.width;
                CSubOutPin pinOut = m_ListInput[0].m_cPinConnected;
                Point pointOut = new Point();
                pointOut = new Point(pinOut.Left, pinOut.Top);
                Point pointIn = new Point();
               

                if (m_ListOutput[0].m_ListPinConnected[0].m_Parent is CModuleOutputPort)
                {
                    return;
                }
                // For an executor target, the end point moves down by 0.9% of the executor's
                // height. For example, a height of 200 moves it down by 1.8.
                if (m_ListOutput[0].m_ListPinConnected[0].m_Parent is CModuleBase_Executor)
                {
                    //针对装展台愚蠢的微调
                    double Width = (m_ListOutput[0].m_ListPinConnected[0].m_Parent as CModuleBase_Executor).Width;
                    double Height = (m_ListOutput[0].m_ListPinConnected[0].m_Parent as CModuleBase_Executor).Height;
                    double offsetA = Height * 0.009;
                    pointIn = new Point(m_ListOutput[0].m_ListPinConnected[0].Left, m_ListOutput[0].m_ListPinConnected[0].Top + offsetA);
                }
                else
                {
                    pointIn = new Point(m_ListOutput[0].m_ListPinConnected[0].Left, m_ListOutput[0].m_ListPinConnected[0].Top);
                }

                // The constructor binds Bezier's DataGeometry to all three paths, so regenerating
                // it redraws the line.
                Bezier.GenerateLinkPath((float)pointOut.X, (float)pointOut.Y, (float)pointIn.X, (float)pointIn.Y, 1);
               
            }
            catch
            {

            }
        }
       



        /// <summary>
        /// ConnectLine takes its stroke from FBBackground and BorderLine from LineBackground.
        /// ExtraLine is transparent and serves as a wide area for mouse selection. A z-index of -1
        /// draws the line beneath canvas children left at the default of 0.
        /// </summary>
        public CModuleLine()
        {
            InitializeComponent();
            //绑定线段左线画布
            ConnectLine.SetBinding(Path.StrokeProperty, new Binding("FBBackground") { Source = this });
            BorderLine.SetBinding(Path.StrokeProperty, new Binding("LineBackground") { Source = this });
            ExtraLine.Stroke = Brushes.Transparent;   //额外的一条路径，用作鼠标选中该线条

            this.SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = this });
            this.SetBinding(Canvas.TopProperty, new Binding("Top") { Source = this });
            Canvas.SetZIndex(this, -1);
            ConnectLine.SetBinding(Path.DataProperty, new Binding("DataGeometry") { Source = Bezier });
            BorderLine.SetBinding(Path.DataProperty, new Binding("DataGeometry") { Source = Bezier });
            ExtraLine.SetBinding(Path.DataProperty, new Binding("DataGeometry") { Source = Bezier });
        }

        /// <summary>
        /// Stroke widths scale with workPanelWidth. For example, a width of 1000 gives 3, 4 and 20,
        /// so the transparent ExtraLine is the widest and the easiest to hit.
        /// </summary>
        public void LineInit()
        {
            ConnectLine.StrokeThickness = Settings.Default.workPanelWidth / 100 * 0.3;
            BorderLine.StrokeThickness = Settings.Default.workPanelWidth / 100 * 0.4;
            ExtraLine.StrokeThickness = Settings.Default.workPanelWidth / 100 * 2;
        }


        private void PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.IsSelected = true;
        }



        #endregion

        #region 内部类


        #region 输出管脚
        /// <summary>
        /// Output pin of a line. Reading it runs the parent's Function, which in turn pulls from
        /// the upstream pin. The argument 0 is ignored by the line's Function.
        /// </summary>
        public class CSubOutPin_Line : CModuleBase.CSubOutPin
        {
            public CSubOutPin_Line(CModuleBase parent, int index)
                : base(parent, index)
            {
            }
            //重写此函数
            public override CModuleBase.CValue GetValue()
            {
                m_Parent.Function(0);
                return m_Value;
            }
        }
        #endregion

        #region 输入管脚
        public class CSubInPin_Line : CModuleBase.CSubInPin
        {

            public CSubInPin_Line(CModuleBase parent, int index)
                : base(parent, index)
            {

            }

            /// <summary>
            /// Returns null when unattached. Otherwise it copies only objValue from the upstream
            /// pin into this pin's own value object and returns that object, not the upstream one.
            /// </summary>
            public override CModuleBase.CValue GetValue()
            {
                //检查
                if (m_cPinConnected == null)
                    return null;

                //注意此处GetValue被执行了
                CModuleBase.CValue outValue = m_cPinConnected.GetValue();
                m_Value.objValue = outValue.objValue;
                return m_Value;
            }
        }
        #endregion
        #endregion




    }




    /// <summary>
    /// A concrete line with one boolean input pin and one boolean output pin, both starting at
    /// false.
    /// </summary>
    public class CMod_Line : CModuleLine
    {
        public CMod_Line()
        {
            m_TypeName = "Line";
            m_DisplayName = "Line";
            m_TypeCode = 223;
            m_BottomTitlevalue = null;
            PinInitData(new List<CModuleBase.CPinInit>()
                   {
                       new CModuleBase.CPinInit()
                       {
                           cValue = new CModuleBase.CValue() { objValue = false, type = CModuleBase.CValue.eValueType.eBoolean }
                       },
                   }, new List<CModuleBase.CPinInit>()
                   {
                       new CModuleBase.CPinInit()
                       {
                           cValue = new CModuleBase.CValue() { objValue = false, type = CModuleBase.CValue.eValueType.eBoolean }
                       },
                   });
        }

    }
}

/*
 * Implements an output terminal as a WPF element with one input pin. Function reads that pin,
 * which copies the value from the connected upstream pin, and PortInit binds the displayed text to
 * the pin's CValue. SelfCheck reports the port as unused when its input is unconnected. Mouse
 * handlers highlight the attached net and tint a drop shadow while the pointer is over the port,
 * and delete and recover report no affected modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace SaftyRelay8901.Database
{
    public class CModuleBase_OutputPort : CModuleBase
    {
        public CModuleBase_OutputPort()
        {
        }



    }

    /// <summary>
    /// CModuleOutputPort.xaml 的交互逻辑
    /// </summary>
    public partial class CModuleOutputPort : CModuleBase_OutputPort
    {
        #region 虚函数列表
        
        public class CSubInPin_OutputPort : CSubInPin
        {
            public CSubInPin_OutputPort(CModuleBase parent, int index) : base(parent,index)
            {

            }
            /// <summary>
            /// Returns null when unconnected; otherwise it copies only objValue, and the upstream
            /// result is dereferenced directly, so it must not be null.
            /// </summary>
            public override CValue GetValue()
            {
                if (this.m_cPinConnected == null)
                {
                    return null; // 表示未连接
                }
                this.m_Value.objValue = m_cPinConnected.GetValue().objValue;
                return this.m_Value;
            }
        }
        public override List<CModuleBase> DeleteRelationship()
        {
            return new List<CModuleBase>();
        }

        public override List<CModuleBase> RecoverRelationship()
        {
            return new List<CModuleBase>();
        }

        /// <summary>
        /// An unconnected input adds one eIgnore entry made of the display name followed by the
        /// Unused resource text; a connected port adds nothing. FindResource throws when the key is
        /// absent, so ?. only guards a null resource value.
        /// </summary>
        public override void SelfCheck(ref List<CModuleBase.CCheckRes> listCheckRes)
        {
            bool bIfInputFloat = false;
            bool bIfOutputFloat = false;
            CModuleBase.CCheckRes res = new CModuleBase.CCheckRes();

            this.CheckIfConnected(ref bIfInputFloat, ref bIfOutputFloat);

            if (bIfInputFloat)
            {
                res.strConsole = String.Format(m_DisplayName + this.FindResource("Unused")?.ToString());// 该资源没有使用
                res.res = CModuleBase.CCheckRes.EnumComplierRes.eIgnore;
                listCheckRes.Add(res);
            }
        }
        // 输出模块实现为强制确定取值，由输入端所连接的pin确定
        public override void Function(Int32 time_ms)
        {
            CModuleBase.CValue val = this.m_ListInput[0].GetValue();
        }
        public override CSubInPin NewSubInPin(int index)
        {
            return new CSubInPin_OutputPort(this,index);
        }

        private DrawingImage drawingImage;

        /// <summary>
        /// Kept in a field so the mouse handlers can recolor it; while Transparent, no shadow
        /// shows.
        /// </summary>
        private DropShadowEffect shadowEffect = new DropShadowEffect
        {
            Color = Colors.Transparent,//设置成阴影的颜色
            BlurRadius = 10.0,//设置阴影的大小
            ShadowDepth = 2.0,
            Direction = 225,//设置阴影的方向
        };
        public override void ValueInit()
        {
            m_ListOutput[0].m_Value.objValue = false;
        }
        /// <summary>
        /// Looks up the image by runtime class name, such as CMod_OutputRelay, and freezes it,
        /// which makes it read-only for WPF.
        /// </summary>
        public override void UIInit()
        {
            drawingImage = CModuleBase.GetImage(this.GetType().Name);
            drawingImage.Freeze();
            WireImage.Source = drawingImage;
            WireImage.Source.Freeze();
            PortInit();
        }
        // 检测是否存在浮动的pin
        protected override void CheckIfConnected(ref bool bIfInputFloat, ref bool bIfOutputFloat)
        {
            bIfInputFloat = false;
            bIfOutputFloat = false;
            for (int i = 0; i < m_ListInput.Count(); i++)
            {
                if (m_ListInput[i].IsNetConnected == false)
                {
                    bIfInputFloat = true;
                }
            }
        }
        #endregion
        public CModuleOutputPort()
        {
            InitializeComponent();
            this.SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = this });
            this.SetBinding(Canvas.TopProperty, new Binding("Top") { Source = this });
            this.Width = Properties.Settings.Default.m_PortWidth;
            this.Height = Properties.Settings.Default.m_PortHeight;

            // LineManage reads these lowercase copies when it places a wire's end point on this
            // port.
            this.width = Width;
            this.height = Height;
            WireImage.Width = this.Width;
            WireImage.Height = this.Height;

            this.Effect = shadowEffect;
        }

        public void PortInit()
        {
            // Skipped when there are no input pins, in which case the text stays unbound.
            if (this.m_ListInput != null && this.m_ListInput.Count > 0)
            {
                OutValueText.SetBinding(TextBlock.TextProperty, new Binding("ValueText") { Source = this.m_ListInput[0].m_Value });
                OutValueText.SetBinding(TextBlock.VisibilityProperty, new Binding("ValueTextVisibility") { Source = this });
            }

        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            m_ListInput[0].IsNetSelected = true;
        }

        /// <summary>
        /// Hovering highlights input 0's net and shows a blue shadow; leaving clears both, and
        /// mouse down and up set the highlight again.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            m_ListInput[0].IsNetSelected = true;
            shadowEffect.Color = System.Windows.Media.Color.FromRgb(1, 64, 162);
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            m_ListInput[0].IsNetSelected = false;
            shadowEffect.Color = Colors.Transparent;
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            m_ListInput[0].IsNetSelected = true;
        }
    }
}

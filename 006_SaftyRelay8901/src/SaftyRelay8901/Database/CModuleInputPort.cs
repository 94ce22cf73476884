/*
 * Provides the common base for the input-port modules. CModuleBase_InputPort adds nothing to
 * CModuleBase. The WPF-backed CModuleInputPort, which the CMod_In*, CMod_Input* and CMod_M*
 * classes derive from, supplies their shared behaviour. Its output pins return their own stored
 * value, its self-check only notes an unwired output, and it takes its size from application
 * settings. On load it builds the rectangle for the port's light area: a fixed layout for
 * CMod_In1–3 and a settings-derived one for every other port.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace SaftyRelay8901.Database
{
    /// <summary>
    /// 公用的输入/输出端口父类
    /// </summary>
    public class CModuleBase_InputPort : CModuleBase
    {
        public CModuleBase_InputPort() : base()
        {
        }

    }

    /// <summary>
    /// CModuleInputPort.xaml 的交互逻辑
    /// </summary>
    public partial class CModuleInputPort : CModuleBase_InputPort
    {
        /// <summary>
        /// Both relationship methods return a new empty list on each call, so input ports name no
        /// related modules.
        /// </summary>
        public override List<CModuleBase> DeleteRelationship()
        {
            return new List<CModuleBase>();
        }
        public override List<CModuleBase> RecoverRelationship()
        {
            return new List<CModuleBase>();
        }

        private DrawingImage drawingImage;
        /// <summary>
        /// Adds at most one entry, at eIgnore severity, and adds nothing when the output is wired.
        /// </summary>
        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            bool bIfInputConnected = false;
            bool bIfOutputConnected = false;
            CCheckRes cCheckRes = new CCheckRes();

            //检查单端输入端口是否合法，只检查是否为浮空
            CheckIfConnected(ref bIfInputConnected, ref bIfOutputConnected);
            if (bIfOutputConnected == true)
            {
                cCheckRes.strConsole = string.Format(this.m_DisplayName + this.FindResource("Unused"));
                cCheckRes.res = CCheckRes.EnumComplierRes.eIgnore;
                listCheckRes.Add(cCheckRes);
            }
        }

        /// <summary>
        /// 检查是否为浮空
        /// </summary>
        /// <param name="bIfInputFloat">输入端口浮空的结果</param>
        /// <param name="bIfOutputFloat">输出端口浮空的结果</param>
        protected override void CheckIfConnected(ref bool bIfInputFloat, ref bool bIfOutputFloat)
        {
            // The first flag is always false here, so input-side wiring never affects the result.
            bIfInputFloat = false;      //输入端口不用检查是否为浮空
            bIfOutputFloat = false;     //默认输出端口不为浮空

            if (this.m_ListOutput[0].IsNetConnected == false)   //检查输出端口是否存在连线,浮空
            {
                bIfOutputFloat = true;  
            }

            return;
        }

        public class CSubOutPin_InputPort : CModuleBase.CSubOutPin
        {
            public CSubOutPin_InputPort(CModuleBase parent, int index) : base(parent, index) { }
            /// <summary>
            /// Returns the pin's own stored value, so whatever was last written into m_Value is
            /// what downstream modules read.
            /// </summary>
            public override CModuleBase.CValue GetValue()
            {
                return m_Value;
            }
        }

        /// <summary>
        /// Makes every output pin created through this factory a CSubOutPin_InputPort.
        /// </summary>
        public override CModuleBase.CSubOutPin NewSubOutPin(int index)
        {
            return new CSubOutPin_InputPort(this, index);
        }

        public override void ValueInit()
        {
            // Writes an int 0 on every port, including those whose pins were declared boolean or
            // float.
            this.m_ListOutput[0].m_Value.objValue = 0;
        } 

        public override void UIInit()
        {
            drawingImage = CModuleBase.GetImage(this.GetType().Name);
            // Freezing makes the drawing read-only and usable from other threads before it is
            // assigned.
            drawingImage.Freeze();      //冻结画刷

            //界面上显示的图片：可以是控件,文件(xaml,字符串),字节流
            this.PortImage.Source = drawingImage;
            this.PortImage.Source.Freeze();
        }

        public CModuleInputPort()
        {
            // The Loaded handler is attached before InitializeComponent, so it is in place before
            // the element can load.
            Loaded += CModuleInputPort_Loaded;

            InitializeComponent();
            
            // Binds Canvas.Left and Canvas.Top to this module's own Left and Top, so changing
            // those properties moves it on the canvas.
            this.SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = this });
            this.SetBinding(Canvas.TopProperty, new Binding("Top") { Source = this });

            #region 设置模块图片按照配置文件
            this.Width = SaftyRelay8901.Properties.Settings.Default.m_PortWidth; //获取配置文件内的参数
            this.Height = SaftyRelay8901.Properties.Settings.Default.m_PortHeight;//获取配置文件内的参数
            // Copies the settings-based size into the lower-case width and height fields as well
            // as the element's Width and Height.
            this.width = this.Width;
            this.height = this.Height;

            this.PortImage.Width = this.Width;
            this.PortImage.Height = this.Height;
            #endregion
        }

        private void CModuleInputPort_Loaded(object sender, RoutedEventArgs e)
        {
            //设置按钮灯光区域
            if (this is CMod_In1 || this is CMod_In2 || this is CMod_In3)
            {
                // Uses a fixed 60×100 area whose X is half of Left; for example, Left 200 gives X
                // 100.
                this.rectangleGeometry = new RectangleGeometry()
                {
                    Rect = new Rect { X = this.Left * 0.5, Y = this.Top, Width = 60, Height = 100 }
                };
            }
            else
            {
                // The area is centred horizontally on Left and scaled from the sensor settings.
                // For example, a sensor size of 220×120 at Left 300 gives X 190, width 60 and
                // height 90.
                this.rectangleGeometry = new RectangleGeometry()
                {
                    Rect = new Rect
                    {
                        X = this.Left - SaftyRelay8901.Properties.Settings.Default.m_SensorWidth * 0.5,
                        Y = this.Top,
                        Width = SaftyRelay8901.Properties.Settings.Default.m_SensorWidth * 60 / 220,
                        Height = SaftyRelay8901.Properties.Settings.Default.m_SensorHeight * 3 / 4
                    }
                };
            }
        }
    }


}

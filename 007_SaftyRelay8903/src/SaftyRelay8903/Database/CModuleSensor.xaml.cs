/*
 * Sensor modules for the canvas: switches the user toggles during simulation to feed a boolean
 * into the logic, shown with on and off drawings. Setting eStatus to edit disables the toggle
 * buttons and rechecks connections, while simulate enables them. PortInit builds the toggle
 * buttons and binds the state image, net image and value text. Each click alternates true and
 * false through SetInputPortParam and m_bNextState. CModuleLine.Function also replaces
 * WiringDrawing when a line carries this sensor's output. The subclasses differ only in type name,
 * display-name resource and type code, each with one boolean pin per side.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using static SaftyRelay8903.Database.CModuleBase;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// CModuleSensor.xaml 的交互逻辑
    /// </summary>
    public partial class CModuleSensor : CModuleBase_Sensor
    {
        /// <summary>
        /// Backing field for WiringDrawing.
        /// </summary>
        private DrawingImage _drawing;

        /// <summary>
        /// 模块状态
        /// </summary>
        public override EnumStatus eStatus
        {
            get
            {
                return _eStatus;
            }

            // Edit disables the buttons and rechecks connections. Simulate enables the buttons.
            // Other states only store the value. The change notification is raised on every set,
            // even when the value is unchanged.
            set
            {
                _eStatus = value;
                switch (_eStatus)
                {
                    case EnumStatus.eSta_Edit:
                        InputControl.IsEnabled = false;
                        CheckIfConnected();
                        break;
                    case EnumStatus.eSta_Simulate:
                        InputControl.IsEnabled = true;
                        break;
                    default:
                        break;
                }
                this.OnPropertyChanged("eStatus");
            }
        }

        /// <summary>
        /// 给模块传入外部图像
        /// </summary>
        public DrawingImage WiringDrawing
        {
            get { return _drawing; }
            // The notification updates StateImage, which PortInit binds to this property.
            set { _drawing = value; this.OnPropertyChanged("WiringDrawing"); }
        }





        /// <summary>
        /// The value the next click will send. It starts true, so the first click turns the sensor
        /// on.
        /// </summary>
        private bool m_bNextState = true;
        /// <summary>
        /// Builds the UI with one toggle button. The second argument is not read by PortInit.
        /// </summary>
        public override void UIInit()
        {
            PortInit(1, 1);
        }

        /// <summary>
        /// Binds the canvas position, border and net-image visibility, and the hover and pin labels
        /// from m_cPortInformation. width and height are copied from Width and Height, and
        /// LineManage passes them to Bezier as the node size.
        /// </summary>
        public CModuleSensor()
        {
            InitializeComponent();

            this.SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = this });
            this.SetBinding(Canvas.TopProperty, new Binding("Top") { Source = this });

            this.SensorBorder.SetBinding(Border.BorderThicknessProperty, new Binding("m_BorderThickness") { Source = this });
            this.SensorBorder.SetBinding(Border.VisibilityProperty, new Binding("NetImageVisibility") { Source = this });
            this.NetImage.SetBinding(Image.VisibilityProperty, new Binding("NetImageVisibility") { Source = this });
            //创建Explain悬浮显示
            this.Explain.SetBinding(Label.ContentProperty, new Binding("m_PortName") { Source = this.m_cPortInformation });
            this.Feet1.SetBinding(Label.ContentProperty, new Binding("m_PinName_1") { Source = this.m_cPortInformation });
            this.Feet2.SetBinding(Label.ContentProperty, new Binding("m_PinName_2") { Source = this.m_cPortInformation });
            this.Feet3.SetBinding(Label.ContentProperty, new Binding("m_PinName_3") { Source = this.m_cPortInformation });
            this.Feet4.SetBinding(Label.ContentProperty, new Binding("m_PinName_4") { Source = this.m_cPortInformation });
            this.width = this.Width;
            this.height = this.Height;
            // A preview handler, so a press anywhere on the sensor selects it before child
            // elements see the press.
            this.PreviewMouseLeftButtonDown += Grid_PreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// Each call appends columns, buttons and NetImage handlers, so they accumulate if it runs
        /// more than once.
        /// </summary>
        public void PortInit(int inport, int outport)
        {
            NetImage.MouseEnter += OutPanel_MouseEnter;
            NetImage.MouseLeave += OutPanel_MouseLeave;
            NetImage.MouseLeftButtonUp += OutPanel_MouseLeftButtonUp;
            NetImage.MouseLeftButtonDown += NetImage_MouseDown;
            //动态添加行列定义
            for (int i = 0; i < inport; i++)
            {
                InputControl.ColumnDefinitions.Add(new ColumnDefinition());
            }
            for (int i = 0; i < inport; i++)
            {
                Button button = new Button();
                // The button's index is kept in Tag.
                button.Tag = i;
                button.Template = FindResource("SensorTransButton") as ControlTemplate;
                this.InputControl.Children.Add(button);
                // Buttons stay disabled until eStatus becomes simulate.
                this.InputControl.IsEnabled = false;
                Grid.SetColumn(button, i);
            }
            StateImage.SetBinding(Image.SourceProperty, new Binding("WiringDrawing") { Source = this });
            // The sensor starts out showing its _Off drawing.
            WiringDrawing = GetImage(this.GetType().Name + "_Off"); 
            // The net image's source and its shadow effect both follow output pin 0.
            NetImage.SetBinding(Image.SourceProperty, new Binding("NetImageSource") { Source = this.m_ListOutput[0] });
            m_ListOutput[0].NetImageSource = GetImage("NetGrayRight");
            NetImage.SetBinding(Image.EffectProperty, new Binding("outPortShadow") { Source = this.m_ListOutput[0] });

            if(m_ListOutput != null)
            {
                // Shows output 0's ValueText. Its visibility follows this module's
                // ValueTextVisibility.
                this.OutValueText.SetBinding(TextBlock.TextProperty, new Binding("ValueText") { Source = this.m_ListOutput[0].m_Value });
                this.OutValueText.SetBinding(TextBlock.VisibilityProperty, new Binding("ValueTextVisibility") { Source = this});
            }
        }

        //输出管脚鼠标事件
        private void OutPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Tag chooses the output index. Convert.ToInt32(null) returns 0, so an untagged image
            // maps to output 0.
            var s = sender as Image;
            if (s != null)
            {
                m_ListOutput[Convert.ToInt32(s.Tag)].IsNetSelected = true;
            }
        }

        /// <summary>
        /// Clears the highlight and always restores the arrow cursor, even when the sender is not
        /// an Image.
        /// </summary>
        private void OutPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            var s = sender as Image;
            if (s != null)
            {
                m_ListOutput[Convert.ToInt32(s.Tag)].IsNetSelected = false;
            }
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Highlights the output pin and shows a pen cursor while hovering over the net image.
        /// </summary>
        private void OutPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            var s = sender as Image;
            if (s != null)
            {
                m_ListOutput[Convert.ToInt32(s.Tag)].IsNetSelected = true;
                this.Cursor = Cursors.Pen;
            }
        }
        /// <summary>
        /// Only in simulate mode: shows the _On or _Off drawing for the value about to be sent,
        /// sends it as a boolean and then flips m_bNextState. For example, on CMod_SafeDoor_Dual
        /// the first click sends true and shows CMod_SafeDoor_Dual_On, and the second click sends
        /// false.
        /// </summary>
        private void InputControl_Click(object sender, RoutedEventArgs e)
        {
            if (eStatus == EnumStatus.eSta_Simulate)
            {
                string strImageName = this.GetType().Name;
                if (m_bNextState == true)
                {
                    strImageName += "_On";
                }
                else
                {
                    strImageName += "_Off";
                }
                WiringDrawing = GetImage(strImageName);
                CModuleBase.CValue value = new CModuleBase.CValue();
                value.type = CModuleBase.CValue.eValueType.eBoolean;
                value.objValue = m_bNextState;
                SetInputPortParam(value);
                m_bNextState = !m_bNextState;
            }
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsSelected = true;
        }

        /// <summary>
        /// The sensor's preview handler runs first and selects the module, then this clears the
        /// selection. A press on the net image therefore leaves the sensor unselected.
        /// </summary>
        private void NetImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = false;
        }
    }
    /// <summary> 模块模型 E-Stop Dual-Pulse   </summary>
    public class CMod_E_Stop_Dual_Pulse : CModuleSensor
    {
        /// <summary>
        /// FindResource throws when the key is absent, and "as string" gives null for a non-string
        /// resource. Both pins are boolean and start at false.
        /// </summary>
        public CMod_E_Stop_Dual_Pulse()
        {
            m_TypeName = "E_Stop_Dual_Pulse";
            m_DisplayName = this.FindResource("Mod_DisplayName_E_Stop_Dual_Pulse") as string;
            m_TypeCode = 1;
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

    /// <summary> 模块模型 E-Stop dual NoPulse  </summary>
    public class CMod_E_Stop_Dual_NoPulse : CModuleSensor
    {
        /// <summary>
        /// Same pin layout as the other sensors. Only the names and the type code 12 differ.
        /// </summary>
        public CMod_E_Stop_Dual_NoPulse()
        {
            m_TypeName = "E_Stop_Dual_NoPulse";
            m_DisplayName = this.FindResource("Mod_DisplayName_E_Stop_Dual_NoPulse") as string;
            m_TypeCode = 12;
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

    /// <summary> 模块模型 E_Stop_Single  </summary>
    public class CMod_E_Stop_Single : CModuleSensor
    {
        /// <summary>
        /// Same pin layout as the other sensors, with type code 2.
        /// </summary>
        public CMod_E_Stop_Single()
        {
            m_TypeName = "E_Stop_Single";
            m_DisplayName = this.FindResource("Mod_DisplayName_E_Stop_Single") as string;
            m_TypeCode = 2;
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

    /// <summary> 模块模型 SafeDoor_Dupal  </summary>
    public class CMod_SafeDoor_Dual : CModuleSensor
    {
        /// <summary>
        /// Same pin layout as the other sensors, with type code 3.
        /// </summary>
        public CMod_SafeDoor_Dual()
        {
            m_TypeName = "SafeDoor_Dual";
            m_DisplayName = this.FindResource("Mod_DisplayName_SafeDoor_Dual") as string;
            m_TypeCode = 3;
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

    /// <summary> 模块模型 SafeDoor_Single  </summary>
    public class CMod_SafeDoor_Single : CModuleSensor
    {
        /// <summary>
        /// Same pin layout as the other sensors, with type code 4.
        /// </summary>
        public CMod_SafeDoor_Single()
        {
            m_TypeName = "SafeDoor_Single";
            m_DisplayName = this.FindResource("Mod_DisplayName_SafeDoor_Single") as string;
            m_TypeCode = 4;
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

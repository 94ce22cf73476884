/*
 * Code-behind for the sensor module control. It binds the control's canvas position, name, border
 * and net image to its own properties, and UIInit builds the input buttons and output port after
 * the pin lists exist. Switching eStatus enables the input buttons only in simulation, where each
 * click alternates the module's input between true and false and swaps the wiring image between
 * its _On and _Off versions. Mouse handlers on the output image mark the output net as selected
 * for wiring.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SaftyRelay8901.Database
{
    /// <summary>
    /// Interaction logic for CModuleSensor.xaml
    /// </summary>
    public partial class CModuleSensor : CModuleBase_Sensor
    {

        /// <summary>
        /// Setting the status also switches the input buttons. Edit mode disables them and runs a
        /// connection check, simulation enables them, and any other status only stores the value
        /// and notifies.
        /// </summary>
        public override CModuleBase.EnumStatus eStatus
        {
            get
            {
                return _eStatus;
            }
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
                }
                OnPropertyChanged("eStatus");
            }
        }

        // 接线图组件的Image的Source
        public System.Windows.Media.DrawingImage WiringDrawing
        {
            get
            {
                return _drawing;
            }
            set
            {
                _drawing = value;
                OnPropertyChanged("WiringDrawing");
            }
        }

        private System.Windows.Media.DrawingImage _drawing;

        /// <summary>
        /// The bindings use Source = this, so they follow this instance's properties regardless of
        /// DataContext.
        /// </summary>
        public CModuleSensor()
        {
            InitializeComponent();

            this.SetBinding(Canvas.LeftProperty, new System.Windows.Data.Binding("Left")
            {
                Source = this
            });
            this.SetBinding(Canvas.TopProperty, new System.Windows.Data.Binding("Top")
            {
                Source = this
            });
            SensorName.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_DisplayName")
            {
                Source = this
            });

            SensorBorder.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("borderVisibility")
            {
                Source = this,
            });

            NetImage.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("NetImageVisibility")
            {
                Source = this
            });
        }

        public override void UIInit()
        {
            PortInit(1, 1);
        }

        /// <summary>
        /// Must run after the pins are created, because it binds to m_ListOutput[0]. It sizes the
        /// control from application settings, then adds one grid column and one disabled template
        /// button per input, each tagged with its index.
        /// </summary>
        public void PortInit(int inport, int outport)
        {
            Normal.Width = SaftyRelay8901.Properties.Settings.Default.m_SensorWidth;
            Normal.Height = SaftyRelay8901.Properties.Settings.Default.m_SensorHeight;
            width = Normal.Width;
            height = Normal.Height;

            for (int i = 0; i < inport; i++)
            {
                InputControl.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
            }
            for (int i = 0; i < inport; i++)
            {
                Button btn = new Button();
                btn.Tag = i;
                ControlTemplate template = this.FindResource("SensorTransButton") as ControlTemplate;
                btn.Template = template;
                InputControl.Children.Add(btn);
                InputControl.IsEnabled = false;
                Grid.SetColumn(btn, i);
                btn.Margin = new Thickness(10, 0, 0, 0);
            }

            StateImage.SetBinding(System.Windows.Controls.Image.SourceProperty, new System.Windows.Data.Binding("WiringDrawing")
            {
                Source = this,
            });

            // Image keys are the runtime class name plus _On or _Off, so each subclass needs both
            // drawings, e.g. CMod_SafetyMat_Off.
            WiringDrawing = GetImage(GetType().Name + "_Off");

            NetImage.SetBinding(Image.SourceProperty, new System.Windows.Data.Binding("NetImageSource")
            {
                Source = m_ListOutput[0]
            });

            // The output net starts with the gray right-pointing image; the binding above lets
            // later changes to NetImageSource show up.
            m_ListOutput[0].NetImageSource = GetImage("NetGrayRight");
            NetImage.SetBinding(EffectProperty, new System.Windows.Data.Binding("outPortShadow")
            {
                Source = m_ListOutput[0]
            });

            if (m_ListOutput != null)
            {
                OutValueText.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("ValueText")
                {
                    Source = m_ListOutput[0].m_Value,
                });

                OutValueText.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("ValueTextVisibility")
                {
                    Source = this,
                });
            }
        }
        /// <summary>
        /// Value the next simulated click sends; it starts true, so the first click switches the
        /// input on.
        /// </summary>
        private bool btnstate = true;
        /// <summary>
        /// The image's Tag holds the index of the output whose net is marked.
        /// </summary>
        private void OutPanel_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img != null)
            {
                m_ListOutput[Convert.ToInt32(img.Tag)].IsNetSelected = true;
            }
        }

        private void OutPanel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Image img = sender as Image;
            if (img != null)
            {
                m_ListOutput[Convert.ToInt32(img.Tag)].IsNetSelected = false;
            }
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Entering highlights the net and shows the pen cursor; leaving clears the highlight and
        /// restores the arrow.
        /// </summary>
        private void OutPanel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Image img = sender as Image;
            if (img != null)
            {
                m_ListOutput[Convert.ToInt32(img.Tag)].IsNetSelected = true;
                this.Cursor = System.Windows.Input.Cursors.Pen;
            }
        }

        /// <summary>
        /// Ignored outside simulation. Each click pushes the current btnstate as a boolean CValue
        /// through SetInputPortParam and then flips it, so clicks alternate true, false, true.
        /// </summary>
        private void InputControl_Click(object sender, RoutedEventArgs e)
        {
            if (eStatus == EnumStatus.eSta_Simulate)
            {
                String str = this.GetType().Name;
                if (btnstate)
                {
                    str = str + "_On";
                }
                else
                {
                    str = str + "_Off";
                }
                WiringDrawing = GetImage(str);
                CValue val = new CValue();
                val.type = CValue.eValueType.eBoolean;
                val.objValue = btnstate;
                SetInputPortParam(val);
                btnstate = !btnstate;
            }
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsSelected = true;
        }


        /// <summary>
        /// Clears the module selection when the net image is pressed.
        /// </summary>
        private void NetImage_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsSelected = false;
        }

    }
}

/*
 * Provides the shared WPF control behind the float sensor modules. A slider and a text box feed a
 * 32-bit float value into the module's single input pin, while the first output pin's value is
 * shown as text and its net image drives wiring selection. The constructor wires the layout and
 * label bindings, UIInit runs PortInit to apply the subclass's slider limits and bind the output
 * visuals, and the status setter enables the slider only in simulate state. Typed values are
 * checked and rounded to one decimal before they reach the slider.
 */
namespace SaftyRelay8903.Database
{
    using LocalTool.Tools;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class CModuleSensorFloat : CModuleBase_Sensor
    {
        private DrawingImage _drawing = null;
        /// <summary>
        /// Slider lower bound, read only in PortInit, like the maximum and tick fields below.
        /// </summary>
        public double sliderMinValue;

        public override void UIInit()
        {
            this.PortInit(1, 1);
        }

        public override EnumStatus eStatus
        {
            get
            {
                return base._eStatus;
            }
            set
            {
                base._eStatus = value;
                // Edit disables the slider and text box and rechecks connections, and simulate
                // enables both. Any other status leaves them as they are, and the change
                // notification is raised in every case.
                switch (base._eStatus)
                {
                    case EnumStatus.eSta_Edit:
                        this.slider.IsEnabled = false;
                        this.sliderValueTextbox.IsEnabled = false;
                        base.CheckIfConnected();
                        break;

                    case EnumStatus.eSta_Simulate:
                        {
                            this.slider.IsEnabled = true;
                            this.sliderValueTextbox.IsEnabled = true;
                            break;
                        }
                }
                base.OnPropertyChanged("eStatus");
            }
        }

        public DrawingImage WiringDrawing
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
        /// <summary>
        /// Defaults used when a subclass sets no limits of its own, as the encoder module does.
        /// </summary>
        public double sliderMaxvalue = 400000.0;
        public double sliderTickFrequency = 100.0;
        public CModuleSensorFloat()
        {
            // Must come first, because the named elements used below are created by the component
            // markup.
            this.InitializeComponent();
            // Position on the parent canvas follows this object's own Left and Top properties, so
            // moving the module means setting those.
            this.SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = this });
            this.SetBinding(Canvas.TopProperty, new Binding("Top") { Source = this });
            this.SensorBorder.SetBinding(Border.BorderThicknessProperty, new Binding("m_BorderThickness") { Source = this });
            this.SensorBorder.SetBinding(Border.VisibilityProperty, new Binding("NetImageVisibility") { Source = this });
            this.NetImage.SetBinding(Image.VisibilityProperty, new Binding("NetImageVisibility") { Source = this });
            // These labels bind to the m_cPortInformation object present at this moment. Later
            // name changes must therefore go through its setters, for example SetInformation,
            // rather than replace the object.
            this.Explain.SetBinding(Label.ContentProperty, new Binding("m_PortName") { Source = this.m_cPortInformation });
            this.Feet1.SetBinding(Label.ContentProperty, new Binding("m_PinName_1") { Source = this.m_cPortInformation });
            this.Feet2.SetBinding(Label.ContentProperty, new Binding("m_PinName_2") { Source = this.m_cPortInformation });
            this.Feet3.SetBinding(Label.ContentProperty, new Binding("m_PinName_3") { Source = this.m_cPortInformation });
            this.Feet4.SetBinding(Label.ContentProperty, new Binding("m_PinName_4") { Source = this.m_cPortInformation });
            this.width = base.ActualWidth;
            this.height = base.ActualHeight;
            // The later assignments win, so width and height end up as the declared Width and
            // Height.
            this.width = base.Width;
            this.height = base.Height;
            // This preview event tunnels down before the net image's button-down handler. A click
            // on the net image therefore first selects the module, and NetImage_MouseDown then
            // clears that selection.
            base.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.Grid_PreviewMouseLeftButtonDown);
           
        }

        /// <summary>
        /// Needs m_ListOutput to hold at least one pin, since element 0 is read directly. The
        /// slider and text box start disabled until the status becomes simulate.
        /// </summary>
        public void PortInit(int inport, int outport)
        {
            this.NetImage.MouseEnter += new MouseEventHandler(this.OutPanel_MouseEnter);
            this.NetImage.MouseLeave += new MouseEventHandler(this.OutPanel_MouseLeave);
            this.NetImage.MouseLeftButtonUp += new MouseButtonEventHandler(this.OutPanel_MouseLeftButtonUp);
            this.NetImage.MouseLeftButtonDown += new MouseButtonEventHandler(NetImage_MouseDown);
            this.slider.Maximum = sliderMaxvalue;
            this.slider.Minimum = this.sliderMinValue;
            this.slider.TickFrequency = this.sliderTickFrequency;
            this.slider.IsEnabled = false;
            this.sliderValueTextbox.IsEnabled = false;
            this.StateImage.SetBinding(Image.SourceProperty, new Binding("WiringDrawing") { Source = this });
            // The state image is named after the runtime class plus _Off; for the encoder module
            // this is CMod_Encoder_Off.
            this.WiringDrawing = GetImage(this.GetType().Name + "_Off");
            // The net picture and its shadow follow the first output pin, whose picture starts
            // gray.
            this.NetImage.SetBinding(Image.SourceProperty, new Binding("NetImageSource") { Source = base.m_ListOutput[0] });
            base.m_ListOutput[0].NetImageSource = GetImage("NetGrayRight");
            this.NetImage.SetBinding(UIElement.EffectProperty, new Binding("outPortShadow") { Source = base.m_ListOutput[0] });
            if (base.m_ListOutput != null)
            {
                this.OutValueText.SetBinding(TextBlock.TextProperty, new Binding("ValueText") { Source = base.m_ListOutput[0].m_Value });
                this.OutValueText.SetBinding(UIElement.VisibilityProperty, new Binding("ValueTextVisibility") { Source = this });
            }
            this.sliderValueTextbox.SetBinding(UIElement.VisibilityProperty, new Binding("ValueTextVisibility") { Source = this });
        }

        /// <summary>
        /// The net handlers turn the image's Tag into an output index. A null Tag converts to 0, so
        /// an untagged net image maps to the first output.
        /// </summary>
        private void OutPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            if (image != null)
            {
                base.m_ListOutput[Convert.ToInt32(image.Tag)].IsNetSelected = true;
            }
        }

        /// <summary>
        /// Clears the net highlight and restores the arrow cursor even when the sender is not an
        /// image.
        /// </summary>
        private void OutPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            Image image = sender as Image;
            if (image != null)
            {
                base.m_ListOutput[Convert.ToInt32(image.Tag)].IsNetSelected = false;
            }
            base.Cursor = Cursors.Arrow;
        }

        private void OutPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            Image image = sender as Image;
            if (image != null)
            {
                base.m_ListOutput[Convert.ToInt32(image.Tag)].IsNetSelected = true;
                base.Cursor = Cursors.Pen;
            }
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }

        private void NetImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = false;
        }

        /// <summary>
        /// Writes the slider value into input pin 0 directly, then again through SetInputPortParam
        /// as a float value, and finally mirrors it in the text box. Any exception is swallowed, so
        /// the steps after a failing one are skipped.
        /// </summary>
        private void Slider_DataContextChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                Slider o = sender as Slider;
                CModuleBase.CValue value = new CModuleBase.CValue();
                base.m_ListInput[0].m_Value.objValue = o.Value;
                CModuleBase.CValue.eValueType eFloat32_t = CModuleBase.CValue.eValueType.eFloat32_t;
                value.type = eFloat32_t;
                value.objValue = o.Value;
                base.SetInputPortParam(value);
                this.sliderValueTextbox.Text = o.Value.ToString();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Only the Enter key commits typed text here; losing focus commits it as well.
        /// </summary>
        private void SliderValueTextbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.SliderValusHandle();
            }
        }

        /// <summary>
        /// Returns true and sets strTrim only for plain non-negative decimals within range. The
        /// patterns accept 12, 12. and 12.5 but reject -1, .5 and 1e3, and encoder values may reach
        /// 4000000 while all others stop at 1000000. Under a dot-decimal culture, 12.34 becomes
        /// 12.3 and 7 becomes 7.0.
        /// </summary>
        private bool CheckValue(string setvalue, ref string strTrim)
        {
            try
            {
                if (!System.Text.RegularExpressions.Regex.IsMatch(setvalue, @"^([0-9]{1,}[.][0-9]*)$") && !System.Text.RegularExpressions.Regex.IsMatch(setvalue, @"^[0-9]{1,}$"))
                {
                    return false;
                }
                float f = Convert.ToSingle(setvalue);
                if (this is CMod_Encoder)
                {
                    if ((f < 0f) || (f > 4000000f))
                    {
                        return false;
                    }
                }
                else if ((f < 0f) || (f > 1000000f))
                {
                    return false;
                }
                strTrim = string.Format("{0:f1}", f);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private void SliderValueTextbox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.SliderValusHandle();
        }

        /// <summary>
        /// A valid entry is written only to the slider. An invalid one shows a range message chosen
        /// by module type and puts back the slider value read before the check.
        /// </summary>
        private void SliderValusHandle()
        {
            // Captured first so that a rejected entry can be replaced by the value the slider held
            // before.
            double a = this.slider.Value;
            string strTrim = "";
            if (this.CheckValue(this.sliderValueTextbox.Text, ref strTrim))
            {
                this.slider.Value = Convert.ToDouble(strTrim);
            }
            else
            {
                if (this is CMod_Encoder)
                {
                    MessageBox.Show((Application.Current.TryFindResource("FBsEncoderFrequencyRangeIllegal") as string));
                }
                else
                {
                    MessageBox.Show((Application.Current.TryFindResource("FBsProximityFrequencyRangeIllegal") as string));
                }
                this.sliderValueTextbox.Text = a.ToString();
            }
        }

    }
}

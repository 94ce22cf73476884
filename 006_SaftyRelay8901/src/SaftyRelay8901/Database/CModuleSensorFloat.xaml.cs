/*
 * Provides the shared view and behaviour of a sensor block with one float input and one float
 * output. UIInit calls PortInit, which sizes the block from settings, sets the slider range, and
 * binds the state image, net image and value text. The eStatus setter disables the slider and
 * textbox in edit mode and enables them in simulate mode. Typed values pass through
 * SliderValusHandle and CheckValue before they reach the slider. The slider's change handler then
 * pushes the value into the first input pin and writes it back into the textbox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace SaftyRelay8901.Database
{
    /// <summary>
    /// CModuleSensorFloat.xaml 的交互逻辑
    /// </summary>
    public partial class CModuleSensorFloat : CModuleBase_Sensor
    {
        private  System.Windows.Media.DrawingImage _drawing;

        public override void UIInit()
        {
            PortInit(1, 1);
        }
        /// <summary>
        /// Statuses other than edit and simulate keep the current enabled state, but the change
        /// notification is raised for every assignment.
        /// </summary>
        public override CModuleBase.EnumStatus eStatus
        {
            get { return _eStatus; }
            set {
                _eStatus = value;
                switch (_eStatus)
                {
                    case EnumStatus.eSta_Edit:
                        slider.IsEnabled = false;
                        sliderValueTextbox.IsEnabled = false;
                        CheckIfConnected();
                        break;
                    case EnumStatus.eSta_Simulate:
                        slider.IsEnabled = true;
                        sliderValueTextbox.IsEnabled = true;
                        break;
                }
                OnPropertyChanged("eStatus");
            }
        }

        /// <summary>
        /// Raising the change notification lets the StateImage binding made in PortInit show a
        /// newly assigned drawing.
        /// </summary>
        public System.Windows.Media.DrawingImage WiringDrawing
        {
            get { return _drawing; }
            set { _drawing = value; this.OnPropertyChanged("WiringDrawing"); }
        }

        public double sliderMaxvalue = 400000.1;

        /// <summary>
        /// Binding the Canvas attached Left and Top properties to this block's own Left and Top
        /// makes the on-canvas position follow those properties.
        /// </summary>
        public CModuleSensorFloat()
            : base()
        {
            InitializeComponent();

            this.SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = this });
            this.SetBinding(Canvas.TopProperty, new Binding("Top") { Source = this });
            this.SensorName.SetBinding(TextBlock.TextProperty, new Binding("m_DisplayName") { Source = this });
            this.SensorBorder.SetBinding(UIElement.VisibilityProperty, new Binding("borderVisibility") { Source = this });
            this.NetImage.SetBinding(UIElement.VisibilityProperty, new Binding("NetImageVisibility") { Source = this });
        }

        /// <summary>
        /// Needs m_ListOutput to hold a pin at index 0, which is indexed before the null check
        /// below. The slider and textbox start disabled, matching edit mode.
        /// </summary>
        public void PortInit(int inport,int outport)
        {
            this.Normal.Width = (double)SaftyRelay8901.Properties.Settings.Default.m_SensorWidth;
            this.Normal.Height = (double)SaftyRelay8901.Properties.Settings.Default.m_SensorHeight;

            this.width = Normal.Width;
            this.height = Normal.Height;

            this.slider.Maximum = sliderMaxvalue;

            this.slider.IsEnabled = false;
            this.sliderValueTextbox.IsEnabled = false;

            this.StateImage.SetBinding(Image.SourceProperty, new Binding("WiringDrawing") { Source = this });
            // The image key comes from the runtime type, so an encoder block loads
            // "CMod_Encoder_Off".
            this.WiringDrawing = CModuleBase.GetImage(this.GetType().Name + "_Off");

            // The net image's source and drop-shadow effect come from the first output pin, so
            // changing that pin's NetImageSource or outPortShadow updates this image.
            this.NetImage.SetBinding(Image.SourceProperty, new Binding("NetImageSource") { Source = m_ListOutput[0] });
            m_ListOutput[0].NetImageSource = CModuleBase.GetImage("NetGrayRight");

            this.NetImage.SetBinding(UIElement.EffectProperty, new Binding("outPortShadow") { Source = m_ListOutput[0] });

            if (m_ListOutput != null)
            {
                this.OutValueText.SetBinding(TextBlock.TextProperty, new Binding("ValueText") { Source = m_ListOutput[0].m_Value });
                this.OutValueText.SetBinding(UIElement.VisibilityProperty, new Binding("ValueTextVisibility") { Source = this });
            }
        }


        #region 绘制连接线----------------------------------------------------------

        /// <summary>
        /// Each output image's Tag is converted to an index into m_ListOutput. A release or hover
        /// marks that pin's net as selected and leaving clears it, with the cursor switching
        /// between pen and arrow.
        /// </summary>
        private void OutPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image item = sender as Image;
            if (item != null)
            {
                this.m_ListOutput[Convert.ToInt32(item.Tag)].IsNetSelected = true;
            }

        }


        private void OutPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            Image item = sender as Image;
            if (item != null)
            {
                this.m_ListOutput[Convert.ToInt32(item.Tag)].IsNetSelected = false;
            }
            Cursor = Cursors.Arrow;
        }

        private void OutPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            Image item = sender as Image;
            if (item != null)
            {
                this.m_ListOutput[Convert.ToInt32(item.Tag)].IsNetSelected = true;
                Cursor = Cursors.Pen;
            }
        }


        #endregion

        #region 模块选中事件1------------------------------------------------
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsSelected = true;

        }

        /// <summary>
        /// Clears the module selection that Grid_PreviewMouseLeftButtonDown sets when a press lands
        /// on the net image.
        /// </summary>
        private void NetImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.IsSelected = false;
        }
        #endregion

        /// <summary>
        /// Handles a change of slider value. The first input pin's stored value is updated before
        /// SetInputPortParam receives a new 32-bit float value, and the textbox then shows the new
        /// value. An exception stops the remaining steps without any notice.
        /// </summary>
        private void Slider_DataContextChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                Slider slider = sender as Slider;
                m_ListInput[0].m_Value.objValue = slider.Value;
                CValue value = new CValue();
                value.type = CValue.eValueType.eFloat32_t;
                value.objValue = slider.Value;
                SetInputPortParam(value);
                // Because this handler rewrites the textbox, a typed value of "12.34" that becomes
                // 12.3 on the slider shows as "12.3".
                this.sliderValueTextbox.Text = slider.Value.ToString();
            }
            catch (Exception)
            {

            }


        }



        /// <summary>
        /// Enter and losing focus both go through SliderValusHandle, so a typed value is validated
        /// either way.
        /// </summary>
        private void SliderValueTextbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SliderValusHandle();
            }
        }

        /// <summary>
        /// Returns true and puts a one-decimal string in strTrim only for an unsigned integer or
        /// decimal inside the block's range. The range is 0 to 4000000 for an encoder and 0 to
        /// 1000000 for any other block. Signs, exponents and empty text fail the patterns, and a
        /// conversion exception also returns false.
        /// </summary>
        private bool CheckValue(string setvalue, ref string strTrim)
        {
            try
            {
                // The first pattern needs at least one digit before the dot and allows none after
                // it, so "12." matches but ".5" does not.
                bool bregexResult = Regex.IsMatch(setvalue, @"^([0-9]{1,}[.][0-9]*)$");//是浮点数
                bool bregexResult1 = Regex.IsMatch(setvalue, @"^[0-9]{1,}$");//是整数

                if (bregexResult || bregexResult1)
                {
                    float setV = Convert.ToSingle(setvalue);

                    if (this is CMod_Encoder)
                    {
                        if ((setV < 0 || setV > 4000000))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if ((setV < 0 || setV > 1000000))
                        {
                            return false;
                        }
                    }


                    // The f1 format rounds to one decimal place, so "7" becomes "7.0" and "12.34"
                    // becomes "12.3".
                    strTrim = string.Format("{0:f1}", setV);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }


        private void SliderValueTextbox_LostFocus(object sender, RoutedEventArgs e)
        {
            SliderValusHandle();
        }

        /// <summary>
        /// The slider value is captured before validation so a rejected entry can be undone.
        /// </summary>
        private void SliderValusHandle()
        {
            double oldValue = this.slider.Value;
            string strTrim = "";

            if (CheckValue(this.sliderValueTextbox.Text, ref strTrim))
            {
                // When the value differs from the current one, setting Value raises the slider's
                // value-changed event. WPF also coerces the value into the slider's
                // Minimum–Maximum range.
                this.slider.Value = Convert.ToDouble(strTrim);

            }
            else
            {
                if (this is CMod_Encoder)
                {
                    MessageBox.Show(Application.Current.TryFindResource("FBsEncoderFrequencyRangeIllegal") as string);
                }
                else
                {
                    MessageBox.Show(Application.Current.TryFindResource("FBsProximityFrequencyRangeIllegal") as string);
                }
                // A rejected entry shows a range message chosen by module type, then restores the
                // previous slider value in the textbox.
                this.sliderValueTextbox.Text = oldValue.ToString();
                
            }
        }

    }
}

/*
 * A WPF control that shows the live state of one relay product. The constructor connects named
 * elements to properties on two data objects. The status object supplies fault texts,
 * temperatures, voltages and LED brushes, and the operate object supplies per-channel input and
 * output status, value and brush. Because the elements are bound rather than set directly, what is
 * shown follows whatever those properties report later. BlinkAnime then binds the power, error and
 * ten channel LEDs. It also starts one repeating opacity animation on each channel's overlay
 * shape. The model name is the only value copied once instead of bound.
 */
using SaftyRelay8903.Product;
using System;
using System.Threading;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using SaftyRelay8903.Complier;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace SaftyRelay8903.CommUart.Monitor
{
    /// <summary>
    /// MonitorCtl_8903.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorCtl_8903 : UserControl
    {

        //用於放在動畫裡面顯示。
        private readonly DoubleAnimationUsingKeyFrames doubleAnimation = new DoubleAnimationUsingKeyFrames
        {
            KeyFrames = new DoubleKeyFrameCollection
            {
                new DiscreteDoubleKeyFrame { Value = 0.0, KeyTime = KeyTime.FromPercent(0.50) },
                new DiscreteDoubleKeyFrame { Value = 0.0, KeyTime = KeyTime.FromPercent(1.0) }
            },
            AutoReverse = true,
            RepeatBehavior = RepeatBehavior.Forever,
            Duration = new Duration(TimeSpan.FromSeconds(.5))
        };

        /// <summary>
        /// Used only to read the model name for the header label. It is assigned near the end of
        /// the constructor, after every binding is in place.
        /// </summary>
        private CProductBase m_cProduct;
        /// <summary>
        /// Kept references to the two data sources. The bindings hold their own Source references,
        /// taken from the constructor parameters.
        /// </summary>
        private CCommData_MonitorStatus_8903 m_cData_Status;
        private CCommData_MonitorOperate_8903 m_cData_Operate;

        /// <summary>
        /// Preconditions, all checked only by failing: cInValues needs at least 10 entries,
        /// cOutValues and ListLed need at least 4 and 10, and cProduct must not be null. Any of
        /// these failing throws during construction and leaves the control half-bound. Binding
        /// paths are plain strings resolved at run time, so a misspelled path raises no exception
        /// and simply leaves its element empty or unfilled.
        /// </summary>
        public MonitorCtl_8903(CProductBase cProduct, CCommData_MonitorOperate_8903 cData_Operate, CCommData_MonitorStatus_8903 cData_Status)
        {
            // Creates the named XAML elements. Every SetBinding below needs it to run first, or
            // the element fields are still null.
            InitializeComponent();

            this.m_cData_Status = cData_Status;
            this.m_cData_Operate = cData_Operate;

            // Fault texts for the two MCUs come straight from the status object as strings, with
            // no formatting applied.
            strFaultMCU1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strFaultMCU1") { Source = cData_Status });
            strFaultMCU2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strFaultMCU2") { Source = cData_Status });

            // F2 rounds to two decimals before the unit is appended, so T1 = 36.456 is shown as
            // "36.46℃".
            s_CPU1temper.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("T1") { Source = cData_Status, StringFormat = "{0:F2}℃" });
            s_CPU2temper.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("T2") { Source = cData_Status, StringFormat = "{0:F2}℃" });

            // Same two-decimal format for the supply voltages, so V_PWR_Coil = 24 is shown as
            // "24.00V".
            s_Coilvoltage.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("V_PWR_Coil") { Source = cData_Status, StringFormat = "{0:F2}V" });
            s_Sourcevoltage.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("V_PWR_In") { Source = cData_Status, StringFormat = "{0:F2}V" });

            //in
            staFault_In_CH1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cInValues[0] });
            // Element numbers are one-based and array indexes zero-based, so CH2 reads
            // cInValues[1]. Each input entry feeds three elements: this status text, a fill brush
            // and a value text.
            staFault_In_CH2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cInValues[1] });
            staFault_In_CH3.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cInValues[2] });
            staFault_In_CH4.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cInValues[3] });
            staFault_In_CH5.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cInValues[4] });
            staFault_In_CH6.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cInValues[5] });
            staFault_In_CH7.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cInValues[6] });
            staFault_In_CH8.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cInValues[7] });
            staFault_In_CH9.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cInValues[8] });
            staFault_In_CH10.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cInValues[9] });
            //IN Led display
            pic_In_CH1.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cInValues[0] });
            // The bound property is used directly as the shape's Fill, so the input entry must
            // expose a value usable as a brush.
            pic_In_CH2.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cInValues[1] });
            pic_In_CH3.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cInValues[2] });
            pic_In_CH4.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cInValues[3] });
            pic_In_CH5.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cInValues[4] });
            pic_In_CH6.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cInValues[5] });
            pic_In_CH7.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cInValues[6] });
            pic_In_CH8.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cInValues[7] });
            pic_In_CH9.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cInValues[8] });
            pic_In_CH10.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cInValues[9] });

            //IN manager
            strValue_In_CH1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cInValues[0] });
            // The value text for each input channel is bound to the same entry as its status text
            // and brush, so all three stay in step for one channel.
            strValue_In_CH2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cInValues[1] });
            strValue_In_CH3.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cInValues[2] });
            strValue_In_CH4.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cInValues[3] });
            strValue_In_CH5.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cInValues[4] });
            strValue_In_CH6.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cInValues[5] });
            strValue_In_CH7.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cInValues[6] });
            strValue_In_CH8.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cInValues[7] });
            strValue_In_CH9.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cInValues[8] });
            strValue_In_CH10.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cInValues[9] });

            //OUT
            staFault_Out1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cOutValues[0] });
            // Outputs are bound status-then-value per channel, for four channels at cOutValues[0]
            // to [3].
            strValue_Out1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cOutValues[0] });
            staFault_Out2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cOutValues[1] });
            strValue_Out2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cOutValues[1] });
            staFault_Out3.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cOutValues[2] });
            strValue_Out3.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cOutValues[2] });
            staFault_Out4.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus") { Source = cData_Operate.cOutValues[3] });
            strValue_Out4.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue") { Source = cData_Operate.cOutValues[3] });
            //OUT Led display
            pic_Out1.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cOutValues[0] });
            // Each output entry drives two shapes: the pic_Out shape here from m_PicBackground,
            // and the Led_OUT shape below from m_LEDBackground.
            pic_Out2.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cOutValues[1] });
            pic_Out3.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cOutValues[2] });
            pic_Out4.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground") { Source = cData_Operate.cOutValues[3] });

            // The output LEDs use a different brush property from the pic_Out shapes, so the two
            // can show different colours for the same channel.
            Led_OUT1.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[0] });
            Led_OUT2.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[1] });
            Led_OUT3.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[2] });
            Led_OUT4.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[3] });


            //閃爍 動畫效果
            BlinkAnime(cData_Status);

            // The product is read after all bindings are created, so a null product fails only at
            // this point.
            m_cProduct = cProduct;
            // A plain assignment, not a binding: a later change to m_strModelName is not reflected
            // in the label.
            m_ProductName.Content = m_cProduct.m_strModelName;
        }
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Binds the power LED, the two error LEDs and ten channel LEDs to the status object. Each
        /// channel has a base shape whose Fill follows m_Background and an overlay shape whose
        /// Visibility follows m_ONVisibility. The overlay's opacity is driven by the shared
        /// animation field. It is called once, from the constructor.
        /// </summary>
        private void BlinkAnime(CCommData_MonitorStatus_8903 cData_Status)
        {
            #region Led
            //電源
            Led_PWR.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PWRBackground") { Source = cData_Status });

            //Err
            Led_ERR1.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_ERR1Background") { Source = cData_Status });
            // The two error LEDs read separate brush properties, so each can be lit independently.
            Led_ERR2.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_ERR2Background") { Source = cData_Status });

            //Ok1
            Led_CH1.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_Background") { Source = cData_Status.ListLed[0] });
            // Visibility decides whether the overlay can be seen at all. The opacity animation
            // runs regardless, so blinking appears only while m_ONVisibility reports a visible
            // value.
            Led_CH1_Shem.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility") { Source = cData_Status.ListLed[0] });
            // Both discrete key frames hold 0.0. The opacity keeps its base value until 50% of the
            // 0.5 s duration, then drops to 0. With AutoReverse the full cycle is 1 s: base for 0
            // to 0.25 s, 0 for 0.25 to 0.75 s, and base for 0.75 to 1 s. This repeats forever, and
            // the animated value overrides any local Opacity.
            Led_CH1_Shem.BeginAnimation(OpacityProperty, doubleAnimation);

            //Ok2
            Led_CH2.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_Background") { Source = cData_Status.ListLed[1] });
            Led_CH2_Shem.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility") { Source = cData_Status.ListLed[1] });
            // The same timeline instance is applied to every overlay; each BeginAnimation call
            // starts a separate clock for its own element.
            Led_CH2_Shem.BeginAnimation(OpacityProperty, doubleAnimation);

            //Ok3
            Led_CH3.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_Background") { Source = cData_Status.ListLed[2] });
            Led_CH3_Shem.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility") { Source = cData_Status.ListLed[2] });
            Led_CH3_Shem.BeginAnimation(OpacityProperty, doubleAnimation);

            //Ok4
            Led_CH4.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_Background") { Source = cData_Status.ListLed[3] });
            Led_CH4_Shem.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility") { Source = cData_Status.ListLed[3] });
            // Channel 4 follows the same three-step pattern: base brush, overlay visibility, then
            // the blink animation.
            Led_CH4_Shem.BeginAnimation(OpacityProperty, doubleAnimation);

            //Ok5
            Led_CH5.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_Background") { Source = cData_Status.ListLed[4] });
            Led_CH5_Shem.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility") { Source = cData_Status.ListLed[4] });
            Led_CH5_Shem.BeginAnimation(OpacityProperty, doubleAnimation);

            //Ok6
            Led_CH6.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_Background") { Source = cData_Status.ListLed[5] });
            Led_CH6_Shem.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility") { Source = cData_Status.ListLed[5] });
            // As with the other channels, the overlay keeps blinking while hidden.
            Led_CH6_Shem.BeginAnimation(OpacityProperty, doubleAnimation);

            //Ok7
            Led_CH7.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_Background") { Source = cData_Status.ListLed[6] });
            Led_CH7_Shem.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility") { Source = cData_Status.ListLed[6] });
            Led_CH7_Shem.BeginAnimation(OpacityProperty, doubleAnimation);

            //Ok8
            Led_CH8.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_Background") { Source = cData_Status.ListLed[7] });
            Led_CH8_Shem.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility") { Source = cData_Status.ListLed[7] });
            Led_CH8_Shem.BeginAnimation(OpacityProperty, doubleAnimation);

            //Ok9
            Led_CH9.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_Background") { Source = cData_Status.ListLed[8] });
            Led_CH9_Shem.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility") { Source = cData_Status.ListLed[8] });
            // The pattern repeats unchanged, so adding a channel means repeating all three steps
            // with the next ListLed index.
            Led_CH9_Shem.BeginAnimation(OpacityProperty, doubleAnimation);

            //Ok10
            Led_CH10.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_Background") { Source = cData_Status.ListLed[9] });
            // ListLed[9] is the highest index read, so ListLed needs at least ten entries or this
            // line throws.
            Led_CH10_Shem.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility") { Source = cData_Status.ListLed[9] });
            // The last overlay starts blinking. After this the control needs no further calls,
            // since all later changes arrive through the bindings.
            Led_CH10_Shem.BeginAnimation(OpacityProperty, doubleAnimation);

            #endregion
        }
    }
}

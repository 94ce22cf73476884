/*
 * Builds a monitor panel for one relay product by wiring named XAML elements to two data objects
 * in its constructor. Fault texts, the two temperatures, coil and input voltages, and the power
 * and error LEDs come from the status object. Per-channel status text, value text and indicator
 * brushes come from the input and output channel entries of the operate object. Every binding
 * names its Source directly, so the control's DataContext plays no part. After wiring, the
 * constructor starts a repeating opacity blink on the two error-on elements and shows the
 * product's model name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace SaftyRelay8901.CommUart.Monitor
{
    /// <summary>
    /// MonitorCtl_8902_2A4S.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorCtl_8902_2A4S : UserControl
    {
        /// <summary>
        /// 产品类型参数
        /// </summary>
        private Product.CProductBase m_cProduct;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="cData_Operate">操作数据</param>
        /// <param name="cData_Status">状态数据</param>
        public MonitorCtl_8902_2A4S(Product.CProductBase cProduct, Complier.CCommData_MonitorOperate_8901 cData_Operate, Complier.CCommData_MonitorStatus_8901 cData_Status)
        {
            // Must run first: the named elements used below are created here and are null before
            // it.
            InitializeComponent();

            this.strFaultMCU1.SetBinding(TextBlock.TextProperty, new Binding("m_strFaultMCU1") { Source = cData_Status });
            this.strFaultMCU2.SetBinding(TextBlock.TextProperty, new Binding("m_strFaultMCU2") { Source = cData_Status });
            // F2 rounds to two decimals and appends the unit, so a T1 of 36.456 shows as 36.46℃.
            // The decimal separator follows the current culture.
            this.s_CPU1temper.SetBinding(TextBlock.TextProperty, new Binding("T1") { Source = cData_Status, StringFormat = "{0:F2}℃" });
            this.s_CPU2temper.SetBinding(TextBlock.TextProperty, new Binding("T2") { Source = cData_Status, StringFormat = "{0:F2}℃" });
            this.s_Coilvoltage.SetBinding(TextBlock.TextProperty, new Binding("V_PWR_Coil") { Source = cData_Status, StringFormat = "{0:F2}V" });
            this.s_Sourcevoltage.SetBinding(TextBlock.TextProperty, new Binding("V_PWR_In") { Source = cData_Status, StringFormat = "{0:F2}V" });

            // Input channels map one to one, CH1 to cInValues[0] through CH6 to cInValues[5], so
            // cInValues needs at least six entries or the indexing here throws.
            this.staFault_InCH1.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[0] });
            this.staFault_InCH2.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[1] });
            this.staFault_InCH3.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[2] });
            this.staFault_InCH4.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[3] });
            this.staFault_InCH5.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[4] });
            this.staFault_InCH6.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[5] });

            this.strValue_InCH1.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[0] });
            this.strValue_InCH2.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[1] });
            this.strValue_InCH3.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[2] });
            this.strValue_InCH4.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[3] });
            this.strValue_InCH5.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[4] });
            this.strValue_InCH6.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[5] });

            // Out1 and Out2 both read cOutValues[0], and Out3 to Out6 read cOutValues[1] to [4],
            // so five output entries are enough. The same pairing is repeated below for the value
            // text, circle and LED bindings.
            this.staFault_Out1.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[0] });
            this.staFault_Out2.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[0] });
            this.staFault_Out3.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[1] });
            this.staFault_Out4.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[2] });
            this.staFault_Out5.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[3] });
            this.staFault_Out6.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[4] });

            this.strValue_Out1.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[0] });
            this.strValue_Out2.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[0] });
            this.strValue_Out3.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[1] });
            this.strValue_Out4.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[2] });
            this.strValue_Out5.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[3] });
            this.strValue_Out6.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[4] });

            // Circle indicators take their Fill from the brush that each channel entry exposes as
            // m_PicBackground.
            this.pic_InCH1.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[0] });
            this.pic_InCH2.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[1] });
            this.pic_InCH3.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[2] });
            this.pic_InCH4.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[3] });
            this.pic_InCH5.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[4] });
            this.pic_InCH6.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[5] });

            this.pic_Out1.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[0] });
            this.pic_Out2.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[0] });
            this.pic_Out3.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[1] });
            this.pic_Out4.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[2] });
            this.pic_Out5.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[3] });
            this.pic_Out6.SetBinding(Ellipse.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[4] });

            // LED rectangles take their Fill from m_LEDBackground on the same output entries,
            // using the same Out1/Out2 pairing as above.
            this.led_Out1.SetBinding(Rectangle.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[0] });
            this.led_Out2.SetBinding(Rectangle.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[0] });
            this.led_Out3.SetBinding(Rectangle.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[1] });
            this.led_Out4.SetBinding(Rectangle.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[2] });
            this.led_Out5.SetBinding(Rectangle.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[3] });
            this.led_Out6.SetBinding(Rectangle.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[4] });

            // Power and error LED brushes come from the status object rather than from a channel
            // entry.
            this.led_Power.SetBinding(Rectangle.FillProperty, new Binding("m_PWRBackground") { Source = cData_Status });
            this.led_Err1.SetBinding(Rectangle.FillProperty, new Binding("m_ERR1Background") { Source = cData_Status });
            this.led_Err2.SetBinding(Rectangle.FillProperty, new Binding("m_ERR2Background") { Source = cData_Status });

            // Visibility of the error-on overlays is bound separately. The blink started next runs
            // regardless of it, so this binding alone decides whether the blink is seen.
            this.led_Err1_On.SetBinding(Rectangle.VisibilityProperty, new Binding("m_ERR1ONVisibility") { Source = cData_Status });
            this.led_Err2_On.SetBinding(Rectangle.VisibilityProperty, new Binding("m_ERR2ONVisibility") { Source = cData_Status });
            // Starts the blink once per control instance; with RepeatBehavior.Forever it does not
            // stop by itself.
            BlinkAnime();

            // Stored only after all bindings are set, so a null cProduct throws on the next line
            // with the bindings already in place.
            this.m_cProduct = cProduct;
            this.m_ProductName.Content = m_cProduct.m_strModelName;
        }

        /// <summary>
        /// 进入设备界面后加载动画效果
        /// </summary>
        private void BlinkAnime()
        {
            // Both discrete frames hold value 0 at 50% and 100% of a 0.5 s run. Until the first
            // frame the element keeps its own opacity, so forward it is visible for 0 to 0.25 s
            // and hidden for 0.25 to 0.5 s. AutoReverse then plays this backward, giving hidden
            // for 0.5 to 0.75 s and visible for 0.75 to 1 s. That makes a 1 s cycle of half a
            // second visible and half a second hidden.
            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames
            {
                KeyFrames = new DoubleKeyFrameCollection()
                {
                    new DiscreteDoubleKeyFrame
                    {
                        // new double() is 0.0, so both key frames drive opacity to zero.
                        Value = new double(),
                        KeyTime = KeyTime.FromPercent (.5)

                    },
                    new DiscreteDoubleKeyFrame
                    {
                        Value = new double(),
                        KeyTime = KeyTime.FromPercent (1)

                    }
                },
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever,
                Duration = new Duration(TimeSpan.FromSeconds(.5))
            };

            // OpacityProperty is declared on UIElement, so Ellipse.OpacityProperty applies to
            // whatever element type led_Err1_On is. Both elements share one animation object and
            // start in the same call sequence, so they blink in step.
            led_Err1_On.BeginAnimation(Ellipse.OpacityProperty, animation);
            led_Err2_On.BeginAnimation(Ellipse.OpacityProperty, animation);
        }
    }
}

/*
 * Builds a monitoring panel by binding named XAML elements to two data objects passed in at
 * construction. The status object feeds fault text, temperatures, voltages and the power and error
 * LEDs. The operate object's input and output arrays feed each channel's status text, value text
 * and fill colours. All binding is set up once in the constructor, after which it starts an
 * endless blink on the two error overlays and shows the product's model name.
 */
using SaftyRelay8901.Complier;
using SaftyRelay8901.Product;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace SaftyRelay8901.CommUart.Monitor
{
    /// <summary>
    /// MonitorCtl_8901_2A4S.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorCtl_8901_2A4S : UserControl
    {

        /// <summary>
        /// Product reference kept by the constructor, where it supplies the model name written into
        /// the m_ProductName label.
        /// </summary>
        CProductBase m_cProduct;
        /// <summary>
        /// Preconditions: cData_Operate.cInValues needs at least six elements and cOutValues at
        /// least five, or indexing throws during construction. cProduct must be non-null, or the
        /// model-name read at the end throws after all bindings are already in place.
        /// </summary>
        public MonitorCtl_8901_2A4S(CProductBase cProduct, CCommData_MonitorOperate_8901 cData_Operate, CCommData_MonitorStatus_8901 cData_Status)
        {
            // Must run first, because it creates the named elements bound below; before this call
            // they are null.
            InitializeComponent();
            //状态相关
            strFaultMCU1.SetBinding(TextBlock.TextProperty, new Binding("m_strFaultMCU1") { Source = cData_Status });
            strFaultMCU2.SetBinding(TextBlock.TextProperty, new Binding("m_strFaultMCU2") { Source = cData_Status });
            // F2 rounds to two decimals and the unit is appended, so a T1 of 36.456 displays as
            // 36.46℃.
            s_CPU1temper.SetBinding(TextBlock.TextProperty, new Binding("T1") { Source = cData_Status, StringFormat = "{0:F2}℃" });
            s_CPU2temper.SetBinding(TextBlock.TextProperty, new Binding("T2") { Source = cData_Status, StringFormat = "{0:F2}℃" });
            s_Coilvoltage.SetBinding(TextBlock.TextProperty, new Binding("V_PWR_Coil") { Source = cData_Status, StringFormat = "{0:F2}V" });
            s_Sourcevoltage.SetBinding(TextBlock.TextProperty, new Binding("V_PWR_In") { Source = cData_Status, StringFormat = "{0:F2}V" });

            // Element k of cInValues drives input channel k+1; the same element also supplies that
            // channel's value text and fill brush further down.
            staFault_InCH1.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[0] });
            staFault_InCH2.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[1] });
            staFault_InCH3.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[2] });
            staFault_InCH4.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[3] });
            staFault_InCH5.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[4] });
            staFault_InCH6.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cInValues[5] });

            strValue_InCH1.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[0] });
            strValue_InCH2.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[1] });
            strValue_InCH3.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[2] });
            strValue_InCH4.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[3] });
            strValue_InCH5.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[4] });
            strValue_InCH6.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cInValues[5] });

            // Output rows read cOutValues indexes 0 through 4, so nothing past the fifth element
            // is shown.
            staFault_Out1.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[0] });
            staFault_Out2.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[0] });
            staFault_Out3.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[1] });
            staFault_Out4.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[2] });
            staFault_Out5.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[3] });
            staFault_Out6.SetBinding(TextBlock.TextProperty, new Binding("m_strStatus") { Source = cData_Operate.cOutValues[4] });

            strValue_Out1.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[0] });
            strValue_Out2.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[0] });
            strValue_Out3.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[1] });
            strValue_Out4.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[2] });
            strValue_Out5.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[3] });
            strValue_Out6.SetBinding(TextBlock.TextProperty, new Binding("m_strValue") { Source = cData_Operate.cOutValues[4] });

            // Fill is a Shape property, so the pic_ and led_ elements must be Shape types and the
            // bound properties must yield Brush values for the colour to apply.
            pic_InCH1.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[0] });
            pic_InCH2.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[1] });
            pic_InCH3.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[2] });
            pic_InCH4.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[3] });
            pic_InCH5.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[4] });
            pic_InCH6.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cInValues[5] });

            pic_Out1.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[0] });
            pic_Out2.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[0] });
            pic_Out3.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[1] });
            pic_Out4.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[2] });
            pic_Out5.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[3] });
            pic_Out6.SetBinding(Shape.FillProperty, new Binding("m_PicBackground") { Source = cData_Operate.cOutValues[4] });

            led_Out1.SetBinding(Shape.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[0] });
            led_Out2.SetBinding(Shape.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[0] });
            led_Out3.SetBinding(Shape.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[1] });
            led_Out4.SetBinding(Shape.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[2] });
            led_Out5.SetBinding(Shape.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[3] });
            led_Out6.SetBinding(Shape.FillProperty, new Binding("m_LEDBackground") { Source = cData_Operate.cOutValues[4] });


            // The power and two error LED colours come from the status object rather than from any
            // channel.
            led_Power.SetBinding(Shape.FillProperty, new Binding("m_PWRBackground") { Source = cData_Status });
            led_Err1.SetBinding(Shape.FillProperty, new Binding("m_ERR1Background") { Source = cData_Status });
            led_Err2.SetBinding(Shape.FillProperty, new Binding("m_ERR2Background") { Source = cData_Status });

            // Visibility decides whether each error overlay appears at all. The opacity animation
            // started below runs regardless, so a visible overlay blinks and a hidden one draws
            // nothing.
            led_Err1_On.SetBinding(Rectangle.VisibilityProperty, new Binding("m_ERR1ONVisibility") { Source = cData_Status });
            led_Err2_On.SetBinding(Rectangle.VisibilityProperty, new Binding("m_ERR2ONVisibility") { Source = cData_Status });

            // Started after the overlay bindings are in place; its position relative to the
            // product assignment does not affect the result.
            BlinkAnime();
            m_cProduct = cProduct;
            m_ProductName.Content = m_cProduct.m_strModelName;
        }

        /// <summary>
        /// Blinks by animating Opacity. With a 0.5 s duration and AutoReverse, one cycle lasts 1 s:
        /// the element's own opacity shows for 0.25 s, 0 holds for 0.5 s (last quarter forward,
        /// first quarter reversed), then its own opacity returns for 0.25 s. The cycle repeats
        /// forever.
        /// </summary>
        void BlinkAnime()
        {
            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                {
                    new DiscreteDoubleKeyFrame()
                    {
                        // Discrete frames jump rather than fade. Before the first key time at 50%,
                        // the element's base Opacity shows; from then to the end the value is 0.
                        Value = 0,
                        KeyTime = KeyTime.FromPercent(0.5),
                    },
                    new DiscreteDoubleKeyFrame()
                    {
                        Value = 0,
                        KeyTime = KeyTime.FromPercent(1),
                    },
                },
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever,
                Duration = new Duration(TimeSpan.FromSeconds(0.5)),
            };

            // One animation instance is started on both overlays at the same moment, so they blink
            // in step. BeginAnimation also replaces any Opacity animation already running on each
            // element.
            led_Err1_On.BeginAnimation(OpacityProperty, animation);
            led_Err2_On.BeginAnimation(OpacityProperty, animation);
        }

    }
}

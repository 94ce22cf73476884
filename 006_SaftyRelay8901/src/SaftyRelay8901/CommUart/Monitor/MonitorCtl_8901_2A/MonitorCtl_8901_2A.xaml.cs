/*
 * Displays live monitor values for one product model. The constructor binds text blocks, ellipses
 * and LED rectangles by property name to a status object and an operate object. Each binding names
 * its own Source, so the control needs no DataContext. It also starts an endless blink on the two
 * error-on indicators and shows the product's model name.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using SaftyRelay8901.Complier;
using SaftyRelay8901.Product;

namespace SaftyRelay8901.CommUart.Monitor
{
    /// <summary>
    /// MonitorCtl_8901_2A.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorCtl_8901_2A : UserControl
    {
        /// <summary>
        /// Used only to read the model name for the header label.
        /// </summary>
        CProductBase m_cProduct;
        /// <summary>
        /// cData_Operate must hold at least three entries in cInValues (indexes 0 to 2) and one in
        /// cOutValues (index 0), because those are indexed directly.
        /// </summary>
        public MonitorCtl_8901_2A(CProductBase cProduct, CCommData_MonitorOperate_8901 cData_Operate, CCommData_MonitorStatus_8901 cData_Status)
        {
            InitializeComponent();
            #region 数据绑定
            // Binding paths are plain strings, so renaming a property on the status class breaks
            // the display without a compile error.
            this.strFaultMCU1.SetBinding(TextBlock.TextProperty,
                                       new Binding("m_strFaultMCU1")
                                       {
                                           Source = cData_Status
                                       });
            this.strFaultMCU2.SetBinding(TextBlock.TextProperty,
                                       new Binding("m_strFaultMCU2")
                                       {
                                           Source = cData_Status
                                       });

            // F2 gives two decimals, for example 36.5 is shown as "36.50℃".
            this.s_CPU1temper.SetBinding(TextBlock.TextProperty,
                                       new Binding("T1")
                                       {
                                           Source = cData_Status,
                                           StringFormat = "{0:F2}℃"
                                       });
            this.s_CPU2temper.SetBinding(TextBlock.TextProperty,
                                       new Binding("T2")
                                       {
                                           Source = cData_Status,
                                           StringFormat = "{0:F2}℃"
                                       });

            // Same format with a volt suffix, for example 24 is shown as "24.00V".
            this.s_Coilvoltage.SetBinding(TextBlock.TextProperty,//线圈电压
                                       new Binding("V_PWR_Coil")
                                       {
                                           Source = cData_Status,
                                           StringFormat = "{0:F2}V"
                                       });
            this.s_Sourcevoltage.SetBinding(TextBlock.TextProperty,//工作电压
                                       new Binding("V_PWR_In")
                                       {
                                           Source = cData_Status,
                                           StringFormat = "{0:F2}V"
                                       });


            #region 监视输入
            // 输入1
            this.staFault_InCH1.SetBinding(TextBlock.TextProperty,
                                       new Binding("m_strStatus")
                                       {
                                           Source = cData_Operate.cInValues[0]
                                       });
            // m_PicBackground must be a Brush value because it feeds Ellipse.Fill.
            this.pic_InCH1.SetBinding(Ellipse.FillProperty,
                                       new Binding("m_PicBackground")
                                       {
                                           Source = cData_Operate.cInValues[0]
                                       });
            this.strValue_InCH1.SetBinding(TextBlock.TextProperty,
                            new Binding("m_strValue")
                            {
                                Source = cData_Operate.cInValues[0]
                            });

            // 输入2
            this.staFault_InCH2.SetBinding(TextBlock.TextProperty,
                                       new Binding("m_strStatus")
                                       {
                                           Source = cData_Operate.cInValues[1]
                                       });
            // Input 2 uses the same three bindings as input 1, on cInValues[1].
            this.pic_InCH2.SetBinding(Ellipse.FillProperty,
                                       new Binding("m_PicBackground")
                                       {
                                           Source = cData_Operate.cInValues[1]
                                       });
            this.strValue_InCH2.SetBinding(TextBlock.TextProperty,
                            new Binding("m_strValue")
                            {
                                Source = cData_Operate.cInValues[1]
                            });

            // 输入3
            this.staFault_InCH3.SetBinding(TextBlock.TextProperty,
                                       new Binding("m_strStatus")
                                       {
                                           Source = cData_Operate.cInValues[2]
                                       });
            // Input 3 follows the same pattern, on cInValues[2].
            this.pic_InCH3.SetBinding(Ellipse.FillProperty,
                                       new Binding("m_PicBackground")
                                       {
                                           Source = cData_Operate.cInValues[2]
                                       });
            this.strValue_InCH3.SetBinding(TextBlock.TextProperty,
                            new Binding("m_strValue")
                            {
                                Source = cData_Operate.cInValues[2]
                            });

            // 输出1
            this.staFault_Out1.SetBinding(TextBlock.TextProperty,
                                       new Binding("m_strStatus")
                                       {
                                           Source = cData_Operate.cOutValues[0]
                                       });
            // The single output has a status, a picture fill, two LEDs and a value, all on
            // cOutValues[0].
            this.pic_Out1.SetBinding(Ellipse.FillProperty,
                                       new Binding("m_PicBackground")
                                       {
                                           Source = cData_Operate.cOutValues[0]
                                       });
            this.led_Out1.SetBinding(Shape.FillProperty,
                                       new Binding("m_LEDBackground")
                                       {
                                           Source = cData_Operate.cOutValues[0]
                                       });
            // led_Out2 binds to the same source and property as led_Out1, so the two LEDs always
            // show the same fill.
            this.led_Out2.SetBinding(Shape.FillProperty,
                                       new Binding("m_LEDBackground")
                                       {
                                           Source = cData_Operate.cOutValues[0]
                                       });
            this.strValue_Out1.SetBinding(TextBlock.TextProperty,
                    new Binding("m_strValue")
                    {
                        Source = cData_Operate.cOutValues[0]
                    });
            #endregion
            // The power and error LED fills come from the status object, not from a channel.
            this.led_Power.SetBinding(Rectangle.FillProperty,
                                       new Binding("m_PWRBackground")
                                       {
                                           Source = cData_Status
                                       });
            this.led_Err1.SetBinding(Rectangle.FillProperty,
                                       new Binding("m_ERR1Background")
                                       {
                                           Source = cData_Status
                                       });
            this.led_Err2.SetBinding(Rectangle.FillProperty,
                                       new Binding("m_ERR2Background")
                                       {
                                           Source = cData_Status
                                       });
            // m_ERR1ONVisibility must be a Visibility value. The blink animation only changes
            // opacity, so the indicator shows only while this is Visible.
            this.led_Err1_On.SetBinding(Rectangle.VisibilityProperty,
                                       new Binding("m_ERR1ONVisibility")
                                       {
                                           Source = cData_Status
                                       });
            this.led_Err2_On.SetBinding(Rectangle.VisibilityProperty,
                                       new Binding("m_ERR2ONVisibility")
                                       {
                                           Source = cData_Status
                                       });
            #endregion
            #region 动画效果
            // 故障报警灯闪烁效果
            BlinkAnime();
            #endregion
            m_cProduct = cProduct;
            // Set once and not bound, so a later change to m_strModelName does not update the
            // label.
            m_ProductName.Content = m_cProduct.m_strModelName;
        }
        /// <summary>
        /// Makes the error-on indicators blink on a one-second cycle. At 0.25 s the first discrete
        /// frame drops opacity to 0, and until then the element's own opacity holds. AutoReverse
        /// plays the 0.5 s run backwards, so opacity is 0 from 0.25 to 0.75 s and back from 0.75 s.
        /// With Forever this repeats as about half a second on and half a second off.
        /// </summary>
        private void BlinkAnime()
        {
            DoubleAnimationUsingKeyFrames doubleAnimation = new DoubleAnimationUsingKeyFrames();
            var f1 = new DiscreteDoubleKeyFrame();
            f1.Value = 0;
            f1.KeyTime = KeyTime.FromPercent(0.5);
            var f2 = new DiscreteDoubleKeyFrame();
            f2.Value = 0;
            f2.KeyTime = KeyTime.FromPercent(1.0);
            doubleAnimation.KeyFrames = new DoubleKeyFrameCollection { f1, f2 };
            doubleAnimation.AutoReverse = true;
            doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;
            doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            // The same animation object starts on both rectangles at the same moment, so they
            // blink together.
            led_Err1_On.BeginAnimation(Rectangle.OpacityProperty, doubleAnimation);
            led_Err2_On.BeginAnimation(Rectangle.OpacityProperty, doubleAnimation);
        }
    }
}

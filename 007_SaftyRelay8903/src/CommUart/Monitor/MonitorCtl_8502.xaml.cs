/*
 * Builds a monitor panel by binding named controls from the XAML layout to two data objects passed
 * into the constructor. The status object supplies LED brushes, overlay visibilities, fault texts,
 * temperatures and supply voltages, and the operate object's output and input arrays supply status
 * text, value text and picture brushes. All wiring happens once, in the constructor, after
 * InitializeComponent has created the named elements. Each binding reads its source property by
 * name, so the panel follows later changes only as far as those sources raise property-change
 * notifications. Several LEDs have an overlay rectangle whose visibility is bound and whose
 * opacity runs a shared, endless blink animation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using SaftyRelay8903.Complier;
using SaftyRelay8903.Product;

namespace SaftyRelay8903.CommUart.Monitor
{
    /// <summary>
    /// MonitorCtl_8502.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorCtl_8502 : UserControl
    {
        /// <summary>
        /// Product passed to the constructor; in the code shown it is read once, to fill the model
        /// name label.
        /// </summary>
        CProductBase m_cProduct;
        //闪烁的动画效果
        System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames doubleAnimation = new System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames
        {
            KeyFrames = 
            {
                new System.Windows.Media.Animation.DiscreteDoubleKeyFrame
                { //隐藏
                    // With discrete key frames the opacity holds its base value until the first
                    // key time and then jumps. Over the 0.5 s duration it keeps the base value
                    // from 0 to 0.25 s and is 0 from 0.25 s to 0.5 s. AutoReverse plays that
                    // backwards: 0 until 0.75 s, then the base value until 1.0 s. With
                    // RepeatBehavior.Forever the overlay therefore alternates 0.5 s hidden and 0.5
                    // s shown, without end.
                    Value = 0,  
                    KeyTime = System.Windows.Media.Animation.KeyTime.FromPercent(.5) //开始隐藏的的时间
                },
                new System.Windows.Media.Animation.DiscreteDoubleKeyFrame
                {
                    Value = 0, 
                    KeyTime = System.Windows.Media.Animation.KeyTime.FromPercent(1.0)

                }
            },
            AutoReverse = true,  //循环开关
            RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever,//循环时间参数  
            Duration = new System.Windows.Duration(TimeSpan.FromSeconds(0.5))// 动画效果整个时长
        };

        /// <summary>
        /// The LED indices and operate-array indices come from enum values cast to int. If a list
        /// or array is shorter than an index, construction stops with an out-of-range exception. A
        /// null cData_Status fails first at the OUT1 ListLed access.
        /// </summary>
        public MonitorCtl_8502(CProductBase cProduct, CCommData_MonitorOperate_8501 cData_Operate, CCommData_MonitorStatus_8501 cData_Status)
        {
            // Must run before any binding below, because the named elements such as Led_PWR are
            // only assigned inside InitializeComponent; before it they are null.
            InitializeComponent();

            #region 通用电源指示绑定
            // Power and the two error LEDs bind straight to brush properties on the status object
            // itself, not to an entry of ListLed, and they have no blinking overlay.
            Led_PWR.SetBinding(Rectangle.FillProperty,
                new Binding("m_PWRBackground")
                {
                    Source = cData_Status,          //用于闪烁
                }
            );
            // Second of the three direct status brushes; the path string must match the source
            // property name exactly, since a wrong name only yields a binding error and leaves the
            // fill empty.
            Led_ERR1.SetBinding(Rectangle.FillProperty,
                new Binding("m_ERR1Background")
                {
                    Source = cData_Status,          //用于闪烁
                }
            );
            Led_ERR2.SetBinding(Rectangle.FillProperty,
                new Binding("m_ERR2Background")
                {
                    Source = cData_Status,          //用于闪烁
                }
            );
            #endregion

            #region 输出1
            // Each blinking LED is a pair: the base rectangle takes its fill from the entry's
            // m_Background, and the _Shem overlay on top is shown or hidden by m_ONVisibility from
            // the same ListLed entry.
            Led_OUT1.SetBinding(Rectangle.FillProperty,
                new Binding("m_Background")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.OUT1],          //用于闪烁
                }
            );
            // The overlay blinks all the time, but it is only seen while the bound m_ONVisibility
            // lets it be visible, so the source entry decides whether the LED flashes.
            Led_OUT1_Shem.SetBinding(Rectangle.VisibilityProperty,
                new Binding("m_ONVisibility")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.OUT1],          //用于闪烁
                }
            );
            // The same animation object is given to every overlay. Each BeginAnimation call starts
            // its own clock, and all of them start within this constructor, so the overlays begin
            // their cycles at nearly the same moment.
            Led_OUT1_Shem.BeginAnimation(Rectangle.OpacityProperty, doubleAnimation);
            // The output's status text, value text and picture fill all come from one entry of
            // cOutValues, while the LED above comes from ListLed in the status object.
            staFault_Out1.SetBinding(TextBlock.TextProperty,
                new Binding("m_strStatus")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT1],         //设置与工艺界面的绑定对象
                }
            );
            strValue_Out1.SetBinding(TextBlock.TextProperty,
                new Binding("m_strValue")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT1],         //设置与工艺界面的绑定对象
                }
            );
            // Fill of the picture shape for output 1, taken from the entry's m_PicBackground
            // brush.
            pic_Out1.SetBinding(Shape.FillProperty,
                new Binding("m_PicBackground")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT1],         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            #region 输出2
            // Output 2 repeats the output 1 wiring with the OUT2 indices of both the LED list and
            // the output array.
            Led_OUT2.SetBinding(Rectangle.FillProperty,
                new Binding("m_Background")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.OUT2],          //用于闪烁
                }
            );
            Led_OUT2_Shem.SetBinding(Rectangle.VisibilityProperty,
                new Binding("m_ONVisibility")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.OUT2],          //用于闪烁
                }
            );
            Led_OUT2_Shem.BeginAnimation(Rectangle.OpacityProperty, doubleAnimation);
            staFault_Out2.SetBinding(TextBlock.TextProperty,
                new Binding("m_strStatus")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT2],         //设置与工艺界面的绑定对象
                }
            );
            strValue_Out2.SetBinding(TextBlock.TextProperty,
                new Binding("m_strValue")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT2],         //设置与工艺界面的绑定对象
                }
            );
            pic_Out2.SetBinding(Shape.FillProperty,
                new Binding("m_PicBackground")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT2],         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            #region 输出3
            // Unlike outputs 1 and 2, the LED for output 3 takes its fill from the output entry's
            // m_PicBackground, the same brush as pic_Out3, and has no blinking overlay.
            Led_OUT3.SetBinding(Rectangle.FillProperty,
                new Binding("m_PicBackground")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT3],         //设置与工艺界面的绑定对象
                }
            );
            staFault_Out3.SetBinding(TextBlock.TextProperty,
                new Binding("m_strStatus")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT3],         //设置与工艺界面的绑定对象
                }
            );
            strValue_Out3.SetBinding(TextBlock.TextProperty,
                new Binding("m_strValue")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT3],         //设置与工艺界面的绑定对象
                }
            );
            pic_Out3.SetBinding(Shape.FillProperty,
                new Binding("m_PicBackground")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT3],         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            #region 输出4
            // Output 4 follows the output 3 pattern: its LED and pic_Out4 share the entry's
            // m_PicBackground brush.
            Led_OUT4.SetBinding(Rectangle.FillProperty,
                new Binding("m_PicBackground")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT4],         //设置与工艺界面的绑定对象
                }
            );
            staFault_Out4.SetBinding(TextBlock.TextProperty,
                new Binding("m_strStatus")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT4],         //设置与工艺界面的绑定对象
                }
            );
            strValue_Out4.SetBinding(TextBlock.TextProperty,
                new Binding("m_strValue")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT4],         //设置与工艺界面的绑定对象
                }
            );
            pic_Out4.SetBinding(Shape.FillProperty,
                new Binding("m_PicBackground")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.OUT4],         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            #region 输出5
            // The AO1 entry feeds only a value text; no status text, LED or picture is bound for
            // it.
            strValue_Out_ao1.SetBinding(TextBlock.TextProperty,
                new Binding("m_strValue")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.AO1],         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            #region 输出6
            // The AO2 entry is wired like AO1, with a value text only.
            strValue_Out_ao2.SetBinding(TextBlock.TextProperty,
                new Binding("m_strValue")
                {
                    Source = cData_Operate.cOutValues[(int)CCommData_MonitorOperate_8501.EnData.AO2],         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            #region 本地采样原始值
            // Fault texts for the two MCUs are read directly from string properties of the status
            // object.
            strFaultMCU1.SetBinding(TextBlock.TextProperty,
                new Binding("m_strFaultMCU1")
                {
                    Source = cData_Status,         //设置与工艺界面的绑定对象
                }
            );
            strFaultMCU2.SetBinding(TextBlock.TextProperty,
                new Binding("m_strFaultMCU2")
                {
                    Source = cData_Status,         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            #region 温度监控
            // StringFormat turns the bound number into the displayed text with two decimals and a
            // unit, for example 36.456 becomes "36.46℃". It is applied because the target,
            // TextBlock.Text, is a string.
            s_CPU1temper.SetBinding(TextBlock.TextProperty,
                new Binding("T1")
                {
                    Source = cData_Status,                          //设置与工艺界面的绑定对象
                    StringFormat = "{0:F2}℃"                         //格式化输出强制转换为String类型
                }
            );
            // Same format for the second temperature; a value of 40 shows as "40.00℃".
            s_CPU2temper.SetBinding(TextBlock.TextProperty,
                new Binding("T2")
                {
                    Source = cData_Status,                          //设置与工艺界面的绑定对象
                    StringFormat = "{0:F2}℃"                         //格式化输出强制转换为String类型
                }
            );
            #endregion

            #region 输出电压监控
            // Voltages use the same two-decimal format with a V suffix, for example 24.1 shows as
            // "24.10V".
            s_Coilvoltage.SetBinding(TextBlock.TextProperty,
                new Binding("V_PWR_Coil")
                {
                    Source = cData_Status,                          //设置与工艺界面的绑定对象
                    StringFormat = "{0:F2}V"                         //格式化输出强制转换为String类型                  
                }
            );
            // Input supply voltage, formatted like the coil voltage above.
            s_Sourcevoltage.SetBinding(TextBlock.TextProperty,
                new Binding("V_PWR_In")
                {
                    Source = cData_Status,                          //设置与工艺界面的绑定对象
                    StringFormat = "{0:F2}V"                         //格式化输出强制转换为String类型
                }
            );
            #endregion 
         
            #region 输入PI1
            // Inputs combine both sources: the LED and its overlay come from ListLed, and the
            // status and value texts come from the cInValues array, not cOutValues.
            Led_Pi1.SetBinding(Rectangle.FillProperty,
                new Binding("m_Background")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.PI1],          //用于闪烁
                }
            );
            Led_Pi1_Shem.SetBinding(Rectangle.VisibilityProperty,
                new Binding("m_ONVisibility")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.PI1],          //用于闪烁
                }
            );
            // Starts the shared blink on the PI1 overlay; without this call the overlay would sit
            // at its base opacity instead of flashing.
            Led_Pi1_Shem.BeginAnimation(Rectangle.OpacityProperty, doubleAnimation);

            // Status text of input PI1, indexed into cInValues with the operate enum rather than
            // the LED enum.
            staFault_In_pi1.SetBinding(TextBlock.TextProperty,
                new Binding("m_strStatus")
                {
                    Source = cData_Operate.cInValues[(int)CCommData_MonitorOperate_8501.EnData.PI1],         //设置与工艺界面的绑定对象
                }
            );
            strValue_In_Pi1.SetBinding(TextBlock.TextProperty,
                new Binding("m_strValue")
                {
                    Source = cData_Operate.cInValues[(int)CCommData_MonitorOperate_8501.EnData.PI1],         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            #region 输入PI2
            // PI2 repeats the PI1 wiring with its own indices.
            Led_Pi2.SetBinding(Rectangle.FillProperty,
                new Binding("m_Background")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.PI2],          //用于闪烁
                }
            );
            Led_Pi2_Shem.SetBinding(Rectangle.VisibilityProperty,
                new Binding("m_ONVisibility")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.PI2],          //用于闪烁
                }
            );
            Led_Pi2_Shem.BeginAnimation(Rectangle.OpacityProperty,doubleAnimation);

            staFault_In_pi2.SetBinding(TextBlock.TextProperty,
                new Binding("m_strStatus")
                {
                    Source = cData_Operate.cInValues[(int)CCommData_MonitorOperate_8501.EnData.PI2],         //设置与工艺界面的绑定对象
                }
            );
            strValue_In_Pi2.SetBinding(TextBlock.TextProperty,
                new Binding("m_strValue")
                {
                    Source = cData_Operate.cInValues[(int)CCommData_MonitorOperate_8501.EnData.PI2],         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            #region 输入Sin
            // The sin input has the same LED, overlay and two texts as PI1.
            Led_sin.SetBinding(Rectangle.FillProperty,
                new Binding("m_Background")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.sin],          //用于闪烁
                }
            );
            Led_sin_Shem.SetBinding(Rectangle.VisibilityProperty,
                new Binding("m_ONVisibility")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.sin],          //用于闪烁
                }
            );
            Led_sin_Shem.BeginAnimation(Rectangle.OpacityProperty, doubleAnimation);

            staFault_In_sin.SetBinding(TextBlock.TextProperty,
                new Binding("m_strStatus")
                {
                    Source = cData_Operate.cInValues[(int)CCommData_MonitorOperate_8501.EnData.sin],         //设置与工艺界面的绑定对象
                }
            );
            strValue_In_sin.SetBinding(TextBlock.TextProperty,
                new Binding("m_strValue")
                {
                    Source = cData_Operate.cInValues[(int)CCommData_MonitorOperate_8501.EnData.sin],         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            #region 输入Cos
            // The cos input is wired like sin, with its own LED and cInValues entries.
            Led_cos.SetBinding(Rectangle.FillProperty,
                new Binding("m_Background")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.cos],          //用于闪烁
                }
            );
            Led_cos_Shem.SetBinding(Rectangle.VisibilityProperty,
                new Binding("m_ONVisibility")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.cos],          //用于闪烁
                }
            );
            Led_cos_Shem.BeginAnimation(Rectangle.OpacityProperty, doubleAnimation);

            staFault_In_cos.SetBinding(TextBlock.TextProperty,
                new Binding("m_strStatus")
                {
                    Source = cData_Operate.cInValues[(int)CCommData_MonitorOperate_8501.EnData.cos],         //设置与工艺界面的绑定对象
                }
            );
            strValue_In_cos.SetBinding(TextBlock.TextProperty,
                new Binding("m_strValue")
                {
                    Source = cData_Operate.cInValues[(int)CCommData_MonitorOperate_8501.EnData.cos],         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            #region 输入In1
            // In1 has only an LED with its blinking overlay; no text from cInValues is bound for
            // it.
            Led_In1.SetBinding(Rectangle.FillProperty,
                new Binding("m_Background")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.IN1],          //用于闪烁
                }
            );
            Led_In1_Shem.SetBinding(Rectangle.VisibilityProperty,
                new Binding("m_ONVisibility")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.IN1],          //用于闪烁
                }
            );
            Led_In1_Shem.BeginAnimation(Rectangle.OpacityProperty, doubleAnimation);

            #endregion

            #region 输入In2
            // In2 has the same LED-only wiring as In1.
            Led_In2.SetBinding(Rectangle.FillProperty,
                new Binding("m_Background")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.IN2],          //用于闪烁
                }
            );
            Led_In2_Shem.SetBinding(Rectangle.VisibilityProperty,
                new Binding("m_ONVisibility")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.IN2],          //用于闪烁
                }
            );
            Led_In2_Shem.BeginAnimation(Rectangle.OpacityProperty, doubleAnimation);

            #endregion

            #region 输入A1
            // A1 also has only the LED pair, driven by its ListLed entry.
            Led_A1.SetBinding(Rectangle.FillProperty,
                new Binding("m_Background")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.A1],          //用于闪烁
                }
            );
            Led_A1_Shem.SetBinding(Rectangle.VisibilityProperty,
                new Binding("m_ONVisibility")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.A1],          //用于闪烁
                }
            );
            Led_A1_Shem.BeginAnimation(Rectangle.OpacityProperty, doubleAnimation);
            #endregion

            #region 输入A2
            // A2 repeats the A1 wiring with its own ListLed entry.
            Led_A2.SetBinding(Rectangle.FillProperty,
                new Binding("m_Background")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.A2],          //用于闪烁
                }
            );
            Led_A2_Shem.SetBinding(Rectangle.VisibilityProperty,
                new Binding("m_ONVisibility")
                {
                    Source = cData_Status.ListLed[(int)CCommData_MonitorStatus_8501.EnLedStatus.A2],          //用于闪烁
                }
            );
            Led_A2_Shem.BeginAnimation(Rectangle.OpacityProperty, doubleAnimation);
            #endregion

            #region 输入3
            // Channel 3 has no LED; its status text, value text and picture fill all come from the
            // CH3 entry of cInValues.
            staFault_In_CH3.SetBinding(TextBlock.TextProperty,
                new Binding("m_strStatus")
                {
                    Source = cData_Operate.cInValues[(int)CCommData_MonitorOperate_8501.EnData.CH3],         //设置与工艺界面的绑定对象
                }
            );
            strValue_In_CH3.SetBinding(TextBlock.TextProperty,
                new Binding("m_strValue")
                {
                    Source = cData_Operate.cInValues[(int)CCommData_MonitorOperate_8501.EnData.CH3],         //设置与工艺界面的绑定对象
                }
            );
            // Picture fill for channel 3, taken from the entry's m_PicBackground like the output
            // pictures.
            pic_In_CH3.SetBinding(Shape.FillProperty,
                new Binding("m_PicBackground")
                {
                    Source = cData_Operate.cInValues[(int)CCommData_MonitorOperate_8501.EnData.CH3],         //设置与工艺界面的绑定对象
                }
            );
            #endregion

            // The product is stored last, after all bindings, so a null cProduct throws on the
            // next line only after the panel has been wired.
            m_cProduct = cProduct;
            // The model name is copied once by assignment, not bound, so later changes to
            // m_strModelName do not reach the label.
            m_ProductName.Content = m_cProduct.m_strModelName;
        }
    }
}

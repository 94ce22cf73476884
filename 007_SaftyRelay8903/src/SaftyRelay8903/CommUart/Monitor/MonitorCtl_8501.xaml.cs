/*
 * Builds a monitor panel for one relay product by wiring its named lamps, text blocks and shapes
 * to two data objects through WPF data bindings, so the panel holds no update logic of its own and
 * shows new values only as the bound properties report changes. The status object supplies the
 * power and fault lamp brushes, the two MCU fault texts, two temperatures, two voltages, and a
 * list of LED items that paint ten lamps and control their blinking overlays. The operate object
 * supplies status text, value text and picture brushes for six outputs and for the input channels.
 * Each lamp that can blink has an overlay rectangle that runs one shared, endless on/off opacity
 * animation and is visible only when its LED item allows it. The constructor needs
 * InitializeComponent to run before any binding, and BlinkAnime can later rebind the ten blinking
 * lamps to a status object and restart their animations.
 */
#region 命名空间
using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using SaftyRelay8903.Complier;
using SaftyRelay8903.Product;
#endregion

namespace SaftyRelay8903.CommUart.Monitor
{
    public partial class MonitorCtl_8501 : UserControl
    {
        #region 成员定义
        /// <summary>
        /// Product passed to the constructor; its model name is copied once into the m_ProductName
        /// label at the end of construction.
        /// </summary>
        private CProductBase m_cProduct;                                // 产品
        #endregion

        /// <summary>
        /// Single timeline shared by every blinking overlay. Both discrete key frames are 0, so an
        /// overlay keeps its own Opacity until the 50% key time and drops to 0 after it. With a 0.5
        /// s duration and AutoReverse, traced from start: 0–0.25 s own opacity, 0.25–0.75 s zero
        /// (end of the forward pass plus start of the reverse pass), then 0.75–1.25 s own opacity
        /// across the repeat boundary. The result is a steady blink, 0.5 s on and 0.5 s off,
        /// repeating forever.
        /// </summary>
        private DoubleAnimationUsingKeyFrames doubleAnimation = new DoubleAnimationUsingKeyFrames
        {
            KeyFrames = new DoubleKeyFrameCollection()
            {
                new DiscreteDoubleKeyFrame
                {
                    // A value of 0 is what hides the overlay in the off half of each blink; a
                    // value between 0 and 1 would only dim it, and the value before this key time
                    // is the overlay's own Opacity.
                    Value = 0,
                    KeyTime = KeyTime.FromPercent(0.5)
                },

                new DiscreteDoubleKeyFrame
                {
                    Value = 0,
                    KeyTime = KeyTime.FromPercent(1.0)
                },
            },
            AutoReverse = true,
            RepeatBehavior = RepeatBehavior.Forever,
            Duration = new Duration(TimeSpan.FromSeconds(0.5))
        };  //过渡动画

        #region 构造函数
        /// <summary>
        /// 构造函数 
        /// </summary>
        /// <param name="cProduct"></param>
        /// <param name="cData_Operate"></param>
        /// <param name="cData_Status"></param>
        public MonitorCtl_8501(CProductBase cProduct, CCommData_MonitorOperate_8501 cData_Operate,
                               CCommData_MonitorStatus_8501 cData_Status)
        {
            // Must stay first: it creates the named elements declared in the XAML, and every
            // SetBinding below would hit a null field without it.
            InitializeComponent();

            #region 数据绑定
            //PWR
            this.Led_PWR.SetBinding(Rectangle.FillProperty, new System.Windows.Data.Binding("m_PWRBackground")
            {
                Source = cData_Status,
            });

            //Fault1
            this.Led_ERR1.SetBinding(Rectangle.FillProperty, new System.Windows.Data.Binding("m_ERR1Background")
            {
                Source = cData_Status,
            });

            //Fault2
            this.Led_ERR2.SetBinding(Rectangle.FillProperty, new System.Windows.Data.Binding("m_ERR2Background")
            {
                Source = cData_Status,
            });

            //OUT1
            this.Led_OUT1.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[4],    // 更新输出1红灯闪烁
                                     });
            // The overlay's Visibility follows m_ONVisibility of the same LED item (entry 4) that
            // paints Led_OUT1, so the blink is seen only while that item makes the overlay
            // visible. Source holds the entry object itself, not a path into the list, so if
            // ListLed[4] is later replaced by another object this binding keeps showing the old
            // one.
            this.Led_OUT1_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[4],
            });
            // Starts the shared timeline on this overlay's Opacity. The clock keeps running while
            // the overlay is hidden, so becoming visible does not restart the blink phase.
            this.Led_OUT1_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);

            // Status text, value text and picture brush of output 1 all come from cOutValues[0];
            // output n uses entry n-1 throughout, so cOutValues must hold at least six entries or
            // construction stops with an index error.
            this.staFault_Out1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
            {
                Source = cData_Operate.cOutValues[0],
            });
            // The value text is shown as the string the entry exposes; no StringFormat is applied
            // here, unlike the temperature and voltage fields.
            this.strValue_Out1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
            {
                Source = cData_Operate.cOutValues[0],
            });
            // Shape.FillProperty and Rectangle.FillProperty are the same dependency property,
            // because Rectangle inherits it from Shape, so the two spellings used in this file
            // target the same fill.
            this.pic_Out1.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cOutValues[0],
            });

            #region  OUT2
            // OUT2 reads ListLed[9], the highest LED index used, so ListLed must hold at least ten
            // entries; entries 5 to 8, between OUT1 and OUT2, belong to CH1 to CH4.
            this.Led_OUT2.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[9],
                                     });
            // The OUT2 overlay is shown and hidden by the same LED item that paints Led_OUT2, as
            // for OUT1.
            this.Led_OUT2_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[9],
            });
            // Same timeline object as OUT1. Every overlay is started during construction, so all
            // of them follow one on/off pattern.
            this.Led_OUT2_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);

            // Output 2 takes status, value and picture from cOutValues[1].
            this.staFault_Out2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
            {
                Source = cData_Operate.cOutValues[1],
            });
            this.strValue_Out2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
            {
                Source = cData_Operate.cOutValues[1],
            });
            this.pic_Out2.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cOutValues[1],
            });
            #endregion

            // OUT3 to OUT6 have no blinking overlay. Each of their lamps takes m_PicBackground
            // from the output entry, the same brush as the matching pic_Out shape, so lamp and
            // picture always show one color.
            this.Led_OUT3.SetBinding(Rectangle.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cOutValues[2],
            });
            this.staFault_Out3.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
            {
                Source = cData_Operate.cOutValues[2],
            });
            this.strValue_Out3.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
            {
                Source = cData_Operate.cOutValues[2],
            });
            this.pic_Out3.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cOutValues[2],
            });

            // OUT4 follows the OUT3 pattern with cOutValues[3].
            this.Led_OUT4.SetBinding(Rectangle.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cOutValues[3],
            });
            this.staFault_Out4.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
            {
                Source = cData_Operate.cOutValues[3],
            });
            this.strValue_Out4.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
            {
                Source = cData_Operate.cOutValues[3],
            });
            this.pic_Out4.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cOutValues[3],
            });

            // OUT5 follows the OUT3 pattern with cOutValues[4].
            this.Led_OUT5.SetBinding(Rectangle.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cOutValues[4],
            });
            this.staFault_Out5.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
            {
                Source = cData_Operate.cOutValues[4],
            });
            this.strValue_Out5.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
            {
                Source = cData_Operate.cOutValues[4],
            });
            this.pic_Out5.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cOutValues[4],
            });

            // OUT6 follows the OUT3 pattern with cOutValues[5], the highest output index read.
            this.Led_OUT6.SetBinding(Rectangle.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cOutValues[5],
            });
            this.staFault_Out6.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
            {
                Source = cData_Operate.cOutValues[5],
            });
            this.strValue_Out6.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
            {
                Source = cData_Operate.cOutValues[5],
            });
            this.pic_Out6.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cOutValues[5],
            });

            // Both MCU fault texts bind directly to properties of the status object, without
            // formatting, so the string it exposes is shown unchanged.
            this.strFaultMCU1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strFaultMCU1")
            {
                Source = cData_Status,
            });

            this.strFaultMCU2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strFaultMCU2")
            {
                Source = cData_Status,
            });

            // F2 gives two decimals, and the unit is appended by the format string, so a T1 of
            // 36.5 is shown as 36.50℃.
            this.s_CPU1temper.SetBinding(TextBlock.TextProperty,
                                         new System.Windows.Data.Binding("T1")
                                         {
                                             Source = cData_Status,
                                             StringFormat = "{0:F2}℃",
                                         });

            // T2 is formatted the same way as T1.
            this.s_CPU2temper.SetBinding(TextBlock.TextProperty,
                                         new System.Windows.Data.Binding("T2")
                                         {
                                             Source = cData_Status,
                                             StringFormat = "{0:F2}℃",
                                         });

            // Coil supply voltage with two decimals and a V suffix, so 24 is shown as 24.00V.
            this.s_Coilvoltage.SetBinding(TextBlock.TextProperty,
                                          new System.Windows.Data.Binding("V_PWR_Coil")
                                          {
                                              Source = cData_Status,
                                              StringFormat = "{0:F2}V",
                                          });

            // Input supply voltage uses the same format as the coil voltage.
            this.s_Sourcevoltage.SetBinding(TextBlock.TextProperty,
                                            new System.Windows.Data.Binding("V_PWR_In")
                                            {
                                                Source = cData_Status,
                                                StringFormat = "{0:F2}V",
                                            });

            #region  Led_Pi1
            // For the inputs, ListLed entries 0 to 3 paint Pi1, Pi2, sin and cos, and entries 5 to
            // 8 paint CH1 to CH4, each with its own blinking overlay bound to the same item.
            this.Led_Pi1.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[0],
                             });
            // Overlay visibility comes from the same LED item, entry 0, as the lamp fill above.
            this.Led_Pi1_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[0],
            });
            // Starts the same shared timeline used by the output overlays.
            this.Led_Pi1_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            // Pi1 takes its status and value texts from cInValues[5]. The texts of an input come
            // from cInValues while its lamp comes from ListLed, so the two lists use separate
            // index schemes.
            this.staFault_In_pi1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
                                      {
                                          Source = cData_Operate.cInValues[5],
                                      });
            this.strValue_In_P1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
                                         {
                                             Source = cData_Operate.cInValues[5],
                                         });
            #endregion

            #region  Led_Pi2
            // Pi2's lamp and overlay both come from ListLed[1].
            this.Led_Pi2.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[1],
                                   });
            this.Led_Pi2_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[1],
            });
            this.Led_Pi2_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            this.staFault_In_pi2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
                                    {
                                        Source = cData_Operate.cInValues[6],
                                    });
            this.strValue_In_P2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
                                      {
                                          Source = cData_Operate.cInValues[7],
                                      });
            #endregion

            #region  Led_sin
            // sin's lamp and overlay both come from ListLed[2].
            this.Led_sin.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[2],
                                       });
            this.Led_sin_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[2],
            });
            this.Led_sin_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            this.staFault_In_sin.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
                                      {
                                          Source = cData_Operate.cInValues[7],
                                      });
            this.strValue_In_sin.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
                                       {
                                           Source = cData_Operate.cInValues[6],
                                       });
            #endregion

            #region  Led_cos
            // cos's lamp and overlay both come from ListLed[3].
            this.Led_cos.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[3],
                                    });
            this.Led_cos_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[3],
            });
            this.Led_cos_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            // cos reads cInValues[8], the highest input index used, so cInValues must hold at
            // least nine entries.
            this.staFault_In_cos.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
                                      {
                                          Source = cData_Operate.cInValues[8],
                                      });
            this.strValue_In_cos.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
                                      {
                                          Source = cData_Operate.cInValues[8],
                                      });
            #endregion

            #region  Led_CH1
            // CH1's lamp and overlay come from ListLed[5].
            this.Led_CH1.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[5],
                                    });
            this.Led_CH1_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[5],
            });
            this.Led_CH1_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            // CH1 to CH4 take status, value and picture brush from cInValues entries 0 to 3. Only
            // these four inputs also bind a pic_In shape.
            this.staFault_In_CH1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
                                      {
                                          Source = cData_Operate.cInValues[0],
                                      });
            this.strValue_In_CH1.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
                                       {
                                           Source = cData_Operate.cInValues[0],
                                       });
            // The picture brush comes from the same input entry as the texts, so the shape and the
            // texts change together.
            this.pic_In_CH1.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cInValues[0],
            });
            #endregion

            #region  Led_CH2
            // CH2's lamp and overlay come from ListLed[6].
            this.Led_CH2.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[6],
                                    });
            this.Led_CH2_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[6],
            });
            this.Led_CH2_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            this.staFault_In_CH2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
                                       {
                                           Source = cData_Operate.cInValues[1],
                                       });
            this.strValue_In_CH2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
                                       {
                                           Source = cData_Operate.cInValues[1],
                                       });
            // CH2's picture follows cInValues[1], like its texts.
            this.pic_In_CH2.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cInValues[1],
            });
            #endregion

            #region  Led_CH3
            // CH3's lamp and overlay come from ListLed[7].
            this.Led_CH3.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[7],
                                              });

            this.Led_CH3_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[7],
            });
            this.Led_CH3_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);

            this.staFault_In_CH3.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
                                       {
                                           Source = cData_Operate.cInValues[2],
                                       });
            this.strValue_In_CH3.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
                                      {
                                          Source = cData_Operate.cInValues[2],
                                      });
            // CH3's picture follows cInValues[2], like its texts.
            this.pic_In_CH3.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cInValues[2],
            });
            #endregion

            #region  Led_CH4
            // CH4's lamp and overlay come from ListLed[8].
            this.Led_CH4.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[8],
                                  });
            this.Led_CH4_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[8],
            });
            this.Led_CH4_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            this.staFault_In_CH4.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strStatus")
                                   {
                                       Source = cData_Operate.cInValues[3],
                                   });
            this.strValue_In_CH4.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strValue")
                                       {
                                           Source = cData_Operate.cInValues[3],
                                       });
            // CH4's picture follows cInValues[3], like its texts.
            this.pic_In_CH4.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("m_PicBackground")
            {
                Source = cData_Operate.cInValues[3],
            });
            #endregion
            #endregion

            // None of the three arguments is checked for null. A null data object fails at its
            // first member access above, and a null product fails at the next line, after the
            // bindings are already set.
            this.m_cProduct = cProduct;
            // A one-time copy rather than a binding, so a later change to m_strModelName does not
            // appear in the label.
            this.m_ProductName.Content = this.m_cProduct.m_strModelName;
        }
        #endregion

        #region  闪烁指示灯
        /// <summary>
        /// 闪烁指示灯动画
        /// </summary>
        /// <param name="cData_Status"></param>
        private void BlinkAnime(CCommData_MonitorStatus_8501 cData_Status)
        {

            #region CH1
            // Repeats the constructor's lamp and overlay bindings for all ten blinking lamps,
            // against whatever status object is passed in. SetBinding replaces any binding already
            // set on the same property, so this moves each lamp to the object currently stored in
            // that ListLed slot. The passed object must hold at least ten ListLed entries.
            this.Led_CH1.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[5],
                                     });
            // The overlay visibility is rebound to the same entry as its lamp, so the two keep
            // following one LED item.
            this.Led_CH1_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[5],
            });
            // BeginAnimation with the default handoff replaces the animation already running on
            // Opacity, so each call here restarts that overlay's blink from the start of the
            // timeline.
            this.Led_CH1_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            #endregion

            #region CH2
            // CH2 is rebound to ListLed[6], the same index the constructor uses.
            this.Led_CH2.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[6],
                                     });
            // Visibility is rebound to the same entry, 6, as the CH2 fill above.
            this.Led_CH2_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[6],
            });
            // Restarted together with the other overlays in this method, so they start their
            // timelines during one call.
            this.Led_CH2_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            #endregion

            #region CH3
            // CH3 is rebound to ListLed[7].
            this.Led_CH3.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[7],
                                     });
            // The visibility source is the same entry, 7, as the fill above.
            this.Led_CH3_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[7],
            });
            this.Led_CH3_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            #endregion

            #region CH4
            // CH4 is rebound to ListLed[8].
            this.Led_CH4.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[8],
                                     });
            // The visibility source is the same entry, 8, as the fill above.
            this.Led_CH4_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[8],
            });
            this.Led_CH4_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            #endregion

            #region  Led_Pi1
            // Pi1 is rebound to ListLed[0]; only lamp and overlay are rebound here, while its
            // texts keep the bindings set in the constructor.
            this.Led_Pi1.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[0],
                                     });
            // The visibility source is entry 0, the same as Pi1's fill.
            this.Led_Pi1_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[0],
            });
            this.Led_Pi1_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
             #endregion

            #region  Led_Pi2
            // Pi2 is rebound to ListLed[1].
            this.Led_Pi2.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[1],
                                     });
            this.Led_Pi2_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[1],
            });
            this.Led_Pi2_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            #endregion

            #region  Led_sin
            // sin is rebound to ListLed[2].
            this.Led_sin.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[2],
                                     });
            this.Led_sin_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[2],
            });
            this.Led_sin_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            #endregion

            #region  Led_cos
            // cos is rebound to ListLed[3].
            this.Led_cos.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[3],
                                     });
            this.Led_cos_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[3],
            });
            this.Led_cos_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);
            #endregion

            #region  OUT1
            // OUT1 is rebound to ListLed[4]. Output texts and pictures, and the non-blinking OUT3
            // to OUT6 lamps, are not touched by this method.
            this.Led_OUT1.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[4],    // 更新输出1红灯闪烁
                                     });
            // The visibility source is entry 4, the same as the fill above.
            this.Led_OUT1_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[4],
            });
            this.Led_OUT1_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);

            #endregion

            #region  OUT2
            // OUT2 is rebound to ListLed[9], the highest index this method reads.
            this.Led_OUT2.SetBinding(Rectangle.FillProperty,
                                     new System.Windows.Data.Binding("m_Background")
                                     {
                                         Source = cData_Status.ListLed[9],
                                     });
            // The visibility source is entry 9, the same as the fill above.
            this.Led_OUT2_Shem.SetBinding(Rectangle.VisibilityProperty, new System.Windows.Data.Binding("m_ONVisibility")
            {
                Source = cData_Status.ListLed[9],
            });
            // Last restart in the method. After it, all ten overlays run new clocks from the start
            // of the shared timeline.
            this.Led_OUT2_Shem.BeginAnimation(Rectangle.OpacityProperty, this.doubleAnimation);

            #endregion
        }
        #endregion


    }
}

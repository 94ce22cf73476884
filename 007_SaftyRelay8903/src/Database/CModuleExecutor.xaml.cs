namespace SaftyRelay8903.Database
{
    using CLib;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;


    /// <summary>
    /// Class CModuleExecutor.
    /// Implements the <see cref="Database.CModuleBase_Executor" />
    /// </summary>
    /// <seealso cref="Database.CModuleBase_Executor" />
    public partial class CModuleExecutor : CModuleBase_Executor
    {
        /// <summary>
        /// The drawing image
        /// </summary>
        private DrawingImage drawingImage;

        /// <summary>
        /// The shadow effect
        /// </summary>
        private DropShadowEffect shadowEffect = new DropShadowEffect()
        {
            Color = Colors.Transparent,
            BlurRadius = 10,
            ShadowDepth = 2,
            Direction = 225
        };

        /// <summary>
        /// Class CSubInPin_OutputPort.
        /// Implements the <see cref="Database.CModuleBase.CSubInPin" />
        /// </summary>
        /// <seealso cref="Database.CModuleBase.CSubInPin" />
        public class CSubInPin_OutputPort : CModuleBase.CSubInPin
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CSubInPin_OutputPort"/> class.
            /// </summary>
            /// <param name="parent">The parent.</param>
            /// <param name="index">The index.</param>
            public CSubInPin_OutputPort(CModuleBase parent, int index)
                : base(parent, index)
            {
            }

            /// <summary>
            /// Gets the value.
            /// </summary>
            /// <returns>CModuleBase.CValue.</returns>
            public override CValue GetValue()
            {
                // An unwired input yields null; callers must test for it.
                if (m_cPinConnected == null)
                {
                    return null;
                }

                // Copies only the payload, so this pin keeps its own CValue, which OutValueText is
                // bound to.
                m_Value.objValue = m_cPinConnected.GetValue().objValue;
                return m_Value;
            }
        }

        /// <summary>
        /// Class VisibilityConverter.
        /// Implements the <see cref="System.Windows.Data.IValueConverter" />
        /// </summary>
        /// <seealso cref="System.Windows.Data.IValueConverter" />
        public class VisibilityConverter : IValueConverter
        {
            /// <summary>
            /// Converts a value.
            /// </summary>
            /// <param name="value">The value that is produced by the binding target.</param>
            /// <param name="targetType">The type to convert to.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // value must be a Visibility, or the cast throws; Visible and Hidden both give
                // thickness 2, Collapsed gives 0.
                var judgeValue = (System.Windows.Visibility)value;
                if (judgeValue != System.Windows.Visibility.Collapsed)
                {
                    return new Thickness(2);
                }
                else
                {
                    return new Thickness(0);
                }

            }

            /// <summary>
            /// Converts a value.
            /// </summary>
            /// <param name="value">The value that is produced by the binding target.</param>
            /// <param name="targetType">The type to convert to.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Returns a bool, not a Visibility; Hidden and Collapsed both map to false.
                var displayvalue = (System.Windows.Visibility)value;
                if (displayvalue == System.Windows.Visibility.Visible)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Deletes the relationship.
        /// </summary>
        /// <returns>List&lt;CModuleBase&gt;.</returns>
        public override System.Collections.Generic.List<CModuleBase> DeleteRelationship()
        {
            // Same walk as the sensor version: detached lines on both sides, then this module
            // last, duplicates allowed.
            System.Collections.Generic.List<CModuleBase> listModule = new System.Collections.Generic.List<CModuleBase>();

            for (int i = 0; i < m_ListInput.Count(); i++)
            {
                if (m_ListInput[i].GetModuleConnected() != null)
                {
                    var line = m_ListInput[i].GetModuleConnected() as CLib.CModuleLine;
                    if (line != null)
                    {
                        line.DeleteRelationship_Input();
                        listModule.Add(line);
                    }
                }
            }

            for (int i = 0; i < m_ListOutput.Count; i++)
            {
                for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count(); j++)
                {
                    var line = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CLib.CModuleLine;
                    if (line != null)
                    {
                        line.DeleteRelationship_Output();
                        listModule.Add(line);
                    }
                }
            }

            listModule.Add(this);
            return listModule;
        }

        /// <summary>
        /// Recovers the relationship.
        /// </summary>
        /// <returns>List&lt;CModuleBase&gt;.</returns>
        public override System.Collections.Generic.List<CModuleBase> RecoverRelationship()
        {
            // Same pins and order as DeleteRelationship.
            System.Collections.Generic.List<CModuleBase> listModule = new System.Collections.Generic.List<CModuleBase>();

            for (int i = 0; i < m_ListInput.Count(); i++)
            {
                if (m_ListInput[i].GetModuleConnected() != null)
                {
                    var line = m_ListInput[i].GetModuleConnected() as CLib.CModuleLine;
                    if (line != null)
                    {
                        line.RecoverRelationshop_Input();
                        listModule.Add(line);
                    }
                }
            }

            for (int i = 0; i < m_ListOutput.Count; i++)
            {
                for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count(); j++)
                {
                    var line = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CLib.CModuleLine;
                    if (line != null)
                    {
                        line.RecoverRelationshop_Output();
                        listModule.Add(line);
                    }
                }
            }

            listModule.Add(this);
            return listModule;
        }

        /// <summary>
        /// Selfs the check.
        /// </summary>
        /// <param name="listCheckRes">The list check res.</param>
        public override void SelfCheck(ref System.Collections.Generic.List<CCheckRes> listCheckRes)
        {
            bool bInput = false, bOutput = false;
            CCheckRes cCheckRes = new CCheckRes();

            // CheckIfConnected only inspects inputs, so bOutput stays false.
            CheckIfConnected(ref bInput, ref bOutput);

            // One error entry per module, no matter how many inputs have no net.
            if (bInput)
            {
                cCheckRes.strConsole = string.Format(m_DisplayName + this.FindResource("Mod_DisplayName_Output") + this.FindResource("Unused"));
                cCheckRes.res = CCheckRes.EnumComplierRes.eError;
                listCheckRes.Add(cCheckRes);
            }
        }

        /// <summary>
        /// Functions the specified time SCAN.
        /// </summary>
        /// <param name="time_ms">The time scan.</param>
        public override void Function(int time_ms)
        {
            // Reading input 0 copies the upstream payload into the pin's m_Value, which refreshes
            // the bound OutValueText.
            var value = m_ListInput[0].GetValue();
        }

        /// <summary>
        /// News the sub in pin.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>CModuleBase.CSubInPin.</returns>
        public override CSubInPin NewSubInPin(int index)
        {
            return new CSubInPin_OutputPort(this, index);
        }

        /// <summary>
        /// Values the initialize.
        /// </summary>
        public override void ValueInit()
        {
            // Output 0 is reset to false.
            m_ListOutput[0].m_Value.objValue = false;
        }

        /// <summary>
        /// UIs the initialize.
        /// </summary>
        public override void UIInit()
        {
            drawingImage = CModuleBase.GetImage(this.GetType().Name);
            // A frozen image cannot be modified afterwards and can be shared between threads.
            drawingImage.Freeze();
            WireImage.Source = drawingImage;
            WireImage.Source.Freeze();
            // PortInit replaces WireImage.Source with the "_Wiring" image, so the type-named image
            // shows only until then.
            PortInit();
        }

        /// <summary>
        /// Checks if connected.
        /// </summary>
        /// <param name="bIfInputFloat">if input float.</param>
        /// <param name="bIfOutputFloat">if output float.</param>
        protected override void CheckIfConnected(ref bool bIfInputFloat, ref bool bIfOutputFloat)
        {
            // Outputs are never examined; only inputs without a net set bIfInputFloat.
            bIfInputFloat = false;
            bIfOutputFloat = false;

            for (int i = 0; i < m_ListInput.Count(); i++)
            {
                if (!m_ListInput[i].IsNetConnected)
                {
                    bIfInputFloat = true;
                }
            }
        }     
       
        /// <summary>
        /// Initializes a new instance of the <see cref="CModuleExecutor"/> class.
        /// </summary>
        public CModuleExecutor()
        {
            // Must run first; the named elements bound below are null before it.
            InitializeComponent();

            // Binding Canvas.Left and Canvas.Top to Left and Top lets SetPosition move the element
            // on its canvas.
            this.SetBinding(Canvas.LeftProperty, new Binding("Left")
            {
                Source = this
            });

            this.SetBinding(Canvas.TopProperty, new Binding("Top")
            {
                Source = this
            });        
         
            SensorBorder.SetBinding(BorderThicknessProperty, new Binding("m_BorderThickness")
            {
                Source = this
            });

            SensorBorder.SetBinding(VisibilityProperty, new Binding("NetImageVisibility")
            {
                Source = this
            });

            // Sizes are read once here; later Width or Height changes are not copied.
            this.width = base.Width;
            this.height = base.Height;

            WireImage.Width = base.Width;
            WireImage.Height = base.Height;
            // The shadow starts transparent; Grid_MouseEnter gives it a colour.
            this.Effect = shadowEffect;

            // The preview event runs before Image_MouseLeftButtonDown, so a press on the net image
            // ends with IsSelected false.
            this.PreviewMouseLeftButtonDown += CModuleExecutor_PreviewMouseLeftButtonDown;

            // Each label is bound to the m_cPortInformation object present now; replacing that
            // object later does not rebind them.
            Explain.SetBinding(Label.ContentProperty, new Binding("m_PortName")
            {
                Source = m_cPortInformation
            });

            Feet1.SetBinding(Label.ContentProperty, new Binding("m_PinName_1")
            {
                Source = m_cPortInformation
            });

            Feet2.SetBinding(Label.ContentProperty, new Binding("m_PinName_2")
            {
                Source = m_cPortInformation
            });

            Feet3.SetBinding(Label.ContentProperty, new Binding("m_PinName_3")
            {
                Source = m_cPortInformation
            });

            Feet4.SetBinding(Label.ContentProperty, new Binding("m_PinName_4")
            {
                Source = m_cPortInformation
            });
        }

        /// <summary>
        /// Handles the PreviewMouseLeftButtonDown event of the CModuleExecutor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void CModuleExecutor_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsSelected = true;
        }

        /// <summary>
        /// Ports the initialize.
        /// </summary>
        public void PortInit()
        {         
            NetInImage.Source = GetImage("NetGray");
            WireImage.Source = GetImage(m_TypeName + "_Wiring");

            // The value text is tied to input 0's CValue object, so it follows whatever GetValue
            // copies into it.
            if (m_ListInput.Count > 0)
            {
                OutValueText.SetBinding(TextBlock.TextProperty, new Binding("ValueText")
                {
                    Source = m_ListInput[0].m_Value
                });
                OutValueText.SetBinding(VisibilityProperty, new Binding("ValueTextVisibility")
                {
                    Source = this
                });
            }

            // Semiconductor executors show only Feet1 and Feet4.
            if (this is CMod_ExecutorSemiconductor)
            {
                Feet2.Visibility = Visibility.Collapsed;
                Feet3.Visibility = Visibility.Collapsed;
            }
          
            // Handlers are added with +=, so each further PortInit call attaches them again.
            NetInImage.MouseEnter += InPanel_MouseEnter;
            NetInImage.MouseLeave += InPanel_MouseLeave;
            NetInImage.MouseLeftButtonUp += InPanel_MouseLeftButtonUp;
            NetInImage.MouseLeftButtonDown += Image_MouseLeftButtonDown;
            // The input port's drop shadow follows input 0's inPortShadow.
            NetInImage.SetBinding(EffectProperty, new Binding("inPortShadow")
            {
                Source = m_ListInput[0]
            });
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the Image control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the net image clears the selection that the preview handler set just
            // before.
            this.IsSelected = false;
        }
      
        /// <summary>
        /// Handles the MouseLeftButtonUp event of the InPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void InPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // Clears every input flag first, so only input 0 can end up net-selected.
            foreach (CSubInPin subInPin in m_ListInput)
            {
                subInPin.IsNetSelected = false;
            }

            // Only NetInImage is subscribed, so this holds for every event it raises.
            if (sender is Image)
            {
                this.m_ListInput[0].IsNetSelected = true;
            }
        } 

        /// <summary>
        /// Handles the MouseLeave event of the InPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void InPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving restores the grey image and clears input 0's flag, undoing
            // InPanel_MouseEnter.
            NetInImage.Source = GetImage("NetGray");
            m_ListInput[0].IsNetSelected = false;

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Handles the MouseEnter event of the InPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void InPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering highlights the net image, marks input 0 as net-selected and shows the pen
            // cursor.
            NetInImage.Source = GetImage("NetSelected");
            m_ListInput[0].IsNetSelected = true;

            this.Cursor = Cursors.Pen;
        }

        /// <summary>
        /// Handles the MouseDown event of the Grid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.m_ListInput[0].IsNetSelected = true;
        }

        /// <summary>
        /// Handles the MouseEnter event of the Grid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.m_ListInput[0].IsNetSelected = true;
            // Colours the shadow; nothing in this class sets it back to transparent.
            shadowEffect.Color = Color.FromRgb(1, 64, 162);
        }
    }
}

/*
 * Shows and edits a product's basic settings: model, configuration code, firmware version,
 * configuration ID, communication password, a slave address and, when the product has frequency
 * control, two percentage thresholds. The constructor binds each field to the product object and
 * then applies lock rules based on the current user's authority. Editing follows a fixed cycle.
 * TB_GotFocus saves the box's text, then TB_LostFocus or the Enter key runs the matching
 * ValueCheck_ method. A null result restores the saved text, while a valid result is written back
 * in normalized form and announced through EventHandler_AfterOpt.
 */
using SafConfigExInterface.classUser;
using SaftyRelay8903.Product;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SaftyRelay8903.View
{
    public partial class BasicInforControl : UserControl
    {
        /// <summary>
        /// Copied from the product's user in the constructor and read by ExitLockMode; it stays
        /// User when the product is null.
        /// </summary>
        CUserBase.ENUM_Authority eCurrAuthority = CUserBase.ENUM_Authority.User;

        /// <summary>
        /// Text each box held when it got focus, kept so an invalid entry can be put back; only
        /// TB_GotFocus sets these.
        /// </summary>
        string lastStr_ConfigID;
        string lastStr_CommPassword;
        string lastStr_ModbusNewsletter;
        string lastStr_FrequencyComparison;
        string lastStr_FrequencyImbalance;
        /// <summary>
        /// Raised after an edit passes its check; failed checks return before raising it, so
        /// subscribers only hear of accepted values.
        /// </summary>
        public delegate void EventAfterModify();
        public event EventAfterModify EventHandler_AfterOpt;

        public BasicInforControl(SaftyRelay8903.Product.CProductBase cProduct)
        {
            InitializeComponent();

            // With no product the control keeps its XAML defaults: no bindings are made and the
            // lock rules are not applied.
            if (cProduct == null)
            {
                return;
            }

            this.Visibility = Visibility.Visible;
            if(cProduct.m_frequencyControl)
            {
                ComparisonThreshold.Visibility = Visibility.Visible;
                UnbalanceValue.Visibility = Visibility.Visible;
                // Both thresholds are reset to 0.05 on every construction before binding, so the
                // boxes start at 5 percent whatever the product held before.
                cProduct.m_MbFrequencyComparison=0.05F;
                cProduct.m_MbFrequencyImbalance=0.05F;
            }

            m_ProductType.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_strModelName") { Source = cProduct });
            ConfigInfo.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_Code_8_0") { Source = cProduct });
            // D3 pads an integer to three digits, e.g. 7 is shown as 007.
            ConfigID.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("m_ConfigID") { Source = cProduct, StringFormat = "{0:D3}" });
            m_FMVer.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("m_StrFirmwareVer") { Source = cProduct });
            m_CommPassword.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("m_strCommPassword") { Source = cProduct });
            m_MbSlaveAddr.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("m_MbSlaveAddr") { Source = cProduct });

            // Must be read before ExitLockMode below, which decides from it whether the
            // configuration ID box is editable.
            eCurrAuthority = cProduct.m_cUser.m_eAuthority;
            // p0 shows the stored fraction as a whole percentage, e.g. 0.05 as 5%, which is why
            // the frequency checks expect a trailing % sign.
            m_FrequencyComparison.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("m_MbFrequencyComparison") {StringFormat= "p0", Source = cProduct });
            m_FrequencyImbalance.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("m_MbFrequencyImbalance") {StringFormat= "p0", Source = cProduct });


            ExitLockMode();

            ControlModbusNewsletterVisibility(cProduct.m_MbSlaveAddrType);
        }

        /// <summary>
        /// Shows the slave-address setting only for the Yes address type; Hidden keeps the
        /// setting's layout space, unlike Collapsed.
        /// </summary>
        public void ControlModbusNewsletterVisibility(CProductBase.ENUM_YesorNo_MbSlaveAddr YesorNo)
        {
            if (YesorNo==CProductBase.ENUM_YesorNo_MbSlaveAddr.Yes)
            {
                SetModbusNewsletter.Visibility = Visibility.Visible;
            }
            else
            {
                SetModbusNewsletter.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Disables both the password and configuration ID boxes; ExitLockMode reopens them
        /// according to authority.
        /// </summary>
        public void EnterLockMode()
        {
            m_CommPassword.IsEnabled = false;
            ConfigID.IsEnabled = false;
        }

        public void ExitLockMode()
        {
            m_CommPassword.IsEnabled = true;

            // The password box always reopens, but the configuration ID is editable only at
            // Manufacturer authority; every other level keeps it disabled.
            if (eCurrAuthority == CUserBase.ENUM_Authority.Manufacturer)
            {
                ConfigID.IsEnabled = true;
            }
            else
            {
                ConfigID.IsEnabled = false;
            }     
        }

        /// <summary>
        /// 获得焦点时，将文本框中的内容暂存到lastStr中，以便文本框中内容非法时恢复
        /// </summary>
        private void TB_GotFocus(object sender, RoutedEventArgs e)
        {
            // Boxes are told apart by their XAML names, so a renamed box no longer matches any
            // case label here or in the other handlers.
            var tbName = (sender as TextBox).Name;
            switch (tbName)
            {
                case "ConfigID":
                    lastStr_ConfigID = ConfigID.Text;
                    break;

                case "m_CommPassword":
                    lastStr_CommPassword = m_CommPassword.Text;
                    break;

                case "m_MbSlaveAddr":
                    lastStr_ModbusNewsletter = m_MbSlaveAddr.Text;
                    break;

                case "m_FrequencyComparison":
                    lastStr_FrequencyComparison = m_FrequencyComparison.Text;
                    break;

                case "m_FrequencyImbalance":
                    lastStr_FrequencyImbalance = m_FrequencyImbalance.Text;
                    break;

                // Other boxes save nothing, and TB_LostFocus then raises the change event for them
                // without any check.
                default:
                    break;
            }
        }

        /// <summary>
        /// 丢失焦点时校验文本框中内容是否合法，如果不合法则恢复初始值；合法则将其转换为特定格式
        /// </summary>
        private void TB_LostFocus(object sender, RoutedEventArgs e)
        {
            string resultStr = null;
            var tbName = (sender as TextBox).Name;
            switch (tbName)
            {
                case "ConfigID":
                    resultStr = ValueCheck_ConfigId();
                    // Null means the check failed and has already shown a message; the saved text
                    // is restored and the return skips the change event.
                    if (resultStr == null)
                    {
                        ConfigID.Text = lastStr_ConfigID;
                        return;
                    }
                    // A valid result replaces the text with its normalized form, e.g. "007"
                    // becomes "7".
                    ConfigID.Text = resultStr;
                    break;

                case "m_CommPassword":
                    resultStr = ValueCheck_CommPassword();
                    if (resultStr == null)
                    {
                        m_CommPassword.Text = lastStr_CommPassword;
                        return;
                    }
                    m_CommPassword.Text = resultStr;
                    break;

                case "m_MbSlaveAddr":
                    resultStr = ValueCheck_ModbusNewsletter();
                    if (resultStr == null)
                    {
                        m_MbSlaveAddr.Text = lastStr_ModbusNewsletter;
                        return;
                    }
                    m_MbSlaveAddr.Text = resultStr;
                    break;

                case "m_FrequencyComparison":
                    resultStr = ValueCheck_FrequencyComparison();
                    if (resultStr == null)
                    {
                        // The saved text is in percent form, e.g. "5%"; removing the sign and
                        // dividing by 100 gives 0.05, written back as "0.05" in the same
                        // two-decimal form a successful check writes.
                        m_FrequencyComparison.Text = (float.Parse(lastStr_FrequencyComparison.Replace("%", ""))/100).ToString("f2");
                        return;
                    }
                    m_FrequencyComparison.Text = resultStr;
                    break;

                case "m_FrequencyImbalance":
                    resultStr = ValueCheck_FrequencyImbalance();
                    if (resultStr == null)
                    {
                        m_FrequencyImbalance.Text = (float.Parse(lastStr_FrequencyImbalance.Replace("%", ""))/100).ToString("f2");
                        return;
                    }
                    m_FrequencyImbalance.Text = resultStr;
                    break;


                default:
                    break;
            }


            // Reached only for accepted values or unmatched names; Invoke is called directly, so a
            // subscriber must be attached before any box loses focus.
            EventHandler_AfterOpt.Invoke();
        }

        private void TB_KeyDown(object sender, KeyEventArgs e)
        {
            var currControl = sender as TextBox;
            // Enter checks the ID, password and address boxes the same way losing focus does; the
            // two frequency boxes have no case here, so Enter only moves focus away from them.
            if (e.Key == Key.Return)
            {
                string resultStr = null;
                switch (currControl.Name)
                {
                    case "ConfigID":
                        resultStr = ValueCheck_ConfigId();
                        if (resultStr == null)
                        {
                            ConfigID.Text = lastStr_ConfigID;
                            return;
                        }
                        ConfigID.Text = resultStr;
                        break;

                    case "m_CommPassword":
                        resultStr = ValueCheck_CommPassword();
                        if (resultStr == null)
                        {
                            m_CommPassword.Text = lastStr_CommPassword;
                            return;
                        }
                        m_CommPassword.Text = resultStr;
                        break;

                    case "m_MbSlaveAddr":
                        resultStr = ValueCheck_ModbusNewsletter();
                        if (resultStr == null)
                        {
                            m_MbSlaveAddr.Text = lastStr_ModbusNewsletter;
                            return;
                        }
                        m_MbSlaveAddr.Text = resultStr;
                        break;

                    default:
                        break;
                }
                
                // Moving focus to DummyBox takes it off the edited box and ends the edit.
                DummyBox.Focus();
                EventHandler_AfterOpt.Invoke();
            }
        }


        private string ValueCheck_ConfigId()
        {
            string usrIn = ConfigID.Text;
            string resultStr=null;
            try
            {
                // Convert.ToByte limits input to 0–255 and throws on larger or non-numeric text,
                // which the catch turns into the same message; the check then rejects 0.
                var resultInt = Convert.ToByte(usrIn);
                if (resultInt < 1 || resultInt > 255)
                {
                    MessageBox.Show(TryFindResource("EnterCorrectNum255") as string);
                    return null;
                }
                resultStr = Convert.ToString(resultInt);
            }
            catch (Exception)
            {
                MessageBox.Show(TryFindResource("EnterCorrectNum255") as string);
                return null;
            }
            return resultStr;
        }

        private string ValueCheck_CommPassword()
        {
            string usrIn = m_CommPassword.Text;
            string resultStr=null;
            try
            {
                // Int16 parsing throws above 32767 or on non-numbers; accepted values run from 0
                // to 9999, with leading zeros dropped, e.g. "0042" becomes "42".
                var resultInt = Convert.ToInt16(usrIn);
                if (resultInt > 9999 || resultInt < 0)
                {
                    MessageBox.Show(TryFindResource("EnterCorrectNum9999") as string);
                    return null;
                }
                resultStr = Convert.ToString(resultInt);
            }
            catch (Exception)
            {
                MessageBox.Show(TryFindResource("EnterCorrectNum9999") as string);
                return null;
            }
            return resultStr;
        }

        private string ValueCheck_ModbusNewsletter()
        {
            string usrIn = m_MbSlaveAddr.Text;
            string retStr=null;
            try
            {
                var resultStr = Convert.ToInt16(usrIn);
                // Accepts 1 to 255; 0 and negatives are rejected here, while text outside the
                // Int16 range throws into the catch.
                if (resultStr > 255 || resultStr <= 0)
                {
                    MessageBox.Show(TryFindResource("EnterCorrectNum255") as string);
                    return null;
                }
                retStr = Convert.ToString(resultStr);
            }
            catch (Exception)
            {
                MessageBox.Show(TryFindResource("EnterCorrectNum255") as string);
                return null;
            }
            return retStr;
        }

        private string ValueCheck_FrequencyComparison()
        {
            string usrIn = m_FrequencyComparison.Text;
            string retStr=null;
            try
            {
                // Text without a trailing % is forced into the catch to get the generic message.
                // For example, "5%" becomes 0.05 and returns "0.05", "0%" and "100%" fail the open
                // range check, and "5" fails here.
                if (usrIn.EndsWith("%"))
                {
                    float usrFloat = float.Parse(usrIn.Replace("%", ""))/100;

                    if (usrFloat <= 0 || usrFloat >= 1)
                    {
                        MessageBox.Show(string.Format(TryFindResource("FBsRangeIllegal")as string, FindResource("ComparisonThreshold"), "0%", "100%", ""));
                        return null;
                    }
                    retStr = Convert.ToString(usrFloat.ToString("f2"));
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                MessageBox.Show(TryFindResource("EnterCorrectNum") as string);
                return null;
            }
            return retStr;
        }
        private string ValueCheck_FrequencyImbalance()
        {
            string usrIn = m_FrequencyImbalance.Text;
            string retStr=null;
            try
            {
                // Same rules as the comparison threshold: the text must end in %, and the fraction
                // must lie strictly between 0 and 1, returned with two decimals.
                if (usrIn.EndsWith("%"))
                {
                    float usrFloat = float.Parse(usrIn.Replace("%", ""))/100;

                    if (usrFloat <= 0 || usrFloat >= 1)
                    {
                        MessageBox.Show(string.Format(TryFindResource("FBsRangeIllegal")as string, FindResource("ComparisonThreshold"), "0%", "100%", ""));
                        return null;
                    }
                    retStr = Convert.ToString(usrFloat.ToString("F2"));
                }
                else
                {
                    throw new Exception();
                }


            }
            catch (Exception)
            {
                MessageBox.Show(TryFindResource("EnterCorrectNum") as string);
                return null;
            }
            return retStr;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)//任意点击焦点失去，弹出编辑框
        {
            DummyBox.Focus();
        }
    }
}

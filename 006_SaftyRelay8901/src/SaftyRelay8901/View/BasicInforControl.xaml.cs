/*
 * Shows a product's basic information and lets the user edit three of its values: the config ID,
 * the communication password and the Modbus slave address. The constructor binds the on-screen
 * fields to properties of the given product and sets edit rights from the user's authority. Each
 * editable box follows the same cycle. On GotFocus it caches its current text. Enter or LostFocus
 * then runs a range check. A failed check shows a message and restores the cached text, while a
 * passed check writes back the normalized number and raises EventHandler_AfterOpt. EnterLockMode
 * and ExitLockMode switch editing off and on.
 */
#region Using Derectives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using SaftyRelay8901.Product;

using SafConfigExInterface.classUser;

#endregion

namespace SaftyRelay8901.View
{
    /// <summary>
    /// Interaction logic for BasicInforControl.xaml
    /// </summary>
    public partial class BasicInforControl : UserControl
    {
        #region Private Field

        /// <summary>
        /// Authority of the product's user, read once in the constructor; ExitLockMode uses it to
        /// decide whether ConfigID may be edited.
        /// </summary>
        private CUserBase.ENUM_Authority eCurrAuthority;

        #region Cache Fields

        /// <summary>
        /// Text of each box as it was when the box got focus; it is put back into the box when the
        /// newly entered value fails its check.
        /// </summary>
        private string lastStr_ConfigID;
        private string lastStr_CommPassword;
        private string lastStr_ModbusNewsletter;

        #endregion

        /// <summary>
        /// Never read or shown by any code here.
        /// </summary>
        private TextBox t = new TextBox();

        #endregion

        public BasicInforControl(CProductBase cProduct)
        {
            InitializeComponent();
            // With a null product the control is left unbound, and neither the visibility, the
            // authority nor the lock state is set up.
            if (cProduct == null)
            {
                return;
            }
            Visibility = System.Windows.Visibility.Visible;
            m_ProductType.SetBinding(TextBlock.TextProperty, new Binding("m_strModelName") { Source = cProduct });
            ConfigInfo.SetBinding(TextBlock.TextProperty, new Binding("m_Code_8_0") { Source = cProduct });
            // Displays the config ID padded to three digits, e.g. 7 is shown as "007".
            ConfigID.SetBinding(TextBox.TextProperty, new Binding("m_ConfigID") { Source = cProduct, StringFormat = "{0:D3}" });
            m_FMVer.SetBinding(TextBlock.TextProperty, new Binding("m_StrFirmwareVer") { Source = cProduct });
            m_CommPassword.SetBinding(TextBox.TextProperty, new Binding("m_strCommPassword") { Source = cProduct });
            m_MbSlaveAddr.SetBinding(TextBox.TextProperty, new Binding("m_MbSlaveAddr") { Source = cProduct });

            // Must be set before ExitLockMode runs, because ExitLockMode reads it to enable or
            // disable ConfigID.
            eCurrAuthority = cProduct.m_cUser.m_eAuthority;
            ExitLockMode();
            // Shows or hides the Modbus address row according to the product's own setting.
            ControlModbusNewsletterVisibility(cProduct.m_MbSlaveAddrType);
        }
        #region Public Method
        /// <summary>
        /// 控制ModbusRTU地址的可见性
        /// </summary>
        /// <param name="YesorNo"></param>
        public void ControlModbusNewsletterVisibility(CProductBase.ENUM_YesorNo_MbSlaveAddr YesorNo)
        {
            // Any value other than Yes collapses the row, so it takes no layout space.
            if (YesorNo == CProductBase.ENUM_YesorNo_MbSlaveAddr.Yes)
            {
                SetModbusNewsletter.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            SetModbusNewsletter.Visibility = System.Windows.Visibility.Collapsed;

        }


        #region Event

        /// <summary>
        /// 操作修改数据后触发Ushell的Visible与Dirty
        /// </summary>
        public event EventAfterModify EventHandler_AfterOpt;
        /// <summary>
        /// Takes no arguments, so listeners learn only that something was changed, not which value.
        /// </summary>
        public delegate void EventAfterModify();

        #endregion

        #region Mode

        /// <summary>
        /// 锁定此页面
        /// </summary>
        public void EnterLockMode()
        {
            // Only these two boxes are disabled; the Modbus address box keeps its current state.
            m_CommPassword.IsEnabled = false;
            ConfigID.IsEnabled = false;
        }
        /// <summary>
        /// 解锁此页面
        /// </summary>
        public void ExitLockMode()
        {
            // The password box is always re-enabled, but ConfigID only for an Admin user; any
            // other authority keeps it read-only even when the page is unlocked.
            m_CommPassword.IsEnabled = true;
            if (eCurrAuthority == CUserBase.ENUM_Authority.Admin)
            {
                ConfigID.IsEnabled = true;
            }
            else
            {
                ConfigID.IsEnabled = false;
            }
        }
        #endregion

        #endregion
        #region Private Method
        /// <summary>
        /// 鼠标失去焦点时检查模块编号的有效性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigID_LostFocus(object sender, RoutedEventArgs e)
        {
            // On failure the check has already shown its message, so here the box only needs
            // resetting to the text cached on focus.
            string str_Converted = ValueCheck_ConfigId();
            if (str_Converted == null)
            {
                ConfigID.Text = lastStr_ConfigID;
                return;
            }
            ConfigID.Text = str_Converted;
            EventHandler_AfterOpt();
        }

        /// <summary>
        /// 回车时检查模块编号的有效性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigID_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter triggers the check; every other key passes through untouched.
            if (e.Key == Key.Return)
            {
                if (ValueCheck_ConfigId() == null)
                {
                    ConfigID.Text = lastStr_ConfigID;
                    // Moving focus to DummyBox takes the caret out of the box after Enter, whether
                    // the value passed or not.
                    DummyBox.Focus();
                    return;
                }
                DummyBox.Focus();
                EventHandler_AfterOpt();
            }
        }
        /// <summary>
        /// 数据有效性检查
        /// </summary>
        private string ValueCheck_ConfigId()
        {
            // Returns the value as plain decimal text, or null if it is not an integer from 1 to
            // 255. For example, "007" becomes "7" and "0" fails the range test. "256" or "" make
            // Convert.ToByte throw, and the catch shows the same message.
            string str_RowData = ConfigID.Text;
            string str_Converted = null;
            try
            {
                var tmpInt = Convert.ToByte(str_RowData);
                if (tmpInt < 1 || tmpInt > 255)
                {
                    MessageBox.Show(this.TryFindResource("EnterCorrectNum255") as String);
                    return null;
                }
                str_Converted = Convert.ToString(tmpInt);
            }
            catch (Exception)
            {
                MessageBox.Show(this.TryFindResource("EnterCorrectNum255") as String);
                return null;
            }
            // A passed check raises the event itself, before the caller writes the converted text
            // back into the box.
            EventHandler_AfterOpt();
            return str_Converted;
        }

        /// <summary>
        /// 获得焦点时缓存模块编号编辑框数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigID_GotFocus(object sender, RoutedEventArgs e)
        {
            lastStr_ConfigID = ConfigID.Text;
        }

        /// <summary>
        /// 获得焦点时缓存通讯密码编辑框数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            // Cached so CommPassword_LostFocus and CommPassword_KeyDown can restore it on a bad
            // entry.
            lastStr_CommPassword = m_CommPassword.Text;

        }

        /// <summary>
        /// 失去焦点时检验通讯密码的有效性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            string str_Converted = ValueCheck_CommPassword();
            if (str_Converted == null)
            {
                m_CommPassword.Text = lastStr_CommPassword;
                return;
            }
            m_CommPassword.Text = str_Converted;
            EventHandler_AfterOpt();
        }

        /// <summary>
        /// 按下Enter键时检验通讯密码的有效性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                string str_Converted = ValueCheck_CommPassword();
                if (str_Converted == null)
                {
                    m_CommPassword.Text = lastStr_CommPassword;
                    DummyBox.Focus();
                    return;
                }
                m_CommPassword.Text = str_Converted;
                DummyBox.Focus();
                EventHandler_AfterOpt();
            }
        }

        /// <summary>
        /// 检查通讯密码的有效性
        /// </summary>
        private string ValueCheck_CommPassword()
        {
            // Accepts integers from 0 to 9999. Because the text is parsed as Int16, "40000" throws
            // an overflow, while "-5" parses but fails the range test; both show the same message.
            // Leading zeros are dropped, e.g. "0012" becomes "12".
            string str_RowData = m_CommPassword.Text;
            string str_Converted = null;
            try
            {
                var tmpInt = Convert.ToInt16(str_RowData);
                if (tmpInt > 9999 || tmpInt < 0)
                {
                    MessageBox.Show(this.TryFindResource("EnterCorrectNum9999") as String);
                    return null;
                }
                str_Converted = Convert.ToString(tmpInt);
            }
            catch (Exception)
            {
                MessageBox.Show(this.TryFindResource("EnterCorrectNum9999") as String);
                return null;
            }
            EventHandler_AfterOpt();
            return str_Converted;
        }
        /// <summary>
        /// 获得焦点时缓存MODBUS通讯地址编辑框数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ModbusNewsletter_GotFocus(object sender, RoutedEventArgs e)
        {
            lastStr_ModbusNewsletter = m_MbSlaveAddr.Text;
        }

        /// <summary>
        /// 失去焦点时检查MODBUS通讯地址数据的有效性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ModbusNewsletter_LostFocus(object sender, RoutedEventArgs e)
        {
            string str_Converted = ValueCheck_ModbusNewsletter();
            if (str_Converted == null)
            {
                m_MbSlaveAddr.Text = lastStr_ModbusNewsletter;
                return;
            }
            m_MbSlaveAddr.Text = str_Converted;
            EventHandler_AfterOpt();
        }

        /// <summary>
        /// Enter键按下时检查MODBUS通讯地址数据的有效性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ModbusNewsletter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                string str_Converted = ValueCheck_ModbusNewsletter();
                if (str_Converted == null)
                {
                    m_MbSlaveAddr.Text = lastStr_ModbusNewsletter;
                    DummyBox.Focus();
                    return;
                }
                m_MbSlaveAddr.Text = str_Converted;
                DummyBox.Focus();
                EventHandler_AfterOpt();
            }
        }

        /// <summary>
        /// 检查MODBUS通讯地址数据的有效性
        /// </summary>
        string ValueCheck_ModbusNewsletter()
        {
            string str_RowData = m_MbSlaveAddr.Text;
            string str_Converted = null;
            try
            {
                // Parsed as Int16 rather than byte, so zero and negative numbers reach the range
                // test below; the valid range is 1 to 255, e.g. "300" is rejected there.
                var tmpInt = Convert.ToInt16(str_RowData);
                if (tmpInt > 255 || tmpInt <= 0)
                {
                    MessageBox.Show(this.TryFindResource("EnterCorrectNum255") as String);
                    return null;
                }
                str_Converted = Convert.ToString(tmpInt);
            }
            catch (Exception)
            {
                MessageBox.Show(this.TryFindResource("EnterCorrectNum255") as String);
                return null;
            }
            EventHandler_AfterOpt();
            return str_Converted;
        }

        /// <summary>
        /// 单击后交出焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the empty background moves focus to DummyBox, so whichever edit box held
            // focus loses it.
            DummyBox.Focus();
        }
        #endregion


    }
}

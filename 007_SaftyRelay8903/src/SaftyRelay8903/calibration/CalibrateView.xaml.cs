/*
 * Builds the calibration screen in code. It has one titled group with five step controls (high and
 * low current, high and low voltage, save), a flash group with one write step, and an upload group
 * with one button. Each step control gets a numbered label, text boxes bound two-way to the shared
 * CDataCalibrate, an action method from CCommCalibrateApp, and a step index linked to the
 * CalibrateFlow guide. The guide's text lines are added in the same order as the controls, and the
 * guide goes into the grid last.
 */
using SyraLor.EntryDataBase;
using LocalTool.Tools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SaftyRelay8903.Calibration
{
    /// <summary>
    /// Interaction logic for CalibrateView.xaml
    /// </summary>
    public partial class CalibrateView : UserControl
    {

        private CCommCalibrateApp m_cCommCalibrateApp;
        private CDataCalibrate m_cDataCalibrate;
        private CalibrateFlow m_CalibrateFlow;

        /// <summary>
        /// Takes the data object from the app instead of creating one, so the text boxes and the
        /// comm code share a single instance.
        /// </summary>
        public CalibrateView(CCommCalibrateApp cCommCalibrateApp)
        {
            this.m_cCommCalibrateApp = cCommCalibrateApp;
            this.m_cDataCalibrate = cCommCalibrateApp.m_cDataCalibrate;
            this.m_CalibrateFlow = new CalibrateFlow();
            // InitializeComponent must run before init, because init adds children to
            // stackPanel_Ctrl and m_CalibrateGrid, which come from the XAML.
            InitializeComponent();
            init();
        }

        private void init()
        {
            // GetNewStepIndex advances m_step by 2 for each step, so steps A to F get 2, 4, 6, 8,
            // 10 and 12.
            int m_step = 0;
            int num_controlgroup = 0;

            // Guide lines are added in call order. This first one belongs to the group as a whole
            // and has no step control.
            m_CalibrateFlow.NewFlow("输出接100R电阻，用万用表测量输出");
            CCtrl_Calib_Titletip cCtrl_Calib_Titletip1 = new CCtrl_Calib_Titletip();
            cCtrl_Calib_Titletip1.m_strLableTitle = "输出标定";
            stackPanel_Ctrl.Children.Add(cCtrl_Calib_Titletip1);
            num_controlgroup++;
            // The label reads "group.sub.step". A gets 1.1.1 and B gets 1.1.2. num_subctrl then
            // rises and num_stop resets, giving 1.2.1 and 1.2.2 for voltage and 1.3.1 for save.
            int num_subctrl = 0;
            num_subctrl++;

            int num_stop = 0;

            //——————
            //高电流标定
            m_CalibrateFlow.NewFlow("点击标定电流高值,输入测量值");
            CCtrlCalib_Subset cCtrl_ItemA = new CCtrlCalib_Subset();
            cCtrl_ItemA.m_strBtnContent = "标定电流高值";
            cCtrl_ItemA.m_strLabelContent = string.Format("{0}.{1}.{2}", num_controlgroup, num_subctrl, ++num_stop);
            //添加自动绑定UI控件
            cCtrl_ItemA.NewTextBox("电流高位CH1:")
                .SetBinding(TextBox.TextProperty, new Binding("m_ao1_co_high")
                {                    
                    StringFormat = "f4",
                    Mode = BindingMode.TwoWay,
                    Source = m_cDataCalibrate
                });
            cCtrl_ItemA.NewTextBox("电流高位CH2:")
                .SetBinding(TextBox.TextProperty, new Binding("m_ao2_co_high")
                {                    
                    StringFormat = "f4",
                    Mode = BindingMode.TwoWay,
                    Source = m_cDataCalibrate
                });//添加自动绑定UI控件
            
          
            // Hands this step the app's high-current command, so the view itself sends nothing to
            // the device.
            cCtrl_ItemA.Event_StartCalib_Thread += m_cCommCalibrateApp.Cali_co_high;
            cCtrl_ItemA.m_step = GetNewStepIndex(ref m_step);
            // Every step control reports to the same guide through SetShowCount, each with its own
            // step index.
            cCtrl_ItemA.Dele_OperateCalibFlow += m_CalibrateFlow.SetShowCount;
            cCtrl_Calib_Titletip1.AddControl(cCtrl_ItemA);

            m_CalibrateFlow.NewFlow("点击标定电流低值,输入测量值");
            CCtrlCalib_Subset cCtrl_ItemB = new CCtrlCalib_Subset();
            cCtrl_ItemB.m_strBtnContent = "标定电流低值";
            cCtrl_ItemB.m_strLabelContent = string.Format("{0}.{1}.{2}", num_controlgroup, num_subctrl, ++num_stop);
            
            cCtrl_ItemB.NewTextBox("电流低位CH1:")
                .SetBinding(TextBox.TextProperty, new Binding("m_ao1_co_low")
                {
                    StringFormat = "f4",
                    Mode = BindingMode.TwoWay,
                    Source = m_cDataCalibrate
                });//添加自动绑定UI控件
            cCtrl_ItemB.NewTextBox("电流低位CH2:")
                .SetBinding(TextBox.TextProperty, new Binding("m_ao2_co_low")
                {
                    StringFormat = "f4",
                    Mode = BindingMode.TwoWay,
                    Source = m_cDataCalibrate
                });//添加自动绑定UI控件
                 

            cCtrl_ItemB.Event_StartCalib_Thread += m_cCommCalibrateApp.Cali_co_low;
            cCtrl_ItemB.m_step = GetNewStepIndex(ref m_step);
            cCtrl_ItemB.Dele_OperateCalibFlow += m_CalibrateFlow.SetShowCount;
            cCtrl_Calib_Titletip1.AddControl(cCtrl_ItemB);

            num_subctrl++;
            num_stop = 0;
            //——————
            //高电压标定
            m_CalibrateFlow.NewFlow("点击标定电压高值,输入测量值");
            CCtrlCalib_Subset cCtrl_ItemC = new CCtrlCalib_Subset();
            cCtrl_ItemC.m_strBtnContent = "标定电压高值";
            cCtrl_ItemC.m_strLabelContent = string.Format("{0}.{1}.{2}", num_controlgroup, num_subctrl, ++num_stop);

            cCtrl_ItemC.NewTextBox("电压高位CH1:")
                .SetBinding(TextBox.TextProperty, new Binding("m_ao1_vo_high")
                {
                    StringFormat = "f4",
                    Mode = BindingMode.TwoWay,
                    Source = m_cDataCalibrate
                });
            cCtrl_ItemC.NewTextBox("电压高位CH2:")
                .SetBinding(TextBox.TextProperty, new Binding("m_ao2_vo_high")
                {
                    StringFormat = "f4",
                    Mode = BindingMode.TwoWay,
                    Source = m_cDataCalibrate
                });

            cCtrl_ItemC.Event_StartCalib_Thread += m_cCommCalibrateApp.Cali_vo_high;
            cCtrl_ItemC.m_step = GetNewStepIndex(ref m_step);
            cCtrl_ItemC.Dele_OperateCalibFlow += m_CalibrateFlow.SetShowCount;
            cCtrl_Calib_Titletip1.AddControl(cCtrl_ItemC);

            m_CalibrateFlow.NewFlow("点击标定电压低值,输入测量值");
            CCtrlCalib_Subset cCtrl_ItemD = new CCtrlCalib_Subset();
            cCtrl_ItemD.m_strBtnContent = "标定电压低值";
            cCtrl_ItemD.m_strLabelContent = string.Format("{0}.{1}.{2}", num_controlgroup, num_subctrl, ++num_stop);

            cCtrl_ItemD.NewTextBox("电压低位CH1:")
                .SetBinding(TextBox.TextProperty, new Binding("m_ao1_vo_low")
                {
                    StringFormat = "f4",
                    Mode = BindingMode.TwoWay,
                    Source = m_cDataCalibrate
                });
            cCtrl_ItemD.NewTextBox("电压低位CH2:")
                .SetBinding(TextBox.TextProperty, new Binding("m_ao2_vo_low")
                {
                    StringFormat = "f4",
                    Mode = BindingMode.TwoWay,
                    Source = m_cDataCalibrate
                });
            
            cCtrl_ItemD.Event_StartCalib_Thread += m_cCommCalibrateApp.Cali_vo_low;
            cCtrl_ItemD.m_step = GetNewStepIndex(ref m_step);
            cCtrl_ItemD.Dele_OperateCalibFlow += m_CalibrateFlow.SetShowCount;
            cCtrl_Calib_Titletip1.AddControl(cCtrl_ItemD);

            num_subctrl++;
            num_stop = 0;

            m_CalibrateFlow.NewFlow("点击保存标定值");
            CCtrlCalib_Subset cCtrl_ItemE = new CCtrlCalib_Subset();
            cCtrl_ItemE.m_strBtnContent = "保存标定值";
            cCtrl_ItemE.m_strLabelContent = string.Format("{0}.{1}.{2}", num_controlgroup, num_subctrl, ++num_stop);
            // The save step has no text boxes. It sends whatever the four earlier steps' boxes
            // hold in the shared data object.
            cCtrl_ItemE.Event_StartCalib_Thread += m_cCommCalibrateApp.SaveCalibrationValue;
            cCtrl_ItemE.m_step = GetNewStepIndex(ref m_step);
            cCtrl_ItemE.Dele_OperateCalibFlow += m_CalibrateFlow.SetShowCount;
            cCtrl_Calib_Titletip1.AddControl(cCtrl_ItemE);

            
            // The flash group adds two guide lines around its title, while its single control gets
            // step 12.
            m_CalibrateFlow.NewFlow("确认所有需要的标定值已保存");
            CCtrl_Calib_Titletip cCtrl_Calib_Titletip2 = new CCtrl_Calib_Titletip();
            cCtrl_Calib_Titletip2.m_strLableTitle = "flash写入";
            stackPanel_Ctrl.Children.Add(cCtrl_Calib_Titletip2);
            m_CalibrateFlow.NewFlow("完成标定");
            CCtrlCalib_Subset cCtrl_ItemF = new CCtrlCalib_Subset();
            cCtrl_ItemF.m_strBtnContent = "写入Flash";
            cCtrl_ItemF.Event_StartCalib_Thread += m_cCommCalibrateApp.Comm_WriteIntoFlash;
            cCtrl_ItemF.m_step = GetNewStepIndex(ref m_step);
            cCtrl_ItemF.Dele_OperateCalibFlow += m_CalibrateFlow.SetShowCount;
            cCtrl_Calib_Titletip2.AddControl(cCtrl_ItemF);

            CCtrl_Calib_Titletip cCtrl_Calib_Titletip3 = new CCtrl_Calib_Titletip();
            cCtrl_Calib_Titletip3.m_strLableTitle = "上传标定系数";
            stackPanel_Ctrl.Children.Add(cCtrl_Calib_Titletip3);
            // The upload button sits outside the numbered flow: it has no step index and no link
            // to SetShowCount.
            CCtrlCalib_Subset cCtrl_ItemG = new CCtrlCalib_Subset();
            cCtrl_ItemG.m_strBtnContent = "上传";
            
            cCtrl_ItemG.Event_StartCalib_Thread += m_cCommCalibrateApp.CommUpload;
            cCtrl_Calib_Titletip3.AddControl(cCtrl_ItemG);
            //last
            m_CalibrateFlow.Margin = new Thickness(0, 4, 0, 0);
            m_CalibrateGrid.Children.Add(m_CalibrateFlow);

        }


        /// <summary>
        /// Adds 2 to the caller's counter through ref and returns the new value. Starting from 0,
        /// successive calls give 2, 4, 6 and so on.
        /// </summary>
        private int GetNewStepIndex(ref int oldIndex)
        {
            oldIndex += 2;
            return oldIndex;
        }


    }
}

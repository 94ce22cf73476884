/*
 * Defines the 8501 product. Its constructor fills the inherited identity fields and the palette
 * lists of module class names, with a limit of 18 function blocks and no analog ones. PortInit
 * appends the device's fixed input and output ports to a caller's collection, and each port
 * records which sensor or executor module types may attach to it. The factory overrides return new
 * 8501-specific compiler, checker, download, monitor and view objects. New_ICommConfigData needs
 * m_cUser to be set beforehand, and New_MonitorCtl needs monitor data objects of the 8501 types.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using SaftyRelay8903.Complier;
using SaftyRelay8903.CommUart;
using SaftyRelay8903.CommUart.Monitor;
using SaftyRelay8903.CommUart.DownloadUpload;
using SaftyRelay8903.Database;
using SaftyRelay8903.View.ModuleView;
using SaftyRelay8903.WorkviewOperation;


namespace SaftyRelay8903.Product
{
    public class CProduct_8501 : CProductBase
    {
        public CProduct_8501()
        {
            m_ConfigVer = "1.1.0";
            m_listStrOutputCHs = new List<string>();
            m_listStrInputCHs = new List<string>();
            m_InputAndOutputSpacing = 100;

            m_listStrInputCHs.Clear();
            m_listStrOutputCHs.Clear();

            m_CodeName =    "ID_CZSR8501";
            m_ModelCode = 0x15;

            m_ConfigID = 0x01; //单双通道 相同
            m_MbSlaveAddrType = ENUM_YesorNo_MbSlaveAddr.Yes;

            m_frequencyControl = true;

            //sensors
            m_ListStrSensors = new List<string>();
            m_ListStrFBs = new List<string>();
            m_ListStrOthers = new List<string>();
            m_ListStrExecutors = new List<string>();

            // The palette catalogs are plain strings naming module classes, so the C# compiler
            // does not check that a listed name matches a class.
            m_ListStrSensors.Add("CMod_Proximity");

            m_ListStrSensors.Add("CMod_Encoder");
            m_ListStrSensors.Add("CMod_Encoder_Direction");

            m_ListStrSensors.Add("CMod_E_Stop_Dual_Pulse");
            m_ListStrSensors.Add("CMod_E_Stop_Dual_NoPulse");
            m_ListStrSensors.Add("CMod_E_Stop_Single");

            m_ListStrSensors.Add("CMod_SafeDoor_Dual");
            m_ListStrSensors.Add("CMod_SafeDoor_Single");

            m_ListStrSensors.Add("CMod_MagneticSwitch");

            m_ListStrSensors.Add("CMod_Safety_Curtain");

            m_ListStrSensors.Add("CMod_DoubleHand");
            m_ListStrSensors.Add("CMod_HeartBeatSensor");
            m_ListStrSensors.Add("CMod_Selection");
            m_ListStrSensors.Add("CMod_ResetButton");


            //Executors
            m_ListStrExecutors.Add("CMod_ExecutorRelay");
            // Only two executor kinds exist: the relay for the paired output and the semiconductor
            // for the single outputs, matching the types PortInit allows.
            m_ListStrExecutors.Add("CMod_ExecutorSemiconductor");

            //FBs
            m_ListStrFBs.Add("CMod_DelayON");
            m_ListStrFBs.Add("CMod_DelayOFF");

            m_ListStrFBs.Add("CMod_And2");
            m_ListStrFBs.Add("CMod_And3");
            m_ListStrFBs.Add("CMod_Or2");
            m_ListStrFBs.Add("CMod_Or3");
            m_ListStrFBs.Add("CMod_Not");
            m_ListStrFBs.Add("CMod_Xnor2");
            m_ListStrFBs.Add("CMod_Xor2");

            m_ListStrFBs.Add("CMod_DoubleHandLogic");

            m_ListStrFBs.Add("CMod_ResetLogic_Rising");
            m_ListStrFBs.Add("CMod_ResetLogic_Falling");
            m_ListStrFBs.Add("CMod_ResetLogic_Automatic");

            m_ListStrFBs.Add("CMod_Frequency_Monitor");

            m_ListStrFBs.Add("CMod_Heartbeat_Monitor");

            //Others
            m_ListStrOthers.Add("CMod_Comment");

            // Limits for this model; the analog value of 0 repeats the base default.
            NumOfMaxFBs = 18;
            NumOfMaxAnalogFBs = 0;
        }

        /// <summary>
        /// Only appends and never clears, so calling it twice on the same collection duplicates
        /// every port. Ports are added in a fixed order of twelve: CH1 to CH4, the
        /// encoder-direction port, CH5, CH6, then OUT1/OUT2 and OUT3 to OUT6.
        /// </summary>
        public void PortInit(ref System.Collections.ObjectModel.ObservableCollection<CModuleBase> listPorts)
        {
            CModuleInputPort modInPort;
            
            //设置一个传感器参考列表，以通道1~通道4为基础
            List<Type> TempList1 = new List<Type>();
            // Each entry is the runtime type of a freshly constructed module, so each of these
            // constructors runs once here; CH1 to CH4 all receive this same List instance.
            TempList1.Add(new CMod_E_Stop_Single().GetType());
            TempList1.Add(new CMod_E_Stop_Dual_Pulse().GetType());
            TempList1.Add(new CMod_E_Stop_Dual_NoPulse().GetType());
            TempList1.Add(new CMod_SafeDoor_Dual().GetType());
            TempList1.Add(new CMod_SafeDoor_Single().GetType());
            TempList1.Add(new CMod_MagneticSwitch().GetType());
            TempList1.Add(new CMod_Safety_Curtain().GetType());
            TempList1.Add(new CMod_DoubleHand().GetType());
            TempList1.Add(new CMod_ResetButton().GetType());
            TempList1.Add(new CMod_HeartBeatSensor().GetType());

            //通道1~通道4 CH1~CH4
            modInPort = new CMod_Input_Boolean();
            modInPort.m_DisplayName = "CH1";
            // The index is 100 plus the port's position: 101 to 104 for CH1 to CH4, 105 for the
            // encoder-direction port, 106 for CH5 and 107 for CH6, so after CH4 the display number
            // and the index no longer line up.
            modInPort.m_IndexCalculate = (100 + 1);
            modInPort.SetSensorTypesSupported(TempList1);
            // The first argument repeats the display name and the other four are terminal labels;
            // CH1 uses In1/In2, and each later channel takes the next pair.
            modInPort.m_cPortInformation = new CPortInformation("CH1", "T1/T3", "In1", "T2/T4", "In2");
            listPorts.Add(modInPort);

            modInPort = new CMod_Input_Boolean();
            modInPort.m_DisplayName = "CH2";
            modInPort.m_IndexCalculate = (100 + 2);
            modInPort.m_cPortInformation = new CPortInformation("CH2", "T1/T3", "In3", "T2/T4", "In4");
            modInPort.SetSensorTypesSupported(TempList1);
            listPorts.Add(modInPort);

            modInPort = new CMod_Input_Boolean();
            modInPort.m_DisplayName = "CH3";
            modInPort.m_IndexCalculate = (100 + 3);
            modInPort.m_cPortInformation = new CPortInformation("CH3", "T1/T3", "In5", "T2/T4", "In6");
            modInPort.SetSensorTypesSupported(TempList1);
            listPorts.Add(modInPort);

            modInPort = new CMod_Input_Boolean();
            modInPort.m_DisplayName = "CH4";
            modInPort.m_IndexCalculate = (100 + 4);
            modInPort.m_cPortInformation = new CPortInformation("CH4", "T1/T3", "In7", "T2/T4", "In8");
            modInPort.SetSensorTypesSupported(TempList1);
            listPorts.Add(modInPort);

            //通道编码器 Encoder-Direction
            modInPort = new CMod_Input_Boolean();
            // This port has no display name and accepts only the encoder-direction sensor; its
            // labels are the same sin/cos set as CH6.
            modInPort.m_DisplayName = "";
            modInPort.m_IndexCalculate = (100 + 5);
            modInPort.SetSensorTypesSupported(new List<Type>() { new CMod_Encoder_Direction().GetType() });
            modInPort.m_cPortInformation = new CPortInformation("", "sin+", "sin-", "cos+", "cos-");
            listPorts.Add(modInPort);

            //通道接近开关 Proximity
            modInPort = new CMod_Input_Boolean();
            modInPort.m_DisplayName = "CH5";
            modInPort.m_IndexCalculate = (100 + 6);
            modInPort.SetSensorTypesSupported(new List<Type>() { new CMod_Proximity().GetType() });
            // The proximity channel has labels only in the second and fourth slots; the others are
            // empty strings.
            modInPort.m_cPortInformation = new CPortInformation("CH5", "", "Pi1", "", "Pi2");
            listPorts.Add(modInPort);

            //通道编码器 Encoder
            modInPort = new CMod_Input_Boolean();
            modInPort.m_DisplayName = "CH6";
            modInPort.m_IndexCalculate = (100 + 7);
            modInPort.SetSensorTypesSupported(new List<Type>() { new CMod_Encoder().GetType() });
            modInPort.m_cPortInformation = new CPortInformation("CH6", "sin+", "sin-", "cos+", "cos-");
            listPorts.Add(modInPort);

            CModuleOutputPort modOutPort;

            //输出 OUT1/OUT2
            modOutPort = new CMod_OutputBoolean();
            modOutPort.m_DisplayName = "OUT1/OUT2";
            // m_OutputPortNo is a bit mask with one bit per output: 3 sets bits 0 and 1, so this
            // single port covers OUT1 and OUT2 together, and only the relay executor may attach to
            // it.
            modOutPort.m_OutputPortNo = 3;
            //0000 0011
            modOutPort.m_cPortInformation = new CPortInformation("OUT1/OUT2", "13", "14", "23", "24");
            modOutPort.SetExecutorTypesSupported(new List<Type>() { new CMod_ExecutorRelay().GetType() });
            listPorts.Add(modOutPort);

            //输出 OUT3
            modOutPort = new CMod_OutputBoolean();
            modOutPort.m_DisplayName = "OUT3";
            // OUT3 to OUT6 use 4, 8, 16 and 32, setting bits 2 to 5 one at a time, and each of
            // them accepts only the semiconductor executor.
            modOutPort.m_OutputPortNo = 4;
            //0000 0100
            modOutPort.m_cPortInformation = new CPortInformation("OUT3", "P+", "", "", "34");
            modOutPort.SetExecutorTypesSupported(new List<Type>() { new CMod_ExecutorSemiconductor().GetType() });
            listPorts.Add(modOutPort);

            //输出 OUT4
            modOutPort = new CMod_OutputBoolean();
            modOutPort.m_DisplayName = "OUT4";
            modOutPort.m_OutputPortNo = 8;
            modOutPort.m_cPortInformation = new CPortInformation("OUT4", "P+", "", "", "44");
            //0000 1000
            modOutPort.SetExecutorTypesSupported(new List<Type>() { new CMod_ExecutorSemiconductor().GetType() });
            listPorts.Add(modOutPort);

            //输出 OUT5
            modOutPort = new CMod_OutputBoolean();
            modOutPort.m_DisplayName = "OUT5";
            modOutPort.m_OutputPortNo = 16;
            modOutPort.m_cPortInformation = new CPortInformation("OUT5", "P+", "", "", "54");
            //0001 0000
            modOutPort.SetExecutorTypesSupported(new List<Type>() { new CMod_ExecutorSemiconductor().GetType() });
            listPorts.Add(modOutPort);

            //输出 OUT6
            modOutPort = new CMod_OutputBoolean();
            modOutPort.m_DisplayName = "OUT6";
            modOutPort.m_OutputPortNo = 32;
            modOutPort.m_cPortInformation = new CPortInformation("OUT6", "P+", "", "", "64");
            //0010 0000
            modOutPort.SetExecutorTypesSupported(new List<Type>() { new CMod_ExecutorSemiconductor().GetType() });
            listPorts.Add(modOutPort);
        }


        public override UserControl New_MonitorCtl(ICommData_MonitorOperate cData_Operate, ICommData_MonitorStatus cData_Status)
        {
            // Both arguments must be the 8501 concrete types; any other combination, including
            // null for either, falls through to return null.
            if (cData_Operate is CCommData_MonitorOperate_8501 &&
                cData_Status is CCommData_MonitorStatus_8501)
            {
                return new MonitorCtl_8501(this, cData_Operate as CCommData_MonitorOperate_8501, cData_Status as CCommData_MonitorStatus_8501);

            }
            return null;
        }

        public override ICommData_Config New_ICommConfigData()
        {
            CCommData_Config_8501_8502 CCommData_Config = new CCommData_Config_8501_8502();
            // Admin and Engr users get the fixed local password 0xAAAA. Anyone else sends their
            // own password, which SetUser may already have overwritten. m_cUser must be assigned
            // before this call.
            if (m_cUser.m_eAuthority == SafConfigExInterface.classUser.CUserBase.ENUM_Authority.Admin || m_cUser.m_eAuthority == SafConfigExInterface.classUser.CUserBase.ENUM_Authority.Engr)
            {
                CCommData_Config.m_LocalPassword = 0xAAAA;
            }
            else
            {
                CCommData_Config.m_LocalPassword = this.m_cUser.m_CommPassword;
            }

            return CCommData_Config;
        }

        /// <summary>
        /// 在线下载
        /// </summary>
        /// <returns></returns>
        public override ICommConfigApp New_ICommConfigApp()
        {
            // Returns a new download and upload object on each call; nothing is cached.
            return new CCommConfigApp_8501();
        }

        public override IComplier New_IComplier()
        {
            return new CComplier_8501();
        }

        public override ICheckBeforeComplie New_ICheckBeforeComplie()
        {
            return new CCheckBeforeComplie_8501();
        }

        public override ICommData_MonitorOperate New_ICommData_MonitorOperate()
        {
            // Monitor data factories; New_MonitorCtl builds a control only from objects of exactly
            // these types.
            return new CCommData_MonitorOperate_8501();
        }

        public override ICommData_MonitorStatus New_ICommData_MonitorStatus()
        {
            return new CCommData_MonitorStatus_8501();
        }

        public override IModuleView New_IModuleView(CCanvasEngine cCanvasEngine)
        {
            // The view receives this product and the canvas engine passed in by the caller.
            return new ModuleView_8501(this, cCanvasEngine);
        }
    }
}

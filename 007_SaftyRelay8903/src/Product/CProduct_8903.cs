/*
 * Describes the 8903 product variant to the configuration tool. The constructor sets its identity
 * codes and the palette lists of placeable module class names, and it allows 24 function blocks
 * with no analog ones. PortInit appends ten input channels that accept the same sensors, plus four
 * semiconductor outputs, to a collection the caller owns. Each New_ factory returns an
 * 8903-specific class: monitor control, communication data, config app, compiler, pre-compile
 * checker and module view. New_MonitorCtl accepts only the data types that
 * New_ICommData_MonitorOperate and New_ICommData_MonitorStatus create, and New_ICommConfigData
 * reads m_cUser, which must be set beforehand.
 */
using Newtonsoft.Json;
using SafConfigExInterface.classUser;
using SaftyRelay8903.CommUart;
using SaftyRelay8903.CommUart.DownloadUpload;
using SaftyRelay8903.CommUart.Monitor;
using SaftyRelay8903.Complier;
using SaftyRelay8903.Database;
using SaftyRelay8903.View.ModuleView;
using SaftyRelay8903.WorkviewOperation;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace SaftyRelay8903.Product
{
    public class CProduct_8903 : CProductBase
    {
        #region ── 构造与初始化 ──────────────────────────────────────────

        public CProduct_8903() : base()
        {
            // The configuration version string matches the 8502's.
            m_ConfigVer = "1.1.0";
            m_listStrOutputCHs = new List<string>();
            m_listStrInputCHs = new List<string>();
            m_InputAndOutputSpacing = 100;

            m_listStrInputCHs.Clear();
            m_listStrOutputCHs.Clear();
            // The code name and model code 6 identify this product; the 8502 uses model code 22.
            m_CodeName = "ID_LANTEREX8903";
            m_ModelCode = 6;
            m_ConfigID = 1;
            // The slave-address option is No and frequency control is off, the opposite of the
            // 8502 settings.
            m_MbSlaveAddrType = ENUM_YesorNo_MbSlaveAddr.No;
            m_frequencyControl = false;

            m_ListStrSensors   = new List<string>();
            m_ListStrFBs       = new List<string>();
            m_ListStrOthers    = new List<string>();
            m_ListStrExecutors = new List<string>();

            // These ten sensor types are the same set PortInit allows on every input channel,
            // listed here in a different order, with the dual pulsed emergency stop first instead
            // of the single one.
            m_ListStrSensors.Add("CMod_E_Stop_Dual_Pulse");
            m_ListStrSensors.Add("CMod_E_Stop_Dual_NoPulse");
            m_ListStrSensors.Add("CMod_E_Stop_Single");
            m_ListStrSensors.Add("CMod_SafeDoor_Dual");
            m_ListStrSensors.Add("CMod_SafeDoor_Single");
            m_ListStrSensors.Add("CMod_MagneticSwitch");
            m_ListStrSensors.Add("CMod_Safety_Curtain");
            m_ListStrSensors.Add("CMod_DoubleHand");
            m_ListStrSensors.Add("CMod_ResetButton");
            m_ListStrSensors.Add("CMod_HeartBeatSensor");

            // Only the semiconductor executor is offered, matching the four outputs, which accept
            // no other executor type.
            m_ListStrExecutors.Add("CMod_ExecutorSemiconductor");

            // Fifteen function-block types are offered. Compared with the 8502, this list adds
            // two-hand logic, frequency output and heartbeat monitor, and drops the frequency
            // monitor and both linearization blocks.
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
            m_ListStrFBs.Add("CMod_FrequencyOutput");
            m_ListStrFBs.Add("CMod_Heartbeat_Monitor");

            m_ListStrOthers.Add("CMod_Comment");

            // The limits are 24 function blocks and no analog ones, consistent with an executor
            // list that has no analog types.
            NumOfMaxFBs = 24;
            NumOfMaxAnalogFBs = 0;
        }

        /// <summary>
        /// Appends fourteen ports to listPorts without clearing it: inputs CH1 to CH10, then
        /// outputs OUT1 to OUT4. A second call on the same collection duplicates them all. The ref
        /// parameter is never reassigned.
        /// </summary>
        public void PortInit(ref ObservableCollection<CModuleBase> listPorts)
        {
            CModuleInputPort       cMod_InputBoolean;
            CModuleOutputPort      cMod_OutputBoolean;
            // This single list object is filled once and handed to all ten inputs, so every input
            // channel is set up with the same ten sensor types.
            List<System.Type>      listInputSensors = new List<System.Type>();

            listInputSensors.Add(new CMod_E_Stop_Single().GetType());
            listInputSensors.Add(new CMod_E_Stop_Dual_Pulse().GetType());
            listInputSensors.Add(new CMod_E_Stop_Dual_NoPulse().GetType());
            listInputSensors.Add(new CMod_SafeDoor_Dual().GetType());
            listInputSensors.Add(new CMod_SafeDoor_Single().GetType());
            listInputSensors.Add(new CMod_MagneticSwitch().GetType());
            listInputSensors.Add(new CMod_Safety_Curtain().GetType());
            listInputSensors.Add(new CMod_DoubleHand().GetType());
            listInputSensors.Add(new CMod_ResetButton().GetType());
            listInputSensors.Add(new CMod_HeartBeatSensor().GetType());

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName  = "CH1";
            // m_IndexCalculate runs from 101 to 110 in channel order, which is 100 plus the
            // channel number; CH7, for example, gets 107.
            cMod_InputBoolean.m_IndexCalculate = 101;
            cMod_InputBoolean.SetSensorTypesSupported(listInputSensors);
            // Every input shares T1/T3 and T2/T4 as two of its labels. Its own terminals are
            // In(2n-1) and In(2n), so CH1 gets In1 and In2, and CH5 gets In9 and In10.
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH1", "T1/T3", "In1", "T2/T4", "In2");
            listPorts.Add(cMod_InputBoolean);

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "CH2";
            cMod_InputBoolean.m_IndexCalculate = 102;
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH2", "T1/T3", "In3", "T2/T4", "In4");
            cMod_InputBoolean.SetSensorTypesSupported(listInputSensors);
            listPorts.Add(cMod_InputBoolean);

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "CH3";
            cMod_InputBoolean.m_IndexCalculate = 103;
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH3", "T1/T3", "In5", "T2/T4", "In6");
            cMod_InputBoolean.SetSensorTypesSupported(listInputSensors);
            listPorts.Add(cMod_InputBoolean);

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "CH4";
            cMod_InputBoolean.m_IndexCalculate = 104;
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH4", "T1/T3", "In7", "T2/T4", "In8");
            cMod_InputBoolean.SetSensorTypesSupported(listInputSensors);
            listPorts.Add(cMod_InputBoolean);

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "CH5";
            cMod_InputBoolean.m_IndexCalculate = 105;
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH5", "T1/T3", "In9", "T2/T4", "In10");
            cMod_InputBoolean.SetSensorTypesSupported(listInputSensors);
            listPorts.Add(cMod_InputBoolean);

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "CH6";
            cMod_InputBoolean.m_IndexCalculate = 106;
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH6", "T1/T3", "In11", "T2/T4", "In12");
            cMod_InputBoolean.SetSensorTypesSupported(listInputSensors);
            listPorts.Add(cMod_InputBoolean);

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "CH7";
            cMod_InputBoolean.m_IndexCalculate = 107;
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH7", "T1/T3", "In13", "T2/T4", "In14");
            cMod_InputBoolean.SetSensorTypesSupported(listInputSensors);
            listPorts.Add(cMod_InputBoolean);

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "CH8";
            cMod_InputBoolean.m_IndexCalculate = 108;
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH8", "T1/T3", "In15", "T2/T4", "In16");
            cMod_InputBoolean.SetSensorTypesSupported(listInputSensors);
            listPorts.Add(cMod_InputBoolean);

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "CH9";
            cMod_InputBoolean.m_IndexCalculate = 109;
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH9", "T1/T3", "In17", "T2/T4", "In18");
            cMod_InputBoolean.SetSensorTypesSupported(listInputSensors);
            listPorts.Add(cMod_InputBoolean);

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "CH10";
            cMod_InputBoolean.m_IndexCalculate = 110;
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH10", "T1/T3", "In19", "T2/T4 ", "In20");
            cMod_InputBoolean.SetSensorTypesSupported(listInputSensors);
            listPorts.Add(cMod_InputBoolean);

            // The output port numbers double from one output to the next, giving 4, 8, 16 and 32
            // for OUT1 to OUT4. The last terminal label is the output number followed by 4, so
            // OUT3 gets 34.
            cMod_OutputBoolean = new CMod_OutputBoolean();
            cMod_OutputBoolean.m_DisplayName  = "OUT1";
            cMod_OutputBoolean.m_OutputPortNo = 4;
            cMod_OutputBoolean.m_cPortInformation = new CPortInformation("OUT1", "P+", "", "", "14");
            cMod_OutputBoolean.SetExecutorTypesSupported(new List<System.Type>
            { new CMod_ExecutorSemiconductor().GetType() });
            listPorts.Add(cMod_OutputBoolean);

            cMod_OutputBoolean = new CMod_OutputBoolean();
            cMod_OutputBoolean.m_DisplayName  = "OUT2";
            cMod_OutputBoolean.m_OutputPortNo = 8;
            cMod_OutputBoolean.SetExecutorTypesSupported(new List<System.Type>
            { new CMod_ExecutorSemiconductor().GetType() });
            cMod_OutputBoolean.m_cPortInformation = new CPortInformation("OUT2", "P+", "", "", "24");
            listPorts.Add(cMod_OutputBoolean);

            cMod_OutputBoolean = new CMod_OutputBoolean();
            cMod_OutputBoolean.m_DisplayName  = "OUT3";
            cMod_OutputBoolean.m_OutputPortNo = 16;
            cMod_OutputBoolean.SetExecutorTypesSupported(new List<System.Type>
            { new CMod_ExecutorSemiconductor().GetType() });
            cMod_OutputBoolean.m_cPortInformation = new CPortInformation("OUT3", "P+", "", "", "34");
            listPorts.Add(cMod_OutputBoolean);

            cMod_OutputBoolean = new CMod_OutputBoolean();
            cMod_OutputBoolean.m_DisplayName  = "OUT4";
            cMod_OutputBoolean.m_OutputPortNo = 32;
            cMod_OutputBoolean.m_cPortInformation = new CPortInformation("OUT4", "P+", "", "", "44");
            cMod_OutputBoolean.SetExecutorTypesSupported(new List<System.Type>
            { new CMod_ExecutorSemiconductor().GetType() });
            listPorts.Add(cMod_OutputBoolean);
        }

        #endregion

        #region ── New 系列 ──────────────────────────────────────────────

        public override UserControl New_MonitorCtl(
            ICommData_MonitorOperate cData_Operate,
            ICommData_MonitorStatus  cData_Status)
        {
            // Builds the monitor control only when both arguments are the 8903 data types. Any
            // other pair, including null, returns null.
            if (cData_Operate is CCommData_MonitorOperate_8903
                && cData_Status is CCommData_MonitorStatus_8903)
            {
                return new MonitorCtl_8903(
                    this,
                    cData_Operate as CCommData_MonitorOperate_8903,
                    cData_Status  as CCommData_MonitorStatus_8903);
            }
            return null;
        }

        public override ICommData_Config New_ICommConfigData()
        {
            // Admin and SuperAdmin users get the fixed password 43690, and other users get their
            // m_CommPassword. As in the 8502 version, m_cUser must not be null.
            CCommData_Config_8903 cCommData_Config = new CCommData_Config_8903();
            if (m_cUser.m_eAuthority == CUserBase.ENUM_Authority.SuperAdmin
                || m_cUser.m_eAuthority == CUserBase.ENUM_Authority.Admin)
            {
                cCommData_Config.m_LocalPassword = 43690;
            }
            else
            {
                cCommData_Config.m_LocalPassword = m_cUser.m_CommPassword;
            }
            return cCommData_Config;
        }

        public override ICommConfigApp New_ICommConfigApp()
        {
            // The config app, compiler and checker are all 8903 classes, whereas the 8502 reuses
            // 8501 classes for its config app and compiler.
            return new CCommConfigApp_8903();
        }

        public override IComplier New_IComplier()
        {
            return new CComplier_8903();
        }

        public override ICheckBeforeComplie New_ICheckBeforeComplie()
        {
            return new CCheckBeforeComplie_8903();
        }

        public override ICommData_MonitorOperate New_ICommData_MonitorOperate()
        {
            // Returns the operate data type that New_MonitorCtl requires before it will build a
            // control.
            return new CCommData_MonitorOperate_8903();
        }

        public override ICommData_MonitorStatus New_ICommData_MonitorStatus()
        {
            // Returns the status data type that New_MonitorCtl requires alongside the operate
            // data.
            return new CCommData_MonitorStatus_8903();
        }

        public override IModuleView New_IModuleView(CCanvasEngine cCanvasEngine)
        {
            // Hands this product to the 8903 module view together with the canvas engine.
            return new ModuleView_8903(this, cCanvasEngine);
        }

        #endregion
    }
}

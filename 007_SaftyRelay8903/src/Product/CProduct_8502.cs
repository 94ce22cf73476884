/*
 * Describes the 8502 product variant to the configuration tool. The constructor sets its identity
 * codes, fills the palette lists of module class names that may be placed, and sets caps on
 * function blocks. PortInit appends the fixed physical input and output ports to a collection the
 * caller owns. The New_ factories pair this product with its monitor view, communication data,
 * compiler, pre-compile checker and module view, and several of them reuse 8501 classes.
 * New_MonitorCtl accepts only the data objects that New_ICommData_MonitorOperate and
 * New_ICommData_MonitorStatus create, and New_ICommConfigData reads m_cUser, so m_cUser must be
 * set before that call.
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
    public class CProduct_8502 : CProductBase
    {
        #region ── 构造与初始化 ──────────────────────────────────────────

        public CProduct_8502() : base()
        {
            // The configuration version string is "1.1.0", the same value the 8903 product uses.
            m_ConfigVer = "1.1.0";
            // The input and output channel name lists start empty, and PortInit does not add to
            // them.
            m_listStrOutputCHs = new List<string>();
            m_listStrInputCHs = new List<string>();
            m_InputAndOutputSpacing = 100;

            m_listStrInputCHs.Clear();
            m_listStrOutputCHs.Clear();
            m_CodeName = "ID_LANTEREX8502";
            // Model code 22 tells this product apart from the 8903, which uses 6.
            m_ModelCode = 22;
            m_ConfigID = 1;
            // The slave-address option is Yes and frequency control is on; the 8903 sets both the
            // other way.
            m_MbSlaveAddrType = ENUM_YesorNo_MbSlaveAddr.Yes;
            m_frequencyControl = true;

            // The four palette lists hold module class names as plain strings, not types.
            m_ListStrSensors   = new List<string>();
            m_ListStrFBs       = new List<string>();
            m_ListStrOthers    = new List<string>();
            m_ListStrExecutors = new List<string>();

            // The sensors offered here are exactly the ones PortInit allows on the inputs:
            // proximity on CH1, encoder on CH2, reset button on CH3 and encoder direction on the
            // unnamed fourth input.
            m_ListStrSensors.Add("CMod_Proximity");
            m_ListStrSensors.Add("CMod_Encoder");
            m_ListStrSensors.Add("CMod_Encoder_Direction");
            m_ListStrSensors.Add("CMod_ResetButton");

            // Relay, semiconductor and the two analog executors cover every executor type the five
            // output ports accept.
            m_ListStrExecutors.Add("CMod_ExecutorRelay");
            m_ListStrExecutors.Add("CMod_ExecutorSemiconductor");
            m_ListStrExecutors.Add("CMod_ExecutorAnalogCurrent");
            m_ListStrExecutors.Add("CMod_ExecutorAnalogVoltage");

            // Fifteen function-block types are offered, including the frequency monitor and two
            // linearization blocks that the 8903 does not list.
            m_ListStrFBs.Add("CMod_DelayON");
            m_ListStrFBs.Add("CMod_DelayOFF");
            m_ListStrFBs.Add("CMod_And2");
            m_ListStrFBs.Add("CMod_And3");
            m_ListStrFBs.Add("CMod_Or2");
            m_ListStrFBs.Add("CMod_Or3");
            m_ListStrFBs.Add("CMod_Not");
            m_ListStrFBs.Add("CMod_Xnor2");
            m_ListStrFBs.Add("CMod_Xor2");
            m_ListStrFBs.Add("CMod_ResetLogic_Rising");
            m_ListStrFBs.Add("CMod_ResetLogic_Falling");
            m_ListStrFBs.Add("CMod_ResetLogic_Automatic");
            m_ListStrFBs.Add("CMod_Frequency_Monitor");
            m_ListStrFBs.Add("CMod_Linearization_Current");
            m_ListStrFBs.Add("CMod_Linearization_Voltage");

            m_ListStrOthers.Add("CMod_Comment");

            // The limits are 18 function blocks and 2 analog ones, against 24 and 0 on the 8903,
            // which has no analog outputs.
            NumOfMaxFBs = 18;
            NumOfMaxAnalogFBs = 2;
        }

        /// <summary>
        /// Appends nine ports to the end of listPorts without clearing it: four inputs, then five
        /// outputs. Calling it twice on the same collection duplicates every port. The ref
        /// parameter is never reassigned, so the caller's collection is changed in place.
        /// </summary>
        public void PortInit(ref ObservableCollection<CModuleBase> listPorts)
        {
            CModuleInputPort       cMod_InputBoolean;
            CModuleOutputPort      cMod_OutputBoolean;

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName  = "CH1";
            // The m_IndexCalculate values on the four inputs are 106, 107, 101 and 105. They are
            // not in channel order, so each input carries its own fixed value rather than one
            // derived from its position.
            cMod_InputBoolean.m_IndexCalculate = 106;
            cMod_InputBoolean.SetSensorTypesSupported(new List<System.Type>
            { new CMod_Proximity().GetType() });
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH1", "", "Pi1", "", "Pi2");
            listPorts.Add(cMod_InputBoolean);

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "CH2";
            cMod_InputBoolean.m_IndexCalculate = 107;
            cMod_InputBoolean.SetSensorTypesSupported(new List<System.Type>
            { new CMod_Encoder().GetType() });
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH2", "sin+", "sin-", "cos+", "cos-");
            listPorts.Add(cMod_InputBoolean);

            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "CH3";
            cMod_InputBoolean.m_IndexCalculate = 101;
            cMod_InputBoolean.SetSensorTypesSupported(new List<System.Type>
            { new CMod_ResetButton().GetType() });
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("CH3", "T1", "In1", "T2", "In2");
            listPorts.Add(cMod_InputBoolean);

            // The fourth input has an empty display name and the same sin/cos labels as CH2, and
            // it accepts only the encoder-direction sensor.
            cMod_InputBoolean = new CMod_Input_Boolean();
            cMod_InputBoolean.m_DisplayName = "";
            cMod_InputBoolean.m_IndexCalculate = 105;
            cMod_InputBoolean.SetSensorTypesSupported(new List<System.Type>
            { new CMod_Encoder_Direction().GetType() });
            cMod_InputBoolean.m_cPortInformation = new CPortInformation("", "sin+", "sin-", "cos+", "cos-");
            listPorts.Add(cMod_InputBoolean);

            // This is the one port named for two outputs, and its m_OutputPortNo of 3 (1 + 2) is
            // the only one here that is not a power of two. OUT3, OUT4, AOUT1 and AOUT2 use 4, 8,
            // 64 and 128.
            cMod_OutputBoolean = new CMod_OutputBoolean();
            cMod_OutputBoolean.m_DisplayName  = "OUT1/OUT2";
            cMod_OutputBoolean.m_OutputPortNo = 3;
            cMod_OutputBoolean.m_cPortInformation = new CPortInformation("OUT1/OUT2", "13", "14", "23", "24");
            cMod_OutputBoolean.SetExecutorTypesSupported(new List<System.Type>
            { new CMod_ExecutorRelay().GetType() });
            listPorts.Add(cMod_OutputBoolean);

            cMod_OutputBoolean = new CMod_OutputBoolean();
            cMod_OutputBoolean.m_DisplayName  = "OUT3";
            cMod_OutputBoolean.m_OutputPortNo = 4;
            cMod_OutputBoolean.m_cPortInformation = new CPortInformation("OUT3", "P+", "", "", "34");
            cMod_OutputBoolean.SetExecutorTypesSupported(new List<System.Type>
            { new CMod_ExecutorSemiconductor().GetType() });
            listPorts.Add(cMod_OutputBoolean);

            cMod_OutputBoolean = new CMod_OutputBoolean();
            cMod_OutputBoolean.m_DisplayName  = "OUT4";
            cMod_OutputBoolean.m_OutputPortNo = 8;
            cMod_OutputBoolean.m_cPortInformation = new CPortInformation("OUT4", "P+", "", "", "44");
            cMod_OutputBoolean.SetExecutorTypesSupported(new List<System.Type>
            { new CMod_ExecutorSemiconductor().GetType() });
            listPorts.Add(cMod_OutputBoolean);

            // Both analog outputs accept either a current or a voltage executor, yet they are
            // still created as CMod_OutputBoolean.
            cMod_OutputBoolean = new CMod_OutputBoolean();
            cMod_OutputBoolean.m_DisplayName  = "AOUT1";
            cMod_OutputBoolean.m_OutputPortNo = 64;
            cMod_OutputBoolean.m_cPortInformation = new CPortInformation("AOUT1", "A1+", "", "", "A1-");
            cMod_OutputBoolean.SetExecutorTypesSupported(new List<System.Type>
            { new CMod_ExecutorAnalogCurrent().GetType(), new CMod_ExecutorAnalogVoltage().GetType() });
            listPorts.Add(cMod_OutputBoolean);

            cMod_OutputBoolean = new CMod_OutputBoolean();
            cMod_OutputBoolean.m_DisplayName  = "AOUT2";
            cMod_OutputBoolean.m_OutputPortNo = 128;
            cMod_OutputBoolean.m_cPortInformation = new CPortInformation("AOUT2", "A2+", "", "", "A2-");
            cMod_OutputBoolean.SetExecutorTypesSupported(new List<System.Type>
            { new CMod_ExecutorAnalogCurrent().GetType(), new CMod_ExecutorAnalogVoltage().GetType() });
            listPorts.Add(cMod_OutputBoolean);
        }

        #endregion

        #region ── New 系列 ──────────────────────────────────────────────

        /// <summary>
        /// Builds the monitor control only when both arguments are the 8501 data types. Any other
        /// pair, including null, fails the is checks and returns null, so callers must handle a
        /// null result.
        /// </summary>
        public override UserControl New_MonitorCtl(
            ICommData_MonitorOperate cData_Operate,
            ICommData_MonitorStatus  cData_Status)
        {
            if (cData_Operate is CCommData_MonitorOperate_8501
                && cData_Status is CCommData_MonitorStatus_8501)
            {
                return new MonitorCtl_8502(
                    this,
                    cData_Operate as CCommData_MonitorOperate_8501,
                    cData_Status  as CCommData_MonitorStatus_8501);
            }
            return null;
        }

        public override ICommData_Config New_ICommConfigData()
        {
            // Admin and SuperAdmin users get the fixed local password 43690, and every other
            // authority level gets the user's own m_CommPassword. m_cUser is dereferenced without
            // a null check.
            CCommData_Config_8501_8502 cCommData_Config = new CCommData_Config_8501_8502();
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
            // The config app, compiler and both monitor data factories reuse 8501 classes, while
            // the checker, monitor control and module view are 8502 classes.
            return new CCommConfigApp_8501();
        }

        public override IComplier New_IComplier()
        {
            return new CComplier_8501();
        }

        public override ICheckBeforeComplie New_ICheckBeforeComplie()
        {
            // The pre-compile check is specific to 8502, even though compiling goes through
            // CComplier_8501.
            return new CCheckBeforeComplie_8502();
        }

        public override ICommData_MonitorOperate New_ICommData_MonitorOperate()
        {
            return new CCommData_MonitorOperate_8501();
        }

        public override ICommData_MonitorStatus New_ICommData_MonitorStatus()
        {
            return new CCommData_MonitorStatus_8501();
        }

        public override IModuleView New_IModuleView(CCanvasEngine cCanvasEngine)
        {
            // Hands this product to the module view together with the canvas engine.
            return new ModuleView_8502(this, cCanvasEngine);
        }

        #endregion
    }
}

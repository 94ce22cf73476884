/*
 * Describes the 8902-2A product variant: model code 3, config ID 1, and a Modbus slave address.
 * Its inputs, single relay output, module lists and function-block limit of 18 match those set for
 * the 8901-2A. Its monitor factory returns the 8902-2A monitor control, and it reuses the 8901
 * communication, compiler and check classes. It is exported to MEF as IProduct, and
 * New_ICommConfigData needs SetUser to have run first because it reads m_cUser.
 */
using LocalTool;
using SafConfigExInterface.classUser;
using SafConfigExInterface.InterfaceProduct;
using SaftyRelay8901.CommUart;
using SaftyRelay8901.CommUart.Monitor;
using SaftyRelay8901.Complier;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace SaftyRelay8901.Product
{
    /// <summary>
    /// Exported so that a MEF container lists this model among the available products.
    /// </summary>
    [Export(typeof(IProduct))]
    public class CProduct_8902_2A : CProductBase
    {

        public CProduct_8902_2A()
        {
            this.m_ConfigVer = "1.1.0";               // 设定机型
            this.m_listStrOutputCHs = new List<string>();
            this.m_listStrInputCHs = new List<string>();
            this.m_InputAndOutputSpacing = 120;
            this.m_listStrInputCHs.Clear();
            this.m_listStrOutputCHs.Clear();
            // Model code 3 and a Yes slave-address type are the values that set this variant apart
            // from the 8901-2A.
            this.m_ModelCode = 3;
            this.m_ConfigID = 1;
            // Yes marks this model as having a Modbus slave address, unlike the 8901-2A.
            this.m_MbSlaveAddrType = ENUM_YesorNo_MbSlaveAddr.Yes;
            this.m_CodeName = "ID_LANTEREX8902-2A";
            // Three inputs and one relay output, the same channel set as the 8901-2A.
            this.m_listStrInputCHs.Add("CMod_Input1");
            this.m_listStrInputCHs.Add("CMod_Input2");
            this.m_listStrInputCHs.Add("CMod_Input3");
            this.m_listStrOutputCHs.Add("CMod_OutputRelay");
            this.m_ListStrSensors = new List<string>();
            this.m_ListStrFBs = new List<string>();
            this.m_ListStrOthers = new List<string>();
            this.m_ListStrSensors.Add("CMod_E_Stop_Dual");
            this.m_ListStrSensors.Add("CMod_E_Stop_Single");
            this.m_ListStrSensors.Add("CMod_SafeDoor_Dual");
            this.m_ListStrSensors.Add("CMod_SafeDoor_Single");
            this.m_ListStrSensors.Add("CMod_SafetyMat");
            this.m_ListStrSensors.Add("CMod_MagneticSwitch");
            this.m_ListStrSensors.Add("CMod_Safety_Curtain");
            this.m_ListStrSensors.Add("CMod_DoubleHand");
            this.m_ListStrSensors.Add("CMod_ResetButton");
            // Function-block names must match the module type names exactly, because they are
            // consumed elsewhere as strings.
            this.m_ListStrFBs.Add("CMod_DelayON");
            this.m_ListStrFBs.Add("CMod_DelayOFF");
            this.m_ListStrFBs.Add("CMod_And2");
            this.m_ListStrFBs.Add("CMod_And3");
            this.m_ListStrFBs.Add("CMod_Or2");
            this.m_ListStrFBs.Add("CMod_Or3");
            this.m_ListStrFBs.Add("CMod_Not");
            this.m_ListStrFBs.Add("CMod_Xnor2");
            this.m_ListStrFBs.Add("CMod_Xor2");
            this.m_ListStrFBs.Add("CMod_DoubleHandLogic");
            this.m_ListStrFBs.Add("CMod_ResetLogic_Rising");
            this.m_ListStrFBs.Add("CMod_ResetLogic_Falling");
            this.m_ListStrFBs.Add("CMod_ResetLogic_Automatic");
            this.m_ListStrOthers.Add("CMod_Comment");
            // At most 18 function blocks.
            this.NumOfMaxFBs = 18;
        }

        public override UserControl New_MonitorCtl( ICommData_MonitorOperate cData_Operate , ICommData_MonitorStatus cData_Status)
        {
            // Both objects must be the 8901 monitor data types; otherwise null is returned and no
            // control is created.
            if ( cData_Operate is CCommData_MonitorOperate_8901 && cData_Status is CCommData_MonitorStatus_8901 )
            {
                // The monitor control is the 8902-2A one, while the data objects are still the
                // 8901 types.
                return new MonitorCtl_8902_2A( this, cData_Operate as CCommData_MonitorOperate_8901, cData_Status as CCommData_MonitorStatus_8901 );
            } 
            return null;
        }

        /// <summary>
        /// 初始化串口通信用的config数据结构体，并且返回其引用
        /// </summary>
        /// <returns></returns>
        public override ICommData_Config New_ICommConfigData()
        {
            CCommData_Config_8901 cCommData_Config = new CCommData_Config_8901();
            // Manufacturer and Administration users get a fixed constant, and others get their own
            // stored password; m_cUser must be set through SetUser beforehand.
            if (m_cUser.m_eAuthority == CUserBase.ENUM_Authority.Manufacturer || m_cUser.m_eAuthority == CUserBase.ENUM_Authority.Administration)
            {
                cCommData_Config.m_LocalPassword = 0xAAAA;
            }
            else
            {
                cCommData_Config.m_LocalPassword = m_cUser.m_CommPassword;
            }
            return cCommData_Config;
        }

        /// <summary>
        /// 初始化config数据结构体，并且返回其引用
        /// </summary>
        /// <returns></returns>
        public override ICommConfigApp New_ICommConfigApp()
        {
            return new CCommConfigApp_8901();
        }

        /// <summary>
        /// 根据产品型号，初始化【编译器】，并返回其引用
        /// </summary>
        /// <returns></returns>
        public override IComplier New_IComplier()
        {
            // The compiler is shared with the 8901 models.
            return new CComplier_8901();
        }

        /// <summary>
        /// 根据机型，初始化 CheckBeforeComplie 的子类对象，并返回对其的引用
        /// </summary>
        /// <returns></returns>
        public override ICheckBeforeComplie New_ICheckBeforeComplie()
        {
            return new CCheckBeforeComplie_8901();
        }

        /// <summary>
        /// 通过本产品，初始化 operate对象
        /// </summary>
        /// <returns></returns>
        public override ICommData_MonitorOperate New_ICommData_MonitorOperate()
        {
            return new CCommData_MonitorOperate_8901();
        }

        /// <summary>
        /// 通过本产品，初始化 状态对象
        /// </summary>
        /// <returns></returns>
        public override ICommData_MonitorStatus New_ICommData_MonitorStatus()
        {
            return new CCommData_MonitorStatus_8901();
        }
    }
}

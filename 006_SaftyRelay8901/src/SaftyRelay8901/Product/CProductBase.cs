/*
 * Base class for a product model. It holds the identity strings, firmware and communication
 * parameters, and the channel and module name lists that derived constructors fill in. The
 * properties raise change notifications through BaseModel. The two password properties keep a
 * numeric value and a display string in step, and they hide the value unless the current user may
 * see it. SetUser must run before the numeric password is set or a derived New_ICommConfigData is
 * called, because both read m_cUser. The IProduct factory methods return null here and are
 * overridden per model, except InitProject, which builds a CProject around this product.
 */
using LocalTool;
using LocalTool.BaseINotify;
using SafConfigExInterface.classUser;
using SafConfigExInterface.InterfaceProject;
using SafConfigExInterface.InterfaceProduct;
using SafConfigExInterface.oeminterface;
using System;
using System.Collections.Generic;
using SaftyRelay8901.Projects;
using SaftyRelay8901.CommUart;
using SaftyRelay8901.Complier;
using SaftyRelay8901.CommUart.Monitor;
using System.Windows.Controls;

namespace SaftyRelay8901.Product
{
    /// <summary>
    /// 产品基类
    /// </summary>
    public class CProductBase : BaseModel,  IProduct
    {
        // 厂家在确定产品的时候，需要赋值
        public string m_ID_String_Series { get; set; }
        public string m_CodeName { get; set; }
        public string m_ConfigVer { get; set; }
        
        // 厂家通过固件获取得到的参数
        //需要在界面上显示图片
        private string strPathDrawImg = null;
        /// <summary>
        /// Plain property with no change notification, unlike the model-name and firmware
        /// properties.
        /// </summary>
        public string m_strPathDrawImg
        {
            get
            {
                return strPathDrawImg;
            }
            set
            {
                strPathDrawImg = value;
            }
        }

        private string strModelName = null;
        public string m_strModelName
        {
            get
            {
                return strModelName;
            }
            set
            {
                strModelName = value;
                OnPropertyChanged( "m_strModelName" );
            }
        }

        private Byte firmwareVer = 0;
        public Byte m_FirmwareVer
        {
            get
            {
                return firmwareVer;
            }
            set
            {
                firmwareVer = value;
                // The stored byte holds the version times ten: 12 becomes 1.2, and N1 formats it
                // as "1.2" in the current culture.
                m_StrFirmwareVer = String.Format("{0:N1}", firmwareVer / 10.0);
            }
        }

        private string strFirmwareVer = null;
        public string m_StrFirmwareVer
        {
            get
            {
                return strFirmwareVer;
            }
            set
            {
                // The string is stored before parsing, so an input that fails to parse still
                // changes the displayed text but skips the notification.
                strFirmwareVer = value;
                OnPropertyChanged( "m_StrFirmwareVer" );
            }
        }
        public string m_Code_8_0 { get; set; }

        private Byte configID = 0;
        public Byte m_ConfigID 
        {
            get
            {
                return configID;
            }
            set
            {
                configID = value;
                OnPropertyChanged("m_ConfigID");
            }
        }

        private string strCommPassword = null;
        public string m_strCommPassword
        {
            get
            {
                return strCommPassword;
            }
            set
            {
                strCommPassword = value;
                try
                {
                    // "****" is the masked form written by m_CommPassword, so it must not be
                    // parsed back into the numeric field.
                    if ( value != "****" ) 
                    {
                        // Writes the backing field directly, so the numeric setter and its masking
                        // logic are not run again; "0042" gives 42.
                        commPassword = Convert.ToUInt16( value );
                    }
                }catch(Exception){
                    return;
                }
                 OnPropertyChanged("m_strCommPassword");
            }
        }

        private UInt16 commPassword = 0;
        public UInt16 m_CommPassword
        {
            get
            {
                return commPassword;
            }
            set
            {
                commPassword = value;
                // The password is shown in four-digit form (42 becomes "0042") only if it equals
                // the user's password or the user is Manufacturer or Administration; otherwise the
                // display string is masked. m_cUser must already be set.
                if(value == m_cUser.m_CommPassword || m_cUser.m_eAuthority == CUserBase.ENUM_Authority.Manufacturer || m_cUser.m_eAuthority == CUserBase.ENUM_Authority.Administration) {
                    m_strCommPassword = commPassword.ToString("d4");
                }
                else {
                    m_strCommPassword = "****";
                }
            }
        }

        // 产品运行时的需要的参数变量
        public enum ENUM_YesorNo_MbSlaveAddr { Yes = 0 , No = 1 } ;
        /// <summary>
        /// Derived constructors choose Yes or No to tell the program whether the model has a Modbus
        /// slave address.
        /// </summary>
        public ENUM_YesorNo_MbSlaveAddr m_MbSlaveAddrType;
        private Byte mbSlaveAddr = 0;
        public Byte m_MbSlaveAddr
        {
            get
            {
                return mbSlaveAddr;
            }
            set
            {
                mbSlaveAddr = value;
                OnPropertyChanged( "m_MbSlaveAddr" );
            }
        }
        /// <summary>
        /// Each derived product sets a distinct number here: 1, 3 or 4.
        /// </summary>
        public int m_ModelCode;


        public List<string> m_listStrOutputCHs;    // 输出通道
        public List<string> m_listStrInputCHs;
        /// <summary>
        /// The constructors shown all use 120.
        /// </summary>
        public int m_InputAndOutputSpacing; // 点击 project config 控件中Relay Output显示的位置

        /// <summary>
        /// 传感器、设备、逻辑、控制对象
        /// </summary>
        public List<string> m_ListStrSensors;
        public List<string> m_ListStrFBs;
        public List<string> m_ListStrOthers;
        /// <summary>
        /// Upper limit on function blocks; each derived constructor sets it.
        /// </summary>
        public int NumOfMaxFBs;

        public SafConfigExInterface.classUser.CUserBase m_cUser;

        public void SetUser( CUserBase cUser )
        {
            m_cUser = cUser;
            // SuperUser, Manufacturer and Administration users have their stored password replaced
            // by a fixed value before it is copied below.
            if (m_cUser.m_eAuthority == CUserBase.ENUM_Authority.SuperUser || m_cUser.m_eAuthority == CUserBase.ENUM_Authority.Manufacturer || m_cUser.m_eAuthority == CUserBase.ENUM_Authority.Administration)
            {
                m_cUser.m_CommPassword = 8901;
            }
            // Goes through the m_CommPassword setter, which also refreshes the masked or visible
            // display string.
            m_CommPassword = m_cUser.m_CommPassword;
            return;
        }

        public bool CheckVersion(string configVer)
        {
            // Accepts any configuration version.
            return true;
        }

        #region IProduct

        public IProject project { get; set; }

        public SafConfigExInterface.oeminterface.Ioem ioem { get; set; }

        /// <summary>
        /// 根据硬件固件，初始化一个工程管理器
        /// </summary>
        /// <returns></returns>
        public IProject InitProject()
        {
            // The new project receives this product so it can read the product's lists and
            // parameters.
            return new CProject(this);
        }

        /// <summary>
        /// 通过产品型号，初始化一个Monitor控件
        /// </summary>
        /// <returns></returns>
        public virtual UserControl New_MonitorCtl(ICommData_MonitorOperate cData_Operate, ICommData_MonitorStatus cData_Status)
        {
            // Base versions return null; each model overrides them with its own types.
            return null;
        }

        /// <summary>
        /// 初始化串口通信用的config数据结构体，并且返回其引用
        /// </summary>
        /// <returns></returns>
        public virtual ICommData_Config New_ICommConfigData()
        {
            return null;
        }
        /// <summary>
        /// 初始化config数据结构体，并且返回其引用
        /// </summary>
        /// <returns></returns>
        public virtual ICommConfigApp New_ICommConfigApp()
        {
            return null;
        }

        /// <summary>
        /// 根据产品型号，初始化【编译器】，并返回其引用
        /// </summary>
        /// <returns></returns>
        public virtual IComplier New_IComplier()
        {
            return null;
        }

        /// <summary>
        /// 根据机型，初始化 CheckBeforeComplie 的子类对象，并返回对其的引用
        /// </summary>
        /// <returns></returns>
        public virtual ICheckBeforeComplie New_ICheckBeforeComplie()
        {
            return null;
        }

        /// <summary>
        /// 通过本产品，初始化 operate对象
        /// </summary>
        /// <returns></returns>
        public virtual ICommData_MonitorOperate New_ICommData_MonitorOperate()
        {
            return null;
        }

        /// <summary>
        /// 通过本产品，初始化 状态对象
        /// </summary>
        /// <returns></returns>
        public virtual ICommData_MonitorStatus New_ICommData_MonitorStatus()
        {
            return null;
        }


        #endregion

    }
}

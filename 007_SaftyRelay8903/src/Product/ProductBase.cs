/*
 * Describes a safety-relay product model: identity strings, firmware and configuration IDs,
 * channel name lists, the module class names offered in each palette, and communication settings,
 * with change notification raised through BaseModel. How the password is shown depends on the
 * current user, so SetUser must run before m_CommPassword is assigned. After that, the numeric and
 * text password properties keep each other in step. Every factory method here returns null and
 * CheckVersion accepts any input, so a concrete product supplies real objects by overriding the
 * virtual factories and filling the fields in its constructor.
 */
using LocalTool.BaseINotify;
using SafConfigExInterface.classUser;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using SaftyRelay8903;
using SaftyRelay8903.CommUart;
using SaftyRelay8903.CommUart.Monitor;
using SaftyRelay8903.CommUart.DownloadUpload;
using SaftyRelay8903.Complier;
using SaftyRelay8903.WorkviewOperation;
using SaftyRelay8903.View.ModuleView;
using SaftyRelay8903.Database;
using SafConfigExInterface.InterfaceProduct;
using SafConfigExInterface.InterfaceProject;
using SafConfigExInterface.oeminterface;
using SaftyRelay8903.Projects;

namespace SaftyRelay8903.Product
{
    /// <summary>
    /// 模块需要使用的公共类
    /// </summary>
    public class CProductBase: BaseModel, SafConfigExInterface.InterfaceProduct.IProduct
    {
        /// <summary>
        /// 获取设备编号
        /// </summary>
        public string m_ID_String_Series { get; set; }

        /// <summary>
        /// 显示型号编码
        /// </summary>
        public string m_CodeName { get; set; }
        /// <summary>
        /// Configuration version string set by the derived product; CheckVersion does not compare
        /// anything against it.
        /// </summary>
        public string m_ConfigVer { get; set; }
        //图片路径

        private string strPathDrawImg;
        /// <summary>
        /// Plain pass-through property with no change notification, unlike most settable properties
        /// in this class.
        /// </summary>
        public string m_strPathDrawImg
        {
            get { return strPathDrawImg; }
            set { strPathDrawImg = value; }
        }


        /// <summary>
        /// 显示型号名
        /// </summary>
        private string strModelName;
        public string m_strModelName
        {
            get { return strModelName; }
            set
            {
                strModelName = value;
                OnPropertyChanged("m_strModelName");
            }
        }

        /// <summary>
        /// 固件版本 0.0~25.5
        /// </summary>
        private byte firmwareVer;
        /// <summary>
        /// Stores the raw byte and derives the display text in tenths with one decimal place: 23
        /// becomes "2.3" and 255 becomes "25.5". The change notification comes from the
        /// m_StrFirmwareVer setter, not from this one.
        /// </summary>
        public byte m_FirmwareVer
        {
            get { return firmwareVer; }
            set
            {
                firmwareVer = value;
                m_StrFirmwareVer = string.Format("{0:N1}",(firmwareVer/10.0));
            }
        }

        public int m_ModelCode = 0;

        /// <summary>
        /// 通讯接口可用标志
        /// </summary>
        public enum ENUM_YesorNo_MbSlaveAddr
        {
            Yes,
            No
        };
        /// <summary>
        /// Yes is the first enum member, so this field reads Yes until a derived product sets it.
        /// </summary>
        public ENUM_YesorNo_MbSlaveAddr m_MbSlaveAddrType;

        /// <summary>
        /// 频率测量
        /// </summary>
        public bool m_frequencyControl = false;

        /// <summary>
        /// 显示固件版本
        /// </summary>
        private string strFirmwareVer;
        public string m_StrFirmwareVer
        {
            get
            {
                return strFirmwareVer;
            }
            set
            {
                strFirmwareVer = value;
                OnPropertyChanged("m_StrFirmwareVer");
            }
        }

        /// <summary>
        /// 显示产品配置
        /// </summary>
        public string m_Code_8_0 { get; set; }

        /// <summary>
        /// Null until a derived constructor creates it; CProduct_8501 creates both channel lists
        /// but leaves them empty.
        /// </summary>
        public List<String> m_listStrOutputCHs;

        public List<String> m_listStrInputCHs;

        /// <summary>
        /// y坐标间距
        /// </summary>
        public int m_InputAndOutputSpacing;
        
        //配置ID
        private byte configID;
        public byte m_ConfigID
        {
            get { return configID; }
            set
            {
                configID = value;
                OnPropertyChanged("m_ConfigID");
            }
        }

        //字符串存储密码
        private string strCommPassword;
        /// <summary>
        /// Text form of the password. Any text except the mask "****" is parsed into commPassword.
        /// If parsing fails, as with non-numeric text or "70000", which is above 65535, the setter
        /// returns early: the text is kept, commPassword is unchanged and no notification is
        /// raised. Assigning "****" leaves commPassword untouched but still notifies.
        /// </summary>
        public string m_strCommPassword
        {
            get { return strCommPassword; }
            set
            {
                strCommPassword = value;
                try
                {
                    if (value != "****")
                    {
                        commPassword = Convert.ToUInt16(value);
                    }
                }
                catch (Exception)
                {
                    return;
                }
                OnPropertyChanged("m_strCommPassword");
            }
        }

        //通讯密码
        private ushort commPassword;
        /// <summary>
        /// Assigning the number also rewrites m_strCommPassword. The digits are shown, zero-padded
        /// to four places (42 becomes "0042"), when the value matches the current user's password
        /// or the user is Admin or Engr; otherwise "****" is shown. m_cUser must therefore be set
        /// first. Because "0042" parses back to 42 in the string setter, both fields stay equal.
        /// </summary>
        public ushort m_CommPassword
        {
            get { return commPassword; }
            set
            {
                commPassword = value;
                if ((value == m_cUser.m_CommPassword) ||
                    (m_cUser.m_eAuthority == CUserBase.ENUM_Authority.Admin || m_cUser.m_eAuthority == CUserBase.ENUM_Authority.Engr))
                {
                    m_strCommPassword = commPassword.ToString("d4");
                }
                else
                {
                    m_strCommPassword = "****";
                }
            }
        }

        //通讯从站地址
        private byte mbSlaveAddr;
        public byte m_MbSlaveAddr
        {
            get { return mbSlaveAddr; }
            set
            {
                mbSlaveAddr = value;
                OnPropertyChanged("m_MbSlaveAddr");
            }
        }

        /// <summary>
        /// 用户类
        /// </summary>
        public SafConfigExInterface.classUser.CUserBase m_cUser;

        /// <summary>
        /// 频率比较
        /// </summary>
        private float mbFrequencyComparison;
        public float m_MbFrequencyComparison
        {
            get { return mbFrequencyComparison; }
            set
            {
                mbFrequencyComparison = value;
                OnPropertyChanged("m_MbFrequencyComparison");
            }
        }

        /// <summary>
        /// 频率失衡
        /// </summary>
        private float mbFrequencyImbalance;
        public float m_MbFrequencyImbalance
        {
            get { return mbFrequencyImbalance; }
            set
            {
                mbFrequencyImbalance = value;
                OnPropertyChanged("m_MbFrequencyImbalance");
            }
        }

        public SafConfigExInterface.InterfaceProject.IProject project { get; set; }

        public SafConfigExInterface.oeminterface.Ioem ioem { get; set; }

        /// <summary>
        /// Builds a new CProject bound to this product on each call; the result is returned, not
        /// stored in project.
        /// </summary>
        public SafConfigExInterface.InterfaceProject.IProject InitProject()
        {
            return new CProject(this);
        }

        /// <summary>
        /// For Advu, Admin and Engr users, the user's own password is first overwritten with 8901.
        /// m_CommPassword is then assigned the user's password, so the match test in its setter
        /// always passes here and the digits are shown rather than the mask.
        /// </summary>
        public void SetUser(SafConfigExInterface.classUser.CUserBase cUser)
        {
            m_cUser = cUser;
            if (m_cUser.m_eAuthority == SafConfigExInterface.classUser.CUserBase.ENUM_Authority.Advu || m_cUser.m_eAuthority == SafConfigExInterface.classUser.CUserBase.ENUM_Authority.Admin || m_cUser.m_eAuthority == SafConfigExInterface.classUser.CUserBase.ENUM_Authority.Engr)
            {
                m_cUser.m_CommPassword = 8901;
            }
            //按照权限等级设置显示密码的方式
            m_CommPassword = m_cUser.m_CommPassword;
        }

        /// <summary>
        /// Ignores its argument and returns true for any version string, null included.
        /// </summary>
        public bool CheckVersion(string configVer)
        {
            return true;
        }

        //根据属性配置

        /// <summary>
        /// 最大功能块数量
        /// </summary>
        public int NumOfMaxFBs;
        /// <summary>
        /// 最大模拟量功能块数量
        /// </summary>
        public int NumOfMaxAnalogFBs=0;
        /// <summary>
        /// 输入传感器列表存储功能模块名
        /// </summary>
        public List<string> m_ListStrSensors;

        /// <summary>
        ///  功能模块列表存储功能模块名
        /// </summary>
        public List<string> m_ListStrFBs;

        /// <summary>
        ///  其他软件元素列表存储功能模块名
        /// </summary>
        public List<string> m_ListStrOthers;

        /// <summary>
        ///  输出执行器列表存储功能模块名
        /// </summary>
        public List<string> m_ListStrExecutors;


        /// <summary>
        /// 生成模块监视界面
        /// </summary>
        /// <returns></returns>
        public virtual UserControl New_MonitorCtl(ICommData_MonitorOperate cData_Operate, ICommData_MonitorStatus cData_Status)
        {
            // A product without an override yields no monitor control.
            return null;
        }

        /// <summary>
        /// 生成模块通讯数据包Config
        /// </summary>
        /// <returns></returns>
        public virtual ICommData_Config New_ICommConfigData()
        {
            return null;
        }
        /// <summary>
        /// 生成配置下载上传数据实操作对象
        /// </summary>
        /// <returns></returns>
        public virtual ICommConfigApp New_ICommConfigApp()
        {
            return null;
        }

        /// <summary>
        /// Compiler factory; null unless a derived product overrides it.
        /// </summary>
        public virtual IComplier New_IComplier()
        {
            return null;
        }

        public virtual ICheckBeforeComplie New_ICheckBeforeComplie()
        {
            return null;
        }

        public virtual ICommData_MonitorOperate
            New_ICommData_MonitorOperate()
        {
            return null;
        }

        public virtual ICommData_MonitorStatus New_ICommData_MonitorStatus()
        {
            return null;
        }

        public virtual IModuleView New_IModuleView(CCanvasEngine cCanvasEngine)
        {
            // Returns null here, so a module view exists only for products that override this.
            return null;
        }
    }
}

/*
 * Loads branding and contact settings from Json/OemCfgFrame.json into a CInfo instance when a
 * COdmCfgInfo is constructed, using Newtonsoft deserialization. Each contact string property has a
 * setter that also sets its paired Visibility field, so deserializing fills in both the text and
 * whether it is shown. If reading or parsing throws, a message box appears and m_cInfo keeps the
 * blank instance from its field initializer.
 */
using System;
using System.Text;
using System.Windows;
using LocalTool.Tools;
using Newtonsoft.Json;
using System.IO;
namespace SafConfig.ODM_Info
{
    public class COdmCfgInfo
    {
        public class CInfo
        {
            private string helpInfo;

            /// <summary>
            /// The default Visibility value is Visible, so if HelpInfo is never assigned (for
            /// example, its key is absent from the JSON), this stays Visible rather than Collapsed;
            /// the same holds for the other Show fields.
            /// </summary>
            public Visibility HelpInfoShow;
            private string weChatInfo;

            public Visibility WeChatInfoShow;
            private string officalWebInfo;

            public Visibility OfficalWebInfoShow;
            private string customerServiceInfo;

            public Visibility CustomerServiceInfoShow;

            public bool bIfShow_SwitchLanguagebtn;
            public string SoftwareCopyRight { get; set; }
            public string m_logo { get; set; }
            public string ProjectLogo { get; set; }

            public string ProjectFileLogo { get; set; }
             public string HelpInfo {
                get => helpInfo;
                set
                {
                    helpInfo = value;
                    // Null or "" gives Collapsed; any other text, even a single space, gives
                    // Visible.
                    HelpInfoShow = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
                }
            } 
            
            public string CompanyName;//公司名称
            public string CompanyNameEng;//公司名称 英文
            public string Version;//版本号
            public string ManufacturerName;//除公司名称为，制造商还需要标记

            public string WeChatInfo {
                get => weChatInfo;
                set
                {
                    weChatInfo = value;
                    WeChatInfoShow = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
                }
            }
            public string OfficalWebInfo
            {
                get => officalWebInfo;
                set
                {
                    officalWebInfo = value;
                    OfficalWebInfoShow = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;

                } }
            public string CustomerServiceInfo {
                get => customerServiceInfo;
                set
                {
                    customerServiceInfo = value;
                    CustomerServiceInfoShow = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
                } }
        }
        public CInfo m_cInfo = new CInfo();
        
        public COdmCfgInfo()
        {
            try
            {
                string strClientOdmFile = Path.Combine("Json", "OemCfgFrame.json");
                string str = string.Empty;
                FileSystem tools = new FileSystem();
                // Encoding.Default is the platform's default encoding, so non-ASCII text in the
                // file is decoded with it rather than with an encoding declared by the file.
                tools.ReadFile(strClientOdmFile, ref str, Encoding.Default);
                m_cInfo = JsonConvert.DeserializeObject<CInfo>(str);
            }
            catch (Exception)
            {
                // Reached for any exception from reading or deserializing, not only a missing
                // file; m_cInfo is left unchanged in that case.
                MessageBox.Show("没有找到配置文件：OemCfgFrame.json");
            }
            
        }
    }
}

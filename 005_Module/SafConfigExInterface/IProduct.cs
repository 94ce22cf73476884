/*
 * Contract a plug-in product implements for the host: identifying and descriptive properties, its
 * project and OEM info, and operations to create a project, receive the current user and accept a
 * project file's config version.
 */
using SafConfigExInterface.classUser;
using SafConfigExInterface.InterfaceProject;
using SafConfigExInterface.oeminterface;

namespace SafConfigExInterface.InterfaceProduct
{
    /// <summary>
    /// 插件提供给主程序的产品
    /// </summary>
    public interface IProduct
    {
        string m_ID_String_Series { get; set; }

        string m_CodeName { get; set; }

        string m_ConfigVer { get; set; }

        string m_strPathDrawImg { get; set; }

        string m_strModelName { get; set; }

        byte m_ConfigID { get; set; }

        IProject project { get; set; }

        Ioem ioem { get; set; }

        /// <summary>
        /// 新建该产品的工程
        /// </summary>
        IProject InitProject();

        /// <summary>
        /// 设置当前用户
        /// </summary>
        void SetUser(CUserBase cUser);

        /// <summary>
        /// 工程文件的配置版本是否适用
        /// </summary>
        bool CheckVersion(string configVer);
    }
}

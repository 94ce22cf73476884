using LocalTool.Tools;
using Newtonsoft.Json;
using SafConfigExInterface.classUser;

namespace SafConfig.UserManage
{
    /// <summary>
    /// 本地用户 (无登录): 普通权限, 记录最近的工程文件.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CUser : CUserBase
    {
        /// <summary>
        /// 最近打开或保存的工程文件.
        /// </summary>
        [JsonProperty]
        public string m_strFilePath = "";

        /// <summary>
        /// 记录工程文件路径.
        /// </summary>
        /// <param name="strFilePath"> absolute path of the file</param>
        public void SaveFilePath(string strFilePath)
        {
            this.m_strFilePath = strFilePath;
        }
    }

    /// <summary>
    /// 用户管理: 当前用户及其本地文件 Json\User.json.
    /// </summary>
    public class CUserManage
    {
        private const string m_strLocalUserFile = @"Json\User.json";

        private FileSystem fileTool = new FileSystem();

        /// <summary>
        /// 当前用户.
        /// </summary>
        public CUser m_cUserCurrent = new CUser() { m_eAuthority = CUserBase.ENUM_Authority.USER };

        /// <summary>
        /// 读取本地用户文件.
        /// </summary>
        public CUserManage()
        {
            string strContent = "";
            this.fileTool.ReadFile(m_strLocalUserFile, ref strContent);
            if (strContent != "")
            {
                JsonConvert.PopulateObject(strContent, this.m_cUserCurrent);
            }
        }

        /// <summary>
        /// 写本地用户文件.
        /// </summary>
        public void WriteLocalUserFile()
        {
            this.fileTool.WriteFile(m_strLocalUserFile, JsonConvert.SerializeObject(this.m_cUserCurrent));
        }
    }
}

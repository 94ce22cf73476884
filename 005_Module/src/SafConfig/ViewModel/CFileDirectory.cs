using System.IO;

namespace SafConfig.ViewModel
{
    /// <summary>
    /// 文件对话框的初始目录, 随 Json\Config.json 保存.
    /// </summary>
    public class CFileDirectory
    {
        /// <summary>
        /// 上次打开或保存的工程文件所在目录.
        /// </summary>
        public string m_strInitialDirectory = "";

        /// <summary>
        /// 记下工程文件所在的目录.
        /// </summary>
        /// <param name="strFilePath"> absolute path of the file</param>
        public void SaveInitialDirectory(string strFilePath)
        {
            this.m_strInitialDirectory = Path.GetDirectoryName(strFilePath);
        }

        /// <summary>
        /// 文件对话框的初始目录.
        /// </summary>
        /// <returns></returns>
        public string GetInitialDirectory()
        {
            return this.m_strInitialDirectory;
        }
    }
}

using System.Collections.ObjectModel;
using System.Linq;
using SaftyRelay8903.Database;

namespace SaftyRelay8903.OutputConsole
{
    /// <summary>
    /// 输出控制台: 编译前检查与编译产生的信息, 每条信息可关联一个模块
    /// </summary>
    public class COutputConsole
    {
        /// <summary>
        /// 控制台中的一条信息
        /// </summary>
        public class CConsoleLine
        {
            /// <summary>
            /// 信息文本
            /// </summary>
            public string m_strConsole { get; set; }

            /// <summary>
            /// 信息类型: 正常、警告、错误
            /// </summary>
            public CModuleBase.CCheckRes.EnumComplierRes m_eRes { get; set; }

            /// <summary>
            /// 产生该信息的模块 (可为 null)
            /// </summary>
            public CModuleBase m_cMod { get; set; }
        }

        /// <summary>
        /// 控制台中的全部信息
        /// </summary>
        public ObservableCollection<CConsoleLine> m_listConsole = new ObservableCollection<CConsoleLine>();

        /// <summary>
        /// 清除全部信息
        /// </summary>
        public void ClearAllConsole()
        {
            m_listConsole.Clear();
        }

        /// <summary>
        /// 添加一条由模块产生的信息
        /// </summary>
        public void AddConsole(string strConsole, CModuleBase.CCheckRes.EnumComplierRes eRes, CModuleBase cMod)
        {
            m_listConsole.Add(new CConsoleLine() { m_strConsole = strConsole, m_eRes = eRes, m_cMod = cMod });
        }

        /// <summary>
        /// 添加一条提示信息
        /// </summary>
        public void AddConsoleInfo(string strConsole)
        {
            AddConsole(strConsole, CModuleBase.CCheckRes.EnumComplierRes.eNormal, null);
        }

        /// <summary>
        /// 添加一条错误信息
        /// </summary>
        public void AddConsoleErr(string strConsole)
        {
            AddConsole(strConsole, CModuleBase.CCheckRes.EnumComplierRes.eError, null);
        }

        /// <summary>
        /// 控制台中没有错误信息时返回 true
        /// </summary>
        public bool CheckIfNoErr()
        {
            return !m_listConsole.Any(line => line.m_eRes == CModuleBase.CCheckRes.EnumComplierRes.eError);
        }
    }
}

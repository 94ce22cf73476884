using System.Collections.ObjectModel;
using System.Linq;
using SaftyRelay8901.Database;

namespace SaftyRelay8901.OutputConsole
{
    /// <summary>
    /// The build console: the lines the check before compile writes, each with the module it is about
    /// </summary>
    public class COutputConsole
    {
        /// <summary>
        /// One console line
        /// </summary>
        public class CConsole
        {
            public string m_strConsole { get; set; }

            public CModuleBase.CCheckRes.EnumComplierRes m_eRes { get; set; }

            /// <summary>
            /// The module the line is about (null for a plain message)
            /// </summary>
            public CModuleBase m_cMod { get; set; }
        }

        public ObservableCollection<CConsole> m_listConsole = new ObservableCollection<CConsole>();

        /// <summary>
        /// Adds a line about a module
        /// </summary>
        public void AddConsole(string strConsole, CModuleBase.CCheckRes.EnumComplierRes eRes, CModuleBase cMod)
        {
            m_listConsole.Add(new CConsole { m_strConsole = strConsole, m_eRes = eRes, m_cMod = cMod });
        }

        /// <summary>
        /// Adds an information line
        /// </summary>
        public void AddConsoleInfo(string strConsole)
        {
            AddConsole(strConsole, CModuleBase.CCheckRes.EnumComplierRes.eNormal, null);
        }

        /// <summary>
        /// Adds an error line
        /// </summary>
        public void AddConsoleErr(string strConsole)
        {
            AddConsole(strConsole, CModuleBase.CCheckRes.EnumComplierRes.eError, null);
        }

        public void ClearAllConsole()
        {
            m_listConsole.Clear();
        }

        /// <summary>
        /// True when no line is an error
        /// </summary>
        public bool CheckIfNoErr()
        {
            return !m_listConsole.Any(x => x.m_eRes == CModuleBase.CCheckRes.EnumComplierRes.eError);
        }
    }
}

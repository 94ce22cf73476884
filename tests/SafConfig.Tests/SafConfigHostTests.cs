/*
 * Checks that CUserManage writes the current user's last project path to Json/User.json under the
 * working directory, and that a new CUserManage reads it back. The file is deleted before and
 * after the test.
 */
using SafConfig.UserManage;
using System.IO;
using Xunit;

namespace SafConfig.Tests
{
    public class SafConfigHostTests
    {
        [Fact]
        public void LocalUser_KeepsTheLastProjectFile()
        {
            string strUserFile = Path.Combine("Json", "User.json");
            File.Delete(strUserFile);
            try
            {
                CUserManage cUserManage = new CUserManage();
                cUserManage.m_cUserCurrent.SaveFilePath(@"C:\projects\line1.scfgx");
                cUserManage.WriteLocalUserFile();

                CUser cUser = new CUserManage().m_cUserCurrent;
                Assert.Equal(@"C:\projects\line1.scfgx", cUser.m_strFilePath);
            }
            finally
            {
                File.Delete(strUserFile);
            }
        }
    }
}

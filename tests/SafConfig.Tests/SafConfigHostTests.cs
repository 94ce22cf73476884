using Newtonsoft.Json;
using SafConfig.UserManage;
using SafConfig.ViewModel;
using SafConfigExInterface.classUser;
using System;
using System.IO;
using Xunit;

namespace SafConfig.Tests
{
    public class SafConfigHostTests
    {
        [Fact]
        public void LocalUser_KeepsTheLastProjectFileButNotItsAuthority()
        {
            string strUserFile = Path.Combine("Json", "User.json");
            File.Delete(strUserFile);
            try
            {
                CUserManage cUserManage = new CUserManage();
                cUserManage.m_cUserCurrent.m_eAuthority = CUserBase.ENUM_Authority.Manufacturer;
                cUserManage.m_cUserCurrent.SaveFilePath(@"C:\projects\line1.scfgx");
                cUserManage.WriteLocalUserFile();

                CUser cUser = new CUserManage().m_cUserCurrent;
                Assert.Equal(@"C:\projects\line1.scfgx", cUser.m_strFilePath);
                Assert.Equal(CUserBase.ENUM_Authority.USER, cUser.m_eAuthority);
            }
            finally
            {
                File.Delete(strUserFile);
            }
        }

        [Fact]
        public void FileDirectory_IsTheFolderOfTheLastFileAndSurvivesConfigJson()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "projects");
            CFileDirectory cFileDirectory = new CFileDirectory();
            cFileDirectory.SaveInitialDirectory(Path.Combine(strFolder, "line1.scfgx"));

            CFileDirectory cRead = JsonConvert.DeserializeObject<CFileDirectory>(JsonConvert.SerializeObject(cFileDirectory));
            Assert.Equal(strFolder, cRead.GetInitialDirectory());
        }
    }
}

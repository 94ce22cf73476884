/*
 * Carries string settings: four info texts, plus the Fonts prefix and two theme paths that
 * ThemesController.Init turns into merged resource dictionaries.
 */
namespace LocalTool.BaseINotify
{
    /// <summary>
    /// WPF 配色文件
    /// </summary>
    public class BaseOem
    {
        public string HelpInfo { get; set; }
        public string WeChatInfo { get; set; }
        public string OfficalWebInfo { get; set; }
        public string CustomerServiceInfo { get; set; }
        public string Fonts { get; set; }
        public string Themes_Resoures { get; set; }
        public string Themes_Style { get; set; }


    }
}

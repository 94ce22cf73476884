/*
 * Plain string properties carrying OEM contact texts plus font and theme resource settings.
 */
namespace SafConfigExInterface.oeminterface
{
    /// <summary>
    /// OEM 信息及主题资源
    /// </summary>
    public interface Ioem
    {
        string HelpInfo { get; set; }

        string WeChatInfo { get; set; }

        string OfficalWebInfo { get; set; }

        string CustomerServiceInfo { get; set; }

        string Fonts { get; set; }

        string Themes_Resoures { get; set; }

        string Themes_Style { get; set; }
    }
}

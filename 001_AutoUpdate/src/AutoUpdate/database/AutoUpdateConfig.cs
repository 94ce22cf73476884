/*
 * Configuration the updater reads from JSON: the service name and version it asks the server
 * about, the server and web addresses, the program to start afterwards, and the images rotated
 * during download.
 */
using System.Collections.Generic;

namespace AutoUpdate.Database
{
    public class CConfigData
    {
        public string title { get; set; }//更新框标题

        public string starter_version { get; set; } //当前启动器的版本

        public List<CBitmapPath> listBitmapPath { get; set; } = new List<CBitmapPath>();//更新界面图片列表
        public string name { get; set; } //要更新服务的名称服务的名称

        public string version { get; set; } //当前要更新的版本
        public string bootstrap { get; set; } //更新完成后的启动程序
        public string serverDomain { get; set; }//服务器地址
        public string webAddr { get; set; }//点击版本升级后跳转到浏览器的地址
        public string main_dir { get; set; }//要更新的目录，空即为当前目录

        public class CBitmapPath
        {
            public string bitmapPath { get; set; }
        }
    }
}

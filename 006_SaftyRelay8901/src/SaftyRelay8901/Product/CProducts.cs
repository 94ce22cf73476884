/*
 * Builds the product catalogue that the host imports through MEF as IProducts. The constructor
 * reads a JSON file at a relative path and deserializes it into CJsonProductInfo, which holds the
 * product entries and the OEM display strings. For each entry whose class name matches one of four
 * known product classes, it creates that product and copies model name, drawing path, code, series
 * ID and config ID onto it. It then attaches the one shared JSON object as that product's OEM
 * source. The host reads the result through the explicitly implemented products property.
 */
using LocalTool;
using LocalTool.BaseINotify;
using LocalTool.Tools;
using Newtonsoft.Json;
using SafConfigExInterface.oeminterface;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace SaftyRelay8901.Product
{
    [Export(typeof(SafConfigExInterface.InterfaceProduct.IProducts))]
    public class CProducts : SafConfigExInterface.InterfaceProduct.IProducts
    {
        /// <summary>
        /// Deserialization target that also serves as the Ioem for every product; each explicit
        /// Ioem member forwards to the inherited BaseOem member of the same name.
        /// </summary>
        class CJsonProductInfo : BaseOem, Ioem
        {
            public List<CProductInfo> listProductInfo = new List<CProductInfo>();

            string Ioem.HelpInfo { get => this.HelpInfo; set => this.HelpInfo = value; }

            string Ioem.WeChatInfo { get => this.WeChatInfo; set => this.WeChatInfo = value; }

            string Ioem.OfficalWebInfo { get => this.OfficalWebInfo; set => this.OfficalWebInfo = value; }

            string Ioem.CustomerServiceInfo { get => this.CustomerServiceInfo; set => this.CustomerServiceInfo = value; }

            string Ioem.Fonts { get => this.Fonts; set => this.Fonts = value; }

            string Ioem.Themes_Resoures { get => this.Themes_Resoures; set => this.Themes_Resoures = value; }

            string Ioem.Themes_Style { get => this.Themes_Style; set => this.Themes_Style = value; }

            public CJsonProductInfo()
            {
            }
        }

        /// <summary>
        /// Hands out the live list itself, so a caller that adds or removes items changes this
        /// catalogue.
        /// </summary>
        List<SafConfigExInterface.InterfaceProduct.IProduct> SafConfigExInterface.InterfaceProduct.IProducts.products
        {
            get
            {
                return this.listProducts;
            }
        }

        private List<SafConfigExInterface.InterfaceProduct.IProduct> listProducts = new List<SafConfigExInterface.InterfaceProduct.IProduct>();
        /// <summary>
        /// One JSON entry; Json.NET fills these public fields by matching their names against the
        /// JSON keys.
        /// </summary>
        class CProductInfo
        {
            public string strProductClassName;

            public string strOriginModelName;

            public string strModelName;

            public string strDrawImg;

            public string strCode_8_0;

            public string ID_String_Series;

            public byte m_ConfigID;

            public CProductInfo()
            {
            }
        }
        public CProducts()
        {
            CJsonProductInfo cJsonProductInfo = new CJsonProductInfo();
            FileSystem fileSystem = new FileSystem();
            string strContent = "";
            fileSystem.ReadFile(@"SaftyRelay8901\ProductInfo_LANTEREX8901.Json", ref strContent);
            // A null result (for example empty file content) ends construction at the next step
            // with an empty catalogue.
            cJsonProductInfo = JsonConvert.DeserializeObject<CJsonProductInfo>(strContent);
            if (cJsonProductInfo == null)
            {
                return;
            }
            foreach (CProductInfo cProInfo in cJsonProductInfo.listProductInfo)
            {
                CProductBase pro;
                // Class names are matched exactly and case-sensitively; any name other than the
                // four listed is skipped by the continue below. Example: "CProduct_8901_2A4S"
                // creates that class, whose constructor sets m_ConfigID to 2 before the JSON value
                // overwrites it.
                if (cProInfo.strProductClassName == "CProduct_8901_2A")
                {
                    pro = new CProduct_8901_2A();
                }
                else if (cProInfo.strProductClassName == "CProduct_8901_2A4S")
                {
                    pro = new CProduct_8901_2A4S();
                }
                else if (cProInfo.strProductClassName == "CProduct_8902_2A")
                {
                    pro = new CProduct_8902_2A();
                }
                else
                {
                    if (!(cProInfo.strProductClassName == "CProduct_8902_2A4S"))
                    {
                        continue;
                    }
                    pro = new CProduct_8902_2A4S();
                }
                // These JSON values are assigned after construction, so they replace whatever
                // defaults the product constructor set.
                pro.m_strModelName = cProInfo.strModelName;
                pro.m_strPathDrawImg = cProInfo.strDrawImg;
                pro.m_Code_8_0 = cProInfo.strCode_8_0;
                pro.m_ID_String_Series = cProInfo.ID_String_Series;
                pro.m_ConfigID = cProInfo.m_ConfigID;
                // Every product gets the same CJsonProductInfo instance, so all of them share one
                // set of OEM strings.
                pro.ioem = cJsonProductInfo;
                this.listProducts.Add(pro);
            }
        }

    }
}

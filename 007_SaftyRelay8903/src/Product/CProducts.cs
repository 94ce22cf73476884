/*
 * Builds the product list exported to the host through MEF from a JSON file. The constructor reads
 * the file and deserializes it into CJsonProductInfo. For each entry whose class name is a key of
 * m_DicProductByClassName, it creates that product and copies the model name, drawing image, code,
 * series string and config ID onto it. Every product created shares the same deserialized object
 * as its ioem. If the file cannot be read, or deserializes to null, products stays empty rather
 * than throwing.
 */
using LocalTool.BaseINotify;
using LocalTool.Tools;
using Newtonsoft.Json;
using SafConfigExInterface.InterfaceProduct;
using SafConfigExInterface.oeminterface;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace SaftyRelay8903.Product
{
    /// <summary>
    /// 插件导出给主程序的产品 (MEF): 由产品信息文件创建 8903、8502、8501, 并附上 OEM 信息与主题资源
    /// </summary>
    [Export(typeof(IProducts))]
    public class CProducts : IProducts
    {
        /// <summary>
        /// 产品信息文件 (相对主程序目录)
        /// </summary>
        public const string PathProductInfo = @"SaftyRelay8903\ProductInfo_LANTEREX8903.Json";

        /// <summary>
        /// 产品信息文件的内容: OEM 信息、主题资源和产品列表
        /// </summary>
        class CJsonProductInfo : BaseOem, Ioem
        {
            /// <summary>
            /// Initialized here, so a file that omits this key still yields an empty list.
            /// </summary>
            public List<CProductInfo> listProductInfo = new List<CProductInfo>();
        }

        class CProductInfo
        {
            public string strProductClassName;
            public string strOriginModelName;
            public string strModelName;
            public string strDrawImg;
            public string strCode_8_0;
            public string ID_String_Series;
            public byte m_ConfigID;
        }

        /// <summary>
        /// 按类名创建本插件的产品
        /// </summary>
        private static readonly Dictionary<string, Func<CProductBase>> m_DicProductByClassName = new Dictionary<string, Func<CProductBase>>()
        {
            { nameof(CProduct_8903), () => new CProduct_8903() },
            { nameof(CProduct_8502), () => new CProduct_8502() },
            { nameof(CProduct_8501), () => new CProduct_8501() },
        };

        private List<IProduct> m_listProducts = new List<IProduct>();

        public List<IProduct> products
        {
            get { return m_listProducts; }
        }

        public CProducts()
        {
            string strContent = "";
            // Any read result other than OK leaves the product list empty.
            if (new FileSystem().ReadFile(PathProductInfo, ref strContent) != FileSystem.RES_FileSystem.OK)
            {
                return;
            }
            CJsonProductInfo cInfo = JsonConvert.DeserializeObject<CJsonProductInfo>(strContent);
            if (cInfo == null)
            {
                return;
            }
            foreach (CProductInfo item in cInfo.listProductInfo)
            {
                Func<CProductBase> create;
                // Entries that name a class missing from the dictionary are skipped silently.
                if (!m_DicProductByClassName.TryGetValue(item.strProductClassName, out create))
                {
                    continue;
                }
                CProductBase cProduct = create();
                cProduct.m_strModelName = item.strModelName;
                cProduct.m_strPathDrawImg = item.strDrawImg;
                cProduct.m_Code_8_0 = item.strCode_8_0;
                cProduct.m_ID_String_Series = item.ID_String_Series;
                cProduct.m_ConfigID = item.m_ConfigID;
                // This is the whole file object, not a per-product copy, so every product sees the
                // same OEM and theme settings.
                cProduct.ioem = cInfo;
                m_listProducts.Add(cProduct);
            }
        }
    }
}

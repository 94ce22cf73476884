/*
 * Builds the product catalog shown to the user from plugins and a series config file. The
 * constructor uses MEF to load every IProducts export from the application's startup folder and
 * keeps those instances for later lookups. It turns each contained IProduct into an ItemProduct
 * and reads the series definitions from JSON. It then files each product under its matching
 * series, loads each series picture and pads the list with blank series entries. The two lookup
 * methods search the same loaded plugin instances, one by code name and version and one by display
 * name, and the image properties record whether an SVG or a JPG description was set last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using System.Windows.Media;
using SafConfigExInterface.InterfaceProduct;
using LocalTool.Tools;
using LocalTool.BaseINotify;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.Windows.Media.Effects;

namespace SafConfig.ProductModel
{
    /// <summary>
    /// 产品管理类
    /// </summary>
    public class CProductManage : BaseModel
    {
        /// <summary>
        /// 产品详情描述
        /// </summary>
        public enum eProductDescription
        {
            jpg,// 使用Jpg类型的产品图片
            svg //使用Svg类型的产品图片
        }

        /// <summary>
        /// 产品详情描述
        /// </summary>
        public eProductDescription ProductDescription { get; set; }

        /// <summary>
        /// 展示产品的详细图片
        /// </summary>
        public DrawingImage m_ImgProduct
        {
            get { return _imgProduct; }
            set
            {
                _imgProduct = value;
                // Setting the SVG image switches the description mode to svg, so whichever of
                // m_ImgProduct or m_ImagePath was assigned last decides the mode; only the image
                // change is announced, not the mode change.
                ProductDescription = eProductDescription.svg;
                OnPropertyChanged("m_ImgProduct");
            }
        }

        private DrawingImage _imgProduct;

        /// <summary>
        /// jpg图片地址
        /// </summary>
        public string m_ImagePath
        {
            get { return imagePath; }
            set {
                imagePath = value;
                // Setting the JPG path switches the mode to jpg but raises no change notification,
                // unlike the SVG image setter.
                ProductDescription = eProductDescription.jpg;
            }
        }

        string imagePath;

        /// <summary>
        /// 产品列表
        /// </summary>
        public CSeries cSeries;

        /// <summary>
        /// 产品导入IProduct
        /// </summary>
        [ImportMany(typeof(IProducts))]
        public IEnumerable<Lazy<IProducts>> mef_Products { get;set; }

        /// <summary>
        /// 产品列表展示用
        /// </summary>
        public ObservableCollection<CProductManage.ItemSeries> ListSeriesAndProduct = new ObservableCollection<CProductManage.ItemSeries>();

        /// <summary>
        /// Ioroducts集合
        /// </summary>
        List<IProducts> listIPoroducts = new List<IProducts>();

        /// <summary>
        /// The container composes this instance against the startup folder catalog, which is what
        /// fills mef_Products.
        /// </summary>
        private CompositionContainer _container;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public CProductManage()
        {
            // Every assembly in the application's startup folder is scanned, and any IProducts
            // export found there ends up in mef_Products.
            DirectoryCatalog catalog = new DirectoryCatalog(System.Windows.Forms.Application.StartupPath);
            _container = new CompositionContainer(catalog);
            try
            {
                // A composition failure is only written to the console; mef_Products may then stay
                // null, the loop below throws inside its try, the empty catch swallows it, and the
                // catalog gets no products.
                this._container.ComposeParts(this);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            ObservableCollection<ItemProduct> listItemProducts = new ObservableCollection<ItemProduct>();

            // 加载dll
            try
            {
                foreach (var pp in mef_Products)
                {
                    // Reading Value creates the plugin instance; keeping it in listIPoroducts lets
                    // both GetProductInstanceByCodeName overloads return these same objects rather
                    // than new ones.
                    IProducts product = pp.Value;
                    listIPoroducts.Add(product);

                    // Each IProduct is flattened into a display item that carries only its image
                    // path, code name, model name, series ID and config ID.
                    foreach (IProduct iproduct in product.products)
                    {
                        ItemProduct itemProduct = new ItemProduct();
                        itemProduct.strDrawImgPath = iproduct.m_strPathDrawImg;
                        itemProduct.CodeName = iproduct.m_CodeName;
                        itemProduct.strNameDisplay = iproduct.m_strModelName;
                        itemProduct.ID_String_Series = iproduct.m_ID_String_Series;
                        itemProduct.configID = iproduct.m_ConfigID;
                        listItemProducts.Add(itemProduct);
                    }
                }
            }
            catch (Exception)
            {

            }

            string jsonString = "";
            FileSystem fileSystem = new FileSystem();
            // The file contents arrive through the ref parameter and must deserialize to a CSeries
            // whose listSeries holds the known series.
            fileSystem.ReadFile(@"Config\Series\SeriesConfig.json", ref jsonString);
            cSeries = Newtonsoft.Json.JsonConvert.DeserializeObject<CProductManage.CSeries>(jsonString);

            // 判断产品系列
            foreach (var product in listItemProducts)
            {
                // The inner loop stops at the first series with an equal ID, so each product joins
                // at most one series; for example, a product with series "A" and a list [A, B, A]
                // lands only in the first A. A product whose ID matches no series appears nowhere.
                foreach (var series in cSeries.listSeries)
                {
                    // 如果產品系列和設備序列匹配，加到對應的清單中
                    if (product.ID_String_Series == series.ID_String_Series)
                    {
                        series.listProducts.Add(product);
                        break;
                    }
                }
            }

            // 加载各系列的图片
            foreach (var item in cSeries.listSeries)
            {
                // Pictures are loaded before padding, so the blank entries added below have no
                // image.
                item.ProductsImage = CImageTool.GetIconImage(item.strPathSeriesPicture);
            }

            // 添加空白系列填充
            ItemSeries itemEmpty = new ItemSeries();
            // One shared empty ItemSeries is placed once at the front and three times at the end,
            // so N configured series become N+4 entries; for 3 series the list has 7 entries, with
            // indices 0, 4, 5 and 6 blank, each with a null ID and no products.
            cSeries.listSeries.Insert(0, itemEmpty);
            cSeries.listSeries.Add(itemEmpty);
            cSeries.listSeries.Add(itemEmpty);
            cSeries.listSeries.Add(itemEmpty);
        }

        /// <summary>
        /// 读取图片
        /// </summary>
        void UpdateProductImage(string strPathProduct)
        {
            // Assigning through the property rather than the field switches the mode to svg and
            // raises the change notification.
            m_ImgProduct = LocalTool.Tools.CImageTool.ReadSvgImage(strPathProduct);
        }

        /// <summary>
        /// 产品详情
        /// </summary>
        public class ItemProduct
        {
            /// <summary>
            /// 产品图片路径
            /// </summary>
            public string strDrawImgPath
            {
                get; set;
            }
            /// <summary>
            /// 产品简称
            /// </summary>
            public string CodeName
            {
                get; set;
            }
            /// <summary>
            /// 产品显示名称
            /// </summary>
            public string strNameDisplay
            {
                get; set;
            }
            /// <summary>
            /// 系列ID
            /// </summary>
            public string ID_String_Series
            {
                get; set;
            }
            /// <summary>
            /// ConfigID
            /// </summary>
            public byte configID
            {
                get;set;
            }
        }

        /// <summary>
        /// 系列详情
        /// </summary>
        public class ItemSeries
        {
            /// <summary>
            /// 系列图片
            /// </summary>
            public BitmapImage ProductsImage
            {
                get;set;
            }
            /// <summary>
            /// 系列图片索引
            /// </summary>
            public DrawingImage DrawImageSeries
            {
                get;set;
            }
            /// <summary>
            /// 系列Id
            /// </summary>
            public string ID_String_Series
            {
                get;set;
            }
            /// <summary>
            /// 系列名称
            /// </summary>
            public string strSeriesNameDisplay
            {
                get;set;
            }
            /// <summary>
            /// 原始系列名称
            /// </summary>
            public string strSeriesNameOrigin
            {
                get;set;
            }
            /// <summary>
            /// 系列图片地址
            /// </summary>
            public string strPathSeriesPicture
            {
                get;set;
            }
            /// <summary>
            /// 产品列表
            /// </summary>
            public ObservableCollection<ItemProduct> listProducts = new ObservableCollection<ItemProduct>();
        }

        /// <summary>
        /// 所有产品系列
        /// </summary>
        public class CSeries : BaseModel
        {
            /// <summary>
            /// 产品系列列表集合
            /// </summary>
            public ObservableCollection<CProductManage.ItemSeries> listSeries
            {
                get { return _listSeries; }
                set
                {
                    // Only replacing the whole collection raises listSeries here; additions made
                    // to the existing collection, as in the constructor, are reported by the
                    // ObservableCollection itself.
                    _listSeries = value;
                    OnPropertyChanged("listSeries");
                }
            }

            /// <summary>
            /// Starting with an empty collection gives a new CSeries a list to add to before any
            /// series are assigned.
            /// </summary>
            private ObservableCollection<CProductManage.ItemSeries> _listSeries = new ObservableCollection<ItemSeries>();
        }

        /// <summary>
        /// 获取具体的产品实例
        /// </summary>
        /// <param name="strCodeName">产品类名</param>
        /// <param name="strConfigVer">产品版本</param>
        /// <returns></returns>
        public IProduct GetProductInstanceByCodeName(string strCodeName, string strConfigVer)
        {
            // Plugins are searched in load order, and the first product with an equal code name
            // whose CheckVersion accepts strConfigVer is returned; if none qualifies, the result
            // is null.
            foreach (var products in listIPoroducts)
            {
                foreach(var product in products.products)
                {
                    if (product.m_CodeName == strCodeName
                        && product.CheckVersion(strConfigVer))
                    {
                        return product;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取具体的产品实例
        /// </summary>
        /// <param name="itemProduct">产品详情</param>
        /// <returns></returns>
        public IProduct GetProductInstanceByCodeName(ItemProduct itemProduct
           )
        {
            foreach (var products in listIPoroducts)
            {
                foreach (var product in products.products)
                {
                    // This overload compares only the model name with the item's display name and
                    // ignores code name and version, so if two plugins share a model name, the
                    // first one loaded wins; if none matches, the result is null.
                    if (product.m_strModelName == itemProduct.strNameDisplay)
                    {
                        return product;
                    }
                }
            }
            return null;
        }
    }
}

/*
 * A plug-in's exported list of products that the host can offer.
 */
using System.Collections.Generic;

namespace SafConfigExInterface.InterfaceProduct
{
    /// <summary>
    /// 插件导出的产品集合 (MEF)
    /// </summary>
    public interface IProducts
    {
        List<IProduct> products { get; }
    }
}

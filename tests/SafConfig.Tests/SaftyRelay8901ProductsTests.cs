using SafConfigExInterface.classUser;
using SafConfigExInterface.InterfaceProduct;
using SaftyRelay8901.Complier;
using SaftyRelay8901.Product;
using System.Linq;
using Xunit;

namespace SafConfig.Tests
{
    public class SaftyRelay8901ProductsTests
    {
        /// <summary>
        /// The host's MEF import: CProducts reads the shipped product info and builds the four products
        /// with their series, model names, codes and the OEM resource paths
        /// </summary>
        [Fact]
        public void Products_AreBuiltFromTheShippedProductInfo()
        {
            // The constructor reads the product info itself, so no MEF container is needed here.
            IProducts cProducts = new CProducts();
            var products = cProducts.products.Cast<CProductBase>().ToList();

            Assert.Equal(new[] { "ID_LANTEREX8901-2A", "ID_LANTEREX8901-2A4S", "ID_LANTEREX8902-2A", "ID_LANTEREX8902-2A4S" },
                products.Select(x => x.m_CodeName));
            Assert.Equal(new[] { 1, 2, 3, 4 }, products.Select(x => x.m_ModelCode));
            Assert.Equal(new[] { "8901-2A", "8901-2A4S", "8902-2A", "8902-2A4S" }, products.Select(x => x.m_strModelName));
            Assert.All(products, x => Assert.Equal("SaftyRelay8901", x.m_ID_String_Series));
            // The 4S models have 6 input channels and the others have 3.
            Assert.Equal(new[] { 3, 6, 3, 6 }, products.Select(x => x.m_listStrInputCHs.Count));
            // Only the 8902 models take a Modbus slave address.
            Assert.Equal(new[] { CProductBase.ENUM_YesorNo_MbSlaveAddr.No, CProductBase.ENUM_YesorNo_MbSlaveAddr.No, CProductBase.ENUM_YesorNo_MbSlaveAddr.Yes, CProductBase.ENUM_YesorNo_MbSlaveAddr.Yes },
                products.Select(x => x.m_MbSlaveAddrType));
            Assert.Equal("/SaftyRelay8901;component/Resources/Themes_Resoures.xaml", products[0].ioem.Themes_Resoures);
        }

        /// <summary>
        /// Every product forces comm password 8901 for its makers' users and gives the master password
        /// (0xAAAA, which passes the relay's password check) to the manufacturer and administration only
        /// </summary>
        [Theory]
        [InlineData(CUserBase.ENUM_Authority.DEFALT_USER, 1111)]
        [InlineData(CUserBase.ENUM_Authority.USER, 1111)]
        [InlineData(CUserBase.ENUM_Authority.SuperUser, 8901)]
        [InlineData(CUserBase.ENUM_Authority.Manufacturer, 0xAAAA)]
        [InlineData(CUserBase.ENUM_Authority.Administration, 0xAAAA)]
        public void DownloadPassword_DependsOnTheUser(CUserBase.ENUM_Authority eAuthority, int password)
        {
            // Every product is checked, not just the first.
            foreach (CProductBase cProduct in ((IProducts)new CProducts()).products.Cast<CProductBase>())
            {
                // Every user gets comm password 1111, so the result depends on authority alone.
                // DEFALT_USER and USER keep 1111.
                cProduct.SetUser(new CUserBase { m_eAuthority = eAuthority, m_CommPassword = 1111 });
                Assert.Equal(password, ((CCommData_Config_8901)cProduct.New_ICommConfigData()).m_LocalPassword);
            }
        }
    }
}

/*
 * Checks the SaftyRelay8903 plug-in without loading WPF: the MEF export of the products, the
 * palette's module names against the plug-in's metadata, and the byte layout of the 8903 and
 * 8501/8502 configuration frames. Image8903 and Image8501 concatenate the frames in the order the
 * download writes them from address 0. Slice cuts a range out of such an image, so each assertion
 * pins a field to its download address. Each test builds its own objects, so nothing is shared.
 */
using LocalTool.Tools;
using SafConfigExInterface.InterfaceProduct;
using SaftyRelay8903.Complier;
using SaftyRelay8903.Product;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Xunit;

namespace SafConfig.Tests
{
    /// <summary>
    /// SaftyRelay8903 plug-in: product export, module palette and the configuration frames (paths without WPF)
    /// </summary>
    public class SaftyRelay8903ModelTests
    {
        /// <summary>
        /// Basic info then the function-block frame: the bytes the CRC covers, so the length equals
        /// the CRC write address.
        /// </summary>
        private static byte[] Image8903(CCommData_Config_8903 c)
        {
            return c.m_CStructBasicInfo.GetValue().Concat(c.m_CStructArrayFBFrame.GetValue()).ToArray();
        }

        /// <summary>
        /// Frame order is basic info, function blocks (analog, sensors, blocks), frequency values,
        /// executors; the offsets asserted below depend on this order.
        /// </summary>
        private static byte[] Image8501(CCommData_Config_8501_8502 c)
        {
            return c.m_cBasicInfo.GetValue().Concat(c.m_cArrayFBsFrame.GetValue()).Concat(c.m_cFreqValues.GetValue())
                .Concat(c.m_cArrayExecutorsFrame.GetValue()).ToArray();
        }

        /// <summary>
        /// Skip and Take do not throw past the end, so a short image gives a shorter slice and
        /// fails the comparison instead of throwing.
        /// </summary>
        private static byte[] Slice(byte[] bytes, int offset, int length)
        {
            return bytes.Skip(offset).Take(length).ToArray();
        }

        [Fact]
        public void Products_AreExportedThroughMef_FromTheShippedProductInfo()
        {
            // A catalog holding only CProducts, so Single proves the type exports exactly one
            // IProducts.
            using (CompositionContainer container = new CompositionContainer(new TypeCatalog(typeof(CProducts))))
            {
                IProducts exported = container.GetExportedValues<IProducts>().Single();
                // Sequences are compared element by element, so a product list in another order
                // fails as well.
                Assert.Equal(new[] { "ID_LANTEREX8903", "ID_LANTEREX8502", "ID_CZSR8501" }, exported.products.Select(p => p.m_CodeName));
                Assert.Equal(new[] { "SR8903", "SR8502", "SR8501" }, exported.products.Select(p => p.m_strModelName));
                Assert.All(exported.products, p => Assert.Equal("/SaftyRelay8903;component/Resources/Themes_Style.xaml", p.ioem.Themes_Style));
                string fonts = exported.products[0].ioem.Fonts;
                // Fonts is the resource folder ending in a slash, not a file.
                Assert.Equal("/SaftyRelay8903;component/Resources/", fonts);
            }
        }

        [Fact]
        public void Palette_EveryListedModuleNameIsAModuleClassThreeLevelsBelowCModuleBase()
        {
            // CModCreator registers the loaded types whose BaseType.BaseType.BaseType is CModuleBase, by class name;
            // read the same from the plug-in's metadata (the module classes are WPF controls and cannot be loaded here)
            Dictionary<string, string> baseByName = new Dictionary<string, string>();
            // The assembly file is read as metadata only; the module classes' types are never
            // loaded.
            using (FileStream stream = File.OpenRead(typeof(CProductBase).Assembly.Location))
            using (PEReader pe = new PEReader(stream, PEStreamOptions.PrefetchEntireImage))
            {
                MetadataReader md = pe.GetMetadataReader();
                foreach (TypeDefinitionHandle handle in md.TypeDefinitions)
                {
                    TypeDefinition type = md.GetTypeDefinition(handle);
                    string name = md.GetString(type.Name);
                    string baseName = null;
                    // Types with no base type are skipped.
                    if (type.BaseType.IsNil)
                    {
                        continue;
                    }
                    // A base in the same assembly is a TypeDefinition; one from another assembly
                    // is a TypeReference. Any other kind, such as a generic base, leaves baseName
                    // null.
                    if (type.BaseType.Kind == HandleKind.TypeDefinition)
                    {
                        baseName = md.GetString(md.GetTypeDefinition((TypeDefinitionHandle)type.BaseType).Name);
                    }
                    else if (type.BaseType.Kind == HandleKind.TypeReference)
                    {
                        baseName = md.GetString(md.GetTypeReference((TypeReferenceHandle)type.BaseType).Name);
                    }
                    // Only top-level types of the Database namespace are recorded, keyed by simple
                    // name, so namespaces play no part in the comparison.
                    if (md.GetString(type.Namespace) == "SaftyRelay8903.Database" && type.GetDeclaringType().IsNil)
                    {
                        baseByName[name] = baseName;
                    }
                }
            }
            // Unknown or null names map to null, so a chain that leaves the namespace fails the
            // assertion instead of throwing. Example: X → B1 → B2 → "CModuleBase" needs X, B1 and
            // B2 all recorded.
            Func<string, string> Up = name => name != null && baseByName.ContainsKey(name) ? baseByName[name] : null;
            foreach (CProductBase product in new CProductBase[] { new CProduct_8903(), new CProduct_8502(), new CProduct_8501() })
            {
                // All four palette lists of each product are checked together.
                IEnumerable<string> listed = product.m_ListStrSensors.Concat(product.m_ListStrFBs).Concat(product.m_ListStrExecutors).Concat(product.m_ListStrOthers);
                Assert.All(listed, name => Assert.Equal("CModuleBase", Up(Up(Up(name)))));
            }
        }

        [Fact]
        public void Config8903_LaysItsFramesAtTheDownloadAddresses()
        {
            CCommData_Config_8903 c = new CCommData_Config_8903();
            c.m_CStructBasicInfo.m_Password = 0x1234;
            c.m_CStructBasicInfo.m_Type = 6;
            c.m_CStructBasicInfo.m_ConfigId = 7;
            c.m_CStructArrayFBFrame.m_arraySensor[9].m_Sensor_type = 12;
            c.m_CStructArrayFBFrame.m_arraySensor[9].m_PositionY = 0x0102;
            c.m_CStructArrayFBFrame.m_arrayLogic[23].m_Function_in3_add = 105;
            c.m_CStructArrayFBFrame.m_arrayLogic[23].m_Time_par = 1500;
            c.m_CStructArrayFBFrame.m_arrayLogic[23].m_PositionX = 0x0304;
            c.m_CStructArrayFBFrame.m_arrayExecutor[3].m_PositionY = 0x0506;

            byte[] image = Image8903(c);

            // CCommConfigApp_8903: basic 0, sensors 12 + 6i, logic 72 + 12i, executors 360 + 4i, CRC written at 376
            Assert.Equal(c.GetAddress_CRC_Write(), image.Length);
            // 10 sensors + 24 logic blocks + 4 executors, the same counts the copy loops in the
            // next test use.
            Assert.Equal(38, c.m_CStructArrayFBFrame.GetNumAll());
            // Password 0x1234 is stored little-endian, followed by the type and config id bytes.
            Assert.Equal(new byte[] { 0x34, 0x12, 6, 7 }, Slice(image, 0, 4));
            // Sensor 9 starts at 12 + 54 = 66: type in byte 0, PositionY little-endian in bytes
            // 4–5.
            Assert.Equal(new byte[] { 12, 0, 0, 0, 0x02, 0x01 }, Slice(image, 12 + 6 * 9, 6));
            // Logic 23 starts at 72 + 276 = 348 and ends at 360, where executors begin. Input 3's
            // address is in byte 3, Time_par 1500 = 0x05DC in bytes 6–7, PositionX in bytes 8–9.
            Assert.Equal(new byte[] { 0, 0, 0, 105, 0, 0, 0xDC, 0x05, 0x04, 0x03, 0, 0 }, Slice(image, 72 + 12 * 23, 12));
            // Executor 3 starts at 360 + 12 = 372 with PositionY in bytes 2–3, ending at 376, the
            // CRC address.
            Assert.Equal(new byte[] { 0, 0, 0x06, 0x05 }, Slice(image, 360 + 4 * 3, 4));
            Assert.Equal(new byte[] { 0x34, 0x12 }, c.m_CStructBasicInfo.GetValue().Take(2));
        }

        [Fact]
        public void Config8903_FramesRoundTrip_ClearKeepsBasicInfo_AndCrcIsTheFramesCrc()
        {
            CCommData_Config_8903 c = new CCommData_Config_8903();
            c.m_CStructBasicInfo.m_MbSlaveAddr = 9;
            c.m_CStructArrayFBFrame.m_arrayLogic[0].m_Function_type = 101;
            c.m_CStructArrayFBFrame.m_arrayLogic[0].m_Function_out_add = 4;
            c.m_CStructArrayFBFrame.m_arraySensor[0].m_Sensor_add = 8;

            // The copy is filled frame by frame through SetValue, so equal CRCs below mean every
            // covered byte survived the round trip.
            CCommData_Config_8903 copy = new CCommData_Config_8903();
            copy.m_CStructBasicInfo.SetValue(c.m_CStructBasicInfo.GetValue());
            for (int i = 0; i < 10; i++)
            {
                copy.m_CStructArrayFBFrame.m_arraySensor[i].SetValue(c.m_CStructArrayFBFrame.m_arraySensor[i].GetValue());
            }
            for (int i = 0; i < 24; i++)
            {
                copy.m_CStructArrayFBFrame.m_arrayLogic[i].SetValue(c.m_CStructArrayFBFrame.m_arrayLogic[i].GetValue());
            }
            for (int i = 0; i < 4; i++)
            {
                copy.m_CStructArrayFBFrame.m_arrayExecutor[i].SetValue(c.m_CStructArrayFBFrame.m_arrayExecutor[i].GetValue());
            }
            Assert.Equal(9, copy.m_CStructBasicInfo.m_MbSlaveAddr);
            Assert.Equal(101, copy.m_CStructArrayFBFrame.m_arrayLogic[0].m_Function_type);
            Assert.Equal(4, copy.m_CStructArrayFBFrame.m_arrayLogic[0].m_Function_out_add);
            Assert.Equal(8, copy.m_CStructArrayFBFrame.m_arraySensor[0].m_Sensor_add);

            byte[] image = Image8903(c);
            ushort crc = c.CalculateDataCRC();
            // CalculateDataCRC is the CRC over the whole image, basic info included.
            Assert.Equal(CCrcTool.GetCRCValue(image, image.Length), crc);
            Assert.Equal(crc, copy.CalculateDataCRC());
            // The CRC's two-byte form converts back to the same value.
            Assert.Equal(crc, c.TransCRC_BytesToUint16(c.TransCRC_Uint16ToBytes(crc)));

            // ClearData zeroes the function blocks but keeps basic info, so the slave address 9
            // stays and the CRC changes.
            c.ClearData();
            Assert.Equal(0, c.m_CStructArrayFBFrame.m_arrayLogic[0].m_Function_type);
            Assert.Equal(9, c.m_CStructBasicInfo.m_MbSlaveAddr);
            Assert.NotEqual(crc, c.CalculateDataCRC());
        }

        [Fact]
        public void Config8501_LaysItsFramesAtTheDownloadAddresses_AndCrcIsTheFramesCrc()
        {
            CCommData_Config_8501_8502 c = new CCommData_Config_8501_8502();
            c.m_cBasicInfo.m_Password = 0xAAAA;
            c.m_cBasicInfo.m_MbSlaveAddr = 3;
            c.m_cArrayFBsFrame.m_arrayAnalogFrame[1].m_function_type = 117;
            c.m_cArrayFBsFrame.m_arrayCStructSensorsFrame[6].m_Sensor_type = 0x16;
            c.m_cArrayFBsFrame.m_arrayCStructFBsFrame[17].m_function_in4_add = 101;
            c.m_cArrayFBsFrame.m_arrayCStructFBsFrame[17].m_Freq_pra = 2.5f;
            c.m_cFreqValues.m_freq_unbalance_value = 0.05f;
            c.m_cArrayExecutorsFrame.m_arrayCStructExecutorsFrame[6].m_function_out_add = 64;

            byte[] image = Image8501(c);

            // CCommConfigApp_8501: basic 0, analog 8 + 24i, sensors 56 + 6i, FBs 100 + 16i, frequency 388,
            // executors 396 + 6i, CRC written at 438
            Assert.Equal(c.GetAddress_CRC_Write(), image.Length);
            // Password 0xAAAA fills bytes 0–1, the unset type and config id bytes 2–3, and the
            // slave address byte 4.
            Assert.Equal(new byte[] { 0xAA, 0xAA, 0, 0, 3 }, Slice(image, 0, 5));
            // Analog frame 1 starts at 8 + 24 = 32 with its function type in byte 0.
            Assert.Equal(117, image[8 + 24 * 1]);
            Assert.Equal(0x16, image[56 + 6 * 6]);
            // Block 17 starts at 100 + 272 = 372: input 4's address in byte 4, the float Freq_pra
            // in bytes 8–11.
            Assert.Equal(101, image[100 + 16 * 17 + 4]);
            Assert.Equal(BitConverter.GetBytes(2.5f), Slice(image, 100 + 16 * 17 + 8, 4));
            // The frequency block at 388 holds the threshold in its first four bytes and the
            // unbalance value in the next four.
            Assert.Equal(BitConverter.GetBytes(0.05f), Slice(image, 388 + 4, 4));
            // Executor 6 starts at 396 + 36 = 432 with its output address in byte 1; the last
            // executor ends at 438, the CRC address.
            Assert.Equal(64, image[396 + 6 * 6 + 1]);

            // A fresh block filled from the bytes gets back both the integer and the float field.
            CCommData_Config_8501_8502.CStructFBsFrame fb = new CCommData_Config_8501_8502.CStructFBsFrame();
            fb.SetValue(c.m_cArrayFBsFrame.m_arrayCStructFBsFrame[17].GetValue());
            Assert.Equal(101, fb.m_function_in4_add);
            Assert.Equal(2.5f, fb.m_Freq_pra);

            Assert.Equal(CCrcTool.GetCRCValue(image, image.Length), c.CalculateDataCRC());
            // As with the 8903, ClearData keeps the basic info and clears the blocks.
            c.ClearData();
            Assert.Equal(3, c.m_cBasicInfo.m_MbSlaveAddr);
            Assert.Equal(0, c.m_cArrayFBsFrame.m_arrayCStructFBsFrame[17].m_function_in4_add);
        }
    }
}

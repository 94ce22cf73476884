/*
 * Moves the configuration between text files, JSON strings and the module collection plus product
 * settings. Import checks that the model code matches and that the modules translate and pass the
 * function-block count check before it writes any product setting. Both directions return 1 on
 * success and -1 on failure.
 */
using System.IO;

namespace SaftyRelay8903.Database
{
    #region CModuleJson文件导入导出
    public class CModuleJson
    {
        public string ReadStringFromFile(string strPath)
        {
            return File.ReadAllText(strPath);
        }
        public void WriteStringFromFile(string strPath, string strContent)
        {
            // File.WriteAllText replaces an existing file completely.
            File.WriteAllText(strPath, strContent);
        }

        /// <summary>
        /// 2020.1.10修改，由Json字符串导入设置信息
        /// </summary>
        public int RecordImportDataFromJson(string strJson,ref CModCollection cModuleCollection, ref Product.CProductBase cProcduct)
        {
            // A JSON null document deserializes to null and is rejected. A record for a different
            // model code is also rejected before any module is touched.
            CJsonRecord jsonRecord = Newtonsoft.Json.JsonConvert.DeserializeObject<CJsonRecord>(strJson);
            if (jsonRecord == null)
            {
                return -1;
            }

            if (cProcduct.m_ModelCode != jsonRecord.m_ModelCode)
            {
                return -1;
            }
            if (cModuleCollection.TranslateFromJsonRecord(jsonRecord.m_ListJsonModule) < 0)
            {
                return -1;
            }
            if (cModuleCollection.CheckNumOfFBs() != null)
            {
                return -1;
            }

            // The casts to byte keep only the low 8 bits in the default unchecked context. For
            // example, a slave address of 300 would be stored as 44.
            cProcduct.m_ConfigID = (byte)jsonRecord.m_ConfigID;
            cProcduct.m_MbSlaveAddr = (byte)jsonRecord.m_MbSlaveAddr;
            cProcduct.m_MbFrequencyComparison = jsonRecord.m_MbFrequencyComparison;
            cProcduct.m_MbFrequencyImbalance = jsonRecord.m_MbFrequencyImbalance;

            return 1;
        }

        /// <summary>
        /// 2020.1.10修改，导出设置信息为Json字符串
        /// </summary>
        public int RecordExportDataToJson(CModCollection cModuleCollection, Product.CProductBase cProduct, out string strJsonText)
        {
            CJsonRecord jsonRecord = new CJsonRecord();
            // On failure the output string is null and no product field is read.
            if (cModuleCollection.TranslateToJsonRecord(ref jsonRecord.m_ListJsonModule) < 0)
            {
                strJsonText = null;
                return -1;
            }

            jsonRecord.m_ModelCode = cProduct.m_ModelCode;
            jsonRecord.m_ConfigID = cProduct.m_ConfigID;
            jsonRecord.m_MbSlaveAddr = cProduct.m_MbSlaveAddr;
            jsonRecord.m_MbFrequencyComparison = cProduct.m_MbFrequencyComparison;
            jsonRecord.m_MbFrequencyImbalance = cProduct.m_MbFrequencyImbalance;

            // Newtonsoft serializes the public fields of the record, so every m_ field above
            // appears in the JSON text.
            strJsonText = Newtonsoft.Json.JsonConvert.SerializeObject(jsonRecord);
            return 1;
        }
    }
    public class CModuleBase_Line : CModuleBase
    {
    }
    #endregion
}

/*
 * Moves a whole diagram to and from JSON text. CJsonRecord holds the product's model code,
 * configuration ID and slave address, plus one CJsonModuleObject per module giving its position,
 * size, parameter strings and pin links by module ID. Export fills the module list through
 * CModCollection first and copies the product fields after. Import checks the model code before
 * touching the collection and writes the product fields only once every check has passed.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Media;

namespace SaftyRelay8901.Database
{
    public class CJsonModuleObject
    {
        public class CSubInPort
        {
            public int m_ID;// 唯一标识一个模块
            public int m_indexTgtOutPin;//表示该pin的输出连接到其他模块的某个pin
        }
        /// <summary>
        /// One entry per output pin; because an output can feed several inputs, each entry holds a
        /// list of module ID and input pin index pairs.
        /// </summary>
        public class CSubOutPort
        {
            public class CModWithIndex
            {
                public int m_ID;
                public int m_indexTgtInPin;
            }
            public List<CModWithIndex> m_ListId = new List<CModWithIndex>();

        }
        public int m_ID;
        public string m_TypeName;
        public string m_DisplayName;
        public double m_width;
        public double m_height;
        public double m_Left;
        public double m_Top;
        public PointCollection Points;
        public List<CSubInPort> m_ListSubInPort = new List<CSubInPort>();
        public List<CSubOutPort> m_ListSubOutPort = new List<CSubOutPort>();
        public List<string> m_listParam = new List<string>();// 主要记录该模块的参数
    }
    public class CJsonRecord
    {
        public int m_ModelCode;
        public int m_ConfigID;
        public int m_MbSlaveAddr;

        public List<CJsonModuleObject> m_ListJsonModule = new List<CJsonModuleObject>();
    }
    public class CModuleJson
    {
        public string ReadStringFromFile(string strPath)
        {
            // File.ReadAllText throws when the file is missing or unreadable, and nothing here
            // catches it.
            return File.ReadAllText(strPath);
        }
        public void WriteStringFromFile(string strPath,string strContent)
        {
            File.WriteAllText(strPath, strContent);
        }

        /// <summary>
        /// Returns 1 on success and -1 on any failure: JSON that deserializes to null, a model code
        /// different from the product's, a failed translation into the collection, or a non-null
        /// result from the function-block count check.
        /// </summary>
        public int RecordImportDataFromJson(string strJson,ref CModCollection cModuleCollection, ref Product.CProductBase cProcduct)
        { 
            // 做内存真正的保存工作 一个电路图做一个大的json对象
            // 解析json
            CJsonRecord cJsonRecord = JsonConvert.DeserializeObject<CJsonRecord>(strJson);
            if(null == cJsonRecord)
            {
                return -1;
            }
            // 和产品型号检查
            if (cProcduct.m_ModelCode != cJsonRecord.m_ModelCode)
            {
                return -1;
            }
            // 然后还原数据对象
            if(cModuleCollection.TranslateFromJsonRecord(cJsonRecord.m_ListJsonModule) < 0)
            {
                return -1;
            }
            // 检查数量合法性
            if (cModuleCollection.CheckNumOfFBs() != null)
            {
                return -1;
            }
            // The byte cast keeps only the low 8 bits, so a stored 300 becomes 44.
            cProcduct.m_ConfigID = (byte)cJsonRecord.m_ConfigID;
            cProcduct.m_MbSlaveAddr = (byte)cJsonRecord.m_MbSlaveAddr;
            return 1;
        }

        /// <summary>
        /// On failure strJsonText is null and the product fields are not read; on success it holds
        /// Newtonsoft's serialization of the whole record.
        /// </summary>
        public int RecordExportDataToJson(CModCollection cModuleCollection, Product.CProductBase cProduct, out string strJsonText)
        {
            CJsonRecord cJsonRecord = new CJsonRecord();
            if(cModuleCollection.TranslateToJsonRecord(ref cJsonRecord.m_ListJsonModule) < 0)
            {
                strJsonText = null;
                return -1;
            }
            // 添加设备信息
            cJsonRecord.m_ModelCode = cProduct.m_ModelCode;
            cJsonRecord.m_ConfigID = cProduct.m_ConfigID;
            cJsonRecord.m_MbSlaveAddr = cProduct.m_MbSlaveAddr;
            // 然后编码
            strJsonText = JsonConvert.SerializeObject(cJsonRecord);
            return 1;
        }
    }
}

/*
 * Plain data classes used as the JSON form of a saved configuration. A record carries the product
 * settings and a list of module objects. Each module object stores its type, position, size and
 * parameters as strings. Its input and output port lists tie modules together by ID and pin index,
 * and a connecting line also keeps its points.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace SaftyRelay8903.Database
{
    public class CJsonModuleObject
    {
        public int m_ID;
        public string m_TypeName;
        public string m_DisplayName;

        public double m_width;
        public double m_height;
        public double m_Left;
        public double m_Top;
        public PointCollection Points;             //如果是连线就使用

        public List<CSubInPort> m_ListSubInPort = new List<CSubInPort>();
        public List<CSubOutPort> m_ListSubOutPort = new List<CSubOutPort>();

        /// <summary>
        /// Parameter values are kept as text, one entry per parameter in the module's own parameter
        /// order.
        /// </summary>
        public List<string> m_listParam = new List<string>();

        public class CSubInPort
        {
            public int m_ID;
            public int m_indexTgtOutPin;
        }

        public class CSubOutPort
        {
            public List<CModWithIndex> m_ListId = new List<CModWithIndex>();

            public class CModWithIndex
            {
                public int m_ID;
                public int m_indexTgtInPin;
            }
        }
    }
    public class CJsonRecord
    {
        //2020.1.10 新增
        public int m_ModelCode;     //产品型号代码
        public int m_ConfigID;      //配置ID
        public int m_MbSlaveAddr;   //Modbus从机地址
        public float m_MbFrequencyComparison;   //Modbus比较频率
        public float m_MbFrequencyImbalance;   //Modbus偏差频率

        public List<CJsonModuleObject> m_ListJsonModule = new List<CJsonModuleObject>();
    }
}

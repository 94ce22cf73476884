/*
 * Defines five output-port module types on the CModuleOutputPort base: one relay port and four
 * semiconductor ports. Each constructor sets m_OutputPortNo, the type and display names and a type
 * code, and clears the bottom title. It then hands PinInitData a one-element input list and a
 * one-element output list, both Boolean false. The classes differ only in these constants: the
 * type codes run from 239 down to 235, and the port numbers are 3, 4, 8, 16 and 32.
 */
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8901.Database
{
    // 输出端口继电器
    public class CMod_OutputRelay : CModuleOutputPort
    {
        /// <summary>
        /// Present in each of the five classes here; it starts at 0, and none of the constructors
        /// assigns it.
        /// </summary>
        public int m_NoChannel = 0; // 表示在系统级配置中的索引号
        // 默认构造函数， 会在这里完成类型数据的赋值
        public CMod_OutputRelay()
        {
            // 3 is binary 11, setting bits 0 and 1. The semiconductor classes use 4, 8, 16 and 32,
            // each setting one higher bit, so no two of the five port numbers share a set bit.
            this.m_OutputPortNo = 3; // 表示有三个继电器
            this.m_TypeName = "OutputPortRelay";
            this.m_DisplayName = "OutputPort_Out1/Out2";
            // Each of the five classes has its own code from 239 to 235, so among them the code
            // alone tells which class an object is.
            this.m_TypeCode = 239; // 这个应该是随便写的，这个应根据功能块来定，或者和模块种类是无关的。
            this.m_BottomTitlevalue = null;

            // The input and output defaults are built as separate CValue objects, so changing one
            // pin's default does not touch the other.
            CPinInit initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> listInit = new List<CPinInit>();
            listInit.Add(initPin);

            CPinInit out_initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> out_listInit = new List<CPinInit>();
            out_listInit.Add(out_initPin);
            // PinInitData is called last, so m_OutputPortNo, the names and the type code are
            // already set when it runs.
            PinInitData(listInit, out_listInit);
        }
    }
    // 输出端口半导体输出1
    public class CMod_OutputSemiconductor1 : CModuleOutputPort
    {
        public int m_NoChannel = 0; // 表示在系统级配置中的索引号
        // 默认构造函数， 会在这里完成类型数据的赋值
        public CMod_OutputSemiconductor1()
        {
            // Bit 2 on its own, the lowest bit that the relay class's 3 leaves clear.
            this.m_OutputPortNo = 4;
            this.m_TypeName = "OutputPortSemiconductor1";
            this.m_DisplayName = "OutputPort_Out3";
            this.m_TypeCode = 238; // 这个应该是随便写的，这个应根据功能块来定，或者和模块种类是无关的。
            this.m_BottomTitlevalue = null;

            CPinInit initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> listInit = new List<CPinInit>();
            listInit.Add(initPin);

            CPinInit out_initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> out_listInit = new List<CPinInit>();
            out_listInit.Add(out_initPin);
            PinInitData(listInit, out_listInit);
        }
    }
    // 输出端口半导体输出2
    public class CMod_OutputSemiconductor2 : CModuleOutputPort
    {
        public int m_NoChannel = 0; // 表示在系统级配置中的索引号
        // 默认构造函数， 会在这里完成类型数据的赋值
        public CMod_OutputSemiconductor2()
        {
            // Bit 3 on its own; each following semiconductor class doubles the previous value.
            this.m_OutputPortNo = 8;
            this.m_TypeName = "OutputPortSemiconductor2";
            this.m_DisplayName = "OutputPort_Out4";
            this.m_TypeCode = 237; // 这个应该是随便写的，这个应根据功能块来定，或者和模块种类是无关的。
            this.m_BottomTitlevalue = null;

            CPinInit initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> listInit = new List<CPinInit>();
            listInit.Add(initPin);

            CPinInit out_initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> out_listInit = new List<CPinInit>();
            out_listInit.Add(out_initPin);
            PinInitData(listInit, out_listInit);
        }
    }
    // 输出端口半导体输出3
    public class CMod_OutputSemiconductor3 : CModuleOutputPort
    {
        public int m_NoChannel = 0; // 表示在系统级配置中的索引号
        // 默认构造函数， 会在这里完成类型数据的赋值
        public CMod_OutputSemiconductor3()
        {
            this.m_OutputPortNo = 16;
            this.m_TypeName = "OutputPortSemiconductor3";
            this.m_DisplayName = "OutputPort_Out5";
            this.m_TypeCode = 236; // 这个应该是随便写的，这个应根据功能块来定，或者和模块种类是无关的。
            this.m_BottomTitlevalue = null;

            CPinInit initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> listInit = new List<CPinInit>();
            listInit.Add(initPin);

            CPinInit out_initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> out_listInit = new List<CPinInit>();
            out_listInit.Add(out_initPin);
            PinInitData(listInit, out_listInit);
        }
    }
    // 输出端口半导体输出4
    public class CMod_OutputSemiconductor4 : CModuleOutputPort
    {
        public int m_NoChannel = 0; // 表示在系统级配置中的索引号
        // 默认构造函数， 会在这里完成类型数据的赋值
        public CMod_OutputSemiconductor4()
        {
            // Bit 5 on its own, the highest port number of the five.
            this.m_OutputPortNo = 32;
            this.m_TypeName = "OutputPortSemiconductor4";
            this.m_DisplayName = "OutputPort_Out6";
            // 235 is the lowest type code in this group; 236, 237 and 238 belong to the other
            // semiconductor classes.
            this.m_TypeCode = 235; // 这个应该是随便写的，这个应根据功能块来定，或者和模块种类是无关的。
            this.m_BottomTitlevalue = null;

            CPinInit initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> listInit = new List<CPinInit>();
            listInit.Add(initPin);

            CPinInit out_initPin = new CPinInit() { cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } };
            List<CPinInit> out_listInit = new List<CPinInit>();
            out_listInit.Add(out_initPin);
            PinInitData(listInit, out_listInit);
        }
    }
}

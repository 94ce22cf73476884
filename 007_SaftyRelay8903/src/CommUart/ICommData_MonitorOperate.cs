using SaftyRelay8903.Database;
using System.Collections.Generic;

namespace SaftyRelay8903.CommUart
{
    /// <summary>
    /// 监控运行数据: 功能块输出、输入输出通道状态
    /// </summary>
    public interface ICommData_MonitorOperate
    {
        /// <summary>
        /// 监控数据在继电器中的地址
        /// </summary>
        ushort GetDataAddress();

        /// <summary>
        /// 监控数据的字节数
        /// </summary>
        byte GetDataLength();

        /// <summary>
        /// 解析从继电器读到的监控数据
        /// </summary>
        void SetValue(byte[] bytes);

        /// <summary>
        /// 将功能块输出值写入画布上的功能块
        /// </summary>
        void UpdateValuesFBs(ref List<CModuleBase> m_listFBs);

        /// <summary>
        /// 将输入通道状态写入画布上的输入端口
        /// </summary>
        void UpdateValuesInputPort(ref List<CModuleBase> m_listInputPort);

        /// <summary>
        /// 将输出通道状态写入画布上的输出端口
        /// </summary>
        void UpdateValuesOutputPort(ref List<CModuleBase> m_listOutputPort);
    }
}

namespace SaftyRelay8903.CommUart
{
    /// <summary>
    /// 监控设备状态: 两个 MCU 各自的故障、指示灯、电压与温度
    /// </summary>
    public interface ICommData_MonitorStatus
    {
        /// <summary>
        /// 状态数据在继电器中的地址
        /// </summary>
        ushort GetDataAddress();

        /// <summary>
        /// 状态数据的字节数
        /// </summary>
        byte GetDataLength();

        /// <summary>
        /// 解析 MCU1 的状态数据
        /// </summary>
        void SetValue_MCU1(byte[] bytes);

        /// <summary>
        /// 解析 MCU2 的状态数据
        /// </summary>
        void SetValue_MCU2(byte[] bytes);

        /// <summary>
        /// 将两个 MCU 的原始数据换算为显示值
        /// </summary>
        void ConvertValue();
    }
}

namespace SaftyRelay8903.CommUart
{
    /// <summary>
    /// 配置数据包: 编译生成、下载到继电器或从继电器上装的完整配置
    /// </summary>
    public interface ICommData_Config
    {
        /// <summary>
        /// 清除功能块等配置数据 (基本信息保留)
        /// </summary>
        void ClearData();

        /// <summary>
        /// 按下载顺序拼接各帧后计算的校验和
        /// </summary>
        ushort CalculateDataCRC();

        /// <summary>
        /// 读回校验和的地址
        /// </summary>
        ushort GetAddress_CRC_Read();

        /// <summary>
        /// 写入校验和的地址
        /// </summary>
        ushort GetAddress_CRC_Write();

        /// <summary>
        /// 校验和的字节数
        /// </summary>
        byte GetLength_CRC();

        /// <summary>
        /// 将校验和从字节数组转为 uint16
        /// </summary>
        ushort TransCRC_BytesToUint16(byte[] bytes);

        /// <summary>
        /// 将 uint16 校验和转为字节数组
        /// </summary>
        byte[] TransCRC_Uint16ToBytes(ushort crc);
    }
}

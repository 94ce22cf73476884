namespace SaftyRelay8903.CommUart
{
    /// <summary>
    /// 标定数据包 (标定空间)
    /// </summary>
    public interface ICommData_Calibrate
    {
        /// <summary>
        /// 标定数据的校验和
        /// </summary>
        ushort CalculateDataCRC();

        /// <summary>
        /// 写入校验和的地址
        /// </summary>
        ushort GetAddress_CRC_Write();

        /// <summary>
        /// 将 uint16 校验和转为字节数组
        /// </summary>
        byte[] TransCRC_Uint16ToBytes(ushort crc);
    }
}

namespace LocalTool.Tools
{
    /// <summary>
    /// CRC 校验工具 (CRC-16/MODBUS: 多项式 0xA001 反射, 初值 0xFFFF)
    /// </summary>
    public class CCrcTool
    {
        /// <summary>
        /// 计算 data 前 length 个字节的 CRC
        /// </summary>
        public static ushort GetCRCValue(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
    }
}

namespace LocalTool.Tools
{
    /// <summary>
    /// 数值工具
    /// </summary>
    public static class CNumberTool
    {
        /// <summary>
        /// 取 value 的第 index 位
        /// </summary>
        public static bool GetBitValue(this ushort value, ushort index)
        {
            return ((value >> index) & 1) == 1;
        }

        /// <summary>
        /// 取 value 的第 index 位
        /// </summary>
        public static bool GetBitValue(this uint value, ushort index)
        {
            return ((value >> index) & 1) == 1;
        }

        /// <summary>
        /// 将 value 以低字节在前写入 bytes[offset], bytes[offset + 1]
        /// </summary>
        public static void TransUint16ToBytes(ushort value, ref byte[] bytes, int offset)
        {
            bytes[offset] = (byte)value;
            bytes[offset + 1] = (byte)(value >> 8);
        }
    }
}

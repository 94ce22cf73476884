// Stand-in for the HF RFID reader SDK (HFREADER.dll and its C# wrapper, namespace RFIDStation). The reader is a
// device that is not to be had here: this simulates one reader on one serial port with at most one ISO14443A tag
// in its field (UID, four-byte pages, password check by PWD_AUTH, RF field on/off), and stores what is written.
// The reader switches its antenna on for each command (antWorkTime), so the tag answers with the field on or off.
// Written from the calls of FDW_NFC_Tool only; it is not the maker's code.
using System;

namespace RFIDStation
{
    /// <summary>
    /// 自动操作回调
    /// </summary>
    public delegate void iso14443aImDeviceInfo(ref ISO14443A_IMINFO info);

    /// <summary>
    /// 模拟的 ISO14443A 标签：UID、4 字节页、访问密码
    /// </summary>
    public class HfTag
    {
        public const int PAGE_SIZE = 4;

        public byte[] m_Uid;
        public byte[] m_Password;
        public byte[] m_Pack;
        public byte[] m_Memory;

        /// <summary>
        /// 新标签：pageCount 页，内容为 0
        /// </summary>
        public HfTag(byte[] uid, byte[] password, int pageCount)
        {
            m_Uid = uid;
            m_Password = password;
            m_Pack = new byte[] { 0x80, 0x80 };
            m_Memory = new byte[pageCount * PAGE_SIZE];
        }
    }

    /// <summary>
    /// 读写器接口：一个读写器，位于 m_PortName 串口，场内标签为 m_Tag（null 表示无标签）
    /// </summary>
    public static class hfReaderDll
    {
        private const int ERR_NONE = 0;
        private const int ERR_NO_RESPONSE = 1;
        private const int ERR_RANGE = 2;
        private const byte CMD_PWD_AUTH = 0x1B;

        public static iso14443aImDeviceInfo imCallback;

        /// <summary>
        /// 模拟读写器所在的串口名
        /// </summary>
        public static string m_PortName = "COM3";

        /// <summary>
        /// 读写器地址
        /// </summary>
        public static ushort m_ReaderAddr = 0x0001;

        /// <summary>
        /// 场内的标签
        /// </summary>
        public static HfTag m_Tag;

        private static int m_Handle = -1;

        /// <summary>
        /// 载入驱动库，返回模块句柄
        /// </summary>
        public static int LoadLibrary(string fileName)
        {
            return string.IsNullOrEmpty(fileName) ? 0 : 1;
        }

        /// <summary>
        /// 打开串口，返回句柄；不是读写器所在的串口返回 -1
        /// </summary>
        public static int hfReaderOpenPort(string portName, string baudrate)
        {
            if (portName.StartsWith(@"\\.\"))
            {
                portName = portName.Substring(4);
            }
            if (portName != m_PortName || !uint.TryParse(baudrate, out _))
            {
                return -1;
            }
            m_Handle = 1;
            return m_Handle;
        }

        public static int hfReaderClosePort(int hPort)
        {
            if (hPort != m_Handle || m_Handle < 0)
            {
                return -1;
            }
            m_Handle = -1;
            return 1;
        }

        /// <summary>
        /// 设置读写器参数；应答中带回读写器地址
        /// </summary>
        public static int hfReaderSetConfig(int hPort, ushort srcAddr, ushort targetAddr, ref HFREADER_CONFIG config, byte[] sendBuffer, byte[] rcvBuffer)
        {
            if (!Answer(hPort, targetAddr, ref config.result))
            {
                return 0;
            }
            config.result.flag = ERR_NONE;
            return 1;
        }

        /// <summary>
        /// 射频场控制：0 关闭，1 打开，2 复位（关闭后打开）
        /// </summary>
        public static int hfReaderCtrlRf(int hPort, ushort srcAddr, ushort targetAddr, byte rf, ref HFREADER_OPRESULT result, byte[] sendBuffer, byte[] rcvBuffer)
        {
            if (!Answer(hPort, targetAddr, ref result) || rf > 2)
            {
                return -1;
            }
            result.flag = ERR_NONE;
            return 1;
        }

        /// <summary>
        /// 透传一帧到标签；标签只认 PWD_AUTH（1B + 密码 4 字节 + CRC_A），密码正确时应答 PACK + CRC_A
        /// </summary>
        public static int iso14443ADtu(int hPort, ushort srcAddr, ushort targetAddr, ref ISO14443A_DTU dtu, byte[] sendBuffer, byte[] rcvBuffer)
        {
            if (!Answer(hPort, targetAddr, ref dtu.result))
            {
                return 0;
            }
            byte[] tx = dtu.txFrame;
            dtu.result.flag = ERR_NO_RESPONSE;
            dtu.rxLen = 0;
            if (m_Tag != null && dtu.txLen == 7 && tx[0] == CMD_PWD_AUTH && CrcA(tx, 7) == 0
                && tx[1] == m_Tag.m_Password[0] && tx[2] == m_Tag.m_Password[1]
                && tx[3] == m_Tag.m_Password[2] && tx[4] == m_Tag.m_Password[3])
            {
                dtu.rxFrame[0] = m_Tag.m_Pack[0];
                dtu.rxFrame[1] = m_Tag.m_Pack[1];
                int crc = CrcA(dtu.rxFrame, 2);
                dtu.rxFrame[2] = (byte)crc;
                dtu.rxFrame[3] = (byte)(crc >> 8);
                dtu.rxLen = 4;
                dtu.result.flag = ERR_NONE;
            }
            return 1;
        }

        /// <summary>
        /// 自动操作：opMode 0 寻卡取 UID，1 读 blockNum 页，2 写 blockNum 页（从 blockAddr 起）；返回 0 表示读写器无应答；场内无标签时返回 1，UID 长度为 0
        /// </summary>
        public static int iso14443AImOperation(int hPort, ushort srcAddr, ushort targetAddr, ref ISO14443A_IMPARAM param, iso14443aImDeviceInfo callback, byte[] sendBuffer, byte[] rcvBuffer)
        {
            if (!Answer(hPort, targetAddr, ref param.result))
            {
                return 0;
            }
            if (m_Tag == null)
            {
                param.uid.len = 0;
                param.result.flag = ERR_NO_RESPONSE;
                return 1;
            }
            int start = (int)param.blockAddr * HfTag.PAGE_SIZE;
            int length = (int)param.blockNum * HfTag.PAGE_SIZE;
            param.result.flag = ERR_NONE;
            param.uid.len = (uint)m_Tag.m_Uid.Length;
            Array.Copy(m_Tag.m_Uid, param.uid.uid, m_Tag.m_Uid.Length);
            if (param.opMode != 0 && (start + length > m_Tag.m_Memory.Length || length > param.block.Length))
            {
                param.result.flag = ERR_RANGE;
            }
            else if (param.opMode == 1)
            {
                Array.Copy(m_Tag.m_Memory, start, param.block, 0, length);
            }
            else if (param.opMode == 2)
            {
                Array.Copy(param.block, 0, m_Tag.m_Memory, start, length);
            }
            if (callback != null)
            {
                ISO14443A_IMINFO info = new ISO14443A_IMINFO { opMode = (int)param.opMode, blockIndex = (int)param.blockAddr, uidLen = m_Tag.m_Uid.Length };
                callback(ref info);
            }
            return 1;
        }

        /// <summary>
        /// 句柄对得上且目标为本机地址或广播地址 0 时读写器应答，结果中带回读写器地址
        /// </summary>
        private static bool Answer(int hPort, ushort targetAddr, ref HFREADER_OPRESULT result)
        {
            result = default(HFREADER_OPRESULT);
            if (hPort < 0 || hPort != m_Handle || (targetAddr != m_ReaderAddr && targetAddr != 0))
            {
                return false;
            }
            result.srcAddr = m_ReaderAddr;
            result.targetAddr = targetAddr;
            return true;
        }

        /// <summary>
        /// ISO14443A 的 CRC_A（初值 0x6363，多项式 0x8408 反序）；帧含 CRC 时结果为 0
        /// </summary>
        private static int CrcA(byte[] frame, int length)
        {
            int crc = 0x6363;
            for (int i = 0; i < length; i++)
            {
                crc ^= frame[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
                }
            }
            return crc;
        }
    }
}

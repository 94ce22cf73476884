// Stand-in for the structs of the HF RFID reader SDK (HFREADER.dll) that CommunicationDevice uses.
// Written from the calls of FDW_NFC_Tool and the layouts in HFR9K.cs; it is not the maker's code.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// 命令操作结果信息
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct HFREADER_OPRESULT
{
    public UInt32 srcAddr;              //<应答的读写器地址
    public UInt32 targetAddr;           //<命令的目标地址
    public UInt32 flag;                 //<0 成功，其它为错误
    public UInt32 errType;              //<错误类型
    public UInt32 t;                    //<操作耗时
};

/// <summary>
/// ISO14443A 卡片 UID
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO14443A_UID
{
    public UInt32 type;                 //<卡片类型
    public UInt32 len;                  //<UID 长度
    public UInt32 sak;                  //<SAK
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public byte[] uid;                  //<UID
};

/// <summary>
/// 读写器配置
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct HFREADER_CONFIG
{
    public HFREADER_OPRESULT result;
    public UInt32 workMode;
    public UInt32 readerAddr;
    public UInt32 cmdMode;
    public UInt32 afiCtrl;
    public UInt32 uidSendMode;
    public UInt32 tagStatus;
    public UInt32 baudrate;
    public UInt32 beepStatus;
    public UInt32 afi;
};

/// <summary>
/// ISO14443A 自动操作参数：opMode 0 寻卡，1 读块，2 写块（每块 4 字节）
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO14443A_IMPARAM
{
    public HFREADER_OPRESULT result;
    public ISO14443A_UID uid;
    public UInt32 antNum;
    public UInt32 antWorkTime;
    public UInt32 opMode;
    public UInt32 opTimeout;
    public UInt32 blockAddr;
    public UInt32 blockNum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
    public byte[] block;
};

/// <summary>
/// 自动操作回调信息
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO14443A_IMINFO
{
    public Int32 opMode;
    public Int32 blockIndex;
    public Int32 uidLen;
    public Int32 tempr;
    public Int32 paTempr;
    public Int32 noise;
    public Int32 signal;
    public Int32 sofLv;
    public Int32 antIndex;
};

/// <summary>
/// ISO14443A 透传帧
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO14443A_DTU
{
    public HFREADER_OPRESULT result;
    public ISO14443A_UID uid;
    public UInt32 txBit;
    public UInt32 txLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
    public byte[] txFrame;
    public UInt32 rxBit;
    public UInt32 rxLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
    public byte[] rxFrame;
    public UInt32 timeout;
};

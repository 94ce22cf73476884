/*
 * Declares native-layout structs for passing ISO 14443A/B and ISO 15693 reader commands and
 * results through interop. Each struct lays out its fields in sequence, packed to 4 bytes, with
 * fixed-length arrays stored inline. Every struct but ISO15693_GATEUIDPARAM begins with an
 * HFREADER_OPRESULT result field. Count fields such as num, txLen or rxLen say how much of each
 * fixed buffer is in use.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO14443A_UIDPARAM
{
    public HFREADER_OPRESULT result;          //<命令操作结果信息
    /// <summary>
    /// The marshaler copies exactly SizeConst elements inline, so each ByValArray field in these
    /// structs should be allocated with its declared length, here 15, before the struct is passed
    /// to native code.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
    public ISO14443A_UID[] uid;          //<卡片RFID UID 数组
    public UInt32 remainNum;            //<本批次卡片数量剩余
    public UInt32 num;                  //<卡片数量
};

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO14443A_VALUEPARAM
{
    public HFREADER_OPRESULT result;          //<命令请求结果信息
    public ISO14443A_UID uid;            //<卡片RFID UID
    public UInt32 keyType;              //<验证KEY类型
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public byte[] key;          //<KEY值，长度为6个字节
    public UInt32 opCode;               //<参数操作码,详细参照命令协议说明
    public UInt32 blockAddr;            //<参数操作块地址
    public UInt32 transAddr;            //<参数传送块地址
    public Int32 value;            //<参数操作数据
};

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO14443B_DTU
{
    public HFREADER_OPRESULT result;          //<命令请求结果信息
    public UInt32 txLen;                //<发送数据长度
    /// <summary>
    /// txLen counts the valid bytes of this 4096-byte buffer, so it must stay within 0 to 4096.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
    public byte[] txFrame;          //<发送数据
    public UInt32 rxLen;                //<接收数据长度
    /// <summary>
    /// rxLen marks how many of these 4096 bytes hold a reply, and the bytes after it are left
    /// unused.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
    public byte[] rxFrame;          //<接收数据
    public UInt32 timeout;              //<超时时间设置
};

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO14443B_INFO
{
    public HFREADER_OPRESULT result;          //<命令请求结果信息
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public byte[] pupi;             //<PUPI信息
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public byte[] appField;         //<应用数据字段
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public byte[] protocol;         //<协议信息
};

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO15693_BLOCKPARAM
{
    public HFREADER_OPRESULT result;          //<命令请求结果信息
    /// <summary>
    /// The 128 bytes hold num blocks starting at addr, so 4-byte blocks allow at most 32 in one
    /// call.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public byte[] block;            //<读取的块数据
    public UInt32 addr;                 //<块地址
    public UInt32 num;                  //<块数量
};

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO15693_DTU
{
    public HFREADER_OPRESULT result;          //<命令请求结果信息
    public UInt32 txLen;                //<发送数据长度
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
    public byte[] txFrame;          //<发送数据
    public UInt32 rxLen;                //<接收数据长度
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
    public byte[] rxFrame;          //<接收数据
    public UInt32 timeout;              //<超时时间设置
};

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO15693_GATEUIDPARAM
{
    /// <summary>
    /// The 2048 bytes give room for 256 eight-byte ISO 15693 UIDs, one for each entry of the
    /// 256-entry rssi array, with num giving how many are filled.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
    public byte[] uid;              //<卡片UID
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public UInt32[] rssi;           //<卡片RSSI
    public UInt32 ant;                  //<当前轮询的天线地址
    public UInt32 num;                  //<卡片数量
};

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO15693_IMOP
{
    public HFREADER_OPRESULT result;          //<命令请求结果信息
    public UInt32 antNum;
    /// <summary>
    /// The 255 bytes give room for up to 255 antenna address bytes in one struct.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
    public byte[] antAddr;
    public UInt32 mode;
    public UInt32 tagNum;
    /// <summary>
    /// At 8 bytes per card, 2048 bytes give room for 256 cards, which matches the 256 one-byte
    /// entries of opBlockResult.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)] 
    public byte[] uid;	            //每张卡8字节UID
    public UInt32 blockNum;
    /// <summary>
    /// There is room for at most 8 block addresses in one operation.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] 
    public byte[] blockAddr;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] 
    public byte[] opBlockResult;    //每张卡 1字节操作结果
    /// <summary>
    /// When all 256 card slots are used, 8192 bytes leave 32 bytes per card, for example blockNum 8
    /// with a blockSize of 4.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8192)] 
    public byte[] block;		    //每张卡有效长度为blockNum*blockSize的有效数据
    public UInt32 timeout;              //<超时时间设置
    public UInt32 tagQuite;    //卡读写完成后，在当前轮询中是否将卡设置为quite状态 
};

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO15693_TAGPARAM
{
    public HFREADER_OPRESULT result;          //<命令请求结果信息
    public UInt32 infoFlag;             //<卡片INFO标志
    public UInt32 dsfid;                //<DSFID
    public UInt32 afi;                  //<AFI
    public UInt32 blockNum;             //<块数量
    public UInt32 blockSize;            //<块大小
    public UInt32 ic;                   //<IC厂商
};

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ISO15693_UIDPARAM
{
    public HFREADER_OPRESULT result;          //<命令请求结果信息
    /// <summary>
    /// The 200 bytes fit only 25 eight-byte UIDs, so larger tag counts need more calls, with
    /// remainNum showing what is left.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
    public byte[] uid;              //<卡片UID数组
    public UInt32 remainNum;            //<本批次卡片数量剩余
    public UInt32 num;                  //<卡片数量
};

/*
 * NFC enums for read/write direction, block operation mode and polling style, with explicit values
 * starting at 0.
 */
using System;

namespace CommunicationDevice.NFC
{
    public enum ReadWriteMode
    {
        Read = 0,
        Write = 1,
    }
    public enum OpModeEnum
    {
        ReadOnly = 0,
        ReadBlock = 1,
        WriteBlock = 2
    }
    public enum PollingType
    {
        Single =0,
        Multiple=1,
        Performance_Test = 2,
    }
}

/*
 * Driver kinds USB (0) and NFC (1), each carrying a Remark label.
 */
using LocalTool.Tools;

namespace CommunicationDevice.CommunalEnum
{
    public enum DriverType
    {
        [Remark("USB")]
        USB = 0,
        [Remark("NFC")]
        NFC = 1
    }




}

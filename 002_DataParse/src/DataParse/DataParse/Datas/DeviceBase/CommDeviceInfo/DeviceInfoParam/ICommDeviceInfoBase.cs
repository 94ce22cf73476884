/*
 * Contract for a device record holding its product string, device path and driver type.
 */
using CommunicationDevice.CommunalEnum;

namespace CommunicationDevice.DeviceBase
{
    //产品属性文件
    public interface ICommDeviceInfoBase
    {
        string ProductString { get; set; }
        string DevicePath { get; set; }
        DriverType DeviceType { get; set; }
    }
}

/*
 * Contract for one transport driver that keeps its devices in an observable collection and tracks
 * the current and previous device. It can refresh or clear that list, set the current device, set
 * connection parameters and disconnect.
 */
using CommunicationDevice.CommunalEnum;
using CommunicationDevice.DeviceBase;
using System.Collections.ObjectModel;

namespace CommunicationDevice.Comm_Drivers
{
    public interface ICommSubDriver
    {
        /// <summary>
        /// The event carries no arguments, so a handler must query the driver for any context it
        /// needs.
        /// </summary>
        event Event_Handler OnReadTimeout;

        #region 集合
        #region 连接
        //断开与设备的连接
        void DisconnectDevice();
        #endregion
        void ClearDeviceList();
        void SetConnectParameter();
        #region 设备集合
        //获取设备列表
        void RefreshDeviceList();
        #endregion 
        #endregion
        #region 属性
        //程序登录后，第一个访问的属性，代表在线设备
        ObservableCollection<ICommDeviceInfoBase> m_DeviceList { get; set; } 
        //m_CurrentDevice 一般情况下为访问属性，当初始化并连接成功后为f访问属性
        ICommDeviceInfoBase m_CurrentDevice { get; set; }
        //m_PreviouslyDevice 当前一个连接成功
        ICommDeviceInfoBase m_PreviouslyDevice { get; set; }
        #endregion
        #region 属性_获取接口类别
        DriverType m_DriverType { get;}
        /// <summary>
        /// Returns a bool so callers can check for success before using the current device.
        /// </summary>
        bool SetCurrentDevice(ICommDeviceInfoBase commDeviceInfoBase);
        #endregion
    }
}

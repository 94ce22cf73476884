/*
 * Contract for a top-level driver that holds sub-drivers, the current one, and an observable
 * device list it can refresh or clear.
 */
using CommunicationDevice.DeviceBase;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CommunicationDevice.Comm_Drivers
{
    /// <summary>
    /// Parameterless callback type, used by ICommSubDriver.OnReadTimeout.
    /// </summary>
    public delegate void Event_Handler();

    public interface ICommDriver
    {
        List<ICommSubDriver> m_subDriverList { get; set; }
        ICommSubDriver m_CurrentDriver { get; set; }


        ObservableCollection<ICommDeviceInfoBase> m_DeviceList { get; set; }
        void RefreshDeviceList();
        void ClearDeviceList();

    }
}

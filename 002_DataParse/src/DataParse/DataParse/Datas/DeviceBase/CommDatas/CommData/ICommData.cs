/*
 * Contract for data objects that report their count and take a sub-driver.
 */
using CommunicationDevice.Comm_Drivers;

namespace CommunicationDevice.Comm_Datas
{
    public interface ICommDataBase
    {

        ushort GetNumOfData();

        void SetCommDriver(ICommSubDriver mbDriver);
    }
}

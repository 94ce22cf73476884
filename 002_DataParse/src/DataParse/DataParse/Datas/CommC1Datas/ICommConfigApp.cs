/*
 * Contract for a configuration app that takes its data, CRC config, sub-driver and product through
 * SetData and offers upload, download and flash-write operations.
 */
using CommunicationDevice.Comm_Datas;
using CommunicationDevice.Comm_Drivers;
using SafConfigExInterface.InterfaceProduct;

namespace CommunicationDevice.Comm_ConfigApp
{
    public interface ICommConfigApp
    {
        float Percent { get; set; }
        #region 方法
        void SetData(ICommDataBase cCommData, ICommData_Config cDataConfig, ICommSubDriver m_currentDriver, IProduct product);
        void CommUpload();
        void CommDownload();
        void Comm_WriteIntoFlash();

        #endregion
    }
}

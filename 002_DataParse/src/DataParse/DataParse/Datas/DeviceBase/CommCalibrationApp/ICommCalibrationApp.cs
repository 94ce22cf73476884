/*
 * Contract for calibration data exchange, offering upload, download and flash-write operations
 * plus a settable float Percent.
 */
using CommunicationDevice.Comm_CalibrationApp;
using CommunicationDevice.Comm_Datas;

namespace CommunicationDevice.Comm_CalibrationApp
{
    public interface ICommCalibrationApp
    {
        float Percent { get; set; }
        void CommUpload();
        void CommDownload();
        void Comm_WriteIntoFlash();
    }
}

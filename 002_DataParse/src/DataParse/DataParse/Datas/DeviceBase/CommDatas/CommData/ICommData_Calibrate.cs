/*
 * Calibration data contract that adds a model-code string to the base data contract.
 */
namespace CommunicationDevice.Comm_Datas
{
    public interface ICommData_Calibrate : ICommDataBase
    {
        string GetModelCodeString();


    }



}

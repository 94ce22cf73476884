/*
 * Contract for computing a data CRC and converting it between ushort and byte form.
 */
namespace CommunicationDevice.Comm_Datas
{
    public interface ICommData_Config
    {
        ushort CalculateDataCRC();
        byte[] TransCRC_Uint16ToBytes(ushort crc);
        ushort TransCRC_BytesToUint16(byte[] bytes);
        byte GetLength_CRC();
    }



}

using System.Collections.Generic;
using SaftyRelay8901.Database;

namespace SaftyRelay8901.CommUart
{
    /// <summary>
    /// The run data a relay reports while monitored (FB outputs, input and output channels), written onto
    /// the canvas's modules; ICommData_Config, ICommConfigApp and ICommData_MonitorStatus are 8903's
    /// </summary>
    public interface ICommData_MonitorOperate
    {
        /// <summary>
        /// Address of the run data in the relay
        /// </summary>
        ushort GetDataAddress();

        /// <summary>
        /// Length of the run data in bytes
        /// </summary>
        byte GetDataLength();

        /// <summary>
        /// Parses the run data read from the relay
        /// </summary>
        void SetValue(byte[] bytes);

        /// <summary>
        /// Writes the FB outputs onto the canvas's function blocks
        /// </summary>
        void UpdateValuesFBs(ref List<CModuleBase> m_listFBs);

        /// <summary>
        /// Writes the input channels onto the canvas's input ports
        /// </summary>
        void UpdateValuesInputPort(ref List<CModuleBase> m_listInputPort);

        /// <summary>
        /// Writes the output channels onto the canvas's output ports
        /// </summary>
        void UpdateValuesOutputPort(ref List<CModuleBase> m_listOutputPort);
    }
}

namespace SaftyRelay8903.CommUart
{
    /// <summary>
    /// 配置数据的下载、上装与写入 Flash
    /// </summary>
    public interface ICommConfigApp
    {
        /// <summary>
        /// 设置通讯串口
        /// </summary>
        void SetCommPort(CSerialPort.CPortApp_Uart cPort);

        /// <summary>
        /// 当前操作的进度 (0~100)
        /// </summary>
        int Percent { get; set; }

        /// <summary>
        /// 下载完整的配置
        /// </summary>
        void CommDownload(ICommData_Config cData);

        /// <summary>
        /// 上装完整的配置
        /// </summary>
        void CommUpload(ref ICommData_Config cData);

        /// <summary>
        /// 将已下载的配置写入 Flash
        /// </summary>
        void Comm_WriteIntoFlash();
    }
}

namespace SaftyRelay8903.Complier
{
    public partial class CCommData_MonitorStatus_8501
    {
        /// <summary>
        /// ListLed 中各指示灯的序号: MCU1 的 5 个灯 (0~4) 与 MCU2 的 5 个灯 (5~9);
        /// 名称为 8502 面板上的灯 (8501 的 CH1~CH4 即 IN1、IN2、A1、A2 的位置)
        /// </summary>
        public enum EnLedStatus
        {
            PI1 = 0,
            PI2 = 1,
            sin = 2,
            cos = 3,
            OUT1 = 4,
            IN1 = 5,
            IN2 = 6,
            A1 = 7,
            A2 = 8,
            OUT2 = 9
        }
    }

    public partial class CCommData_MonitorOperate_8501
    {
        /// <summary>
        /// 8502 的监控数据序号. 输入 (cInValues): 频率 PI1、PI2、sin、cos 为 0~3, 数字输入 DI0 (CH3) 为 4;
        /// 输出 (cOutValues): OUT1~OUT4 为 0~3, 模拟量 AO1、AO2 为 4、5
        /// </summary>
        public enum EnData
        {
            PI1 = 0,
            PI2 = 1,
            sin = 2,
            cos = 3,
            CH3 = 4,
            OUT1 = 0,
            OUT2 = 1,
            OUT3 = 2,
            OUT4 = 3,
            AO1 = 4,
            AO2 = 5
        }
    }
}

using System;

namespace LocalTool.BaseINotify
{
    /// <summary>
    /// 事件传递数据
    /// </summary>
    public class BaseEventArgs
    {
        /// <summary>
        /// 消息传递类型
        /// </summary>
        public MessageType Message { get; set; }

        /// <summary>
        /// 操作成功与否章
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 介质设备通信类型
        /// </summary>
        public string CommunicationDeviceType { get; set; }

        /// <summary>
        /// 传递数据操作
        /// </summary>
        public object TransferData { get; set; }

        /// <summary>
        /// 返回的数据：主要为异或和
        /// </summary>
        public Byte[] FeedBackByte { get; set; }
    }
}

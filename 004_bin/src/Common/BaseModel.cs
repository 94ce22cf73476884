/*
 * Base class that lets data models raise PropertyChanged for WPF bindings. Subclasses pass the
 * changed property's name to OnPropertyChanged.
 */
using System.ComponentModel;

namespace LocalTool.BaseINotify
{
    /// <summary>
    /// 数据模型基类: 属性变更通知
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性已变更
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

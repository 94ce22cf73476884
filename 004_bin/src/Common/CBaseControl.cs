/*
 * The same change notification as BaseModel, on a UserControl base so a control can be its own
 * binding source. Raising it does nothing when no handler is attached.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace LocalTool.BaseINotify
{
    /// <summary>
    /// 控件基类: UserControl 加属性变更通知
    /// </summary>
    public class CBaseControl : UserControl, INotifyPropertyChanged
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

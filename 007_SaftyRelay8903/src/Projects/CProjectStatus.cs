/*
 * Holds project UI state as bindable properties: three enable flags, one visibility for a
 * calibration element, a status text and a status colour. Each setter stores the value and then
 * calls OnPropertyChanged from BaseModel with the property's own name, so bound controls refresh.
 * No setter compares the old and new values, so assigning the same value again still raises a
 * notification.
 */
using LocalTool.BaseINotify;
using System.Windows;
using System.Windows.Media;

namespace SaftyRelay8903.Projects
{
    public class CProjectStatus : BaseModel
    {

        /// <summary>
        /// Starts true, as does _isEnabled_Monitor, while _isEnabled_Simulate starts false.
        /// </summary>
        bool _isEnabled_BuildProject = true;
        public bool bIsEnabled_BuildProject
        {
            get
            {
                return _isEnabled_BuildProject;
            }
            set
            {
                _isEnabled_BuildProject = value;
                // The string must match the property name exactly or bindings to it won't update;
                // the same holds for every setter here.
                OnPropertyChanged("bIsEnabled_BuildProject");
            }
        }


        bool _isEnabled_Simulate=false;
        public bool bIsEnabled_Simulate
        {
            get
            {
                return _isEnabled_Simulate;
            }
            set
            {
                _isEnabled_Simulate = value;
                OnPropertyChanged("bIsEnabled_Simulate");
            }
        }

        bool _isEnabled_Monitor = true;
        public bool bIsEnabled_Monitor
        {
            get
            {
                return _isEnabled_Monitor;
            }
            set
            {
                _isEnabled_Monitor = value;
                OnPropertyChanged("bIsEnabled_Monitor");
            }
        }



        /// <summary>
        /// Starts collapsed, so an element bound to it takes no layout space until code sets it to
        /// Visible.
        /// </summary>
        Visibility _isVisible_Calibrate = Visibility.Collapsed;
        public Visibility bIsVisible_Calibrate
        {
            get { return _isVisible_Calibrate; }
            set
            {
                _isVisible_Calibrate = value;
                OnPropertyChanged("bIsVisible_Calibrate");
            }
        }

        public CProjectStatus() { }
        /// <summary>
        /// Initial status text, paired with the initial colour below; both change only through
        /// their setters.
        /// </summary>
        string _StatusText = "Editing";
        public string m_StatusText
        {
            get
            {
                return _StatusText;
            }
            set
            {
                _StatusText = value;
                OnPropertyChanged("m_StatusText");
            }
        }

        Color _StatusColor = Color.FromRgb(182, 210, 255);
        public Color m_StatusColor
        {
            get
            {
                return _StatusColor;
            }
            set
            {
                _StatusColor = value;
                OnPropertyChanged("m_StatusColor");
            }
        }
    }
}

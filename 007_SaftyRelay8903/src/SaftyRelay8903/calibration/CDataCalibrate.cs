/*
 * Holds the eight calibration values as floats: current and voltage, each with a high and a low
 * value, for two output channels. Every setter raises PropertyChanged, even when the value does
 * not change. CalibrateView binds one text box to each property. CCommCalibrateApp reads the
 * values when saving and overwrites them on upload, so device data and screen stay in step through
 * these properties.
 */
using LocalTool.BaseINotify;

namespace SaftyRelay8903.Calibration
{
    public class CDataCalibrate : BaseModel
    {
        private float _ao1_co_high;
        public float m_ao1_co_high
        {
            get { return _ao1_co_high; }
            set
            {
                _ao1_co_high = value;
                // The string must match the property name exactly, because the view's Bindings and
                // the change notice both use it.
                OnPropertyChanged("m_ao1_co_high");
            }
        }

        private float _ao2_co_high;
        public float m_ao2_co_high
        {
            get { return _ao2_co_high; }
            set
            {
                _ao2_co_high = value;
                OnPropertyChanged("m_ao2_co_high");
            }
        }

        private float _ao1_co_low;
        public float m_ao1_co_low
        {
            get { return _ao1_co_low; }
            set
            {
                _ao1_co_low = value;
                OnPropertyChanged("m_ao1_co_low");
            }
        }

        private float _ao2_co_low;
        public float m_ao2_co_low
        {
            get { return _ao2_co_low; }
            set
            {
                _ao2_co_low = value;
                OnPropertyChanged("m_ao2_co_low");
            }
        }

        private float _ao1_vo_high;
        public float m_ao1_vo_high
        {
            get { return _ao1_vo_high; }
            set
            {
                _ao1_vo_high = value;
                OnPropertyChanged("m_ao1_vo_high");
            }
        }

        private float _ao2_vo_high;
        public float m_ao2_vo_high
        {
            get { return _ao2_vo_high; }
            set
            {
                _ao2_vo_high = value;
                OnPropertyChanged("m_ao2_vo_high");
            }
        }

        private float _ao1_vo_low;
        public float m_ao1_vo_low
        {
            get { return _ao1_vo_low; }
            set
            {
                _ao1_vo_low = value;
                OnPropertyChanged("m_ao1_vo_low");
            }
        }

        private float _ao2_vo_low;
        public float m_ao2_vo_low
        {
            get { return _ao2_vo_low; }
            set
            {
                _ao2_vo_low = value;
                OnPropertyChanged("m_ao2_vo_low");
            }
        }
        public CDataCalibrate()
        {
        }
    }
}

/*
 * Holds the user-scoped sizes of the work panel, input and output ports, sensors and function
 * blocks as application settings. Each value is read and written through the base class indexer
 * under its own property name, and the attribute gives the value used until one is saved. A single
 * synchronized instance is shared through Default.
 */
using System.Configuration;

namespace SaftyRelay8901.Properties
{
    /// <summary>
    /// The sizes the canvas and the modules read (user settings; the work panel height is saved back)
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized, and
        /// every caller goes through this one object.
        /// </summary>
        private static Settings m_Default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return m_Default; }
        }

        /// <summary>
        /// The indexer key must match the property name exactly, because the settings base looks
        /// the value up and saves it under that name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1400")]
        public double workPanelWidth
        {
            // The cast unboxes the stored object, which holds a double because the property is
            // declared as double.
            get { return (double)this["workPanelWidth"]; }
            set { this["workPanelWidth"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("753")]
        public double workPanelHeight
        {
            get { return (double)this["workPanelHeight"]; }
            set { this["workPanelHeight"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("60")]
        public double m_PortWidth
        {
            get { return (double)this["m_PortWidth"]; }
            set { this["m_PortWidth"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double m_PortHeight
        {
            get { return (double)this["m_PortHeight"]; }
            set { this["m_PortHeight"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("220")]
        public double m_SensorWidth
        {
            get { return (double)this["m_SensorWidth"]; }
            set { this["m_SensorWidth"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("86")]
        public double m_SensorHeight
        {
            get { return (double)this["m_SensorHeight"]; }
            set { this["m_SensorHeight"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("120")]
        public double m_FBWidth
        {
            get { return (double)this["m_FBWidth"]; }
            set { this["m_FBWidth"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double m_FBHeight
        {
            get { return (double)this["m_FBHeight"]; }
            set { this["m_FBHeight"] = value; }
        }
    }
}

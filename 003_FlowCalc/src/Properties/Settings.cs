/*
 * Keeps per-user settings through ApplicationSettingsBase: the database connection values that
 * data.LoadGasList reads, and the flag for the suggested sensor panel. Changes persist only after
 * Default.Save().
 */
using System.Configuration;

namespace FlowCalc.Properties
{
    /// <summary>
    /// User settings, kept per user and written by Save().
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so that access to it is synchronised across
        /// threads.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Each indexer key must equal its property name. Until a value is stored, the default text
        /// is converted to the property's type.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool xSuggestedSensor
        {
            get { return (bool)this["xSuggestedSensor"]; }
            set { this["xSuggestedSensor"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("localhost")]
        public string Server
        {
            get { return (string)this["Server"]; }
            set { this["Server"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("va5xx")]
        public string DbName
        {
            get { return (string)this["DbName"]; }
            set { this["DbName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("flowcalc")]
        public string User
        {
            get { return (string)this["User"]; }
            set { this["User"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("flowcalc")]
        public string Password
        {
            get { return (string)this["Password"]; }
            set { this["Password"] = value; }
        }
    }
}

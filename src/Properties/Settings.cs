/*
 * Holds one user-scoped boolean setting, ManhatanLines, which is false by default and is read and
 * written through the single synchronized instance that Default returns.
 */
using System.Configuration;

namespace Prediktor1.Properties {
    public sealed class Settings : ApplicationSettingsBase {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ManhatanLines {
            get { return (bool)this["ManhatanLines"]; }
            set { this["ManhatanLines"] = value; }
        }
    }
}

/*
 * Typed wrapper over the framework's settings store. Each property reads and writes the base
 * indexer under a name that must exactly match the property name; a mismatch throws
 * SettingsPropertyNotFoundException at run time. Until a value is assigned, the
 * DefaultSettingValue text is converted to the property's type. Changes stay in memory until the
 * inherited Save is called. All code reaches the settings through the single Default instance.
 */
using System.Configuration;

namespace valdeVex.Properties
{
    /// <summary>
    /// User-scoped application settings kept by the framework in the user's user.config. The
    /// auto_sync_* values are minutes between synchronisations, 0 = off; Shop_IdJezyka -1 means no
    /// language chosen by hand, so MainWindow picks the Polish locale.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that the framework locks around each access. The same
        /// object is returned by Default for the whole life of the process.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ShopUrl
        {
            // The indexer returns object. The cast matches because the framework stores each value
            // as the declared property type (string here, bool, double or int below).
            get { return (string)this["ShopUrl"]; }
            set { this["ShopUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ApiUser
        {
            get { return (string)this["ApiUser"]; }
            set { this["ApiUser"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ApiKey
        {
            get { return (string)this["ApiKey"]; }
            set { this["ApiKey"] = value; }
        }

        /// <summary>
        /// The attribute text "False" is parsed into the bool false when nothing has been stored
        /// yet.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SkonfigurowanoPolaczenieSklep
        {
            get { return (bool)this["SkonfigurowanoPolaczenieSklep"]; }
            set { this["SkonfigurowanoPolaczenieSklep"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Licencja_NIP
        {
            get { return (string)this["Licencja_NIP"]; }
            set { this["Licencja_NIP"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Licencja_Klucz
        {
            get { return (string)this["Licencja_Klucz"]; }
            set { this["Licencja_Klucz"] = value; }
        }

        /// <summary>
        /// Until the window values are stored, all four read as 0.0, converted from the attribute
        /// text "0".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double window_posX
        {
            get { return (double)this["window_posX"]; }
            set { this["window_posX"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double window_posY
        {
            get { return (double)this["window_posY"]; }
            set { this["window_posY"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double window_width
        {
            get { return (double)this["window_width"]; }
            set { this["window_width"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double window_height
        {
            get { return (double)this["window_height"]; }
            set { this["window_height"] = value; }
        }

        /// <summary>
        /// A free-form string with no check, so any text written here is read back unchanged.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("normal")]
        public string window_state
        {
            get { return (string)this["window_state"]; }
            set { this["window_state"] = value; }
        }

        /// <summary>
        /// The five auto_sync_* values are separate ints with identical defaults. Adding another
        /// one needs both attributes and the same indexer name as the property.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int auto_sync_tw_nexoSklep
        {
            get { return (int)this["auto_sync_tw_nexoSklep"]; }
            set { this["auto_sync_tw_nexoSklep"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int auto_sync_stany_nexoSklep
        {
            get { return (int)this["auto_sync_stany_nexoSklep"]; }
            set { this["auto_sync_stany_nexoSklep"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int auto_sync_zam_sklepNexo
        {
            get { return (int)this["auto_sync_zam_sklepNexo"]; }
            set { this["auto_sync_zam_sklepNexo"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int auto_sync_zam_nexoSklep
        {
            get { return (int)this["auto_sync_zam_nexoSklep"]; }
            set { this["auto_sync_zam_nexoSklep"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int auto_sync_tw_sklepNexo
        {
            get { return (int)this["auto_sync_tw_sklepNexo"]; }
            set { this["auto_sync_tw_sklepNexo"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("-1")]
        public int Shop_IdJezyka
        {
            get { return (int)this["Shop_IdJezyka"]; }
            set { this["Shop_IdJezyka"] = value; }
        }

        /// <summary>
        /// A string rather than a char, so multi-character separators such as "&gt;&gt;" or "-&gt;"
        /// fit. The default is "&gt;".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue(">")]
        public string KategorieSeparator
        {
            get { return (string)this["KategorieSeparator"]; }
            set { this["KategorieSeparator"] = value; }
        }

        /// <summary>
        /// Empty by default; both Prod_* values are read back as empty strings until a value is
        /// assigned.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Prod_Rozpoznawanie
        {
            get { return (string)this["Prod_Rozpoznawanie"]; }
            set { this["Prod_Rozpoznawanie"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Prod_Operacja
        {
            get { return (string)this["Prod_Operacja"]; }
            set { this["Prod_Operacja"] = value; }
        }
    }
}

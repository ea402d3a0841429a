namespace ConvertTool_VPHtoVPV.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Culture saved at the last start; "" until the first start.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CultureInfo
        {
            get { return ((string)(this["CultureInfo"])); }
            set { this["CultureInfo"] = value; }
        }

        /// <summary>
        /// Display language index of LanguageButton (0:ja-JP 1:en-US 2:zh-CN 3:zh-TW 4:ko-KR).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Box
        {
            get { return ((int)(this["Box"])); }
            set { this["Box"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lannoza")]
        public string Company
        {
            get { return ((string)(this["Company"])); }
        }
    }
}

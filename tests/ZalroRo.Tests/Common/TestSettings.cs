using System.Configuration;

namespace ZalroRo.Tests.Common
{
    /// <summary>
    /// The settings store the program hands to ZalroRo.Common.Config.Settings at its start; bound once per test run.
    /// </summary>
    public sealed class TestSettings : ApplicationSettingsBase
    {
        private static readonly object sync_ = new object();
        private static bool initialized_;

        [UserScopedSetting, DefaultSettingValue("")]
        public string CurrentCulture
        {
            get { return (string)this["CurrentCulture"]; }
            set { this["CurrentCulture"] = value; }
        }

        public static void EnsureInitialized()
        {
            lock (sync_)
            {
                if (!initialized_)
                {
                    ZalroRo.Common.Config.Settings.Initialize(new TestSettings());
                    initialized_ = true;
                }
            }
        }
    }
}

namespace ZalroRo.DataEditingSoftware.ViewModels.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Generic.List<global::ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay.StatusDisplayRestoreInfo> StatusDisplayRestoreInfoList {
            get {
                return ((global::System.Collections.Generic.List<global::ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay.StatusDisplayRestoreInfo>)(this["StatusDisplayRestoreInfoList"]));
            }
            set {
                this["StatusDisplayRestoreInfoList"] = value;
            }
        }
    }
}

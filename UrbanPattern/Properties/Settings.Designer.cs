namespace ZalmeVan.UrbanPattern.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"C:\Users\jdoe\Documents\ESOM\bin\")]
        public string PathToESOM {
            get {
                return ((string)(this["PathToESOM"]));
            }
            set {
                this["PathToESOM"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"C:\Users\jdoe\Programmierung\LabProjects\ExternalLibraries\PIS" +
            @"A\")]
        public string PathToPISA {
            get {
                return ((string)(this["PathToPISA"]));
            }
            set {
                this["PathToPISA"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"C:\Users\jdoe\Programmierung\LabProjects\Various\")]
        public string PathToVarious {
            get {
                return ((string)(this["PathToVarious"]));
            }
            set {
                this["PathToVarious"] = value;
            }
        }
    }
}

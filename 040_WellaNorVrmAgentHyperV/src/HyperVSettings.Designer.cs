using WellaNor.Vrm.Configuration;

namespace WellaNor.Vrm.Agent.HyperV {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class HyperVSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static HyperVSettings defaultInstance = ((HyperVSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new HyperVSettings())));
        
        public static HyperVSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Msvm_VirtualSystemManagementService")]
        public string Msvm_VirtualSystemManagementService {
            get {
                return ((string)(this["Msvm_VirtualSystemManagementService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DefineVirtualSystem")]
        public string DefineVirtualSystem {
            get {
                return ((string)(this["DefineVirtualSystem"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ResourceSettingData")]
        public string DefineVirtualSystem_ResourceSettingData {
            get {
                return ((string)(this["DefineVirtualSystem_ResourceSettingData"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SourceSetting")]
        public string DefineVirtualSystem_SourceSetting {
            get {
                return ((string)(this["DefineVirtualSystem_SourceSetting"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SystemSettingData")]
        public string DefineVirtualSystem_SystemSettingData {
            get {
                return ((string)(this["DefineVirtualSystem_SystemSettingData"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Msvm_VirtualSystemGlobalSettingData")]
        public string Msvm_VirtualSystemGlobalSettingData {
            get {
                return ((string)(this["Msvm_VirtualSystemGlobalSettingData"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ReturnValue")]
        public string DefineVirtualSystem_ReturnValue {
            get {
                return ((string)(this["DefineVirtualSystem_ReturnValue"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DefinedSystem")]
        public string DefineVirtualSystem_DefinedSystem {
            get {
                return ((string)(this["DefineVirtualSystem_DefinedSystem"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("GetSummaryInformation")]
        public string GetSummaryInformation {
            get {
                return ((string)(this["GetSummaryInformation"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SettingData")]
        public string GetSummaryInformation_SettingData {
            get {
                return ((string)(this["GetSummaryInformation_SettingData"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("RequestedInformation")]
        public string GetSummaryInformation_RequestedInformation {
            get {
                return ((string)(this["GetSummaryInformation_RequestedInformation"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Msvm_ComputerSystem")]
        public string Msvm_ComputerSystem {
            get {
                return ((string)(this["Msvm_ComputerSystem"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Msvm_VirtualSystemSettingData")]
        public string Msvm_VirtualSystemSettingData {
            get {
                return ((string)(this["Msvm_VirtualSystemSettingData"]));
            }
        }
    }
}

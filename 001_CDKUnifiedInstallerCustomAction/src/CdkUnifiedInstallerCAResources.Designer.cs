namespace CDK.UnifiedInstaller.CustomAction {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CdkUnifiedInstallerCAResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CdkUnifiedInstallerCAResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CDK.UnifiedInstaller.CustomAction.CdkUnifiedInstallerCAResources", typeof(CdkUnifiedInstallerCAResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cloud Design Kit Setup.
        /// </summary>
        internal static string CDKSetupDialogTitle {
            get {
                return ResourceManager.GetString("CDKSetupDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the setup support message.
        /// </summary>
        internal static string CDKSetupSupportMessage {
            get {
                return ResourceManager.GetString("CDKSetupSupportMessage", resourceCulture);
            }
        }
    }
}

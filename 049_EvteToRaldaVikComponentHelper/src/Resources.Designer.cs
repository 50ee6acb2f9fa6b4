namespace EvteTo.RaldaVik.ComponentHelper {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("EvteTo.RaldaVik.ComponentHelper.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Database.
        /// </summary>
        internal static string DatabaseComponentName {
            get {
                return ResourceManager.GetString("DatabaseComponentName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed starting component &apos;{0}&apos;: {1}.
        /// </summary>
        internal static string ThirdPartyComponentFailedToStart {
            get {
                return ResourceManager.GetString("ThirdPartyComponentFailedToStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while stopping &apos;{0}&apos;: {1}.
        /// </summary>
        internal static string ThirdPartyComponentFailedToStop {
            get {
                return ResourceManager.GetString("ThirdPartyComponentFailedToStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restarted &apos;{0}&apos; component..
        /// </summary>
        internal static string ThirdPartyComponentSuccessStart {
            get {
                return ResourceManager.GetString("ThirdPartyComponentSuccessStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Successfully stopped &apos;{0}&apos; third party service..
        /// </summary>
        internal static string ThirdPartyComponentSuccessStop {
            get {
                return ResourceManager.GetString("ThirdPartyComponentSuccessStop", resourceCulture);
            }
        }
    }
}

namespace WellaNor.EvteToModel {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class EvteToModelStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal EvteToModelStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WellaNor.EvteToModel.EvteToModelStrings", typeof(EvteToModelStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The storage list must be built before the storage operation is validated..
        /// </summary>
        public static string NullStorageListException {
            get {
                return ResourceManager.GetString("NullStorageListException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error creating the reconfigure request..
        /// </summary>
        public static string ReconfigureErrorCreatingRequest {
            get {
                return ResourceManager.GetString("ReconfigureErrorCreatingRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error writing the reconfigure request failure to the user log..
        /// </summary>
        public static string ReconfigureErrorWritingToUserLog {
            get {
                return ResourceManager.GetString("ReconfigureErrorWritingToUserLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReconfigureRequestNetwork[{0}]..
        /// </summary>
        public static string ReconfigureNetworkPrefix {
            get {
                return ResourceManager.GetString("ReconfigureNetworkPrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Machine {0}: Machine reconfigure request failed - {1}.
        /// </summary>
        public static string ReconfigureRequestFailed {
            get {
                return ResourceManager.GetString("ReconfigureRequestFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReconfigureRequest..
        /// </summary>
        public static string ReconfigureRequestPrefix {
            get {
                return ResourceManager.GetString("ReconfigureRequestPrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReconfigureRequestStorage[{0}]..
        /// </summary>
        public static string ReconfigureStoragePrefix {
            get {
                return ResourceManager.GetString("ReconfigureStoragePrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total storage changed, it was [{0}] GB and [{1}] GB was requested..
        /// </summary>
        public static string SummaryTextTotalSizeChangeText {
            get {
                return ResourceManager.GetString("SummaryTextTotalSizeChangeText", resourceCulture);
            }
        }
    }
}

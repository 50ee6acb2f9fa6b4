namespace Resources {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Titles {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Titles() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("WellaNor.Web.SelfService.Resources.Titles", typeof(Titles).Assembly);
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
        ///   Looks up a localized string similar to Application Service Details: {0}.
        /// </summary>
        public static string AppServiceDetails {
            get {
                return ResourceManager.GetString("AppServiceDetails", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to Connect.
        /// </summary>
        public static string MachineController_ConnectViaVmrc_Unable_to_Connect {
            get {
                return ResourceManager.GetString("MachineController_ConnectViaVmrc_Unable_to_Connect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to My machines.
        /// </summary>
        public static string MyMachines {
            get {
                return ResourceManager.GetString("MyMachines", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Service unreachable.
        /// </summary>
        public static string ServiceUnreachable {
            get {
                return ResourceManager.GetString("ServiceUnreachable", resourceCulture);
            }
        }
    }
}

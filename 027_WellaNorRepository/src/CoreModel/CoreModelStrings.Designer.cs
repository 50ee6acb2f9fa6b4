namespace WellaNor.Repository.CoreModel {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class CoreModelStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CoreModelStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WellaNor.Repository.CoreModel.CoreModelStrings", typeof(CoreModelStrings).Assembly);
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
        ///   Looks up a localized string similar to The URL of the Components Registry Web Service..
        /// </summary>
        public static string CafeComponentRegistryUrlDescription {
            get {
                return ResourceManager.GetString("CafeComponentRegistryUrlDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Components Registry URL.
        /// </summary>
        public static string CafeComponentRegistryUrlDisplayName {
            get {
                return ResourceManager.GetString("CafeComponentRegistryUrlDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Component&apos;s service id taken from the Components Registry. This is the equivalent for External entities of the key used in the CAFE&apos;s Entities table. For example, &apos;com.evteto.appvolumes&apos; for the NClient service at http://somehost.somedomain/tenants/appv/apps/nclient.
        /// </summary>
        public static string CafeComponentServiceIdDescription {
            get {
                return ResourceManager.GetString("CafeComponentServiceIdDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component Service Id.
        /// </summary>
        public static string CafeComponentServiceIdDisplayName {
            get {
                return ResourceManager.GetString("CafeComponentServiceIdDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The certificate used to authenticate with CAFE service endpoints..
        /// </summary>
        public static string CafeSolutionUserCertificateDescription {
            get {
                return ResourceManager.GetString("CafeSolutionUserCertificateDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CAFE certificate.
        /// </summary>
        public static string CafeSolutionUserCertificateDisplayName {
            get {
                return ResourceManager.GetString("CafeSolutionUserCertificateDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The tenant id for CAFE.
        /// </summary>
        public static string CafeTenantIdDescription {
            get {
                return ResourceManager.GetString("CafeTenantIdDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tenant ID.
        /// </summary>
        public static string CafeTenantIdDisplayName {
            get {
                return ResourceManager.GetString("CafeTenantIdDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One or multiple remote certificates used by CAFE samples. Samples using this property: CafeListBrokers.csx, CafeListDeployments.csx, CafeListBrokerAssignments.csx, CafeDeployAssignment.csx, CafeStartPool.csx.
        /// </summary>
        public static string CafeTrustedRemoteCertificatesDescription {
            get {
                return ResourceManager.GetString("CafeTrustedRemoteCertificatesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to List of remote trusted certificates.
        /// </summary>
        public static string CafeTrustedRemoteCertificatesDisplayName {
            get {
                return ResourceManager.GetString("CafeTrustedRemoteCertificatesDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group to which the installation user will be added.
        /// </summary>
        public static string CoreInstallationCafeGroupDescription {
            get {
                return ResourceManager.GetString("CoreInstallationCafeGroupDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to URL to different installation URLs in various containers.
        /// </summary>
        public static string CoreInstallationPathAndURIsDescription {
            get {
                return ResourceManager.GetString("CoreInstallationPathAndURIsDescription", resourceCulture);
            }
        }
    }
}

namespace EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
#pragma warning disable 1591
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RaldaVikInstallerStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RaldaVikInstallerStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller.RaldaVikInstallerStrings", typeof(RaldaVikInstallerStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify the name to identify agent on vRealize Automation.
        /// </summary>
        internal static string AgentNameHelpMessage {
            get {
                return ResourceManager.GetString("AgentNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify the category/type of agent. Accepted values are VEAgent,VSphereProxyAgent,XenServerAgent,KVMAgent or SCVMMAgent. Supported agents are VEAgent, VSphereProxyAgent.
        /// </summary>
        internal static string AgentTypeHelpMessage {
            get {
                return ResourceManager.GetString("AgentTypeHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Base64 encoded string for the certificate..
        /// </summary>
        internal static string CertificateBase64StringHelpMessage {
            get {
                return ResourceManager.GetString("CertificateBase64StringHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Friendly name to identify the certificate.
        /// </summary>
        internal static string CertificateFriendlyNameHelpMessage {
            get {
                return ResourceManager.GetString("CertificateFriendlyNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password of the certificate.
        /// </summary>
        internal static string CertificatePasswordHelpMessage {
            get {
                return ResourceManager.GetString("CertificatePasswordHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The command completed successfully..
        /// </summary>
        internal static string CommandCompletedSuccessfully {
            get {
                return ResourceManager.GetString("CommandCompletedSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The command failed..
        /// </summary>
        internal static string CommandFailed {
            get {
                return ResourceManager.GetString("CommandFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location of data files for the SQL database..
        /// </summary>
        internal static string DatabaseDataPathHelpMessage {
            get {
                return ResourceManager.GetString("DatabaseDataPathHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default data and log path is used instead of the path passed for installation..
        /// </summary>
        internal static string DatabaseDefaultDataLogPathFlagHelpMessage {
            get {
                return ResourceManager.GetString("DatabaseDefaultDataLogPathFlagHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name of the SQL instance in which to operate..
        /// </summary>
        internal static string DatabaseInstanceHelpMessage {
            get {
                return ResourceManager.GetString("DatabaseInstanceHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location of log files for the SQL database..
        /// </summary>
        internal static string DatabaseLogPathHelpMessage {
            get {
                return ResourceManager.GetString("DatabaseLogPathHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name of the SQL database to operate on. This database is created if it doesn&apos;t already exist..
        /// </summary>
        internal static string DatabaseNameHelpMessage {
            get {
                return ResourceManager.GetString("DatabaseNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The database was already created by installer and need not be created..
        /// </summary>
        internal static string DatabasePreCreatedFlagHelpMessage {
            get {
                return ResourceManager.GetString("DatabasePreCreatedFlagHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set to false if connection to database should not be encrypted, unless force encryption is set in SQL server configuration manager.
        /// </summary>
        internal static string DatabaseUseEncryptionHelpMessage {
            get {
                return ResourceManager.GetString("DatabaseUseEncryptionHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use wndows services user account to access SQL database..
        /// </summary>
        internal static string DatabaseWinAuthFlagHelpMessage {
            get {
                return ResourceManager.GetString("DatabaseWinAuthFlagHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name of the default tenant to create..
        /// </summary>
        internal static string DefaultTenantHelpMessage {
            get {
                return ResourceManager.GetString("DefaultTenantHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description to be used for DEM..
        /// </summary>
        internal static string DemDescriptionHelpMessage {
            get {
                return ResourceManager.GetString("DemDescriptionHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DEM Name..
        /// </summary>
        internal static string DemNameHelpMessage {
            get {
                return ResourceManager.GetString("DemNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role of DEM. Accepted Values are Workers, Orchestrator and Both..
        /// </summary>
        internal static string DemRoleHelpMessage {
            get {
                return ResourceManager.GetString("DemRoleHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify the name to identify the endpoint on vRealize Automation.
        /// </summary>
        internal static string EPIServerNameHelpMessage {
            get {
                return ResourceManager.GetString("EPIServerNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify a category type for the EPI server. Accepted values are vCloud (for created vCloud endpoints), vCNS, NSX-V or NSX-T. Supported endpoint is vCNS..
        /// </summary>
        internal static string EPIServerTypeHelpMessage {
            get {
                return ResourceManager.GetString("EPIServerTypeHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred while loading metadata for command {0}: {1}.
        /// </summary>
        internal static string ErrorLoadingMetadataForCommand {
            get {
                return ResourceManager.GetString("ErrorLoadingMetadataForCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred while parsing the command .
        /// </summary>
        internal static string ErrorParsingCommand {
            get {
                return ResourceManager.GetString("ErrorParsingCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Port the management service should use for HTTPS, if installing the service on multiple machines for load balancing specify a different port for each machine..
        /// </summary>
        internal static string HttpsPortHelpMessage {
            get {
                return ResourceManager.GetString("HttpsPortHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password of XenServer/SCVMM..
        /// </summary>
        internal static string HyperVPasswordHelpMessage {
            get {
                return ResourceManager.GetString("HyperVPasswordHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Username with local administrative rights on XenServer/SCVMM..
        /// </summary>
        internal static string HyperVUserNameHelpMessage {
            get {
                return ResourceManager.GetString("HyperVUserNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Host name for the Raldavik host..
        /// </summary>
        internal static string RaldaVikServerHostHelpMessage {
            get {
                return ResourceManager.GetString("RaldaVikServerHostHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installing Agent.
        /// </summary>
        internal static string InstallAgentMessage {
            get {
                return ResourceManager.GetString("InstallAgentMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installing Certificate.
        /// </summary>
        internal static string InstallCertificateMessage {
            get {
                return ResourceManager.GetString("InstallCertificateMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installing Database.
        /// </summary>
        internal static string InstallDatabaseMessage {
            get {
                return ResourceManager.GetString("InstallDatabaseMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installing DEM.
        /// </summary>
        internal static string InstallDemMessage {
            get {
                return ResourceManager.GetString("InstallDemMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path where each component should be installed. If a path is not specified for a component, the default installation path is used. Specify installation path for components to be installed on the current machine only..
        /// </summary>
        internal static string InstallFolderHelpMessage {
            get {
                return ResourceManager.GetString("InstallFolderHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete any previous versions, logs, files, ..of the component..
        /// </summary>
        internal static string InstallLocationHelpMessage {
            get {
                return ResourceManager.GetString("InstallLocationHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installing Manager Service.
        /// </summary>
        internal static string InstallManagerServiceMessage {
            get {
                return ResourceManager.GetString("InstallManagerServiceMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installing Website.
        /// </summary>
        internal static string InstallWebMessage {
            get {
                return ResourceManager.GetString("InstallWebMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name of the SQL instance in which to operate..
        /// </summary>
        internal static string InstanceNameHelpMessage {
            get {
                return ResourceManager.GetString("InstanceNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If the value of is set as true, prerequisite check will not run. Use true when the request is coming from vRealize Automation setup..
        /// </summary>
        internal static string IsValidationFlagHelpMessage {
            get {
                return ResourceManager.GetString("IsValidationFlagHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Certificate (in b64) used by Management Service..
        /// </summary>
        internal static string ManagerServiceCertificateHelpMessage {
            get {
                return ResourceManager.GetString("ManagerServiceCertificateHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Host name with which to enroll management service..
        /// </summary>
        internal static string ManagerServiceHostNameHelpMessage {
            get {
                return ResourceManager.GetString("ManagerServiceHostNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start the service automatically after creation..
        /// </summary>
        internal static string ManagerServiceStartAutomaticallyHelpMessage {
            get {
                return ResourceManager.GetString("ManagerServiceStartAutomaticallyHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key (in b64) used by Web..
        /// </summary>
        internal static string PrivateKeyBase64StringHelpMessage {
            get {
                return ResourceManager.GetString("PrivateKeyBase64StringHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The certificate private key is exportable..
        /// </summary>
        internal static string PrivateKeyExportableHelpMessage {
            get {
                return ResourceManager.GetString("PrivateKeyExportableHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installing Required Software.
        /// </summary>
        internal static string RunPrerequisitesMessage {
            get {
                return ResourceManager.GetString("RunPrerequisitesMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to key to encrypt the ssl private key..
        /// </summary>
        internal static string SecurityPassphraseHelpMessage {
            get {
                return ResourceManager.GetString("SecurityPassphraseHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Optional password of the service user used to access the SQL database..
        /// </summary>
        internal static string ServicePasswordHelpMessage {
            get {
                return ResourceManager.GetString("ServicePasswordHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Optional user name of the service under which the RaldaVik services should run..
        /// </summary>
        internal static string ServiceUserNameHelpMessage {
            get {
                return ResourceManager.GetString("ServiceUserNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password of SSO adminsitrator user, must be specified..
        /// </summary>
        internal static string SsoAdminPasswordHelpMessage {
            get {
                return ResourceManager.GetString("SsoAdminPasswordHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Username with SSO administrator privileges..
        /// </summary>
        internal static string SsoAdminUserNameHelpMessage {
            get {
                return ResourceManager.GetString("SsoAdminUserNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Where to store the new certificate: LocalMachine (default), CurrentUser..
        /// </summary>
        internal static string StoreLocationHelpMessage {
            get {
                return ResourceManager.GetString("StoreLocationHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Certificate store names to perform the operation: Personal (MY), Trusted People (TrustedPeople), Trusted Publishers (TrustedPublisher), Trusted Root CAs (Root). Multiple store names can be specified at once delimited by &quot;;&quot;..
        /// </summary>
        internal static string StoreNamesHelpMessage {
            get {
                return ResourceManager.GetString("StoreNamesHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Suppress certificate mismatch checks, always answering &quot;yes&quot;..
        /// </summary>
        internal static string SuppressCertificateMismatchHelpMessage {
            get {
                return ResourceManager.GetString("SuppressCertificateMismatchHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to load metadata for command {0}..
        /// </summary>
        internal static string UnableToLoadCommandMetadata {
            get {
                return ResourceManager.GetString("UnableToLoadCommandMetadata", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SHA-1 thumbprint used to validate the vRealize Automation certificate.
        /// </summary>
        internal static string VamiThumbprintHelpMessage {
            get {
                return ResourceManager.GetString("VamiThumbprintHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify the name to identify the virtual machine on vRealize Automation.
        /// </summary>
        internal static string VDIServerNameHelpMessage {
            get {
                return ResourceManager.GetString("VDIServerNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify a category type for virtual machine. Accepted values are XenDesktop, EvteToHorizon, MicrosoftRdsHost or VirtualDesktopEndPoint..
        /// </summary>
        internal static string VDITypeHelpMessage {
            get {
                return ResourceManager.GetString("VDITypeHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delivery Controller Version of Citrix XenDesktop..
        /// </summary>
        internal static string VDIXenDesktopVersionHelpMessage {
            get {
                return ResourceManager.GetString("VDIXenDesktopVersionHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The management interface of the vRealize Automation appliance.
        /// </summary>
        internal static string VirtualApplianceHostHelpMessage {
            get {
                return ResourceManager.GetString("VirtualApplianceHostHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify the name to identify the endpoint on vRealize Automation.
        /// </summary>
        internal static string VSphereEndpointNameHelpMessage {
            get {
                return ResourceManager.GetString("VSphereEndpointNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Certificate used when connecting to the website..
        /// </summary>
        internal static string WebCertificateHelpMessage {
            get {
                return ResourceManager.GetString("WebCertificateHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Host name with which to access the website..
        /// </summary>
        internal static string WebHostNameHelpMessage {
            get {
                return ResourceManager.GetString("WebHostNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name of the website in IIS..
        /// </summary>
        internal static string WebsiteNameHelpMessage {
            get {
                return ResourceManager.GetString("WebsiteNameHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password of XenServer/SCVMM..
        /// </summary>
        internal static string XenPasswordHelpMessage {
            get {
                return ResourceManager.GetString("XenPasswordHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Username with local administrative rights on XenServer/SCVMM..
        /// </summary>
        internal static string XenUserNameHelpMessage {
            get {
                return ResourceManager.GetString("XenUserNameHelpMessage", resourceCulture);
            }
        }
    }
}

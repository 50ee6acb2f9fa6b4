namespace WellaNor.Web.Common.Resources {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ValidationMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ValidationMessages() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WellaNor.Web.Common.Resources.ValidationMessages", typeof(ValidationMessages).Assembly);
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
        ///   Looks up a localized string similar to The Access Key is already in use. Please enter a new Access Key..
        /// </summary>
        public static string AccessKeyAlreadyInUse {
            get {
                return ResourceManager.GetString("AccessKeyAlreadyInUse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must add a minimum of one component set before saving the AppService.
        /// </summary>
        public static string AddAppServiceComponents_MinRequired {
            get {
                return ResourceManager.GetString("AddAppServiceComponents_MinRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This address is already in use by another network configuration..
        /// </summary>
        public static string AddressAlreadyInUse {
            get {
                return ResourceManager.GetString("AddressAlreadyInUse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must select at least one user for this approval policy..
        /// </summary>
        public static string ApprovalGroupRequiresAtLeastOneMember {
            get {
                return ResourceManager.GetString("ApprovalGroupRequiresAtLeastOneMember", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected Application is not available..
        /// </summary>
        public static string BlueprintUnavailable {
            get {
                return ResourceManager.GetString("BlueprintUnavailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This credential is associated with an existing Endpoint. Force delete to remove {0}..
        /// </summary>
        public static string CannotDeleteCredential {
            get {
                return ResourceManager.GetString("CannotDeleteCredential", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This Endpoint is associated with an Application Template or {0} Inventory, {1} storage..
        /// </summary>
        public static string CannotDeleteEndpoint {
            get {
                return ResourceManager.GetString("CannotDeleteEndpoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This Endpoint is associated with {0} Physical Reservation..
        /// </summary>
        public static string CannotDeleteEndpointReservations {
            get {
                return ResourceManager.GetString("CannotDeleteEndpointReservations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This virtual machine size is associated with an existing Endpoint. Force delete to remove {0}..
        /// </summary>
        public static string CannotDeleteInstanceType {
            get {
                return ResourceManager.GetString("CannotDeleteInstanceType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This Key Pair is associated with an active resource reservation: {0}.  Machines currently deployed with this Key Pair  will not be affected, but you will not be able to deploy new machines  with this Key Pair until the reservation is modified..
        /// </summary>
        public static string CannotDeleteKeyPair {
            get {
                return ResourceManager.GetString("CannotDeleteKeyPair", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This prefix is associated with {0} active resource reservation..
        /// </summary>
        public static string CannotDeleteMachinePrefix {
            get {
                return ResourceManager.GetString("CannotDeleteMachinePrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Agent cannot be found for the machine.
        /// </summary>
        public static string CannotFindAgent {
            get {
                return ResourceManager.GetString("CannotFindAgent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the admin group..
        /// </summary>
        public static string CannotFindAppAdminGroup {
            get {
                return ResourceManager.GetString("CannotFindAppAdminGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the approval group..
        /// </summary>
        public static string CannotFindApprovalGroup {
            get {
                return ResourceManager.GetString("CannotFindApprovalGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the approval policy..
        /// </summary>
        public static string CannotFindApprovalPolicy {
            get {
                return ResourceManager.GetString("CannotFindApprovalPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the application blueprint..
        /// </summary>
        public static string CannotFindBlueprint {
            get {
                return ResourceManager.GetString("CannotFindBlueprint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the credential..
        /// </summary>
        public static string CannotFindCredential {
            get {
                return ResourceManager.GetString("CannotFindCredential", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find endpoint..
        /// </summary>
        public static string CannotFindEndpoint {
            get {
                return ResourceManager.GetString("CannotFindEndpoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the enterprise group..
        /// </summary>
        public static string CannotFindEnterpriseGroup {
            get {
                return ResourceManager.GetString("CannotFindEnterpriseGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the profile..
        /// </summary>
        public static string CannotFindGlobalProfile {
            get {
                return ResourceManager.GetString("CannotFindGlobalProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find host.
        /// </summary>
        public static string CannotFindHost {
            get {
                return ResourceManager.GetString("CannotFindHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the instance type..
        /// </summary>
        public static string CannotFindInstanceType {
            get {
                return ResourceManager.GetString("CannotFindInstanceType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the key pair..
        /// </summary>
        public static string CannotFindKeyPair {
            get {
                return ResourceManager.GetString("CannotFindKeyPair", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the prefix..
        /// </summary>
        public static string CannotFindPrefix {
            get {
                return ResourceManager.GetString("CannotFindPrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to find the provisioning group.
        /// </summary>
        public static string CannotFindProvisioningGroup {
            get {
                return ResourceManager.GetString("CannotFindProvisioningGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find the application template..
        /// </summary>
        public static string CannotFindTemplate {
            get {
                return ResourceManager.GetString("CannotFindTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The cloud component is not licensed..
        /// </summary>
        public static string CloudNotLicensed {
            get {
                return ResourceManager.GetString("CloudNotLicensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid email format: {0}.
        /// </summary>
        public static string EmailNotValid {
            get {
                return ResourceManager.GetString("EmailNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred: Approval group {0} is being used ({1}) and cannot be deleted..
        /// </summary>
        public static string ErrorDeletingApprovalGroup {
            get {
                return ResourceManager.GetString("ErrorDeletingApprovalGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred: Approval policy {0} is being used ({1}) and cannot be deleted..
        /// </summary>
        public static string ErrorDeletingApprovalPolicy {
            get {
                return ResourceManager.GetString("ErrorDeletingApprovalPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred: Endpoint {0} is being used ({1}) and cannot be deleted..
        /// </summary>
        public static string ErrorDeletingEndpoint {
            get {
                return ResourceManager.GetString("ErrorDeletingEndpoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred: Profile {0} is being used ({1}) and cannot be deleted..
        /// </summary>
        public static string ErrorDeletingGlobalProfile {
            get {
                return ResourceManager.GetString("ErrorDeletingGlobalProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred: Unable to delete group {0} ({1} reservations, {2} templates)..
        /// </summary>
        public static string ErrorDeletingGroup {
            get {
                return ResourceManager.GetString("ErrorDeletingGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred: Host {0} is being used ({1}) and cannot be deleted..
        /// </summary>
        public static string ErrorDeletingHost {
            get {
                return ResourceManager.GetString("ErrorDeletingHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred: Template {0} is being used ({1}) and cannot be deleted..
        /// </summary>
        public static string ErrorDeletingTemplate {
            get {
                return ResourceManager.GetString("ErrorDeletingTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hostnames must be composed of numbers, letters, or hyphens..
        /// </summary>
        public static string HostnameHasInvalidCharacters {
            get {
                return ResourceManager.GetString("HostnameHasInvalidCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key Pair is missing host.  Please ensure all key pairs have hosts associated with them.  .
        /// </summary>
        public static string KeyPairMissingHost {
            get {
                return ResourceManager.GetString("KeyPairMissingHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ,.
        /// </summary>
        public static string ListItemSeparator {
            get {
                return ResourceManager.GetString("ListItemSeparator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred logging the request. {0}: {1}.
        /// </summary>
        public static string LoggingError {
            get {
                return ResourceManager.GetString("LoggingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You do not have sufficient privileges to manage application template. Please modify group membership of groups you administer before managing application template..
        /// </summary>
        public static string MachineTemplateInsufficientPrivilegesToManage {
            get {
                return ResourceManager.GetString("MachineTemplateInsufficientPrivilegesToManage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There must be at least one application administrator..
        /// </summary>
        public static string MustBeOneAdmin {
            get {
                return ResourceManager.GetString("MustBeOneAdmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name is already in use. Please enter a new name.
        /// </summary>
        public static string NameAlreadyInUse {
            get {
                return ResourceManager.GetString("NameAlreadyInUse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name is required..
        /// </summary>
        public static string NameIsRequired {
            get {
                return ResourceManager.GetString("NameIsRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The next machine number is larger than the prefix maximum..
        /// </summary>
        public static string NextMachineNumberToBig {
            get {
                return ResourceManager.GetString("NextMachineNumberToBig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No host reservations are available for your request. Please contact your administrator..
        /// </summary>
        public static string NoHostReservationsAvailableForRequest {
            get {
                return ResourceManager.GetString("NoHostReservationsAvailableForRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No provisioning workflows are available for your request. Please contact your administrator..
        /// </summary>
        public static string NoProvisioningWorkflowsAvailableForRequest {
            get {
                return ResourceManager.GetString("NoProvisioningWorkflowsAvailableForRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No proxy agent contacts yet. Ensure that the {0} workflow has completed..
        /// </summary>
        public static string NoProxyAgentContactYet {
            get {
                return ResourceManager.GetString("NoProxyAgentContactYet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Visual Desktop Broker Specified.
        /// </summary>
        public static string NoVdiServerSpecified {
            get {
                return ResourceManager.GetString("NoVdiServerSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The user {0} does not exist..
        /// </summary>
        public static string OwnerDoesNotExist {
            get {
                return ResourceManager.GetString("OwnerDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Physical component is not licensed..
        /// </summary>
        public static string PhysicalNotLicensed {
            get {
                return ResourceManager.GetString("PhysicalNotLicensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property set is already defined: {0}..
        /// </summary>
        public static string PropertySetAlreadyDefined {
            get {
                return ResourceManager.GetString("PropertySetAlreadyDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property is already defined in another property set: {0}.
        /// </summary>
        public static string PropertySetDuplicateProperty {
            get {
                return ResourceManager.GetString("PropertySetDuplicateProperty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number of networks that will be set as a result of this reconfigure operation exceed the maximum allowed ({0})..
        /// </summary>
        public static string ReconfigureMaxNetworksExceeded {
            get {
                return ResourceManager.GetString("ReconfigureMaxNetworksExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number of volumes that will be set as a result of this reconfigure operation exceed the maximum allowed..
        /// </summary>
        public static string ReconfigureMaxVolumesExceeded {
            get {
                return ResourceManager.GetString("ReconfigureMaxVolumesExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Schedule date must be defined..
        /// </summary>
        public static string ReconfigureScheduleDateRequired {
            get {
                return ResourceManager.GetString("ReconfigureScheduleDateRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  {0}.
        /// </summary>
        public static string RegexFieldErrorText {
            get {
                return ResourceManager.GetString("RegexFieldErrorText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected Blueprint relies on features of Amazon provisioning that do not work with the Endpoint that this Reservation is for..
        /// </summary>
        public static string ReservationAmazonCloudResourcesInvalid {
            get {
                return ResourceManager.GetString("ReservationAmazonCloudResourcesInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must select a host or cluster..
        /// </summary>
        public static string ReservationComputeResourceRequired {
            get {
                return ResourceManager.GetString("ReservationComputeResourceRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Another Reservation already has this name. Please choose a unique name for this Reservation..
        /// </summary>
        public static string ReservationDuplicateName {
            get {
                return ResourceManager.GetString("ReservationDuplicateName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A Key Pair is required on Cluster or Host Reservations..
        /// </summary>
        public static string ReservationKeyPairRequired {
            get {
                return ResourceManager.GetString("ReservationKeyPairRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One or more hosts has a Key Pair assigned that does not exist on Distributed Provisioner Server. Please assign all host un-assigned Key Pairs from the Key Pair screen.
        /// </summary>
        public static string ReservationMissingKeyPair {
            get {
                return ResourceManager.GetString("ReservationMissingKeyPair", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name is required..
        /// </summary>
        public static string ReservationNameRequired {
            get {
                return ResourceManager.GetString("ReservationNameRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A default NIC is required..
        /// </summary>
        public static string ReservationNicRequired {
            get {
                return ResourceManager.GetString("ReservationNicRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provisioning Group is required.
        /// </summary>
        public static string ReservationProvisioningGroupRequired {
            get {
                return ResourceManager.GetString("ReservationProvisioningGroupRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A Storage Path is required on Cluster or Host Reservations..
        /// </summary>
        public static string ReservationStoragePathRequired {
            get {
                return ResourceManager.GetString("ReservationStoragePathRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The backup will exceed the maximum allocated storage limit..
        /// </summary>
        public static string SnapshotCreationFailedOutOfStorage {
            get {
                return ResourceManager.GetString("SnapshotCreationFailedOutOfStorage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The backup exceeds the maximum number allowed per machine..
        /// </summary>
        public static string SnapshotCreationFailedOverLimit {
            get {
                return ResourceManager.GetString("SnapshotCreationFailedOverLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CPUs must be a valid whole number greater than zero..
        /// </summary>
        public static string TemplateCpuInvalid {
            get {
                return ResourceManager.GetString("TemplateCpuInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max disk size must be greater than minimum disk size.
        /// </summary>
        public static string TemplateDiskSizeInvalid {
            get {
                return ResourceManager.GetString("TemplateDiskSizeInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default lease days must be less than maximum lease days.
        /// </summary>
        public static string TemplateLeaseDaysInvalid {
            get {
                return ResourceManager.GetString("TemplateLeaseDaysInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lease expiration cannot be set to zero unless it is disabled..
        /// </summary>
        public static string TemplateLeaseDaysZero {
            get {
                return ResourceManager.GetString("TemplateLeaseDaysZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max memory must be greater than or equal to min memory.
        /// </summary>
        public static string TemplateMemoryInvalid {
            get {
                return ResourceManager.GetString("TemplateMemoryInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name {0} is not available..
        /// </summary>
        public static string TemplateNameNotAvailable {
            get {
                return ResourceManager.GetString("TemplateNameNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one user is required..
        /// </summary>
        public static string TemplateUsersRequired {
            get {
                return ResourceManager.GetString("TemplateUsersRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to load layout {0}..
        /// </summary>
        public static string UnableToLoadLayout {
            get {
                return ResourceManager.GetString("UnableToLoadLayout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The user {0} is not a part of any group administered by you..
        /// </summary>
        public static string UserInvalid {
            get {
                return ResourceManager.GetString("UserInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User {0} not allowed to order virtual machines from this application request.
        /// </summary>
        public static string UserNotAllowedMachineFromTemplate {
            get {
                return ResourceManager.GetString("UserNotAllowedMachineFromTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This user {0} is not a part of any group..
        /// </summary>
        public static string UserNotInGroup {
            get {
                return ResourceManager.GetString("UserNotInGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The user or group {0} does not exist..
        /// </summary>
        public static string UserOrGroupDoesNotExist {
            get {
                return ResourceManager.GetString("UserOrGroupDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The users {0} do not exist..
        /// </summary>
        public static string UsersDoNotExist {
            get {
                return ResourceManager.GetString("UsersDoNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have {0} pending requests approving this request will exceed your limit of {1}..
        /// </summary>
        public static string VMRequestCountExceeded {
            get {
                return ResourceManager.GetString("VMRequestCountExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have pending and active requests for blueprint {0}.  Submitting this request will exceed your limit of requests..
        /// </summary>
        public static string VMRequestCountExceededForBlueprint {
            get {
                return ResourceManager.GetString("VMRequestCountExceededForBlueprint", resourceCulture);
            }
        }
    }
}

namespace Resources {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Messages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Messages() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("WellaNor.Web.SelfService.Resources.Messages", typeof(Messages).Assembly);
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
        ///   Looks up a localized string similar to Contact your administrator for assistance..
        /// </summary>
        public static string Assistance {
            get {
                return ResourceManager.GetString("Assistance", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Awaiting owner approval.
        /// </summary>
        public static string AwaitingOwnerApproval {
            get {
                return ResourceManager.GetString("AwaitingOwnerApproval", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel reconfigure request instructions.
        /// </summary>
        public static string CancelReconfigureRequestInstructions {
            get {
                return ResourceManager.GetString("CancelReconfigureRequestInstructions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change lease instructions.
        /// </summary>
        public static string ChangeLeaseInstructions {
            get {
                return ResourceManager.GetString("ChangeLeaseInstructions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Components limit reached.
        /// </summary>
        public static string ComponentsLimitReached {
            get {
                return ResourceManager.GetString("ComponentsLimitReached", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to {0} the following machines?.
        /// </summary>
        public static string ConfirmMachineBulkActionInstructions {
            get {
                return ResourceManager.GetString("ConfirmMachineBulkActionInstructions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove the component {0}?.
        /// </summary>
        public static string ConfirmRemoveComponent {
            get {
                return ResourceManager.GetString("ConfirmRemoveComponent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to {0} the following requests?.
        /// </summary>
        public static string ConfirmRequestBulkActionInstructions {
            get {
                return ResourceManager.GetString("ConfirmRequestBulkActionInstructions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Creating snapshot failed.
        /// </summary>
        public static string CreatingSnapshotFailed {
            get {
                return ResourceManager.GetString("CreatingSnapshotFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Creating snapshot finished.
        /// </summary>
        public static string CreatingSnapshotFinished {
            get {
                return ResourceManager.GetString("CreatingSnapshotFinished", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Device must be unique.
        /// </summary>
        public static string DeviceMustBeUnique {
            get {
                return ResourceManager.GetString("DeviceMustBeUnique", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Does not expire..
        /// </summary>
        public static string Does_not_expire_ {
            get {
                return ResourceManager.GetString("Does_not_expire_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit machine instructions.
        /// </summary>
        public static string EditMachineInstructions {
            get {
                return ResourceManager.GetString("EditMachineInstructions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit machine instructions admin.
        /// </summary>
        public static string EditMachineInstructionsAdmin {
            get {
                return ResourceManager.GetString("EditMachineInstructionsAdmin", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to An error was encountered while processing your request..
        /// </summary>
        public static string ErrorEncountered {
            get {
                return ResourceManager.GetString("ErrorEncountered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error code: REPO404.
        /// </summary>
        public static string ErrorREPO404 {
            get {
                return ResourceManager.GetString("ErrorREPO404", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Execute reconfigure request instructions.
        /// </summary>
        public static string ExecuteReconfigureRequestInstructions {
            get {
                return ResourceManager.GetString("ExecuteReconfigureRequestInstructions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} must be greater than zero..
        /// </summary>
        public static string FieldGreaterThanZero {
            get {
                return ResourceManager.GetString("FieldGreaterThanZero", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid request.
        /// </summary>
        public static string InvalidRequest {
            get {
                return ResourceManager.GetString("InvalidRequest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The user {0} is not valid..
        /// </summary>
        public static string InvalidUser {
            get {
                return ResourceManager.GetString("InvalidUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to CONNECT ERROR.
        /// </summary>
        public static string MachineController_ConnectViaVmrc_CONNECT_ERROR {
            get {
                return ResourceManager.GetString("MachineController_ConnectViaVmrc_CONNECT_ERROR", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Make sure the machine is powered on, and connected to the network..
        /// </summary>
        public static string MachineController_ConnectViaVmrc_Make_sure_the_machine_is_powered_on__and_connected_to_the_network_ {
            get {
                return ResourceManager.GetString("MachineController_ConnectViaVmrc_Make_sure_the_machine_is_powered_on__and_connected_to_the_network_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to connect via VMRC..
        /// </summary>
        public static string MachineController_ConnectViaVmrc_Unable_to_connect_via_VMRC_ {
            get {
                return ResourceManager.GetString("MachineController_ConnectViaVmrc_Unable_to_connect_via_VMRC_", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Machine details required.
        /// </summary>
        public static string MachineDetailsRequired {
            get {
                return ResourceManager.GetString("MachineDetailsRequired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Machine in use reason1.
        /// </summary>
        public static string MachineInUseReason1 {
            get {
                return ResourceManager.GetString("MachineInUseReason1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Machine in use reason2.
        /// </summary>
        public static string MachineInUseReason2 {
            get {
                return ResourceManager.GetString("MachineInUseReason2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Machine in use reason3.
        /// </summary>
        public static string MachineInUseReason3 {
            get {
                return ResourceManager.GetString("MachineInUseReason3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Machine in use reason4.
        /// </summary>
        public static string MachineInUseReason4 {
            get {
                return ResourceManager.GetString("MachineInUseReason4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Network exists.
        /// </summary>
        public static string NetworkExists {
            get {
                return ResourceManager.GetString("NetworkExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} of {1} instances in service.
        /// </summary>
        public static string NumInstancesInService {
            get {
                return ResourceManager.GetString("NumInstancesInService", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} seconds.
        /// </summary>
        public static string NumSeconds {
            get {
                return ResourceManager.GetString("NumSeconds", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} port {1} to {2} port {3}.
        /// </summary>
        public static string PortConfigurationSetting {
            get {
                return ResourceManager.GetString("PortConfigurationSetting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Approve the reconfiguration of {0} requested by {1} on {2}?.
        /// </summary>
        public static string ReconfigureRequestApprove {
            get {
                return ResourceManager.GetString("ReconfigureRequestApprove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reject the reconfiguration of {0}?.
        /// </summary>
        public static string ReconfigureRequestReject {
            get {
                return ResourceManager.GetString("ReconfigureRequestReject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request instructions cloud.
        /// </summary>
        public static string RequestInstructionsCloud {
            get {
                return ResourceManager.GetString("RequestInstructionsCloud", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The request could not be prepared: {0}.
        /// </summary>
        public static string RequestInstructionsError {
            get {
                return ResourceManager.GetString("RequestInstructionsError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request instructions physical.
        /// </summary>
        public static string RequestInstructionsPhysical {
            get {
                return ResourceManager.GetString("RequestInstructionsPhysical", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request instructions virtual.
        /// </summary>
        public static string RequestInstructionsVirtual {
            get {
                return ResourceManager.GetString("RequestInstructionsVirtual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request lease extension instructions.
        /// </summary>
        public static string RequestLeaseExtensionInstructions {
            get {
                return ResourceManager.GetString("RequestLeaseExtensionInstructions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request the following: {0}.
        /// </summary>
        public static string RequestWorkflowInstructions {
            get {
                return ResourceManager.GetString("RequestWorkflowInstructions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} is required..
        /// </summary>
        public static string RequiredFieldFormatted {
            get {
                return ResourceManager.GetString("RequiredFieldFormatted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The service cannot be reached..
        /// </summary>
        public static string ServiceCannotBeReached {
            get {
                return ResourceManager.GetString("ServiceCannotBeReached", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Values over {0} need approval..
        /// </summary>
        public static string SpecifyApproval {
            get {
                return ResourceManager.GetString("SpecifyApproval", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Specify a value from {0} to {1}..
        /// </summary>
        public static string SpecifyRange {
            get {
                return ResourceManager.GetString("SpecifyRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Values over {0} GB need approval..
        /// </summary>
        public static string StorageTotalApproval {
            get {
                return ResourceManager.GetString("StorageTotalApproval", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Storage total attached.
        /// </summary>
        public static string StorageTotalAttached {
            get {
                return ResourceManager.GetString("StorageTotalAttached", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Total available: {0} GB.
        /// </summary>
        public static string StorageTotalAvailable {
            get {
                return ResourceManager.GetString("StorageTotalAvailable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to View machine properties instructions.
        /// </summary>
        public static string ViewMachinePropertiesInstructions {
            get {
                return ResourceManager.GetString("ViewMachinePropertiesInstructions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume exceeds max capacity.
        /// </summary>
        public static string VolumeExceedsMaxCapacity {
            get {
                return ResourceManager.GetString("VolumeExceedsMaxCapacity", resourceCulture);
            }
        }
    }
}

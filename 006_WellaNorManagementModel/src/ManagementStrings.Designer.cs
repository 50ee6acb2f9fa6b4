namespace WellaNor.ManagementModel {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ManagementStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ManagementStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WellaNor.ManagementModel.ManagementStrings", typeof(ManagementStrings).Assembly);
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
        ///   Looks up a localized string similar to approved.
        /// </summary>
        internal static string Approved {
            get {
                return ResourceManager.GetString("Approved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Blueprint '{0}' was disabled: the machine it is cloned from, '{1}', no longer exists..
        /// </summary>
        internal static string BlueprintDisabledMessage {
            get {
                return ResourceManager.GetString("BlueprintDisabledMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to with a failure.
        /// </summary>
        internal static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  by {0}.
        /// </summary>
        internal static string ReconfigureApprovalStandardByUser {
            get {
                return ResourceManager.GetString("ReconfigureApprovalStandardByUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The approval of the reconfigure request for machine {0} is complete: {1}..
        /// </summary>
        internal static string ReconfigureApprovalStandardCompletedUserLogMessage {
            get {
                return ResourceManager.GetString("ReconfigureApprovalStandardCompletedUserLogMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  for group {0}.
        /// </summary>
        internal static string ReconfigureApprovalStandardForGroup {
            get {
                return ResourceManager.GetString("ReconfigureApprovalStandardForGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request for machine {0} was {1}{2}{3}{4}..
        /// </summary>
        internal static string ReconfigureApprovalStandardItemUserLogMessage {
            get {
                return ResourceManager.GetString("ReconfigureApprovalStandardItemUserLogMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  with comments: {0}.
        /// </summary>
        internal static string ReconfigureApprovalStandardWithComments {
            get {
                return ResourceManager.GetString("ReconfigureApprovalStandardWithComments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to approved.
        /// </summary>
        internal static string ReconfigureApproved {
            get {
                return ResourceManager.GetString("ReconfigureApproved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request has no approval of definition '{0}'; it is taken as rejected..
        /// </summary>
        internal static string ReconfigureAssumptionNoApprovalInstancesTrackingLog {
            get {
                return ResourceManager.GetString("ReconfigureAssumptionNoApprovalInstancesTrackingLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Approval '{0}', level {1}, approved automatically: the requester is the only approver of the group..
        /// </summary>
        internal static string ReconfigureAutomaticApprovalApprovalGroup {
            get {
                return ResourceManager.GetString("ReconfigureAutomaticApprovalApprovalGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Approval '{0}', level {1}, approved automatically: the requester is an administrator of the machine's group..
        /// </summary>
        internal static string ReconfigureAutomaticApprovalProvisioningGroup {
            get {
                return ResourceManager.GetString("ReconfigureAutomaticApprovalProvisioningGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Approved automatically..
        /// </summary>
        internal static string ReconfigureAutomaticApprovalUserLog {
            get {
                return ResourceManager.GetString("ReconfigureAutomaticApprovalUserLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request is already canceled..
        /// </summary>
        internal static string ReconfigureCanceledCannotCancel {
            get {
                return ResourceManager.GetString("ReconfigureCanceledCannotCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request is complete and cannot be canceled..
        /// </summary>
        internal static string ReconfigureCompleteCannotCancel {
            get {
                return ResourceManager.GetString("ReconfigureCompleteCannotCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request for machine {0} has an invalid execution type..
        /// </summary>
        internal static string ReconfigureGenericLogMessageInvalidExecutionType {
            get {
                return ResourceManager.GetString("ReconfigureGenericLogMessageInvalidExecutionType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request for machine {0} was canceled..
        /// </summary>
        internal static string ReconfigureGenericUserLogMessageCanceled {
            get {
                return ResourceManager.GetString("ReconfigureGenericUserLogMessageCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure of machine {0} completed {1}..
        /// </summary>
        internal static string ReconfigureGenericUserLogMessageComplete {
            get {
                return ResourceManager.GetString("ReconfigureGenericUserLogMessageComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure of machine {0} failed and is waiting for a retry..
        /// </summary>
        internal static string ReconfigureGenericUserLogMessageFailedWaitingForRetry {
            get {
                return ResourceManager.GetString("ReconfigureGenericUserLogMessageFailedWaitingForRetry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request for machine {0} is queued for execution..
        /// </summary>
        internal static string ReconfigureGenericUserLogMessageQueued {
            get {
                return ResourceManager.GetString("ReconfigureGenericUserLogMessageQueued", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request for machine {0} is scheduled for {1}..
        /// </summary>
        internal static string ReconfigureGenericUserLogMessageScheduled {
            get {
                return ResourceManager.GetString("ReconfigureGenericUserLogMessageScheduled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request for machine {0} failed with an unexpected error..
        /// </summary>
        internal static string ReconfigureGenericUserLogMessageUnexpectedError {
            get {
                return ResourceManager.GetString("ReconfigureGenericUserLogMessageUnexpectedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request for machine {0} is waiting for execution..
        /// </summary>
        internal static string ReconfigureGenericUserLogMessageWaitingForExecution {
            get {
                return ResourceManager.GetString("ReconfigureGenericUserLogMessageWaitingForExecution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request is in progress and cannot be canceled..
        /// </summary>
        internal static string ReconfigureInProgressCannotCancel {
            get {
                return ResourceManager.GetString("ReconfigureInProgressCannotCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request is in progress or finished and cannot be changed..
        /// </summary>
        internal static string ReconfigureInProgressCannotUpdate {
            get {
                return ResourceManager.GetString("ReconfigureInProgressCannotUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request is in a state that cannot be changed..
        /// </summary>
        internal static string ReconfigureInvalidStateCannotUpdate {
            get {
                return ResourceManager.GetString("ReconfigureInvalidStateCannotUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request is queued for execution and cannot be canceled..
        /// </summary>
        internal static string ReconfigureQueuedCannotCancel {
            get {
                return ResourceManager.GetString("ReconfigureQueuedCannotCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The reconfigure request is already queued for execution..
        /// </summary>
        internal static string ReconfigureQueuedForExecution {
            get {
                return ResourceManager.GetString("ReconfigureQueuedForExecution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to rejected.
        /// </summary>
        internal static string ReconfigureRejected {
            get {
                return ResourceManager.GetString("ReconfigureRejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  The request cannot be canceled..
        /// </summary>
        internal static string ReconfigureRequestCannotBeCanceled {
            get {
                return ResourceManager.GetString("ReconfigureRequestCannotBeCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  The request cannot be rescheduled..
        /// </summary>
        internal static string ReconfigureRequestCannotBeRescheduled {
            get {
                return ResourceManager.GetString("ReconfigureRequestCannotBeRescheduled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The machine has no reconfigure request..
        /// </summary>
        internal static string ReconfigureRequestNotFound {
            get {
                return ResourceManager.GetString("ReconfigureRequestNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The schedule of the reconfigure request was not found..
        /// </summary>
        internal static string ReconfigureScheduleNotFound {
            get {
                return ResourceManager.GetString("ReconfigureScheduleNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sending the e-mail '{0}' to {1} failed..
        /// </summary>
        internal static string ReconfigureSendEmailFailed {
            get {
                return ResourceManager.GetString("ReconfigureSendEmailFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sending the e-mail '{0}' to {1} failed: {2}.
        /// </summary>
        internal static string ReconfigureSendEmailFailedError {
            get {
                return ResourceManager.GetString("ReconfigureSendEmailFailedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Canceled: the approval process could not be run..
        /// </summary>
        internal static string ReconfigureUnableToRunApprovalProcessCompletionText {
            get {
                return ResourceManager.GetString("ReconfigureUnableToRunApprovalProcessCompletionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The approval policy '{0}' of a reconfigure request could not be run: {1}.
        /// </summary>
        internal static string ReconfigureUnableToRunApprovalProcessTrackingLog {
            get {
                return ResourceManager.GetString("ReconfigureUnableToRunApprovalProcessTrackingLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The approval process of the reconfigure request for machine {0} could not be run; the request was canceled..
        /// </summary>
        internal static string ReconfigureUnableToRunApprovalProcessUserLog {
            get {
                return ResourceManager.GetString("ReconfigureUnableToRunApprovalProcessUserLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The owner of machine {0} has {1} the reconfigure request..
        /// </summary>
        internal static string ReconfigureUserLogMessageQueueForOwner {
            get {
                return ResourceManager.GetString("ReconfigureUserLogMessageQueueForOwner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to rejected.
        /// </summary>
        internal static string Rejected {
            get {
                return ResourceManager.GetString("Rejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The license does not cover server machines; this blueprint cannot be requested..
        /// </summary>
        internal static string ServerNotLicensed {
            get {
                return ResourceManager.GetString("ServerNotLicensed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to successfully.
        /// </summary>
        internal static string Successfully {
            get {
                return ResourceManager.GetString("Successfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Machine '{0}' was not found by data collection; its record was deleted..
        /// </summary>
        internal static string VMRecordMissingMessage {
            get {
                return ResourceManager.GetString("VMRecordMissingMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data collection left machine '{0}' unchanged: a task is running on it..
        /// </summary>
        internal static string VMRecordSkipMessage {
            get {
                return ResourceManager.GetString("VMRecordSkipMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The license does not cover workstation machines; this blueprint cannot be requested..
        /// </summary>
        internal static string WorkstationNotLicensed {
            get {
                return ResourceManager.GetString("WorkstationNotLicensed", resourceCulture);
            }
        }
    }
}

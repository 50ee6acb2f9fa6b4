namespace WellaNor.ManagementModel.Common.Constants
{
    /// <summary>
    /// Constants that represent when to execute IVirtualMachineReconfigure requests
    /// </summary>
    public static class ConstReconfigureExecutionSelector
    {
        /// <summary>
        /// User has configured workflow to execute request
        /// </summary>
        public const byte UserConfigured = 0;

        /// <summary>
        /// User has selected to execute immediately
        /// </summary>
        public const byte Immediate = 1;

        /// <summary>
        /// User has selected to execute scheduled
        /// </summary>
        public const byte Scheduled = 2;
    }

    /// <summary>
    /// Constants that represent the execution states of reconfigure requests
    /// </summary>
    public static class ConstReconfigureExecutionState
    {
        /// <summary>
        /// State reflecting request's approval status is pending
        /// </summary>
        public const string Pending = "ReconfigureVM.Pending";

        /// <summary>
        /// State reflecting request's approval status has been accepted
        /// and is available to be queued for execution
        /// </summary>
        public const string WaitingForExecution = "ReconfigureVM.WaitingForExecution";

        /// <summary>
        /// State reflecting that the execution was been updated,
        /// prompting the iCE service to re-examine execution status
        /// </summary>
        public const string ExecutionUpdated = "ReconfigureVM.ExecutionUpdated";

        /// <summary>
        /// State reflecting that the request is scheduled to execute at a certain time
        /// </summary>
        public const string Scheduled = "ReconfigureVM.Scheduled";

        /// <summary>
        /// State reflecting that the request is waiting to be pulled off the queue
        /// from the dispatcher
        /// </summary>
        public const string Queued = "ReconfigureVM.Queued";

        /// <summary>
        /// State reflecting that the request is being processed by the execution workflow
        /// </summary>
        public const string InProgress = "ReconfigureVM.InProgress";

        /// <summary>
        /// State reflecting that the request is failed and waiting to receive a retry request
        /// </summary>
        public const string FailedWaitingForRetry = "ReconfigureVM.FailedWaitingForRetry";

        /// <summary>
        /// State reflecting that the retry request has been made while waiting for a retry request
        /// </summary>
        public const string RetryRequestMade = "ReconfigureVM.RetryRequestMade";

        /// <summary>
        /// State reflecting that the request has failed
        /// </summary>
        public const string Failed = "ReconfigureVM.Failed";

        /// <summary>
        /// State reflecting that the request was successful
        /// </summary>
        public const string Successful = "ReconfigureVM.Successful";

        /// <summary>
        /// State reflecting that the request has completed
        /// </summary>
        public const string Complete = "ReconfigureVM.Complete";

        /// <summary>
        /// State reflecting that the request has been canceled
        /// </summary>
        public const string Canceled = "ReconfigureVM.Canceled";
    }

    /// <summary>
    /// Constants that represent user-selectable options for IVirtualMachineReconfigure requests
    /// </summary>
    public static class ConstReconfigureOptionsValue
    {
        /// <summary>
        /// User has configured workflow to determine desired option
        /// </summary>
        public const byte UserConfigured = 0;

        /// <summary>
        /// User has selected yes/true/shutdown
        /// </summary>
        public const byte Yes = 1;

        /// <summary>
        /// User has selected no/false/don't shutdown
        /// </summary>
        public const byte No = 2;
    }

    /// <summary>
    /// Available propeties for Reconfigure* requests
    /// </summary>
    public static class ConstReconfigureVMProperties
    {
        /// <summary>
        /// Optional reason this request is being made
        /// </summary>
        public const string RequestReason = "RequestReason";

        /// <summary>
        /// Constant determining how the request was scheduled
        /// </summary>
        public const string ExecutionSelector = "ExecutionSelector";

        /// <summary>
        /// Constant determining when the machine should restart to allow settings to take effect
        /// </summary>
        public const string PowerActionSelector = "PowerActionSelector";

        /// <summary>
        /// Option to allow force shutdown after a specified period has passed
        /// </summary>
        public const string AllowForceShutdown = "AllowForceShutdown";

        /// <summary>
        /// Whether or not the request is a retry request
        /// </summary>
        public const string IsRetry = "IsRetry";

        /// <summary>
        /// If the request is a scheduled request, the schedule is saved with the request
        /// </summary>
        public const string WorkflowScheduleId = "WorkflowScheduleId";

        /// <summary>
        /// If the request has been canceled by a user, this saves the username of the user who issued the request
        /// </summary>
        public const string CancelingUserName = "CancelingUserName";

        /// <summary>
        /// Custom property to store the unique code per execution if request notifications include a unique code for the execution
        /// Used for failed executions
        /// </summary>
        public const string EmailUniqueCodeFailed = "EmailUniqueCode.Failed";

        /// <summary>
        /// Custom property to store the unique code per execution if request notifications include a unique code for the execution
        /// Used for successful executions
        /// </summary>
        public const string EmailUniqueCodeSuccessful = "EmailUniqueCode.Successful";

        /// <summary>
        /// Custom property to store the reconfigure execution workflow's name at request execution time
        /// </summary>
        public const string ExecuteWorkflowName = "ReconfigureVM.ExecuteWorkflowName";

        /// <summary>
        /// Custom property to store the reconfigure complete workflow's name at request execution time
        /// </summary>
        public const string CompleteWorkflowName = "ReconfigureVM.CompleteWorkflowName";
    }

    /// <summary>
    /// Properties stored with requests
    /// </summary>
    public static class ConstRequestProperties
    {
        /// <summary>
        /// Stores whether or not the request was succeeded or failed
        /// </summary>
        public const string WasSuccessful = "WasSuccessful";
    }

    /// <summary>
    /// Collection of constants used by the Workload Placement feature.
    /// </summary>
    public static class ConstWorkloadPlacement
    {
        #region Open Components related.
        /// <summary>
        /// Open Components' literals mapping target property name.
        /// </summary>
        public const string ComponentLiteralMapTarget = "targets";

        /// <summary>
        /// The item in "targets" used for entities' ids.
        /// </summary>
        public const string TargetReservationId = "reservationId";

        /// <summary>
        /// The item in "targets" used for components' ids.
        /// </summary>
        public const string TargetReservationToStorageId = "reservationToStorageId";
        #endregion

        /// <summary>
        /// Name of the property used by ICE to determine if a machine was requested with a set of placement plans, used for Automated Pod Placement.
        /// </summary>
        public const string ComponentPlacementPlanPropertyKey = "__component_placement_plans";

        /// <summary>
        /// Name of the property used by ICE to determine if a machine was requested with a set of placement plans, used for Container Allocation.
        /// </summary>
        public const string AllocationPlacementPlanPropertyKey = "__component_placement_plan_json";
    }

    /// <summary>
    /// Defines the well known interface types available for ICE components (endpoints).
    /// </summary>
    public static class InterfaceTypeDefinition
    {
        /// <summary>
        /// Interface type name for Virtual Center.
        /// </summary>
        public const string VSphereInterfaceType = "vSphere";

        /// <summary>
        /// Interface type name for Hyper-V SCVMM.
        /// </summary>
        public const string ScvmmInterfaceType = "Scvmm";

        /// <summary>
        /// Interface type name for Hyper-V WMI.
        /// </summary>
        public const string HyperVInterfaceType = "HyperV";

        /// <summary>
        /// Interface type name for XenServer.
        /// </summary>
        public const string XenserverInterfaceType = "CitrixXen";

        /// <summary>
        /// Interface type name for KVM Open Nebula.
        /// </summary>
        public const string KvmInterfaceType = "Kvm";

        /// <summary>
        /// Interface type name for Generic.
        /// </summary>
        public const string GenericInterfaceType = "Generic";

        /// <summary>
        /// Interface type name for Test Agent.
        /// </summary>
        public const string TestAgentInterfaceType = "Test";

        /// <summary>
        /// Interface type name for HP ILO.
        /// </summary>
        public const string HPIloInterfaceType = "HpIlo";

        /// <summary>
        /// Interface type name for CISCO UCS.
        /// </summary>
        public const string CiscoUCSInterfaceType = "CiscoUcs";

        /// <summary>
        /// Interface type name for Dell iDrac.
        /// </summary>
        public const string DellIdracInterfaceType = "DellIdrac";

        /// <summary>
        /// Interface type name for General Physical.
        /// </summary>
        public const string GenericPhysicalInterfaceType = "GenericPhysical";

        /// <summary>
        /// Interface type name for EC2.
        /// </summary>
        public const string EC2InterfaceType = "AmazonEC2";

        /// <summary>
        /// Interface type name for vCloud.
        /// </summary>
        public const string VCloudInterfaceType = "vCloud";

        /// <summary>
        /// Interface type name for vCloudAir.
        /// </summary>
        public const string VCloudAirInterfaceType = "vCloudAir";

        /// <summary>
        /// Interface type name for vCloudComponent.
        /// </summary>
        public const string VCloudComponentInterfaceType = "vCloudComponent";

        /// <summary>
        /// Interface type name for Openstack
        /// </summary>
        public const string OpenstackInterfaceType = "Openstack";

        /// <summary>
        /// Interface type name for NetApp OnTapp
        /// </summary>
        public const string NetAppOnTappInterfaceType = "NetAppOnTapp";

        /// <summary>
        /// Interface type name for Multi-Machine
        /// </summary>
        public const string MultiMachineInterfaceType = "MultiMachine";

        /// <summary>
        /// Interface type name for vRealize Orchestrator
        /// </summary>
        public const string VCOInterfaceType = "vCO";

        /// <summary>
        /// Interface type flavor for generic endpoints
        /// </summary>
        public const string GenericEndpointInterfaceTypeFlavor = "GenericEndpoint";

        /// <summary>
        /// Interface type name for NSX 4.x
        /// </summary>
        public const string NsxVInterfaceType = "NSX";

        /// <summary>
        /// Interface type name for NSX-T
        /// </summary>
        public const string NsxTInterfaceType = "NSXT";
    }

    /// <summary>
    /// Specifies when a machine is rebooted by a reconfigure request
    /// </summary>
    public enum ReconfigurePowerAction
    {
        /// <summary>
        /// Reboot only if the reconfiguration requires it
        /// </summary>
        RebootIfRequired = 0,

        /// <summary>
        /// Never reboot
        /// </summary>
        NeverReboot = 2,

        /// <summary>
        /// Always reboot
        /// </summary>
        AlwaysReboot = 1,
    }
}

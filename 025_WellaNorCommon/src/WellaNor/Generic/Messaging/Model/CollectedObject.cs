using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Generic.Messaging.Model
{
    /// <summary>
    /// Some translations are not uniform across different VIM/VC products
    /// For example power state for VC is poweredOn, but for VIM it is on
    /// To resolve this issue, we have defined constants values for DSA与WorkflowService communication 
    /// that will be used between DSA and CommonWorkflowService, and inside CommonWorkflowService
    /// the DSA specific(VC or VIM) constatns will be translated to the common definition
    /// </summary>
    public enum CollectionStatus
    {
        /// <summary>
        /// Values are shared between the DSA and the workflow service, so both sides must keep the
        /// same order.
        /// </summary>
        Success,
        TargetNotReachable,
        AuthenticationFailed,
        Other
    }

    /// <summary>
    /// Both sides rely on the order of these members, so new types go at the end.
    /// </summary>
    public enum CollectedObjectType
    {
        Host,
        Cluster,
        VirtualMachine,
        Storage,
        Network,
        HostPerformance,
        VMPerformance,
        Reservation,
        Group,
        Blueprint,
        ResourcePool,
        VirtualMachineDisk,
        PropertyBag
    }

    public enum RelationType
    {
        /// <summary>
        /// Containment means one object is logically containing the other objects
        /// For example a cluster object contains all the hosts that belong to that cluster
        /// </summary>
        Contained,

        /// <summary>
        /// Association one object is associated with on the other.
        /// For example a host is associated with the cluster.
        /// </summary>
        Associated,

        /// <summary>
        /// Similar to association, with the difference being we need to identify the
        /// peer object based on certain characteristics (like name, IPAddress etc).
        /// </summary>
        Mapped
    }

    /// <summary>
    /// Names the two physical node kinds that data is collected from.
    /// </summary>
    public enum PhysicalNodeType
    {
        Host,
        Cluster
    }
}

/*
 * Assigns a fixed integer code to each audited action, grouped by business object: virtual
 * machines, Amazon resources, CICSM groups and settings, app services, requests, vCloud machines,
 * and VCNS/NSX networking. The class holds only public const int fields and no methods, so there
 * is no state and no call order to keep. A caller reads a field such as VirtualMachinePowerOn and
 * gets 10005. C# copies const values into each referencing assembly at compile time, so a changed
 * number reaches other assemblies only after they are rebuilt. Every value here is distinct, so
 * each code maps back to exactly one name.
 */
using System;

namespace WellaNor.Repository.Tracking
{
    /// <summary>
    /// The #region blocks only fold text in the editor and have no effect on the values, so the
    /// block a constant sits in places no limit on its number.
    /// </summary>
    public static class ConstAuditingActions
    {
        #region Business Object : VirtualMachine

        /// <summary>
        /// The nine reconfigure codes take 1000 to 1008, the only band below 10000 in this class.
        /// </summary>
        public const int VirtualMachineReconfigureRequested = 1000;
        public const int VirtualMachineReconfigureRequestCreated = 1001;
        public const int VirtualMachineReconfigureApproved = 1002;
        public const int VirtualMachineReconfigureRejected = 1003;
        public const int VirtualMachineReconfigureCanceled = 1004;
        public const int VirtualMachineReconfigureTimeout = 1005;
        public const int VirtualMachineReconfigureRequestCompleted = 1006;
        public const int VirtualMachineReconfigureFailed = 1007;
        public const int VirtualMachineReconfigureExecuted = 1008;

        /// <summary>
        /// Unknown takes 10000, the first value of the larger band. It sits in the VirtualMachine
        /// region although its name has no object prefix, and 10000 to 10025 then run without gaps.
        /// </summary>
        public const int Unknown = 10000;
        public const int VirtualMachineOther = 10001;
        public const int VirtualMachineDataCollection = 10002;
        public const int VirtualMachineStateDataCollection = 10003;
        public const int VirtualMachineFinalizeProvisioning = 10004;
        public const int VirtualMachinePowerOn = 10005;
        public const int VirtualMachinePowerOff = 10006;
        public const int VirtualMachineManageResourcePool = 10007;
        public const int VirtualMachineDeleteResourcePool = 10008;
        public const int VirtualMachineLogOn = 10009;
        public const int VirtualMachineLogOff = 10010;
        public const int VirtualMachineReboot = 10011;
        public const int VirtualMachineReclamationRequest = 10012;
        public const int VirtualMachineRegister = 10013;
        public const int VirtualMachineRunInstance = 10014;
        public const int VirtualMachineStartInstance = 10015;
        public const int VirtualMachineStopInstance = 10016;
        public const int VirtualMachineTerminateInstance = 10017;
        public const int VirtualMachineUpdateInstance = 10018;
        public const int VirtualMachineShutdown = 10019;
        public const int VirtualMachineInitializePowerOn = 10020;
        /// <summary>
        /// InitializePowerOn (10020) and InitialPowerOn (10021) are separate codes, so the two
        /// near-identical names are not interchangeable.
        /// </summary>
        public const int VirtualMachineInitialPowerOn = 10021;
        public const int VirtualMachineInitializeProvisioning = 10022;
        public const int VirtualMachineSnapshotDeleted = 10023;
        public const int VirtualMachineSnapshotCreated = 10024;
        public const int VirtualMachineSnapshotApplied = 10025;
        /// <summary>
        /// This code is out of sequence at 10051, above the Amazon block's 10026 to 10046. No
        /// constant here uses 10047 to 10050.
        /// </summary>
        public const int VirtualMachineLifecycleEvent = 10051;

        #endregion

        #region Business Object : Amazon

        /// <summary>
        /// The Amazon codes carry on from the last snapshot code at 10025 rather than opening a new
        /// hundred. A new code in either this block or the VirtualMachine block must be checked
        /// against both ranges.
        /// </summary>
        public const int AmazonModelKeyPairCreated = 10026;
        public const int AmazonModelKeyPairDeleted = 10027;
        public const int AmazonModelVolumeCreated = 10028;
        public const int AmazonModelVolumeAttached = 10029;
        public const int AmazonModelVolumeDetached = 10030;
        public const int AmazonModelVolumeDeleted = 10031;
        public const int AmazonModelLBAssign = 10032;
        public const int AmazonModelLBRemove = 10033;
        public const int AmazonModelElasticIPAssign = 10034;
        public const int AmazonModelElasticIPRemove = 10035;
        public const int AmazonModelInstanceLaunched = 10036;
        public const int AmazonModelInstanceTerminated = 10037;
        public const int AmazonModelInstanceStarted = 10038;
        public const int AmazonModelInstanceStopped = 10039;
        public const int AmazonModelInstanceRebooted = 10040;
        public const int AmazonModelInstanceOwnerUpdated = 10041;
        public const int AmazonModelInstanceDescriptionUpdated = 10042;
        public const int AmazonModelVolumeOwnerUpdated = 10043;
        public const int AmazonModelVolumeDescriptionUpdated = 10044;
        public const int AmazonModelKeyPairExported = 10045;
        public const int AmazonModelImageIdUpdated = 10046;

        #endregion

        #region Business Object : CICSM

        /// <summary>
        /// CICSM codes start a fresh band at 10101 and run without gaps to 10124. The create,
        /// update and delete codes for one kind of object take adjacent numbers, e.g. MachinePrefix
        /// 10107, 10108, 10109.
        /// </summary>
        public const int BusinessGroupRename = 10101;
        public const int FabricGroupRename = 10102;

        public const int BusinessGroupCreate = 10103;
        public const int FabricGroupCreate = 10104;
        public const int BusinessGroupDelete = 10105;
        public const int FabricGroupDelete = 10106;

        public const int MachinePrefixCreate = 10107;
        public const int MachinePrefixUpdate = 10108;
        public const int MachinePrefixDelete = 10109;

        public const int InstanceTypeCreate = 10110;
        public const int InstanceTypeUpdate = 10111;
        public const int InstanceTypeDelete = 10112;

        public const int BulkImportCreate = 10113;
        public const int BulkImportDelete = 10114;

        public const int GlobalSettingsUpdate = 10115;

        /// <summary>
        /// These are distinct from AmazonModelKeyPairCreated (10026) and AmazonModelKeyPairDeleted
        /// (10027), so a similar action on a key pair has two possible codes depending on which
        /// constant the caller picks.
        /// </summary>
        public const int KeyPairCreate = 10116;
        public const int KeyPairUpdate = 10117;
        public const int KeyPairDelete = 10118;

        public const int CustomResourcesUpdate = 10119;

        public const int ManagedVirtualMachineUpdate = 10120;

        public const int AgentComputeResourceConfiguration = 10121;
        public const int DataCollectionRequest = 10122;

        public const int ManageElasticBlockStoreVolumeUpdate = 10123;
        public const int ManageElasticBlockStoreVolumeDelete = 10124;

        #endregion

        #region Business Object : AppService

        /// <summary>
        /// App service codes begin at 10245, not at a round hundred, and continue to 10256 without
        /// gaps.
        /// </summary>
        public const int AppServiceInstanceLaunched = 10245;

        public const int AppServicePowerOn = 10246;
        public const int AppServicePowerOff = 10247;
        public const int AppServiceShutdown = 10248;
        public const int AppServiceReboot = 10249;
        public const int AppServiceReset = 10250;
        public const int AppServiceDestroy = 10251;

        public const int AppServiceUpdateOwner = 10252;
        public const int AppServiceChangeLease = 10253;

        public const int AppServiceProvisionComponents = 10254;
        public const int AppServiceRemoveComponents = 10255;
        public const int AppServiceAddComponents = 10256;
        #endregion

        #region Business Object : RequestAudit

        public const int RequestAuditCreated = 10300;
        public const int RequestAuditResubmitted = 10301;
        public const int RequestAuditAssigned = 10302;
        /// <summary>
        /// 10303 is not assigned, so the request audit codes jump from Assigned at 10302 to
        /// Approved at 10304.
        /// </summary>
        public const int RequestAuditApproved = 10304;
        public const int RequestAuditRejected = 10305;
        public const int RequestAuditExpired = 10306;

        /// <summary>
        /// Completed and Closed sit far from the rest, at 10380 and 10391. Code that tests whether
        /// a value falls in a request audit range must allow for these gaps.
        /// </summary>
        public const int RequestAuditCompleted = 10380;

        public const int RequestAuditClosed = 10391;

        #endregion

        #region Business Object : vCloud

        /// <summary>
        /// Each business object has its own code for the same action: a vCloud power-on is 10401,
        /// while VirtualMachinePowerOn is 10005 and AppServicePowerOn is 10246.
        /// </summary>
        public const int VcloudPowerOn = 10401;
        public const int VcloudPowerOff = 10402;
        public const int VcloudShutdown = 10403;
        public const int VcloudReboot = 10404;
        public const int VcloudReset = 10405;
        public const int VcloudSuspend = 10406;
        public const int VcloudDestroy = 10407;
        public const int VcloudInstallTools = 10408;
        public const int VcloudUpdateDescription = 10409;
        public const int VcloudUpdateOwner = 10410;

        #endregion

        #region Business Object : EvteTo

        #region VCNS

        /// <summary>
        /// Across the nested VCNS and NSX regions of EvteTo, the numbers run from 10501 to 10528 in
        /// file order. The region labels do not follow the name prefix.
        /// </summary>
        public const int VCNSLoadBalancerPoolAssign = 10501;

        #endregion

        #region NSX

        /// <summary>
        /// This VCNS-prefixed name sits in an NSX region, and its value still follows straight on
        /// from 10501.
        /// </summary>
        public const int VCNSSecurityGroupAssign = 10502;

        #endregion

        #region VCNS

        public const int VCNSSecurityTagAssign = 10503;
        public const int VCNSUpdateNetworkProperty = 10504;
        public const int VCNSNetworkNicAssign = 10505;
        public const int VCNSCreateEdge = 10506;
        public const int VCNSConfigureEdge = 10507;
        public const int VCNSCreateLoadBalancer = 10508;
        public const int VCNSCreateNat = 10509;
        public const int VCNSCreateRouted = 10510;
        public const int VCNSUpdateNetworkProfile = 10511;
        public const int VCNSCreateVirtualWireNetwork = 10512;

        #region Power Miners

        //  Edge
        public const int VCNSDeleteEdge = 10513;

        //  IPRange
        public const int VCNSDestroyIPRange = 10514;
        /// <summary>
        /// This sits under the IPRange label comment. The inner label comments group by name only
        /// and do not change numbering.
        /// </summary>
        public const int VCNSDeleteStaticRoutes = 10515;

        //  Network
        public const int VCNSDeleteVirtualWireNetwork = 10516;
        public const int VCNSDeleteVMNetwork = 10517;

        //  NetworkDevice
        public const int VCNSDeleteHostNicReservation = 10518;

        //  NIC
        public const int VCNSDeleteHostNic = 10519;

        //  NetworkIP
        public const int VCNSDeleteIPAddress = 10520;
        /// <summary>
        /// 10521 is distinct from VCNSDestroyIPRange at 10514, so the delete and destroy names for
        /// an IP range are separate codes.
        /// </summary>
        public const int VCNSDeleteIPRange = 10521;
        public const int VCNSDeleteNetworkProfile = 10522;

        public const int VCNSDeleteNat = 10523;

        public const int VCNSDeleteMember = 10524;

        #endregion

        #endregion

        #region NSX

        /// <summary>
        /// The last NSX block resumes at 10525, right after VCNSDeleteMember at 10524. Closing and
        /// reopening regions neither resets nor skips numbers.
        /// </summary>
        public const int VCNSCreateAppIsolationSecurityPolicy = 10525;
        public const int VCNSCreateSecurityGroup = 10526;
        public const int VCNSDeleteSecurityGroup = 10527;

        /// <summary>
        /// 10528 is the highest value in this class, so no constant here takes 10529 or above.
        /// </summary>
        public const int VCNSSecurityGroupApplyPolicy = 10528;
        #endregion
        #endregion
    }
}


/*
 * Gathers the fixed values the model shares: numeric instance state codes, string keys for stored
 * properties and configuration, tag names, state and status text, service client names and a few
 * limits. Nothing here holds state or runs logic. Other code matches against these exact strings,
 * so changing a value changes which stored data or response text matches.
 */
namespace WellaNor.AmazonWSModel {
    /// <summary>
    /// Each code is 16 apart from the next and pairs with one of the lowercase state strings
    /// further down, e.g. Running = 16 with "running". Pending is 0, so it is also the enum's
    /// default value.
    /// </summary>
    public enum AmazonInstanceStates {
        Pending = 0,
        Running = 16,
        ShuttingDown = 32,
        Terminated = 48,
        Stopping = 64,
        Stopped = 80
    }

    public static class AmazonWSModelConstants {
        /// <summary>
        /// Most property keys start with "__amazon.", but ElasticIpAddress and ElasticLoadBalancers
        /// start with a lowercase "amazon." and InstanceIdProperty is "Amazon.Instance.Id", so the
        /// keys do not follow one uniform pattern.
        /// </summary>
        public const string InstanceTypeProperty = "__amazon.instanceType";
        public const string InstanceIdProperty = "Amazon.Instance.Id";
        public const string SecurityGroupsProperty = "__amazon.securityGroups";
        public const string AvailabilityZoneProperty = "__amazon.availabilityZone";
        public const string BlueprintInstanceTypesProperty = "__amazon.blueprint.instanceTypes";
        public const string InstancePublicDnsNameProperty = "__amazon.publicDnsName";
        public const string DefaultAdminPasswordProperty = "__amazon.defaultAdminPassword";
        public const string KernelIdProperty = "__amazon.kernelId";
        public const string MonitoringEnabledProperty = "__amazon.monitoringEnabled";
        public const string PrivateIPAddressProperty = "__amazon.privateIpAddress";
        public const string RamDiskIdProperty = "__amazon.ramdiskId";
        public const string SubnetIdProperty = "__amazon.subnetId";
        public const string ClientTokenProperty = "__amazon.clientToken";
        public const string DisableApiTerminationProperty = "__amazon.disableApiTermination";
        public const string ElasticIpAddress = "amazon.elasticIpAddress.ipAddress";
        public const string ElasticLoadBalancers = "amazon.elasticLoadBalancer.names";
        public const string DeleteVolumes = "__amazon.deleteVolumes";
        public const string VolumeActions = "__amazon.volumeAction";
        public const string MaxEbsSizeHiddenPropertyName = "__max_ebssize";
        public const string ApprovalPolicyEbsSizeHiddenPropertyName = "__approval_ebssize";
        public const string TotalEbsSizeRequested = "__amazon.ebs.totalStorageRequested";
        public const string AdvancedCapabilitiesMode = "__amazon_advancedCapabilitiesMode";

        /// <summary>
        /// Both prefixes end with a dot, so a setting name such as ConfigProxyHostName appended to
        /// either one stays dot-separated.
        /// </summary>
        public const string AmazonEC2ConfigPropertyPrefix = "amazon.AmazonEC2Config.";
        public const string AmazonLBConfigPropertyPrefix = "amazon.ElasticLoadBalancingConfig.";
        public const string ConfigProxyHostName = "ProxyHost";
        public const string ConfigProxyPort = "ProxyPort";
        public const string ConfigProxyUserName = "ProxyUsername";
        public const string ConfigProxyPassword = "ProxyPassword";
        /// <summary>
        /// EndpointProxyPropPrefix is the leading text of the three keys below it, so a prefix
        /// match on it picks up the address, port and credential id keys together.
        /// </summary>
        public const string EndpointProxyPropPrefix = "__Proxy";
        public const string EndpointProxyAddress = "__Proxy.Address";
        public const string EndpointProxyPort = "__Proxy.Port";
        public const string EndpointProxyCredentialId = "__Proxy.CredentialId";
        public const string AmazonErrorCodeInstanceIdNotFound = "InvalidInstanceID.NotFound";
        public const string AmazonNameTag = "Name";
        public const string AmazonDescriptionTag = "Description";
        public const string AmazonOwnerTag = "DCAC Owner";
        /// <summary>
        /// These are lowercase and "shutting-down" is hyphenated, unlike the enum member names, so
        /// a case-sensitive comparison needs these strings rather than
        /// AmazonInstanceStates.ToString(), which would give "ShuttingDown".
        /// </summary>
        public const string InstanceStatePending = "pending";
        public const string InstanceStateRunning = "running";
        public const string InstanceStateShuttingDown = "shutting-down";
        public const string InstanceStateTerminated = "terminated";
        public const string InstanceStateStopping = "stopping";
        public const string InstanceStateStopped = "stopped";
        public const string InUse = "in-use";
        public const string Available = "available";
        public const string EC2Client = "ec2";
        public const string ElasticLoadBalancingClient = "elasticloadbalancing";
        public const string ElasticLoadBalancerInstanceStateOutOfService = "OutOfService";
        public const int StateChangeTimeout = 2;
        public const int AmazonTagLimit = 255;
        public const int InventoryWaitTimeoutMinutes = 30;
    }
}

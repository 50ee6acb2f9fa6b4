namespace WellaNor.Licensing.Model.Client
{
    /// <summary>
    /// Represents displayable string values to be used when reporting failures in license validation.
    /// </summary>
    public enum LicenseFailureReason
    {
        /// <summary>
        /// Indicates no failure during license initialization and subsequent operations.
        /// </summary>
        [StringValue("No Failure")]
        NoFailure,

        /// <summary>
        /// Indicates that licensing system is not initialized yet.
        /// </summary>
        [StringValue("Licensing subsystem has not been initialized. Make sure to call LicenseHelper.Initialize() before accessing license.")]
        LicensingNotInitialized,

        /// <summary>
        /// Indicates that license signature does not match license file.
        /// </summary>
        [StringValue("License signature does not match license file signature.")]
        InvalidSignature,

        /// <summary>
        /// Indicates that license file is not valid.
        /// (file corrupted, license data is missing, etc).
        /// </summary>
        [StringValue("License file '{0}' is not valid: '{1}'.")]
        InvalidLicenseFile,
        
        /// <summary>
        /// Indicates that license does not match requested product name or version.
        /// </summary>
        [StringValue("License product name '{0}' or version '{1}' does not match requested product name '{2}' or version '{3}'.")]
        ProductMismatch,

        /// <summary>
        /// Indicates that license was not found at expected location.
        /// </summary>
        [StringValue("License was not found at requested location: '{0}'.")]
        LicenseNotFound,

        /// <summary>
        /// Indicates that requested product feature is not licensed.
        /// </summary>
        [StringValue("Feature '{0}' is not licensed for product '{1}'.")]
        FeatureNotLicensed,

        /// <summary>
        /// Indicates that operation is not licensed.
        /// </summary>
        [StringValue("Operation '{0}' is not licensed for product '{1}'.")]
        OperationNotLicensed,

        /// <summary>
        /// Indicates that virtual socket license limit has been exceeded.
        /// </summary>
        [StringValue("Virtual socket license exceeded. Licensed sockets: {0}. Current sockets: {1}.")]
        ExceededVirtualSockets,

        /// <summary>
        /// Indicates that user license limit has been exceeded.
        /// </summary>
        [StringValue("User license exceeded. Licensed users: {0}. Current users: {1}.")]
        ExceededUsers,

        /// <summary>
        /// Indicates that physical socket license limit has been exceeded.
        /// </summary>
        [StringValue("Physical socket license exceeded. Licensed sockets: {0}. Current sockets: {1}.")]
        ExceededPhysicalSockets,

        /// <summary>
        /// Indicates that average virtual desktop machine license limit has been exceeded.
        /// </summary>
        [StringValue("Average virtual desktops license exceeded. Licensed average machines: {0} per time span: {1}. Current average machines: {2}.")]
        ExceededAverageVirtualDesktops,

        /// <summary>
        /// Indicates that average virtual server machine license limit has been exceeded.
        /// </summary>
        [StringValue("Average virtual servers license exceeded. Licensed average machines: {0} per time span: {1}. Current average machines: {2}.")]
        ExceededAverageVirtualServers,

        /// <summary>
        /// Indicates that average physical machine license limit has been exceeded.
        /// </summary>
        [StringValue("Average physical machines license exceeded. Licensed average machines: {0} per time span: {1}. Current average machines: {2}.")]
        ExceededAveragePhysicalMachines,

        /// <summary>
        /// Indicates that average cloud machine license limit has been exceeded.
        /// </summary>
        [StringValue("Average cloud machines license exceeded. Licensed average machines: {0} per time span: {1}. Current average machines: {2}.")]
        ExceededAverageCloudMachines,

        /// <summary>
        /// Indicates that license has expired.
        /// </summary>
        [StringValue("License has expired on '{0}'.")]
        LicenseExpired,

        /// <summary>
        /// Indicates that updated license has been rejected.
        /// </summary>
        [StringValue("Updated license has been rejected. {0} Please fix this issue or it will take effect when system is restarted.")]
        LicenseRejected
    }
}

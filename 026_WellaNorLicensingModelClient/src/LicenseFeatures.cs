using System;

namespace WellaNor.Licensing.Model.Client
{
    /// <summary>
    /// Represents product feature bits to support licensing different features in a product.
    /// </summary>
    [Flags]
    public enum LicenseFeatures
    {
        /// <summary>
        /// Indicates the absence of any feature bits.
        /// </summary>
        [StringValue("None")]
        None = 0,

        /// <summary>
        /// Sets the ManagerService flag bit.
        /// </summary>
        [StringValue("ManagerService")]
        ManagerService = 1,

        /// <summary>
        /// Sets the PhysicalResourceManager flag bit.
        /// </summary>
        [StringValue("PhysicalResourceManager")]
        PhysicalResourceManager = 2,

        /// <summary>
        /// Sets the CapacityReclamationManager flag bit.
        /// </summary>
        [StringValue("CapacityReclamationManager")]
        CapacityReclamationManager = 4,
        
        /// <summary>
        /// Sets the Repository flag bit.
        /// </summary>
        [StringValue("Repository")]
        Repository = 8,
        
        /// <summary>
        /// Sets the ModelAuthoring flag bit.
        /// </summary>
        [StringValue("ModelAuthoring")]
        ModelAuthoring = 16,

        /// <summary>
        /// Sets the ExternalCloudManager flag bit.
        /// </summary>
        [StringValue("ExternalCloudManager")]
        ExternalCloudManager = 32,

        /// <summary>
        /// Sets the RealIntegration (physical machines) flag bit.
        /// </summary>
        [StringValue("RealIntegration")]
        RealIntegration = 64,

        /// <summary>
        /// Sets the CloudIntegration flag bit.
        /// </summary>
        [StringValue("CloudIntegration")]
        CloudIntegration = 128,

        /// <summary>
        /// Sets the DeveloperEdition flag bit.
        /// </summary>
        [StringValue("DeveloperEdition")]
        DeveloperEdition = 256
    }
}

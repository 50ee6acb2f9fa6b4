using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Licensing.Model.Client
{
    /// <summary>
    /// Represents product operations to support licensing different operations in a product.
    /// </summary>
    public enum LicenseOperation
    {         
        // Infrastructure related.

        /// <summary>
        /// Specifies create virtual host operation.
        /// </summary>
        [StringValue("Create Virtual Host")]
        CreateVirtualHost,

        /// <summary>
        /// Specifies add virtual host operation.
        /// </summary>
        [StringValue("Add Virtual Host")]
        AddVirtualHost,

        /// <summary>
        /// Specifies validate virtual host operation.
        /// </summary>
        [StringValue("Validate Virtual Hosts")]
        ValidateVirtualHosts,

        /// <summary>
        /// Specifies create virtual machine operation.
        /// </summary>
        [StringValue("Create Virtual Machine")]
        CreateVirtualMachine,

        /// <summary>
        /// Specifies create virtual machine operation with virtual desktop purpose.
        /// </summary>
        [StringValue("Create Virtual Desktop")]
        CreateVirtualDesktop,

        /// <summary>
        /// Specifies create virtual machine operation with virtual server purpose.
        /// </summary>
        [StringValue("Create Virtual Server")]
        CreateVirtualServer,

        /// <summary>
        /// Specifies create physical machine operation.
        /// </summary>
        [StringValue("Create Physical Machine")]
        CreatePhysicalMachine,

        /// <summary>
        /// Specifies create cloud machine operation.
        /// </summary>
        [StringValue("Create Cloud Machine")]
        CreateCloudMachine,

        /// <summary>
        /// Specifies create machine operation for server purpose.
        /// </summary>
        [StringValue("Create Server Machine")]
        CreateServerMachine,

        /// <summary>
        /// Specifies create machine operation for workstation purpose.
        /// </summary>
        [StringValue("Create Workstation Machine")]
        CreateWorkstationMachine,

        // Flex clone workflow specific.

        /// <summary>
        /// Specifies operation of using operation flex clone workflow providers.
        /// </summary>
        [StringValue("Flex Clone Workflow")]
        FlexCloneWorkflow,

        /// <summary>
        /// Specifies operation of using operation Xen Desktop workflow providers.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly")]
        [StringValue("Xen Desktop Workflow")]
        XenDesktopWorkflow,

        /// <summary>
        /// Specifies operation of using external provisioning workflow providers.
        /// </summary>
        [StringValue("External Provisioning Workflow")]
        ExternalProvisioningWorkflow,

        /// <summary>
        /// Specifies operation of using citrix provisioning workflow providers.
        /// </summary>
        [StringValue("Citrix Provisioning Workflow")]
        CitrixProvisioningWorkflow
    }
}

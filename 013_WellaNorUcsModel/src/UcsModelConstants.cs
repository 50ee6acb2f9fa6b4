namespace WellaNor.UcsModel
{
    /// <summary>
    /// Useful constants common to modeling UCS
    /// </summary>
    public static class UcsModelConstants
    {
        /// <summary>
        /// The root tenant's name.
        /// </summary>        
        public const string RootTenantName = "root";

        /// <summary>
        /// The tenant name for WellaNor Baremetal tenants.
        /// </summary>
        public const string WellaNorTenantName = "WellaNor";

        /// <summary>
        /// The root tenant's DN.
        /// </summary>
        public const string RootTenantDN = "org-root";

        /// <summary>
        /// A string format template for computing organization DNs.
        /// </summary>
        public const string ComputedOrgDnTemplate = "{0}/org-{1}";

        /// <summary>
        /// A string format template for pool DNs.
        /// </summary>
        public const string PoolDnTemplate = "{0}/compute-pool-{1}";

        /// <summary>
        /// A string format template for pool RNs.
        /// </summary>
        public const string PoolRnTemplate = "compute-pool-{0}";

        /// <summary>
        /// A string format template for combining PhysicalMachine DNs and SPs.
        /// </summary>
        public const string MachineDnFormatString = "{0}/{1}";

        /// <summary>
        /// Constant for representing a CD-ROM boot device.
        /// </summary>
        public const char CdRomBootDevice = 'c';

        /// <summary>
        /// Constant for representing a Floppy boot device.
        /// </summary>
        public const char FloppyBootDevice = 'f';

        /// <summary>
        /// Constant for representing a Network boot device.
        /// </summary>
        public const char NetworkBootDevice = 'n';

        /// <summary>
        /// Constant for representing a Storage boot device.
        /// </summary>
        public const char StorageBootDevice = 'd';

        /// <summary>
        /// Constant for the power off string.
        /// </summary>
        public const string PowerOff = "admindown";

        /// <summary>
        /// Constant for the power on string.
        /// </summary>
        public const string PowerOn = "adminup";

        /// <summary>
        /// Constant for the reset string.
        /// </summary>
        public const string Reset = "hardresetimmediate";

        /// <summary>
        /// Constant for the shutdown string.
        /// </summary>
        public const string Shutdown = "softshutdown";

        /// <summary>
        /// Property name for the VirtualMachine's AgentID.
        /// </summary>
        public const string VirtualMachineAdminAgentId = "VirtualMachine.Admin.AgentID";

        #region ManagedObject Custom Property definitions

        /// <summary>
        /// Custom property for representing the Service Profile Template's DN on a VirtualMachine.
        /// </summary>
        public const string ServiceProfileTemplateCustomProperty = "Cisco.ServiceProfileTemplate.Dn";

        /// <summary>
        /// The name of the custom property that contains the user configured organization DN.
        /// </summary>
        public const string OrganizationDnCustomProperty = "Cisco.Organization.Dn";

        /// <summary>
        /// Hidden property that holds the organiztation DN that was applied during a clone operation.
        /// </summary>
        public const string ComputedOrgDnProperty = "__cisco.Organization.GeneratedOrgDN";        

        /// <summary>
        /// Cisco Service Profile DN.  _NOTE_ Any changes to this property name will break
        /// existing data in the UnMS data model.
        /// </summary>
        public const string CiscoServiceProfileDn = "Cisco.ServiceProfile.Dn";

        #endregion
        /// <summary>
        /// WellaNor Bare Metal Tenant DN
        /// </summary>
        public static readonly string WellaNorTenantDN = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}/org-{1}",
                UcsModelConstants.RootTenantDN,
                UcsModelConstants.WellaNorTenantName);
    }
}

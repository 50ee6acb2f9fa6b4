/*
 * Supplies the storage pools query with two values. The Xen pool identity is the parent for shared
 * repositories, and a map from physical block device uuid to host identity serves unshared ones.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    using System.Collections.Generic;

    public class XenGetStoragePoolsRequestData : HypervisorGetStoragePoolsRequestData
    {
        #region Accessors

        public string PoolIdentity
        {
            get
            {
                return _poolIdentity;
            }
        }
        private readonly string _poolIdentity;

        public Dictionary<string, string> PhysicalBlockDeviceToHostIdentityMapping
        {
            get
            {
                return _physicalBlockDeviceToHostIdentityMapping;
            }
        }
        /// <summary>
        /// Kept as the caller's dictionary instance; a PBD uuid absent from it makes the
        /// unshared-pool lookup throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, string> _physicalBlockDeviceToHostIdentityMapping;

        #endregion

        #region Constructors

        public XenGetStoragePoolsRequestData(ManagementEndpoint managementEndpoint, string poolIdentity, Dictionary<string, string> physicalBlockDeviceToHostIdentityMapping) : base(managementEndpoint)
        {
            _poolIdentity = poolIdentity;
            _physicalBlockDeviceToHostIdentityMapping = physicalBlockDeviceToHostIdentityMapping;
        }

        #endregion
    }
}

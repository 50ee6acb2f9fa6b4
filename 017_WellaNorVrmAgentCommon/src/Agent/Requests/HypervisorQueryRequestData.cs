/*
 * Holds the inputs of read-only queries against a management endpoint: a base that keeps only the
 * endpoint, and one subclass per query. Subclasses that need more add the names the query looks
 * up: a storage pool name, or an ISO pool name with an image name. Every value is set once in a
 * constructor and exposed through getters only, so an instance never changes after it is built.
 */
namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// Data of a request that reads from a management endpoint rather than acting on a machine.
    /// </summary>
    public class HypervisorQueryRequestData
    {
        private readonly ManagementEndpoint _managementEndpoint;

        public HypervisorQueryRequestData(ManagementEndpoint managementEndpoint)
        {
            // Stored as given with no null check, so a null endpoint surfaces only where a query
            // uses it.
            _managementEndpoint = managementEndpoint;
        }

        public ManagementEndpoint ManagementEndpoint
        {
            get { return _managementEndpoint; }
        }
    }

    /// <summary>
    /// This subclass and the three after it add no fields or behaviour; only the type tells which
    /// query the data belongs to.
    /// </summary>
    public class HypervisorGetHostsRequestData : HypervisorQueryRequestData
    {
        public HypervisorGetHostsRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint)
        {
        }
    }

    public class HypervisorGetMachinesRequestData : HypervisorQueryRequestData
    {
        public HypervisorGetMachinesRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint)
        {
        }
    }

    public class HypervisorGetNetworksRequestData : HypervisorQueryRequestData
    {
        public HypervisorGetNetworksRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint)
        {
        }
    }

    public class HypervisorGetStoragePoolsRequestData : HypervisorQueryRequestData
    {
        public HypervisorGetStoragePoolsRequestData(ManagementEndpoint managementEndpoint) : base(managementEndpoint)
        {
        }
    }

    public class HypervisorGetStoragePoolIdentityRequestData : HypervisorQueryRequestData
    {
        /// <summary>
        /// The pool whose identity is wanted; the constructor stores it unchecked, so it may be
        /// null or empty.
        /// </summary>
        private readonly string _storagePoolName;

        public HypervisorGetStoragePoolIdentityRequestData(ManagementEndpoint managementEndpoint, string storagePoolName)
            : base(managementEndpoint)
        {
            _storagePoolName = storagePoolName;
        }

        public string StoragePoolName
        {
            get { return _storagePoolName; }
        }
    }

    public class HypervisorGetIsoIdentityRequestData : HypervisorQueryRequestData
    {
        /// <summary>
        /// Both names identify one image: the pool it is kept in and the image's name within that
        /// pool.
        /// </summary>
        private readonly string _isoStoragePoolName;
        private readonly string _isoImageName;

        public HypervisorGetIsoIdentityRequestData(ManagementEndpoint managementEndpoint, string isoStoragePoolName, string isoImageName)
            : base(managementEndpoint)
        {
            // Both names are kept exactly as passed, with no trimming, case folding or null check.
            _isoStoragePoolName = isoStoragePoolName;
            _isoImageName = isoImageName;
        }

        public string IsoStoragePoolName
        {
            get { return _isoStoragePoolName; }
        }

        public string IsoImageName
        {
            get { return _isoImageName; }
        }
    }
}

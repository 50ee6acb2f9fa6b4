namespace WellaNor.EvteToModel
{
    /// <summary>
    /// Client context of the repository's EvteToModel (the pending reconfigure requests of machines).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "5.2.0.0")]
    public class EvteToModelEntities : WellaNor.Repository.RepositoryServiceContext
    {
        public EvteToModelEntities(System.Uri serviceRoot) :
                base(serviceRoot)
        {
        }

        public const string ReconfigureRequestsEntitySetName = "ReconfigureRequests";
        public WellaNor.Repository.RepositoryServiceQuery<ReconfigureRequest> ReconfigureRequests
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ReconfigureRequest>(this, ReconfigureRequestsEntitySetName);
            }
        }

        public void AddToReconfigureRequests(ReconfigureRequest value)
        {
            this.AddObject(ReconfigureRequestsEntitySetName, value);
        }

        public const string ReconfigureRequestStoragesEntitySetName = "ReconfigureRequestStorages";
        public WellaNor.Repository.RepositoryServiceQuery<ReconfigureRequestStorage> ReconfigureRequestStorages
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ReconfigureRequestStorage>(this, ReconfigureRequestStoragesEntitySetName);
            }
        }

        public void AddToReconfigureRequestStorages(ReconfigureRequestStorage value)
        {
            this.AddObject(ReconfigureRequestStoragesEntitySetName, value);
        }

        public const string ReconfigureRequestStoragePropertiesEntitySetName = "ReconfigureRequestStorageProperties";
        public WellaNor.Repository.RepositoryServiceQuery<ReconfigureRequestStorageProperty> ReconfigureRequestStorageProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ReconfigureRequestStorageProperty>(this, ReconfigureRequestStoragePropertiesEntitySetName);
            }
        }

        public void AddToReconfigureRequestStorageProperties(ReconfigureRequestStorageProperty value)
        {
            this.AddObject(ReconfigureRequestStoragePropertiesEntitySetName, value);
        }

        public const string ReconfigureRequestNetworksEntitySetName = "ReconfigureRequestNetworks";
        public WellaNor.Repository.RepositoryServiceQuery<ReconfigureRequestNetwork> ReconfigureRequestNetworks
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ReconfigureRequestNetwork>(this, ReconfigureRequestNetworksEntitySetName);
            }
        }

        public void AddToReconfigureRequestNetworks(ReconfigureRequestNetwork value)
        {
            this.AddObject(ReconfigureRequestNetworksEntitySetName, value);
        }

        public const string ReconfigureRequestNetworkPropertiesEntitySetName = "ReconfigureRequestNetworkProperties";
        public WellaNor.Repository.RepositoryServiceQuery<ReconfigureRequestNetworkProperty> ReconfigureRequestNetworkProperties
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ReconfigureRequestNetworkProperty>(this, ReconfigureRequestNetworkPropertiesEntitySetName);
            }
        }

        public void AddToReconfigureRequestNetworkProperties(ReconfigureRequestNetworkProperty value)
        {
            this.AddObject(ReconfigureRequestNetworkPropertiesEntitySetName, value);
        }
    }
}

namespace WellaNor.Web.Common.Services {

        using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
        using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Repositories;
    using WellaNor.Web.Common.Resources;
    using File = System.IO.File;

    /// <summary>
    /// Service used by the controller to access data, validate business rules, and save data.
    /// </summary>
    public class HostService : IHostService {
        /// <summary>
        /// Initialises create with dependcy injection.
        /// </summary>
        public HostService(IBusinessSessionFactory sessionFactory) {
            SessionFactory = sessionFactory;
        }
        protected IBusinessSessionFactory SessionFactory { get; set; }

        /// <summary>
        /// Get all Host Items.
        /// </summary>
        public virtual IServerBackedCollection<HostView> GetAllHosts() {
            // This session is opened with the "Manage Hosts" argument. Listing, updating and
            // deleting hosts, and reading or saving their collection statuses, all use it, while
            // lookups by id and agent queries do not.
            using (var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Hosts" }))) {
                return session.GetRepository<Host>().GetAll()
                    .Expand(h => h.Agent)
                    .Expand(h => h.HostReservations.First().HostReservationStats)
                    .Expand(h => h.CostProfile)
                    .Expand(h => h.ManagementEndpoint.InterfaceTypeInfo)
                // filter out management machines and clustered hosts
                    .Filter(h => h.MachineType != (Byte)VrmMachineType.Management && h.ClusterHost == null)
                    .Project(h => new HostView(h));
            }
        }

        /// <summary>
        /// Gets the specifed host to add/update.
        /// If the id is null, return an empty host.
        /// </summary>
        public virtual HostView GetHost(Guid? hostId) {
            Host host = null;

            // A null id gives a new host with a fresh id for the add form. A non-null id that
            // matches nothing returns null, not an empty view.
            if (hostId == null) {
                host = new Host { HostID = Guid.NewGuid() };
            }
            else {
                using (var session = SessionFactory.CreateSession()) {
                    host = session.GetRepository<Host>().GetById(hostId);
                }
            }

            if (host == null) {
                return null;
            }

            return new HostView(host);
        }
        /// <summary>
        /// Updates the Host in the data source
        /// </summary>
        public virtual void UpdateHost(HostView hostView) {
            // A null view or a view without a host is ignored rather than raising a validation
            // error.
            if (hostView != null && hostView.Host != null) {
                // remove host properties that that don't have a value
                hostView.Host.HostProperties.Where(hp => string.IsNullOrWhiteSpace(hp.PropertyValue)).ToList().ForEach(p => hostView.Host.HostProperties.Remove(p));
                using (var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Hosts" }))) {
                    session.GetRepository<Host>().Update(hostView.Host);
                    session.Save();
                }
            }
        }
        /// <summary>
        /// Deletes the Host in the data source
        /// </summary>
        public void DeleteHost(Guid hostId) {
            // If the id is unknown, GetHost returns null and ValidateDeleteHost reports
            // CannotFindHost before host.Host is dereferenced.
            var host = this.GetHost(hostId);
            this.ValidateDeleteHost(host);
            using (var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Hosts" }))) {
                session.GetRepository<Host>().Delete(host.Host);
                session.Save();
            }
        }
        /// <summary>
        /// Returns the agent that gets the data from the host.
        /// </summary>
        public virtual Agent GetHostAgent(Guid hostId) {
            using (var session = SessionFactory.CreateSession()) {
                var host = session.GetRepository<Host>().GetAll()
                    .Expand(h => h.Agent)
                    .Filter(h => h.HostID == hostId)
                    .FirstOrDefault();
                if (host == null) {
                    return null;
                }
                return host.Agent;
            }
        }

        /// <summary>
        /// Connects the host to an agent and starts the data collection for it
        /// </summary>
        public virtual void ConfigureHostAgent(Host host) {
            // This rejects a missing host, a missing agent, or a host name already used by another
            // host, before any state is changed.
            ValidateConfigureHostAgent(host);
            // This allows the host to be found by the data collection
            host.HostStateID = (Byte)HostState.SetupComplete;
            // The DNS name is copied from the host name, so the host's DNS name always equals its
            // host name.
            host.HostDNSName = host.HostName;
            // Since we have a host already, just add the host to the database
            using (var session = SessionFactory.CreateSession()) {
                // This is an Add, not an Update. The host arrives already built and is not yet
                // stored, so an existing record with the same id is not expected here.
                session.GetRepository<Host>().Add(host);
                session.Save();
            }
        }

        /// <summary>
        /// Returns those that control when data is collected and whether or not the data should be collected at all.
        /// </summary>
        public virtual IEnumerable<DataCollectionStatusView> GetHostDataCollectionStatuses(Guid hostId) {
            using (var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Hosts" }))) {
                return session.GetRepository<DataCollectionStatus>().GetAll()
                    .Filter(dcs => dcs.EntityID == hostId)
                    .Project(dc => new DataCollectionStatusView(dc)).ToList();
            }
        }

        /// <summary>
        /// Saves a host and the data collection statuses for it.
        /// </summary>
        public virtual void UpdateHostDataCollectionStatuses(HostView hostView, IEnumerable<DataCollectionStatusView> statuses) {
            ValidateHostExistence(hostView);
            using (var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Hosts" }))) {
                session.GetRepository<Host>().Update(hostView.Host);
                // Statuses are optional. Null entries, and views without an underlying status, are
                // skipped, and the host update is still saved in the same Save call.
                if (statuses != null) {
                    foreach (var dataCollectionStatus in statuses.Where(s => s.DataCollectionStatus != null)) {
                        session.GetRepository<DataCollectionStatus>().Update(dataCollectionStatus.DataCollectionStatus);
                    }
                }
                session.Save();
            }
        }

        /// <summary>
        /// Starts a data collection for a host. If the last collected time is null, the data collector
        /// rebuilds the the related inventory.
        /// </summary>
        public virtual void RunDataCollection(DataCollectionStatusView status) {
            if (status != null && status.DataCollectionStatus != null) {
                var dataCollectionStatus = status.DataCollectionStatus;
                // Clearing LastCollectedTime is what triggers the run. The collector treats a null
                // time as a request to rebuild the related inventory.
                dataCollectionStatus.LastCollectedTime = null;
                using (var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Hosts" }))) {
                    session.GetRepository<DataCollectionStatus>().Update(dataCollectionStatus);
                    session.Save();
                }
            }
        }

        /// <summary>
        /// Returns the agent that can collect the hosts data
        /// </summary>
        public virtual IEnumerable<Agent> GetAvailableAgents(){
            using (var session = SessionFactory.CreateSession()) {
                return
                    session.GetRepository<Agent>().GetAll()
                        .Filter(a => a.AgentName != "VC Agent")
                        .Sort(a => a.AgentName).ToList();
            }
        }

        /// <summary>
        /// Returns the locations that the host can reside in based on the cost profiles and the location data
        /// </summary>
        public virtual IEnumerable<string> GetAvailableLocationsForHost(string xmlFullPath, HostView hostView){
            
            var locations = new List<String>();
            
            // VMM machines, or machines not managed by OpsMgr, will not have a cost profile
            if (!hostView.HasCostProfile){
                return locations;
            }
            
            if (!File.Exists(xmlFullPath)){
                return locations;
            }

            // DTDs are ignored and no resolver is set, so reading the file does not fetch external
            // entities.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (StreamReader reader = new StreamReader(xmlFullPath))
            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                var document = XDocument.Load(xmlReader);

                var dataNames = document.Descendants("Data");

                // Every Data element is expected to carry a Name attribute. An element without one
                // throws a NullReferenceException.
                locations = dataNames
                    .Select(data => data.Attribute("Name").Value).ToList();
            }

            // Names are sorted ordinally by the default string comparer, and duplicates are kept.
            return locations.OrderBy(l => l).ToList();
        }

        /// <summary>
        /// Returns the storage reservation policies
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public virtual IEnumerable<HostStorageReservationPolicy> GetAvailableHostStorageReservationPolicies(){
            using (var session = SessionFactory.CreateSession()) {
                return
                    session.GetRepository<HostStorageReservationPolicy>().GetAll()
                        .Filter(p => p.HostStorageReservationPolicyID != HostStorageReservationPolicy.PolicyDisabled)
                        .Sort(p => p.Name).ToList();
            }
        }

        /// <summary>
        /// Returns the storage cost profiles
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public virtual IEnumerable<StorageCostProfile> GetAvailableStorageCostProfiles(){
            using (var session = SessionFactory.CreateSession()) {
                return
                    session.GetRepository<StorageCostProfile>().GetAll()
                        .Sort(c => c.Name).ToList();
            }
        }

        /// <summary>
        /// Verifies that the host exists to be operated on.
        /// </summary>
        private static void ValidateHostExistence(HostView hostView)
        {
            // A view that wraps no host counts as missing, the same as a null view.
            if (hostView == null || hostView.Host == null)
            {
                throw new ServiceValidationException
                {
                    ValidationErrors = new[] { ValidationMessages.CannotFindHost }
                };
            }
        }

        /// <summary>
        /// Verifies that the host is valid to give to an agent and start a data collection for.
        /// </summary>
        private void ValidateConfigureHostAgent(Host host){
            if (host == null) {
                throw new ServiceValidationException {
                    ValidationErrors = new[] { ValidationMessages.CannotFindHost }
                };
            }

            if (host.Agent == null) {
                throw new ServiceValidationException {
                    ValidationErrors = new[] { ValidationMessages.CannotFindAgent }
                };
            }

            // Check to make sure that the host/vm name is not already used
            using (var session = SessionFactory.CreateSession()) {
                var otherHost =
                    session.GetRepository<Host>().GetAll().Filter(h => h.HostName == host.HostName && h.HostID != host.HostID);
                otherHost.RefreshCount();
                // Any other host with the same name blocks the configuration, whether it is a
                // physical host or a virtual machine.
                if (otherHost.TotalCount > 0) {
                    throw new ServiceValidationException {
                        ValidationErrors = new[] { ValidationMessages.NameAlreadyInUse }
                    };
                }
            }
        }

        /// <summary>
        /// Cannot delete host if there are reservations that point to it.
        /// </summary>
        private void ValidateDeleteHost(HostView hostView){
            ValidateHostExistence(hostView);
            using (var session = SessionFactory.CreateSession()) {
                var reservations = session.GetRepository<BaseReservation>().GetAll().Expand<HostReservation>(hr => hr.Host)
                    .Filter<HostReservation>(hr => hr.Host.HostID == hostView.Host.HostID);
                reservations.RefreshCount();
                int reservationCount = reservations.TotalCount;
                if (reservationCount > 0){
                    throw new ServiceValidationException{
                        ValidationErrors = new[] { string.Format(CultureInfo.CurrentCulture, ValidationMessages.ErrorDeletingHost, hostView.Host.HostName, reservationCount) }
                    };
                }
            }
        }
    }
}

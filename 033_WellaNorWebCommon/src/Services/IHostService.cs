using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// IHostService provides all functionality for Hosts.
    /// </summary>
    public interface IHostService
    {
        /// <summary>
        /// Gets all hosts.
        /// </summary>
        /// <returns>List of all hosts.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IServerBackedCollection<HostView> GetAllHosts();
        /// <summary>
        /// Gets a host by id.
        /// </summary>
        /// <param name="hostId">Host id.</param>
        /// <returns>Single host.</returns>
        HostView GetHost(Guid? hostId);
        /// <summary>
        /// Updates a host.
        /// </summary>
        /// <param name="hostView">Host.</param>
        void UpdateHost(HostView hostView);
        /// <summary>
        /// Deletes a host by id.
        /// </summary>
        /// <param name="hostId">Host id.</param>
        void DeleteHost(Guid hostId);

        /// <summary>
        /// Returns the agent linked to the host.
        /// </summary>
        Agent GetHostAgent(Guid hostId);
        /// <summary>
        /// Takes a Host entity, not a HostView like the other members of this interface.
        /// </summary>
        void ConfigureHostAgent(Host host);
        /// <summary>
        /// Returns one status for each data collection kind on the host.
        /// </summary>
        IEnumerable<DataCollectionStatusView> GetHostDataCollectionStatuses(Guid hostId);
        /// <summary>
        /// Saves the edited statuses against the given host.
        /// </summary>
        void UpdateHostDataCollectionStatuses(HostView hostView, IEnumerable<DataCollectionStatusView> statuses);
        /// <summary>
        /// Starts collection only for the single status passed in.
        /// </summary>
        void RunDataCollection(DataCollectionStatusView status);

        /// <summary>
        /// Lists agents that can be assigned to a host.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IEnumerable<Agent> GetAvailableAgents();
        /// <summary>
        /// Locations are read from the XML file at the given full path, so that path must point to
        /// a file the service can read.
        /// </summary>
        IEnumerable<string> GetAvailableLocationsForHost(string xmlFullPath, HostView hostView);

        /// <summary>
        /// Lists storage cost profiles that can be chosen for a host.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IEnumerable<StorageCostProfile> GetAvailableStorageCostProfiles();
    }
}

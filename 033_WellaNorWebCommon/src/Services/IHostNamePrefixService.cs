using System;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// IHostNamePrefixService provides all functionality for Host Name Prefixes.
    /// </summary>
    public interface IHostNamePrefixService
    {
        /// <summary>
        /// Gets all host name prefixes.
        /// </summary>
        /// <returns>List of host name prefixes.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IServerBackedCollection<HostNamePrefix> GetAllHostNamePrefixes();
        /// <summary>
        /// Gets a host name prefix by id.
        /// </summary>
        /// <param name="prefixId">Host name prefix id.</param>
        /// <returns>Host name prefix if the id is not null; otherwise; null</returns>
        HostNamePrefix GetHostNamePrefix(Guid? prefixId);
        /// <summary>
        /// Creates a host name prefix.
        /// </summary>
        /// <param name="prefix">Host name prefix.</param>
        void CreateHostNamePrefix(HostNamePrefix prefix);
        /// <summary>
        /// Updates a host name prefix.
        /// </summary>
        /// <param name="prefix">Host name prefix.</param>
        void UpdateHostNamePrefix(HostNamePrefix prefix);
        /// <summary>
        /// Deletes a host name by id.
        /// </summary>
        /// <param name="prefixId">Host name prefix id.</param>
        void DeleteHostNamePrefix(Guid prefixId);
    }
}

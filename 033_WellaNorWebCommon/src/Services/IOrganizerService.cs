using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// IOrganizerService provides functionality for Organzier related pages.
    /// </summary>
    public interface IOrganizerService
    {
        /// <summary>
        /// Gets all hosts that the current user belongs to.
        /// </summary>
        /// <returns>List of hosts</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IServerBackedCollection<Host> GetAvailableHostsForOrganizer();

        /// <summary>
        /// Only the hosts whose ids are given are returned; an empty list of ids gives an empty
        /// result.
        /// </summary>
        IServerBackedCollection<Host> GetSelectedHostsForOrganizer(IEnumerable<Guid> hostIds);
    }
}

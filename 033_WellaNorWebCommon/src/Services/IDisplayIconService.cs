using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Reads display icons.
    /// </summary>
    public interface IDisplayIconService
    {
        /// <summary>
        /// Gets all display icons.
        /// </summary>
        /// <returns>List of all display icons.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IServerBackedCollection<DisplayIcon> GetAllDisplayIcons();
        /// <summary>
        /// Gets a display icon by id.
        /// </summary>
        /// <param name="displayIconId">Display icon id.</param>
        /// <returns>Single display icon.</returns>
        DisplayIcon GetDisplayIconById(Guid displayIconId);
    }
}

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// ICostProfileService provides functionality for displaying cost profiles.
    /// </summary>
    public interface ICostProfileService
    {
        /// <summary>
        /// Gets all cost profiles.
        /// </summary>
        /// <returns>List of all cost profiles.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IEnumerable<CostProfile> GetAllCostProfiles();
    }
}

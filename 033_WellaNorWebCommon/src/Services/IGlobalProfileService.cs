using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// IGlobalProfileService provides all functionality for Global Profiles.
    /// </summary>
    public interface IGlobalProfileService
    {
        /// <summary>
        /// Gets all global profiles.
        /// </summary>
        /// <returns>List of global profiles.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IServerBackedCollection<GlobalProfile> GetAllGlobalProfiles();
        /// <summary>
        /// Gets a global profile by id.
        /// </summary>
        /// <param name="profileId">Global profile id.</param>
        /// <returns>Global profile if the id is not null; otherwise; null</returns>
        GlobalProfile GetGlobalProfile(Guid? profileId);
        /// <summary>
        /// Creates a global profile.
        /// </summary>
        /// <param name="globalProfile">Global profile.</param>
        void CreateGlobalProfile(GlobalProfile globalProfile);
        /// <summary>
        /// Updates a global profile.
        /// </summary>
        /// <param name="globalProfile">Global profile.</param>
        void UpdateGlobalProfile(GlobalProfile globalProfile);
        /// <summary>
        /// Deletes a global profile by id.
        /// </summary>
        /// <param name="profileId">Global profile id.</param>
        void DeleteGlobalProfile(Guid profileId);
        /// <summary>
        /// Gets all availble property sets.
        /// </summary>
        /// <returns>List of property sets.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IEnumerable<PropertySetXml> GetAvailablePropertySets();
        /// <summary>
        /// Load properties from a property set into a global profile.
        /// </summary>
        /// <param name="profile">Global profile.</param>
        /// <param name="propertySet">Property set.</param>
        void LoadPropertiesFromPropertySet(GlobalProfile profile, PropertySetXml propertySet);
    }
}

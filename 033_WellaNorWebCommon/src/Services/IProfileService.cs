/*
 * Reads a profile for a user and application, and sets one typed key-value entry for the same
 * user, application and anonymity.
 */
using System;
using WellaNor.ProfileModel;

namespace WellaNor.Web.Common.Services
{
    public interface IProfileService
    {
        Profile GetProfile(string userName, string applicationName, bool isAnonymous, bool includeDefaults);

        void SetProfileData(string userName, string applicationName, bool isAnonymous, string key, object value, Type propertyType);
    }
}

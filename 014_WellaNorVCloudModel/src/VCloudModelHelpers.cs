namespace WellaNor.VCloudModel
{
    using System;
    using System.Globalization;
    using WellaNor.ManagementModel;

    /// <summary>
    /// Class containing helper methods for the VCloud Service Provider
    /// </summary>
    public static class VCloudModelHelpers
    {
        public static string GetPublicHostName(string endpointName)
        {
            // Example: endpoint "Lab" gives "Public VCD Host - Lab".
            return string.Format(CultureInfo.InvariantCulture, VCloudModelConstants.PublicHostName, endpointName);
        }

        /// <summary>
        /// Get the name of the organization associated with the endpoint.
        /// </summary>
        /// <param name="endpoint">Provider Management Endpoint</param>
        /// <returns>Organization name</returns>
        public static string GetEndpointOrganization(ManagementEndpoint endpoint)
        {
            var organization = PropertyHelper.GetProperty(endpoint.ManagementEndpointProperties, VCloudModelConstants.VCloudOrgNameHiddenProperty);
            // An empty property is treated like a missing one, so the endpoint falls back to
            // System.
            if (string.IsNullOrEmpty(organization))
            {
                // use the string VCloudSystemOrganizationName for System Organization if the organization property is not set
                organization = VCloudModelConstants.VCloudSystemOrganizationName;
            }

            return organization;
        }

        public static bool IsEndpointUserSysAdmin(string orgName)
        {
            // Case is ignored, so "system" also matches; a null name never does.
            return string.Equals(orgName, VCloudModelConstants.VCloudSystemOrganizationName, StringComparison.OrdinalIgnoreCase);
        }
    }
}

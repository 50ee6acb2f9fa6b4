/*
 * Checks how GetEndpointOrganization chooses an organization from an endpoint's properties, and
 * how IsEndpointUserSysAdmin treats organization names.
 */
using WellaNor.ManagementModel;
using WellaNor.VCloudModel;
using Xunit;

namespace WellaNor.VCloudModel.Tests
{
    public class VCloudModelHelpersTests
    {
        /// <summary>
        /// Takes names and values in alternation, so the argument count must be even.
        /// </summary>
        private static ManagementEndpoint Endpoint(params string[] namesAndValues)
        {
            var endpoint = new ManagementEndpoint();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                endpoint.ManagementEndpointProperties.Add(new ManagementEndpointProperty { Name = namesAndValues[i], Value = namesAndValues[i + 1] });
            }
            return endpoint;
        }

        [Fact]
        public void EndpointOrganizationComesFromTheHiddenPropertyElseSystem()
        {
            // The expected "Sales" comes from the literal-named entry, ahead of the later
            // constant-named one. An empty value or no matching property falls back to "System".
            Assert.Equal("Sales", VCloudModelHelpers.GetEndpointOrganization(Endpoint("other", "x", "__VCloud.Director.Organization.Name", "Sales", VCloudModelConstants.VCloudOrgNameHiddenProperty, "Later")));
            Assert.Equal("System", VCloudModelHelpers.GetEndpointOrganization(Endpoint(VCloudModelConstants.VCloudOrgNameHiddenProperty, "")));
            Assert.Equal("System", VCloudModelHelpers.GetEndpointOrganization(Endpoint("other", "x")));
            // Lowercase "system" counts as the system organization, so this check ignores case.
            Assert.True(VCloudModelHelpers.IsEndpointUserSysAdmin("system"));
            Assert.False(VCloudModelHelpers.IsEndpointUserSysAdmin("Sales"));
        }
    }
}

using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Reads management endpoints, with their credential and properties, from the repository's
    /// management model. The stored password is unscrambled.
    /// </summary>
    public class RepositoryServiceProvider : IRepositoryService
    {
        public WellaNor.ManagementModel.ManagementEndpoint GetManagementEndpoint(string name)
        {
            var context = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            var endpoint = context.ManagementEndpoints
                .Expand(e => e.Credential)
                .Expand(e => e.ManagementEndpointProperties)
                .Where(e => e.ManagementEndpointName == name)
                .FirstOrDefault();
            if (endpoint != null && endpoint.Credential != null)
            {
                endpoint.Credential.Password = ScramblerHelpersClient.Unscramble(endpoint.Credential.Password);
            }
            return endpoint;
        }
    }
}

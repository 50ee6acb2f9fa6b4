/*
 * Extends the generic repository with a delete that takes a credentials flag.
 */
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Repositories
{
    public interface IManagementEndpointRepository : IRepository<ManagementEndpoint>
    {
        void Delete(ManagementEndpoint endpoint, bool deleteCredentials);
    }
}

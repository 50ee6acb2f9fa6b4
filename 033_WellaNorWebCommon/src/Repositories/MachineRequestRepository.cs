/*
 * Submits virtual machine requests through the shim operation helpers instead of adding entities
 * to the data context. Add builds an identity token from the requesting user's name. It then
 * passes the template id, group id, assignee, comments, machine count and converted request
 * properties to OperationHelpers.SubmitVirtualMachineRequests.
 */
namespace WellaNor.Web.Common.Repositories
{
    using System.Collections.Generic;
    using System.Linq;

    using WellaNor.ManagementModel;
    using WellaNor.ManagementModel.Shim;
    using WellaNor.Web.Common.Models;

    public class MachineRequestRepository : BaseRepository<MachineRequest, ManagementModelEntities>, IRepository<MachineRequest>
    {
        public MachineRequestRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override void Add(MachineRequest item)
        {
            // We don't add the object like in the others repos, the requests are submitted through the shim APIs.
            if (item != null)
            {
                // Only the User of this token is used below, and the ImpersonatingUser set here
                // goes no further.
                var identity = new ManagementModel.Common.Shim.IdentityToken
                    {
                        User = item.RequestUser.UserName, ImpersonatingUser = string.Empty
                    };

                // A missing NumberOfMachines becomes 0 through GetValueOrDefault before the cast
                // to int.
                OperationHelpers.SubmitVirtualMachineRequests(
                    Context,
                    item.VirtualMachineTemplate.VirtualMachineTemplateID,
                    item.ProvisioningGroup.GroupID,
                    identity.User,
                    item.AssignToUser,
                    item.RequestComments,
                    (int)item.NumberOfMachines.GetValueOrDefault(),
                    ToShimNameValues(item.RequestProperties));
            }
        }

        private static IEnumerable<ManagementModel.Common.Shim.NameValue> ToShimNameValues(IEnumerable<RequestProperty> requestProperties)
        {
            // Select is deferred, so the properties are read when the helper enumerates the
            // sequence, not here.
            return requestProperties.Select(rp => new ManagementModel.Common.Shim.NameValue
            {
                Name = rp.PropertyName,
                Value = rp.PropertyValue,
                IsEncrypted = rp.IsEncrypted,
                IsHidden = rp.IsHidden,
                IsRuntime = rp.IsRuntime
            });
        }
    }
}

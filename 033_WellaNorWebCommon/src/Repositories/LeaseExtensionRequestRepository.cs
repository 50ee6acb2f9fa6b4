/*
 * Registers a new lease extension request with the data context and links it to its requesting
 * user, virtual machine, template and provisioning group. Each related object is attached to its
 * entity set when the context is not yet tracking it. It is then bound to the request through the
 * named navigation property. A null item does nothing.
 */
namespace WellaNor.Web.Common.Repositories
{
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Models;

    public class LeaseExtensionRequestRepository : BaseRepository<LeaseExtensionRequest, ManagementModelEntities>, IRepository<LeaseExtensionRequest>
    {
        public LeaseExtensionRequestRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override void Add(LeaseExtensionRequest item)
        {
            if (item != null)
            {
                // The request is added first so every SetLink below has a tracked source entity.
                this.Context.AddToRequests(item);

                var requestUser = item.RequestUser;
                Context.AttachIfNeeded("Users", requestUser);
                Context.SetLink(item, "RequestUser", requestUser);
                
                var virtualMachine = item.VirtualMachine;
                Context.AttachIfNeeded("VirtualMachines", virtualMachine);
                Context.SetLink(item, "VirtualMachine", virtualMachine);

                var virtualMachineTemplate = item.VirtualMachineTemplate;
                Context.AttachIfNeeded("VirtualMachineTemplates", virtualMachineTemplate);
                Context.SetLink(item, "VirtualMachineTemplate", virtualMachineTemplate);

                var provisioningGroup = item.ProvisioningGroup;
                Context.AttachIfNeeded("ProvisioningGroups", provisioningGroup);
                Context.SetLink(item, "ProvisioningGroup", provisioningGroup);
            }
        }
    }
}

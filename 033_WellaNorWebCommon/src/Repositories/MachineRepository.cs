/*
 * Repository for VirtualMachine entities in the management model context. Listing expands each
 * machine's extension record and owner, and GetById adds a wide set of further expansions for a
 * single machine. Update marks the machine modified. Depending on the current web user's roles, it
 * then relinks the owner, physical machine and cost profile, and adds, deletes or updates the
 * machine's properties. Update reads HttpContext.Current, so it needs a live request and a machine
 * whose VirtualMachineExt is loaded.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Web;

using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Repositories
{
    public class MachineRepository : BaseRepository<VirtualMachine, ManagementModelEntities>, IRepository<VirtualMachine>
    {
        public MachineRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override IServerBackedCollection<VirtualMachine> GetAll()
        {
            // The VirtualMachineExt expansion matters to Update, which reads GroupName from it.
            return ServerBackedCollectionFactory
                .Create(Context.VirtualMachines)
                .Expand(vm => vm.VirtualMachineExt)
                .Expand(vm => vm.Owner);
        }
        
        public override VirtualMachine GetById(object id)
        {
            // Only a boxed Guid is accepted and anything else returns null; the extra expansions
            // bring in template, physical machine, host reservation, requests, state operations,
            // host endpoint and parent records with the machine.
            var guidId = id as Guid?;
            if (guidId.HasValue)
            {
                return GetAll()
                       .Expand(vm => vm.VirtualMachineProperties)
                       .Expand(vm => vm.VirtualMachineTemplate.MachineOperations)
                       .Expand(vm => vm.VirtualMachineTemplate.VirtualMachineTemplateProperties)
                       .Expand(vm => vm.PhysicalMachine.PhysicalMachineProperties)
                       .Expand(vm => vm.PhysicalMachine.CostProfile)
                       .Expand(vm => vm.HostReservation.ProvisioningGroup)
                       .Expand(vm => vm.Requests)
                       .Expand(vm => vm.StateOperations)
                       .Expand(vm => vm.Host.ManagementEndpoint.Credential)
                       .Expand(vm => vm.Host.ClusterHost)
                       .Expand(vm => vm.Host.ManagementEndpoint.ManagementEndpointProperties)
                       .Expand(vm => vm.ParentVirtualMachine)
                       .Filter(vm => vm.VirtualMachineID == guidId.Value && true).FirstOrDefault();
            }
            else
            {
                return null;
            }
        }

        public override void Update(VirtualMachine item)
        {
            // A null item is ignored and nothing is marked.
            if (item != null)
            {
                var user = HttpContext.Current.User;

                // Roles are checked by name, and the two group-scoped ones are built from the
                // machine's group name, so VirtualMachineExt must not be null here.
                var canOperateOnAnyGroupVm = user.IsInRole(item.VirtualMachineExt.GroupName.ToGroupScopedTaskName("Manage Any Group Virtual Machine"));
                var canManageHosts = user.IsInRole("Manage Hosts");
                // Property edits need the any-group role or Manage Hosts; relinking owner and
                // hardware also accepts the on-behalf-of-user role.
                var canUpdateProperties = canOperateOnAnyGroupVm || canManageHosts;

                var canBehalfOfUser = user.IsInRole(item.VirtualMachineExt.GroupName.ToGroupScopedTaskName("Operate On Behalf Of User"));
                var canModifyBehalfOfAnotherUser = canOperateOnAnyGroupVm || canManageHosts || canBehalfOfUser;
                
                // The machine itself is marked modified whatever the roles are; only the links and
                // properties below are gated.
                Context.UpdateObject(item);

                if (canModifyBehalfOfAnotherUser)
                {
                    var user2 = item.Owner;
                    if (user2 != null)
                    {
                        // The owner is attached first so the context tracks it before the link is
                        // set, and SetLink runs even when the owner is null.
                        Context.AttachIfNeeded("Users", user2);
                    }

                    Context.SetLink(item, vm => vm.Owner, user2);

                    var physicalMachine = item.PhysicalMachine;
                    if (physicalMachine != null)
                    {
                        // The physical machine is attached and marked modified, and then its cost
                        // profile link is set the same way, possibly to null.
                        Context.AttachIfNeeded("PhysicalMachines", physicalMachine);
                        Context.UpdateObject(physicalMachine);

                        var costProfile = physicalMachine.CostProfile;
                        if (costProfile != null)
                        {
                            Context.AttachIfNeeded("CostProfiles", costProfile);
                        }

                        Context.SetLink(physicalMachine, pm => pm.CostProfile, costProfile);
                    }

                    Context.SetLink(item, vm => vm.PhysicalMachine, physicalMachine);
                }

                if (canUpdateProperties)
                {
                    // Each property is sorted by key and back-link: Ids 0, 5 with no
                    // VirtualMachine, and 7 give an add, a delete and an update, in that order;
                    // the loop walks a list copy of the collection.
                    var props = item.VirtualMachineProperties.ToList();

                    props.ForEach(prop =>
                    {
                        if (prop.Id == 0)
                        {
                            // Work around Astoria bug that does not insert entities on SaveChanges.
                            Context.AddToVirtualMachineProperties(prop);
                            Context.SetLink(prop, vmp => vmp.VirtualMachine, item);
                        }
                        else if (prop.VirtualMachine == null)
                        {
                            //Do not orphan properties.
                            Context.DeleteObject(prop);
                        }
                        else
                        {
                            Context.UpdateObject(prop);
                        }
                    });
                }
            }
        }
    }
}

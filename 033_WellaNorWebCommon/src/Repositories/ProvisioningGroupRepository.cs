/*
 * Repository for ProvisioningGroup entities in the management model context. GetById expands a
 * group's host name prefix, properties, host reservations and templates. Add and Update both
 * register the group with the context and then call UpdateGroupLinks, differing only in the isNew
 * flag.
 */
using System.Linq;

using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    public class ProvisioningGroupRepository : BaseRepository<ProvisioningGroup, ManagementModelEntities>, IRepository<ProvisioningGroup>
    {
        public ProvisioningGroupRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override ProvisioningGroup GetById(object id)
        {
            // Any id that is not a boxed Guid returns null without querying.
            var guidId = id as System.Guid?;

            if (guidId.HasValue)
            {
                return GetAll()
                    .Expand(pg => pg.HostNamePrefix)
                    .Expand(pg => pg.ProvisioningGroupProperties)
                    .Expand(pg => pg.HostReservations)
                    .Expand(pg => pg.VirtualMachineTemplates)
                    .Filter(group => group.GroupID == guidId.Value).FirstOrDefault();
            }
            else
            {
                return null;
            }
        }

        public override void Add(ProvisioningGroup item)
        {
            Context.AddToProvisioningGroups(item);
            UpdateGroupLinks(item, true);
        }

        public override void Update(ProvisioningGroup item)
        {
            // The group is attached if the context does not already track it, then marked modified
            // before its links are written.
            Context.AttachIfNeeded("ProvisioningGroups", item);
            Context.UpdateObject(item);
            UpdateGroupLinks(item, false);
        }

        private void UpdateGroupLinks(ProvisioningGroup group, bool isNew)
        {
            UpdateLink(group, g => g.HostNamePrefix, group.HostNamePrefix, "HostNamePrefixes", isNew);
            // The child-list call gets the key selector, an action that sets a property's Id to 0,
            // the back-link to the group and the entity set name.
            UpdateChildList(group, g => g.ProvisioningGroupProperties, group.ProvisioningGroupProperties, p => p.Id, (p) => { p.Id = 0; }, p => p.ProvisioningGroup, "ProvisioningGroupProperties", isNew);
        }
    }
}

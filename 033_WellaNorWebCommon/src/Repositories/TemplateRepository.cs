using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Utilities;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// Repository used to retrieve, add, update and delete templates (VirtualMachineTemplate).
    /// </summary>
    public class TemplateRepository : BaseRepository<VirtualMachineTemplate, ManagementModelEntities>,
        IRepository<VirtualMachineTemplate>
    {
        /// <summary>
        /// Initializes a new instance of the TemplateRepository class.
        /// </summary>
        /// <param name="session">Business Session for the currently logged in user</param>
        public TemplateRepository(IBusinessSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Retrieves all templates the user has access to.
        /// </summary>
        /// <returns>Collection of templates</returns>
        public override IServerBackedCollection<VirtualMachineTemplate> GetAll()
        {
            var query = Context.VirtualMachineTemplates;

            // Each Expand fetches that navigation property in the same request. The
            // GlobalProfiles.First() form is a path expression that also expands the properties of
            // every linked profile; it is not a call made against the data.
            return ServerBackedCollectionFactory.Create(query)
                .Expand(vmt => vmt.VirtualMachineTemplateProperties)
                .Expand(vmt => vmt.AppServiceTemplate)
                .Expand(vmt => vmt.GlobalProfiles.First().GlobalProfileProperties)
                .Expand(vmt => vmt.ProvisioningGroups)
                .Expand(vmt => vmt.HostReservationPolicy);
        }

        /// <summary>
        /// Gets a specific template from the system
        /// </summary>
        /// <param name="id">The unique identifier of the template</param>
        /// <returns>The resulting template or null if not found</returns>
        public override VirtualMachineTemplate GetById(object id)
        {
            // Only a boxed Guid is matched here; any other id type, including a string form of a
            // Guid, returns null without querying.
            var guidId = id as System.Guid?;
            if (guidId != null)
            {
                var filterVm = GetAll();
                // This starts from GetAll's expansions and adds the ones needed to edit a single
                // template.
                return filterVm
                    .Expand(vmt => vmt.WorkflowInfo)
                    .Expand(vmt => vmt.AppServiceTemplate)
                    .Expand(vmt => vmt.ApprovalPolicy)
                    .Expand(vmt => vmt.MachineOperations)
                    .Filter(template => template.VirtualMachineTemplateID == guidId)
                    .FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Adds the specified template to the system.
        /// </summary>
        /// <param name="item">Template to add</param>
        public override void Add(VirtualMachineTemplate item)
        {
            // The template is added to the context before its links, because AddLink and SetLink
            // need the template to be tracked.
            Context.AddToVirtualMachineTemplates(item);
            UpdateTemplateLinks(item, true);
        }

        /// <summary>
        /// Updates the specified template in the system.
        /// </summary>
        /// <param name="item">Template to update</param>
        public override void Update(VirtualMachineTemplate item)
        {
            // An edited template may arrive detached from the UI; it is attached before
            // UpdateObject so the context can track it.
            Context.AttachIfNeeded("VirtualMachineTemplates", item);
            Context.UpdateObject(item);
            UpdateTemplateLinks(item, false);
        }

        /// <summary>
        /// Deletes the specified template from the system.
        /// </summary>
        /// <param name="item">Template to delete</param>
        public override void Delete(VirtualMachineTemplate item)
        {
            Context.AttachIfNeeded("VirtualMachineTemplates", item);
            // Links are removed while the template is still tracked and before DeleteObject marks
            // it deleted. Only provisioning groups and global profiles are unlinked here.
            DeleteTemplateLinks(item);
            Context.DeleteObject(item);
        }

        /// <summary>
        /// Update linked objects in a template
        /// </summary>
        /// <param name="machineTemplate">Template to update the links in</param>
        /// <param name="isNew">True if the machine is a new template</param>
        private void UpdateTemplateLinks(VirtualMachineTemplate machineTemplate, bool isNew)
        {
            // The single links and the collection links are synced after the template itself is
            // registered, so the context already knows the template as the source of each link.
            UpdateLink(machineTemplate, t => t.WorkflowInfo, machineTemplate.WorkflowInfo, "WorkflowInfoes", isNew);
            UpdateProvisioningGroups(machineTemplate, isNew);
            UpdateGlobalProfiles(machineTemplate, isNew);
            UpdateMachineOperations(machineTemplate, isNew);
            UpdateLink(machineTemplate, t => t.HostReservationPolicy, machineTemplate.HostReservationPolicy, "HostReservationPolicies", isNew);
            UpdateLink(machineTemplate, t => t.ApprovalPolicy, machineTemplate.ApprovalPolicy, "ApprovalPolicies", isNew);
            UpdateTemplateProperties(machineTemplate, isNew);

        }

        /// <summary>
        /// Update provisioning groups links for a template
        /// </summary>
        /// <param name="machineTemplate">Template to update links on</param>
        /// <param name="isNew">True if the template is new</param>
        private void UpdateProvisioningGroups(VirtualMachineTemplate machineTemplate, bool isNew)
        {
            // The goal here is to take the ones coming from the UI and get them into sync with the DB
            // Step 1 - Just remove any groups that are in the old list but not in the new
            List<ProvisioningGroup> updatedGroups = machineTemplate.ProvisioningGroups.ToList();
            // For a new template the existing list is empty, so step 1 removes nothing and step 2
            // links every group. For an update the current links are loaded from the server, so
            // only the differences are sent; for example stored {A, B} and edited {B, C} removes A
            // and adds C. Groups are matched by GroupID, not by reference, because the UI's
            // objects are not the tracked ones.
            List<ProvisioningGroup> existingGroups = isNew ? new List<ProvisioningGroup>() : Context.LoadProperty(machineTemplate, t => t.ProvisioningGroups).Cast<ProvisioningGroup>().ToList();
            foreach (ProvisioningGroup group in existingGroups)
            {
                if (!updatedGroups.Exists(pg => pg.GroupID == group.GroupID))
                    Context.DeleteLink(machineTemplate, t => t.ProvisioningGroups, group);
            }
            // Step 2 - Add any groups in the new list that are not in the old (and all new lists)
            foreach (ProvisioningGroup group in updatedGroups)
            {
                if (!existingGroups.Exists(pg => pg.GroupID == group.GroupID))
                {
                    // The group must be tracked by the context before AddLink can relate it to the
                    // template.
                    Context.AttachIfNeeded("ProvisioningGroups", group);
                    Context.AddLink(machineTemplate, t => t.ProvisioningGroups, group);
                }
            }

        }

        /// <summary>
        /// Update Global profiles links for a template
        /// </summary>
        /// <param name="machineTemplate">Template to update links on</param>
        /// <param name="isNew">True if the template is new</param>
        private void UpdateGlobalProfiles(VirtualMachineTemplate machineTemplate, bool isNew)
        {
            // The goal here is to take the ones coming from the UI and get them into sync with the DB
            // Step 1 - Just remove any profiles that are in the old list but not in the new
            var updatedProfiles = machineTemplate.GlobalProfiles.ToList();
            // Same sync as for provisioning groups: an empty existing list for new templates,
            // otherwise the stored links, compared by GlobalProfileID.
            var existingProfiles = isNew ? new List<GlobalProfile>() : Context.LoadProperty(machineTemplate, t => t.GlobalProfiles).Cast<GlobalProfile>().ToList();
            foreach (var profile in existingProfiles)
            {
                if (!updatedProfiles.Exists(gp => gp.GlobalProfileID == profile.GlobalProfileID))
                    Context.DeleteLink(machineTemplate, t => t.GlobalProfiles, profile);
            }
            // Step 2 - Add any profiles in the new list that are not in the old (and all new lists)
            foreach (var profile in updatedProfiles)
            {
                if (!existingProfiles.Exists(pg => pg.GlobalProfileID == profile.GlobalProfileID))
                {
                    // The profile must be tracked by the context before AddLink can relate it to
                    // the template.
                    Context.AttachIfNeeded("GlobalProfiles", profile);
                    Context.AddLink(machineTemplate, t => t.GlobalProfiles, profile);
                }
            }

        }

        /// <summary>
        /// Update Machine Operations links for a template
        /// </summary>
        /// <param name="machineTemplate">Template to update links on</param>
        /// <param name="isNew">True if the template is new</param>
        private void UpdateMachineOperations(VirtualMachineTemplate machineTemplate, bool isNew)
        {
            // The goal here is to take the ones coming from the UI and get them into sync with the DB
            // Step 1 - Just remove any operations that are in the old list but not in the new
            var updatedOperations = machineTemplate.MachineOperations.ToList();
            // Same sync as for provisioning groups, with operations compared by Id.
            var existingOperations = isNew ? new List<MachineOperation>() : Context.LoadProperty(machineTemplate, t => t.MachineOperations).Cast<MachineOperation>().ToList();
            foreach (var operation in existingOperations)
            {
                if (!updatedOperations.Exists(mo => mo.Id == operation.Id))
                    Context.DeleteLink(machineTemplate, t => t.MachineOperations, operation);
            }
            // Step 2 - Add any operations in the new list that are not in the old (and all new lists)
            foreach (var operation in updatedOperations)
            {
                if (!existingOperations.Exists(mo => mo.Id == operation.Id))
                {
                    // The operation must be tracked by the context before AddLink can relate it to
                    // the template.
                    Context.AttachIfNeeded("MachineOperations", operation);
                    Context.AddLink(machineTemplate, t => t.MachineOperations, operation);
                }
            }
        }

        /// <summary>
        /// Update Virtual Machine Template Properties for a template
        /// </summary>
        /// <param name="machineTemplate">Template to update links on</param>
        /// <param name="isNew">True if the template is new</param>
        private void UpdateTemplateProperties(VirtualMachineTemplate machineTemplate, bool isNew)
        {
            //Need to compare two lists
            if (machineTemplate.VirtualMachineTemplateProperties != null)
            {
                var updatedProperties = machineTemplate.VirtualMachineTemplateProperties.ToList();
                // A new template has nothing stored yet, so the server is not asked to load its
                // properties; null here means "treat every property as new".
                var existingProperties = isNew
                    ? null
                    : Context.LoadProperty(machineTemplate, t => t.VirtualMachineTemplateProperties)
                        .Cast<VirtualMachineTemplateProperty>()
                        .ToList();
                // Existing rows are reconciled first, so by the time new rows are added, every
                // loaded row is already marked for update or delete.
                if (existingProperties != null)
                {
                    existingProperties.ForEach(p =>
                    {
                        var updatedProperty = updatedProperties.FirstOrDefault(n => n.Id == p.Id);
                        if (updatedProperty != null)
                        {
                            // A matched row keeps the tracked instance loaded from the server and
                            // copies the edited values onto it, so the context updates the row it
                            // already tracks rather than a second object with the same key.
                            p.CopyProperties(updatedProperty);
                            Context.UpdateObject(p);
                        }
                        else
                        {
                            // A loaded property with no counterpart in the edited list is deleted
                            // as an entity, not just unlinked, because a property row belongs to a
                            // single template.
                            Context.DeleteObject(p);
                        }
                    });
                }

                updatedProperties.ForEach(p =>
                {
                    var foundProperty = existingProperties == null
                        ? null
                        : existingProperties.FirstOrDefault(e => e.Id == p.Id);
                    if (foundProperty == null)
                    {
                        // Any property not matched by Id to a loaded row is inserted as new; its
                        // Id is reset to 0 so an Id sent by the UI, which no existing row matched,
                        // is not treated as the key of the new row.
                        p.Id = 0;
                        Context.AddToVirtualMachineTemplateProperties(p);
                        Context.SetLink(p, pr => pr.VirtualMachineTemplate, machineTemplate);
                    }
                });
            }
        }

        /// <summary>
        /// Delete links in a virtual machine template
        /// </summary>
        /// <param name="machineTemplate">Virtual Machine template to delete</param>
        private void DeleteTemplateLinks(VirtualMachineTemplate machineTemplate)
        {
            DeleteProvisioningGroups(machineTemplate);
            DeleteGlobalProfiles(machineTemplate);
        }

        /// <summary>
        /// Delete provisioning group links
        /// </summary>
        /// <param name="machineTemplate">Virtual Machine template to delete</param>
        private void DeleteProvisioningGroups(VirtualMachineTemplate machineTemplate)
        {
            // Delete only removes links to Provisioning Groups, because it still needs those in there if they are used with other templates
            List<ProvisioningGroup> existingGroups = Context.LoadProperty(machineTemplate, t => t.ProvisioningGroups).Cast<ProvisioningGroup>().ToList();
            foreach (ProvisioningGroup group in existingGroups)
            {
                Context.DeleteLink(machineTemplate, t => t.ProvisioningGroups, group);
            }

        }

        /// <summary>
        /// Deleted global profiles
        /// </summary>
        /// <param name="machineTemplate">Virtual Machine template to delete</param>
        private void DeleteGlobalProfiles(VirtualMachineTemplate machineTemplate)
        {
            // Delete only removes links to Global Profiles, because it still needs those in there if they are used with other templates
            var existingProfiles = Context.LoadProperty(machineTemplate, t => t.GlobalProfiles)
                .Cast<GlobalProfile>()
                .ToList();
            foreach (var profile in existingProfiles)
            {
                Context.DeleteLink(machineTemplate, t => t.GlobalProfiles, profile);
            }

        }

    }
}

/*
 * Builds Blueprint objects, each pairing a virtual machine template with a provisioning group and
 * a MachineCostCalculator, and answers machine counts and lists for them. GetUserBlueprints reads
 * templates and groups through a session created for the "Request New Secured Virtual Machine"
 * role and hands both lists to CreateBlueprints, which filters and pairs them. Each public method
 * opens its own session from SessionFactory, so no query state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Services
{
    public class BlueprintService : IBlueprintService
    {
        public BlueprintService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public virtual IServerBackedCollection<Blueprint> GetUserBlueprints()
        {
            // The session is created for ManagementModelEntities with that single role name; the
            // template list read through it later decides which group templates may become
            // blueprints.
            var session = SessionFactory.CreateSession(
                new Tuple<Type, string[]>(typeof(ManagementModelEntities),
                                          new[] { "Request New Secured Virtual Machine" }));
            List<VirtualMachineTemplate> availableTemplates = session.GetRepository<VirtualMachineTemplate>().GetAll().ToList();            
            // The Expand calls name template-related data (app service template, host reservation
            // policy, template properties) to load with each group before ToList runs the query.
            var provisioningGroups = session.GetRepository<ProvisioningGroup>().GetAll().Expand(
                pg => pg.VirtualMachineTemplates.First().AppServiceTemplate).Expand(
                    pg => pg.VirtualMachineTemplates.First().HostReservationPolicy).Expand(
                        pg => pg.VirtualMachineTemplates.First().VirtualMachineTemplateProperties).ToList();
            return CreateBlueprints(session, availableTemplates, provisioningGroups);
        }

        public virtual int GetUserBlueprintsCount()
        {
            var user = HttpContext.Current.User;
            // A user without the role gets 0 with no query; with it, the full blueprint list is
            // built just to take its count.
            if (user.IsInRole("Request New Secured Virtual Machine"))
            {
                IServerBackedCollection<Blueprint> blueprints = GetUserBlueprints();
                blueprints.RefreshCount();
                return blueprints.TotalCount;
            }
            return 0;
        }

        public virtual Blueprint GetUserBlueprintForTemplateAndGroup(Guid templateId, Guid groupId,
                                                                     Blueprint appServiceBlueprint)
        {
            // The template is fetched through the role-scoped session, while the overload below
            // reads the group through a separate default session.
            var session = SessionFactory.CreateSession(
                new Tuple<Type, string[]>(typeof(ManagementModelEntities),
                                          new[] { "Request New Secured Virtual Machine" }));
            var template = session.GetRepository<VirtualMachineTemplate>().GetById(templateId);
            return GetUserBlueprintForTemplateAndGroup(template, groupId, appServiceBlueprint);
        }

        public virtual Blueprint GetUserBlueprintForTemplateAndGroup(VirtualMachineTemplate virtualMachineTemplate,
                                                                     Guid groupId, Blueprint appServiceBlueprint)
        {
            var session = SessionFactory.CreateSession();
            // Only the group whose GroupID equals groupId is taken; FirstOrDefault yields null
            // when none matches, and that null is passed to the calculator and Blueprint
            // unchanged.
            var group = session.GetRepository<ProvisioningGroup>().GetAll().Expand(pg => pg.ProvisioningGroupProperties)
                .Expand(pg => pg.VirtualMachineTemplates.First().HostReservationPolicy).Expand(
                    pg => pg.HostReservations.First().HostReservationPolicy).Expand(
                        pg => pg.HostReservations.First().Host.CostProfile).Expand(
                            pg =>
                            pg.HostReservations.First().HostReservationToStorages.First().HostToStorage.StorageCostProfile)
                .Filter(pg => pg.GroupID == groupId).FirstOrDefault();

            var calculator = new MachineCostCalculator(session.GetContext<ManagementModelEntities>(), group);

            return new Blueprint(virtualMachineTemplate, group, calculator,
                                          appServiceBlueprint);
        }

        public virtual IEnumerable<VirtualMachine> GetExistingUserMachinesFromBlueprint(Blueprint blueprint,
                                                                                        System.Security.Principal.IPrincipal user)
        {
            var session = SessionFactory.CreateSession();
            // A null blueprint or user gives an empty list rather than an exception; the session
            // above is created even then.
            if (blueprint == null || user == null)
            {
                return new List<VirtualMachine>();
            }

            // Keeps machines that are not components, whose owner's UserName equals the
            // principal's identity name, and whose template ID matches the blueprint's template.
            return
                session.GetRepository<VirtualMachine>().GetAll().Expand(vm => vm.Owner).Expand(
                    vm => vm.VirtualMachineTemplate).Filter(vm => !vm.IsComponent).Filter(
                        vm => vm.Owner.UserName == user.Identity.Name).Filter(
                            vm => vm.VirtualMachineTemplate.VirtualMachineTemplateID == blueprint.Template.VirtualMachineTemplateID).
                    ToList();
        }

        public virtual int? GetAvailableMachineCountForAllUsers(Blueprint blueprint)
        {
            if (blueprint == null)
            {
                return 0;
            }

            var session = SessionFactory.CreateSession();
            var vms = session.GetRepository<VirtualMachine>().GetAll().Expand(vm => vm.VirtualMachineTemplate).Filter(
                vm => vm.VirtualMachineTemplate.VirtualMachineTemplateID == blueprint.Template.VirtualMachineTemplateID);
            // The count covers machines of every owner built from this template, not only one
            // user's.
            vms.RefreshCount();

            // Example: a maximum of 10 with 7 existing machines for the template gives 3.
            return blueprint.MaximumProvisionedMachines - vms.TotalCount;
        }

        protected virtual IEnumerable<VirtualMachine> GetPhysicalMachinesForGroup(
            VirtualMachineTemplate machineTemplate, ProvisioningGroup group)
        {
            // Only templates whose MachineType is 1 get a list; for any other value the method
            // returns null, not an empty list.
            if (machineTemplate.MachineType == 1)
            {
                var physicalMachines = new List<VirtualMachine>();
                foreach (var reservation in group.HostReservations)
                {
                    // A new session is opened per host reservation, and each reservation's
                    // unmanaged machines of type 1 are appended to one shared list.
                    var session = SessionFactory.CreateSession();
                    session.GetRepository<VirtualMachine>().GetAll().Expand(vm => vm.PhysicalMachine.CostProfile)
                        .Filter(vm => vm.IsManaged == false && (int)vm.MachineType == 1).Filter(
                            vm => vm.HostReservation.HostReservationID == reservation.HostReservationID).
                        ToList().ForEach(vm => physicalMachines.Add(vm));
                }
                return physicalMachines;
            }
            return null;
        }

        private static IServerBackedCollection<Blueprint> CreateBlueprints(IBusinessSession session, IList<VirtualMachineTemplate> availableTemplates, IList<ProvisioningGroup> provisioningGroups)
        {
            var blueprints = new List<Blueprint>();            
            var context = session.GetContext<ManagementModelEntities>();

            // Templates are visited within each group, so a template linked to two groups yields
            // two blueprints, each using its own group's calculator.
            foreach (var group in provisioningGroups)
            {
                var calculator = new MachineCostCalculator(context, group);
                foreach (VirtualMachineTemplate template in group.VirtualMachineTemplates)
                {
                    // A template is skipped if disabled, component-only, or absent from the
                    // role-scoped template list read by GetUserBlueprints.
                    if (template.Enabled && !template.IsComponentOnly)
                    {
                        if (availableTemplates.Any(vmt => vmt.VirtualMachineTemplateID == template.VirtualMachineTemplateID))
                        {
                            var blueprint = new Blueprint(template, group, calculator, null);
                            // The blueprint is added even when this is false and is only marked
                            // unavailable; being available needs both the calculator's
                            // ShowRequestAsAvailable flag and a licensing check on the template
                            // ID.
                            blueprint.IsAvailableForUse = calculator.ShowRequestAsAvailable && context.CheckTemplateIsLicensedRequest(template.VirtualMachineTemplateID);
                            blueprints.Add(blueprint);
                        }
                    }
                }
            }

            return ServerBackedCollectionFactory.Create(blueprints.AsQueryable());
        }
    }
}

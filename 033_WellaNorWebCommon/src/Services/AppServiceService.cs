/*
 * Reads and changes app service machines and the component machines grouped under them, working
 * through sessions from an injected factory. Every method that touches data opens its own session,
 * so no state is shared between calls except the factory. Adding and removing components both load
 * the app service machine through GetAppServiceMachine and validate every requested change through
 * AppServiceHelpers before provisioning or removing anything. Listing component templates combines
 * the usable host reservations in the machine's provisioning group with available machine counts
 * from a blueprint service. The CODE_ANALYSIS symbol keeps the SuppressMessage attribute below in
 * the compiled output, since that attribute is conditional on this symbol.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Web.Common.Repositories;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.AppServiceModel;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using WellaNor.ManagementModel.Common.Shim;

namespace WellaNor.Web.Common.Services
{
    public class AppServiceService : IAppServiceService
    {
        public AppServiceService(IBusinessSessionFactory sessionFactory)
        {
            this.SessionFactory = sessionFactory;
        }

        /// <summary>
        /// Set once by the constructor; each method calls CreateSession on it again rather than
        /// holding a session.
        /// </summary>
        protected IBusinessSessionFactory SessionFactory { get; set; }

        public AppServiceTemplate GetAppServiceTemplate(int? id)
        {
            // A null id yields a new, unsaved template without opening a session.
            if (!id.HasValue)
            {
                return new AppServiceTemplate();
            }

            var session = this.SessionFactory.CreateSession();
            
            return session.GetRepository<AppServiceTemplate>().GetById(id);
        }

        public virtual VirtualMachine GetAppServiceMachine(Guid appServiceId)
        {
            var session = this.SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Machine" }));
            
            // The expansions load each component's template and its machine's properties, the
            // machine template's app service template and the reservation's provisioning group,
            // which the add logic and the template listing read. The filter needs both the
            // AppService machine type and the id, and FirstOrDefault gives null when nothing
            // matches.
            return
                session.GetRepository<VirtualMachine>()
                    .GetAll()
                    .Expand(vm => vm.Components.First().AppServiceComponentTemplate)
                    .Expand(vm => vm.Components.First().VirtualMachine.VirtualMachineProperties)
                    .Expand(vm => vm.VirtualMachineTemplate.AppServiceTemplate)
                    .Expand(vm => vm.HostReservation.ProvisioningGroup)
                    .Filter(vm => vm.MachineType == (int)MachineTypeT.AppService && vm.VirtualMachineID == appServiceId)
                    .FirstOrDefault();
        }

        public virtual IServerBackedCollection<VirtualMachine> GetAppServiceComponentMachines(Guid appServiceId)
        {
            var session = this.SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Machine" }));
            
            // Selects component machines whose owning app service machine has the given id,
            // expanding host, performance, property and template data for each.
            return session.GetRepository<VirtualMachine>()
                    .GetAll()
                    .Expand(vm => vm.PhysicalMachine.PhysicalController)
                    .Expand(vm => vm.VMPerformance)
                    .Expand(vm => vm.VirtualMachineProperties)
                    .Expand(vm => vm.VirtualMachineTemplate.MachineOperations)
                    .Expand(vm => vm.VirtualMachineTemplate.VirtualMachineTemplateProperties)
                    .Expand(vm => vm.VirtualMachineTemplate.AppServiceTemplate)
                    .Expand(vm => vm.VirtualMachineTemplate.HostReservationPolicy)
                    .Filter(vm => vm.IsComponent)
                    .Filter(vm => vm.AppServiceComponent.AppServiceVirtualMachine.VirtualMachineExt.VirtualMachineID == appServiceId);
        }

        public virtual void AddAppServiceComponents(Guid appServiceId, IDictionary<int, int> componentsToAdd)
        {
            var session = this.SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Machine" }));
            var context = session.GetContext<ManagementModelEntities>();
            
            // Reads the user from HttpContext.Current, so this only works inside an HTTP request.
            var identityToken = new IdentityToken { User = HttpContext.Current.User.Identity.Name, ImpersonatingUser = null };

            var appServiceMachine = this.GetAppServiceMachine(appServiceId);

            // Each entry maps a component template id to the number of machines to add for that
            // template.
            foreach(var toAdd in componentsToAdd)
            {
                // The first existing component of the requested template is the source of
                // properties for the new machines. For example, the entry {5: 2} requires at least
                // one existing component whose template id is 5, otherwise a validation error is
                // thrown.
                var component = appServiceMachine.Components.Where(c => c.AppServiceComponentTemplate.Id == toAdd.Key).FirstOrDefault();
                if (component == null)
                {
                    throw new ServiceValidationException { ValidationErrors = new string[] { Resources.ValidationMessages.AddAppServiceComponents_MinRequired } };
                }

                string errorMessage;
                // CanAddComponents judges whether toAdd.Value more machines of this template are
                // allowed; its message becomes the validation error. Because Save comes only after
                // the loop, a failure on a later entry throws before anything is saved here.
                if (!AppServiceHelpers.CanAddComponents(
                        appServiceMachine,
                        component.AppServiceComponentTemplate,
                        toAdd.Value,
                        out errorMessage))
                {
                    throw new ServiceValidationException { ValidationErrors = new string[] { errorMessage } };
                }

                var properties = new System.Collections.ObjectModel.Collection<NameValue>();
                // Copies the existing component's machine properties onto the new machines,
                // leaving out every property whose name contains "VirtualMachine.LeaseDays".
                if (component != null && component.VirtualMachine != null && component.VirtualMachine.VirtualMachineProperties != null)
                {
                    component
                        .VirtualMachine
                        .VirtualMachineProperties
                        .ToList()
                        .ForEach(p =>
                        {
                            if (!p.PropertyName.Contains("VirtualMachine.LeaseDays"))
                            {
                                properties.Add(new NameValue
                                {
                                    Name = p.PropertyName,
                                    Value = p.PropertyValue,
                                    IsEncrypted = p.IsEncrypted,
                                    IsHidden = p.IsHidden,
                                    IsRuntime = p.IsRuntime
                                });
                            }
                        });
                }

                // Provisions toAdd.Value new machines for the template id on the shared context,
                // under the app service machine and with the requesting user's identity token.
                AppServiceHelpers.ProvisionNewComponentMachines(
                    context,
                    appServiceMachine.VirtualMachineID,
                    toAdd.Key,
                    properties,
                    toAdd.Value,
                    identityToken,
                    string.Empty);
            }

            // Persists every provisioned addition in one save, reached only when all entries
            // passed validation.
            session.Save();
        }

        public virtual void RemoveAppServiceComponents(Guid appServiceId, IEnumerable<Guid> componentsToRemove, bool destroyComponentMachines, bool deleteVolumes)
        {
            var session = this.SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new string[] { "Manage Virtual Machine" }));
            var context = session.GetContext<ManagementModelEntities>();
            
            var identityToken = new IdentityToken { User = HttpContext.Current.User.Identity.Name, ImpersonatingUser = null };

            var appServiceMachine = this.GetAppServiceMachine(appServiceId);
            // Counts the requested removals per component template so each template is validated
            // once against its total. Removing three machines of template A and one of template B
            // gives {A: 3, B: 1}; ids matching no component of this app service are not counted.
            var templateCounts = new Dictionary<AppServiceComponentTemplate, int>();

            foreach (var componentId in componentsToRemove)
            {
                var component = appServiceMachine.Components.Where(c => c.VirtualMachine != null && c.VirtualMachine.VirtualMachineID == componentId).FirstOrDefault();
                if (component != null)
                {
                    var template = component.AppServiceComponentTemplate;
                    var count = 0;
                    // TryGetValue leaves count at 0 the first time a template is seen, so the
                    // entry starts at 1.
                    templateCounts.TryGetValue(template, out count);
                    templateCounts[template] = count + 1;
                }
            }
            
            // All templates are checked before any removal starts, so one failing template throws
            // and nothing is removed.
            foreach (var pair in templateCounts)
            {
                string errorMessage;
                if (!AppServiceHelpers.CanRemoveComponents(
                        appServiceMachine,
                        pair.Key,
                        pair.Value,
                        out errorMessage))
                {
                    throw new ServiceValidationException { ValidationErrors = new string[] { errorMessage } };
                }
            }

            // Receives the full original id list together with the destroy and delete-volume
            // flags; this method does not call Save on the session.
            AppServiceHelpers.RemoveComponentMachines(context, appServiceId, componentsToRemove, destroyComponentMachines, deleteVolumes, identityToken);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public virtual IEnumerable<AppServiceComponentTemplateModel> GetAppServiceMachineComponentTemplates(VirtualMachine appServiceMachine,
            AppServiceTemplate appServiceMachineTemplate,
            IBlueprintService blueprintService)
        {
            // Stays empty and is returned as is when either the machine or its template is null.
            var componentTemplates = new List<AppServiceComponentTemplateModel>();

            if (appServiceMachine != null && appServiceMachineTemplate != null)
            {
                var session = this.SessionFactory.CreateSession();

                // Collects enabled host reservations in the app service machine's provisioning
                // group that still have room: MaxVMsPowerOn of 0 passes, as does a limit above the
                // allocated count. A limit of 10 with 10 allocated is excluded. The result is
                // built once and shared by every template model.
                var allReservations = session.GetRepository<BaseReservation>()
                                                .GetAll()
                                                .Expand<HostReservation>(hr => hr.HostReservationPolicy)
                                                .Filter<HostReservation>(hr => hr.ProvisioningGroup.GroupID == appServiceMachine.HostReservation.ProvisioningGroup.GroupID
                                                                               && hr.Enabled == true)
                                                .Filter<HostReservation>(hr => hr.MaxVMsPowerOn == 0 || hr.MaxVMsPowerOn > hr.HostReservationStats.MachinesAllocated)
                                                .ToEnumerable();

                foreach (var componentTemplate in appServiceMachineTemplate.AppServiceComponentTemplates)
                {
                    // Pairs the component's machine template with the app service machine's
                    // provisioning group so the blueprint service can report available machine
                    // counts across all users for that template.
                    var blueprint = new Blueprint(componentTemplate.VirtualMachineTemplate, appServiceMachine.HostReservation.ProvisioningGroup);

                    var availableMachineCounts = blueprintService.GetAvailableMachineCountForAllUsers(blueprint);

                    var model = new AppServiceComponentTemplateModel(componentTemplate,
                        appServiceMachine,
                        allReservations,
                        availableMachineCounts);

                    componentTemplates.Add(model);
                }
            }

            return componentTemplates;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Data.Services.Client;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using WellaNor.ManagementModel;
using WellaNor.ManagementModel.Shim;
using WellaNor.Web.Common.Models;
using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Resources;
using WellaNor.Common.Enums;
using IBusinessSession = WellaNor.Web.Common.Repositories.IBusinessSession;
using IBusinessSessionFactory = WellaNor.Web.Common.Repositories.IBusinessSessionFactory;
using AmazonModels = WellaNor.AmazonWSModel;
using ScvmmModels = WellaNor.ScvmmModel;
using UcsModels = WellaNor.UcsModel;
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;
using System.Web.Security;
using System.Globalization;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// The class which provides implementation of Machine Template Service interface
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class TemplateService : ITemplateService
    {
        #region Constructors

        /// <summary>
        /// Constructor for TemplateService class
        /// </summary>
        /// <param name="sessionFactory">Data access session factory</param>
        public TemplateService(
            IBusinessSessionFactory sessionFactory, IProvisioningGroupService provisioningGroupService,
            IReservationPolicyService reservationPolicyService, IAppAppearanceService appAppearanceService,
            IUserService userService)
        {
            this.SessionFactory = sessionFactory;
            this.ProvisioningGroupService = provisioningGroupService;
            this.ReservationPolicyService = reservationPolicyService;
            this.AppAppearanceService = appAppearanceService;
            this.UserService = userService;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Business session factory for connecting to data stores.
        /// </summary>
        /// <value>Returns the session factory object of type <see cref="IBusinessSessionFactory"/>.</value>
        protected IBusinessSessionFactory SessionFactory
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the provisioning group service.
        /// </summary>
        /// <value>Returns the provisioning group service of type <see cref="IProvisioningGroupService"/> object.</value>
        protected IProvisioningGroupService ProvisioningGroupService
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the reservation policy service.
        /// </summary>
        /// <value>Returns the reservation policy service of type <see cref="IReservationPolicyService"/> object.</value>
        protected IReservationPolicyService ReservationPolicyService
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the app appearance service.
        /// </summary>
        /// <value>Returns the app appearance service of type <see cref="IAppAppearanceService"/> object.</value>
        protected IAppAppearanceService AppAppearanceService
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the user service.
        /// </summary>
        /// <value>Returns the user service of type <see cref="IUserService"/> object.</value>
        protected IUserService UserService
        {
            get;
            set;
        }

        #endregion

        #region ITemplateService Implementation

        /// <summary>
        /// Gets all machine templates available in the system. Tenant admins and above
        /// have access to it.
        /// </summary>
        /// <returns>Returns the machine templates collection of type
        /// <see cref="IServerBackedCollection{BaseTemplate}"/> object.</returns>
        public virtual IServerBackedCollection<BaseTemplate> GetAllMachineTemplates()
        {
            return GetMachineTemplates(null, GetManageTemplatesUserTasks());
        }

        /// <summary>
        /// Gets machine templates accessible to the given user.
        /// </summary>
        /// <param name="user">User for which templates needs to be found.</param>
        /// <returns>Returns templates for the given user.</returns>
        public virtual IServerBackedCollection<BaseTemplate> GetAllAccessibleMachineTemplates(string user)
        {
            // The request task is included, so users who may only request machines also see the
            // templates they are entitled to.
            string[] userTasks = new string[] { "Request New Secured Virtual Machine", "Manage Templates", "Manage Global Templates" };
            return GetMachineTemplates(user, userTasks);
        }

        /// <summary>
        /// Create the given machine template
        /// </summary>
        /// <param name="baseTemplate"></param>
        public virtual void CreateTemplate(BaseTemplate baseTemplate)
        {
            ValidateTemplate(baseTemplate);
            VirtualMachineTemplate template = baseTemplate.MachineTemplate;
            // A fresh ID is assigned before saving, because the role assignment name and the
            // Amazon record key are both derived from it.
            template.VirtualMachineTemplateID = System.Guid.NewGuid();
            template.RecCreationTime = DateTime.Now;
            SaveTemplate(baseTemplate, true);
        }


        /// <summary>
        /// Update the given machine template
        /// </summary>
        /// <param name="baseTemplate"></param>
        public virtual void UpdateTemplate(BaseTemplate baseTemplate)
        {
            ValidateTemplate(baseTemplate);
            // Only the update time changes here; the creation time and ID are kept from the loaded
            // template.
            baseTemplate.MachineTemplate.RecUpdateTime = DateTime.Now;
            SaveTemplate(baseTemplate, false);
        }

        /// <summary>
        /// Checks the security user task to see if the logged in user has the rights
        /// to manage global templates.
        /// </summary>
        /// <returns>True, if you can manage globals. False, otherwise.</returns>
        public virtual bool CanManageGlobalTemplates()
        {
            // Global template management is granted through the "Manage Groups" role, not through
            // a role named after global templates.
            return HttpContext.Current.User.IsInRole("Manage Groups");
        }

        /// <summary>
        /// Checks the security user task to see if the logged in user has the rights
        /// to manage group templates.
        /// </summary>
        /// <returns>True, if you can manage groups. False, otherwise.</returns>
        public virtual bool CanManageGroupTemplates()
        {
            return HttpContext.Current.User.IsInRole("Manage Templates");
        }

        /// <summary>
        /// Get the Provisioning Groups available for templates
        /// </summary>
        /// <returns>ProvisionGroups collection.</returns>
        public virtual IEnumerable<ProvisioningGroupView> GetAvailableProvisioningGroupsForTemplate()
        {
            return ProvisioningGroupService.GetAllProvisioningGroups(false, GetManageTemplatesUserTasks()).ToList();
        }

        /// <summary>
        /// Get the host reservation policies available for templates
        /// </summary>
        /// <returns>Host reservation policies collection.</returns>
        public virtual IEnumerable<HostReservationPolicy> GetAvailableReservationPoliciesForTemplate()
        {
            return ReservationPolicyService.GetAvailableReservationPolicies(GetManageTemplatesUserTasks())
                .ToList();
        }

        /// <summary>
        /// Gets the available approval policies for template.
        /// </summary>
        /// <returns>Returns the approval policies collection.</returns>
        public virtual IEnumerable<ApprovalPolicy> GetAvailableApprovalPoliciesForTemplate()
        {
            IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), GetManageTemplatesUserTasks()));
            List<ApprovalPolicy> policies =
                session.GetRepository<ApprovalPolicy>().GetAll()
                    .Sort(approval => approval.PolicyName, false).ToList();
            // The two placeholder policies always sit first, in this order, ahead of the stored
            // policies sorted by name.
            policies.Insert(0, BaseTemplate.NoApprovalPolicy);
            policies.Insert(1, BaseTemplate.DefaultGroupApprovalPolicy);
            return policies;
        }

        /// <summary>
        /// Gets the available platform types for template.
        /// </summary>
        /// <param name="machineType">Machine type of target template.</param>
        /// <returns>Returns the interface types collection.</returns>
        public virtual IEnumerable<InterfaceType> GetAvailablePlatformTypesForTemplate(MachineType machineType)
        {
            if (machineType == MachineType.Virtual)
            {
                IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), GetManageTemplatesUserTasks()));
                List<InterfaceType> interfaceTypes =
                    session.GetRepository<InterfaceType>().GetAll()
                        .Filter(i => i.EndpointType == (byte)EndpointTypeT.Virtual)
                        .Sort(it => it.DisplayName, false)
                        .ToList();
                // "Generic" is appended after the sorted hypervisor types, so it always appears
                // last.
                interfaceTypes.Add(new InterfaceType()
                {
                    InterfaceTypeId = "Generic",
                    DisplayName = CommonLabels.HypervisorTypeGeneric
                });
                return interfaceTypes;
            }
            else if (machineType == MachineType.Physical)
            {
                return new List<InterfaceType>()
                {
                    new InterfaceType()
                    {
                        InterfaceTypeId = "CiscoUcs",
                        DisplayName = CommonLabels.HardwareTypeCiscoUCS
                    },
                    new InterfaceType()
                    {
                        InterfaceTypeId = "DellIdrac",
                        DisplayName = CommonLabels.HardwareTypeDellIdrac
                    },
                    new InterfaceType()
                    {
                        InterfaceTypeId = "HpIlo",
                        DisplayName = CommonLabels.HardwareTypeHpIlo
                    }
                };
            }

            // Machine types other than VM and Physical have no platform list and return null.
            return null;
        }

        /// <summary>
        /// Gets the available blueprint types or the given machine type.
        /// </summary>
        /// <param name="machineType">Machine type of target template.</param>
        /// <returns>Returns the blueprint types collection of type <see cref="BlueprintTypeT"/>.</returns>
        public virtual IEnumerable<BlueprintTypeT> GetAvailableBlueprintTypesForTemplate(MachineType machineType)
        {
            List<BlueprintTypeT> blueprintTypes = new List<BlueprintTypeT>();
            blueprintTypes.Add(BlueprintTypeT.GeneralWorkstation);
            blueprintTypes.Add(BlueprintTypeT.GeneralServer);
            // Operating system blueprints are offered only for physical machines.
            if (machineType == MachineType.Physical)
            {
                blueprintTypes.Add(BlueprintTypeT.Hypervisor);
            }
            return blueprintTypes;
        }

        /// <summary>
        /// Get the global profiles available for a template.
        /// </summary>
        /// <returns>GlobalProfiles collection.</returns>
        public virtual IEnumerable<GlobalProfile> GetAvailableGlobalProfilesForTemplate()
        {
            IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), GetManageTemplatesUserTasks()));
            return session.GetRepository<GlobalProfile>().GetAll()
                .Sort(gp => gp.ProfileName, false).ToList();
        }

        /// <summary>
        /// Get all global profiles already configured for the template.
        /// </summary>
        /// <param name="baseTemplate">Machine template for virtual machine.</param>
        /// <returns>Global profile collection configured  for the given template.</returns>
        public virtual IEnumerable<GlobalProfileProperty> GetAvailableGlobalProfilePropertiesForTemplate(
            BaseTemplate baseTemplate)
        {
            if (baseTemplate != null && baseTemplate.MachineTemplate != null)
            {
                Collection<GlobalProfile> globalProfiles = baseTemplate.MachineTemplate.GlobalProfiles;
                IBusinessSession session = SessionFactory.CreateSession();
                // Properties from each profile are merged in profile order. MergeProperties
                // decides how a property name repeated across profiles is resolved.
                if (globalProfiles != null)
                {
                    List<CustomProperty> allProperties = new List<CustomProperty>();

                    foreach (var profile in globalProfiles)
                    {
                        List<CustomProperty> currentProperties = new List<CustomProperty>();
                        Guid profileId = profile.GlobalProfileID;
                        session.GetRepository<GlobalProfileProperty>().GetAll()
                            .Filter(gp => gp.GlobalProfile.GlobalProfileID == profileId)
                            .ToList().ForEach(gp => currentProperties.Add(gp));
                        CustomProperty.MergeProperties(allProperties, currentProperties, CustomProperty.PropertyType.Profile);
                    }

                    return allProperties.Select(cp => (GlobalProfileProperty)cp);
                }
            }

            // A null template, machine template or profile collection returns null rather than an
            // empty list.
            return null;
        }

        /// <summary>
        /// Get the avaialble users for the template
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<string> GetAvailableUsersForTemplate()
        {
            List<string> availableUsers =
                UserService.GetAllUsers().Select(u => u.UserName).ToList();

            NTAccount everyoneAccount = UserService.GetEveryoneAccount();
            // The "everyone" account is always placed first, ahead of the individual user names.
            availableUsers.Insert(0, everyoneAccount.ToString());
            return availableUsers;
        }

        /// <summary>
        /// Get the available custom operations for the template
        /// </summary>
        /// <returns>Machine operations collection.</returns>
        public virtual IEnumerable<MachineOperation> GetAvailableCustomOperationsForTemplate()
        {
            IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), GetManageTemplatesUserTasks()));
            return session.GetRepository<MachineOperation>().GetAll()
                .Sort(mo => mo.MenuOrder, false).ToList();
        }

        /// <summary>
        /// Gets the existing virtual template for the given id.
        /// </summary>
        /// <param name="templateId">The template object id.</param>
        /// <returns>Returns the template object.</returns>
        public virtual VirtualTemplate GetExistingVirtualTemplate(Guid templateId)
        {
            return GetExistingTemplate<VirtualTemplate>(templateId);
        }

        /// <summary>
        /// Deletes the given virtual template and associated snapshot.
        /// </summary>
        /// <param name="templateId">The template object id.</param>
        public virtual void DeleteVirtualTemplate(Guid templateId)
        {
            VirtualTemplate virtualTemplate = GetExistingVirtualTemplate(templateId);
            IBusinessSession session = SessionFactory.CreateSession();
            // The template and its snapshot clean-up share one session, so both are committed by
            // the single Save.
            DeleteTemplate(virtualTemplate, session);
            DeleteSnapshotIfNecessary(virtualTemplate, session);
            session.Save();
        }

        /// <summary>
        /// Get the avaialble template actions for the template
        /// </summary>
        /// <returns>templates actions collection.</returns>
        public virtual IEnumerable<TemplateAction> GetAvailableVirtualActions(VirtualTemplate virtualTemplate)
        {
            string platformType = virtualTemplate.PlatformType;
            List<TemplateAction> actions = new List<TemplateAction>();
            actions.Add(TemplateAction.Create);
            // Create and full clone are offered for every platform. Linked clone, and flex clone
            // when enabled in the app appearance settings, are offered only for vSphere.
            actions.Add(TemplateAction.FullClone);  // EvteTo and SCVMM

            if (platformType == "vSphere")
            {
                actions.Add(TemplateAction.LinkedClone);
                AppAppearance appAppearance = AppAppearanceService.GetAppAppearance();
                if (appAppearance.EnableFlexCloneProvisioning)
                {
                    actions.Add(TemplateAction.NetAppFlexClone);
                }
            }

            return actions;
        }

        /// <summary>
        /// Get the available workflow operations for the template
        /// </summary>
        /// <returns>Workflow operations collection.</returns>
        public virtual IEnumerable<WorkflowInfo> GetAvailableVirtualWorkflows(VirtualTemplate virtualTemplate)
        {
            // Clone templates see clone workflows and other templates see create workflows; custom
            // workflows are listed in both cases.
            string targetBuildTypeTag = virtualTemplate.HasCloneAction
                ? BuildTagType.Clone.ToString()
                : BuildTagType.Create.ToString();
            IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), GetManageTemplatesUserTasks()));
            return session.GetRepository<WorkflowInfo>()
                .GetAll().Filter(wf => wf.WorkflowBuildTagType == BuildTagType.All.ToString() ||
                    wf.WorkflowBuildTagType == targetBuildTypeTag)
                    .Sort(wf => wf.WorkflowName, false).ToList();
        }

        /// <summary>
        /// Get the available SCVMM VHDS for the template
        /// </summary>
        /// <returns>VHDs of type <see cref="ScvmmModels.VirtualHardDisk"/>.</returns>
        public virtual IEnumerable<ScvmmModels.VirtualHardDisk> GetAvailableVirtualScvmmHardDisks()
        {
            IBusinessSession session = SessionFactory.CreateSession();
            return session.GetRepository<ScvmmModels.VirtualHardDisk>().GetAll()
                .Sort(d => d.Name, false).ToList();
        }

        /// <summary>
        /// Get the available SCVMM ISOs for the template
        /// </summary>
        /// <returns>ISOs of type <see cref="ScvmmModels.ISO"/>.</returns>
        public virtual IEnumerable<ScvmmModels.ISO> GetAvailableVirtualScvmmIsos()
        {
            IBusinessSession session = SessionFactory.CreateSession();
            return session.GetRepository<ScvmmModels.ISO>().GetAll()
                .Sort(d => d.Name, false).ToList();
        }

        /// <summary>
        /// Get the available SCVMM hardware profiles for the template
        /// </summary>
        /// <returns>hardware profiles of type <see cref="ScvmmModels.HardwareProfile"/>.</returns>
        public virtual IEnumerable<ScvmmModels.HardwareProfile> GetAvailableVirtualScvmmHardwareProfiles()
        {
            IBusinessSession session = SessionFactory.CreateSession();
            return session.GetRepository<ScvmmModels.HardwareProfile>().GetAll()
                .Sort(d => d.Name, false).ToList();
        }

        /// <summary>
        /// Get the available SCVMM templates for the template
        /// </summary>
        /// <returns>SCVMM templates of views.</returns>
        public virtual IServerBackedCollection<ScvmmVMTemplateView> GetAvailableVirtualScvmmTemplates()
        {
            IBusinessSession session = SessionFactory.CreateSession();
            List<ManagementEndpoint> endpoints = session.GetRepository<ManagementEndpoint>().GetAll().ToList();
            IServerBackedCollection<ScvmmVMTemplateView> templates =
                session.GetRepository<ScvmmModels.VMTemplate>().GetAll().Project<ScvmmVMTemplateView>(vmt =>
            {
                // Endpoints are loaded once up front and matched in memory, so a template whose
                // server endpoint is not found gets a null ManagementEndpoint.
                ManagementEndpoint endpoint = endpoints.FirstOrDefault(e =>
                    e.ManagementEndpointID == vmt.ScvmmServer.ManagementEndpointID);
                return new ScvmmVMTemplateView
                {
                    VMTemplate = vmt,
                    ManagementEndpoint = endpoint
                };
            });

            return templates;
        }

        /// <summary>
        /// Get the available management VMs for the template.
        /// </summary>
        /// <returns>Management VMs collection.</returns>
        public virtual IServerBackedCollection<VirtualMachine> GetAvailableVirtualSnapshotMachines()
        {
            IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), new string[] { "Manage Enterprise Virtual Machines", "Manage Any Group Virtual Machine" }));
            return session.GetRepository<VirtualMachine>().GetAll()
                .Filter(vm => vm.IsTemplate == false && vm.IsManaged == true && vm.Host.ManagementEndpoint.InterfaceType == "vSphere");
        }

        /// <summary>
        /// Gets the machine with snapshot for the specified machine id.
        /// </summary>
        /// <param name="machineId">The machine id.</param>
        /// <returns>Returns the machine object.</returns>
        public virtual BaseMachine GetMachineWithSnapshots(Guid machineId)
        {
            IBusinessSession session = SessionFactory.CreateSession(
                new Tuple<Type, string[]>(typeof(ManagementModelEntities),
                new string[] { "Manage Virtual Machine", "Manage Enterprise Virtual Machines" }));
            VirtualMachine vm = session.GetRepository<VirtualMachine>().GetAll()
                .Expand(v => v.VirtualMachineProperties)
                .Expand(v => v.VirtualMachineTemplate.VirtualMachineTemplateProperties)
                .Expand(v => v.VMSnapshots.First().Parent)
                .Expand(v => v.VMSnapshots.First().Children)
                .Expand(v => v.HostReservation.HostReservationStats)
                .Expand(v => v.HostReservation.HostReservationToStorages.FirstOrDefault().HostReservationToStorageStats)
                .Expand(v => v.HostReservation.HostReservationToStorages.FirstOrDefault().HostToStorage.Storage)
                .Expand(v => v.VMDiskHardware.FirstOrDefault().HostToStorage.Storage)
                .Filter(v => v.VirtualMachineID == machineId &&
                              true).FirstOrDefault();
            if (vm.VMSnapshots != null)
            {
                // Each snapshot gets a back-reference to its machine, which the expanded query
                // does not fill in.
                foreach (var snapshot in vm.VMSnapshots)
                {
                    snapshot.VirtualMachine = vm;
                }
            }

            return new BaseMachine
            {
                VirtualMachine = vm
            };
        }

        /// <summary>
        /// Updates the disk size properties of the virtual template from the chosen template.
        /// </summary>
        /// <param name="virtualTemplate">The target template object.</param>
        public virtual void UpdateVirtualTemplateResources(VirtualTemplate virtualTemplate)
        {
            IBusinessSession session = SessionFactory.CreateSession();
            string platformType = virtualTemplate.PlatformType;
            // Resources are copied only for SCVMM templates that do not clone. Minimum and maximum
            // CPU and memory both take the hardware profile's values.
            if (platformType == "Scvmm")
            {
                if (!virtualTemplate.HasCloneAction)
                {
                    var vmTemplate = virtualTemplate.MachineTemplate;
                    if (vmTemplate != null)
                    {
                        var hardwareProfileName = virtualTemplate.ScvmmHardwareProfile;
                        var hardwareProfile = !string.IsNullOrEmpty(hardwareProfileName) ?
                            session.GetRepository<ScvmmModels.HardwareProfile>().GetAll()
                                .Filter(hp => hp.Name == hardwareProfileName && true).FirstOrDefault() : null;
                        if(hardwareProfile != null)
                        {
                            var cpu = hardwareProfile.CPUCount;
                            vmTemplate.CPUCount = cpu;
                            vmTemplate.CPUCountMax = cpu;

                            var memory = hardwareProfile.MemoryInMB;
                            vmTemplate.MemoryMB = memory;
                            vmTemplate.MemoryMaxMB = memory;
                        }

                        var virtualHardDiskName = virtualTemplate.ScvmmVirtualHardDisk;
                        var virtualHardDisk = !string.IsNullOrEmpty(virtualHardDiskName) ?
                            session.GetRepository<ScvmmModels.VirtualHardDisk>().GetAll()
                                .Filter(vhd => vhd.Name == virtualHardDiskName && true).FirstOrDefault() : null;
                        if (virtualHardDisk != null)
                        {
                            // The disk size is divided by 1024 and rounded to whole GB; for
                            // example 40960 becomes 40. The maximum is pinned to the same value
                            // only for fixed disks, since a fixed disk cannot grow.
                            var size = (long)Math.Round(virtualHardDisk.Size / 1024.0M);
                            vmTemplate.DiskSize0GB = size;
                            if (virtualHardDisk.VHDType != null &&
                                virtualHardDisk.VHDType.ToUpperInvariant() == "FIXED")
                            {
                                vmTemplate.DiskSizeMaxGB = size;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the available vSPhere templates for the template
        /// </summary>
        /// <returns>Virtual machines of type <see cref="VirtualMachine"/> as templates.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public virtual IServerBackedCollection<VirtualMachine> GetAvailableVirtualVSphereTemplates()
        {
            IBusinessSession session = SessionFactory.CreateSession(
                new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), GetManageTemplatesUserTasks()));
            return session.GetRepository<VirtualMachine>().GetAll()
                .Filter(vm => vm.Host.ManagementEndpoint.InterfaceType == "vSphere" &&
                    vm.IsTemplate == true);
        }
        /// <summary>
        /// Gets the existing physical template for the given id.
        /// </summary>
        /// <param name="templateId">The template object id.</param>
        /// <returns>Returns the template object.</returns>
        public virtual PhysicalTemplate GetExistingPhysicalTemplate(Guid templateId)
        {
            return GetExistingTemplate<PhysicalTemplate>(templateId);
        }

        /// <summary>
        /// Deletes the given physical template.
        /// </summary>
        /// <param name="templateId">The template object id.</param>
        public virtual void DeletePhysicalTemplate(Guid templateId)
        {
            PhysicalTemplate physicalTemplate = GetExistingPhysicalTemplate(templateId);
            IBusinessSession session = SessionFactory.CreateSession();
            DeleteTemplate(physicalTemplate, session);
            session.Save();
        }


        /// <summary>
        /// Get the available workflow operations for the template
        /// </summary>
        /// <returns>Workflow operations collection.</returns>
        public virtual IEnumerable<WorkflowInfo> GetAvailablePhysicalWorkflows(PhysicalTemplate physicalTemplate)
        {
            string platformType = physicalTemplate.PlatformType;
            IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), GetManageTemplatesUserTasks()));
            IServerBackedCollection<WorkflowInfo> workflows = session.GetRepository<WorkflowInfo>()
                .GetAll();
            // Cisco UCS offers only hardware create workflows, while other hardware also offers
            // bare-metal ones.
            if (platformType == "CiscoUcs")
            {
                workflows = workflows.Filter(wf => wf.WorkflowBuildTagType == BuildTagType.PhysicalIso.ToString());
            }
            else
            {
                workflows = workflows.Filter(wf => wf.WorkflowBuildTagType == BuildTagType.PhysicalIso.ToString() ||
                    wf.WorkflowBuildTagType == BuildTagType.PhysicalPxe.ToString());
            }
            return workflows.Sort(wf => wf.WorkflowName, false).ToList();
        }

        /// <summary>
        /// Get the avaialble Service Profile Templates for the template
        /// </summary>
        /// <returns>Service Profile Templates collection.</returns>
        public virtual IEnumerable<UcsModels.ServiceProfileTemplate> GetAvailableServiceProfileTemplates(PhysicalTemplate physicalTemplate)
        {
            if (physicalTemplate.IsCiscoTemplate)
            {
                IBusinessSession session = SessionFactory.CreateSession();
                return session.GetRepository<UcsModels.ServiceProfileTemplate>().GetAll()
                    .Sort(spt => spt.Name, false)
                    .ToList().Select(spt =>
                    {
                        // The displayed name is changed on the loaded entity itself to add the
                        // endpoint name, for example "web (ucs01)". It is applied lazily each time
                        // the sequence is enumerated.
                        spt.Name = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", spt.Name,
                            spt.Tenant.PhysicalController.ManagementEndpoint.ManagementEndpointName);
                        return spt;
                    });
            }

            // Non-Cisco templates get null rather than an empty list.
            return null;
        }

        /// <summary>
        /// Get the avaialble Boot Policies for the template
        /// </summary>
        /// <returns>Boot Policies collection.</returns>
        public virtual IEnumerable<UcsModels.BootPolicy> GetAvailableBootPolicies(PhysicalTemplate physicalTemplate)
        {
            if (physicalTemplate.IsCiscoTemplate)
            {
                IBusinessSession session = SessionFactory.CreateSession();
                return session.GetRepository<UcsModels.BootPolicy>().GetAll()
                    .Sort(b => b.Name, false).ToList().Select(spt =>
                    {
                        spt.Name = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", spt.Name,
                            spt.Tenant.PhysicalController.ManagementEndpoint.ManagementEndpointName);
                        return spt;
                    });
            }

            return null;
        }

        /// <summary>
        /// Gets the existing amazon template for the given id.
        /// </summary>
        /// <param name="templateId">The template object id.</param>
        /// <returns>Returns the amazon cloud template object.</returns>
        public virtual AmazonCloudTemplate GetExistingAmazonCloudTemplate(Guid templateId)
        {
            AmazonCloudTemplate amazonCloudTemplate = GetExistingTemplate<AmazonCloudTemplate>(templateId);
            if (amazonCloudTemplate != null)
            {
                IBusinessSession session = SessionFactory.CreateSession();
                AmazonModels.AmazonVirtualMachineTemplate amazonVmTemplate = session
                    .GetRepository<AmazonModels.AmazonVirtualMachineTemplate>().GetAll()
                    .Filter(a => a.VirtualMachineTemplateId == templateId).FirstOrDefault();
                if (amazonVmTemplate != null)
                {
                    // The Amazon record is attached only when one exists, so AmazonTemplate can
                    // stay null for a cloud template.
                    amazonCloudTemplate.AmazonTemplate = amazonVmTemplate;
                }
            }

            return amazonCloudTemplate;
        }

        /// <summary>
        /// Deletes the given amazon virtual template.
        /// </summary>
        /// <param name="templateId">The template object id.</param>
        public virtual void DeleteAmazonCloudTemplate(Guid templateId)
        {
            AmazonCloudTemplate amazonCloudTemplate = GetExistingAmazonCloudTemplate(templateId);
            IBusinessSession session = SessionFactory.CreateSession();
            DeleteTemplate(amazonCloudTemplate, session);
            // The Amazon record is queued for deletion only if it was loaded, and it is committed
            // in the same Save as the template.
            if (amazonCloudTemplate != null && amazonCloudTemplate.AmazonTemplate != null)
            {
                session.GetRepository<AmazonModels.AmazonVirtualMachineTemplate>().Delete(amazonCloudTemplate.AmazonTemplate);
            }

            session.Save();
        }

        /// <summary>
        /// Get the available workflow operations for the template
        /// </summary>
        /// <returns>Workflow operations collection.</returns>
        public virtual IEnumerable<WorkflowInfo> GetAvailableAmazonCloudWorkflows(AmazonCloudTemplate amazonCloudTemplate)
        {
            IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), GetManageTemplatesUserTasks()));
            return session.GetRepository<WorkflowInfo>()
                .GetAll().Filter(wf => wf.WorkflowBuildTagType == BuildTagType.Cloud.ToString())
                .Sort(wf => wf.WorkflowName, false).ToList();
        }

        /// <summary>
        /// Get the available amazon images for the template
        /// </summary>
        /// <returns>Images of type <see cref="AmazonModels.Image"/>.</returns>
        public virtual IServerBackedCollection<AmazonModels.Image> GetAvailableAmazonImages()
        {
            IBusinessSession session = SessionFactory.CreateSession();
            return session.GetRepository<AmazonModels.Image>().GetAll();
        }

        /// <summary>
        /// Get the available amazon key pair selections for the template
        /// </summary>
        /// <returns>KeyPairSelection of type <see cref="AmazonModels.KeyPairSelection"/>.</returns>
        public virtual IEnumerable<AmazonModels.KeyPairSelection> GetAvailableKeyPairSelections()
        {
            return new List<AmazonModels.KeyPairSelection>()
            {
                AmazonModels.KeyPairSelection.NotSpecified,
                AmazonModels.KeyPairSelection.PerProvisioningGroup,
                AmazonModels.KeyPairSelection.PerMachine
            };
        }

        /// <summary>
        /// Get the available instance types for the template.
        /// </summary>
        /// <returns>Instance types collection <see cref="InstanceTypeView"/>.</returns>
        public virtual IEnumerable<InstanceTypeView> GetAvailableInstanceTypes()
        {
            IBusinessSession session = SessionFactory.CreateSession();
            return session.GetRepository<AmazonModels.InstanceType>().GetAll()
                .Project(i => new InstanceTypeView(i)).ToList();
        }

        /// <summary>
        /// Updates the resource properties of the Amazon cloud template from the chosen template.
        /// </summary>
        /// <param name="amazonCloudTemplate">The target template object.</param>
        public virtual void UpdateAmazonCloudTemplateResources(AmazonCloudTemplate amazonCloudTemplate)
        {
            if (amazonCloudTemplate != null)
            {
                IEnumerable<InstanceTypeView> instanceTypes = amazonCloudTemplate.AmazonInstanceTypes;
                VirtualMachineTemplate vmTemplate = amazonCloudTemplate.MachineTemplate;
                // Limits span the chosen instance types. For example, types with 1 and 4 cores set
                // CPUCount to 1 and CPUCountMax to 4. Memory and storage values are truncated to
                // whole numbers by the cast to long.
                if (instanceTypes != null && vmTemplate != null && instanceTypes.Any())
                {
                    IEnumerable<short> cpu = instanceTypes.Select(i => i.VirtualCores);
                    vmTemplate.CPUCount = cpu.Min();
                    vmTemplate.CPUCountMax = cpu.Max();

                    IEnumerable<float> memory = instanceTypes.Select(i => i.MemoryMB);
                    vmTemplate.MemoryMB = (long)memory.Min();
                    vmTemplate.MemoryMaxMB = (long)memory.Max();

                    IEnumerable<float> disk = instanceTypes.Select(i => i.StorageGB);
                    vmTemplate.DiskSize0GB = (long)disk.Min();
                    vmTemplate.DiskSizeMaxGB = (long)disk.Max();
                }
            }
        }
        #endregion

        #region Private Methods

        private static BaseTemplate ConstructTemplate(VirtualMachineTemplate template)
        {
            BaseTemplate baseTemplate = null;
            switch (template.MachineType)
            {
                case (byte)MachineType.Virtual:
                    baseTemplate = new VirtualTemplate(template);
                    break;
                case (byte)MachineType.Physical:
                    baseTemplate = new PhysicalTemplate(template);
                    break;
                // Cloud machine types map to the Amazon template; any other value leaves the
                // result null.
                case (byte)MachineType.Cloud:   // Amazon EC2 Templates.
                    baseTemplate = new AmazonCloudTemplate(template);
                    break;
            }

            return baseTemplate;
        }

        private static void PrepareTemplateForSaving(BaseTemplate template)
        {
            // Physical templates always save with DisplayLocation off and a primary disk size of
            // 0, whatever the caller supplied.
            if (template is PhysicalTemplate)
            {
                template.DisplayLocation = false;
                template.MachineTemplate.DiskSize0GB = 0;
            }

            VirtualMachineTemplate machineTemplate = template.MachineTemplate;
            // Approval is required only when a policy is set and it is not the "no approval"
            // placeholder. A null policy and the placeholder both clear the flag, while the
            // "default group approval" placeholder sets it.
            machineTemplate.RequiresApproval = template.ApprovalPolicy != null &&
                template.ApprovalPolicy.PolicyId != BaseTemplate.NoApprovalPolicy.PolicyId;

            string buildProfileOrderValue = string.Join(",", machineTemplate.GlobalProfiles
                .Select(gp => gp.GlobalProfileID).ToArray());
            VirtualMachineTemplateProperty buildProfileOrder = machineTemplate.VirtualMachineTemplateProperties
                .FirstOrDefault(p => p.PropertyName == "__buildprofile_order");
            if (buildProfileOrder != null)
            {
                buildProfileOrder.PropertyValue = buildProfileOrderValue;
            }
            else
            {
                machineTemplate.VirtualMachineTemplateProperties.Add(new VirtualMachineTemplateProperty()
                {
                    PropertyName = "__buildprofile_order",
                    PropertyValue = buildProfileOrderValue,
                    IsHidden = true,
                    IsRuntime = false,
                    IsEncrypted = false
                });
            }

            // ToList takes a snapshot of the hidden properties first, so removing items from
            // VirtualMachineTemplateProperties inside ForEach does not change the sequence being
            // walked. Visible properties are kept even when their value is empty.
            machineTemplate.VirtualMachineTemplateProperties.Where(p => p.IsHidden).ToList()
                .ForEach(p =>
                {
                    if (string.IsNullOrEmpty(p.PropertyValue))
                    {
                        machineTemplate.VirtualMachineTemplateProperties.Remove(p);
                    }
                });
        }

        // Queue a workflow operation check for Update Security.
        private static void FireUpdateSecurityWorkflow(Guid templateId, IBusinessSession session)
        {
            // This only adds the operation to the session; it runs after the caller commits.
            WorkflowOperation updateSecOp = new WorkflowOperation
            {
                OperationName = "UpdateTemplateSecurity"
            };

            WorkflowOperationArgument templateArgument = new WorkflowOperationArgument
            {
                Name = "VirtualMachineTemplateId",
                Value = templateId.ToString(),
                WorkflowOperation = updateSecOp
            };

            updateSecOp.WorkflowOperationArguments.Add(templateArgument);

            session.GetRepository<WorkflowOperation>().Add(updateSecOp);
        }

        // Save the groups assigned to the role assignment
        private static void SaveMemberBasedSecurity(BaseTemplate template, IBusinessSession session)
        {
            SecurityModelContext context = session.GetContext<SecurityModelContext>();

            string assignmentName =
                SecurityModelContext.GetTemplateRoleAssignmentName(template.MachineTemplate.VirtualMachineTemplateID);
            // An existing assignment is reused so that repeated saves keep a single assignment per
            // template. A new one is created under the "Template User" role and then renamed to
            // the template-derived name, which is how later lookups find it.
            bool exists = context.RoleAssignmentExists("VMPS",
                "ManagementModel", assignmentName);
            RoleAssignment roleAssignment;
            if (exists)
            {
                roleAssignment = context.GetRoleAssignment("VMPS",
                    "ManagementModel", assignmentName);
            }
            else
            {
                roleAssignment = context.CreateRoleAssignment("VMPS",
                    "ManagementModel", "Template User");
                roleAssignment.Name = assignmentName;
            }

            // TaskData is refreshed on every save, so renaming a template also updates the name
            // stored on its role assignment.
            roleAssignment.TaskData = template.MachineTemplate.VirtualMachineTemplateName;
            context.UpdateObject(roleAssignment);

            // The assignment's members are synchronised to template.Users, which
            // ValidateTemplateUsers has already replaced with the normalised list.
            context.SynchronizeUsersInRoleAssignment(roleAssignment, template.Users);
        }

        // Save the AWS cloud template
        private static void SaveCloud(AmazonCloudTemplate amazonCloudTemplate, IBusinessSession session, bool isNew)
        {
            AmazonModels.AmazonVirtualMachineTemplate amazonVmTemplate = amazonCloudTemplate.AmazonTemplate;
            if (amazonVmTemplate != null)
            {
                // The Amazon record is keyed by the machine template ID, so the ID must be set
                // before this runs on create. When AmazonTemplate is null, no Amazon record is
                // written at all.
                amazonVmTemplate.VirtualMachineTemplateId = amazonCloudTemplate.MachineTemplate.VirtualMachineTemplateID;
                if (isNew)
                {
                    session.GetRepository<AmazonModels.AmazonVirtualMachineTemplate>().Add(amazonVmTemplate);
                }
                else
                {
                    session.GetRepository<AmazonModels.AmazonVirtualMachineTemplate>().Update(amazonVmTemplate);
                }
            }
        }

        // Delete the template
        // Removes the template and the role assignment used to store hte template users
        private static void DeleteTemplate<T>(T template, IBusinessSession session) where T : BaseTemplate
        {
            // Validation comes first, so a missing template or one still used by machines throws
            // before anything is queued for deletion. The caller's Save is then never reached.
            ValidateDeleteTemplate(template, session);
            session.GetRepository<VirtualMachineTemplate>().Delete(template.MachineTemplate);
            SecurityModelContext context = session.GetContext<SecurityModelContext>();
            string assignmentName =
                SecurityModelContext.GetTemplateRoleAssignmentName(template.MachineTemplate.VirtualMachineTemplateID);
            // The assignment is looked up by the same template-derived name used on save, so the
            // template's user list is removed together with the template in the caller's single
            // Save.
            RoleAssignment roleAssignment = context.GetRoleAssignment(
                "VMPS",
                "ManagementModel",
                assignmentName);
            context.DeleteObject(roleAssignment);
        }

        // Validate deleting the template
        private static void ValidateDeleteTemplate<T>(T template, IBusinessSession session) where T : BaseTemplate
        {
            if (template == null || template.MachineTemplate == null)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new[] { ValidationMessages.CannotFindTemplate }
                };
            }

            // RefreshCount asks the data service for the total count of matching machines, so
            // TotalCount reflects every machine built from this template. Any count above zero
            // blocks the delete and reports the count in the message.
            var vms = session.GetRepository<VirtualMachine>()
                .GetAll()
                .Filter(vm => vm.VirtualMachineTemplate.VirtualMachineTemplateID ==
                             template.MachineTemplate.VirtualMachineTemplateID);
            vms.RefreshCount();
            int numMachines = vms.TotalCount;

            if (numMachines > 0)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new[]
                    {
                        string.Format(
                            CultureInfo.CurrentCulture,
                            ValidationMessages.ErrorDeletingTemplate,
                            template.MachineTemplate.VirtualMachineTemplateName,
                            numMachines)
                    }
                };
            }
        }

        // Delete the related snapshot, based on the configuration
        private static void DeleteSnapshotIfNecessary(VirtualTemplate template, IBusinessSession session)
        {
            // A snapshot delete is queued only for linked-clone templates with DeleteSnapshot
            // explicitly true. It also needs both a snapshot ID and a source machine name, and
            // both the machine and the snapshot must be found; otherwise the template is deleted
            // and the snapshot is left alone.
            if (template.Action == TemplateAction.LinkedClone && template.Action.HasValue)
            {
                if (template.DeleteSnapshot == true)
                {
                    int? cloneId = template.CloneSnapshotId;
                    string cloneTemplateName = template.CloneTemplateName;
                    if (cloneId.HasValue && !string.IsNullOrEmpty(cloneTemplateName))
                    {
                        VirtualMachine vm = session.GetRepository<VirtualMachine>()
                            .GetAll().Expand(v => v.VMSnapshots)
                            .Filter(v => v.VirtualMachineName == cloneTemplateName)
                            .FirstOrDefault();

                        // The snapshot is matched by its external snapshot ID among the found
                        // machine's snapshots, and the first match is used.
                        VMSnapshot snapshot = vm != null && vm.VMSnapshots != null
                            ? vm.VMSnapshots.FirstOrDefault(s => s.ExternalSnapshotId == cloneId)
                            : null;

                        if (vm != null && snapshot != null)
                        {
                            WorkflowOperationArgument[] args = new WorkflowOperationArgument[]
                            {
                                new WorkflowOperationArgument() 
                                {
                                    Name = "VirtualMachineId",
                                    Value = vm.VirtualMachineID.ToString()
                                },
                                new WorkflowOperationArgument()
                                {
                                    Name = "evteToSnapshotId",
                                    Value = snapshot.ExternalSnapshotId.ToString(CultureInfo.CurrentCulture)
                                },
                                new WorkflowOperationArgument() 
                                {
                                    Name = "SnapshotName",
                                    Value = snapshot.Name
                                },
                                new WorkflowOperationArgument() 
                                {
                                    Name = "SnapshotId",
                                    Value = snapshot.Id.ToString(CultureInfo.CurrentCulture)
                                }
                            };

                            var ctx = session.GetContext<ManagementModelEntities>();
                            // The operation is added through the ManagementModelEntities context
                            // of the same session, so it is committed by the caller's session.Save
                            // together with the template delete.
                            OperationHelpers.CreateWorkflowOperation(ctx, "DeleteSnapshot", args, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the machine templates based on the given user tasks.
        /// </summary>
        /// <param name="user">Logged in user</param>
        /// <param name="tasks">User tasks.</param>
        /// <returns>Returns the machine templates.</returns>
        private IServerBackedCollection<BaseTemplate> GetMachineTemplates(string user, string[] tasks)
        {
            // A null or empty user opens a session for the current caller. Any other value opens a
            // session on behalf of that user, which is how GetAllAccessibleMachineTemplates lists
            // another user's templates.
            IBusinessSession session = null;
            Tuple<Type, string[]> tuple = new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), tasks);

            try
            {
                session = string.IsNullOrEmpty(user) ? SessionFactory.CreateSession(tuple) :
                    SessionFactory.CreateSessionForUser(user, tuple);

                // Each row is wrapped by ConstructTemplate. A MachineType other than VM, Physical
                // or Cloud projects to null, so consumers can receive null items.
                return session.GetRepository<VirtualMachineTemplate>().GetAll()
                    .Project<BaseTemplate>(t => ConstructTemplate(t));
            }
            catch (DataServiceQueryException ex)
            {
                throw new ServiceValidationException(ex.Message);
            }
        }

        // Save the given Vm template.
        private void SaveTemplate<T>(T template, bool isNew) where T : BaseTemplate
        {
            // Preparation runs before the session is opened and before Add or Update, so the
            // generated "__buildprofile_order" property and the pruned hidden properties are part
            // of what gets persisted. Each save sets the single "__buildprofile_order" entry in
            // the property collection, adding it only when missing; hidden entries with an empty
            // value are pruned afterwards.
            PrepareTemplateForSaving(template);
            IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), GetManageTemplatesUserTasks()));

            VirtualMachineTemplate machineTemplate = template.MachineTemplate;

            // Add or Update templates based on the save mode
            if (isNew)
            {
                session.GetRepository<VirtualMachineTemplate>().Add(machineTemplate);
            }
            else
            {
                session.GetRepository<VirtualMachineTemplate>().Update(machineTemplate);
            }

            AmazonCloudTemplate amazonCloudTemplate = template as AmazonCloudTemplate;
            if (amazonCloudTemplate != null)
            {
                SaveCloud(amazonCloudTemplate, session, isNew);
            }

            // The security refresh for machines already built from this template is only queued as
            // a workflow operation here. It is committed with the template by the Save below
            // rather than run at once.
            if (template.UpdateExistingMachines)
            {
                FireUpdateSecurityWorkflow(machineTemplate.VirtualMachineTemplateID, session);
            }

            // Security is written on both create and update. The role assignment is found by a
            // name derived from the template ID, so on create the ID must already be assigned,
            // which CreateTemplate does before calling here.
            SaveMemberBasedSecurity(template, session);

            // Every Add, Update, workflow operation and role assignment change above is committed
            // by this one Save on the shared session. Nothing is written if an earlier step
            // throws.
            session.Save();
        }

        // Validate the template name.
        private void ValidateTemplateName(BaseTemplate template, IList<string> errors)
        {
            IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(
                typeof(ManagementModelEntities), new string[] { "Enumerate All Templates" }));

            string templateName = template.MachineTemplate.VirtualMachineTemplateName;
            VirtualMachineTemplate virtualMachineTemplate = session.GetRepository<VirtualMachineTemplate>()
                .GetAll().Filter(t => t.VirtualMachineTemplateName == templateName && true).FirstOrDefault();

            // A name match is accepted when it belongs to the same template, so updating a
            // template without renaming it passes. The lookup runs under "Enumerate All Templates"
            // so that names the caller cannot otherwise see are still treated as taken.
            if (virtualMachineTemplate != null &&
                virtualMachineTemplate.VirtualMachineTemplateID != template.MachineTemplate.VirtualMachineTemplateID)
            {
                errors.Add(string.Format(
                    CultureInfo.CurrentCulture,
                    ValidationMessages.TemplateNameNotAvailable, templateName));
            }
        }

        // Validates the users configured for the template
        private void ValidateTemplateUsers(BaseTemplate template, IList<string> errors)
        {
            // An empty or missing user list adds a "users required" error but still goes on to
            // normalisation. Errors thrown by the user service are collected with the others
            // instead of stopping validation.
            List<string> templateUsers = template.Users != null ?
                template.Users.ToList() : new List<string>();
            if (templateUsers == null || templateUsers.Count == 0)
            {
                errors.Add(ValidationMessages.TemplateUsersRequired);
            }

            try
            {
                // On success template.Users is replaced by the normalised list, and that list is
                // what SaveMemberBasedSecurity later writes.
                template.Users = UserService.ValidateAndNormalizeUsers(templateUsers);
            }
            catch (ServiceValidationException svException)
            {
                if (svException.ValidationErrors != null)
                {
                    foreach (var error in svException.ValidationErrors)
                    {
                        errors.Add(error);
                    }
                }
            }
        }

        // Validate the given Vm template.
        private void ValidateTemplate(BaseTemplate template)
        {
            // A missing template or machine template throws at once, since none of the later
            // checks can run without it.
            if (template == null || template.MachineTemplate == null)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new[] { ValidationMessages.CannotFindTemplate }
                };
            }

            var errors = new List<string>();
            VirtualMachineTemplate machineTemplate = template.MachineTemplate;

            // Each maximum is optional: with a null max the matching minimum is not range-checked.
            // When a max is set, the minimum must not exceed it; for example CPUCount 4 with
            // CPUCountMax 2 is rejected.
            if (machineTemplate.CPUCountMax != null)
            {
                if (machineTemplate.CPUCount > machineTemplate.CPUCountMax)
                {
                    errors.Add(ValidationMessages.TemplateCpuInvalid);
                }
            }

            if (machineTemplate.DiskSizeMaxGB != null)
            {
                if (machineTemplate.DiskSize0GB > machineTemplate.DiskSizeMaxGB)
                {
                    errors.Add(ValidationMessages.TemplateDiskSizeInvalid);
                }
            }

            if (machineTemplate.MemoryMaxMB != null)
            {
                if (machineTemplate.MemoryMB > machineTemplate.MemoryMaxMB)
                {
                    errors.Add(ValidationMessages.TemplateMemoryInvalid);
                }
            }

            // The lease must be at least one day, and with a maximum set, LeaseDays must not
            // exceed LeaseDaysMax.
            if (machineTemplate.LeaseDays <= 0)
            {
                errors.Add(ValidationMessages.TemplateLeaseDaysZero);
            }

            if (machineTemplate.LeaseDaysMax != null)
            {
                if (machineTemplate.LeaseDays > machineTemplate.LeaseDaysMax)
                {
                    errors.Add(ValidationMessages.TemplateLeaseDaysInvalid);
                }
            }

            ValidateTemplateUsers(template, errors);
            ValidateTemplateName(template, errors);

            // All rule, user and name errors are gathered and thrown together, so the caller sees
            // every problem at once.
            if (errors.Any())
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = errors
                };
            }
        }

        /// <summary>
        /// Gets the tasks required to manage machine templates.
        /// </summary>
        /// <returns>Returns the array of tasks that are required for managing the templates.</returns>
        private string[] GetManageTemplatesUserTasks()
        {
            // Group rights map to "Manage Templates" and global rights map to "Manage Global
            // Templates". Global rights are tested through the "Manage Groups" role, as
            // CanManageGlobalTemplates shows.
            List<string> tasks = new List<string>();
            if (CanManageGroupTemplates())
            {
                tasks.Add("Manage Templates");
            }
            if (CanManageGlobalTemplates())
            {
                tasks.Add("Manage Global Templates");
            }

            // Having neither right throws here. Every method that builds its session from these
            // tasks therefore fails for such users before touching data.
            if (tasks.Count == 0)
            {
                throw new ServiceValidationException()
                {
                    ValidationErrors = new string[] { ValidationMessages.MachineTemplateInsufficientPrivilegesToManage }
                };
            }
            return tasks.ToArray();
        }

        private T GetExistingTemplate<T>(Guid templateId) where T : BaseTemplate
        {
            IBusinessSession session = SessionFactory.CreateSession(new Tuple<Type, string[]>(
                typeof(ManagementModelEntities),
                GetManageTemplatesUserTasks()));

            VirtualMachineTemplate vmTemplate = session.GetRepository<VirtualMachineTemplate>()
                .GetById(templateId);
            // A template of a different platform type than T gives null through the "as" cast, as
            // does an unknown machine type. In that case no users are loaded and null is returned.
            T baseTemplate = ConstructTemplate(vmTemplate) as T;

            if (baseTemplate != null && baseTemplate.MachineTemplate != null)
            {
                // Find the users
                SecurityModelContext context = session.GetContext<SecurityModelContext>();
                string assignmentName =
                    SecurityModelContext.GetTemplateRoleAssignmentName(baseTemplate.MachineTemplate.VirtualMachineTemplateID);
                // Users come from the members of the template's role assignment, the same one that
                // SaveMemberBasedSecurity writes.
                baseTemplate.Users = context.GetGroupMembersForRoleAssignment(
                    "VMPS",
                    "ManagementModel",
                    assignmentName);
            }

            return baseTemplate;
        }
        #endregion
    }
}

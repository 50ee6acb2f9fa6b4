/*
 * Contract for blueprint management. It lists, creates, updates and deletes virtual, physical and
 * Amazon cloud blueprints, checks whether the caller may manage global or group blueprints, and
 * supplies the option lists a blueprint form is filled from. Most lookups take no user, so an
 * implementation has to find the caller in its own context; GetAllAccessibleMachineTemplates is
 * the only list that takes a user name. Per-kind operations come in matching sets: get an existing
 * blueprint by id, delete it by id, and list its workflows and platform resources. Virtual and
 * Amazon blueprints can also have their resources updated from the blueprint passed in.
 */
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
    /// Manages virtual, physical and cloud blueprints.
    /// </summary>
    public interface ITemplateService
    {
        IServerBackedCollection<BaseTemplate> GetAllMachineTemplates();
        /// <summary>
        /// The accessible variant narrows the full list to the blueprints the named user may reach.
        /// </summary>
        IServerBackedCollection<BaseTemplate> GetAllAccessibleMachineTemplates(string user);
        void CreateTemplate(BaseTemplate baseTemplate);
        void UpdateTemplate(BaseTemplate baseTemplate);
        /// <summary>
        /// Neither check takes a user argument, so each answers for whatever caller the
        /// implementation sees.
        /// </summary>
        bool CanManageGlobalTemplates();
        bool CanManageGroupTemplates();
        IEnumerable<ProvisioningGroupView> GetAvailableProvisioningGroupsForTemplate();
        IEnumerable<HostReservationPolicy> GetAvailableReservationPoliciesForTemplate();
        IEnumerable<ApprovalPolicy> GetAvailableApprovalPoliciesForTemplate();
        /// <summary>
        /// Platform and blueprint-type choices are asked for with a machine type, so they can
        /// differ between virtual, physical and cloud machines.
        /// </summary>
        IEnumerable<InterfaceType> GetAvailablePlatformTypesForTemplate(MachineType machineType);
        IEnumerable<BlueprintTypeT> GetAvailableBlueprintTypesForTemplate(MachineType machineType);
        IEnumerable<GlobalProfile> GetAvailableGlobalProfilesForTemplate();
        /// <summary>
        /// Unlike the other option lists, global profile properties are asked for with the
        /// blueprint being edited.
        /// </summary>
        IEnumerable<GlobalProfileProperty> GetAvailableGlobalProfilePropertiesForTemplate( BaseTemplate baseTemplate);
        IEnumerable<string> GetAvailableUsersForTemplate();
        IEnumerable<MachineOperation> GetAvailableCustomOperationsForTemplate();
        VirtualTemplate GetExistingVirtualTemplate(Guid templateId);
        void DeleteVirtualTemplate(Guid templateId);
        IEnumerable<TemplateAction> GetAvailableVirtualActions(VirtualTemplate virtualTemplate);
        IEnumerable<WorkflowInfo> GetAvailableVirtualWorkflows(VirtualTemplate virtualTemplate);
        IEnumerable<ScvmmModels.VirtualHardDisk> GetAvailableVirtualScvmmHardDisks();
        IEnumerable<ScvmmModels.ISO> GetAvailableVirtualScvmmIsos();
        IEnumerable<ScvmmModels.HardwareProfile> GetAvailableVirtualScvmmHardwareProfiles();
        IServerBackedCollection<ScvmmVMTemplateView> GetAvailableVirtualScvmmTemplates();
        IServerBackedCollection<VirtualMachine> GetAvailableVirtualSnapshotMachines();
        BaseMachine GetMachineWithSnapshots(Guid machineId);
        /// <summary>
        /// Returns nothing, so the refreshed resources can only show on the blueprint passed in or
        /// in the store behind it.
        /// </summary>
        void UpdateVirtualTemplateResources(VirtualTemplate virtualTemplate);
        IServerBackedCollection<VirtualMachine> GetAvailableVirtualVSphereTemplates();
        PhysicalTemplate GetExistingPhysicalTemplate(Guid templateId);
        void DeletePhysicalTemplate(Guid templateId);
        IEnumerable<WorkflowInfo> GetAvailablePhysicalWorkflows(PhysicalTemplate physicalTemplate);
        IEnumerable<UcsModels.ServiceProfileTemplate> GetAvailableServiceProfileTemplates(PhysicalTemplate physicalTemplate);
        IEnumerable<UcsModels.BootPolicy> GetAvailableBootPolicies(PhysicalTemplate physicalTemplate);
        AmazonCloudTemplate GetExistingAmazonCloudTemplate(Guid templateId);
        void DeleteAmazonCloudTemplate(Guid templateId);
        IEnumerable<WorkflowInfo> GetAvailableAmazonCloudWorkflows(AmazonCloudTemplate amazonCloudTemplate);
        IServerBackedCollection<AmazonModels.Image> GetAvailableAmazonImages();
        IEnumerable<AmazonModels.KeyPairSelection> GetAvailableKeyPairSelections();
        IEnumerable<InstanceTypeView> GetAvailableInstanceTypes();
        void UpdateAmazonCloudTemplateResources(AmazonCloudTemplate amazonCloudTemplate);
    }
}

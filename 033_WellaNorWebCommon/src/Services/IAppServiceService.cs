using System;
using System.Collections.Generic;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// AppServiceService provides a wrapper around Repository for accessing the services available
    /// administratively, acting as an administrator on behalf of a user, or acting on behalf of
    /// a user.
    /// </summary>
    public interface IAppServiceService
    {
        /// <summary>
        /// Id is nullable, so callers may pass no id.
        /// </summary>
        AppServiceTemplate GetAppServiceTemplate(int? id);
        VirtualMachine GetAppServiceMachine(Guid appServiceId);
        IServerBackedCollection<VirtualMachine> GetAppServiceComponentMachines(Guid appServiceId);
        /// <summary>
        /// Key and value are both ints; each entry stands for one component to add.
        /// </summary>
        void AddAppServiceComponents(Guid appServiceId, IDictionary<int, int> componentsToAdd);
        /// <summary>
        /// The two flags decide whether component machines are destroyed and whether their volumes
        /// are deleted, or whether the components are only detached.
        /// </summary>
        void RemoveAppServiceComponents(Guid appServiceId, IEnumerable<Guid> componentsToRemove, bool destroyComponentMachines, bool deleteVolumes);
        /// <summary>
        /// The blueprint service is passed in by the caller rather than held by this service.
        /// </summary>
        IEnumerable<AppServiceComponentTemplateModel> GetAppServiceMachineComponentTemplates(VirtualMachine appServiceMachine, AppServiceTemplate appServiceMachineTemplate, IBlueprintService blueprintService);
    }
}

/*
 * Maps a ResourcePool entity to an Id, a name and the owning host's ID, with a view model that
 * adds nothing.
 */
namespace WellaNor.Web.Common.Refactoring.Models
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Refactoring.Models.Validation;

    public class ResourcePoolInputModel : ValidatableObject<ResourcePoolInputModel>
    {
        /// <summary>
        /// Sets no Id, so a model built this way keeps Guid.Empty until binding fills it, unlike
        /// the other models here that have an Id and generate a new one.
        /// </summary>
        public ResourcePoolInputModel()
        {
        }

        internal ResourcePoolInputModel(ResourcePool resourcePool)
        {
            Id = resourcePool.ResourcePoolID;
            Name = resourcePool.ResourcePoolName;
            // HostId is null when the pool has no host.
            HostId = resourcePool.Host?.HostID;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public Guid? HostId { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class ResourcePoolViewModel : ResourcePoolInputModel
    {
        public ResourcePoolViewModel()
        {
        }

        internal ResourcePoolViewModel(ResourcePool resourcePool)
            : base(resourcePool)
        {
        }
    }
}

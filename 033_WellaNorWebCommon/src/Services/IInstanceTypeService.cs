using System.Diagnostics.CodeAnalysis;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// IInstanceTypeService provides all functionality for Instance Types.
    /// </summary>
    public interface IInstanceTypeService
    {
        /// <summary>
        /// Gets all instance types.
        /// </summary>
        /// <returns>List of instance types.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IServerBackedCollection<InstanceTypeView> GetAllInstanceTypes();
        /// <summary>
        /// Gets a instance types by id.
        /// </summary>
        /// <param name="instanceTypeId">instance type id.</param>
        /// <returns>Instance types if the id is not null; otherwise; null</returns>
        InstanceTypeView GetInstanceType(int? instanceTypeId);
        /// <summary>
        /// Creates a instance type.
        /// </summary>
        /// <param name="instanceTypeView">Instance type.</param>
        void CreateInstanceType(InstanceTypeView instanceTypeView);
        /// <summary>
        /// Updates a instance type.
        /// </summary>
        /// <param name="instanceTypeView">Instance type.</param>
        void UpdateInstanceType(InstanceTypeView instanceTypeView);
        /// <summary>
        /// Deletes a instance type by id.
        /// </summary>
        /// <param name="instanceTypeId">instance type id.</param>
        void DeleteInstanceType(int instanceTypeId);
    }
}

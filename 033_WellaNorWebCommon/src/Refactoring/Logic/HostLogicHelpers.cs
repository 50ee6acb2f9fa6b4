using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    /// <summary>
    /// Helper methods for host logic.
    /// </summary>
    internal static class HostLogicHelpers
    {
        /// <summary>
        /// Updates the host with the supplied data.
        /// </summary>
        /// <param name="unitOfWork">The unit of work.</param>
        /// <param name="item">The update data.</param>
        /// <returns>The updated host.</returns>
        internal static Host Update(IUnitOfWork unitOfWork, HostInputModel item)
        {
            // Loads the host, overwrites its core fields and marks it changed; the caller must
            // still commit.
            var host = unitOfWork.GetRepository<Host>().GetById(item.Id);
            UpdateFromModel(host, item);
            unitOfWork.GetRepository<Host>().Update(host);

            // Update custom properties
            var context = unitOfWork.GetContext<ManagementModelEntities>();
            var props = ConvertProperties(item);

            // Custom properties are replaced wholesale: the current ones are loaded and deleted,
            // then every property from the input is added and linked to the host. An empty input
            // list therefore removes all properties.
            context.LoadProperty<Host>(host, h => h.HostProperties);
            foreach (var prop in host.HostProperties)
            {
                context.DeleteObject(prop);
            }

            foreach (var prop in props)
            {
                context.AddToHostProperties(prop);
                context.SetLink<HostProperty>(prop, p => p.Host, host);
            }

            return host;
        }

        /// <summary>
        /// Updates the core host properties with the supplied data.
        /// </summary>
        /// <param name="host">The host to update.</param>
        /// <param name="item">The update data.</param>
        internal static void UpdateFromModel(Host host, HostInputModel item)
        {
            host.HostID = item.Id;
            host.HostName = item.Name;
            host.HostComments = item.Description;
            host.MachineType = (byte)item.HostMachineType;
        }

        /// <summary>
        /// Converts the host input custom properties to host properties.
        /// </summary>
        /// <param name="item">The host input model.</param>
        /// <returns>A list of host properties.</returns>
        private static IList<HostProperty> ConvertProperties(HostInputModel item)
        {
            // Dehydrate runs on the input model before its properties are read, so the values
            // saved are whatever it leaves in item.Properties.
            CustomPropertyMapper.Dehydrate(item);

            return item.Properties.Select(prop => new HostProperty { Id = prop.Id, PropertyName = prop.Name, PropertyValue = prop.Value, IsEncrypted = prop.IsEncrypted, IsRuntime = prop.IsRuntime }).ToList();
        }
    }
}

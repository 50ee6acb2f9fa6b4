/*
 * Provides create, read, update and delete operations for endpoint records whose interface type
 * reports endpoint type 3, mapping ManagementEndpoint entities to and from the Amazon view and
 * input models. Each public method opens its own unit of work from the injected factory and hands
 * the shared entity work to EndpointLogicHelpers. Only the writing operations commit. Create and
 * Update differ from plain endpoint handling only in the property list: ConvertProperties takes
 * the helper's properties, then adds, overwrites or removes the three proxy entries according to
 * the input model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class AmazonEndpointLogic : IBaseLogic<AmazonEndpointViewModel, AmazonEndpointInputModel>
    {
        /// <summary>
        /// Each call asks this factory for a fresh unit of work; none is kept between calls.
        /// </summary>
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public AmazonEndpointLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        #region IBaseLogic<AmazonEndpointViewModel,AmazonEndpointInputModel> Members

        public IEnumerable<AmazonEndpointViewModel> GetAll(params string[] tasks)
        {
            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Keeps only endpoints whose interface type has EndpointType 3.
                var managementEndpoints =
                    from ep in EndpointLogicHelpers.GetAll(unitOfWork)
                    where ep.InterfaceTypeInfo.EndpointType == 3
                    select ep;

                // The query runs here, inside the using block, while the unit of work is still
                // open. The view models are built lazily from this in-memory list each time the
                // result is enumerated.
                var all = managementEndpoints.ToList();

                return
                    all.Select(me =>
                    {
                        return new AmazonEndpointViewModel(me);
                    }
                    );
            }
        }

        public AmazonEndpointViewModel GetById(object id)
        {
            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                ManagementEndpoint managementEndpoint = EndpointLogicHelpers.GetById(unitOfWork, id);
                // An unknown id returns null rather than throwing, so callers must check for null.
                if (managementEndpoint == null)
                {
                    return null;
                }

                return new AmazonEndpointViewModel(managementEndpoint);
            }
        }

        public void Create(AmazonEndpointInputModel item)
        {
            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                // The entity is built from the input model rather than loaded, so the helper gets
                // the caller's values exactly as given.
                ManagementEndpoint managementEndpoint = EndpointLogicHelpers.Convert(item);
                IList<ManagementEndpointProperty> properties = ConvertProperties(item);

                EndpointLogicHelpers.Create(unitOfWork, managementEndpoint, properties);

                // Nothing is saved until this commit. If the helper throws, the unit of work is
                // disposed without committing.
                unitOfWork.Commit();
            }
        }

        public void Update(AmazonEndpointInputModel item)
        {
            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                ManagementEndpoint managementEndpoint = EndpointLogicHelpers.Convert(item);
                IList<ManagementEndpointProperty> properties = ConvertProperties(item);

                EndpointLogicHelpers.Update(unitOfWork, managementEndpoint, properties);

                unitOfWork.Commit();
            }
        }

        public void Delete(AmazonEndpointInputModel item)
        {
            using (IUnitOfWork unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Deleting needs only the entity, so properties are not converted here.
                ManagementEndpoint managementEndpoint = EndpointLogicHelpers.Convert(item);

                EndpointLogicHelpers.Delete(unitOfWork, managementEndpoint);

                unitOfWork.Commit();
            }
        }

        #endregion

        /// <summary>
        /// Starts from the helper's property list and changes only the proxy entries. If
        /// IsProxyServerUsed is true and there is no credential id, address and port are set or
        /// added and any existing __Proxy.CredentialId entry is removed, so a cleared credential
        /// does not remain. If IsProxyServerUsed is false, all three proxy entries are removed,
        /// even when the input still has an address or port.
        /// </summary>
        private static IList<ManagementEndpointProperty> ConvertProperties(AmazonEndpointInputModel item)
        {
            IList<ManagementEndpointProperty> properties = EndpointLogicHelpers.ConvertProperties(item);

            if (item.IsProxyServerUsed)
            {
                SetProperty(properties, "__Proxy.Address", item.ProxyAddress);
                SetProperty(properties, "__Proxy.Port", item.ProxyPort);
                if (item.ProxyCredentialId != null)
                {
                    SetProperty(properties, "__Proxy.CredentialId", item.ProxyCredentialId.ToString());
                }
                else
                {
                    RemoveProperty(properties, "__Proxy.CredentialId");
                }
            }
            else
            {
                RemoveProperty(properties, "__Proxy.Address");
                RemoveProperty(properties, "__Proxy.Port");
                RemoveProperty(properties, "__Proxy.CredentialId");
            }

            return properties;
        }

        /// <summary>
        /// Upserts by exact, case-sensitive name. The first property with that name gets the new
        /// value; otherwise a new property with a fresh Guid id is appended. Any later duplicates
        /// are left as they are.
        /// </summary>
        private static void SetProperty(IList<ManagementEndpointProperty> properties, string name, string value)
        {
            ManagementEndpointProperty property = properties.FirstOrDefault(p => p.Name == name);
            if (property == null)
            {
                property = new ManagementEndpointProperty
                {
                    ManagementEndpointPropertyID = Guid.NewGuid(),
                    Name = name
                };
                properties.Add(property);
            }
            property.Value = value;
        }

        /// <summary>
        /// Removes only the first property with the given name; a name that is absent leaves the
        /// list unchanged.
        /// </summary>
        private static void RemoveProperty(IList<ManagementEndpointProperty> properties, string name)
        {
            ManagementEndpointProperty property = properties.FirstOrDefault(p => p.Name == name);
            if (property != null)
            {
                properties.Remove(property);
            }
        }
    }
}

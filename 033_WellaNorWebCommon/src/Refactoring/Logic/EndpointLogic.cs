/*
 * Exposes management endpoints through view and input models and delegates every data step to
 * EndpointLogicHelpers, with one unit of work per call. Reads use the helpers' eager-loading query
 * or single lookup and wrap the results in EndpointViewModel. Create and Update convert the input
 * into an endpoint plus its property list and pass both to the helper before committing. Delete
 * converts the input and removes the endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    public class EndpointLogic : IBaseLogic<EndpointViewModel, EndpointInputModel>
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public EndpointLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        #region IBaseLogic<EndpointViewModel,EndpointInputModel> Members

        public IEnumerable<EndpointViewModel> GetAll(params string[] tasks)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var endpointQuery = EndpointLogicHelpers.GetAll(uow);

                // ToList runs the helper's query inside the unit of work, and view models are
                // created lazily from that list.
                return endpointQuery.ToList()
                                    .Select(me => new EndpointViewModel(me));
            }
        }

        public EndpointViewModel GetById(object id)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var endpoint = EndpointLogicHelpers.GetById(uow, id);
                // A null result from the helper is passed on to the caller as null.
                if (endpoint == null)
                {
                    return null;
                }
                return new EndpointViewModel(endpoint);
            }
        }

        public void Create(EndpointInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Both conversions happen before the helper call, which links the properties to
                // the endpoint within this unit of work.
                var endpoint = EndpointLogicHelpers.Convert(item);
                var properties = EndpointLogicHelpers.ConvertProperties(item);
                EndpointLogicHelpers.Create(uow, endpoint, properties);
                uow.Commit();
            }
        }

        public void Update(EndpointInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var endpoint = EndpointLogicHelpers.Convert(item);
                var properties = EndpointLogicHelpers.ConvertProperties(item);
                EndpointLogicHelpers.Update(uow, endpoint, properties);
                uow.Commit();
            }
        }

        public void Delete(EndpointInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Delete needs no property list, so only the converted endpoint is passed.
                var endpoint = EndpointLogicHelpers.Convert(item);
                EndpointLogicHelpers.Delete(uow, endpoint);
                uow.Commit();
            }
        }

        #endregion
    }
}

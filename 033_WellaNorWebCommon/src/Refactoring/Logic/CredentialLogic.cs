/*
 * Maps stored ConnectionCredential entities to and from credential view and input models, with a
 * fresh unit of work for every call. Reads eager-load each credential's ManagementEndpoints, and
 * an unknown id yields null. Writes build a new entity through Convert, which encrypts the
 * password with EncryptionHelpers before it reaches the repository, then commit in the same unit
 * of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using CommonServiceLocator;
using WellaNor.Repository;
using System.Linq.Expressions;
using WellaNor.Web.Common.Refactoring.Repositories;
using WellaNor.Web.Common.Refactoring.Models;


namespace WellaNor.Web.Common.Refactoring.Logic
{
    public class CredentialLogic : IBaseLogic<CredentialViewModel, CredentialInputModel>
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public CredentialLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        #region IBaseLogic<CredentialViewModel,CredentialInputModel> Members

        public IEnumerable<CredentialViewModel> GetAll(params string[] tasks)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var credentialRepo = uow.GetRepository<ConnectionCredential>();
                // Expand brings in the endpoints that use each credential. ToList below runs the
                // query before the unit of work closes, and view models are created from that
                // list.
                var credentialQuery = credentialRepo.GetQueryable()
                                                    .Expand(cred => cred.ManagementEndpoints);

                return credentialQuery.ToList()
                                      .Select(cred => new CredentialViewModel(cred));
                
            }
        }

        public CredentialViewModel GetById(object id)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var credentialRepo = uow.GetRepository<ConnectionCredential>();
                var context = uow.GetContext<ManagementModelEntities>();

                var credential = credentialRepo.GetById(id);
                // Returns null for an unknown id before LoadProperty is attempted on it.
                if (credential == null)
                {
                    return null;
                }
                context.LoadProperty(credential, cred => cred.ManagementEndpoints);
                return new CredentialViewModel(credential);
            }

        }

        public void Create(CredentialInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var credential = Convert(item);
                uow.GetRepository<ConnectionCredential>().Create(credential);
                uow.Commit();
            }
        }

        public void Update(CredentialInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var credential = Convert(item);
                uow.GetRepository<ConnectionCredential>().Update(credential);
                uow.Commit();
            }
        }

        public void Delete(CredentialInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var credential = Convert(item);
                uow.GetRepository<ConnectionCredential>().Delete(credential);
                uow.Commit();
            }
        }

        #endregion

        /// <summary>
        /// Unlike the cost profile converters, this copies the id as given and never generates a
        /// new Guid for an empty one. The input password is taken as plain text and encrypted here,
        /// so Update also stores a newly encrypted copy of whatever password the input carries.
        /// </summary>
        private static ConnectionCredential Convert(CredentialInputModel item)
        {
            return new ConnectionCredential
                       {
                           CredentialID = item.Id,
                           CredentialName = item.Name,
                           CredentialDescription = item.Description,
                           UserName = item.UserName,
                           Password = EncryptionHelpers.Encrypt(item.Password)
                       };
        }
    }
}

/*
 * Two near-identical classes handle cost profiles and storage cost profiles. Each maps a stored
 * entity to and from its view and input models. Every public method opens its own unit of work
 * from the injected factory and disposes it before returning. Reads eager-load the profile's
 * related collections, through Expand for lists and LoadProperty for a single profile, so view
 * models are built from data already in memory. Writes turn the input into a new entity through
 * Convert, which supplies a fresh Guid when the input id is empty, then hand it to the repository
 * and commit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using CommonServiceLocator;
using WellaNor.Repository;
using System.Linq.Expressions;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;


namespace WellaNor.Web.Common.Refactoring.Logic
{
    public class CostProfileLogic : IBaseLogic<CostProfileViewModel, CostProfileInputModel>
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public CostProfileLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }
        #region IBaseLogic<CostProfileViewModel,CostProfileInputModel> Members

        /// <summary>
        /// The tasks argument is never read.
        /// </summary>
        public IEnumerable<CostProfileViewModel> GetAll(params string[] tasks)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var costProfileRepository = uow.GetRepository<CostProfile>();

                // Expand asks for Hosts and PhysicalMachines in the same query, so the view model
                // can read them without going back to the store.
                var costProfilesQueryable = costProfileRepository
                                        .GetQueryable()
                                        .Expand(cp => cp.Hosts)
                                        .Expand(cp => cp.PhysicalMachines);

                
                // ToList runs the query while the unit of work is still open. The Select over the
                // resulting list is deferred and creates view models only when the caller
                // enumerates.
                return costProfilesQueryable
                                    .ToList()
                                    .Select(profile => new CostProfileViewModel(profile));
            }
        }

        public CostProfileViewModel GetById(object id)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var costProfileRepository = uow.GetRepository<CostProfile>();
                // The context is fetched so related data can be loaded explicitly on this single
                // entity.
                var context = uow.GetContext<ManagementModelEntities>();

                var costProfile = costProfileRepository.GetById(id);
                // An unknown id returns null before LoadProperty, which needs a real entity to
                // load into.
                if (costProfile == null)
                {
                    return null;
                }
                // Fills both collections on the loaded profile so the view model sees its machines
                // and hosts.
                context.LoadProperty(costProfile, cp => cp.PhysicalMachines);
                context.LoadProperty(costProfile, cp => cp.Hosts);

                return new CostProfileViewModel(costProfile);
            }
        }

        public void Create(CostProfileInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var costProfile = Convert(item);
                uow.GetRepository<CostProfile>().Create(costProfile);
                uow.Commit();
            }
        }

        public void Update(CostProfileInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var costProfile = Convert(item);
                uow.GetRepository<CostProfile>().Update(costProfile);
                uow.Commit();
            }
        }

        public void Delete(CostProfileInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var costProfile = Convert(item);
                uow.GetRepository<CostProfile>().Delete(costProfile);
                uow.Commit();
            }
        }

        #endregion

        /// <summary>
        /// The input id is kept unless it equals Guid.Empty, in which case a new Guid is generated.
        /// An input posted without an id therefore gets a fresh id, while any other id passes
        /// through unchanged. The input's StorageCost is stored in DiskCost.
        /// </summary>
        private static CostProfile Convert(CostProfileInputModel costProfile)
        {
            return new CostProfile
                       {
                           CostProfileID = costProfile.Id == default(Guid) ? Guid.NewGuid() : costProfile.Id,
                           CostProfileName = costProfile.Name,
                           CostProfileDescription = costProfile.Description,
                           CpuCost = costProfile.CpuCost,
                           MemoryCost = costProfile.MemoryCost,
                           DiskCost = costProfile.StorageCost
                       };
        }
    }

    /// <summary>
    /// The StyleCop single-class rule is suppressed so storage cost profiles can share this file.
    /// This class follows the same unit-of-work pattern as CostProfileLogic.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class StorageCostProfileLogic : IBaseLogic<StorageCostProfileViewModel, StorageCostProfileInputModel>
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public StorageCostProfileLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }
        #region IBaseLogic<StorageCostProfileViewModel,StorageCostProfileInputModel> Members

        public IEnumerable<StorageCostProfileViewModel> GetAll(params string[] tasks)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var storageCostProfileRepository = uow.GetRepository<StorageCostProfile>();

                // Only HostToStorages is expanded for storage profiles, and ToList below runs the
                // query before the unit of work is disposed.
                var storageCostProfilesQueryable = storageCostProfileRepository
                                        .GetQueryable()
                                        .Expand(cp => cp.HostToStorages);

                return storageCostProfilesQueryable
                                    .ToList()
                                    .Select(profile => new StorageCostProfileViewModel(profile));
            }
        }

        public StorageCostProfileViewModel GetById(object id)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var storageCostProfileRepository = uow.GetRepository<StorageCostProfile>();
                var context = uow.GetContext<ManagementModelEntities>();

                var storageCostProfile = storageCostProfileRepository.GetById(id);
                if (storageCostProfile == null)
                {
                    return null;
                }
                // Loaded only after the null check, for the same reason as in
                // CostProfileLogic.GetById.
                context.LoadProperty(storageCostProfile, cp => cp.HostToStorages);

                return new StorageCostProfileViewModel(storageCostProfile);
            }
        }

        public void Create(StorageCostProfileInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var storageCostProfile = Convert(item);
                uow.GetRepository<StorageCostProfile>().Create(storageCostProfile);
                uow.Commit();
            }
        }

        public void Update(StorageCostProfileInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var storageCostProfile = Convert(item);
                uow.GetRepository<StorageCostProfile>().Update(storageCostProfile);
                uow.Commit();
            }
        }

        public void Delete(StorageCostProfileInputModel item)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var storageCostProfile = Convert(item);
                uow.GetRepository<StorageCostProfile>().Delete(storageCostProfile);
                uow.Commit();
            }
        }

        #endregion

        /// <summary>
        /// Uses the same empty-id rule as CostProfileLogic.Convert, and StorageCost again maps to
        /// DiskCost. This entity uses the shorter Id, Name and Description property names.
        /// </summary>
        private static StorageCostProfile Convert(StorageCostProfileInputModel costProfile)
        {
            return new StorageCostProfile
                       {
                           Id = costProfile.Id == default(Guid) ? Guid.NewGuid() : costProfile.Id,
                           Name = costProfile.Name,
                           Description = costProfile.Description,
                           DiskCost = costProfile.StorageCost
                       };
        }
    }
}

/*
 * Reads host reservations whose machine type is virtual and wraps them in
 * VirtualReservationViewModel objects, while rejecting every write. Each read opens its own unit
 * of work from the injected factory and disposes it before returning. GetAll expands only stats
 * and provisioning group for the list, whereas GetById expands many related entities for a single
 * reservation.
 */
namespace WellaNor.Web.Common.Refactoring.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Linq.Expressions;
    using WellaNor.ManagementModel;
    using WellaNor.Repository;
    using WellaNor.Web.Common.Refactoring.Models;

    using Repositories;

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification = "Classes are grouped by model type")]
    public class VirtualReservationLogic : IBaseLogic<VirtualReservationViewModel, VirtualReservationInputModel>
    {
        /// <summary>
        /// Shared by all reads; each call creates and disposes a fresh unit of work from it.
        /// </summary>
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public VirtualReservationLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }
        
        public IEnumerable<VirtualReservationViewModel> GetAll(params string[] tasks)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Keeps only reservations whose stored MachineType integer equals the Virtual enum
                // value.
                var toReturn =
                    unitOfWork.GetRepository<HostReservation>().GetQueryable()
                        .Expand(res => res.HostReservationStats).Expand(res => res.ProvisioningGroup).Where(
                            res => res.MachineType == (int)MachineTypeT.Virtual && true);

                // ToList runs the query while the unit of work is still open; the view models are
                // built lazily when the caller enumerates the result.
                return toReturn.ToList().Select(res => new VirtualReservationViewModel(res));
            }
        }

        public VirtualReservationViewModel GetById(object id)
        {
            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // The lambdas passed to Expand are expression trees, so the First() calls inside
                // them are not run here and act as paths into collection elements.
                var toReturn =
                    unitOfWork.GetRepository<HostReservation>().GetQueryable()
                        .Expand(res => res.Host)
                        .Expand(res => res.HostReservationPolicy)
                        .Expand(res => res.HostReservationProperties)
                        .Expand(res => res.HostReservationStats)
                        .Expand(res => res.ProvisioningGroup)
                        .Expand(res => res.Alert.AlertEmailAddresses)
                        .Expand(res => res.Alert.AlertItems)
                        .Expand(res => res.HostReservationToStorages.First().HostToStorage)
                        .Expand(res => res.HostReservationToStorages.First().HostStorageReservationPolicy)
                        .Expand(res => res.HostReservationToStorages.First().HostReservationToStorageStats)
                        .Expand(res => res.HostNicToReservations.First().HostNic)
                        .Expand(res => res.HostNicToReservations.First().StaticIPv4NetworkProfile)
                        .Expand(res => res.ResourcePool).Where(res => res.HostReservationID == id as Guid? && true)
                        .FirstOrDefault();

                // FirstOrDefault yields null when nothing matches, and null is passed on to the
                // caller.
                return toReturn == null ? null : new VirtualReservationViewModel(toReturn);
            }
        }

        /// <summary>
        /// Writes are not supported, so Create, Update and Delete each throw NotSupportedException.
        /// </summary>
        public void Create(VirtualReservationInputModel item)
        {
            throw new NotSupportedException();
        }

        public void Update(VirtualReservationInputModel item)
        {
            throw new NotSupportedException();
        }

        public void Delete(VirtualReservationInputModel item)
        {
            throw new NotSupportedException();
        }
    }
}

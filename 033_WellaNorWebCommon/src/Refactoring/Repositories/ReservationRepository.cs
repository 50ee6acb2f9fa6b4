namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using WellaNor.ManagementModel;

    /// <summary>
    /// ReservationRepository class manages the persistance of reservations in the database.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules", 
        "SA1402:FileMayOnlyContainASingleClass", 
        Justification = "Classes are grouped by model type")]
    public class ReservationRepository : BaseRepository<HostReservation, ManagementModelEntities>,
        IRepository<HostReservation>
    {
        /// <summary>
        /// Initializes a new instance of the ReservationRepository class.
        /// </summary>
        /// <param name="unitOfWork">The unit of work to use for the repository members</param>
        public ReservationRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Gets the reservation identified by the id.
        /// </summary>
        /// <param name="id">The id of a reservation</param>
        /// <returns>A reservation or null if the reservation can not be found by the id</returns>
        public override HostReservation GetById(object id)
        {
            // A reservation id must arrive as a boxed Guid; a string form of the Guid or a null
            // returns null here.
            var reservationId = id as Guid?;
            if (!reservationId.HasValue)
            {
                return null;
            }

            // The match is on HostReservationID, and the first matching reservation comes back, or
            // null when none exists.
            return Context.HostReservations.Where(it => it.HostReservationID == reservationId && true)
                .FirstOrDefault();
        }
    }
}

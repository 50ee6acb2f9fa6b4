/*
 * Maps a host NIC-to-reservation link into a model holding the chosen host network ID and static
 * IPv4 network profile ID. A view-model subclass adds nothing to it.
 */
namespace WellaNor.Web.Common.Refactoring.Models
{
    using System;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Refactoring.Models.Validation;
    using System.Diagnostics.CodeAnalysis;

    public class ReservationNetworkInputModel : ValidatableObject<ReservationNetworkInputModel>
    {
        public ReservationNetworkInputModel()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Always generates a fresh Id rather than copying one from the link, so a mapped network
        /// gets a different Id on each load.
        /// </summary>
        public ReservationNetworkInputModel(HostNicToReservation reservationNetwork)
        {
            Id = Guid.NewGuid();
            // Either ID stays null when its related object is absent.
            if (reservationNetwork.HostNic != null)
            {
                HostNetworkId = reservationNetwork.HostNic.HostNicID;
            }

            if (reservationNetwork.StaticIPv4NetworkProfile != null)
            {
                NetworkProfileId = reservationNetwork.StaticIPv4NetworkProfile.ID;
            }
        }

        public Guid Id { get; set; }

        public Guid? HostNetworkId { get; set; }

        public Guid? NetworkProfileId { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class ReservationNetworkViewModel : ReservationNetworkInputModel
    {
        public ReservationNetworkViewModel()
        {
        }

        public ReservationNetworkViewModel(HostNicToReservation reservationNetwork)
            : base(reservationNetwork)
        {
        }
    }
}

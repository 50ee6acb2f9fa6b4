namespace WellaNor.Web.Common.Models
{
    using WellaNor.ManagementModel;

    /// <summary>
    /// Adds nothing to the base reservation; physical reservations use only the shared
    /// HostReservation properties.
    /// </summary>
    public class PhysicalReservation : BaseReservation
    {
        /// <summary>
        /// Initializes a new instance of the PhysicalReservation class.
        /// A previously created HostReservation that will be used in constructing this object
        /// </summary>
        public PhysicalReservation(HostReservation hostReservation)
            : base(hostReservation)
        {
        }
    }
}

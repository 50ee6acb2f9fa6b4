using System;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Services for managing Reservation Policies.
    /// </summary>
    public class ReservationPolicyService : IReservationPolicyService
    {
        public ReservationPolicyService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        /// <summary>
        /// Session provider.
        /// </summary>
        protected IBusinessSessionFactory SessionFactory { get; set; }

        /// <summary>
        /// Gets a list of all available reservation policies.
        /// </summary>
        /// <param name="tasks">Tasks to include. Defaults to null (i.e., all tasks).</param>
        /// <returns>A list of all available reservation policies.</returns>
        public virtual IServerBackedCollection<HostReservationPolicy> GetAvailableReservationPolicies(string[] tasks)
        {
            // Unlike GetAllProvisioningGroups, a null tasks array is still wrapped in a tuple
            // here, so the session always receives a task tuple.
            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), tasks));
            return session.GetRepository<HostReservationPolicy>().GetAll();
        }

        /// <summary>
        /// Gets a list of all available storage reservation policies.
        /// </summary>
        /// <returns>A list of all available storage reservation policies.</returns>
        public virtual IServerBackedCollection<HostStorageReservationPolicy> GetAvailableStorageReservationPolicies()
        {
            // The session is created without a task tuple, and the collection is returned
            // unexecuted, so the query runs when the caller enumerates it.
            var session = SessionFactory.CreateSession();
            return session.GetRepository<HostStorageReservationPolicy>().GetAll();
        }
    }
}

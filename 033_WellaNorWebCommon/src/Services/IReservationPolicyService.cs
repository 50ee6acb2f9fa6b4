using System;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Lists the reservation policies a user may pick.
    /// </summary>
    public interface IReservationPolicyService
    {
        IServerBackedCollection<HostReservationPolicy> GetAvailableReservationPolicies(string[] tasks);
        IServerBackedCollection<HostStorageReservationPolicy> GetAvailableStorageReservationPolicies();
    }
}

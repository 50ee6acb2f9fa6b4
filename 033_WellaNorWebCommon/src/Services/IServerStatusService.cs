using System;
using System.Linq;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Tells whether the servers behind the portal are online.
    /// </summary>
    public interface IServerStatusService
    {
        ServerStatusModel ServerStatus { get; }
    }
}

/*
 * Reports whether the orchestrator and other DEM servers are running by reading DEM records and
 * counting only those flagged online that pinged within the last five minutes.
 */
using System;
using System.Linq;

using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;

using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Web.Common.Services
{
    public class ServerStatusService : IServerStatusService
    {
        public ServerStatusService(IBusinessSessionFactory sessionFactory)
        {
            this.SessionFactory = sessionFactory;
        }

        public ServerStatusModel ServerStatus
        {
            get
            {
                var model = new ServerStatusModel();
                TimeSpan fiveminutes = new TimeSpan(0, 5, 0);
                var fiveMinutesAgo = DateTime.UtcNow.Subtract(fiveminutes);
                var context = ModelContextFactory.CreateModelContext<RepositoryModelEntities>();
                
                // A server flagged online whose last ping was six minutes ago is excluded, so a
                // stale flag cannot make it count as running.
                var onlineServers = context.DEMs.Where(a => a.IsOnline && a.LastPing > fiveMinutesAgo).ToList();
                // When no server qualifies, both flags stay false.
                model.IsOrchestratorOnline = onlineServers.Any(a => a.IsOrchestrator);
                model.IsDemOnline = onlineServers.Any(a => !a.IsOrchestrator);

                return model;
            }
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }
    }
}

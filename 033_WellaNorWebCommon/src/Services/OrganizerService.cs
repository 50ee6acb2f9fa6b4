/*
 * Supplies host lists for the organizer. Each query runs in a business session created for the
 * management model, with a task list derived from the current user's roles.
 * GetAvailableHostsForOrganizer returns physical hosts that belong to no cluster.
 * GetSelectedHostsForOrganizer returns the hosts whose ids are passed in. Both read the user from
 * HttpContext.Current.
 */
using System;
using System.Collections.Generic;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Utilities;
using WellaNor.ManagementModel;
using System.Security.Principal;
using System.Web;
using System.Linq;
using System.Linq.Expressions;

namespace WellaNor.Web.Common.Services
{
    public class OrganizerService: IOrganizerService
    {
        public OrganizerService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        public virtual IServerBackedCollection<Host> GetAvailableHostsForOrganizer()
        {
            var tasks = GetTasksForUser();

            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), tasks));

            // A host counts as unclustered when its ClusterHost is null. ClusterHost and
            // HostDiscovery are expanded so they come loaded on each returned host.
            return session.GetRepository<Host>().GetAll()
                .Expand(h => h.ClusterHost)
                .Expand(h => h.HostDiscovery)
                .Filter(h => h.MachineType == (byte)MachineTypeT.Physical && h.ClusterHost == null);
        }

        public virtual IServerBackedCollection<Host> GetSelectedHostsForOrganizer(IEnumerable<Guid> hostIds)
        {
            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), GetTasksForUser()));

            // The ids become one "HostID eq id or ..." filter, since the data service takes no
            // Contains over a list; without ids the filter is false.
            var host = Expression.Parameter(typeof(Host), "h");
            Expression matches = Expression.Constant(false);
            foreach (var hostId in hostIds)
            {
                // For ids a and b, the loop builds h => false || h.HostID == a || h.HostID == b.
                matches = Expression.OrElse(matches, Expression.Equal(Expression.Property(host, "HostID"), Expression.Constant(hostId)));
            }

            return session.GetRepository<Host>().GetAll()
                .Filter(Expression.Lambda<Func<Host, bool>>(matches, host));
        }

        /// <summary>
        /// A user without the Enterprise Administration role gets an empty array. An enterprise
        /// administrator gets four fixed tasks plus each of the two optional roles they also hold,
        /// so one who also has only Manage Enterprise Admins gets five tasks.
        /// </summary>
        private static string[] GetTasksForUser()
        {
            var tasks = new List<string>();

            var p = HttpContext.Current.User;
            
            if (p.IsInRole("Enterprise Administration"))
            {
                tasks.Add("Manage Hosts");
                tasks.Add("Manage Enterprise Virtual Machines");
                tasks.Add("Enterprise Administration");
                tasks.Add("Manage Virtual Reservations");
                if (p.IsInRole("Manage Enterprise Admins"))
                    tasks.Add("Manage Enterprise Admins");
                if (p.IsInRole("Manage Any Group Virtual Machine"))
                    tasks.Add("Manage Any Group Virtual Machine");
            }

            return tasks.ToArray();
        }
    }
}

using System;
using System.Web;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Reads the user log entries of the management model.
    /// </summary>
    public interface IUserLogService
    {
        /// <summary>
        /// The log entries of the given user; a null name gives every entry.
        /// </summary>
        IServerBackedCollection<UserLog> GetAllUserLogs(string userName);

        /// <summary>
        /// The number of log entries of the current user.
        /// </summary>
        int GetUserLogsCount();
    }

    public class UserLogService : IUserLogService
    {
        public UserLogService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        public virtual IServerBackedCollection<UserLog> GetAllUserLogs(string userName)
        {
            var logs = SessionFactory.CreateSession().GetRepository<UserLog>().GetAll();
            return userName == null ? logs : logs.Filter(ul => ul.UserName == userName);
        }

        public virtual int GetUserLogsCount()
        {
            var logs = GetAllUserLogs(HttpContext.Current.User.Identity.Name);
            logs.RefreshCount();
            return logs.TotalCount;
        }
    }
}

using System;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// Provide functionality to create and interact with <see cref="IBusinessSession"/> instances.
    /// </summary>
    public interface IBusinessSessionFactory
    {
        /// <summary>
        /// Creates a business session with the given tasks loaded into the gateway. Tasks should include "Roles" to
        /// get the user's role information, "WriteChanges" to allow the session to save.
        /// </summary>
        /// <param name="contextTasks"></param>
        /// <returns></returns>
        IBusinessSession CreateSession(params Tuple<Type, string[]>[] contextTasks);
        /// <summary>
        /// Creates a business session with the given tasks loaded into the gateway. Cannot use the "Roles" task and should not include other tasks that require user context. Tasks should include "WriteChanges" to allow the session to save.
        /// </summary>
        /// <param name="userName">The user on whom to impersonate</param>
        /// <param name="contextTasks"></param>
        /// <returns></returns>
        IBusinessSession CreateSessionForUser(string userName, params Tuple<Type, string[]>[] contextTasks);
    }
}

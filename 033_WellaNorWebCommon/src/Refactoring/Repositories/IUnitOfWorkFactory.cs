using System;

namespace WellaNor.Web.Common.Refactoring.Repositories
{
    /// <summary>
    /// Both methods take optional context tasks, each pairing a type with an array of strings, so
    /// callers may pass none.
    /// </summary>
    public interface IUnitOfWorkFactory
    {
        /// <summary>
        /// Creates Unit of work using the current web context.
        /// </summary>
        IUnitOfWork CreateUnitOfWork(params Tuple<Type, string[]>[] contextTasks);

        /// <summary>
        /// Creates a unit of work for the given user.
        /// </summary>
        IUnitOfWork CreateUnitOfWorkForUser(string userName, params Tuple<Type, string[]>[] contextTasks);


    }
}

namespace WellaNor.Web.Common.Refactoring.Repositories
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Unity;

    /// <summary>
    /// UnitOfWorkFactory class 
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules", 
        "SA1402:FileMayOnlyContainASingleClass", 
        Justification = "Classes are grouped by model type")]
    public class UnitOfWorkFactory : IUnitOfWorkFactory
    {
        /// <summary>
        /// The container is handed to every unit of work created here, so it must stay valid for as
        /// long as those units are in use.
        /// </summary>
        private IUnityContainer container;

        /// <summary>
        /// Initializes a new instance of the UnitOfWorkFactory class.
        /// </summary>
        /// <param name="container">The container to resolve services used in the factory CreateUnitOfWork</param>
        public UnitOfWorkFactory(IUnityContainer container)
        {
            // No null check is made here, so a null container only shows up later, when a unit of
            // work uses it.
            this.container = container;
        }

        #region IUnitOfWorkFactory implemetation
        /// <summary>
        /// Creates a new unit of work, call this method when performing read-only operations
        /// </summary>
        /// <returns>A reference to a unit of work</returns>
        public IUnitOfWork CreateUnitOfWork(params Tuple<Type, string[]>[] contextTasks)
        {
            // The null user name marks a unit of work that is not bound to any user; the context
            // tasks are passed on as given, and an empty array is allowed.
            return new UnitOfWork(this.container, null, contextTasks);
        }

        /// <summary>
        /// Creates a unit of work for a given user, this method should be used when you need to generate content based on user
        /// permissions
        /// </summary>
        /// <param name="userName">A user name of the user to generate content for</param>
        /// <returns>A reference to a unit of work</returns>
        public IUnitOfWork CreateUnitOfWorkForUser(string userName, params Tuple<Type, string[]>[] contextTasks)
        {
            // The user name is passed through unchecked, so a null value produces the same kind of
            // unit as CreateUnitOfWork.
            return new UnitOfWork(this.container, userName, contextTasks);
        }

        #endregion
    }
}

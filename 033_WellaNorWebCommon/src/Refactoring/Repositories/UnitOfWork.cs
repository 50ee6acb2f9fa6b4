using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ServiceModel;
using WellaNor.Repository;
using Unity;
using Unity.Resolution;
using CommonServiceLocator;

namespace WellaNor.Web.Common.Refactoring.Repositories
{
    /// <summary>
    /// One unit holds at most one context per context type.
    /// </summary>
    public class UnitOfWork : IUnitOfWork, IDisposable
    {
        IUnityContainer container;
        IDictionary<Type, RepositoryServiceContext> contexts;
        string userName;
        IDictionary<Type, string[]> contextTasks;

        public UnitOfWork(IUnityContainer container, string userName, params Tuple<Type, string[]>[] contextTasks)
        {
            this.container = container;
            contexts = new Dictionary<Type, RepositoryServiceContext>();
            this.userName = userName;
            this.contextTasks = new Dictionary<Type, string[]>();
            // Passing null for the params array leaves every context without tasks.
            if (contextTasks != null)
            {
                foreach (var ct in contextTasks)
                {
                    // A type listed twice keeps the task list from its last tuple.
                    this.contextTasks[ct.Item1] = ct.Item2;
                }
            }
        }

        /// <summary>
        /// Retrieves a particular context by context type
        /// </summary>
        /// <typeparam name="TContext">The type of the context</typeparam>
        /// <returns>A query service context of the specified type</returns>
        public TContext GetContext<TContext>() where TContext : RepositoryServiceContext
        {
            var type = typeof(TContext);
            // If a context of this type already exists, return it
            if (contexts.ContainsKey(type))
            {
                return (TContext)contexts[type];
            }
            // Create a new context of the specified type and add it to the collection
            string[] tasks = contextTasks.ContainsKey(type) ? contextTasks[type] : new string[] {};
            // With no user name the context comes from the current web request, so
            // HttpContext.Current must be set; otherwise it is built for the named user.
            var context = userName == null ? HttpContext.Current.GetServiceContext<TContext>(tasks) : ModelContextFactory.CreateModelContext<TContext>(userName, tasks);
            contexts[typeof(TContext)] = context;
            return context;
        }

        /// <summary>
        /// Commits the changes in every existing context.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Commit()
        {
            try
            {
                foreach (var context in contexts.Values)
                {
                    context.SaveChanges();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public IRepository<TItem> GetRepository<TItem>()
        {
            // The override name must match the repository constructor's parameter name, so that
            // this unit is injected and its contexts are shared.
            return container.Resolve<IRepository<TItem>>(new ParameterOverride("unitOfWork", this));
        }

        /// <summary>
        /// Releases the contexts and the context task dictionary
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Take this object off the finalization queue to prevent finalization code from
            // executing a second time.
            GC.SuppressFinalize(this);
        }

        // called only by above Dispose methods - to clean up managed resources
        protected virtual void Dispose(bool disposing)
        {
            // After this the unit must not be used again.
            contexts = null;
            contextTasks = null;
        }
    }
}

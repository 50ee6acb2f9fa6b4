using System;
using WellaNor.Repository;
using Unity;

namespace WellaNor.Cdk.Tooling.Repositories
{
    /// <summary>
    /// Creates units of work over the repository models: the context addresses the model's data
    /// service under the given repository root (root + "Data/&lt;Model&gt;.svc"), or under the
    /// configured "repositoryAddress" when no root is given.
    /// </summary>
    public class UnitOfWorkFactory : IUnitOfWorkFactory
    {
        private readonly IUnityContainer container;

        public UnitOfWorkFactory(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        public IUnitOfWork<TContext> CreateUnitOfWork<TContext>(params string[] tasks) where TContext : RepositoryServiceContext
        {
            return CreateUnitOfWork<TContext>(null, tasks);
        }

        /// <summary>
        /// The tasks given, if any, go with every request in the "Tasks" header.
        /// </summary>
        public IUnitOfWork<TContext> CreateUnitOfWork<TContext>(string relativeRootRepositoryAddress, params string[] tasks) where TContext : RepositoryServiceContext
        {
            var context = ModelContextFactory.CreateModelContext<TContext>(ModelContextFactory.GetModelDataUri(typeof(TContext).Name, relativeRootRepositoryAddress));
            if (tasks != null && tasks.Length > 0)
            {
                var taskList = string.Join(",", tasks);
                context.SendingRequest += (sender, e) => e.RequestHeaders["Tasks"] = taskList;
            }

            return new UnitOfWork<TContext>(container, context);
        }
    }
}

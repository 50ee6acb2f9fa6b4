/*
 * Drives the data service host factory's non-public generator for each built-in model. It builds
 * in memory the Model row the generator reads: one entity entry per queryable set of the model's
 * context class. The generator must return a compiled type named after the model.
 */
using System;
using System.Linq;
using System.Reflection;
using WellaNor.Common.Entity;
using WellaNor.Repository.Runtime.CoreModel;
using WellaNor.Repository.Runtime.RepositoryModel;
using WellaNor.Repository.Runtime.SecurityModel;
using WellaNor.Repository.Runtime.TrackingModel;
using Xunit;

namespace WellaNor.Repository.Runtime.Tests
{
    public class DataServiceGenerationTests
    {
        /// <summary>
        /// RepositoryDataServiceHostFactory.GenerateServiceType (what activating "Data/&lt;model&gt;.svc"
        /// runs) writes and compiles the service of each built-in model, over every set of its context.
        /// </summary>
        [Theory]
        [InlineData(typeof(RepositoryModelEntities), "RepositoryModel")]
        [InlineData(typeof(SecurityModelContext), "SecurityModel")]
        [InlineData(typeof(TrackingModelEntities), "TrackingModel")]
        [InlineData(typeof(CoreModelEntities), "CoreModel")]
        public void GeneratedServiceOfBuiltInModelCompiles(Type context, string name)
        {
            // The model as RepositoryRuntime loads it: attached to the repository's context.
            EntityResources.Register();
            var repository = new RepositoryModelEntities(ConnectionFactory.GetEntityFrameworkConnectionString("RepositoryModel.RepositoryModelEntities", "Data Source=."));
            var model = Model.CreateModel(1, name, string.Empty);
            repository.Models.Attach(model);
            model.ClrType = ClrType.CreateClrType(1, context.AssemblyQualifiedName, context.Namespace);
            int id = 0;
            // Only generic properties assignable to IQueryable count as entity sets. The set's
            // first generic argument gives the entity's name and namespace, and ids run 1, 2, 3
            // because the counter is raised before use.
            foreach (var set in context.GetProperties().Where(p => p.PropertyType.IsGenericType && typeof(IQueryable).IsAssignableFrom(p.PropertyType)))
            {
                var entityType = set.PropertyType.GetGenericArguments()[0];
                model.Entities.Add(RepositoryEntity.CreateRepositoryEntity(++id, entityType.Name, set.Name, entityType.Namespace));
            }

            // A context with no matching set would leave id at 0, and the generator would be tried
            // on an empty model.
            Assert.NotEqual(0, id);
            var factory = typeof(Model).Assembly.GetType("WellaNor.Repository.Runtime.ServiceModel.Activation.RepositoryDataServiceHostFactory");
            var generate = factory.GetMethod("GenerateServiceType", BindingFlags.NonPublic | BindingFlags.Static);
            // The method is static, so Invoke takes null as its target; a model named CoreModel
            // must come back as a type named CoreModelDataService.
            var service = (Type)generate.Invoke(null, new object[] { model });
            Assert.Equal(name + "DataService", service.Name);
        }
    }
}

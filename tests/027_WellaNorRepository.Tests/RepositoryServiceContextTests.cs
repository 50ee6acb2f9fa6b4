/*
 * Tests ModelContextFactory contexts for the repository model against the shared
 * RepositoryStandIn. The first test adds models and entities, links them, and saves; it then
 * reloads them with Expand and a filter, attaches entities, deletes one, and verifies the result.
 * The second test checks how a failed key lookup behaves. Each step uses a fresh context, so
 * results come from the service rather than from what the writing context already tracks.
 */
using System;
using System.Data.Services.Client;
using System.Linq;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Repository.StandIn;
using Xunit;

namespace WellaNor.Repository.Tests
{
    public class RepositoryServiceContextTests
    {
        private readonly RepositoryStandIn repository = SharedRepository.Instance;

        private static RepositoryModelEntities NewContext()
        {
            return ModelContextFactory.CreateModelContext<RepositoryModelEntities>();
        }

        [Fact]
        public void FactoryContextAddsQueriesLinksAndDeletesEntities()
        {
            var context = NewContext();
            // Trailing slashes are trimmed, so ".../MetaModel" and ".../MetaModel/" compare as
            // equal.
            Assert.Equal(repository.GetServiceUri("MetaModel").ToString().TrimEnd('/'), context.BaseUri.ToString().TrimEnd('/'));

            var model = new Model { Name = "ManagementModel" };
            var machines = new RepositoryEntity { Name = "VirtualMachine", EntitySetName = "VirtualMachines" };
            var hosts = new RepositoryEntity { Name = "Host", EntitySetName = "Hosts" };
            context.AddToModels(model);
            context.AddToModels(new Model { Name = "TrackingModel" });
            context.AddToRepositoryEntities(machines);
            context.AddToRepositoryEntities(hosts);
            context.AddLink(model, m => m.Entities, machines);
            context.AddLink(model, m => m.Entities, hosts);
            // SetLink records the reverse reference from entity to model, alongside the AddLink
            // calls above.
            context.SetLink(machines, e => e.Model, model);
            context.SaveChanges();

            // The filter runs on the service; the expand path goes through the collection to each element's Model.
            var work = NewContext();
            // ToList runs the query on the service; Single then requires exactly one model with
            // that name.
            var loaded = work.Models.Expand(m => m.Entities.First().Model).Where(m => m.Name == "ManagementModel").ToList().Single();
            Assert.Equal(new[] { "Host", "VirtualMachine" }, loaded.Entities.Select(e => e.Name).OrderBy(n => n).ToArray());
            // Identity resolution makes the expanded Model the same instance as the loaded model.
            Assert.Same(loaded, loaded.Entities.Single(e => e.Name == "VirtualMachine").Model);

            // Attaching what the context already tracks is a no-op, not a second attach.
            work.AttachIfNeeded(RepositoryModelEntities.ModelsEntitySetName, loaded);
            var detached = new Model { Id = 99, Name = "Detached" };
            // The detached model is attached by the first call; the second call finds it already
            // tracked.
            work.AttachIfNeeded(RepositoryModelEntities.ModelsEntitySetName, detached);
            work.AttachIfNeeded(RepositoryModelEntities.ModelsEntitySetName, detached);
            Assert.Equal(EntityStates.Unchanged, work.GetEntityDescriptor(detached).State);
            // Exactly one descriptor, showing that the repeated call added nothing.
            Assert.Equal(1, work.Entities.Count(d => d.Entity == detached));

            var host = loaded.Entities.Single(e => e.Name == "Host");
            // The link is removed and the entity deleted, and both changes go out in a single
            // save.
            work.DeleteLink(loaded, m => m.Entities, host);
            work.DeleteObject(host);
            work.SaveChanges();

            var check = NewContext();
            Assert.Equal("VirtualMachine", check.Models.Expand(m => m.Entities).Where(m => m.Name == "ManagementModel").ToList().Single().Entities.Single().Name);
            // No row with the Hosts entity set name is left on the service.
            Assert.Empty(check.RepositoryEntities.Where(e => e.EntitySetName == "Hosts").ToList());
        }

        [Fact]
        public void MissingEntityIsIgnoredOnlyWhenTheContextSaysSo()
        {
            var context = NewContext();
            var model = new Model { Name = "SecurityModel" };
            context.AddToModels(model);
            context.SaveChanges();

            // A lookup by key of an entity the service does not have answers "not found".
            var ignoring = NewContext();
            ignoring.IgnoreResourceNotFoundException = true;
            // With the flag set, the not-found answer becomes an empty result, so FirstOrDefault
            // returns null.
            Assert.Null(ignoring.Models.Where(m => m.Id == 4242).FirstOrDefault());

            var strict = NewContext();
            var error = Assert.Throws<DataServiceQueryException>(() => strict.Models.Where(m => m.Id == 4242).FirstOrDefault());
            // The 404 comes from the service's response carried by the exception.
            Assert.Equal(404, error.Response.StatusCode);
            // The same strict context still answers an ordinary lookup after the failed one.
            Assert.Equal("SecurityModel", strict.Models.Where(m => m.Id == model.Id).FirstOrDefault().Name);
        }
    }
}

/*
 * Runs the StateOperation property helpers against a RepositoryStandIn that is started for each
 * test and disposed after it. Every step uses a fresh ManagementModelEntities context, so reads
 * come from the service and not from objects a context already tracks. The test seeds two
 * execution states and one operation. It then adds, reads back and deletes properties across
 * separate contexts.
 */
using System;
using System.Linq;
using WellaNor.Repository;
using WellaNor.Repository.StandIn;
using Xunit;

// Mono 6.8 (arm64) can crash (SIGSEGV while loading types or references) when the test classes,
// all started at once on their own threads, load them at the same moment: they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WellaNor.ManagementModel.Tests
{
    public class StateOperationTests : IDisposable
    {
        private readonly RepositoryStandIn repository = new RepositoryStandIn();

        /// <summary>
        /// xUnit makes a new instance per test, so each test starts and disposes its own
        /// repository.
        /// </summary>
        public StateOperationTests()
        {
            repository.Start();
        }

        public void Dispose()
        {
            repository.Dispose();
        }

        private ManagementModelEntities NewContext()
        {
            return ModelContextFactory.CreateModelContext<ManagementModelEntities>(repository.GetServiceUri("ManagementModel"));
        }

        private StateOperation LoadOperation(int id)
        {
            // Expand brings StateOperationProperties back in the same query, so the operation
            // arrives with its properties. Single throws when the id matches no row or several.
            return NewContext().StateOperations.Expand(o => o.StateOperationProperties).Where(o => o.Id == id).ToList().Single();
        }

        [Fact]
        public void OperationPropertiesAreAddedLinkedReadBackAndDeleted()
        {
            var setup = NewContext();
            setup.AddToStateOperationExecutionStates(new StateOperationExecutionState { Id = 1, Name = "ReconfigureVM.Pending" });
            setup.AddToStateOperationExecutionStates(new StateOperationExecutionState { Id = 2, Name = "ReconfigureVM.Canceled" });
            setup.AddToStateOperations(new StateOperation { Id = 7, SummaryText = "Memory 2048 MB" });
            setup.SaveChanges();

            // The lookup by name filters on the service.
            var work = NewContext();
            Assert.Equal(2, StateOperationExecutionState.Get(work, "ReconfigureVM.Canceled").Id);
            Assert.Throws<InvalidOperationException>(() => StateOperationExecutionState.Get(work, "ReconfigureVM.Unknown"));

            // A new property is added to the context and linked to its operation.
            var operation = work.StateOperations.Expand(o => o.StateOperationProperties).Where(o => o.Id == 7).ToList().Single();
            operation.AddProperty(work, "RequestReason", "needs more memory");
            // The two trailing true arguments are expected to set IsRuntime and IsHidden, which
            // the last assertion checks on the stored property.
            operation.AddProperty(work, "WorkflowScheduleId", 12, true, true);
            work.SaveChanges();
            // A name the operation already holds is refused with InvalidOperationException, even
            // after the first value was saved.
            Assert.Throws<InvalidOperationException>(() => operation.AddProperty(work, "RequestReason", "again"));

            var stored = LoadOperation(7);
            Assert.Equal("needs more memory", stored.GetPropertyValue("RequestReason"));
            // The generic overload converts the stored value back to int. The overload with a
            // default returns that default ("none") for a missing name.
            Assert.Equal(12, stored.GetPropertyValue<int>("WorkflowScheduleId"));
            Assert.Equal("none", stored.GetPropertyValue("Missing", "none"));

            var delete = NewContext();
            var reason = delete.StateOperations.Expand(o => o.StateOperationProperties).Where(o => o.Id == 7).ToList().Single()
                .StateOperationProperties.Single(p => p.PropertyName == "RequestReason");
            // The delete goes through a context that loaded the property itself, since
            // DeleteObject acts on an entity that context tracks.
            delete.DeleteObject(reason);
            delete.SaveChanges();

            var remaining = LoadOperation(7).StateOperationProperties;
            Assert.Equal(new[] { "WorkflowScheduleId" }, remaining.Select(p => p.PropertyName).ToArray());
            Assert.True(remaining[0].IsRuntime && remaining[0].IsHidden);
        }
    }
}

/*
 * Tests the tenant tree helpers on UcsModelEntities against a RepositoryStandIn started for each
 * test. CreateTenant is expected to make or reuse the controller's root tenant and hang the new
 * tenant below it. DeleteTenant is expected to remove a tenant with all its descendants and leave
 * unrelated tenants alone. Results are read through new contexts so they reflect what the service
 * stored.
 */
using System;
using System.Linq;
using WellaNor.Repository;
using WellaNor.Repository.StandIn;
using WellaNor.UcsModel;
using Xunit;

namespace WellaNor.UcsModel.Tests
{
    public class TenantTests : IDisposable
    {
        private readonly RepositoryStandIn repository = new RepositoryStandIn();

        public TenantTests()
        {
            repository.Start();
        }

        public void Dispose()
        {
            repository.Dispose();
        }

        private UcsModelEntities NewContext()
        {
            return ModelContextFactory.CreateModelContext<UcsModelEntities>(repository.GetServiceUri("UcsModel"));
        }

        /// <summary>
        /// The controller is saved first, so CreateTenant links tenants to an entity the service
        /// already holds.
        /// </summary>
        private PhysicalController AddController(UcsModelEntities context)
        {
            var controller = new PhysicalController { PhysicalControllerID = Guid.NewGuid(), Model = "UCS 6120" };
            context.AddToPhysicalControllers(controller);
            context.SaveChanges();
            return controller;
        }

        [Fact]
        public void CreateTenantMakesTheControllersRootTenantAndHangsTheNewTenantBelowIt()
        {
            var context = NewContext();
            var controller = AddController(context);

            var tenant = new Tenant { Dn = UcsModelConstants.WellaNorTenantDN, Name = UcsModelConstants.WellaNorTenantName, Level = TenantLevel.Level1 };
            context.CreateTenant(tenant, controller);
            context.SaveChanges();

            var check = NewContext();
            // Both Expands are needed to compare the Parent and PhysicalController ids. The count
            // of 2 is the created root plus the new tenant.
            var tenants = check.Tenants.Expand(t => t.Parent).Expand(t => t.PhysicalController).ToList();
            Assert.Equal(2, tenants.Count);
            var root = tenants.Single(t => t.Dn == UcsModelConstants.RootTenantDN);
            Assert.Equal(TenantLevel.RootLevel, root.Level);
            Assert.Equal(controller.PhysicalControllerID, root.PhysicalController.PhysicalControllerID);
            var created = tenants.Single(t => t.Dn == "org-root/org-WellaNor");
            Assert.Equal(root.Id, created.Parent.Id);

            // A second tenant on the same controller reuses that root.
            context.CreateTenant(new Tenant { Dn = "org-root/org-Other", Name = "Other", Level = TenantLevel.Level1 }, controller);
            context.SaveChanges();
            // Exactly one root row after the second CreateTenant shows that the existing root was
            // found rather than added again.
            Assert.Single(NewContext().Tenants.Where(t => t.Dn == UcsModelConstants.RootTenantDN).ToList());
        }

        [Fact]
        public void DeleteTenantRemovesTheTenantAndAllItsDescendants()
        {
            var context = NewContext();
            var root = new Tenant { Dn = "org-root", Name = "root" };
            var child = new Tenant { Dn = "org-root/org-a", Name = "a", Level = 1 };
            var grandChild = new Tenant { Dn = "org-root/org-a/org-b", Name = "b", Level = 2 };
            // other has no link to root, so it must survive the delete.
            var other = new Tenant { Dn = "org-other", Name = "other" };
            foreach (var tenant in new[] { root, child, grandChild, other })
            {
                context.AddToTenants(tenant);
            }
            // The links record the parent-child chain on the service. This chain is what
            // DeleteTenant has to follow down to grandChild.
            context.AddLink(root, t => t.Children, child);
            context.AddLink(child, t => t.Children, grandChild);
            context.SaveChanges();

            var work = NewContext();
            // The root is loaded in a fresh context without its Children, so DeleteTenant must
            // find the descendants itself. No SaveChanges follows, so the removal is expected to
            // reach the service within the call.
            work.DeleteTenant(work.Tenants.Where(t => t.Dn == "org-root").ToList().Single());

            Assert.Equal(new[] { "org-other" }, NewContext().Tenants.ToList().Select(t => t.Dn));
        }
    }
}

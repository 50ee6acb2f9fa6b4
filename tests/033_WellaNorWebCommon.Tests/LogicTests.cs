/*
 * Tests three behaviours of the portal. A "not equal" date filter on the grid keeps only the rows
 * of other days. Renaming an enterprise group or an approval group moves its members to scopes
 * under the new name. A linked-clone blueprint caps its machine count. The lazy Security field
 * seeds roles and identities once per process in the shared repository, and each group test forces
 * it before building its logic. Random group names let runs share that repository without
 * clashing, and every unit of work acts for a fixed seeded user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using Unity;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Refactoring.Logic;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;
using Xunit;

namespace WellaNor.Web.Common.Tests
{
    public class LogicTests
    {
        [Fact]
        public void NotEqualDateFilterOfTheGridKeepsTheRowsOfOtherDays()
        {
            var day = new DateTime(2020, 3, 4);
            // Hours −1, 0, 13.5 and 24 give logs 0 to 3. Only logs 1 and 2 fall within the day, so
            // the not-equal filter keeps log 0 (the evening before) and log 3 (the next midnight).
            var logs = new[] { -1.0, 0, 13.5, 24 }
                .Select((hours, i) => new UserLog { UserLogId = i, Message = "log " + i, Timestamp = day.AddHours(hours) })
                .AsQueryable();
            // The projection runs after filtering, so the result data holds message strings rather
            // than logs.
            var collection = ServerBackedCollectionFactory.Create(logs).Project(log => log.Message);

            var request = new DataSourceRequest { Page = 1, PageSize = 10 };
            request.Filters.Add(new FilterDescriptor("Timestamp", FilterOperator.IsNotEqualTo, day));

            Assert.Equal(new[] { "log 0", "log 3" }, collection.ToDataSourceResult(request).Data.Cast<string>().ToArray());
        }

        /// <summary>
        /// The portal's units of work act for the user of the web request; here they act for a named user.
        /// </summary>
        private sealed class UserUnitOfWorkFactory : IUnitOfWorkFactory
        {
            /// <summary>
            /// Every call is delegated to this factory; the only change is which user the plain
            /// call acts for.
            /// </summary>
            private readonly UnitOfWorkFactory factory;

            public UserUnitOfWorkFactory(IUnityContainer container)
            {
                factory = new UnitOfWorkFactory(container);
            }

            public IUnitOfWork CreateUnitOfWork(params Tuple<Type, string[]>[] contextTasks)
            {
                // No web request supplies a user here, so the plain call acts for the first seeded
                // account.
                return factory.CreateUnitOfWorkForUser(@"CORP\alice", contextTasks);
            }

            public IUnitOfWork CreateUnitOfWorkForUser(string userName, params Tuple<Type, string[]>[] contextTasks)
            {
                return factory.CreateUnitOfWorkForUser(userName, contextTasks);
            }
        }

        /// <summary>The roles the groups' scopes are given and the users (known by name, as no directory resolves them), stored once in the stand-in.</summary>
        private static readonly Lazy<SecurityModelContext> Security = new Lazy<SecurityModelContext>(() =>
        {
            // Reading Instance starts the repository and writes the address setting file, which
            // must happen before the first context reads that setting.
            _ = SharedRepository.Instance;
            var security = ModelContextFactory.CreateModelContext<SecurityModelContext>(@"CORP\alice");
            foreach (var role in new[] { "VMPS/Enterprise Administrator", "VMPS/Approver", "UcsModel/Manage Blueprint", "Amazon/User With UI Access", "ScvmmModel/Manage Blueprint", "VCloudModel/Manage Blueprint" })
            {
                // Each entry splits at '/' into application and role name, for example
                // "VMPS/Approver" gives application VMPS and role Approver.
                security.AddToRoleDefinitions(new RoleDefinition { ApplicationName = role.Split('/')[0], Name = role.Split('/')[1] });
            }
            foreach (var user in new[] { @"CORP\alice", @"CORP\bob" })
            {
                // The account name serves as both Sid and Name.
                security.AddObject("Identities", new Identity { Sid = user, Name = user });
            }
            // One save commits all roles and identities; Lazy runs this once, however many tests
            // read it.
            security.SaveChanges();
            return security;
        });

        private static string[] ScopesNamed(string name)
        {
            // The name filter runs as a query; the projection to application names runs in memory
            // after ToList.
            return ModelContextFactory.CreateModelContext<SecurityModelContext>(@"CORP\alice").Scopes.Where(s => s.Name == name).ToList().Select(s => s.ApplicationName).ToArray();
        }

        [Fact]
        public void RenamedEnterpriseGroupKeepsItsAdministratorsInScopesOfTheNewName()
        {
            // Forces the seeding before the logic needs the roles and users.
            GC.KeepAlive(Security.Value);
            var container = new UnityContainer();
            // The unit of work built from this container resolves the group repository registered
            // here.
            container.RegisterType<IRepository<EnterpriseAdminGroup>, EnterpriseGroupRepository>();
            var logic = new EnterpriseGroupLogic(new UserUnitOfWorkFactory(container));
            // Six hex characters of a new GUID keep the names of repeated runs apart in the shared
            // repository.
            var oldName = "eg-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var group = new EnterpriseGroupInputModel { Id = Guid.NewGuid(), Name = oldName, Description = "", Administrators = new List<string> { @"CORP\alice" } };
            logic.Create(group);

            group.Name = oldName + "-renamed";
            group.Administrators = new List<string> { @"CORP\bob" };
            logic.Update(group);

            Assert.Equal(new[] { @"CORP\bob" }, logic.GetById(group.Id).Administrators);
            // The seeded roles span five application names, and five scopes are expected under the
            // new name and none under the old.
            Assert.Equal(5, ScopesNamed(group.Name).Length);
            Assert.Empty(ScopesNamed(oldName));
        }

        [Fact]
        public void RenamedApprovalGroupKeepsItsApproversInTheScopeOfTheNewName()
        {
            GC.KeepAlive(Security.Value);
            var container = new UnityContainer();
            container.RegisterType<IRepository<ProvisioningGroup>, ProvisioningGroupRepository>();
            var logic = new ApprovalGroupLogic(new UserUnitOfWorkFactory(container));
            var oldName = "ag-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var group = new ApprovalGroupInputModel { Id = Guid.NewGuid(), Name = oldName, Description = "", EmailAddress = "approvers@corp.example", Approvers = new List<string> { @"CORP\alice" } };
            logic.Create(group);

            group.Name = oldName + "-renamed";
            group.Approvers = new List<string> { @"CORP\bob" };
            logic.Update(group);

            Assert.Equal(new[] { @"CORP\bob" }, logic.GetById(group.Id).Approvers);
            // An approval group has a single scope, in application VMPS.
            Assert.Equal(new[] { "VMPS" }, ScopesNamed(group.Name));
            Assert.Empty(ScopesNamed(oldName));
        }

        [Fact]
        public void LinkedCloneBlueprintProvisionsAtMostTwentyMachines()
        {
            // Builds a linked-clone template with the given maximum and reads the maximum the
            // blueprint derives from it.
            Func<string, int?> maximum = value =>
            {
                var template = new VirtualMachineTemplate();
                template.VirtualMachineTemplateProperties.Add(new VirtualMachineTemplateProperty { PropertyName = "__Clone_Type", PropertyValue = "Linked" });
                template.VirtualMachineTemplateProperties.Add(new VirtualMachineTemplateProperty { PropertyName = "MaximumProvisionedMachines", PropertyValue = value });
                return new Blueprint(template, new ProvisioningGroup()).MaximumProvisionedMachines;
            };

            // A request of 50 is cut to 20, while 5, under the cap, stays 5.
            Assert.Equal(20, maximum("50"));
            Assert.Equal(5, maximum("5"));
        }
    }
}

/*
 * Runs the portal's services against the shared repository through a Unity container and a session
 * factory that acts for a fixed account. Host name prefixes are created, listed and validated, and
 * a user with no roles gets the default profile. Global profile properties must persist, and the
 * physical machine type is checked against the licence. Refusals arrive as
 * ServiceValidationException, and their messages are asserted.
 */
using System;
using System.Linq;
using Unity;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Services;
using Xunit;

namespace WellaNor.Web.Common.Tests
{
    public class ServiceTests
    {
        public ServiceTests()
        {
            // Reading the instance makes sure it exists before any service in the test opens a
            // session.
            _ = SharedRepository.Instance;
        }

        /// <summary>
        /// The portal's sessions act for the user of the web request; here they act for a named user,
        /// since ASP.NET's configuration cannot be read outside a hosted application under Mono.
        /// </summary>
        private sealed class UserSessionFactory : IBusinessSessionFactory
        {
            private readonly BusinessSessionFactory factory;

            public UserSessionFactory(BusinessSessionFactory factory)
            {
                this.factory = factory;
            }

            /// <summary>
            /// Sessions without a user name always run as the one fixed account; sessions for a
            /// named user pass straight through.
            /// </summary>
            public IBusinessSession CreateSession(params Tuple<Type, string[]>[] contextTasks)
            {
                return factory.CreateSessionForUser(@"CORP\alice", contextTasks);
            }

            public IBusinessSession CreateSessionForUser(string userName, params Tuple<Type, string[]>[] contextTasks)
            {
                return factory.CreateSessionForUser(userName, contextTasks);
            }
        }

        /// <summary>
        /// Each call builds its own container, registering only the HostNamePrefix repository.
        /// </summary>
        private static HostNamePrefixService CreatePrefixService()
        {
            // As the portal registers them: the session factory and a repository per entity.
            var container = new UnityContainer();
            container.RegisterType<IRepository<HostNamePrefix>, HostNamePrefixRepository>();
            return new HostNamePrefixService(new UserSessionFactory(new BusinessSessionFactory(container)));
        }

        [Fact]
        public void PrefixIsCreatedListedAndItsNameTakenOnlyOnce()
        {
            var service = CreatePrefixService();
            // A random six-character suffix keeps the name unique across runs against the same
            // repository, since the duplicate check below compares names.
            var name = "dev-" + Guid.NewGuid().ToString("N").Substring(0, 6);

            service.CreateHostNamePrefix(new HostNamePrefix { HostnamePrefixID = Guid.NewGuid(), MachinePrefix = name, MachineNumberLength = 3, NextMachineNo = 5 });

            var stored = service.GetAllHostNamePrefixes().ToList().Single(p => p.MachinePrefix == name);
            Assert.Equal(5, service.GetHostNamePrefix(stored.HostnamePrefixID).NextMachineNo);

            // A new id with the same MachinePrefix is refused, so uniqueness is checked by name,
            // not id.
            var duplicate = Assert.Throws<ServiceValidationException>(() =>
                service.CreateHostNamePrefix(new HostNamePrefix { HostnamePrefixID = Guid.NewGuid(), MachinePrefix = name, MachineNumberLength = 3, NextMachineNo = 1 }));
            Assert.Equal(new[] { "Name is already in use. Please enter a new name" }, duplicate.ValidationErrors);
        }

        [Fact]
        public void NextMachineNumberMustFitTheNumberOfDigits()
        {
            var service = CreatePrefixService();
            // Three digits allow at most 999, so 1000 is refused and 999 is then accepted for the
            // same prefix.
            var prefix = new HostNamePrefix { HostnamePrefixID = Guid.NewGuid(), MachinePrefix = "web-" + Guid.NewGuid().ToString("N").Substring(0, 6), MachineNumberLength = 3, NextMachineNo = 1000 };

            var refused = Assert.Throws<ServiceValidationException>(() => service.CreateHostNamePrefix(prefix));
            Assert.Equal(new[] { "The next machine number is larger than the prefix maximum." }, refused.ValidationErrors);

            prefix.NextMachineNo = 999;
            service.CreateHostNamePrefix(prefix);
            Assert.NotNull(service.GetHostNamePrefix(prefix.HostnamePrefixID));
        }

        [Fact]
        public void UserWithoutRolesGetsTheDefaultProfile()
        {
            // The stand-in holds no identity tasks, so the user has no role of the portal.
            var container = new UnityContainer();
            container.RegisterType<IRepository<WellaNor.ProfileModel.Profile>, ProfileRepository>();
            container.RegisterType<IRepository<WellaNor.ProfileModel.ProfileDefault>, ProfileDefaultRepository>();
            container.RegisterType<IRepository<WellaNor.Repository.SecurityModel.IdentityTask>, IdentityTaskRepository>();
            var service = new ProfileService(new UserSessionFactory(new BusinessSessionFactory(container)));

            // With no roles the profile falls back to the defaults, whose keys come back as View,
            // Theme and MachineDetails in that order.
            var profile = service.GetProfile(@"CORP\carol", "/", false, false);

            Assert.Equal(new[] { "View", "Theme", "MachineDetails" }, profile.ProfileData.Select(d => d.Key).ToArray());
        }

        [Fact]
        public void ProfilePropertiesAreStoredWithTheProfileAndWhenAdded()
        {
            var container = new UnityContainer();
            container.RegisterType<IRepository<GlobalProfile>, GlobalProfileRepository>();
            var service = new GlobalProfileService(new UserSessionFactory(new BusinessSessionFactory(container)));
            var profile = new GlobalProfile { GlobalProfileID = Guid.NewGuid(), ProfileName = "web-" + Guid.NewGuid().ToString("N").Substring(0, 6) };
            profile.GlobalProfileProperties.Add(new GlobalProfileProperty { Id = 1, PropertyName = "Owner", PropertyValue = "alice" });

            service.CreateGlobalProfile(profile);
            var stored = service.GetGlobalProfile(profile.GlobalProfileID);
            // One property is given at creation and another is added to the read-back copy before
            // the update; both must be stored, compared in name order.
            stored.GlobalProfileProperties.Add(new GlobalProfileProperty { Id = 2, PropertyName = "Site", PropertyValue = "north" });
            service.UpdateGlobalProfile(stored);

            var names = service.GetGlobalProfile(profile.GlobalProfileID).GlobalProfileProperties.Select(p => p.PropertyName);
            Assert.Equal(new[] { "Owner", "Site" }, names.OrderBy(n => n).ToArray());
        }

        [Fact]
        public void PhysicalMachinesNeedTheirLicenceFeature()
        {
            // No licence can be verified here, so the physical feature is refused as a validation error.
            var refused = Assert.Throws<ServiceValidationException>(() => new LicenseService().ValidateLicenseForType(WellaNor.Common.Enums.MachineType.Physical));
            Assert.Equal(new[] { "Physical component is not licensed." }, refused.ValidationErrors);
        }
    }
}

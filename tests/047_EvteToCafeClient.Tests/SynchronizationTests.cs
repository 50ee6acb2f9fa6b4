using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using EvteTo.Cafe;
using EvteTo.Cafe.AuthenticationTypes;
using EvteTo.Cafe.Client;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using Xunit;

namespace EvteTo.Cafe.Client.Tests
{
    public class SynchronizationTests : IClassFixture<CafeAppliance>
    {
        private readonly CafeAppliance cafe;

        public SynchronizationTests(CafeAppliance cafe)
        {
            this.cafe = cafe;
        }

        [Fact]
        public void AReservationPolicySyncThatTimesOutIsReportedAsFailed()
        {
            // A reservation service that takes the connection and never answers.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                var registry = CafeClientAbstractFactory.ClientFactory.GetSolutionClientAsync().Result;
                registry.UpdateOrCreateEndpointForService(cafe.Registration.ComponentRegistryId, "com.evteto.vcac.core.cafe.reservation.api",
                    new Uri("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/reservation-service/api/"), "REST", null, null).Wait();
                var messages = new List<string>();

                Assert.False(Synchronization.SynchronizeReservationPolicyAsync(messages.Add, startPage: 1, pageSize: 10, operationTimeoutInSeconds: 1, verbose: true).Result);
                Assert.Contains("Reservation policy sync timed out.", messages);
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void ASubtenantWhoseMachinePrefixExistsBecomesAGroupWithThatPrefix()
        {
            var management = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            var prefix = new HostNamePrefix { HostnamePrefixID = Guid.NewGuid(), MachinePrefix = "vcac-", NextMachineNo = 1 };
            management.AddToHostNamePrefixes(prefix);
            management.SaveChanges();
            var subtenant = new Subtenant { Id = Guid.NewGuid(), Name = "vcac-prefixed", ExtensionData = new LiteralMap(new List<Literal> { Literal.Build("raldavik-machine-prefix", prefix.HostnamePrefixID.ToString()) }) };
            using (var authentication = CafeClientAbstractFactory.ClientFactory.Create<AuthenticationClient>())
            {
                authentication.CreateSubtenant(CafeAppliance.Tenant, subtenant).Wait();
            }

            var messages = new List<string>();
            Assert.True(Synchronization.SynchronizeProvisioningGroup(messages.Add, oppositeDirection: false, continueOnError: true, verbose: true), string.Join(Environment.NewLine, messages));

            var group = ModelContextFactory.CreateModelContext<ManagementModelEntities>().ProvisioningGroups.Expand(g => g.HostNamePrefix).Where(g => g.GroupID == subtenant.Id.Value).ToList();
            Assert.Equal(prefix.HostnamePrefixID, Assert.Single(group).HostNamePrefix.HostnamePrefixID);
        }
    }
}

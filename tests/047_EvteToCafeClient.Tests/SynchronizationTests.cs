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
    }
}

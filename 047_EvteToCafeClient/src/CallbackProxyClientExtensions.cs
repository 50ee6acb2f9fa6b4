/*
 * Extension methods on CallbackProxyClient report a request as failed and fetch a machine's
 * blueprint. Both identify the caller by a provider Guid that GetProviderId reads from a
 * repository global property on every call, with no caching.
 */
using System;
using System.Threading.Tasks;
using EvteTo.Cafe.CallbackProxyTypes;
using EvteTo.Cafe.ServiceCatalogTypes;
using WellaNor.Repository;
using static WellaNor.Repository.CafeClientAbstractFactory;
using WellaNor.Repository.Core;

namespace EvteTo.Cafe.Client
{
    public static class CallbackProxyClientExtensions
    {
        public static async Task FailRequestAsync(this CallbackProxyClient proxyClient, Guid requestId, string callbackServiceId, string message)
        {
            var providerId = GetProviderId();

            // The failure carries only the message; both trailing arguments are null, and the
            // request Guid is sent as a string.
            await proxyClient.CompleteRequest(providerId, requestId.ToString(), callbackServiceId, RequestCompletionState.Failed, message, null, null);
        }

        public static CafeMachineBlueprintData CafeBlueprintRequest(this CallbackProxyClient proxyClient, Guid machineId)
        {
            var providerId = GetProviderId();
            var result = proxyClient.GetCafeBlueprint(providerId, machineId);

            return result;
        }

        private static Guid GetProviderId()
        {
            var providerIdString = GlobalPropertyHelper.GetValue("Installation.Cafe.ComponentRegistryId", WellaNor.Repository.CafeClientAbstractFactory.RepositoryUri);
            // Guid.Parse throws if the property is missing or not a GUID, so both public methods
            // fail before calling the proxy.
            var providerId = Guid.Parse(providerIdString);

            return providerId;
        }
    }
}

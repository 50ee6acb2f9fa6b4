/*
 * Sends plugin and extension requests through the helpers of the CafeServiceClientBase base class.
 * Each method builds a URI relative to the endpoint under "plugins" and awaits one base call:
 * create or update, get, delete, or paged listing. The base helper's result is returned unchanged,
 * and the class keeps no state of its own.
 */
namespace EvteTo.Cafe
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Threading.Tasks;
    using EvteTo.Cafe.ComponentRegistryTypes;
    using EvteTo.Cafe.PluginTypes;

    [EndpointTypeId("com.evteto.csp.core.plugin.service.api")]
    public class PluginClient : CafeServiceClientBase
    {
        public PluginClient(ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext user)
            : base(factory, endpoint, user)
        {
        }

        public async Task<bool> UpdateOrCreatePlugin(Plugin pluginObject)
        {
            // The format string has no placeholders, so this is just the fixed relative path
            // "plugins".
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "plugins"), UriKind.Relative);
            return await UpdateOrCreateResource(uri, pluginObject);
        }

        public async Task<Plugin> GetPlugin(string pluginId)
        {
            // pluginId goes into the path exactly as given, so "p1" yields "plugins/p1". The same
            // path is used for deletion below.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "plugins/{0}", pluginId), UriKind.Relative);

            var result = await GetResourceOrDefault<Plugin>(uri);

            return result;
        }

        public async Task<bool> DeletePlugin(string pluginId)
        {
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "plugins/{0}", pluginId), UriKind.Relative);
            var result = await DeleteResource(uri);

            return result;
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Reviewed.")]
        public async Task<IEnumerable<ExtensionInfo>> ListAllExtensions()
        {
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "plugins/extensions"), UriKind.Relative);
            var results = await GetPagedResource<ExtensionInfo>(uri);

            return results;
        }

        public async Task<bool> UpdateOrCreateExtension(ExtensionInfo extensionObject)
        {
            // The path is keyed by ExtensionId, so a null extensionObject throws
            // NullReferenceException before any request is made.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "plugins/extensions/{0}", extensionObject.ExtensionId), UriKind.Relative);
            return await UpdateOrCreateResource(uri, extensionObject);
        }
    }
}

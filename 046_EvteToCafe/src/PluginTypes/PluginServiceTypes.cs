namespace EvteTo.Cafe.PluginTypes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// Id is left out when null so that a new plugin can be sent without one.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "POCOS classes are small.")]
    public class Plugin
    {
        /// <summary>
        /// plugin id
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { set; get; }

        /// <summary>
        /// plugin url.
        /// </summary>
        [JsonProperty(PropertyName = "pluginUrl", Required = Required.Always)]
        public Uri Uri { set; get; }

        /// <summary>
        /// user-provided metadata stored with the plugin
        /// </summary>
        [JsonProperty(PropertyName = "metadata", NullValueHandling = NullValueHandling.Ignore)]
        public string Metadata { set; get; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "POCOS classes are small.")]
    public class PluginInfo
    {
        /// <summary>
        /// Nullable so that, when empty, it is left out of what is sent.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public System.Nullable<Guid> Id { set; get; } // read-only

        /// <summary>
        /// The publisher must always be present in the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "publisher", Required = Required.Always)]
        public string Publisher { set; get; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "POCOS classes are small.")]
    public class ExtensionInfo
    {
        /// <summary>
        /// Permissions starts empty and has a private setter, so callers add to the list and it is
        /// never null unless deserialization sets it.
        /// </summary>
        public ExtensionInfo()
        {
            Permissions = new List<string>();
        }

        /// <summary>
        /// Related plugin
        /// </summary>
        [JsonProperty(PropertyName = "plugin", NullValueHandling = NullValueHandling.Ignore)]
        public PluginInfo Plugin { get; set; }

        /// <summary>
        /// Extension point ID.
        /// </summary>
        [JsonProperty(PropertyName = "extensionPointId", Required = Required.Always)]
        public string ExtensionPointId { set; get; }

        /// <summary>
        /// Extension ID
        /// </summary>
        [JsonProperty(PropertyName = "extensionId", Required = Required.Always)]
        public string ExtensionId { set; get; }

        /// <summary>
        /// Localized extension label displayed to end users.
        /// </summary>
        [JsonProperty(PropertyName = "label", NullValueHandling = NullValueHandling.Ignore)]
        public string Label { set; get; }

        /// <summary>
        /// Localized extension description displayed to end users.
        /// </summary>
        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { set; get; }

        /// <summary>
        /// Icon URL, used to display extension in UI.
        /// </summary>
        [JsonProperty(PropertyName = "iconUrl", NullValueHandling = NullValueHandling.Ignore)]
        public Uri Icon { set; get; }

        /// <summary>
        /// List of permissions (the extension will be able to perform actions matching these permissions).
        /// </summary>
        [JsonProperty(PropertyName = "permissions", NullValueHandling = NullValueHandling.Ignore)]
        public IList<string> Permissions { get; private set; }
    }
}

/*
 * Converts a repository ManagementEndpoint and its properties into a CAFE Endpoint. Identity
 * fields are copied directly, while credentials and custom properties all go into the
 * ExtensionData literal map. The entries are added in a fixed order: the username, then the
 * password, then one complex literal per property in enumeration order. The private overload
 * builds each property's nested map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using static WellaNor.Repository.CafeClientAbstractFactory;
using EvteTo.Cafe.EndpointConfigurationTypes;

namespace EvteTo.Cafe.Client
{
    /// <summary>
    /// Maps Differences between Repository ManagementEndpoint and CAFE Endpoint
    /// </summary>
    public static class EndpointMapper
    {
        // constants
        public const string UserNameKey = "username";
        public const string PasswordKey = "password";
        /// <summary>
        /// Stamped, along with CustomPropertyClassId, onto the value of every complex property
        /// literal so the receiver can tell which type it is.
        /// </summary>
        public const string ComponentTypeId = "com.evteto.csp.core.endpoint.configuration";
        public const string CustomPropertyClassId = "Infrastructure.CustomProperty";

        /// <summary>
        /// Maps from Repository ManagementEndpoint to Endpoint
        /// </summary>
        /// <param name="managementEndpoint">The management endpoint.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public static Endpoint MapFrom(ManagementEndpoint managementEndpoint, IEnumerable<ManagementEndpointProperty> properties, string user,
            string password)
        {
            var endpoint = new Endpoint();
            // An unset ID maps to a null Id instead of the string form of Guid.Empty.
            endpoint.Id = managementEndpoint.ManagementEndpointID == Guid.Empty ? null : managementEndpoint.ManagementEndpointID.ToString();
            endpoint.Name = managementEndpoint.ManagementEndpointName;
            endpoint.Description = managementEndpoint.ManagementEndpointDescription;
            endpoint.TypeId = managementEndpoint.InterfaceType;
            endpoint.Uri = managementEndpoint.ManagementUri;
            var u = Literal.Build(UserNameKey, user);
            // Only the password is typed "secureString"; the username is built without a type
            // argument.
            var p = Literal.Build(PasswordKey, password, "secureString");
            endpoint.ExtensionData = new LiteralMap();
            endpoint.ExtensionData.Entries.Add(u);
            endpoint.ExtensionData.Entries.Add(p);
            // With null properties the map holds only the two credential entries.
            if (properties != null)
            {
                foreach (var property in properties)
                {
                    var cp = MapFrom(property);
                    // Each literal is named after the property, and names are not checked for
                    // duplicates.
                    var l = Literal.Build(property.Name, cp, "complex");
                    l.Value.ComponentTypeId = ComponentTypeId;
                    l.Value.ClassId = CustomPropertyClassId;
                    endpoint.ExtensionData.Entries.Add(l);
                }
            }
            return endpoint;
        }

        /// <summary>
        /// Maps from Repository ManagementEndpointProperty to Custom Property
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "CAFE json parser requires the boolean values to be lowercase.")]
        private static LiteralMap MapFrom(ManagementEndpointProperty property)
        {
            var customProperty = new LiteralMap();
            // Encrypted values are unscrambled here and typed "secureString". For example,
            // IsEncrypted true gives Unscramble(Value), type "secureString" and a "secureString"
            // flag of "true", while false gives the raw Value, type "string" and "false".
            var value = property.IsEncrypted ? ScramblerHelpersClient.Unscramble(property.Value) : property.Value;
            var type = property.IsEncrypted ? "secureString" : "string";
            var valueLiteral = Literal.Build("value", value, type);
            customProperty.Entries.Add(valueLiteral);
            // bool.ToString yields "True" or "False", so for example IsRuntime true becomes
            // "True", then "true" under the "prompt-user" key.
            var secureStringLiteral = Literal.Build("secureString", property.IsEncrypted.ToString().ToLowerInvariant(), "boolean");
            customProperty.Entries.Add(secureStringLiteral);
            var promptUserLiteral = Literal.Build("prompt-user", property.IsRuntime.ToString().ToLowerInvariant(), "boolean");
            customProperty.Entries.Add(promptUserLiteral);
            return customProperty;
        }
    }
}

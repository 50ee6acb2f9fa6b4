/*
 * Builds and reads the key/value literal structures exchanged through the event broker.
 * BuildMachineLiteral and BuildEntityOperationLiteralMap assemble Literal and LiteralMap trees
 * from plain values. They use the field-name constants as keys, and the type strings "string",
 * "integer" and "complex" decide where Literal.Build stores each value. GetFirst and
 * GetFirstOrDefault work the other way, pulling one entry out of a received LiteralMap by key.
 * ListAllLifecycleTopics hands out the two lifecycle topic constants together.
 */
namespace EvteTo.Cafe {
    using WellaNor.Common.Utils;
    using EventBrokerTypes;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;

    public static class EventBrokerExtension {
        /// <summary>
        /// The machine literal's own key; it has the same text "machine" as FieldMachine.
        /// </summary>
        public const string TargetType = "machine";
        public const string FieldMachine = "machine";
        public const string FieldMachineId = "id";
        public const string FieldMachineName = "name";
        public const string FieldMachineExternalReference = "externalReference";
        public const string FieldMachineOwner = "owner";
        public const string FieldMachineType = "type";
        public const string FieldMachineCustomProperties = "properties";
        public const string FieldBlueprintName = "blueprintName";
        public const string FieldComponentId = "componentId";
        public const string FieldComponentTypeId = "componentTypeId";
        public const string FieldEndpointId = "endpointId";
        public const string FieldRequestId = "requestId";
        public const string FieldState = "lifecycleState";
        public const string FieldStateName = "state";
        public const string FieldStatePhase = "phase";
        public const string FieldStateEvent = "event";
        public const string FieldTraceIdName = "traceId";
        public const string FieldVirtualMachineEvent = "virtualMachineEvent";
        public const string FieldNextState = "workflowNextState";
        public const string FieldMachineProperties = "virtualMachineAddOrUpdateProperties";
        public const string FieldMachineDeleteProperties = "virtualMachineDeleteProperties";

        /// <summary>
        /// Keys for error details; their dotted form sets them apart from the other field names.
        /// </summary>
        public const string FieldErrorCode = "ebs.error.code";
        public const string FieldErrorMessage = "ebs.error.message";

        public const string TopicLifecycleProvision = "com.evteto.csp.raldavik.blueprint.service.machine.lifecycle.provision";
        public const string TopicLifecycleActive = "com.evteto.csp.raldavik.blueprint.service.machine.lifecycle.active";
        /// <summary>
        /// FieldEntityType reuses the key "type" that FieldMachineType also uses; they sit in
        /// separate maps, so the entries do not collide.
        /// </summary>
        public const string FieldEntity = "entity";
        public const string FieldEntityOperation = "operation";
        public const string FieldEntityType = "type";
        public const string FieldTestConnectionRequestId = "requestId";
        public const string FieldTestConnectionEndpointAddress = "address";
        public const string FieldTestConnectionEndpointName = "endpointName";
        public const string FieldTestConnectionEndpointId = "endpointId";
        public const string FieldTestConnectionEndpointUserName = "username";
        public const string FieldTestConnectionEndpointUserPassword = "password";
        public const string FieldTestConnectionEndpointCertificateThumbprint = "trustThumbprint";
        public const string FieldTestConnectionEndpointTrustAllCertificates = "trustAllCertificates";
        public const string RepositoryEventsSchema = "Infrastructure.EBS.RepositoryEvent";

        /// <summary>
        /// None is the zero value. BuildEntityOperationLiteralMap writes the member name, so Update
        /// becomes the string "Update".
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public enum EntityOperation {
            None,
            Create,
            Update,
            Delete
        }

        /// <summary>
        /// Create a lookup value of the virtualMachine event of a DeployableMachineType. Format:
        /// {
        ///   "key": "machine",
        ///   "value": { "type": "complex", "values": {
        ///     "entries": [
        ///       { "key": "id", "value": { "type": "string", "value": "01b40318-c8a7-4709-9b21-fe6772f419b9" } },
        ///       { "key": "name", "value": { "type": "string", "value": "machine-1" } },
        ///       { "key": "externalReference", "value": { "type": "string", "value": "e8c384c7-2df5-47b5-8801-30ed7674e14c" } },
        ///       { "key": "owner", "value": { "type": "string", "value": "CONTOSO\administrator" } },
        ///       { "key": "type", "value": { "type": "integer", "value": 2 } },
        ///       { "key": "properties", "value": { "type": "complex", "values": {
        ///          "entries": [
        ///             { "key": "expirationDate", "value": { "type": "datetime", "value": "2014-08-15T16:20:00.727Z" } },
        ///             { "key": "ip_ws2012r2_x32_min_jvols", "value": { "type": "string", "value": "10.130.45.66" } } ] } } }
        ///      ] } }
        ///   }
        /// 
        /// </summary>
        public static Literal BuildMachineLiteral(Guid id, string name, string externalReferenceId, string owner, Int32 type, IList<Literal> properties) {
            // Entries appear in this order in the serialized "entries" array. id.ToString() gives
            // the hyphenated 36-character form. properties is wrapped, not copied, so later
            // changes to that list show up in the literal.
            List<Literal> literalList = new List<Literal>() {
                Literal.Build(FieldMachineId, id.ToString()),
                Literal.Build(FieldMachineName, name),
                Literal.Build(FieldMachineExternalReference, externalReferenceId),
                Literal.Build(FieldMachineOwner, owner),
                Literal.Build(FieldMachineType, type, "integer"),
                Literal.Build(FieldMachineCustomProperties, new LiteralMap(properties), "complex")
            };
            // Nests the six fields one level down: the result is a single "complex" literal keyed
            // "machine" whose Values holds them.
            return Literal.Build(TargetType, new LiteralMap(literalList), "complex");
        }

        /// <summary>
        /// Produces a flat three-entry map. It holds whatever SerializeUtils.JsonSerializeEntity
        /// returns, stored under type "string", then the caller's type label and the operation
        /// name.
        /// </summary>
        public static LiteralMap BuildEntityOperationLiteralMap(object entity, string entityType, EntityOperation operation) {
            return new LiteralMap(new List<Literal>() {
                Literal.Build(FieldEntity, SerializeUtils.JsonSerializeEntity(entity)),
                Literal.Build(FieldEntityType, entityType),
                Literal.Build(FieldEntityOperation, operation.ToString())
            });
        }

        /// <summary>
        /// Turns every failure of GetFirst into null. This covers a missing key and an entry
        /// without a Value, and also a null map or null Entries list, because any exception is
        /// caught.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static T GetFirstOrDefault<T>(this LiteralMap map, string key) where T : class {
            try {
                return map.GetFirst<T>(key);
            }
            catch {
                return null;
            }
        }

        public static T GetFirst<T>(this LiteralMap map, string key) where T : class {
            // Keys are compared exactly and case-sensitively; with duplicate keys only the first
            // entry is seen.
            var entry = map.Entries.FirstOrDefault(e => e.Key == key);
            if (entry != null && entry.Value != null) {
                // A "complex" entry yields its nested LiteralMap and any other type yields its raw
                // PropertyValue. The as-cast returns null on a type mismatch instead of throwing,
                // so GetFirst<string> on a "complex" entry gives null.
                return (entry.Value.PropertyType == "complex" ? entry.Value.Values : entry.Value.PropertyValue) as T;
            }

            // Reached when the key is absent or its entry has a null Value; GetFirstOrDefault
            // depends on this exception to return null.
            throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture, "{0} was not found in map.", key));
        }

        /// <summary>
        /// Returns a fresh array on each call, so a caller may change it without affecting other
        /// callers.
        /// </summary>
        public static string[] ListAllLifecycleTopics() {
            return new string[] {
                TopicLifecycleProvision,
                TopicLifecycleActive
            };
        }
    }
}

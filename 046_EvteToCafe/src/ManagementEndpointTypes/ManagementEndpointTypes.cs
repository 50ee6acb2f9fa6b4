#if !REFERERENCE_STC_NO_COMPILE
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using EvteTo.Cafe.GenericRestClient;

namespace EvteTo.Cafe.ManagementEndpointTypes {
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Command execution types")]
    public class CommandInfo {
        public CommandInfo() {
            InputParameters = new Dictionary<string, string>();
            OutputParameters = new Dictionary<string, string>();
            Errors = new Dictionary<string, IList<object>>();
        }
#if !REFERERENCE_STC_NO_COMPILE
        [JsonProperty(PropertyName = "cmdId", Required = Required.AllowNull)]
        public Guid? Id { get; set; }

        [JsonProperty(PropertyName = "cmdType", NullValueHandling = NullValueHandling.Ignore)]
        public string CommandType { get; set; }

        [JsonProperty(PropertyName = "parentId", NullValueHandling = NullValueHandling.Ignore)]
        public string ParentId { get; set; }

        [JsonProperty(PropertyName = "nodeId", NullValueHandling = NullValueHandling.Ignore)]
        public string TargetNodeId { get; set; }

        [JsonProperty(PropertyName = "cmdStatus", NullValueHandling = NullValueHandling.Ignore),
        JsonConverter(typeof(JsonEnumConverter))]
        public CommandStatus Status { get; set; }

        [JsonProperty(PropertyName = "input", NullValueHandling = NullValueHandling.Ignore)]
        public IDictionary<string, string> InputParameters { get; private set; }

        [JsonProperty(PropertyName = "resultMsg", NullValueHandling = NullValueHandling.Ignore)]
        public string ResultMessage { get; set; }

        [JsonProperty(PropertyName = "resultDescr", NullValueHandling = NullValueHandling.Ignore)]
        public string ResultDescription { get; set; }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Nested collection objects are required"),
        JsonProperty(PropertyName = "errors", NullValueHandling = NullValueHandling.Ignore)]
        public IDictionary<string, IList<object>> Errors { get; private set; }

        [JsonProperty(PropertyName = "output", NullValueHandling = NullValueHandling.Ignore)]
        public IDictionary<string, string> OutputParameters { get; private set; }

        public CommandInfo Clone() {
            return new CommandInfo {
                Id = Id,
                CommandType = CommandType,
                ParentId = ParentId,
                TargetNodeId = TargetNodeId,
                Status = Status,

                InputParameters = CloneDictionary(InputParameters, s => s),

                ResultMessage = ResultMessage,
                ResultDescription = ResultDescription,

                Errors = CloneDictionary(Errors, CloneList),

                OutputParameters = CloneDictionary(OutputParameters, s => s),
            };
        }

        private static Dictionary<TKey, TValue> CloneDictionary<TKey, TValue>(IDictionary<TKey, TValue> source,
            Func<TValue, TValue> cloneValue) {
            if (source == null) {
                return null;
            }

            Dictionary<TKey, TValue> target = new Dictionary<TKey, TValue>();

            foreach (TKey key in source.Keys) {
                target.Add(key, cloneValue(source[key]));
            }

            return target;
        }

        private static IList<object> CloneList(IList<object> source) {
            if (source == null) {
                return null;
            }

            List<object> target = new List<object>();

            foreach (object item in source) {
                target.Add(item);
            }

            return target;
        }
#endif
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Collection object")]
    public class CommandInfoCollection : List<CommandInfo> { }
}
#endif

/*
 * Base type that gives each derived entity a string Id, serialized as JSON "id".
 */
using Newtonsoft.Json;

namespace EvteTo.Cafe.Authorization
{
    public abstract class AbstractEntity
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
    }
}

/*
 * Extends AbstractEntity with the JSON fields name, description and status. Status is typed as
 * object, so any JSON value can be stored there.
 */
using Newtonsoft.Json;

namespace EvteTo.Cafe.Authorization
{
    public abstract class AbstractEntityItem : AbstractEntity
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "status")]
        public object Status { get; set; }
    }
}

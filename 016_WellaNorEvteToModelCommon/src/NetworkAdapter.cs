/*
 * Data contract for one network adapter, holding a network name, a MAC address and a list of
 * custom properties.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace WellaNor.EvteToModel.Common
{
    [DataContract]
    public class NetworkAdapter
    {
        /// <summary>
        /// Gives objects built in code an empty list, not null; DataContractSerializer skips
        /// constructors, so deserialized adapters get it from data.
        /// </summary>
        public NetworkAdapter()
        {
            CustomProperties = new Collection<RequestCustomProperty>();
        }

        [DataMember]
        public string NetworkName { get; set; }

        [DataMember]
        public string MacAddress { get; set; }

        [DataMember]
        public Collection<RequestCustomProperty> CustomProperties { get; set; }
    }
}

/*
 * Data contract for one storage volume: an external ID, capacity in whole gigabytes, path, policy
 * and policy mode, label, device, and custom properties.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace WellaNor.EvteToModel.Common
{
    [DataContract]
    public class StorageVolume
    {
        /// <summary>
        /// Code-built volumes start with an empty list; DataContractSerializer skips constructors,
        /// so deserialized volumes take it from the data.
        /// </summary>
        public StorageVolume()
        {
            CustomProperties = new Collection<RequestCustomProperty>();
        }

        [DataMember]
        public string ExternalId { get; set; }

        [DataMember]
        public int CapacityInGB { get; set; }

        [DataMember]
        public string StoragePath { get; set; }

        [DataMember]
        public string StoragePolicy { get; set; }

        [DataMember]
        public string StoragePolicyMode { get; set; }

        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string Device { get; set; }

        [DataMember]
        public Collection<RequestCustomProperty> CustomProperties { get; set; }
    }
}

/*
 * Entity that carries version and schema version strings, a licensed socket count and a license
 * key, each a plain serialized property.
 */
using System;
using System.Runtime.Serialization;


namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class VrmID: VrmEntity
    {
        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string SchemaVersion { get; set; }

        [DataMember]
        public Int32 LicensedSockets { get; set; }

        [DataMember]
        public string LicenseKey { get; set; }
    }

}

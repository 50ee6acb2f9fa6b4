/*
 * Holds a physical node's identity, name, type, parent link and cluster flag, plus an optional
 * management endpoint ID and external reference IDs.
 */
using System;

namespace WellaNor.Generic.Messaging.Model
{
    public class PhysicalNode
    {
        public string Identity { get; set; }
        public string Name { get; set; }
        public PhysicalNodeType Type { get; set; }
        public string ParentIdentity { get; set; }
        public bool IsCluster { get; set; }
        public Guid? ManagementEndpointId { get; set; }
        public string ExternalReferenceId { get; set; }
        public string DatacenterExternalReferenceId { get; set; }
    }
}

/*
 * Extends a machine request with Amazon choices: template, reservations, instance type, target
 * network and security groups. Changing ProvisionInto, Subnet or Location discards SecurityGroups,
 * so groups picked for an earlier placement are not carried into a new one.
 */
using System.Collections.Generic;
using System.Linq;
using WellaNor.AmazonWSModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Models
{
    public class AmazonMachineRequest : MachineRequest
    {
        private ProvisionInto provisionInto;
        private Subnet subnet;

        public AmazonVirtualMachineTemplate AmazonTemplate { get; set; }

        public IEnumerable<AmazonHostReservation> AmazonReservations { get; set; }

        public InstanceTypeView InstanceTypeView { get; set; }

        public ProvisionInto ProvisionInto
        {
            get { return provisionInto; }
            set
            {
                // Only a real change clears SecurityGroups; assigning the same value keeps the
                // current selection.
                if (provisionInto != value)
                {
                    provisionInto = value;
                    SecurityGroups = null;
                }
            }
        }

        public decimal TotalVolumeSize
        {
            // Sums the volume sizes: volumes of 20 and 30 give 50. Null or empty Volumes give 0.
            get { return (Volumes != null) ? Volumes.Sum(sv => sv.Size) : 0; }
        }

        public Subnet Subnet
        {
            get { return subnet; }
            set
            {
                if (subnet != value)
                {
                    subnet = value;
                    SecurityGroups = null;
                }
            }
        }

        public IEnumerable<SecurityGroup> SecurityGroups { get; set; }

        public string SubnetLocation
        {
            get { return (Subnet != null && Subnet.AvailabilityZone != null) ? Subnet.AvailabilityZone.Name : null; }
        }

        public string SubnetVirtualPrivateCloud
        {
            get { return (Subnet != null && Subnet.VirtualPrivateCloud != null) ? Subnet.VirtualPrivateCloud.AmazonVpcId : null; }
        }

        public override string Location
        {
            get { return base.Location; }
            set
            {
                // Unlike the other setters, this one clears SecurityGroups on every assignment,
                // even when the value is unchanged.
                base.Location = value;
                SecurityGroups = null;
            }
        }

        public bool IsAdvancedCapabilitiesEnabled
        {
            get { return (AmazonTemplate != null) ? AmazonTemplate.EnableAdvandedCapabilities : false; }
        }

        public int? StorageLimit
        {
            get
            {
                // Goes through FindProperty, so the name match on the blueprint's request
                // properties ignores case, unlike the lookup in AmazonCloudMachine.
                var maxEbsSize = FindProperty("__max_ebssize");
                return (maxEbsSize != null) ? maxEbsSize.PropertyValue.ToInt() : (int?)null;
            }
        }
    }
}

/*
 * Wraps an Amazon instance and the base machine record so views can read flat, null-guarded
 * values. Setting AmazonInstance caches the instance's load balancers. Most placement properties
 * (zone, cloud, subnet) switch on IsVirtualPrivateCloud, which holds when the instance has a
 * subnet. StorageLimit reads the machine's own template properties rather than a request.
 */
using System.Collections.Generic;
using System.Linq;
using WellaNor.AmazonWSModel;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Models
{
    /// <summary>
    /// Facade to simplify unit test setup and reduce display logic in the views.
    /// </summary>
    public class AmazonCloudMachine : BaseMachine
    {
        private Instance instance;
        private IEnumerable<ElasticLoadBalancer> loadBalancers;
        
        public Instance AmazonInstance
        {
            get { return instance; }
            set
            {
                // A null assignment is ignored, so the previous instance and its load balancers
                // stay. Reassigning the same instance also skips the rebuild.
                if (value != null && value != instance)
                {
                    instance = value;
                    // Select is deferred, so this sequence is evaluated against the instance's
                    // load balancer states each time ElasticLoadBalancers is enumerated.
                    loadBalancers = AmazonInstance.ElasticLoadBalancerInstanceStates.Select(e => e.ElasticLoadBalancer);
                }
            }
        }

        public bool IsRequestOutstanding { get; set; }

        public AmazonVirtualMachineTemplate AmazonBlueprint { get; set; }

        public AmazonHostReservation AmazonReservation { get; set; }

        public string AdminPassword
        {
            get { return (AmazonInstance != null) ? AmazonInstance.AdminPassword : null; }
        }

        public AvailabilityZone AvailabilityZone
        {
            // In a VPC the zone comes from the subnet; otherwise it comes from the instance
            // itself.
            get { return IsVirtualPrivateCloud ? AmazonInstance.Subnet.AvailabilityZone : AmazonInstance.AvailabilityZone; }
        }

        public VirtualPrivateCloud VirtualPrivateCloud
        {
            get { return IsVirtualPrivateCloud ? AmazonInstance.Subnet.VirtualPrivateCloud : null; }
        }

        public Subnet Subnet
        {
            get { return IsVirtualPrivateCloud ? AmazonInstance.Subnet : null; }
        }

        public IEnumerable<SecurityGroup> SecurityGroups
        {
            get
            {
                // Sorted by name into a new list. With no instance or no groups, an empty list is
                // returned rather than null.
                return AmazonInstance != null && AmazonInstance.SecurityGroups != null
                    ? AmazonInstance.SecurityGroups.OrderBy(s => s.Name).ToList()
                    : new List<SecurityGroup>();
            }
        }

        public IEnumerable<ElasticLoadBalancer> ElasticLoadBalancers
        {
            get { return loadBalancers; }
            // A value set here lasts until AmazonInstance is given a different non-null instance,
            // which overwrites it.
            set { loadBalancers = value; }
        }

        public string Location
        {
            get { return (AvailabilityZone != null) ? AvailabilityZone.Name : string.Empty; }
        }

        public bool IsVirtualPrivateCloud
        {
            get { return AmazonInstance != null && AmazonInstance.Subnet != null; }
        }

        public int? StorageLimit
        {
            get
            {
                if (VirtualMachine != null && VirtualMachine.VirtualMachineTemplate != null)
                {
                    // Matches the "__max_ebssize" name exactly and case-sensitively, and takes the
                    // first hit. If no such property exists the result is null.
                    VirtualMachineTemplateProperty maxEbsSize = VirtualMachine.VirtualMachineTemplate.VirtualMachineTemplateProperties
                        .Where(ep => ep.PropertyName == "__max_ebssize")
                        .FirstOrDefault();

                    return (maxEbsSize != null) ? maxEbsSize.PropertyValue.ToInt() : (int?)null;
                }
                return null;
            }
        }
    }
}

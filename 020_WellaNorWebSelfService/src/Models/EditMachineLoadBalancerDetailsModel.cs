/*
 * Turns an elastic load balancer, and optionally one instance's state on it, into display strings:
 * healthy versus managed counts, listener port settings, locations, timeout and interval. Every
 * property except IsInstanceInfoVisible reads LoadBalancer, so it has to be set before they are
 * read.
 */
namespace WellaNor.Web.SelfService.Models
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using WellaNor.ManagementModel;
    using WellaNor.AmazonWSModel;

    public class EditMachineLoadBalancerDetailsModel
    {
        public ElasticLoadBalancer LoadBalancer { get; set; }

        public ElasticLoadBalancerInstanceState InstanceState { get; set; }

        public string Status
        {
            get { return string.Format(CultureInfo.CurrentCulture, Resources.Messages.NumInstancesInService, LoadBalancer.TotalHealthyInstances, LoadBalancer.TotalManagedInstances); }
        }

        public IEnumerable<string> PortConfigurations
        {
            get
            {
                if (LoadBalancer.Listeners != null)
                {
                    // Listeners are shown in order of load balancer port, each formatted from its
                    // load balancer port and protocol and its instance port and protocol.
                    return LoadBalancer.Listeners.OrderBy(l => l.LoadBalancerPort)
                                                 .Select(l => 
                                                    string.Format(CultureInfo.CurrentCulture, Resources.Messages.PortConfigurationSetting, 
                                                    l.LoadBalancerPort, l.LoadBalancerProtocol, 
                                                    l.InstancePort, l.InstanceProtocol));
                }

                return new List<string>();
            }
        }

        public IEnumerable<string> Locations
        {
            get
            {
                IEnumerable<AvailabilityZone> availabilityZones = null;

                // Subnets decide the zones when there are any; otherwise the balancer's own
                // availability zones are used.
                availabilityZones = LoadBalancer.Subnets != null && LoadBalancer.Subnets.Any() 
                    ? LoadBalancer.Subnets.Select(sn => sn.AvailabilityZone) 
                    : LoadBalancer.AvailabilityZones;

                if (availabilityZones != null)
                {
                    // Zone names are de-duplicated and sorted, so subnets in zones b, a and b are
                    // listed as a, b.
                    return availabilityZones.Select(l => l.Name).Distinct().OrderBy(s => s);
                } 

                return new List<string>();
            }
        }

        public string Timeout
        {
            get { return string.Format(CultureInfo.CurrentCulture, Resources.Messages.NumSeconds, LoadBalancer.Timeout); }
        }

        public string Interval
        {
            get { return string.Format(CultureInfo.CurrentCulture, Resources.Messages.NumSeconds, LoadBalancer.Interval); }
        }

        public bool IsInstanceInfoVisible
        {
            // Instance details show only when an instance state was supplied.
            get { return this.InstanceState != null; }
        }
    }
}

/*
 * Presents an Amazon cloud reservation to the web layer by pairing the shared HostReservation,
 * which the base class holds, with a separately assigned AmazonHostReservation and a Region. Every
 * Amazon-specific property reads through to AmazonHostReservation. Its getters return null when
 * that object is absent, and its setters then silently do nothing, so AmazonHostReservation must
 * be assigned before any of those values are written. Storage quota and key pair selection are
 * converted between their stored form and the nullable form shown to callers.
 */
namespace WellaNor.Web.Common.Models
{
    using System;
    using System.Collections.ObjectModel;
    using WellaNor.AmazonWSModel;
    using WellaNor.ManagementModel;

    public class AmazonCloudReservation : BaseReservation
    {
        /// <summary>
        /// Initializes a new instance of the AmazonCloudReservation class.
        /// A previously created HostReservation that will be used in constructing this object
        /// </summary>
        public AmazonCloudReservation(HostReservation hostReservation)
            : base(hostReservation)
        {
        }


        /// <summary>
        /// The constructor does not create this object, so it stays null until a caller assigns it,
        /// and until then every delegating setter below has no effect.
        /// </summary>
        public AmazonHostReservation AmazonHostReservation { get; set; }

        public Region Region { get; set; }

        public short? StorageQuota
        {
            get
            {
                // "0" is the sentinel that represents no limit in the UI 
                if (this.AmazonHostReservation != null && this.AmazonHostReservation.StorageQuota != 0 && this.AmazonHostReservation.StorageQuota.HasValue)
                {
                    return this.AmazonHostReservation.StorageQuota;
                }

                return null;
            }

            set 
            { 
                if (this.AmazonHostReservation != null)
                {
                    // Null is written back as 0, so setting null and then reading the property
                    // yields null again.
                    this.AmazonHostReservation.StorageQuota = value ?? 0;
                }
            }
        }

        public KeyPairSelection? KeyPairSelection
        {
            get
            {
                if (this.AmazonHostReservation != null &&
                    !string.IsNullOrEmpty(this.AmazonHostReservation.KeyPairSelection))
                {
                    KeyPairSelection pairSelection;
                    // The stored text must parse as a KeyPairSelection value; text that does not
                    // parse gives null rather than an exception.
                    var result = Enum.TryParse<KeyPairSelection>(this.AmazonHostReservation.KeyPairSelection, out pairSelection);
                    if (result)
                    {
                        return pairSelection;
                    }
                }

                return null;
            }

            set
            {
                if (this.AmazonHostReservation != null)
                {
                    // Stores the member name, which is the form the getter parses back.
                    this.AmazonHostReservation.KeyPairSelection = value == null ? null : Enum.GetName(typeof(KeyPairSelection), value);
                }
            }
        }

        public KeyPair KeyPair
        {
            get { return this.AmazonHostReservation == null ? null : this.AmazonHostReservation.KeyPair; }
            set { if (this.AmazonHostReservation != null) { this.AmazonHostReservation.KeyPair = value; } }
        }

        public Collection<AvailabilityZone> AvailabilityZones
        {
            // Returns the reservation's own collection object, so callers change its zones by
            // editing it; the security groups, subnets and load balancers below work the same way.
            get { return this.AmazonHostReservation == null ? null : this.AmazonHostReservation.AvailabilityZones; }
        }

        public Collection<SecurityGroup> SecurityGroups
        {
            get { return this.AmazonHostReservation == null ? null : this.AmazonHostReservation.SecurityGroups; }
        }

        public Collection<Subnet> Subnets
        {
            get { return this.AmazonHostReservation == null ? null : this.AmazonHostReservation.Subnets; }
        }

        public Collection<ElasticLoadBalancer> LoadBalancers
        {
            get { return this.AmazonHostReservation == null ? null : this.AmazonHostReservation.ElasticLoadBalancers; }
        }
    }
}

namespace WellaNor.Web.Common.Models
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using WellaNor.ManagementModel;
    using WellaNor.Common;
    using WellaNor.Common.Enums;

    /// <summary>
    /// Base Reservation provides base class that wraps the HostReservation class from the management model
    /// (i.e. contains that HostReservation class as a property).  When creating a new Reservation object based
    /// on this class, you have two options.
    /// 
    /// Option 1: You can use an empty constructor that is built into this class which passes a null into the base.
    /// The base then creates a new HostReservation object since it does not yet exist.  Now you have a BaseReservation
    /// object that has it's internal HostReservation object created and ready to be configured. Example:
    /// 
    /// AmazonCloudReservation awsReservation = new AmazonCloudReservation();
    /// 
    /// Option 2: You can pass in a previously created object (i.e. one from the database) and this class will
    /// create a BaseReservation wrapping that already existing HostReservation object.  Example:
    /// 
    /// Host host              = <some code that gets a host object>;
    /// HostReservation hRes  = mwcfClient.GetHostReservation(host, hostReservationId);
    /// AmazonCloudReservation awsReservation = new AmazonCloudReservation(hRes); // Which would call the constructor defined in this class
    /// 
    /// </summary>
    public abstract class BaseReservation
    {
        /// <summary>
        /// Initializes a new instance of the BaseReservation class.
        /// If null is passed in a new HostReservation object will be created, if not null an object that already exists
        /// (i.e. one from the database or that is under construction) will be used.
        /// </summary>
        protected BaseReservation(HostReservation hostReservation)
        {
            // The reference is stored as given; null is kept, and every property below then
            // returns its empty default and ignores writes.
            this.HostReservation = hostReservation;
        }


        // Convenience properties that map directly to the underlying HostReservation Properties
        public HostReservation HostReservation { get; set; }

        public Guid ReservationId 
        {
            get { return this.HostReservation == null ? Guid.Empty : this.HostReservation.HostReservationID; }
            set { if (this.HostReservation != null) { this.HostReservation.HostReservationID = value; } }
        }

        public MachineType MachineType
        {
            get { return this.HostReservation == null ? MachineType.Physical : (MachineType)this.HostReservation.MachineType; }
            set { if (this.HostReservation != null) { this.HostReservation.MachineType = (byte)value; } }
        }

        public string ReservationName
        {
            get { return this.HostReservation == null ? null : this.HostReservation.HostReservationName; }
            set { if (this.HostReservation != null) { this.HostReservation.HostReservationName = value; } }
        }

        public WellaNor.ManagementModel.Host Host
        {
            get { return this.HostReservation == null ? null : this.HostReservation.Host; }
            set { if (this.HostReservation != null) { this.HostReservation.Host = value; } }
        }

        public Collection<HostReservationProperty> HostReservationProperties
        {
            // Reading this property creates and attaches an empty collection when none exists, so
            // a read can modify the reservation.
            get { 
                if (this.HostReservation != null)
                {
                    if (this.HostReservation.HostReservationProperties == null)
                    {
                        this.HostReservation.HostReservationProperties = new Collection<HostReservationProperty>();
                    }

                    return this.HostReservation.HostReservationProperties;
                }

                return null;
            }
        }

        public ProvisioningGroup ProvisioningGroup
        {
            get { return this.HostReservation == null ? null : this.HostReservation.ProvisioningGroup; }
            set { if (this.HostReservation != null) { this.HostReservation.ProvisioningGroup = value; } }
        }

        public HostReservationPolicy HostReservationPolicy
        {
            get { return this.HostReservation == null ? null : this.HostReservation.HostReservationPolicy; }
            set { if (this.HostReservation != null) { this.HostReservation.HostReservationPolicy = value; } }
        }

        public HostReservationStats HostReservationStats
        {
            get { return this.HostReservation == null ? null : this.HostReservation.HostReservationStats; }
        }

        public Collection<VirtualMachine> VirtualMachines
        {
            get { return this.HostReservation == null ? null : this.HostReservation.VirtualMachines; }
        }

        public int MachinesAllocated
        {
            get { return this.HostReservationStats == null ? 0 : this.HostReservationStats.MachinesAllocated; }
        }

        public int TotalMachines
        {
            get { return this.HostReservationStats == null ? 0 : this.HostReservationStats.MachinesTotal; }
        }

        public int PercentMachinesAllocated
        {
            get
            {
                if (this.TotalMachines != 0)
                {
                    // Rounded whole percentage; example: 3 of 8 machines gives 37.5, rounded to
                    // 38. Zero total machines gives 0 instead of dividing by zero.
                    return (int)Math.Round(((float)this.MachinesAllocated / (float)this.TotalMachines) * 100f);
                }

                return 0;
            }
        }

        public float TotalQuota
        {
            get
            {
                // Null or 0 for MaxVMsPowerOn both mean unlimited, reported as positive infinity.
                if (this.HostReservation != null && 
                    this.HostReservation.MaxVMsPowerOn != null && 
                    this.HostReservation.MaxVMsPowerOn != 0)
                {
                    return this.HostReservation.MaxVMsPowerOn.Value;     
                }

                return float.PositiveInfinity;
            }
        }

        public int PercentQuotaAllocated
        {
            get
            {
                // An unlimited quota reports 0 percent. Example: 5 allocated with a quota of 20
                // gives 25.
                if (!float.IsPositiveInfinity(this.TotalQuota))
                {
                    return (int)Math.Round((this.MachinesAllocated / this.TotalQuota) * 100f);
                }

                return 0;
            }
        }

        public bool HasManagedMachines
        {
            get { return this.VirtualMachines != null && this.VirtualMachines.Any(vm => vm.IsManaged); }
        }


        public Alert Alert
        {
            get { return this.HostReservation == null ? null : this.HostReservation.Alert; }
        }

        public AlertItem MachineLimitAlertItem
        {
            get
            {
                return this.GetAlertItem("machine");
            }
        }

        public Collection<AlertEmailAddress> AlertEmailAddresses
        {
            get { 
                if (this.Alert != null)
                {
                    Collection<AlertEmailAddress> properties = this.Alert.AlertEmailAddresses;
                    if (properties == null)
                    {
                        properties = new Collection<AlertEmailAddress>();
                        this.Alert.AlertEmailAddresses = properties;
                    }

                    return properties;
                }

                return null;
            }
        }

        /// <summary>
        /// Rounds to one decimal place; a zero divisor yields infinity or NaN in double arithmetic
        /// rather than throwing.
        /// </summary>
        protected static double DivideSafely(long dividend, long divisor)
        {
            return Math.Round((double)dividend / (double)divisor, 1);
        }

        protected AlertItem GetAlertItem(string alertName)
        {
            if (this.Alert != null)
            {
                // Alert items are matched by exact, case-sensitive name. A missing item is created
                // with a limit of 80 and added to the alert, so reading has a side effect.
                AlertItem alert = this.Alert.AlertItems.FirstOrDefault(ai => ai.PropertyName == alertName);
                if (alert == null)
                {
                    alert = new AlertItem
                    {
                        PropertyName = alertName,
                        ValueLimit = 80
                    };

                    this.Alert.AlertItems.Add(alert);
                }

                return alert;
            }

            return null;
        }
    }
}

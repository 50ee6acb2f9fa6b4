namespace WellaNor.Web.SelfService.Models
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security.Principal;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Utilities;
    using WellaNor.AmazonWSModel;
    using WellaNor.ManagementModel;
    using WellaNor.Common.Enums;
#pragma warning restore 1591

    /// <summary>
    /// Model for editing virtual machine properties.
    /// </summary>
    public class EditMachineModel
    {
          /// <summary>
        /// Gets or sets the user that is performing the operation.
        /// </summary>
        public IPrincipal User { get; set; }

        /// <summary>
        /// Gets or sets the machine that are being edited.
        /// </summary>
        public BaseMachine BaseMachine { get; set; }

        /// <summary>
        /// Gets the virtual machine that is being edited.
        /// </summary>
        public VirtualMachine Machine
        {
            get
            {
                // Throws if BaseMachine has not been set; callers that may run before it is
                // assigned check BaseMachine first, as IsReadOnly does.
                return BaseMachine.VirtualMachine;
            }
        }

        /// <summary>
        /// Gets the Amazon virtual machine that is being edited.
        /// </summary>
        public AmazonCloudMachine AmazonMachine
        {
            get
            {
                // Null for any machine that is not an AmazonCloudMachine, which is why every
                // Amazon-only flag below tests it before use.
                return BaseMachine as AmazonCloudMachine;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the view is for editing or just viewing. 
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // We also want the properties to be readonly if the machine is not alive, in the process
                // of being acquired or the machine is gone.
                bool isAmazonReadOnly = AmazonMachine == null || !AmazonMachine.IsRequestOutstanding;

                // Read-only unless all four hold; a null BaseMachine short-circuits to read-only
                // before Machine is touched, so Machine is only read when BaseMachine exists.
                return ! (BaseMachine != null
                          && BaseMachine.IsMachineActive
                          && isAmazonReadOnly
                          && !Machine.IsMissing);
            }
        }

        /// <summary>
        /// Gets the instructions for editing machines.
        /// </summary>
        public string Instructions
        {
            get
            {
                // Order matters: read-only wins over permissions, so even an admin sees the
                // view-only text on an inactive or missing machine.
                if (IsReadOnly)
                {
                    return Resources.Messages.ViewMachinePropertiesInstructions;
                }

                if (!CanEditProperties)
                {
                    return Resources.Messages.EditMachineInstructions;
                }

                return Resources.Messages.EditMachineInstructionsAdmin;
            }
        }
        
        /// <summary>
        /// Gets or sets the virtual machine custom properties model for the edit screen.
        /// </summary>
        public EditableCustomPropertiesModel MachineCustomProperties { get; set; }

        /// <summary>
        /// Gets or sets the hardware custom properties model for the edit screen. Only applicable to physical machines.
        /// </summary>
        public EditableCustomPropertiesModel HardwareCustomProperties { get; set; }

        /// <summary>
        /// Gets or sets the storage model for the edit screen.
        /// </summary>
        public StorageVolumesModel StorageVolumesModel { get; set; }

        /// <summary>
        /// Gets a value indicating whether the header of the custom properties section should be visible.
        /// </summary>
        public bool IsCustomPropertiesVisible
        {
            get
            {
                return this.CanEditProperties;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the hardware and cost profile section is visible.
        /// </summary>
        public bool IsHardwareAndCostProfileVisible
        {
            get
            {
                // Also requires PhysicalMachine so the view never shows the section with no
                // hardware data behind it.
                return Machine != null && Machine.MachineType == (byte)MachineType.Physical && Machine.PhysicalMachine != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the storage and network section is visible.
        /// </summary>
        public bool IsStorageAndNetworkVisible
        {
            get
            {
                return IsAmazonMachine;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Amazon machine DNS name is visible.
        /// </summary>
        public bool IsDnsNameVisible
        {
            get
            {
                // VPC and non-VPC machines show disjoint sections: the DNS name here, the VPC info
                // below.
                return IsAmazonMachine && !AmazonMachine.IsVirtualPrivateCloud;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the delete date section is visible.
        /// </summary>
        public bool IsDeleteDateVisible
        {
            get
            {
                return Machine != null && Machine.VMDeleteDate.HasValue;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the admin password is visible.
        /// </summary>
        public bool IsAdminPasswordVisible
        {
            get
            {
                return IsAmazonMachine;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the location data is visible.
        /// </summary>
        public bool IsLocationVisible
        {
            get
            {
                return IsAmazonMachine;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the VPC info is visible.
        /// </summary>
        public bool IsVirtualPrivateCloudInfoVisible
        {
            get
            {
                return IsAmazonMachine && AmazonMachine.IsVirtualPrivateCloud;
            }
        }

        /// <summary>
        /// Gets a value indicating whether notes can be edited.
        /// </summary>
        public bool IsNotesEditable
        {
            get
            {
                // The extra IsMachineActive check is already implied by !IsReadOnly, since
                // read-only is true whenever the machine is inactive.
                return !IsReadOnly && BaseMachine.IsMachineActive;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether changing the owner of the machine is allowed.
        /// </summary>
        public bool IsOwnerEditable
        {
            get
            {
                // Checks each link from User down to GroupName, so a machine without a group
                // yields false rather than throwing.
                return User != null && Machine != null && !IsReadOnly && Machine.VirtualMachineExt != null && Machine.VirtualMachineExt.GroupName != null && User.IsInRole(Machine.VirtualMachineExt.GroupName.ToGroupScopedTaskName("Operate On Behalf Of User"));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the machine hardware is editable.
        /// </summary>
        public bool IsHardwareEditable
        {
            get
            {
                // Unlike the Amazon flags, this reads Machine directly and throws if BaseMachine
                // is null.
                return !IsReadOnly && !Machine.IsManaged;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the machine cost profile is editable.
        /// </summary>
        public bool IsCostProfileEditable
        {
            get
            {
                return !IsReadOnly && IsEnterpriseAdmin;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the storage is editable.
        /// </summary>
        public bool IsStorageEditable
        {
            get
            {
                return IsAmazonMachine && !IsReadOnly;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the elastic IP address is editable.
        /// </summary>
        public bool IsElasticIPEditable
        {
            get
            {
                return AmazonMachine != null && !IsReadOnly && IsAdmin;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the machine load balancers are editable.
        /// </summary>
        public bool IsLoadBalancersEditable
        {
            get
            {
                // Non-admins may still edit load balancers when the machine's Amazon blueprint
                // enables advanced capabilities.
                return IsAmazonMachine
                       && !IsReadOnly
                       && (IsAdmin || AmazonMachine.AmazonBlueprint.EnableAdvandedCapabilities);
            }
        }

        /// <summary>
        /// Gets or sets the users associated with this machine.
        /// </summary>
        public IEnumerable<string> Users { get; set; }

        /// <summary>
        /// Gets or sets the cost profiles available for this machine.
        /// </summary>
        public IEnumerable<CostProfile> CostProfiles { get; set; }
        
        /// <summary>
        /// Gets or sets the selected cost profile ID.
        /// </summary>
        public Guid? SelectedCostProfileId { get; set; }

        /// <summary>
        /// Gets or sets the Elastic IP addresses available for this machine.
        /// </summary>
        public IEnumerable<ElasticIpAddress> ElasticIPAddresses { get; set; }
        
        /// <summary>
        /// Gets the available load balancers for this machine. This includes existing and available load balancers.
        /// </summary>
        public IEnumerable<ElasticLoadBalancer> LoadBalancers
        {
            get
            {
                if (IsAmazonMachine)
                {
                    var selectedLoadBalancers = AmazonMachine.ElasticLoadBalancers;
                    // Editable: offer the machine's current balancers plus every other balancer in
                    // its reservation, sorted by name. Read-only: only the current ones, in their
                    // stored order.
                    if (IsLoadBalancersEditable)
                    {
                        // Deferred query; it is re-evaluated for each reservation balancer tested
                        // in the filter below.
                        var selectedLoadBalancersIds = selectedLoadBalancers.Select(l => l.Id);
                        var availableLoadBalancers =
                            AmazonMachine.AmazonReservation.ElasticLoadBalancers.Where(
                                elb => !selectedLoadBalancersIds.Contains(elb.Id));
                        
                        // The filter already drops selected IDs, so Union only removes exact
                        // duplicates and adds no duplicate entries.
                        return selectedLoadBalancers.Union(availableLoadBalancers).OrderBy(mlb => mlb.Name).ToList();
                    }

                    return selectedLoadBalancers;
                }

                // Non-Amazon machines get an empty list, never null, so views can enumerate it
                // directly.
                return new List<ElasticLoadBalancer>();
            }
        }

        /// <summary>
        /// Gets or sets the currently selected Elastic IP address ID.
        /// </summary>
        public string SelectedElasticIPAddressId
        {
            get
            {
                // An empty string means no Elastic IP is selected; the setter maps any value that
                // matches no ID back to null.
                if (AmazonMachine == null || AmazonMachine.AmazonInstance == null || AmazonMachine.AmazonInstance.ElasticIpAddress == null)
                {
                    return string.Empty;
                }

                return AmazonMachine.AmazonInstance.ElasticIpAddress.Id.ToString(CultureInfo.CurrentCulture);
            }

            set
            {
                if (AmazonMachine != null && AmazonMachine.AmazonInstance != null && ElasticIPAddresses != null)
                {
                    // IDs are compared as strings formatted the same way as the getter, so a
                    // posted value round-trips. For example, ID 7 becomes "7" in both places.
                    ElasticIpAddress ipAddress =
                        ElasticIPAddresses.FirstOrDefault(ip => ip.Id.ToString(CultureInfo.CurrentCulture) == value);
                    AmazonMachine.AmazonInstance.ElasticIpAddress = ipAddress;
                }
            }
        }

        /// <summary>
        /// Gets or sets the currently selected load balances.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public string[] SelectedLoadBalancerIds
        {
            get
            {
                if (AmazonMachine != null && AmazonMachine.ElasticLoadBalancers != null)
                {
                    return
                        AmazonMachine.ElasticLoadBalancers.Select(
                            e => e.Id.ToString(CultureInfo.CurrentCulture)).ToArray();
                }

                return new string[0];
            }

            set
            {
                // Only balancers in LoadBalancers can be selected, so posted IDs outside the
                // offered list are dropped silently.
                if (AmazonMachine != null && LoadBalancers != null && value != null)
                {
                    var selectedLoadBalancers =
                        LoadBalancers.Where(sg => value.Contains(sg.Id.ToString(CultureInfo.CurrentCulture))).ToList();

                    // Replaces the machine's whole balancer list; an empty array clears it, while
                    // a null value leaves it unchanged.
                    AmazonMachine.ElasticLoadBalancers = selectedLoadBalancers;
                }
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether this is an Amazon machine.
        /// </summary>
        private bool IsAmazonMachine
        {
            get
            {
                // Requires both the runtime type and the stored MachineType to agree before a
                // machine counts as Amazon.
                return AmazonMachine != null && Machine.MachineType == (byte)MachineType.Amazon;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the machine properties can be updated by this user.
        /// </summary>
        private bool CanEditProperties
        {
            get
            {
                // Guards Machine and User, which IsGroupAdmin and IsEnterpriseAdmin read without
                // null checks.
                return Machine != null && User != null && (IsGroupAdmin || IsEnterpriseAdmin);  
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user has permission to edit properties at a group level.
        /// </summary>
        private bool IsGroupAdmin
        {
            get
            {
                // Assumes VirtualMachineExt is non-null; only a missing group name is treated as
                // no permission.
                return Machine.VirtualMachineExt.GroupName != null && User.IsInRole(
                    Machine.VirtualMachineExt.GroupName.ToGroupScopedTaskName("Manage Any Group Virtual Machine"));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user has permission to edit properties at an enterprise level.
        /// </summary>
        private bool IsEnterpriseAdmin
        {
            // The Manage Hosts check should really be on a Manage Enterprise permission that we should create.
            // At this time managing hosts is the only thing that requires a permission at the enterprise level.
            get
            {
                // Enterprise-level access is granted by the global "Manage Hosts" role, not by a
                // group-scoped task. Throws if User is null.
                return User.IsInRole("Manage Hosts");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user has permission to operate on behalf of another user.
        /// </summary>
        private bool CanOperateOnBehalfOf
        {
            get
            {
                return Machine.VirtualMachineExt.GroupName != null && User.IsInRole(
                    Machine.VirtualMachineExt.GroupName.ToGroupScopedTaskName("Operate On Behalf Of User"));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user has admin permissions on the machine.
        /// </summary>
        private bool IsAdmin
        {
            get
            {
                // Callers must ensure Machine and User are set, since none of the three checks
                // guard them.
                return IsGroupAdmin || IsEnterpriseAdmin || CanOperateOnBehalfOf;
            }
        }
    }
}

/*
 * Models a user's machine request built around a chosen blueprint. Assigning Blueprint runs
 * Initialize, which copies the blueprint's template and group, fills unset quantities with
 * blueprint minimums and decides whether multiple disks are supported. Clearing Blueprint nulls
 * the template and group. Limits, approval thresholds and matching policies are computed on each
 * read from the blueprint and its request properties, which are looked up by name through
 * FindProperty. Machine count limits combine a per-user blueprint quota with a count available to
 * all users.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Principal;
using WellaNor.Common.Enums;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Models
{
    /// <summary>
    ///     Facade to simplify unit test setup and reduce display logic in the views.
    /// </summary>
    public class MachineRequest : Request
    {
        /// <summary>
        /// Backing field. Initialize reads it, so it must be assigned before Initialize runs.
        /// </summary>
        private Blueprint blueprint;

        public virtual Blueprint Blueprint
        {
            get { return blueprint; }
            set
            {
                blueprint = value;
                if (blueprint != null)
                {
                    // Runs on every non-null assignment, including when the same blueprint is
                    // assigned again.
                    Initialize();
                }
                else
                {
                    VirtualMachineTemplate = null;
                    ProvisioningGroup = null;
                }
            }
        }

        public virtual IList<EditableCustomProperty> MachineRequestProperties
        {
            // A new list is built on each read, so every FindProperty call filters the blueprint
            // properties again. For app-service requests, properties whose names contain
            // "hostname" (case-sensitive) are dropped.
            get { return (Blueprint != null) ? Blueprint.BlueprintProperties.Where(p => !IsPartOfAppService || !p.PropertyName.Contains("hostname")).ToList() : new List<EditableCustomProperty>(); }
        }

        public virtual IPrincipal User { get; set; }

        public virtual string AssignToUser { get; set; }

        public virtual string Location { get; set; }

        public virtual bool IsPartOfAppService { get; set; }

        public virtual string Description { get; set; }

        public virtual string Reason { get; set; }

        public virtual MachineType MachineType
        {
            // Without a template the request is treated as Virtual.
            get { return (VirtualMachineTemplate != null) ? (MachineType)VirtualMachineTemplate.MachineType : MachineType.Virtual; }
        }

        public virtual string InterfaceTypeId
        {
            get { return (VirtualMachineTemplate != null) ? VirtualMachineTemplate.InterfaceTypeId : null; }
        }

        public virtual WorkflowInfo WorkflowInfo
        {
            get { return (VirtualMachineTemplate != null) ? VirtualMachineTemplate.WorkflowInfo : null; }
        }

        public virtual string BlueprintName
        {
            get { return (VirtualMachineTemplate != null) ? VirtualMachineTemplate.VirtualMachineTemplateName : string.Empty; }
        }

        public virtual decimal? NumberOfMachines { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public virtual decimal MinNumberOfMachines
        {
            // The lower bound is fixed at one machine, which is also the default count set in
            // Initialize.
            get { return 1; }
        }

        public virtual int? AvailableMachineCountForAllUsers { get; set; }

        public virtual int? MaxNumberOfMachinesFromBlueprintForUser
        {
            get
            {
                int? maxNumberOfMachinesFromBlueprintForUser = null;
                if (VirtualMachineTemplate != null)
                {
                    int? maxVmsPerUser = VirtualMachineTemplate.MaxVMsPerUser;
                    if (maxVmsPerUser.HasValue)
                    {
                        // The remaining quota is the per-user limit minus the machines the user
                        // already has from this blueprint: 5 - 3 = 2. If the template sets no
                        // limit, the result is null.
                        maxNumberOfMachinesFromBlueprintForUser = (VirtualMachineTemplate.MaxVMsPerUser.Value - this.NumberOfUserMachinesFromBlueprint);
                    }
                }

                return maxNumberOfMachinesFromBlueprintForUser;
            }
        }

        public virtual decimal? MaxNumberOfMachines
        {
            get
            {
                var fromBp = this.MaxNumberOfMachinesFromBlueprintForUser;
                var fromAllUsers = this.AvailableMachineCountForAllUsers;

                // Starts from the all-users count. That count is also the result for app-service
                // requests or when the blueprint sets no per-user limit.
                decimal? max = fromAllUsers;

                if (!IsPartOfAppService && fromBp != null)
                {
                    // The smaller limit wins: 2 from the blueprint and 10 for all users give 2.
                    // With no all-users count, a blueprint limit of 4 alone gives 4.
                    max = (fromAllUsers != null) ? (decimal)Math.Min(fromBp.Value, fromAllUsers.Value) : (decimal)fromBp.Value;
                }

                return max;
            }
        }

        public int NumberOfUserMachinesFromBlueprint { get; set; }

        public virtual decimal? LeaseDays { get; set; }

        public virtual decimal? MinLeaseDays
        {
            get
            {
                int? min = (Blueprint != null) ? Blueprint.MinLeaseDays : null;
                // Widens the blueprint's integer bound to decimal and keeps null when the
                // blueprint or its bound is missing. The other Min and Max getters follow the same
                // pattern.
                return (min.HasValue) ? min.GetValueOrDefault() : (decimal?)null;
            }
        }

        public virtual decimal? MaxLeaseDays
        {
            get
            {
                int? max = (Blueprint != null) ? Blueprint.MaxLeaseDays : null;
                return (max.HasValue) ? max.GetValueOrDefault() : (decimal?)null;
            }
        }

        public virtual decimal? ApprovalLeaseDays
        {
            // Approval thresholds are read from request properties by name. Each is null unless
            // its value parses as a decimal.
            get { return GetApprovalValue("__approval_leasedays"); }
        }

        public virtual decimal? Cpus { get; set; }

        public virtual decimal? MinCpus
        {
            get
            {
                int? min = (Blueprint != null) ? Blueprint.MinCpu : null;
                return (min.HasValue) ? min.GetValueOrDefault() : (decimal?)null;
            }
        }

        public virtual decimal? MaxCpus
        {
            get
            {
                int? max = (Blueprint != null) ? Blueprint.MaxCpu : null;
                return (max.HasValue) ? max.GetValueOrDefault() : (decimal?)null;
            }
        }

        public virtual decimal? ApprovalCpus
        {
            get { return GetApprovalValue("__approval_cpu"); }
        }

        public virtual string MatchingPolicyCpu
        {
            get
            {
                EditableCustomProperty matchingPolicyCpu = FindProperty("__matching_cpu");
                // The property's text is parsed with ToEnum into a TemplateResourceMatch and shown
                // by its display string. A missing property gives null.
                return (matchingPolicyCpu != null) ? ((TemplateResourceMatch)matchingPolicyCpu.PropertyValue.ToEnum<TemplateResourceMatch>()).GetDisplayString() : null;
            }
        }

        public virtual decimal? Memory { get; set; }

        public virtual decimal? MinMemory
        {
            get
            {
                long? min = (Blueprint != null) ? Blueprint.MinMemory : null;
                return (min.HasValue) ? min.GetValueOrDefault() : (decimal?)null;
            }
        }

        public virtual decimal? MaxMemory
        {
            get
            {
                long? max = (Blueprint != null) ? Blueprint.MaxMemory : null;
                return (max.HasValue) ? max.GetValueOrDefault() : (decimal?)null;
            }
        }

        public virtual decimal? ApprovalMemory
        {
            get { return GetApprovalValue("__approval_memory"); }
        }

        public virtual string MatchingPolicyMemory
        {
            get
            {
                EditableCustomProperty matchingPolicyMemory = FindProperty("__matching_memory");
                return (matchingPolicyMemory != null) ? ((TemplateResourceMatch)matchingPolicyMemory.PropertyValue.ToEnum<TemplateResourceMatch>()).GetDisplayString() : null;
            }
        }

        public virtual decimal? Storage { get; set; }

        public virtual decimal? MinStorage
        {
            get
            {
                long? min = (Blueprint != null) ? Blueprint.MinStorage : null;
                return (min.HasValue) ? min.GetValueOrDefault() : (decimal?)null;
            }
        }

        public virtual decimal? MaxStorage
        {
            get
            {
                long? max = (Blueprint != null) ? Blueprint.MaxStorage : null;
                return (max.HasValue) ? max.GetValueOrDefault() : (decimal?)null;
            }
        }

        public virtual decimal? ApprovalStorage
        {
            get { return GetApprovalValue("__approval_disksize"); }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Multi")]
        public bool IsMultiStorageSupported { get; private set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<GenericStorageVolume> Volumes { get; set; }

        /// <summary>
        /// Reads the blueprint's own template rather than VirtualMachineTemplate, so it does not
        /// depend on Initialize having run.
        /// </summary>
        public int? MaxVolumes => ((Blueprint != null) && (Blueprint.Template != null)) ? Blueprint.Template.ReconfigureMaxDisks : (int?) null;

        public virtual EditableCustomProperty FindProperty(string propertyName)
        {
            // The name comparison ignores case, and the first match wins.
            return (MachineRequestProperties != null) ? MachineRequestProperties.FirstOrDefault(p => string.Equals(propertyName, p.PropertyName, StringComparison.OrdinalIgnoreCase)) : null;
        }

        private string FindPropertyValue(string propertyName)
        {
            EditableCustomProperty property = FindProperty(propertyName);
            return (property != null) ? property.PropertyValue : null;
        }

        private decimal? GetApprovalValue(string approvalPropertyName)
        {
            decimal? approvalValue;
            EditableCustomProperty approvalProperty = FindProperty(approvalPropertyName);
            if (approvalProperty != null && approvalProperty.PropertyValue != null)
            {
                decimal output = 0;
                // Parsed with the current culture: "4" gives 4, while unparseable text gives null
                // rather than 0.
                bool result = Decimal.TryParse(approvalProperty.PropertyValue, out output);
                approvalValue = (result) ? output : (decimal?)null;
            }
            else
            {
                approvalValue = null;
            }
            return approvalValue;
        }

        private void Initialize()
        {
            // The template must be assigned before the switch below, because MachineType reads
            // VirtualMachineTemplate.
            VirtualMachineTemplate = blueprint.Template;
            ProvisioningGroup = blueprint.Group;
            // Each quantity keeps any value already entered and otherwise takes the blueprint
            // minimum, so switching blueprints does not reset user input. A null minimum leaves
            // the quantity null.
            NumberOfMachines = (NumberOfMachines == null) ? MinNumberOfMachines : NumberOfMachines;
            LeaseDays = (LeaseDays == null) ? MinLeaseDays : LeaseDays;
            Cpus = (Cpus == null) ? MinCpus : Cpus;
            Memory = (Memory == null) ? MinMemory : Memory;
            Storage = (Storage == null) ? MinStorage : Storage;
            switch (MachineType)
            {
                case MachineType.Cloud:
                    // Cloud machines always allow multiple volumes.
                    IsMultiStorageSupported = true;
                    break;
                case MachineType.Virtual:
                // The desktop-virtual value comes from a different enum and is cast so it can
                // share this case.
                case (MachineType)VirtualMachineType.DesktopVirtual:
                    if (VirtualMachineTemplate != null)
                    {
                        var interfaceTypeId = VirtualMachineTemplate.InterfaceTypeId;
                        // The property name is matched ignoring case, but the value itself is
                        // compared exactly below.
                        var cloneType = FindPropertyValue("__Clone_Type");

                        // vSphere supports multiple disks unless it uses linked clones; Kvm,
                        // vCloudComponent and Scvmm always do. For example, vSphere with "Linked"
                        // gives false, and vSphere with no clone type gives true.
                        IsMultiStorageSupported = ((interfaceTypeId == "vSphere") && (cloneType != "Linked"))
                            || ((interfaceTypeId == "Kvm")
                            || (interfaceTypeId == "vCloudComponent")
                            || (interfaceTypeId == "Scvmm"));
                    }
                    break;
                // Other types, and Virtual requests without a template, leave
                // IsMultiStorageSupported at its previous value, because only this method sets it.
                default:
                    break;
            }
        }
    }
}

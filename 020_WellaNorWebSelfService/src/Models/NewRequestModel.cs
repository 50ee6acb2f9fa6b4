/*
 * Builds the view model for a new machine request. It wraps a MachineRequest and derives form
 * rows, instruction text, option lists and visibility flags from that request, its blueprint and
 * the current user's roles. The slider and spin rows are built on first read and cached in private
 * fields. MachineRequest must therefore be set before those rows are read, and later changes to it
 * are not picked up. Amazon-only members go through AmazonMachineRequest, which is null for other
 * request types. Most visibility flags fall back on IsGroupAdmin, which checks the user's role for
 * the request's own provisioning group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using WellaNor.AmazonWSModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Utilities;
using Resources;
using WellaNor.Common.Enums;

namespace WellaNor.Web.SelfService.Models
{
    public class NewRequestModel
    {
        // private fields
        private IList<EditableCustomProperty> originalProperties = new List<EditableCustomProperty>();

        // public properties

        public MachineRequest MachineRequest { get; set; }

        /// <summary>
        /// A plain as-cast, so it is null when MachineRequest is null or is any other subtype.
        /// Amazon-specific members test it rather than MachineType.
        /// </summary>
        public AmazonMachineRequest AmazonMachineRequest { get { return this.MachineRequest as AmazonMachineRequest; } }

        public EditableCustomPropertiesModel NewRequestCustomProperties { get; set; }

        public DynamicEditableCustomPropertiesModel NewRequestDynamicProperties { get; set; }

        public IList<EditableCustomProperty> OriginalCustomProperties { get { return this.originalProperties; } }

        // The custom properties should always be what the user is able to submit.  We only want to send in the custom properties that are not the property the user specified
        public IList<EditableCustomProperty> ResolvedCustomProperties
        {
            get
            {
                // Show any editable custom properties that the blueprint publisher wants the user to configure.
                if (this.IsEditableCustomPropertiesVisible)
                {
                    // The merge adds into the editable model's own list, not into a copy, so the
                    // merged result stays in NewRequestCustomProperties after the getter returns.
                    var editableProperties = NewRequestCustomProperties.EditableCustomProperties;
                    foreach (var property in OriginalCustomProperties)
                    {
                        // Names are compared ignoring case, so each name appears once and later
                        // reads add nothing new. For example, with editable {A} and originals {a,
                        // B}, only B is added.
                        if (!editableProperties.Any(
                            p => p.PropertyName.Equals(property.PropertyName, StringComparison.OrdinalIgnoreCase)))
                        {
                            // This clears the value on the original object itself, so the same
                            // entry in OriginalCustomProperties loses its value too.
                            property.PropertyValue = null;
                            editableProperties.Add(property);
                        }
                    }

                    return editableProperties;
                }

                // Users who are not group admins get a fresh empty list, so no custom properties
                // are submitted for them.
                return new List<EditableCustomProperty>();
            }
        }

        public StorageVolumesModel StorageVolumesModel { get; set; }

        public String RequestInstructions
        {
            get
            {
                if (MachineRequest != null)
                {
                    String instructions = null;
                    // Physical and AmazonVM requests get their own texts, and every other machine
                    // type falls to the virtual-machine text.
                    switch (MachineRequest.MachineType)
                    {
                        case MachineType.Physical:
                            instructions = Resources.Messages.RequestInstructionsPhysical;
                            break;
                        case MachineType.AmazonVM:
                            instructions = Resources.Messages.RequestInstructionsCloud;
                            break;
                        default:
                            instructions = Resources.Messages.RequestInstructionsVirtual;
                            break;
                    }

                    // The blueprint name fills the placeholder of the chosen resource string,
                    // formatted with the current culture.
                    return String.Format(CultureInfo.CurrentCulture, instructions, MachineRequest.BlueprintName);
                }

                return null;
            }
        }

        public String RequestWorkflowInstructions
        {
            get
            {
                if (MachineRequest.WorkflowInfo == null)
                {
                    return String.Empty;
                }

                // The workflow name is wrapped in bold tags, so the returned string carries HTML
                // markup.
                return String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.Messages.RequestWorkflowInstructions, "<b>" + MachineRequest.WorkflowInfo.WorkflowName + "</b>");
            }
        }

        public bool IsRequestWorkflowInstructionsVisible
        {
            get
            {
                // Requires workflow info on the request and group-admin rights together; with no
                // request the result is false.
                return (MachineRequest != null && MachineRequest.WorkflowInfo != null && string.IsNullOrEmpty(MachineRequest.WorkflowInfo.WorkflowID.ToString()))
                       && IsGroupAdmin;
            }
        }

        private SpinEditRow numberOfMachinesRow;
        public SpinEditRow NumberOfMachinesRow
        {
            get
            {
                // Built once and cached. With a null MachineRequest the field stays null, so a
                // later read can still build the row.
                if (numberOfMachinesRow == null && MachineRequest != null)
                {
                    Blueprint blueprint = MachineRequest.Blueprint;

                    // When the request already carries a "hostname" property, the count is shown
                    // but cannot be edited.
                    bool isEditable = MachineRequest.FindProperty("hostname") == null;

                    string valueName = "MachineRequest.NumberOfMachines";
                    // For XenDesktop and AppService blueprints the bound name gets a prefix,
                    // giving "NewAppServiceRequest.MachineRequest.NumberOfMachines".
                    if (blueprint.TemplateMachineTypeT == ManagementModel.MachineTypeT.XenDesktop
                        || blueprint.TemplateMachineTypeT == ManagementModel.MachineTypeT.AppService)
                    {
                        valueName = string.Format(CultureInfo.CurrentCulture, "NewAppServiceRequest.{0}", valueName);
                    }

                    // The spin edit is bounded by the request's own minimum and maximum, not by
                    // the blueprint's.
                    numberOfMachinesRow = new SpinEditRow("numberOfMachinesSpinEdit",
                        valueName,
                        Resources.Labels.NumberOfMachinesRequested, // required label
                        isEditable,
                        MachineRequest.MinNumberOfMachines,
                        MachineRequest.MaxNumberOfMachines);
                }

                return numberOfMachinesRow;
            }
        }

        private SliderEditRow leaseDaysRow;
        public SliderEditRow LeaseDaysRow
        {
            get
            {
                if (leaseDaysRow == null && MachineRequest != null && MachineRequest.Blueprint != null)
                {
                    Blueprint blueprint = MachineRequest.Blueprint;
                    int? minLeaseDays = blueprint.MinLeaseDays;
                    int? maxLeaseDays = blueprint.MaxLeaseDays;

                    // Editable only when both bounds exist and the maximum exceeds the minimum.
                    // For example, min 1 and max 30 gives a slider, while min 7 and max 7, or a
                    // missing bound, gives a fixed value.
                    bool isEditable = maxLeaseDays != null && minLeaseDays != null && maxLeaseDays.Value > minLeaseDays.Value;

                    // The blueprint's approval lease days and the indefinite label are passed to
                    // the slider along with the bounds.
                    leaseDaysRow = new SliderEditRow("leaseDaysSpinEdit",
                        "MachineRequest.LeaseDays",
                        Resources.Labels.LeaseDuration, // required label
                        isEditable,
                        minLeaseDays,
                        maxLeaseDays,
                        1,
                        0,
                        blueprint.ApprovalLeaseDays,
                        Resources.Labels.Indefinite);
                }

                return leaseDaysRow;
            }
        }

        private SliderEditRow cpuRow;
        public SliderEditRow CpuRow
        {
            get
            {
                if (cpuRow == null && MachineRequest != null && MachineRequest.Blueprint != null)
                {
                    Blueprint blueprint = MachineRequest.Blueprint;
                    int? minCpu = blueprint.MinCpu;
                    int? maxCpu = blueprint.MaxCpu;

                    // Uses the same bound rule as lease days, but Amazon requests are never
                    // editable here.
                    bool isEditable = (maxCpu != null) && (minCpu != null) && (maxCpu.Value > minCpu.Value) && (MachineRequest.MachineType != MachineType.AmazonVM);

                    cpuRow = new SliderEditRow("cpuSpinEdit",
                        "MachineRequest.Cpus", Resources.Labels.NumberCPU, isEditable, minCpu, maxCpu, 1, 0, blueprint.ApprovalCpu);
                }

                return cpuRow;
            }
        }

        private SliderEditRow memoryRow;
        public SliderEditRow MemoryRow
        {
            get
            {
                if (memoryRow == null && MachineRequest != null && MachineRequest.Blueprint != null)
                {
                    Blueprint blueprint = MachineRequest.Blueprint;
                    long? minMemory = blueprint.MinMemory;
                    long? maxMemory = blueprint.MaxMemory;

                    bool isEditable = maxMemory != null && minMemory != null && (maxMemory.Value > minMemory.Value) && (MachineRequest.MachineType != MachineType.AmazonVM);

                    // Memory passes 128 in the position where the CPU and lease rows pass 1.
                    memoryRow = new SliderEditRow("memorySpinEdit",
                        "MachineRequest.Memory", Resources.Labels.MemoryInMB, isEditable, minMemory, maxMemory, 128, 0, blueprint.ApprovalMemory);
                }

                return memoryRow;
            }
        }

        private SliderEditRow storageRow;
        public SliderEditRow StorageRow
        {
            get
            {
                if (storageRow == null && MachineRequest != null && MachineRequest.Blueprint != null)
                {
                    // Multi-storage support only counts for requests that are not Amazon requests.
                    var isMultiStorageSupported = ((MachineRequest.MachineType != MachineType.AmazonVM) && MachineRequest.IsMultiStorageSupported);

                    Blueprint blueprint = MachineRequest.Blueprint;
                    long? minStorage = blueprint.MinStorage;
                    // With multi-storage the maximum is pinned to the minimum, so the slider
                    // collapses to one value. For example, min 20 and max 100 become 20 to 20.
                    long? maxStorage = isMultiStorageSupported ? blueprint.MinStorage : blueprint.MaxStorage;

                    // Not editable for Amazon requests, or whenever the request supports
                    // multi-storage, whatever the bounds are.
                    bool isEditable = maxStorage != null && minStorage != null && (maxStorage.Value > minStorage.Value) && (MachineRequest.MachineType != MachineType.AmazonVM) && !MachineRequest.IsMultiStorageSupported;

                    storageRow = new SliderEditRow("storageSpinEdit", "MachineRequest.Storage", Resources.Labels.StorageInGB, isEditable, minStorage, maxStorage, 1, 0, blueprint.ApprovalStorage);
                    // Linked-clone blueprints also make the row read-only; this is set after the
                    // row is constructed.
                    storageRow.IsReadOnly = IsLinkedClone(blueprint);
                }

                return storageRow;
            }
        }

        public IEnumerable<string> AvailableLocations { get; set; }

        public IEnumerable<InstanceTypeView> AvailableInstanceTypes { get; set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public IEnumerable<ProvisionInto> AvailableProvisionIntoValues
        {
            // Lists every ProvisionInto value sorted by its display string, rebuilt on each read.
            get { return Enum.GetValues(typeof(ProvisionInto)).Cast<ProvisionInto>().OrderBy(p => p.GetDisplayString()); }
        }

        public IEnumerable<SecurityGroup> AvailableSecurityGroups { get; set; }

        public IEnumerable<Subnet> AvailableSubnets { get; set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public int[] SelectedSecurityGroupIds
        {
            get
            {
                if (AmazonMachineRequest != null && AmazonMachineRequest.SecurityGroups != null)
                {
                    // Projects the Amazon request's groups to their ids. Non-Amazon requests, or
                    // requests without groups, get an empty array.
                    return AmazonMachineRequest.SecurityGroups.Select(sg => sg.Id).ToArray();
                }

                return new int[] { };
            }

            set
            {
                // Only ids found in AvailableSecurityGroups are kept, and without that list the
                // assignment is skipped, so the list must be set before this setter runs. For
                // example, value {3, 9} with available ids {1, 3} stores only group 3.
                if (AmazonMachineRequest != null && AvailableSecurityGroups != null)
                {
                    var selectedSecurityGroups = AvailableSecurityGroups.Where(sg => value.Contains(sg.Id)).ToList();
                    AmazonMachineRequest.SecurityGroups = selectedSecurityGroups;
                }
            }
        }

        public int SelectedSubnetId
        {
            get
            {
                // Zero is returned when there is no subnet or the request is not an Amazon
                // request.
                return AmazonMachineRequest != null && AmazonMachineRequest.Subnet != null ? AmazonMachineRequest.Subnet.Id : 0;
            }

            set
            {
                if (AmazonMachineRequest != null && AvailableSubnets != null)
                {
                    // An id missing from AvailableSubnets sets Subnet to null. If AvailableSubnets
                    // is unset, the assignment is skipped altogether.
                    var selectedSubnet = AvailableSubnets.FirstOrDefault(s => s.Id == value);
                    AmazonMachineRequest.Subnet = selectedSubnet;
                }
            }
        }

        public bool IsEditableCustomPropertiesVisible
        {
            // Editable custom properties are shown to group admins only, and the same check gates
            // ResolvedCustomProperties.
            get { return IsGroupAdmin; }
        }

        public bool IsAdditionalSettingsVisible
        {
            get
            {
                // True when dynamic properties exist or when any of the other optional sections is
                // visible.
                return (NewRequestDynamicProperties != null && NewRequestDynamicProperties.IsNotEmpty)
                    || (IsLocationsVisible || IsAssignToVisible || IsProvisionIntoVisible || IsEditableCustomPropertiesVisible);
            }
        }

        public bool IsStorageVisible
        {
            get { return MachineRequest.IsMultiStorageSupported; }
        }

        public bool IsAmazonNetworkVisible
        {
            get { return AmazonMachineRequest != null && (AmazonMachineRequest.IsAdvancedCapabilitiesEnabled || IsGroupAdmin); }
        }

        public bool IsLocationsVisible
        {
            get
            {
                if (MachineRequest != null)
                {
                    var displayLocationToUser = MachineRequest.FindProperty("__displayLocationToUser");
                    // The "__displayLocationToUser" property must equal "true", ignoring case,
                    // unless the user is a group admin. Either way, at least one location must be
                    // available.
                    bool showlocations = ( displayLocationToUser != null && string.Equals(displayLocationToUser.PropertyValue, "true", StringComparison.OrdinalIgnoreCase)) || IsGroupAdmin;
                    return  showlocations && AvailableLocations != null && AvailableLocations.Any();
                }
                return false;
            }
        }

        public bool IsAssignToVisible
        {
            get
            {
                if (MachineRequest != null)
                {
                    var userIdentity = MachineRequest.User;
                    // Without a user identity no role can be checked, so the section stays hidden.
                    if (userIdentity == null)
                        return false;

                    var workflowInfo = MachineRequest.WorkflowInfo;
                    // The on-behalf-of role is needed in every case, plus either workflow info or
                    // group-admin rights.
                    return ((workflowInfo != null && !string.IsNullOrEmpty(workflowInfo.WorkflowID.ToString())) || IsGroupAdmin)
                        && userIdentity.IsInRole("Operate On Behalf Of User");
                }

                return false;
            }
        }

        public bool IsInstanceTypesVisible
        {
            get { return AmazonMachineRequest != null; }
        }

        public bool IsProvisionIntoVisible
        {
            get
            {
                // vCloud requests need their PAYG advanced-capabilities property set to "true",
                // ignoring case, or admin rights. Every other type shows the field only for Amazon
                // requests that have advanced capabilities or an admin user.
                if (MachineRequest.MachineType == MachineType.VCloud)
                {
                    return IsGroupAdmin || (MachineRequest.FindProperty("__VCloud.PAYG.AdvancedCapabilities") != null && string.Equals(MachineRequest.FindProperty("__VCloud.PAYG.AdvancedCapabilities").PropertyValue, "true", StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    return AmazonMachineRequest != null && (AmazonMachineRequest.IsAdvancedCapabilitiesEnabled || IsGroupAdmin);
                }
            }
        }

        public bool IsSubnetFieldsVisible
        {
            // Subnet fields appear only for Amazon requests that provision into a subnet.
            get { return AmazonMachineRequest != null && AmazonMachineRequest.ProvisionInto == ProvisionInto.Subnet; }
        }

        public bool IsGroupAdmin
        {
            get
            {
                if (MachineRequest == null)
                    return false;
                var userIdentity = MachineRequest.User;
                var provisioningGroup = MachineRequest.ProvisioningGroup;
                // The role checked is the group-scoped task name built from the provisioning
                // group's name, so admin rights apply per group. A missing user or group yields
                // false.
                return userIdentity != null && provisioningGroup != null &&
                    userIdentity.IsInRole(
                        provisioningGroup.GroupName.ToGroupScopedTaskName(
                            "Manage Any Group Virtual Machine"));
            }
        }

        private static bool IsLinkedClone(Blueprint blueprint)
        {
            var isLinkedClone = false;
            var cloneType = blueprint.FindProperty("__Clone_Type");
            // Unlike the other property checks, this comparison is exact and case-sensitive, so
            // "linked" does not count.
            if (cloneType != null && cloneType.PropertyValue == "Linked")
            {
                isLinkedClone = true;
            }
            return isLinkedClone;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "This property is required for the MVC enduser interface")]
        public bool IsLocationRequired
        {
            // Always false, so location is never required.
            get { return false; }
        }
    }
}

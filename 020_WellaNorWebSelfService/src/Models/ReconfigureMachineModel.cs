/*
 * Holds the form state for a self-service reconfigure request on a machine. Most editable
 * properties read and write straight through to the wrapped ResourceRequest, so the request object
 * is the shared state that gets submitted. Blueprint limits and the machine's current memory set
 * the CPU and memory slider bounds. Whether the execution-type and shutdown options can be changed
 * depends on the template's settings and on the user's admin roles. The constructor writes
 * defaults through those pass-through properties, so a request must be supplied before any of them
 * are used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security.Principal;
using System.Web.Script.Serialization;

using WellaNor.ManagementModel;
using WellaNor.EvteToModel.Common;
using WellaNor.Web.Common;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Resources;
using WellaNor.Web.Common.Utilities;

using Enums = WellaNor.Web.Common.Resources.Enums;
using Messages = WellaNor.Web.Common.Resources.CommonMessages;

namespace WellaNor.Web.SelfService.Models
{
    public class ReconfigureMachineModel
    {
        /// <summary>
        /// Numeric codes stored in ReconfigureRequest.ExecutionType and offered by
        /// AvailableExecutionTypes.
        /// </summary>
        private const byte ExecutionTypeImmediate = 1;
        private const byte ExecutionTypeScheduled = 2;
        private const byte ExecutionTypeOwnerApproval = 3;

        /// <summary>
        /// Slider rows are built once on first read and then cached.
        /// </summary>
        SliderEditRow cpuRow;
        SliderEditRow memoryRow;
        public ReconfigureMachineModel(BaseMachine machine, Blueprint blueprint, ResourceRequest request, IPrincipal user)
        {
            VirtualMachine = machine;
            Blueprint = blueprint;
            ReconfigureRequest = request;
            User = user;
            // These defaults are written into the supplied request and replace whatever values it
            // held. ExecutionType is set last, so its setter also clears any schedule.
            IsShutdownBeforeReconfigure = true;
            IsRetryOnFailure = false;
            ExecutionType = ExecutionTypeImmediate;
        }

        public BaseMachine VirtualMachine { get; set; }

        public Blueprint Blueprint { get; set; }

        public ResourceRequest ReconfigureRequest { get; set; }

        public IPrincipal User { get; set; }

        public bool IsReadOnly { get; set; }

        //******************** From here to the opening comment is for editing Machine Properties

        public VirtualMachineTemplate Template
        {
            // Reads the template from the inner virtual machine of the wrapped machine.
            get { return VirtualMachine == null ? null : VirtualMachine.VirtualMachine.VirtualMachineTemplate; }
        }

        public Guid VirtualMachineId
        {
            get { return VirtualMachine == null ? Guid.Empty : VirtualMachine.VirtualMachineId; }
        }

        public string VirtualMachineName
        {
            get { return VirtualMachine == null ? null : VirtualMachine.VirtualMachineName; }
        }

        public string BlueprintName
        {
            get { return VirtualMachine == null ? null : VirtualMachine.TemplateName; }
        }

        public string GroupName
        {
            get { return VirtualMachine == null ? null : VirtualMachine.GroupName; }
        }

        public string HostName
        {
            get { return VirtualMachine == null ? null : VirtualMachine.HostName; }
        }

        public int Cpus
        {
            get { return ReconfigureRequest == null ? 0 : ReconfigureRequest.Cpu; }
            set { if (ReconfigureRequest != null) ReconfigureRequest.Cpu = value; }
        }

        public SliderEditRow CpuRow
        {
            get
            {
                if (cpuRow == null && ReconfigureRequest != null)
                {
                    int? minValue = Blueprint.MinCpu; // MaxCpu can be null due to absence of hardware assistance.
                    // When MaxCpu is absent the range collapses, e.g. MinCpu 2 gives 2..2, and
                    // SpinEditRow.IsReadOnly then reports true.
                    int? maxValue = Blueprint.MaxCpu ?? Blueprint.MinCpu;
                    // Small step 1, large step 2; the blueprint's ApprovalCpu is passed as the
                    // approval value shown in the help text.
                    cpuRow = new SliderEditRow("cpuSpinEdit", "Cpus", Resources.Labels.NumberCPU, true, minValue, maxValue, 1, 2, Blueprint.ApprovalCpu);
                    // The constructor sets Value to the minimum, so the request's current CPU
                    // count is applied afterwards. Later changes to Cpus do not update the cached
                    // row.
                    cpuRow.Value = ReconfigureRequest.Cpu;
                }

                return cpuRow;
            }
        }

        public int MemoryMB
        {
            get { return ReconfigureRequest == null ? 0 : ReconfigureRequest.Memory; }
            set { if (ReconfigureRequest != null) ReconfigureRequest.Memory = value; }
        }

        public SliderEditRow MemoryRow
        {
            get
            {
                if (memoryRow == null && ReconfigureRequest != null)
                {
                    bool hasMaxMemory = Blueprint.MaxMemory.HasValue; // can be null due to absence of hardware assistance.
                    // With no MaxMemory both bounds become the machine's current total memory, so
                    // the slider is fixed at that value. For example, 4096 gives 4096..4096.
                    long? minMemory = Blueprint.MaxMemory.HasValue ? Blueprint.MinMemory : VirtualMachine.VirtualMachine.VMTotalMemoryMB;
                    long? maxMemory = hasMaxMemory ? Blueprint.MaxMemory : VirtualMachine.VirtualMachine.VMTotalMemoryMB;
                    // Memory moves in 128 MB small steps with a large step of 0.
                    memoryRow = new SliderEditRow("memorySpinEdit", "MemoryMB", Resources.Labels.MemoryInMB, true, minMemory, maxMemory, 128, 0, Blueprint.ApprovalMemory);
                    memoryRow.Value = ReconfigureRequest.Memory;
                }

                return memoryRow;
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<NetworkAdapter> ReconfigureRequestNetworks { get; set; }

        public IEnumerable<string> AvailableNetworkNames { get; set; }

        public string AvailableNetworkNamesJson
        {
            get
            {
                if (AvailableNetworkNames == null)
                    return string.Empty;

                // Serialized as a JSON array, e.g. ["LAN","DMZ"]. An empty string, not null,
                // stands for no list.
                return new JavaScriptSerializer().Serialize(AvailableNetworkNames);
            }
        }

        public bool IsExecutionTypeEnabled
        {
            get
            {
                // Enabled for group or enterprise admins. Otherwise it is enabled only when the
                // template's ReconfigureExecutionSelector is null or 0.
                return IsPropertiesVisible || Template.ReconfigureExecutionSelector.GetValueOrDefault() == 0;
            }
        }

        public byte ExecutionType
        {
            get
            {
                return ReconfigureRequest.ExecutionType;
            }
            set
            {
                ReconfigureRequest.ExecutionType = value;
                // The new type is stored first, so IsScheduled sees it. Any other choice than
                // scheduled clears the stored schedule.
                if (!IsScheduled) ScheduledExecutionDate = null;
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public IList<KeyValuePair<byte,string>> AvailableExecutionTypes
        {
            get
            {
                // A new list is built on every read, pairing codes 1, 2 and 3 with their localized
                // labels.
                return new List<KeyValuePair<byte, string>>
                {
                    new KeyValuePair<byte, string>(ExecutionTypeImmediate, Enums.ExecutionType_Immediate),
                    new KeyValuePair<byte, string>(ExecutionTypeScheduled, Enums.ExecutionType_Scheduled),
                    new KeyValuePair<byte, string>(ExecutionTypeOwnerApproval, Enums.ExecutionType_OwnerApproved)
                };
            }
        }

        public bool IsScheduled
        {
            get
            {
                return ExecutionType == ExecutionTypeScheduled;
            }
        }

        public string ScheduledExecutionDate
        {
            get
            {
                // Null unless execution is scheduled and a schedule value exists.
                if (ReconfigureRequest == null || !IsScheduled || !ReconfigureRequest.Schedule.HasValue)
                    return null;

                // The stored schedule is turned into local time and formatted with the UI
                // culture's short date and short time patterns joined by a space.
                return ReconfigureRequest.Schedule.Value.ToLocalTime().ToString(
                        CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern + " " +
                        CultureInfo.CurrentUICulture.DateTimeFormat.ShortTimePattern,
                        CultureInfo.CurrentCulture);
            }
            set
            {
                if (ReconfigureRequest != null)
                    ReconfigureRequest.Schedule = value == null ? (DateTime?)null : value.ToDateTime();
            }
        }

        public bool IsShutdownBeforeReconfigureEnabled
        {
            get
            {
                // Same rule as IsExecutionTypeEnabled, but using the template's
                // ReconfigureForceShutdown setting.
                return IsPropertiesVisible || Template.ReconfigureForceShutdown.GetValueOrDefault() == 0;
            }
        }

        public bool IsShutdownBeforeReconfigure
        {
            get
            {
                return ReconfigureRequest.ForceShutdown;
            }
            set
            {
                ReconfigureRequest.ForceShutdown = value;
            }
        }

        public bool IsRetryOnFailure
        {
            get
            {
                return ReconfigureRequest.Retry;
            }
            set
            {
                ReconfigureRequest.Retry = value;
            }
        }

        public string Reason
        {
            get
            {
                return ReconfigureRequest.Reason;
            }
            set
            {
                ReconfigureRequest.Reason = value;
            }
        }

        //******************** From here to above comment is for editing Machine Properties

        public bool IsPropertiesVisible
        {
            get
            {
                // True for either role; the role checks are defined below.
                return IsGroupAdmin || IsEnterpriseAdmin;
            }
        }

        // Requirement is to add a network when max networks value is not provided in the template properties,
        // thus the default value is set to true.
        public bool CanAddNetwork
        {
            // Only a configured value of 0 or less blocks adding.
            get { return Template.ReconfigureMaxNetworks == null || Template.ReconfigureMaxNetworks.Value > 0; }
        }

        private bool IsGroupAdmin
        {
            get
            {
                // The null checks short-circuit, so IsInRole runs only when a group name exists.
                // The role name is built from that group name and the task name.
                return VirtualMachine != null && VirtualMachine.VirtualMachineExt != null && VirtualMachine.VirtualMachineExt.GroupName != null && User.IsInRole(VirtualMachine.VirtualMachineExt.GroupName.ToGroupScopedTaskName("Manage Any Group Virtual Machine"));
            }
        }

        private bool IsEnterpriseAdmin
        {
            get
            {
                // Checks for the "Manage Hosts" role.
                return User.IsInRole("Manage Hosts");
            }
        }
    }
}

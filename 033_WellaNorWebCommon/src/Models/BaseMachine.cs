/*
 * Presents a VirtualMachine as display-ready values. Each getter guards against a missing machine
 * or missing extension data and falls back to an empty string, zero, Guid.Empty or null. The
 * VirtualMachine setter is where derived state is built: it rebuilds EditableCustomProperties from
 * the machine's properties. Many text fields also require IsManaged, so unmanaged machines show
 * blanks, though some, such as GroupName and HostName, do not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.EvteToModel.Common;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Models
{
    /// <summary>
    ///     Facade to simplify unit test setup and reduce display logic in the views.
    /// </summary>
    public class BaseMachine
    {
        /// <summary>
        /// Backing field for VirtualMachine. Assign through the property so that
        /// EditableCustomProperties stays in step with the machine.
        /// </summary>
        private VirtualMachine virtualMachine;

        public VirtualMachine VirtualMachine
        {
            get { return virtualMachine; }
            set
            {
                virtualMachine = value;
                if (virtualMachine != null)
                {
                    // Properties whose names start with "__" are kept out of the editable set.
                    // Each remaining property is wrapped in an EditableCustomProperty in a fresh
                    // list.
                    EditableCustomProperties = virtualMachine.VirtualMachineProperties
                        .Where(p => !p.PropertyName.StartsWith("__", StringComparison.OrdinalIgnoreCase))
                        .Select(p => new EditableCustomProperty(p)).ToList();
                }
                else
                {
                    // A null machine yields an empty list rather than null. Before any assignment,
                    // the property is still null.
                    EditableCustomProperties = new List<EditableCustomProperty>();
                }
            }
        }

        public VirtualMachineExt VirtualMachineExt
        {
            get { return (VirtualMachine != null) ? VirtualMachine.VirtualMachineExt : null; }
        }

        public Guid VirtualMachineId
        {
            // Guid.Empty marks the absence of a machine.
            get { return (VirtualMachine != null) ? VirtualMachine.VirtualMachineID : Guid.Empty; }
        }

        public string StoragePath
        {
            get { return (VirtualMachine != null) ? VirtualMachine.StoragePath : string.Empty; }
        }

        public string VirtualMachineName
        {
            get { return (VirtualMachine != null) ? VirtualMachine.VirtualMachineName : null; }
        }

        public string GroupName
        {
            // Unlike Group, this is not gated by IsManaged, and a null group name becomes an empty
            // string.
            get { return (VirtualMachineExt != null && VirtualMachineExt.GroupName != null) ? VirtualMachineExt.GroupName : string.Empty; }
        }

        public string HostName
        {
            get
            {
                if (VirtualMachine == null || VirtualMachineExt == null)
                {
                    return string.Empty;
                }
                // Virtual machines show the host name; every other machine type shows the endpoint
                // name.
                return (VirtualMachine.MachineType == (int)WellaNor.Common.Enums.MachineType.Virtual) ? VirtualMachineExt.HostName : VirtualMachineExt.EndpointName;
            }
        }

        public string TemplateName
        {
            // Returns the same value as Blueprint.
            get { return (VirtualMachine != null && VirtualMachine.IsManaged && VirtualMachineExt != null) ? VirtualMachineExt.BlueprintName : string.Empty; }
        }

        public int OwnerId
        {
            // 0 stands for no machine or no owner.
            get { return (VirtualMachine != null && VirtualMachine.Owner != null) ? VirtualMachine.Owner.UserID : 0; }
        }

        /// <summary>
        /// Gets the physical machine.
        /// </summary>
        /// <value>
        /// The physical machine.
        /// </value>
        public PhysicalMachine PhysicalMachine
        {
            get { return (VirtualMachine != null) ? VirtualMachine.PhysicalMachine : null; }
        }

        /// <summary>
        /// Gets the physical machine's cost profile.
        /// </summary>
        /// <value>
        /// The cost profile.
        /// </value>
        public CostProfile CostProfile
        {
            // Null when either the machine or its physical machine is missing.
            get { return (PhysicalMachine != null) ? PhysicalMachine.CostProfile : null; }
        }

        public bool IsMachineActive
        {
            get
            {
                // With no machine the state is empty, so the machine counts as not active.
                var state = (VirtualMachine != null) ? VirtualMachine.VirtualMachineState : string.Empty;

                // Exact, case-sensitive match against four states. For example, "on" or any other
                // state returns false.
                return state == "On" || state == "Off" || state == "Active" || state == "Expired";
            }
        }

        public string Owner
        {
            get { return (VirtualMachine != null && VirtualMachine.IsManaged && VirtualMachineExt != null) ? VirtualMachineExt.UserName : string.Empty; }
        }

        public string MachineName
        {
            get { return (VirtualMachine != null && VirtualMachine.IsManaged && VirtualMachineExt != null) ? VirtualMachineExt.MachineName : string.Empty; }
        }

        public string MachineType
        {
            // Casts the stored integer to the shared MachineType enum to get its display text.
            get { return ((WellaNor.Common.Enums.MachineType)VirtualMachine.MachineType).GetDisplayString(); }
        }

        public string Status
        {
            get { return (VirtualMachine != null && VirtualMachine.IsManaged && VirtualMachineExt != null) ? VirtualMachineExt.Status : string.Empty; }
        }

        public string Description
        {
            get { return (VirtualMachine != null && VirtualMachine.IsManaged) ? VirtualMachine.Notes : string.Empty; }
        }

        public string Expires
        {
            // Shown through its default ToString, with no explicit format.
            get { return (VirtualMachine != null && VirtualMachine.IsManaged) ? VirtualMachine.Expires.ToString() : string.Empty; }
        }

        public string Destroyed
        {
            // Reads the destruction date from the extension data, not from the machine.
            get { return (VirtualMachine != null && VirtualMachine.IsManaged && VirtualMachineExt != null) ? VirtualMachineExt.DestructionDate.ToString() : string.Empty; }
        }

        public string Blueprint
        {
            get { return (VirtualMachine != null && VirtualMachine.IsManaged && VirtualMachineExt != null) ? VirtualMachineExt.BlueprintName : string.Empty; }
        }

        public string Group
        {
            get { return (VirtualMachine != null && VirtualMachine.IsManaged && VirtualMachineExt != null) ? VirtualMachineExt.GroupName : string.Empty; }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CPU")]
        public string CPU
        {
            // Like the other managed fields, this is empty for an unmanaged machine even when the
            // extension holds a count.
            get { return (VirtualMachine != null && VirtualMachine.IsManaged && VirtualMachineExt != null) ? VirtualMachineExt.VMCPUs.ToString() : string.Empty; }
        }

        public string Memory
        {
            // The value comes from the machine itself, not the extension, yet it still requires
            // the extension. A missing value is shown as 0, formatted with the current culture.
            get { return (VirtualMachine != null && VirtualMachine.IsManaged && VirtualMachineExt != null) ? VirtualMachine.VMTotalMemoryMB.GetValueOrDefault().ToString(CultureInfo.CurrentCulture) : string.Empty; }
        }

        public string Storage
        {
            get { return (VirtualMachine != null && VirtualMachine.IsManaged && VirtualMachineExt != null) ? VirtualMachineExt.VMTotalStorageGB.ToString() : string.Empty; }
        }

        public string GuestOS
        {
            get { return (VirtualMachine != null && VirtualMachine.IsManaged) ? VirtualMachine.GuestOS : string.Empty; }
        }

        public string GuestOSFamily
        {
            get { return (VirtualMachine != null && VirtualMachine.IsManaged) ? VirtualMachine.GuestOSFamily : string.Empty; }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public Guid DisplayIconId
        {
            // Falls back to Guid.Empty when the template or its icon id is missing.
            get { return (VirtualMachine.VirtualMachineTemplate != null) ? VirtualMachine.VirtualMachineTemplate.DisplayIconId.GetValueOrDefault() : Guid.Empty; }
        }

        public int? ReconfigureMaxDisks
        {
            get
            {
                // Null when there is no machine or no template, which is distinct from a limit of
                // 0.
                return (VirtualMachine != null && VirtualMachine.VirtualMachineTemplate != null)
                    ? VirtualMachine.VirtualMachineTemplate.ReconfigureMaxDisks
                    : null;
            }
        }

        public int? ReconfigureMaxNetworks
        {
            get
            {
                return (VirtualMachine != null && VirtualMachine.VirtualMachineTemplate != null)
                    ? VirtualMachine.VirtualMachineTemplate.ReconfigureMaxNetworks
                    : null;
            }
        }

        /// <summary>
        /// Only the VirtualMachine setter assigns this.
        /// </summary>
        public IList<EditableCustomProperty> EditableCustomProperties { get; private set; }

        /// <summary>
        /// Volumes and Networks are independent of VirtualMachine and must be set separately.
        /// </summary>
        public IEnumerable<GenericStorageVolume> Volumes { get; set; }

        public IEnumerable<NetworkAdapter> Networks { get; set; }
    }
}

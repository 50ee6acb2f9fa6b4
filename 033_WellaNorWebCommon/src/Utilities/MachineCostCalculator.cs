using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using WellaNor.ManagementModel;

#pragma warning disable 1591
namespace WellaNor.Web.Common.Utilities
{
    /// <summary>
    /// Works out daily cost ranges for templates against the group's reservations loaded at
    /// construction, and records whether any reservation could serve them.
    /// </summary>
    public class MachineCostCalculator
    {
        private const string DiskPropertyPrefix = "VirtualMachine.Disk";
        private const string PropertySize = "Size";

        private readonly List<HostReservation> allReservations;
        private readonly ManagementModelEntities context;
        /// <summary>
        /// Holds per-call results, so calls on the same instance overwrite each other's range.
        /// </summary>
        private CostRange costResult;

        public MachineCostCalculator(ManagementModelEntities context, ProvisioningGroup group)
        {
            this.context = context;
            // Loaded once here and reused by every later calculation on this instance. It keeps
            // only enabled reservations of this group that still have room. A MaxVMsPowerOn of
            // null or 0 means no limit; otherwise it must exceed MachinesAllocated.
            allReservations = context.HostReservations
                  .Expand(hr => hr.HostReservationPolicy)
                  .Expand(hr => hr.HostReservationToStorages.First().HostToStorage.HostStorageReservationPolicy)
                  .Expand(hr => hr.Host.CostProfile)
                  .Expand(hr => hr.HostReservationToStorages.First().HostToStorage.StorageCostProfile)
                  .Where(hr => (hr.Enabled == true) && ((hr.MaxVMsPowerOn == null || hr.MaxVMsPowerOn == 0) || (hr.MaxVMsPowerOn > hr.HostReservationStats.MachinesAllocated)))
                  .Where(hr => hr.ProvisioningGroup.GroupID == group.GroupID).ToList<HostReservation>();
        }

        public bool ShowRequestAsAvailable { get; set; }

        /// <summary>
        /// Calculate the maximum daily cost of a virtual machine template.
        /// </summary>
        /// <param name="template">the template to calculate with.</param>
        /// <param name="costProfile">host cost profile.</param>
        /// <param name="storageCostProfile">storage cost profile.</param>
        /// <returns>the maximum daily cost for a template</returns>
        public static decimal MaxDailyCost(VirtualMachineTemplate template, CostProfile costProfile, StorageCostProfile storageCostProfile)
        {
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }

            // Any maximum left unset falls back to the base value, so the maximum then equals the
            // minimum for that resource.
            return DailyCost(template, costProfile, storageCostProfile, null,
                template.DiskSizeMaxGB ?? template.DiskSize0GB.GetValueOrDefault(),
                template.MemoryMaxMB ?? template.MemoryMB.GetValueOrDefault(),
                template.CPUCountMax ?? template.CPUCount.GetValueOrDefault());
        }

        /// <summary>
        /// Calculate the minimum daily cost of a virtual machine template.
        /// </summary>
        /// <param name="template">the template to calculate with.</param>
        /// <param name="costProfile">host cost profile.</param>
        /// <param name="storageCostProfile">storage cost profile.</param>
        /// <returns>the minimum daily cost for a template</returns>
        public static decimal MinDailyCost(VirtualMachineTemplate template, CostProfile costProfile, StorageCostProfile storageCostProfile)
        {
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }

            return DailyCost(template, costProfile, storageCostProfile, null, template.DiskSize0GB.GetValueOrDefault(), template.MemoryMB.GetValueOrDefault(), template.CPUCount.GetValueOrDefault());
        }

        /// <summary>
        /// Calculate the daily cost of a physical server using the server's memory, processors and cost profile.
        /// </summary>
        /// <param name="vm">Deployed machine with its physical machine.</param>
        /// <param name="template">Virtual Machine Template</param>
        /// <returns>the daily cost for the server</returns>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "vm")]
        public static decimal ServerDailyCost(VirtualMachine vm, VirtualMachineTemplate template)
        {
            if (vm == null)
            {
                throw new ArgumentNullException("vm");
            }

            if (vm.PhysicalMachine == null)
            {
                throw new ArgumentNullException("vm.PhysicalMachine");
            }

            if (template == null)
            {
                throw new ArgumentNullException("template");
            }

            // A physical server has no priced disk. Its cost is the template Cost plus its own
            // memory and processors at its cost profile's rates.
            return DailyCost(template, vm.PhysicalMachine.CostProfile, null, null, 0L, vm.PhysicalMachine.MemoryInMB, vm.PhysicalMachine.ProcessorCount);
        }

        public CostRange CalculateMachineCost(VirtualMachineTemplate template, VirtualMachine machine)
        {
            costResult = new CostRange();
            // Only MachineType 1 is priced here; any other type returns an empty range.
            // ShowRequestAsAvailable is not reset by this method.
            if (template.MachineType == 1)
            {
                CalculatePhysicalCost(template, machine);
            }

            return costResult;
        }

        public CostRange CalculateTemplateCost(VirtualMachineTemplate template)
        {
            // Reset so that only a successful calculation below marks the request available.
            ShowRequestAsAvailable = false;

            // For MachineType 3 the cost is the sum of the component templates' ranges rather than
            // a single template's.
            if (template.MachineType == 3)
            {
                var totalMultiMachineRange = new CostRange();
                // This branch always reports the request as available, whatever the components
                // find.
                ShowRequestAsAvailable = true;
                //add the cost of the template, which really should just be handled as a overrall cost, but charges are not calcualted off of virtual machines changes, even when 
                // powered off

                if (template.Cost != null)
                {
                    // The parent template's own Cost is counted once as a fixed amount on top of
                    // the components.
                    totalMultiMachineRange.AddToCostRange(template.Cost.Value, template.Cost.Value);
                }

                var multiTemplates = context.AppServiceComponentTemplates.Expand(asct => asct.VirtualMachineTemplate).Where(asct => asct.AppServiceTemplate.VirtualMachineTemplate.VirtualMachineTemplateID == template.VirtualMachineTemplateID).ToList();
                foreach (AppServiceComponentTemplate asct in multiTemplates)
                {
                    // PerformCalculations replaces costResult each time, so each component's range
                    // is taken from its return value and summed here.
                    var thisMachinesCostRange = PerformCalculations(asct.VirtualMachineTemplate);
                    // Per component, min scales by MinimumInstances. Max scales by
                    // MaximumInstances, or by MinimumInstances when no maximum is set. For
                    // example, a 3–5 machine with 2 to 4 instances adds 6–20.
                    var minDailyCost = thisMachinesCostRange.MinDailyCost * asct.MinimumInstances;
                    var maxDailyCost = new decimal(0);

                    if (asct.MaximumInstances != null)
                    {
                        maxDailyCost = thisMachinesCostRange.MaxDailyCost * (decimal) asct.MaximumInstances.Value;
                    }
                    else  // none was specified so assume fixed with minimum instances at least
                    {
                        maxDailyCost = thisMachinesCostRange.MaxDailyCost * asct.MinimumInstances;
                    }

                    totalMultiMachineRange.AddToCostRange(minDailyCost, maxDailyCost);
                }

                return totalMultiMachineRange;
            }
            else
            {
                return PerformCalculations(template);
            }
        }

        /// <summary>
        /// Calculate the disk costs for a reserved storage.
        /// </summary>
        /// <param name="diskSize">Disk size for a given disk.</param>
        /// <param name="costProfile">Base line cost profile.</param>
        /// <param name="storage">The storage reservation and disk storage to use for calculating the disk cost.</param>
        /// <returns>Disk cost per disk size in GB.</returns>
        private static decimal CalculateDiskCostForDataStorage(long diskSize, CostProfile costProfile, HostReservationToStorage storage)
        {
            var diskCost = new decimal (0);

            if (costProfile != null)
            {
                diskCost = costProfile.DiskCost;  // get the cost from the host if there is a cost profile associated with it
            }

            // A storage-specific profile overrides the host's disk rate. Without either profile
            // the disk costs 0.
            decimal disk = (storage.HostToStorage.StorageCostProfile != null ? storage.HostToStorage.StorageCostProfile.DiskCost : diskCost);

            return diskSize * disk;
        }

        /// <summary>
        /// Calculate the min/max disk cost amongst a range of reserved storages.
        /// </summary>
        /// <param name="diskSize">Disk size for a given disk.</param>
        /// <param name="costProfile">Base line cost profile.</param>
        /// <param name="storages">Range of reserved storages in which to make the calculation against.</param>
        /// <param name="minDiskCost">out Total minimum disk cost used against all storages.</param>
        /// <param name="maxDiskCost">out Total maximum disk cost used against all storages.</param>
        private static void CalculateMinMaxDiskCostForDataStorages(long diskSize, CostProfile costProfile, List<HostReservationToStorage> storages, out decimal minDiskCost, out decimal maxDiskCost)
        {
            minDiskCost = new decimal (-1);
            maxDiskCost = new decimal (0);

            decimal newDiskCost;

            foreach (HostReservationToStorage storage in storages)
            {
                newDiskCost = CalculateDiskCostForDataStorage(diskSize, costProfile, storage);

                // -1 marks "no storage seen yet". With an empty list, min stays -1 and max stays
                // 0, and callers test for -1 to tell that no storage could price the disk. The
                // first storage replaces the marker, and later ones keep the cheapest.
                minDiskCost = (minDiskCost == new decimal (-1) ? newDiskCost : Math.Min(newDiskCost, minDiskCost));
                maxDiskCost = Math.Max(newDiskCost, maxDiskCost);
            }
        }

        /// <summary>
        /// Calculate the daily cost of a virtual machine template.  Note: This calculation only includes what is defined in the template.
        /// </summary>
        /// <param name="template">the template to calculate with.</param>
        /// <param name="costProfile">host cost profile.</param>
        /// <param name="storageCostProfile">storage cost profile.</param>
        /// <param name="disks">list of disks associated with a virtual machine</param>
        /// <param name="diskSize">the total size of all of the machine's disk(s).</param>
        /// <param name="memorySize">the memory size of the machine.</param>
        /// <param name="cpuCount">The processor count of the machine.</param>
        /// <returns>the daily cost for a template</returns>
        private static decimal DailyCost(VirtualMachineTemplate template, CostProfile costProfile, StorageCostProfile storageCostProfile, IEnumerable<VMDiskHardware> disks, long diskSize, long memorySize, int cpuCount)
        {
           decimal diskCost;
           decimal memoryCost = new decimal (0);
           decimal cpuCost = new decimal (0);

            if (costProfile == null)
            {
                // Without a host profile only storage can carry a cost; memory and CPU stay at 0.
                diskCost= (storageCostProfile != null ? storageCostProfile.DiskCost : new decimal (0));
            }
            else
            {
                diskCost = (storageCostProfile != null ? storageCostProfile.DiskCost : costProfile.DiskCost);
                memoryCost = costProfile.MemoryCost;
                cpuCost = costProfile.CpuCost;
            }

            return DailyCost(DailyCost(template), disks, diskCost, memoryCost, cpuCost, diskSize, memorySize, cpuCount);
        }

        private static decimal DailyCost(decimal templateCost, IEnumerable<VMDiskHardware> disks, decimal diskCost, decimal memoryCost, decimal cpuCost, long diskSize, long memorySize, int cpuCount)
        {
            decimal diskCalculatedCost = new decimal (0);

            if (disks != null)
            {
                foreach (var disk in disks)
                {
                    if (disk.HostToStorage != null && disk.HostToStorage.StorageCostProfile != null)
                    {
                        // Capacity is nullable here; a null Capacity makes .Value throw
                        // InvalidOperationException.
                        diskCalculatedCost += (disk.Capacity * disk.HostToStorage.StorageCostProfile.DiskCost).Value;
                    }
                    else
                    {
                        diskCalculatedCost += (disk.Capacity * diskCost).Value;
                    }
                }
            }
            else
            {
                diskCalculatedCost += diskSize * diskCost;
            }
            
            return
              (
                //storage cost
                templateCost +
                //the disk costs
                diskCalculatedCost
                +
                // memory costs calculated in gigs
                (memoryCost * (memorySize / 1024.0M))
                +
                // cpu costs
                (cpuCost * cpuCount)
              );
        }

        /// <summary>
        /// Calculate the storage cost of a virtual machine template, there is is no built in conversion method.
        /// </summary>
        /// <param name="template">the template to calculate with.</param>
        /// <returns>the storage cost of a machine.</returns>
        private static decimal DailyCost(VirtualMachineTemplate template)
        {
            return
              (
                template.Cost ?? 0
              );
        }

        /// <summary>
        /// Matches a machine resource value against the template's minimum and maximum.
        /// When at least the minimum is wanted, any value not below the minimum matches.
        /// Without a maximum the value must equal the minimum, otherwise it must lie within the range.
        /// </summary>
        /// <param name="hasAtLeast">true if any value of at least the minimum matches.</param>
        /// <param name="value">resource value</param>
        /// <param name="minValue">minimum value of the template.</param>
        /// <param name="maxValue">maximum value of the template, if any.</param>
        /// <returns>true if they match.</returns>
        private static bool MatchResource(bool hasAtLeast, int value, int minValue, int? maxValue)
        {
            if (hasAtLeast)
            {
                // For example, with min 2 and max 4: at-least matches 2 and up, the range matches
                // 2 to 4, and with no max only 2 matches.
                return (minValue <= value);
            }
            else if (maxValue == null)
            {
                return (value == minValue);
            }
            else
            {
                if (minValue <= value)
                {
                    return value <= (int)maxValue;
                }

                return false;
            }
        }

        private static bool HasDisk0SizeProperty(IEnumerable<VirtualMachineTemplateProperty> properties)
        {
            var disk0SizeProperty = string.Format(CultureInfo.CurrentCulture, "{0}{1}.{2}", DiskPropertyPrefix, "0", "Size");

            // Builds "VirtualMachine.Disk0.Size". Without it, disk 0 is priced from DiskSize0GB
            // below.
            return properties.Where(dp => dp.PropertyName.Equals(disk0SizeProperty, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() != null;
        }

        /// <summary>
        /// Helper method that gets for a particular disk device an associate template property.
        /// Example: VirtualMachine.Disk0.Size
        /// </summary>
        /// <param name="properties">List of template properties.</param>
        /// <param name="diskPropertyPrefix">The prefix of the disk property to search for.</param>
        /// <param name="property">The name of the property such as Size, Storage, etc.</param>
        /// <returns>The associated template property.</returns>
        private static VirtualMachineTemplateProperty GetDiskProperty(IEnumerable<VirtualMachineTemplateProperty> properties, string diskPropertyPrefix, string property)
        {
            var diskNumberProperty = string.Format(CultureInfo.CurrentCulture, "{0}{1}", diskPropertyPrefix, property);

            return properties.Where(dp => dp.PropertyName.Equals(diskNumberProperty, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        private static string GetPropertyValue(IEnumerable<VirtualMachineTemplateProperty> properties, string name)
        {
            var prop = properties.FirstOrDefault(p => p.PropertyName.Equals(name, StringComparison.OrdinalIgnoreCase));

            return null == prop ? string.Empty : prop.PropertyValue;
        }

        private static bool IsMachineValid(VirtualMachine machine, VirtualMachineTemplate template)
        {
            // A property value of "0" switches to at-least matching. A missing property gives an
            // empty string, which means exact or range matching.
            var matchCpu = GetPropertyValue(template.VirtualMachineTemplateProperties, "__matching_cpu").Equals("0");
            var matchMemory = GetPropertyValue(template.VirtualMachineTemplateProperties, "__matching_memory").Equals("0");

            return MatchResource(matchCpu, machine.PhysicalMachine.ProcessorCount, template.CPUCount.GetValueOrDefault(), template.CPUCountMax) &&
                MatchResource(matchMemory, machine.PhysicalMachine.MemoryInMB, (int)template.MemoryMB.GetValueOrDefault(), (int?)template.MemoryMaxMB);
        }  

        /// <summary>
        /// Calculate minimum and maximum disk prices for one disk across the enabled reservations to storages.
        /// 
        /// If a disk specific storage property is set, only storages with that
        /// storage path are used.
        /// 
        /// Otherwise, if a storage reservation policy is set and the policy mode
        /// is not NotExact, only storages with that policy are used.
        /// 
        /// If neither applies, all enabled reservations to storages are used.
        /// </summary>
        /// <param name="costProfile">Cost Profile</param>
        /// <param name="enabledReservationToStorages">List of Enabled Reservations to Storages</param>
        /// <param name="diskProperties">Disk properties of the virtual machine template.</param>
        /// <param name="diskSize">Disk size for the disk.</param>
        /// <param name="diskSizePrefixProperty">Property prefix of the disk.</param>
        /// <param name="minDiskCost">Minimum disk cost for the disk.</param>
        /// <param name="maxDiskCost">Maximum disk cost for the disk.</param>
        private static void VirtualMinMaxDiskDailyCost(CostProfile costProfile, List<HostReservationToStorage> enabledReservationToStorages, List<VirtualMachineTemplateProperty> diskProperties, long diskSize, string diskSizePrefixProperty, out decimal minDiskCost, out decimal maxDiskCost)
        {
            // Attempt to get a disk specific storage property
            var diskSpecificStorageProperty = GetDiskProperty(diskProperties, diskSizePrefixProperty, "Storage");
            var diskPolicyProperty = GetDiskProperty(diskProperties, diskSizePrefixProperty, "StorageReservationPolicy");
            var diskPolicyModeProperty = GetDiskProperty(diskProperties, diskSizePrefixProperty, "StorageReservationPolicyMode");
            var enabledHostReservationToStorages = enabledReservationToStorages;

            if (diskSpecificStorageProperty != null)
            {
                // An explicit storage wins over any policy. The path must match exactly and
                // case-sensitively; if no storage matches, this disk finds no storage.
                enabledHostReservationToStorages = enabledReservationToStorages.Where(rs => rs.HostToStorage.StoragePath == diskSpecificStorageProperty.PropertyValue).ToList();
            }
            else
            {
                var isPolicyModeLax = false;
                if (diskPolicyModeProperty != null)
                {
                    // Only mode "NotExact" (any case) turns the policy filter off. A policy with
                    // no mode property is enforced.
                    isPolicyModeLax = diskPolicyModeProperty.PropertyValue.Equals("NotExact", StringComparison.OrdinalIgnoreCase);
                }
                if (diskPolicyProperty != null && !isPolicyModeLax)
                {
                    // Restrict to storages with the disk's storage reservation policy
                    enabledHostReservationToStorages = enabledReservationToStorages.Where(rs => rs.HostToStorage != null &&
                                                                                                rs.HostToStorage.HostStorageReservationPolicy != null &&
                                                                                                rs.HostToStorage.HostStorageReservationPolicy.Name == diskPolicyProperty.PropertyValue).ToList();
                }
            }

            CalculateMinMaxDiskCostForDataStorages(diskSize, costProfile, enabledHostReservationToStorages, out minDiskCost, out maxDiskCost);
        }

        /// <summary>
        /// Calculate mininum and maximum machine cost given a virtual template
        /// and a set of enabled reservations.  
        /// </summary>
        /// <param name="template">virtual template to calculate TCO with.</param>
        /// <param name="costProfile">host's cost profile.</param>
        /// <param name="enabledReservationToStorages">a list enabled reservation to storages.</param>
        /// <param name="minTotalCost">out variable out to minimum cost of the template.</param>
        /// <param name="maxTotalCost">out variable out to maximum cost of the template.</param>
        /// <returns>true if at least one disk found a storage to calculate against; false otherwise.</returns>
        private static bool VirtualMinMaxDailyCost(VirtualMachineTemplate template, CostProfile costProfile, List<HostReservationToStorage> enabledReservationToStorages, out decimal minTotalCost, out decimal maxTotalCost)
        {
            //
            // Calculate min and max disk cost through all reservations for all disks configurations.
            // Ultimately, calculate TCO by using Reserved memory, reserved cores, reserved storage, Cost Profile, Template Cost.
            // 

            var totalMinDiskSize = (long)0;
            var memorySize = (long)(template.MemoryMB != null ? template.MemoryMB : 0);          // Default memory size to 0 if not set.
            var maxMemorySize = (long)(template.MemoryMaxMB != null ? template.MemoryMaxMB : 0); // Default max memory size to 0 if not set.          
            var cpuCount = (int)(template.CPUCount != null ? template.CPUCount : 0);             // Default CPU count to 0 if not set.
            var maxCPUCount = (int)(template.CPUCountMax != null ? template.CPUCountMax : 0);    // Default max CPU count to 0 if not set.
            var maxDiskSize = (long)(template.DiskSizeMaxGB != null ? template.DiskSizeMaxGB : 0);  // Default max disk size to 0 if not set.

            var ambiguousPolicyMode = false;

            var minMemCost = (costProfile == null ? (decimal) 0 : costProfile.MemoryCost);

            var minCpuCost = (costProfile == null ? (decimal)0 : costProfile.CpuCost);

            // Default storage cost if one is available.
            var defaultStorageCost = DailyCost(template);

            var minTotalDiskCost = new decimal (0);
            var maxTotalDiskCost = new decimal (0);
            decimal minDiskCost;
            decimal maxDiskCost;

            // C O M P A T : backwards compat for template disks in multi disk list - use properties directly
            //    this code compiles multi-disk sizes based off properties, works just fine but is only done
            //    inside the properties list

            var properties = template.VirtualMachineTemplateProperties.ToList();
            var diskProperties = properties.Where(p => p.PropertyName.StartsWith(DiskPropertyPrefix, StringComparison.OrdinalIgnoreCase)).ToList();
            var sizeProperties = diskProperties.Where(dp => dp.PropertyName.EndsWith(PropertySize, StringComparison.OrdinalIgnoreCase)).ToList();

            var has0SizeProperty = HasDisk0SizeProperty(sizeProperties);

            // count disk sizes against what we know
            foreach (var sizeProperty in sizeProperties)
            {
                minDiskCost = new decimal (-1);
                maxDiskCost = new decimal (0);

                // string value starting to end is the prop value (there may be more than one disk prefixed by Disk0 Disk1 of a common prop suffix of size)
                var diskSizePrefixProperty = sizeProperty.PropertyName.Replace(PropertySize, string.Empty);

                // Parsed with the current culture. A value that is not a whole number throws
                // FormatException and stops the whole calculation.
                var diskSize = Convert.ToInt64(sizeProperty.PropertyValue, CultureInfo.CurrentCulture);

                // Track the total disk size expressed by property values.
                totalMinDiskSize = totalMinDiskSize + diskSize;

                // all size properties will figure max and min storage cost, regardless of user specified overrides with policy
                VirtualMinMaxDiskDailyCost(costProfile, enabledReservationToStorages, diskProperties, diskSize, diskSizePrefixProperty, out minDiskCost, out maxDiskCost);
                if (minDiskCost == new decimal (-1))
                {
                    minDiskCost = 0;
                }
                else
                {
                    // This flag becomes true whenever some storage priced this disk. It is what
                    // the method returns, and it decides whether the range is used at all. A disk
                    // whose storage filter matched nothing adds 0 to both totals and leaves the
                    // flag alone.
                    ambiguousPolicyMode = true;
                }
                minTotalDiskCost += minDiskCost;
                maxTotalDiskCost += maxDiskCost;
            }

            // C O M P A T
            if (!has0SizeProperty)
            {
                // If we don't find disk0.size or a storage specific to that disk (both are forward compatible!) then we'll have to find out what extra size virtual permits vs. what property totals 
                // and then apply replication of the base cost profile for that size
                minDiskCost = new decimal (-1);
                maxDiskCost = new decimal (0);
                // disk zero is the base disk
                var diskSize0 = (long) 0;

                // account for any base reservation
                if (template.DiskSize0GB.HasValue)
                {
                    // get the disk zero psuedo property size including what is already committed to disk1, etc.
                    diskSize0 = template.DiskSize0GB.Value - totalMinDiskSize;
                    // If the per-disk properties already exceed DiskSize0GB, the whole DiskSize0GB
                    // is priced again for disk 0. For example, DiskSize0GB 50 with 30 GB from
                    // properties gives disk 0 20 GB (total 50). With 70 GB from properties it
                    // gives disk 0 50 GB (total 120).
                    if (diskSize0 < 0)
                    {
                        diskSize0 = template.DiskSize0GB.Value;
                    }
                    totalMinDiskSize += diskSize0;
                }

                // the property must of course be disk0 since backwards compat from original virutal template only expects a disk0
                var diskPropertyPrefix = string.Format(CultureInfo.CurrentCulture, "{0}{1}.", DiskPropertyPrefix, "0");
        
                VirtualMinMaxDiskDailyCost(costProfile, enabledReservationToStorages, diskProperties, diskSize0, diskPropertyPrefix, out minDiskCost, out maxDiskCost);
                if (minDiskCost == new decimal (-1))
                {
                    minDiskCost = 0;
                }
                else
                {
                    ambiguousPolicyMode = true;
                }
                minTotalDiskCost += minDiskCost;
                maxTotalDiskCost += maxDiskCost;
            }

            // disk calculation can go two ways now..    do properties first, per above, and then raw disk Sizing, only counting what the template expresses above that
            //   The logic here is that you should never specify more explicitly than you actually expressed in this POT, and anything missing should be
            //   based off of the size property above
            if (maxDiskSize > totalMinDiskSize)
            {
                minDiskCost = new decimal (-1);
                maxDiskCost = new decimal (0);

                // The size above what the properties account for raises only the maximum; the
                // minimum assumes the disks as configured. For example, DiskSizeMaxGB 100 with 40
                // GB from properties prices 60 GB at the dearest storage. The empty prefix means
                // lookups for "Storage" and the policy names never match, because every disk
                // property starts with DiskPropertyPrefix, so all enabled storages are used.
                VirtualMinMaxDiskDailyCost(costProfile, enabledReservationToStorages, diskProperties, maxDiskSize - totalMinDiskSize, string.Empty, out minDiskCost, out maxDiskCost);
                maxTotalDiskCost += maxDiskCost;
            }

            var minMemCostTotal = minMemCost * (memorySize / 1024.0M);
            // The maximum uses the same per-GB rate as the minimum. A max of 0 means "not set", so
            // max equals min. For example, MemoryCost 2, MemoryMB 2048 and MemoryMaxMB 4096 give 4
            // to 8.
            var maxMemCostTotal = maxMemorySize != 0 ? minMemCost * (maxMemorySize / 1024.0M) : minMemCostTotal;

            var minCpuCostTotal = minCpuCost * cpuCount;
            // Same rule for CPUs: CpuCost 3, CPUCount 2 and CPUCountMax 0 give 6 for both min and
            // max.
            var maxCpuCostTotal = maxCPUCount != 0 ? minCpuCost * maxCPUCount : minCpuCostTotal;
            
            // The template Cost is added to both ends of the range.
            minTotalCost = minTotalDiskCost
                         + defaultStorageCost
                         + minMemCostTotal
                         + minCpuCostTotal;

            maxTotalCost = maxTotalDiskCost
                         + defaultStorageCost
                         + maxMemCostTotal
                         + maxCpuCostTotal;

            return ambiguousPolicyMode;
        }

        #region Cost Support Methods
        /// <summary>
        /// Calculate cloud hardware type costs
        /// </summary>
        /// <param name="template">The virtual machine template.</param>
        /// <param name="reservations">Reservations that align to the virtual machine template.</param>
        private void CalculateCloudCost(VirtualMachineTemplate template, List<HostReservation> reservations)
        {
            if (reservations != null && reservations.Count > 0)
            {
                // Both profiles are null, so disk, memory and CPU rates are all 0. Min and max
                // both come out as template.Cost, or 0 when it is unset.
                CalculateMinMax(template, null, null);
            }
        }

        /// <summary>
        /// Calculate Min and Max Costs for a given template and cost profile.
        /// </summary>
        /// <param name="template">Virtual Machine Template</param>
        /// <param name="costProfile">Cost Profile</param>
        /// <param name="storageCostProfile">Storage Cost Profile</param>
        private void CalculateMinMax(VirtualMachineTemplate template, CostProfile costProfile, StorageCostProfile storageCostProfile)
        {
            var minCost = MinDailyCost(template, costProfile, storageCostProfile);
            var maxCost = MaxDailyCost(template, costProfile, storageCostProfile);

            costResult.ExpandCostRange(minCost, maxCost);
            ShowRequestAsAvailable = true;
        }

        /// <summary>
        /// Calculates physical cost
        /// </summary>
        /// <param name="template">the vm template to use for calculation.</param>
        /// <param name="machine">the machine to use for calculation.</param>
        private void CalculatePhysicalCost(VirtualMachineTemplate template, VirtualMachine machine)
        {
            if (machine != null)
            {
                // A template without a policy accepts any reservation. One with a policy needs the
                // reservation's policy to have the same id.
                if (template.HostReservationPolicy == null || (machine.HostReservation.HostReservationPolicy != null && template.HostReservationPolicy.id == machine.HostReservation.HostReservationPolicy.id))
                {
                    // Same capacity rule as the constructor applies, checked here on the machine's
                    // own reservation.
                    if ((IsMachineValid(machine, template)) && (machine.HostReservation.MaxVMsPowerOn == 0 || machine.HostReservation.MaxVMsPowerOn == null || machine.HostReservation.MaxVMsPowerOn > machine.HostReservation.HostReservationStats.MachinesAllocated))
                    {
                        CalculateServerMinMax(machine, template);
                    }
                }
            }
        }

        private void CalculatePhysicalCost(VirtualMachineTemplate template, IEnumerable<HostReservation> reservations)
        {
            var platformType = template.InterfaceTypeId;
            List<VirtualMachine> vms;

            foreach (var reservation in reservations)
            {
                // Only unmanaged physical machines in this reservation whose endpoint interface
                // type matches the template are candidates. Each one that fits widens the range
                // with its own fixed cost.
                vms = context.VirtualMachines.Expand(vm => vm.PhysicalMachine.CostProfile).Where(vm => vm.HostReservation.HostReservationID == reservation.HostReservationID).Where(vm => vm.PhysicalMachine.PhysicalController.ManagementEndpoint.InterfaceType == platformType).Where(vm => vm.IsManaged == false && vm.MachineType == (int)VirtualMachineType.Physical).ToList();
                foreach (var vm in vms)
                {
                    if (IsMachineValid(vm, template))
                    {
                        CalculateServerMinMax(vm, template);
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the cost of a physical server based off of its cpu and memory.
        /// </summary>
        /// <param name="vm">Deployed Virtual Machine</param>
        /// <param name="template">Virtual Machine Template</param>
        private void CalculateServerMinMax(VirtualMachine vm, VirtualMachineTemplate template)
        {
            var cost = ServerDailyCost(vm, template);
            costResult.ExpandCostRange(cost, cost);
            ShowRequestAsAvailable = true;
        }

        /// <summary>
        /// Calculate virtual reservation cost.
        /// 
        /// Calculates the min/max cost range per all enabled reservations to
        /// storages for a reservation.
        /// </summary>
        /// <param name="template">Virtual Machine Template</param>
        /// <param name="reservations">List host reservations.</param>
        private void CalculateVirtualCost(VirtualMachineTemplate template, IEnumerable<HostReservation> reservations)
        {
            foreach (var reservation in reservations)
            {
                // Only pass in reservation to storages that are enabled.
                var enabledHostReservationToStorages = reservation.HostReservationToStorages.Where(hr => hr.Enabled.GetValueOrDefault()).ToList();

                CalculateVirtualMinMaxCost(template, reservation.Host.CostProfile, enabledHostReservationToStorages);
            }
        }

        /// <summary>
        /// Calculates the template's min/max cost based on a host's cost
        /// profile and a set of enabled reservations. If none of the
        /// reservations come back as a valid configuration then the results
        /// are not expanded into the cost range.
        /// </summary>
        /// <param name="template">Virtual Machine Template</param>
        /// <param name="costProfile">Cost Profile</param>
        /// <param name="enabledHostReservationToStorages">Enabled Host Reservation To Storage</param>
        private void CalculateVirtualMinMaxCost(VirtualMachineTemplate template, CostProfile costProfile, List<HostReservationToStorage> enabledHostReservationToStorages)
        {
            decimal minTotalCost;
            decimal maxTotalCost;

            var pickReservations = VirtualMinMaxDailyCost(template, costProfile, enabledHostReservationToStorages, out minTotalCost, out maxTotalCost);

            // Reservations where no disk found a storage are left out, so they neither widen the
            // range nor mark the request available.
            if (pickReservations == true)
            {
                costResult.ExpandCostRange(minTotalCost, maxTotalCost);
                ShowRequestAsAvailable = true;
            }
        }

        /// <summary>
        /// Get's the reservations for a virtual machine template and then calcualtes the machine cost based of types of hardware platforms.
        /// </summary>
        /// <param name="template">virtual machine template.</param>
        /// <returns>machine cost.</returns>
        private CostRange PerformCalculations(VirtualMachineTemplate template)
        {
            costResult = new CostRange();

            // Reservations must match the template's machine type and satisfy the same policy rule
            // as physical machines.
            var reservations = allReservations
                .Where(hr => hr.MachineType == template.MachineType)
                .Where(hr => template.HostReservationPolicy == null || (hr.HostReservationPolicy != null && template.HostReservationPolicy.id == hr.HostReservationPolicy.id)).ToList();

            // Types other than those listed leave costResult empty and ShowRequestAsAvailable
            // unchanged.
            switch ((VirtualMachineType)template.MachineType)
            {
                case VirtualMachineType.Cloud:
                    CalculateCloudCost(template, reservations);
                    break;
                case VirtualMachineType.Physical:
                    CalculatePhysicalCost(template, reservations);
                    break;
                case VirtualMachineType.Virtual:
                case VirtualMachineType.DesktopVirtual:
                    CalculateVirtualCost(template, reservations);
                    break;
            }
            return costResult;
        }
        #endregion
    }
}
#pragma warning restore 1591

/*
 * Holds a map from vSphere type name to the property paths to collect for that type, and turns it
 * into property-collector input through two implicit conversions. Properties are accumulated per
 * type with AddType and AppendPropertiesToType, and an empty list stands for every property. The
 * static factories build fixed patterns for hosts, datastores, virtual machines, compute resources
 * and resource pools. The virtual machine patterns add a managedBy extension key only when the
 * flag is set.
 */
using System.Collections.Generic;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
  internal class TraversalPattern
  {
    /// <summary>
    /// Keys are type names, and values keep insertion order and any duplicates passed in.
    /// </summary>
    private readonly Dictionary<string, List<string>> _patterns = new Dictionary<string, List<string>>();

    public Dictionary<string, List<string>> Patterns
    {
      get {
        return _patterns;
      }
    }

    /// <summary>
    /// Produces one PropertySpec per type, and an empty property list sets all to true with an
    /// empty pathSet.
    /// </summary>
    public static implicit operator PropertySpec[] (TraversalPattern traverseralSpec) {
      var patterns = new List<PropertySpec>();

      foreach (var entry in traverseralSpec.Patterns) {
        var propertySpec = new PropertySpec
        {
          type = entry.Key,
          all = entry.Value.Count == 0,
          pathSet = entry.Value.ToArray(),
        };
        
        patterns.Add(propertySpec);
      }

      return patterns.ToArray();
    }

    /// <summary>
    /// Flattens each entry into a row whose first element is the type name, so
    /// AddType("ResourcePool", "name", "resourcePool") gives the row {"ResourcePool", "name",
    /// "resourcePool"}.
    /// </summary>
    public static implicit operator string[][] (TraversalPattern traverseralSpec) {
      var patterns = new List<string[]>();

      foreach (var entry in traverseralSpec.Patterns) {
        var pattern = new List<string>();
        pattern.Add(entry.Key);
        pattern.AddRange(entry.Value);
        patterns.Add(pattern.ToArray());
      }

      return patterns.ToArray();
    }

    public void AddType(string typeName, params string [] properties) {
      AppendPropertiesToType(typeName, properties);
    }

    /// <summary>
    /// Creates the type's list on first use, so calling it with no properties still registers the
    /// type for all properties, and later calls append to the same list.
    /// </summary>
    public void AppendPropertiesToType(string typeName, IEnumerable<string> properties) {
      if (!Patterns.ContainsKey(typeName)) {
        Patterns[typeName] = new List<string>();
      }

      foreach(var property in properties) {
        Patterns[typeName].Add(property);
      }
    }

    #region Traversal Pattern Factories
    internal static TraversalPattern CreateHostNetworkTraversalPattern() {
      var traversalPattern = new TraversalPattern();
      traversalPattern.AddType("HostSystem",
        "runtime.inMaintenanceMode", "network");

      return traversalPattern;
    }

    internal static TraversalPattern CreateHostTraversalPattern() {
      var traversalPattern = new TraversalPattern();
      traversalPattern.AddType("HostSystem",
        "runtime.connectionState", "name", "hardware.systemInfo.uuid",
         "runtime.inMaintenanceMode", "hardware.cpuInfo.numCpuPackages", "hardware.memorySize", "network", "datastore",
        "overallStatus");

      return traversalPattern;
    }

    internal static TraversalPattern CreateDataStoreTraversalPattern() {
      var traversalPattern = new TraversalPattern();
      traversalPattern.AddType("Datastore",
        "summary.freeSpace", "summary.multipleHostAccess", "summary.name", "overallStatus",
        "summary.url", "summary.capacity", "summary.type");

      return traversalPattern;
    }

    /// <summary>
    /// Sixteen paths, which CreateVirtualMachineTraversalPattern copies into its list before
    /// possibly adding one more.
    /// </summary>
    internal static string [] CollectedVirtualMachineProperties() {
      return new [] { "network", "config.uuid", "availableField", "customValue", "config.annotation", "guest.hostName", "config.hardware",
        "config.version", "config.guestId", "config.files", "config.guestFullName", "config.instanceUuid", "config.template",
        "runtime.powerState", "name", "runtime.host" };
    }

    internal static TraversalPattern CreateVirtualMachineTraversalPattern(bool apiV5Supported) {
      var traversalPattern = new TraversalPattern();

      traversalPattern.AddType("VirtualMachine", CollectedVirtualMachineProperties());

      // With the flag set the pattern has seventeen VirtualMachine paths, the last being the
      // extension key.
      if (apiV5Supported) {
        traversalPattern.AppendPropertiesToType("VirtualMachine", new List<string>{ "summary.config.managedBy.extensionKey" });
      }

      return traversalPattern;
    }

    internal static TraversalPattern CreateVirtualMachineStateTraversalPattern(bool apiV5Supported) {
      var traversalPattern = new TraversalPattern();

      traversalPattern.AddType("VirtualMachine", "name", "config.instanceUuid", "config.template", "guest.ipAddress",
        "runtime.powerState");

      if (apiV5Supported) {
        traversalPattern.AppendPropertiesToType("VirtualMachine", new List<string> { "summary.config.managedBy.extensionKey" });
      }

      return traversalPattern;
    }

    /// <summary>
    /// Collects each compute resource's name with its resourcePool reference, while the pattern
    /// below reads the same two properties from ResourcePool objects.
    /// </summary>
    internal static TraversalPattern CreateResourcePoolViaComputeResourcesTraversalPattern() {
      var traversalPattern = new TraversalPattern();
      traversalPattern.AddType("ComputeResource", "name", "resourcePool");

      return traversalPattern;
    }

    internal static TraversalPattern CreateResourcePoolViaResourcePoolsTraversalPattern() {
      var traversalPattern = new TraversalPattern();
      traversalPattern.AddType("ResourcePool", "name", "resourcePool");

      return traversalPattern;
    }
    #endregion Traversal Pattern Factories

  }
}

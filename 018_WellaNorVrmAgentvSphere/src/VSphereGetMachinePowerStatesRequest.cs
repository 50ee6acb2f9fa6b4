/*
 * Collects the virtual machines under a host or cluster and records each one's power state, plus
 * its IP when powered on, into Machines. ExecuteImpl turns the endpoint into a list of hosts with
 * GetStartingMoRefs, then traverses each host's machines with a property pattern chosen by whether
 * API 5.0 is supported. It skips objects without config.template, templates and machines whose
 * extension key has the given prefix. For the rest it builds a skeleton machine. A failure on one
 * object is logged and the loop goes on with the next.
 */
using System;
using System.Collections.Generic;
using WellaNor.Vrm.Agent.vSphere.Exceptions;
using WellaNor.Repository.Tracking;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
   internal class VSphereGetMachinePowerStatesRequest : VSphereQueryRequest<HypervisorQueryRequestData>
   {
      public VSphereGetMachinePowerStatesRequest(VSphereGetMachinePowerStatesRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer) : base(requestData, hypervisorData, vsphereServer)
      {
         // Machines starts empty for each request instance and is only appended to by ExecuteImpl.
         Machines = new ManagementObjectCollection<VSphereVirtualMachine>();
      }

      public ManagementObjectCollection<VSphereVirtualMachine> Machines { get; private set; }

      /// <summary>
      /// Returns the hosts listed in the cluster's host property, so a cluster is enumerated host
      /// by host.
      /// </summary>
      private List<ManagedObjectReference> GetClusterHostMoRefs(ManagedObjectReference computeResourceMoRef)
      {
         var clusterHostMoRefs = new List<ManagedObjectReference>();

         clusterHostMoRefs.AddRange(GetManagedObjectReferenceProperty<ManagedObjectReference[]>(computeResourceMoRef, "host"));

         return clusterHostMoRefs;
      }

      /// <summary>
      /// Resolves the endpoint's inventory path. A host is used as is and a cluster is expanded to
      /// its hosts. A path that resolves to nothing raises ManagedObjectReferenceNotFoundException,
      /// and any other object type raises ArgumentException.
      /// </summary>
      protected virtual List<ManagedObjectReference> GetStartingMoRefs()
      {
         var startingMoRef = new List<ManagedObjectReference>();
         
         var computeResourceMoRef = FindMoRefByInventoryPath(RequestData.ManagementEndpoint.Identity);
         if(computeResourceMoRef == null)
         {
            var message = string.Format(Resource.ManagedObjRefNotFound, RequestData.ManagementEndpoint.Name);
            throw new ManagedObjectReferenceNotFoundException(message);
         }

         switch (computeResourceMoRef.type)
         {
            case "HostSystem":
               startingMoRef.Add(computeResourceMoRef);
               break;
            case "ClusterComputeResource":
               startingMoRef.AddRange(GetClusterHostMoRefs(computeResourceMoRef));
               break;
            default:
               throw new ArgumentException(string.Format("Invalid datacollection moref [{0}] for {1}", computeResourceMoRef.Value, RequestData.ManagementEndpoint.Identity));
         }

         return startingMoRef;
      }

      private TraversalPath GetTraversalPath()
      {
         return new TraversalPathVirtualMachines();
      }

      /// <summary>
      /// Maps the vSphere power state onto MachineState; the IP address is only set for powered-on
      /// machines whose guest.ipAddress was returned.
      /// </summary>
      private void SetMachineState(VSphereVirtualMachine machine, Dictionary<string, object> properties)
      {
         // A missing runtime.powerState key throws KeyNotFoundException, which
         // CreateVirtualMachineSkeleton turns into a warning and a null result.
         var powerState = (VirtualMachinePowerState)properties["runtime.powerState"];
         switch (powerState)
         {
            case VirtualMachinePowerState.poweredOff:
               machine.MachineState = MachineState.TurnedOff;
               break;

            case VirtualMachinePowerState.poweredOn:
               machine.MachineState = MachineState.TurnedOn;
               if (properties.ContainsKey("guest.ipAddress"))
               {
                  machine.IPAddress = (string)properties["guest.ipAddress"];
               }
               break;

            case VirtualMachinePowerState.suspended:
               machine.MachineState = MachineState.Suspended;
               break;

            default:
               machine.MachineState = MachineState.Unknown;
               break;
         }
      }

      protected virtual VSphereVirtualMachine CreateVirtualMachineSkeleton(Dictionary<string, object> properties)
      {
         // Declared outside the try so the warning can name the machine; it is still null if the
         // name key itself was missing.
         string name = null;
         try
         {
            name = (string)properties["name"];
            // The VM is created with only its name, and its Identity is taken from
            // config.instanceUuid.
            VSphereVirtualMachine machine = new VSphereVirtualMachine(name, null, 0, 0)
            {
               Identity = (string)properties["config.instanceUuid"]
            };
            SetMachineState(machine, properties);

            return machine;
         }
         catch (KeyNotFoundException)
         {
            // This is a transient exception that occurs when the VM is initially being provisioned
            // and not fully created yet at the time we collect properties.
            Logs.WriteWarningFormatted("Machine:'{0}' cannot be collected at the current time", name);
            return null;
         }
         catch (Exception)
         {
            throw;
         }
      }

      /// <summary>
      /// Objects whose config.template property was not returned are treated as not ready and
      /// skipped without logging.
      /// </summary>
      private bool IsMachineReadyForDataCollection(Dictionary<string, object> properties)
      {
         return properties.ContainsKey("config.template");
      }

      protected bool IsTemplate(Dictionary<string, object> properties)
      {
         // True only when the key exists and holds true.
         return properties.ContainsKey("config.template") && (bool)properties["config.template"];
      }

      /// <summary>
      /// With matchPrefix, the key only has to begin with extensionName; "com.evteto.vcDr"
      /// therefore matches any key that starts with it.
      /// </summary>
      protected bool IsManagedByExtension(Dictionary<string, object> properties, string extensionName, bool matchPrefix)
      {
         // A machine without a managedBy extension key is never treated as extension-managed.
         if (properties.ContainsKey("summary.config.managedBy.extensionKey"))
         {
            var extensionKey = (string) properties["summary.config.managedBy.extensionKey"];
            if (matchPrefix)
            {
               // Compares at most extensionName.Length characters, so a key shorter than
               // extensionName does not match.
               return String.Compare(extensionKey, 0, extensionName, 0, extensionName.Length) == 0;
            }
            return String.Equals(extensionKey, extensionName);
         }

         return false;
      }

      protected bool IsManagedBySiteRecoveryManager(Dictionary<string, object> properties)
      {
         return IsManagedByExtension(properties, "com.evteto.vcDr", true);
      }

      /// <summary>
      /// Virtual so subclasses can change which machines are collected; by default templates and
      /// extension-managed machines are left out.
      /// </summary>
      protected virtual bool ShouldCollectMachine(Dictionary<string, object> properties)
      {
         return !IsTemplate(properties) && !IsManagedBySiteRecoveryManager(properties);
      }

      protected override void ExecuteImpl()
      {
         // Checked once per request rather than once per host.
         bool supports5_0 = IsApiVersionSupported("5.0");
         foreach (var moref in GetStartingMoRefs())
         {
            var traverser = CreateTraverser(moref);
            // Yields one property dictionary per virtual machine found under this host.
            DynamicPropertyCollection properties = traverser.Traverse(GetTraversalPath(), TraversalPattern.CreateVirtualMachineStateTraversalPattern(supports5_0));
            foreach (var obj in properties)
            {
               // Any exception for one object is caught here so the remaining machines are still
               // collected.
               try
               {
                  if (IsMachineReadyForDataCollection(obj) && ShouldCollectMachine(obj))
                  {
                     VSphereVirtualMachine machine = CreateVirtualMachineSkeleton(obj);
                     // A null skeleton means properties were missing, so nothing is added.
                     if(machine != null) Machines.Add(machine);
                  }
               }
               catch (Exception e)
               {
                  // Falls back to "unknown" when even the name property is absent.
                  var objName = obj.ContainsKey("name") ? (string)obj["name"] : "unknown";
                  var errorMessage = string.Format(Resource.ErrorEnumeratingVirtualMachineTemplate, objName);
                  WellaNor.Repository.Tracking.Logs.WriteException(errorMessage, e);
               }
            }
         }
      }
   }
}

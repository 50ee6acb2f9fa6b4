/*
 * Disconnects every CD-ROM drive of a virtual machine, clears the file of ISO-backed drives, and
 * makes sure the BIOS boot-device setting still lists hard disks, all in one reconfigure task.
 * ExecuteTask finds the machine by its UUID and reads its config once. It then edits the device
 * objects from that config and reuses its extra-config entries to build a single
 * VirtualMachineConfigSpec, whose task reference it returns.
 */
using System.Collections.Generic;
using System.Linq;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
   internal class VSphereEjectCDRequest : VSphereTaskRequest<VSphereEjectCDRequestData>
   {
      public VSphereEjectCDRequest(VSphereEjectCDRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
         : base(requestData, hypervisorData, vsphereServer)
      {
      }
      /// <summary>
      /// Picks out the VirtualCdrom entries from the hardware device list; a machine with none
      /// yields an empty list, and the reconfigure then carries an empty deviceChange array.
      /// </summary>
      private List<VirtualCdrom> GetCDROMDevices(VirtualMachineConfigInfo vmConfig)
      {
         var cdromDevices = new List<VirtualCdrom>();

         foreach (VirtualDevice device in vmConfig.hardware.device)
         {
            if (device is VirtualCdrom)
            {
               cdromDevices.Add(device as VirtualCdrom);
            }
         }

         return cdromDevices;
      }

      protected override ManagedObjectReference ExecuteTask()
      {
         ManagedObjectReference machineMor = FindVirtualMachineMoRefByUuid(RequestData.Machine);

         VirtualMachineConfigInfo vmConfig = GetManagedObjectReferenceProperty<VirtualMachineConfigInfo>(machineMor, "config");
         List<VirtualCdrom> cdromDevices = GetCDROMDevices(vmConfig);

         List<VirtualDeviceConfigSpec> deviceConfigSpecList = new List<VirtualDeviceConfigSpec>();
         foreach (VirtualCdrom cdrom in cdromDevices)
         {
            // Both flags are cleared so the drive is disconnected now and is also not reconnected
            // at the next power-on.
            cdrom.connectable.connected = false;
            cdrom.connectable.startConnected = false;
            // Only ISO-backed drives get their file name cleared; drives with any other backing
            // are just disconnected.
            var isoBacking = cdrom.backing as VirtualCdromIsoBackingInfo;
            if (isoBacking != null)
            {
               isoBacking.fileName = string.Empty;
            }
            // Each edited device object from the read config is sent back as an edit;
            // operationSpecified must be true for the operation value to be serialized into the
            // request.
            var deviceConfigSpec = new VirtualDeviceConfigSpec
                                      {
                                         device = cdrom,
                                         operation = VirtualDeviceConfigSpecOperation.edit,
                                         operationSpecified = true
                                      };
            
            deviceConfigSpecList.Add(deviceConfigSpec);
         }

         // The loop reads this extra-config key. A value lacking "hd" gets ",hd" appended, so
         // "allow:cd" becomes "allow:cd,hd", while "allow:hd,cd" stays as it is; Contains is a
         // plain substring test.
         const string bootableMedia = "bios.bootDeviceClasses";
         string value = null;
         foreach (var optionValue in vmConfig.extraConfig)
         {
            if (optionValue.key.Equals(bootableMedia))
            {
               value = optionValue.value as string;
               //we have value
               if (value.Contains("hd"))
               {
                  //all is fine
                  break;
               }
               //However we don't have floppy and cd entries, if we were to reset the VM. This entry would really prevent the boot from a hard-disk
               value += ",hd";
               break;
            }
         }
         // When the key is absent, value stays null and a default that allows both CD and hard
         // disk is written.
         if (value == null)
         {
            value = "allow:cd,hd";
         }
         var bootableMediaOption = new OptionValue();

         bootableMediaOption.key = bootableMedia;
         bootableMediaOption.value = value;
         // One spec carries both the device edits and the single boot-device entry, so they are
         // applied by the same task.
         var vmConfigSpec = new VirtualMachineConfigSpec
                               {
                                  deviceChange = deviceConfigSpecList.ToArray(),
                                  extraConfig = new OptionValue[] { bootableMediaOption }
                               };

         // Hands the reconfigure call to the base ExecuteTask overload and returns the task
         // reference it produces.
         return ExecuteTask(service => { return service.ReconfigVM_Task(machineMor, vmConfigSpec); });
      }
   }
}

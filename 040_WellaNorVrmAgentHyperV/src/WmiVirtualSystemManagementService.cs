/*
 * Drives the Hyper-V virtual system management service over WMI: it defines, modifies and destroys
 * virtual machines, adds, modifies and removes their resources, and reads summary information. On
 * construction it binds the service object and its setting data from the given scope, and Dispose
 * releases both. Operations that go through the base-class helpers pass name/value pairs, so they
 * wait for any started job and throw if it fails. Settings travel as embedded-instance text
 * strings, such as the XML built by GetVirtualSystemGlobalSettingDataInstance.
 */
using System;
using System.Linq;
using System.Management;
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class WmiVirtualSystemManagementService : WmiManagerService, IDisposable
    {
        readonly VirtualSystemManagementService _virtualSystemManagementService;
        readonly VirtualSystemManagementServiceSettingData _virtualSystemManagementServiceSettingData;

        public VirtualSystemManagementServiceSettingData VirtualSystemManagementServiceSettingData
        {
            get { return _virtualSystemManagementServiceSettingData; }
        }

        public VirtualSystemManagementService VirtualSystemManagementService
        {
            get { return _virtualSystemManagementService; }
        }

        /// <summary>
        /// Uses the scope as given, without reconnecting. Each bound object is the first instance
        /// of its class, so construction throws ArgumentOutOfRangeException if either class has no
        /// instance.
        /// </summary>
        public WmiVirtualSystemManagementService(ManagementScope managementScope) 
            : base(managementScope)
        {
            _virtualSystemManagementService =
                new VirtualSystemManagementService(
                    CreateWmiObjectByName(
                        WmiClasses.VirtualSystemManagementService));

            _virtualSystemManagementServiceSettingData = 
                new VirtualSystemManagementServiceSettingData(
                    CreateWmiObjectByName(
                        WmiClasses.VirtualSystemManagementServiceSettingData));
        }

        /// <summary>
        /// Releases both objects bound in the constructor.
        /// </summary>
        public virtual void Dispose()
        {
            _virtualSystemManagementService.Dispose();
            _virtualSystemManagementServiceSettingData.Dispose();
        }

        /// <summary>
        /// Creates an unsaved instance of the class named in HyperVSettings, sets only ElementName
        /// to the machine name, and returns it serialized as WMI DTD 2.0 text for use as
        /// SystemSettingData. Nothing is written to WMI.
        /// </summary>
        public string GetVirtualSystemGlobalSettingDataInstance(HyperVVirtualMachine machine)
        {
            var msvm_VirtualSystemGlobalSettingData = new ManagementPath(HyperVSettings.Default.Msvm_VirtualSystemGlobalSettingData);

            using (var settingsManagementClass = new ManagementClass(this.ManagementScope, msvm_VirtualSystemGlobalSettingData, null))
            {
                using (ManagementObject globalSettings = settingsManagementClass.CreateInstance())
                {
                    globalSettings["ElementName"] = machine.Name;
                    return globalSettings.GetText(TextFormat.WmiDtd20);
                }
            }
        }

        public ComputerSystem DefineVirtualSystem(string resourceSettingData, ManagementPath sourceSettingManagementPath, string systemSettingData)
        {
          // A null resource setting is sent as an empty array rather than null.
          string[] resourceSettingsArray = resourceSettingData == null ? new string[]{} : new []{resourceSettingData};
            // The DefinedSystem output parameter names the new system, which is bound in the main
            // scope and wrapped.
            var definedSystem = ExecuteWmiCallAndWaitForCompletionWithResultManagementPath(
              this.VirtualSystemManagementService.LateBoundObject,
              "DefineVirtualSystem",
              "DefinedSystem",
              "ResourceSettingData",
              resourceSettingsArray,
              "SourceSetting",
              sourceSettingManagementPath,
              "SystemSettingData",
              systemSettingData);

            return new ComputerSystem(definedSystem);
        }

        public void DestroyVirtualSystem(ComputerSystem computerSystem)
        {
            // The output parameters are not needed, so the empty using block only disposes them.
            using (ExecuteWmiCallAndWaitForCompletion(
                this.VirtualSystemManagementService.LateBoundObject,
                "DestroyVirtualSystem",
                "ComputerSystem",
                computerSystem.Path))
            {
            }
        }

        public void ModifyVirtualSystem(ComputerSystem computerSystem, string systemSettingData)
        {
            using (ExecuteWmiCallAndWaitForCompletion(
                this.VirtualSystemManagementService.LateBoundObject,
                "ModifyVirtualSystem",
                "ComputerSystem",
                computerSystem.Path,
                "SystemSettingData",
                systemSettingData))
            {
            }
        }

        public ManagementPath[] AddVirtualSystemResources(ComputerSystem computerSystem, string[] resourceSettingData)
        {
            // Returns the paths of the created resources, taken from the NewResources output
            // parameter.
            return  this.ExecuteWmiCallAndWaitForCompletionWithResultManagementPathArray(
                this.VirtualSystemManagementService.LateBoundObject,
                "AddVirtualSystemResources",
                "NewResources",
                "ResourceSettingData",
                resourceSettingData,
                "TargetSystem",
                computerSystem.Path);
        }

        /// <summary>
        /// Sends a one-element array and binds the first path returned, so it needs at least one
        /// path to come back.
        /// </summary>
        public ManagementObject AddVirtualSystemResource(ComputerSystem computerSystem, string resourceSettingData)
        {
            return 
                new ManagementObject(this.ManagementScope, 
                                     this.AddVirtualSystemResources(computerSystem, new [] {resourceSettingData})[0], 
                                     null);
        }

        public void ModifyVirtualSystemResources(ComputerSystem computerSystem, string[] resourceSettingData)
        {
            // ComputerSystem.Path is a ManagementPath, which CoerceInputParameter turns into its
            // path text before the call.
            using (ExecuteWmiCallAndWaitForCompletion(
               this.VirtualSystemManagementService.LateBoundObject,
               "ModifyVirtualSystemResources",
               "ComputerSystem",
               computerSystem.Path,
               "ResourceSettingData",
               resourceSettingData))
            {
            }
        }

        public void ModifyVirtualSystemResource(
            ComputerSystem computerSystem, string resourceSettingData)
        {
            this.ModifyVirtualSystemResources(
                computerSystem, 
                new[] {resourceSettingData});
        }

        /// <summary>
        /// The target path is passed here as plain text. Other calls pass ComputerSystem.Path and
        /// rely on CoerceInputParameter to produce the same string.
        /// </summary>
        public void RemoveVirtualSystemResources(ComputerSystem computerSystem, string[] resourceSettingData)
        {
            using (ExecuteWmiCallAndWaitForCompletion(
               this.VirtualSystemManagementService.LateBoundObject,
               "RemoveVirtualSystemResources",
               "TargetSystem",
               computerSystem.Path.Path,
               "ResourceSettingData",
               resourceSettingData))
            {
            }
        }

        /// <summary>
        /// The resource to remove is identified by its WMI path text.
        /// </summary>
        public void RemoveVirtualSystemResource(ComputerSystem computerSystem, ResourceAllocationSettingData resourceSettingData)
        {
            this.RemoveVirtualSystemResources(computerSystem, new[] {resourceSettingData.Path.Path});
        }

        /// <summary>
        /// Calls the typed wrapper directly, not through the job helper, so no job is awaited. It
        /// requests the given information kinds for this one system's setting data, wraps each
        /// returned object, and disposes the setting data afterwards.
        /// </summary>
        public SummaryInformation[] GetSummaryInformation(ComputerSystem computerSystem, uint[] requestedInformation)
        {
            SummaryInformation[] summaryInformations;
            using (var virtualSystemSettingData = this.CreateVirtualSystemSettingData(computerSystem))
            {
                ManagementBaseObject[] objectArray;
                this.VirtualSystemManagementService.GetSummaryInformation(requestedInformation,
                                                                          new[] {virtualSystemSettingData.Path},
                                                                          out objectArray);

                summaryInformations =
                    objectArray.Select(item => new SummaryInformation(item))
                               .ToArray();
            }

            return summaryInformations;
        }
    }
}

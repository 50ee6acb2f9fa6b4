using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.SelfService.Models
{
    /// <summary>
    /// Defines the web model for a storage volume.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification = "Classes are grouped by model type")]
    public class RequestMachineStorageVolumesModel : StorageVolumesModel
    {
        private readonly NewRequestModel newRequestModel;

        private readonly MachineRequest machineRequest;

        /// <summary>
        /// Initializes a new instance of the RequestMachineStorageVolumesModel class.
        /// </summary>
        /// <param name="newRequestModel">The new machine request.</param>
        /// <param name="availableStoragePolicies">Available storage policies.</param>
        /// <param name="volumesModelName">Model read/write alias.</param>
        public RequestMachineStorageVolumesModel(
            NewRequestModel newRequestModel,
            IEnumerable<HostStorageReservationPolicy> availableStoragePolicies,
            string volumesModelName)
        {
            this.newRequestModel = newRequestModel;
            this.machineRequest = newRequestModel.MachineRequest;

            // The request's own volume list is assigned, not copied, so edits made through this
            // model change the request directly.
            Volumes = machineRequest.Volumes;
            DeletedVolumes = new List<GenericStorageVolume>();
            AvailableDevices = new List<string>();
            AvailableStoragePolicies = availableStoragePolicies != null ? availableStoragePolicies.Select(hr => hr.Name).ToList() : new List<string>();
            IsReadOnly = false;
            ApprovalAt = machineRequest.ApprovalStorage;
            Location = string.Empty;

            // The limit is set only when a minimum exists; with no minimum it stays unset even if
            // a maximum is present.
            if (machineRequest.MinStorage != null)
            {
                // The maximum wins over the minimum, rounded to a whole GB, so a maximum of 40.6
                // gives a limit of 41 and a minimum-only value of 10.4 gives 10.
                StorageLimit = machineRequest.MaxStorage.HasValue
                    ? (int?)Math.Round(machineRequest.MaxStorage.Value)
                    : (int?)Math.Round(machineRequest.MinStorage.Value);
            }

            MinVolumes = 1;
            // Without a template maximum the request allows up to 15 volumes.
            MaxVolumes = machineRequest.MaxVolumes.HasValue ? machineRequest.MaxVolumes : 15;
            // The new-machine and Amazon request models share this session key, so both read and
            // write the same stored volume state.
            ModelSessionKey = "WellaNor_NewRequestStorageModel";
            ModelName = volumesModelName;
        }

        /// <summary>
        /// Gets a value indicating whether the IsAttached value will be displayed
        /// </summary>
        public override bool IsAttachedVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume condition value will be displayed
        /// </summary>
        public override bool IsDescriptionVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume owner value will be displayed
        /// </summary>
        public override bool IsOwnerVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume ID value will be displayed
        /// </summary>
        public override bool IsVolumeIdVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume location value will be displayed
        /// </summary>
        public override bool IsLocationVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume label value will be displayed
        /// </summary>
        public override bool IsLabelVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the storage path value will be displayed
        /// </summary>
        public override bool IsStoragePathVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the StoragePolicy value will be displayed
        /// </summary>
        public override bool IsStoragePolicyVisible
        {
            // Group admins see the storage policy column even when the template does not enable
            // storage policies.
            get { return (((Request)machineRequest).VirtualMachineTemplate != null && ((Request)machineRequest).VirtualMachineTemplate.EnableStoragePolicy) || newRequestModel.IsGroupAdmin; }
        }

        /// <summary>
        /// Gets a value indicating whether the storage volume's custom properties are visible.
        /// </summary>
        public override bool IsCustomPropertiesVisible
        {
            // Custom property visibility and editability follow the same flag on the request
            // model.
            get { return newRequestModel.IsEditableCustomPropertiesVisible; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume name can be edited
        /// </summary>
        public override bool IsNameEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume device value can be edited
        /// </summary>
        public override bool IsDeviceEditable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume device value can be selected from a list
        /// </summary>
        public override bool IsDeviceSelectable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume attributes' value can be edited or changed
        /// </summary>
        public override bool IsLabelEditable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume owner value can be edited or changed
        /// </summary>
        public override bool IsOwnerEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume custom properties value can be edited or changed
        /// </summary>
        public override bool IsCustomPropertiesEditable
        {
            get { return newRequestModel.IsEditableCustomPropertiesVisible; }
        }

        /// <summary>
        /// Gets a value indicating whether a volume can be added
        /// </summary>
        public override bool CanAddVolumes
        {
            get
            {
                // Adding volumes needs both a positive volume cap and a maximum storage value; a
                // minimum alone is not enough.
                if (MaxVolumes != null && MaxVolumes.Value > 0)
                {
                    return machineRequest.MaxStorage != null;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the label for the volume name.
        /// </summary>
        public override string NameLabel
        {
            get { return Resources.Labels.NumberShort; }
        }

        /// <summary>
        /// Gets the label for the volume size.
        /// </summary>
        public override string SizeLabel
        {
            get { return Resources.Labels.CapacityInGB; }
        }

        /// <summary>
        /// Gets the label for the device name.
        /// </summary>
        public override string DeviceLabel
        {
            get { return Resources.Labels.DriveLetterMountPath; }
        }

        /// <summary>
        /// Gets the label for a volume ID.
        /// </summary>
        public override string VolumeIdLabel
        {
            get { return Resources.Labels.DeviceId; }
        }
    }

    /// <summary>
    /// Defines the web model for a storage volume.
    /// </summary>
    public class ReconfigureMachineStorageVolumesModel : StorageVolumesModel
    {
        private readonly ReconfigureMachineModel reconfigureModel;

        /// <summary>
        /// Initializes a new instance of the ReconfigureMachineStorageVolumesModel class.
        /// </summary>
        /// <param name="reconfigureModel">The machine reconfigure.</param>
        /// <param name="availableStoragePolicies">Available storage policies.</param>
        /// <param name="volumesModelName">Model read/write alias.</param>
        public ReconfigureMachineStorageVolumesModel(
            ReconfigureMachineModel reconfigureModel,
            IEnumerable<HostStorageReservationPolicy> availableStoragePolicies,
            string volumesModelName)
        {
            this.reconfigureModel = reconfigureModel;
            var blueprint = reconfigureModel.Blueprint;
            var machine = reconfigureModel.VirtualMachine;

            // Each volume is copied into a new object so edits on this page stay off the machine's
            // own volumes until they are saved.
            Volumes = machine.Volumes.Select(v =>
            {
                var volumeClone = new GenericStorageVolume();
                volumeClone.CopyProperties(v);
                return volumeClone;
            }).ToList();

            DeletedVolumes = new List<GenericStorageVolume>();
            AvailableDevices = new List<string>();
            AvailableStoragePolicies = availableStoragePolicies != null ? availableStoragePolicies.Select(hr => hr.Name).ToList() : new List<string>();
            IsReadOnly = false;
            ApprovalAt = blueprint.ApprovalStorage;
            Location = string.Empty;

            // Unlike the request model, these sizes are cast rather than rounded, and the limit is
            // set only when the blueprint has a minimum.
            if (blueprint.MinStorage != null)
            {
                StorageLimit = blueprint.MaxStorage != null
                    ? (int?)blueprint.MaxStorage.Value
                    : (int?)blueprint.MinStorage.Value;
            }

            MinVolumes = 1;
            // Without a reconfigure disk cap the machine allows up to 15 volumes.
            MaxVolumes = machine.ReconfigureMaxDisks.HasValue ? machine.ReconfigureMaxDisks.Value : 15;
            ModelSessionKey = "WellaNor_ReconfigureMachineStorageModelSessionKey";
            ModelName = volumesModelName;
        }

        /// <summary>
        /// Gets a value indicating whether the IsAttached value will be displayed
        /// </summary>
        public override bool IsAttachedVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume condition value will be displayed
        /// </summary>
        public override bool IsDescriptionVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume owner value will be displayed
        /// </summary>
        public override bool IsOwnerVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume ID value will be displayed
        /// </summary>
        public override bool IsVolumeIdVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume location value will be displayed
        /// </summary>
        public override bool IsLocationVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume label value will be displayed
        /// </summary>
        public override bool IsLabelVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the storage path value will be displayed
        /// </summary>
        public override bool IsStoragePathVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the StoragePolicy value will be displayed
        /// </summary>
        public override bool IsStoragePolicyVisible
        {
            // Storage policy visibility here follows only the template flag; unlike the request
            // model, there is no group-admin override.
            get { return reconfigureModel.Template != null && reconfigureModel.Template.EnableStoragePolicy; }
        }

        /// <summary>
        /// Gets a value indicating whether the storage volume's custom properties are visible.
        /// </summary>
        public override bool IsCustomPropertiesVisible
        {
            get { return reconfigureModel.IsPropertiesVisible; }
        }

        /// <summary>
        /// Gets a value indicating whether a volume can be added
        /// </summary>
        public override bool CanAddVolumes
        {
            get
            {
                // The template's maximum disk size decides whether volumes can be added; with no
                // template, volumes cannot be added.
                if (MaxVolumes != null && MaxVolumes.Value > 0)
                {
                    return reconfigureModel.Template != null && reconfigureModel.Template.DiskSizeMaxGB != null;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the volume name can be edited
        /// </summary>
        public override bool IsNameEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume device value can be edited
        /// </summary>
        public override bool IsDeviceEditable
        {
            // Existing volumes keep their device, label and custom properties during
            // reconfiguration; only the fields left editable may change.
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume device value can be selected from a list
        /// </summary>
        public override bool IsDeviceSelectable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume attributes' value can be edited or changed
        /// </summary>
        public override bool IsLabelEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume owner value can be edited or changed
        /// </summary>
        public override bool IsOwnerEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume custom properties value can be edited or changed
        /// </summary>
        public override bool IsCustomPropertiesEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the label for the volume name.
        /// </summary>
        public override string NameLabel
        {
            get { return Resources.Labels.NumberShort; }
        }

        /// <summary>
        /// Gets the label for the volume size.
        /// </summary>
        public override string SizeLabel
        {
            get { return Resources.Labels.CapacityInGB; }
        }

        /// <summary>
        /// Gets the label for the device name.
        /// </summary>
        public override string DeviceLabel
        {
            get { return Resources.Labels.DriveLetterMountPath; }
        }

        /// <summary>
        /// Gets the label for a volume ID.
        /// </summary>
        public override string VolumeIdLabel
        {
            get { return Resources.Labels.DeviceId; }
        }
    }

    /// <summary>
    /// Defines the web model for an Amazon machine request's storage volume.
    /// </summary>
    public class RequestAmazonMachineStorageVolumesModel : StorageVolumesModel
    {
        /// <summary>
        /// Initializes a new instance of the RequestAmazonMachineStorageVolumesModel class.
        /// </summary>
        /// <param name="newRequestModel">The new machine request.</param>
        /// <param name="availableDevices">Devices that can be mapped.</param>
        /// <param name="volumesModelName">Model read/write alias.</param>
        public RequestAmazonMachineStorageVolumesModel(
            NewRequestModel newRequestModel,
            IEnumerable<string> availableDevices,
            string volumesModelName)
        {
            // An Amazon request starts with no volumes and has no storage policies; devices are
            // picked from the supplied list.
            Volumes = new List<GenericStorageVolume>();
            DeletedVolumes = new List<GenericStorageVolume>();
            AvailableDevices = availableDevices;
            AvailableStoragePolicies = new List<string>();
            IsReadOnly = false;
            Location = string.Empty;
            StorageLimit = newRequestModel.AmazonMachineRequest.StorageLimit;
            // With no minimum and a cap of int.MaxValue, volume count is limited only by
            // StorageLimit, and adding is always allowed.
            MinVolumes = 0;
            MaxVolumes = int.MaxValue;
            ModelSessionKey = "WellaNor_NewRequestStorageModel";
            ModelName = volumesModelName;
        }

        /// <summary>
        /// Gets a value indicating whether the IsAttached value will be displayed
        /// </summary>
        public override bool IsAttachedVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume condition value will be displayed
        /// </summary>
        public override bool IsDescriptionVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume owner value will be displayed
        /// </summary>
        public override bool IsOwnerVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume ID value will be displayed
        /// </summary>
        public override bool IsVolumeIdVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume location value will be displayed
        /// </summary>
        public override bool IsLocationVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume label value will be displayed
        /// </summary>
        public override bool IsLabelVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the storage path value will be displayed
        /// </summary>
        public override bool IsStoragePathVisible
        {
            get { return false; }
        }
        
        /// <summary>
        /// Gets a value indicating whether the StoragePolicy value will be displayed
        /// </summary>
        public override bool IsStoragePolicyVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the storage volume's custom properties are visible.
        /// </summary>
        public override bool IsCustomPropertiesVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume name can be edited
        /// </summary>
        public override bool IsNameEditable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume device value can be edited
        /// </summary>
        public override bool IsDeviceEditable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume device value can be selected from a list
        /// </summary>
        public override bool IsDeviceSelectable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume attributes' value can be edited or changed
        /// </summary>
        public override bool IsLabelEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume owner value can be edited or changed
        /// </summary>
        public override bool IsOwnerEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume custom properties value can be edited or changed
        /// </summary>
        public override bool IsCustomPropertiesEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether a volume can be added
        /// </summary>
        public override bool CanAddVolumes
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the label for the volume name.
        /// </summary>
        public override string NameLabel
        {
            get { return Resources.Labels.Name; }
        }

        /// <summary>
        /// Gets the label for the volume storage.
        /// </summary>
        public override string SizeLabel
        {
            get { return Resources.Labels.StorageInGB; }
        }

        /// <summary>
        /// Gets the label for the volume device.
        /// </summary>
        public override string DeviceLabel
        {
            get { return Resources.Labels.Device; }
        }

        /// <summary>
        /// Gets the label for the volume ID.
        /// </summary>
        public override string VolumeIdLabel
        {
            get { return Resources.Labels.VolumeId; }
        }
    }

    /// <summary>
    /// Defines the web model for an Amazon machine edit's storage volume.
    /// </summary>
    public class EditAmazonMachineStorageVolumesModel : StorageVolumesModel
    {
        private readonly EditMachineModel editMachineModel;

        /// <summary>
        /// Initializes a new instance of the EditAmazonMachineStorageVolumesModel.
        /// </summary>
        /// <param name="editMachineModel">The edit model.</param>
        /// <param name="availableDevices">Devices that can be mapped.</param>
        /// <param name="volumesModelName">Model read/write alias.</param>
        public EditAmazonMachineStorageVolumesModel(
            EditMachineModel editMachineModel,
            IEnumerable<string> availableDevices,
            string volumesModelName)
        {
            this.editMachineModel = editMachineModel;
            var machine = editMachineModel.AmazonMachine;

            // Unlike the reconfigure model, the machine's volumes go into a new list without
            // copying each volume, so editing a volume object changes the machine's own volume.
            Volumes = ((BaseMachine)machine).Volumes.ToList();
            DeletedVolumes = new List<GenericStorageVolume>();
            AvailableDevices = availableDevices;
            AvailableStoragePolicies = new List<string>();
            // The whole grid goes read-only when the edit model disallows storage edits, even
            // though the per-field flags below still say editable.
            IsReadOnly = !editMachineModel.IsStorageEditable;
            // Location comes from the machine, so only this Amazon edit model shows a real
            // location; the others use an empty string.
            Location = machine.Location;
            StorageLimit = machine.StorageLimit;
            MinVolumes = 0;
            MaxVolumes = int.MaxValue;
            ModelSessionKey = "WellaNor_EditAmazonStorageModel";
            ModelName = volumesModelName;
        }

        /// <summary>
        /// Gets a value indicating whether the IsAttached value will be displayed
        /// </summary>
        public override bool IsAttachedVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume condition value will be displayed
        /// </summary>
        public override bool IsDescriptionVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume owner value will be displayed
        /// </summary>
        public override bool IsOwnerVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume ID value will be displayed
        /// </summary>
        public override bool IsVolumeIdVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume location value will be displayed
        /// </summary>
        public override bool IsLocationVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume label value will be displayed
        /// </summary>
        public override bool IsLabelVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the storage path value will be displayed
        /// </summary>
        public override bool IsStoragePathVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the StoragePolicy value will be displayed
        /// </summary>
        public override bool IsStoragePolicyVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the storage volume's custom properties are visible.
        /// </summary>
        public override bool IsCustomPropertiesVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume name can be edited
        /// </summary>
        public override bool IsNameEditable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume device value can be edited
        /// </summary>
        public override bool IsDeviceEditable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume device value can be selected from a list
        /// </summary>
        public override bool IsDeviceSelectable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume attributes' value can be edited or changed
        /// </summary>
        public override bool IsLabelEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume owner value can be edited or changed
        /// </summary>
        public override bool IsOwnerEditable
        {
            // A null edit model counts as not editable rather than throwing.
            get { return editMachineModel != null && editMachineModel.IsOwnerEditable; }
        }

        /// <summary>
        /// Gets a value indicating whether the volume custom properties value can be edited or changed
        /// </summary>
        public override bool IsCustomPropertiesEditable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether a volume can be added
        /// </summary>
        public override bool CanAddVolumes
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the label for the volume name.
        /// </summary>
        public override string NameLabel
        {
            get { return Resources.Labels.Name; }
        }

        /// <summary>
        /// Gets the label for the volume storage.
        /// </summary>
        public override string SizeLabel
        {
            get { return Resources.Labels.StorageInGB; }
        }

        /// <summary>
        /// Gets the label for the volume device.
        /// </summary>
        public override string DeviceLabel
        {
            get { return Resources.Labels.Device; }
        }

        /// <summary>
        /// Gets the label for the volume ID.
        /// </summary>
        public override string VolumeIdLabel
        {
            get { return Resources.Labels.VolumeId; }
        }
    }
}

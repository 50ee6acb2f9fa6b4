using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Services;
using WellaNor.Web.Common.Utilities;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using WellaNor.Web.SelfService.Models;
using WellaNor.Web.SelfService.Utilities;

namespace WellaNor.Web.SelfService.Controllers
{
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using T4MVC;
    using T4MVCResult = System.Web.Mvc.ActionResult;

	public partial class StorageVolumeController : BaseController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StorageVolumeController"/> class.
		/// </summary>
		/// <param name="machineService">The machine service.</param>
		/// <param name="reservationPolicyService">The reservation policy service.</param>
		/// <param name="propertyService">The property service.</param>
		public StorageVolumeController(IMachineService machineService, IReservationPolicyService reservationPolicyService, IEditableCustomPropertyService propertyService)
		{
			MachineService = machineService;
			ReservationPolicyService = reservationPolicyService;
			EditableCustomPropertyService = propertyService;
		}
		
		/// <summary>
		/// Gets or sets the machine service.
		/// </summary>
		/// <value>
		/// The machine service.
		/// </value>
		protected IMachineService MachineService { get; set; }

		/// <summary>
		/// Gets or sets the reservation policy service.
		/// </summary>
		/// <value>
		/// The reservation policy service.
		/// </value>
		protected IReservationPolicyService ReservationPolicyService { get; set; }

		/// <summary>
		/// Gets or sets the editable custom property service.
		/// </summary>
		/// <value>
		/// The editable custom property service.
		/// </value>
		protected IEditableCustomPropertyService EditableCustomPropertyService { get; set; }

		/// <summary>
		/// Displays all storage volumes on a machine
		/// </summary>
		/// <param name="editMachineModel"></param>
		/// <param name="volumesModelName"></param>
		/// <returns></returns>
		public virtual ActionResult EditMachineAmazonStorageVolumes([SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel editMachineModel, string volumesModelName)
		{
			var model = new EditAmazonMachineStorageVolumesModel(editMachineModel, MachineService.GetStorageVolumeDevices(), volumesModelName);

			// The model is kept in the session so the grid's JSON actions can find it again
			// through modelSessionKey. Each storage model has its own session key.
			Session["WellaNor_EditAmazonStorageModel"] = model;

			return PartialView(MVCCore.Views.StorageVolume.StorageVolumes, model);
		}

		/// <summary>
		/// Displays all storage volumes for a new request
		/// </summary>
		/// <param name="newRequestModel"></param>
		/// <param name="volumesModelName"></param>
		/// <returns></returns>
		public virtual ActionResult NewRequestStorageVolumes([SessionModelBinder("WellaNor_NewRequestModel")] NewRequestModel newRequestModel, string volumesModelName)
		{
			StorageVolumesModel model = null;

			// Amazon requests list storage volume devices, while other requests list storage
			// reservation policies.
			if (newRequestModel.AmazonMachineRequest != null)
			{
				model = new RequestAmazonMachineStorageVolumesModel(newRequestModel, MachineService.GetStorageVolumeDevices(), volumesModelName);
			}
			else
			{
				model = new RequestMachineStorageVolumesModel(newRequestModel, ReservationPolicyService.GetAvailableStorageReservationPolicies().ToList(), volumesModelName);
			}

			Session["WellaNor_NewRequestStorageModel"] = model;

			return PartialView(MVCCore.Views.StorageVolume.StorageVolumes, model);
		}

		/// <summary>
		/// Displays all storage volumes for a machine reconfigure
		/// </summary>
		/// <param name="reconfigureModel"></param>
		/// <param name="volumesModelName"></param>
		/// <returns></returns>
		public virtual ActionResult ReconfigureMachineStorageVolumes([SessionModelBinder("WellaNor_ReconfigureMachineModelSessionKey")] ReconfigureMachineModel reconfigureModel, string volumesModelName)
		{
			var model = new ReconfigureMachineStorageVolumesModel(reconfigureModel, ReservationPolicyService.GetAvailableStorageReservationPolicies().ToList(), volumesModelName);

			Session["WellaNor_ReconfigureMachineStorageModelSessionKey"] = model;

			return PartialView(MVCCore.Views.StorageVolume.StorageVolumes, model);
		}

		/// <summary>
		/// Gets the storage volumes.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="modelSessionKey">The model session key.</param>
		/// <returns></returns>
		public virtual ActionResult StorageVolumesJson([DataSourceRequest] DataSourceRequest request, string modelSessionKey)
		{
			var model = Session[modelSessionKey] as StorageVolumesModel;
			var volumes = model != null ? model.Volumes : new List<GenericStorageVolume>();

			// Volumes marked ToBeDeleted stay in the session model but are hidden from the grid. A
			// missing or wrong session key gives an empty grid rather than an error.
			return Json(volumes.Where(v => !v.ToBeDeleted).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
		}

		/// <summary>
		/// Adds the storage volume.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="volume">The volume.</param>
		/// <param name="modelSessionKey">The model session key.</param>
		/// <returns></returns>
		public virtual ActionResult AddStorageVolumeJson([DataSourceRequest] DataSourceRequest request, GenericStorageVolume volume, string modelSessionKey)
		{
			var model = Session[modelSessionKey] as StorageVolumesModel;
			var volumes = model != null ? model.Volumes : null;

			// When the session holds no model, the volume is not stored anywhere, but it is still
			// echoed back to the grid.
			if (volumes != null)
			{
				// A fresh Guid string is used as the Id, and later lookups match volumes on it.
				// GetVolumeProperties parses it back with ToGuid to match volumeId.
				volume.Id = Guid.NewGuid().ToString();
				volume.Location = model.Location;
				volume.ToBeAttached = true;
				volume.ToBeDeleted = false;
				volume.IsDirty = true;
				volume.Owner = User.Identity.Name;
				volume.IsNew = true;
				if (!model.IsNameEditable)
				{
					var defaultIdentifier = 1;

					if (volumes.Any())
					{
						// Names are numbered one past the highest numeric name, so deleting a
						// middle volume leaves a gap rather than reusing it. A name that ToInt
						// cannot parse counts as 0, so volumes "1", "3" and "x" give the next name
						// "4".
						defaultIdentifier = volumes.Max(v => v.Name.ToInt() ?? 0) + 1;
					}

					volume.Name = defaultIdentifier.ToString(CultureInfo.CurrentCulture);
				}
					
				volumes.Add(volume);
			}

			var result = new[] { volume }.ToDataSourceResult(request, ModelState);

			return Json(result);
		}

		/// <summary>
		/// Edits the storage volume.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="volume">The volume.</param>
		/// <param name="modelSessionKey">The model session key.</param>
		/// <returns></returns>
		public virtual ActionResult EditStorageVolumeJson([DataSourceRequest] DataSourceRequest request, GenericStorageVolume volume, string modelSessionKey)
		{
			var model = Session[modelSessionKey] as StorageVolumesModel;
			var volumes = model != null ? model.Volumes : null;

			// Here the session model and its Volumes list must exist; no null check is made before
			// the lookup.
			var currentVolume = volumes.FirstOrDefault(v => v.Id == volume.Id);
			if (currentVolume != null)
			{
				currentVolume.Name = volume.Name;
				currentVolume.Size = volume.Size;
				currentVolume.Device = volume.Device;
				currentVolume.Description = volume.Description;
				currentVolume.StoragePolicy = volume.StoragePolicy;
				currentVolume.Label = volume.Label;
				currentVolume.ToBeAttached = volume.ToBeAttached;
			}

			// When no volume matches the Id, the result holds a single null entry.
			var result = new[] { currentVolume }.ToDataSourceResult(request, ModelState);

			return Json(result);
		}

		/// <summary>
		/// Deletes the storage volume.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="volume">The volume.</param>
		/// <param name="modelSessionKey">The model session key.</param>
		/// <returns></returns>
		public virtual ActionResult DeleteStorageVolumeJson([DataSourceRequest] DataSourceRequest request, GenericStorageVolume volume, string modelSessionKey)
		{
			var model = Session[modelSessionKey] as StorageVolumesModel;
			var volumes = model != null ? model.Volumes : null;

			var currentVolume = volumes.FirstOrDefault(v => v.Id == volume.Id);
			if (currentVolume != null)
			{
				// A volume that already existed is only marked ToBeDeleted, so it stays in the
				// session list for a later step to act on. A volume added in this session is
				// dropped from the list outright, since nothing outside the session refers to it
				// yet.
				if (!currentVolume.IsNew)
					currentVolume.ToBeDeleted = true;
				else
					volumes.Remove(currentVolume);
			}

			return Json(ModelState.ToDataSourceResult());
		}

		/// <summary>
		/// Validates a storage volume
		/// </summary>
		/// <param name="volume"></param>
		/// <param name="modelSessionKey"></param>
		/// <returns></returns>
		public virtual ActionResult ValidateStorageVolume(GenericStorageVolume volume, string modelSessionKey)
		{
			var model = Session[modelSessionKey] as StorageVolumesModel;

			ValidateStorageVolume(model, volume);

			// Errors are returned as data with result = false, not as a failed HTTP status.
			if (!ModelState.IsValid)
			{
				return Json(new { result = false, errors = ModelState.SerializeErrors() });
			}

			return Json(new { result = true });
		}

		/// <summary>
		/// Displays a volume's custom properties
		/// </summary>
		/// <param name="modelSessionKey"></param>
		/// <param name="volumeId"></param>
		/// <returns></returns>
		public virtual ActionResult StorageVolumeCustomProperties(string modelSessionKey, Guid? volumeId)
		{
			var model = Session[modelSessionKey] as StorageVolumesModel;

			var editableCustomPropertiesModel = new EditableCustomPropertiesModel
			{
				CanChangeIsRuntime = false,
				CallbackController = MVCCore.StorageVolume.Name,
				CallbackAction = ActionNames.StorageVolumeCustomPropertiesJson,
				CallbackAddAction = ActionNames.AddStorageVolumeCustomPropertyJson,
				CallbackEditAction = ActionNames.EditStorageVolumeCustomPropertyJson,
				CallbackDeleteAction = ActionNames.DeleteStorageVolumeCustomPropertyJson,
				IsEditableCustomPropertiesReadOnly = model.IsReadOnly || !model.IsCustomPropertiesEditable
			};

			editableCustomPropertiesModel.EditableCustomPropertiesCallbackParameters.Add("modelSessionKey", modelSessionKey);
			editableCustomPropertiesModel.EditableCustomPropertiesCallbackParameters.Add("volumeId", volumeId);

			return PartialView(MVCCore.Views.Shared.EditableCustomProperties, editableCustomPropertiesModel);
		}

		/// <summary>
		/// Returns a list of storage volume custom propertis
		/// </summary>
		/// <param name="modelSessionKey"></param>
		/// <param name="volumeId"></param>
		/// <param name="request"></param>
		/// <returns></returns>
		public virtual ActionResult StorageVolumeCustomPropertiesJson(string modelSessionKey, Guid? volumeId, [DataSourceRequest] DataSourceRequest request)
		{
			var volumeProperties = GetVolumeProperties(modelSessionKey, volumeId);

			var result = volumeProperties.ToDataSourceResult(request);

			return Json(result, JsonRequestBehavior.AllowGet);
		}

		/// <summary>
		/// Adds a custom property
		/// </summary>
		/// <param name="modelSessionKey"></param>
		/// <param name="request"></param>
		/// <param name="editableCustomProperty"></param>
		/// <returns></returns>
		public virtual ActionResult AddStorageVolumeCustomPropertyJson(string modelSessionKey, Guid? volumeId, [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
		{
			var volumeProperties = GetVolumeProperties(modelSessionKey, volumeId);

			try
			{
				EditableCustomPropertyService.AddEditableCustomProperty(volumeProperties, editableCustomProperty);
			}
			catch (ServiceValidationException ex)
			{
				// Validation failures are collected as model-level errors, and the property is
				// still echoed back so the grid can show them.
				ex.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
			}

			var result = new[] { editableCustomProperty }.ToDataSourceResult(request, ModelState);

			return Json(result);
		}

		/// <summary>
		/// Edits a custom property
		/// </summary>
		/// <param name="modelSessionKey"></param>
		/// <param name="request"></param>
		/// <param name="editableCustomProperty"></param>
		/// <returns></returns>
		public virtual ActionResult EditStorageVolumeCustomPropertyJson(string modelSessionKey, Guid? volumeId, [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
		{
			var volumeProperties = GetVolumeProperties(modelSessionKey, volumeId);

			try
			{
				EditableCustomPropertyService.EditEditableCustomProperty(volumeProperties, editableCustomProperty);
			}
			catch (ServiceValidationException ex)
			{
				ex.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
			}

			var result = new[] { editableCustomProperty }.ToDataSourceResult(request, ModelState);

			return Json(result);
		}

		/// <summary>
		/// Deletes a custom property
		/// </summary>
		/// <param name="modelSessionKey"></param>
		/// <param name="request"></param>
		/// <param name="editableCustomProperty"></param>
		/// <returns></returns>
		public virtual ActionResult DeleteStorageVolumeCustomPropertyJson(string modelSessionKey, Guid? volumeId, [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
		{
			var volumeProperties = GetVolumeProperties(modelSessionKey, volumeId);

			try
			{
				EditableCustomPropertyService.DeleteEditableCustomProperty(volumeProperties, editableCustomProperty);
			}
			catch (ServiceValidationException ex)
			{
				ex.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
			}

			var result = ModelState.ToDataSourceResult();

			return Json(result);
		}

		/// <summary>
		/// Business logic for volumes
		/// </summary>
		/// <returns></returns>
		private IList<EditableCustomProperty> GetVolumeProperties(string modelSessionKey, Guid? volumeId)
		{
			var model = Session[modelSessionKey] as StorageVolumesModel;
			// A volume whose Id does not parse as a Guid is treated as Guid.Empty and so never
			// matches a supplied volumeId.
			var volume = volumeId.HasValue && model != null && model.Volumes != null ? model.Volumes.FirstOrDefault(v => v.Id.ToGuid().GetValueOrDefault() == volumeId.Value) : null;

			// With no matching volume, a throwaway list is returned, so adds and edits made
			// through it are not kept.
			return volume == null ? new List<EditableCustomProperty>() : volume.CustomProperties;
		}

		/// <summary>
		/// Validates the storage volume.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <param name="volume">The volume.</param>
		private void ValidateStorageVolume(StorageVolumesModel model, GenericStorageVolume volume)
		{
			if (model.IsNameEditable && String.IsNullOrWhiteSpace(volume.Name))
			{
				ModelState.AddModelError(string.Empty, String.Format(CultureInfo.CurrentCulture, Resources.Messages.RequiredFieldFormatted, model.NameLabel));
			}

			// A size of zero or less is rejected, and the limit check below still runs on that
			// same volume.
			if (volume.Size <= 0)
			{
				ModelState.AddModelError(string.Empty, String.Format(CultureInfo.CurrentCulture, Resources.Messages.FieldGreaterThanZero, model.SizeLabel));
			}

			if (model.IsDeviceSelectable && string.IsNullOrWhiteSpace(volume.Device))
			{
				// An empty device is accepted for a volume that is neither to be attached nor
				// currently attached.
				if (volume.ToBeAttached || volume.IsCurrentlyAttached)
				{
					ModelState.AddModelError(string.Empty, String.Format(CultureInfo.CurrentCulture, Resources.Messages.RequiredFieldFormatted, model.DeviceLabel));
				}
			}

			if (!string.IsNullOrWhiteSpace(volume.Device))
			{
				//check for duplicates
				var duplicates = model.Volumes.Any(v => v.Id != volume.Id && string.Equals(v.Device, volume.Device, StringComparison.CurrentCulture));

				if (duplicates)
				{
					ModelState.AddModelError(string.Empty, Resources.Messages.DeviceMustBeUnique);
				}
			}

			ValidateStorageLimits(model, volume);
		}

		private void ValidateStorageLimits(StorageVolumesModel model, GenericStorageVolume volume)
		{
			if (model.Volumes != null)
			{
				// Leaving out the volume's own Id stops an edited volume from being counted twice
				// against the limit.
				var volumes = model.Volumes.Where(v => v.Id != volume.Id && !v.ToBeDeleted);
				if (model.StorageLimit != null)
				{
					// The new size is checked against the total of every other volume still kept,
					// with volumes marked for deletion left out. With a limit of 100 and volumes
					// of 40 and 30, a new volume of 31 fails and one of 30 passes.
					if (volumes.Sum(v => v.Size) + volume.Size > model.StorageLimit.Value)
					{
						ModelState.AddModelError(string.Empty, Resources.Messages.VolumeExceedsMaxCapacity);
					}
				}
			}
		}
	}
}

/*
 * Base view model for a list of storage volumes being edited, with volumes marked for deletion
 * kept in a separate list. Device and storage-policy choices are offered both as sequences and as
 * JSON for page scripts. Virtual properties set column visibility, editability and labels: every
 * flag defaults to false except CanAddVolumes, and labels default to null, so derived models turn
 * on what they need. StorageLimitMessage builds the capacity summary from StorageLimit and
 * ApprovalAt.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

using WellaNor.Web.Common.Models;

namespace WellaNor.Web.SelfService.Models
{
    public class StorageVolumesModel
    {
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<GenericStorageVolume> Volumes { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<GenericStorageVolume> DeletedVolumes { get; set; }

        public IEnumerable<string> AvailableDevices { get; set; }

        public string AvailableDevicesJson
        {
            get
            {
                if (AvailableDevices == null)
                    return null;

                // Unlike the network names in the reconfigure model, a missing list gives null
                // rather than an empty string.
                return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(AvailableDevices);
            }
        }
        
        public IEnumerable<string> AvailableStoragePolicies { get; set; }

        public string AvailableStoragePoliciesJson
        {
            get
            {
                if (AvailableStoragePolicies == null)
                    return null;

                return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(AvailableStoragePolicies);
            }
        }

        public bool IsReadOnly { get; set; }
        public decimal? ApprovalAt { get; set; }
        public string Location { get; set; }
        public int? StorageLimit { get; set; }
        /// <summary>
        /// Defaults to 0; MaxVolumes null sets no upper count.
        /// </summary>
        public int MinVolumes { get; set; }
        public int? MaxVolumes { get; set; }
        public string ModelName { get; set; }
        /// <summary>
        /// Only this class or derived classes can assign the session key.
        /// </summary>
        public string ModelSessionKey { get; protected set; }

        public virtual bool IsAttachedVisible
        {
            get { return false; }
        }

        public virtual bool IsDescriptionVisible
        {
            get { return false; }
        }

        public virtual bool IsOwnerVisible
        {
            get { return false; }
        }

        public virtual bool IsVolumeIdVisible
        {
            get { return false; }
        }

        public virtual bool IsLocationVisible
        {
            get { return false; }
        }

        public virtual bool IsLabelVisible
        {
            get { return false; }
        }

        public virtual bool IsStoragePathVisible
        {
            get { return false; }
        }

        public virtual bool IsStoragePolicyVisible
        {
            get { return false; }
        }

        public virtual bool IsCustomPropertiesVisible
        {
            get { return false; }
        }

        public virtual bool IsNameEditable
        {
            get { return false; }
        }

        public virtual bool IsDeviceEditable
        {
            get { return false; }
        }

        public virtual bool IsDeviceSelectable
        {
            get { return false; }
        }

        public virtual bool IsLabelEditable
        {
            get { return false; }
        }

        public virtual bool IsOwnerEditable
        {
            get { return false; }
        }

        public virtual bool IsCustomPropertiesEditable
        {
            get { return false; }
        }

        public virtual bool CanAddVolumes
        {
            // The only flag that defaults to true.
            get { return true; }
        }

        public virtual string NameLabel
        {
            // A null label leaves the column label to the caller.
            get { return null; }
        }

        public virtual string SizeLabel
        {
            get { return null; }
        }

        public virtual string DeviceLabel
        {
            get { return null; }
        }

        public virtual string VolumeIdLabel
        {
            get { return null; }
        }

        public string StorageLimitMessage
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // The message always starts with the attached-total text. The available and
                // approval parts are appended only when StorageLimit or ApprovalAt has a value,
                // each formatted with the current culture.
                sb.Append(Resources.Messages.StorageTotalAttached);
                if (StorageLimit != null)
                {
                    sb.AppendFormat(CultureInfo.CurrentCulture, Resources.Messages.StorageTotalAvailable, StorageLimit);
                }
                if (ApprovalAt != null)
                {
                    sb.AppendFormat(CultureInfo.CurrentCulture, Resources.Messages.StorageTotalApproval, ApprovalAt);
                }
                return sb.ToString();
            }
        }
    }
}

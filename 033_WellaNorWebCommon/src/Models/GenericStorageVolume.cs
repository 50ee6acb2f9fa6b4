/*
 * An editable storage volume model that gathers fields from both the AWS and the EvteTo storage
 * volume types, with two converters that build each of those types from its current values. New
 * instances default to being attached and start with an empty custom property list. AttachedSize
 * counts a volume's size only while it is still marked to be attached.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.Mvc;
using WellaNor.AmazonWSModel;
using WellaNor.EvteToModel.Common;
using WellaNor.Web.Common.Utilities;
using StorageVolume = WellaNor.AmazonWSModel.StorageVolume;

namespace WellaNor.Web.Common.Models
{
    public class GenericStorageVolume
    {
        public GenericStorageVolume()
        {
            CustomProperties = new List<EditableCustomProperty>();
            ToBeAttached = true;
        }

        // From the AWS StorageVolume
        public string Id { get; set; }
        public string Description { get; set; }
        public string Device { get; set; }
        public bool IsCurrentlyAttached { get; set; }
        public bool IsDirty { get; set; }
        public bool IsNew { get; set; }
        public bool IsSizeReadOnly { get; set; }
        public string Label { get; set; }
        public string Location { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
        public decimal MinSize { get; set; }
        public decimal Size { get; set; }
        public bool ToBeAttached { get; set; }
        public bool ToBeDeleted { get; set; }
        public string VolumeId { get; set; }

        // From the EvteTo StorageVolume
        public string StoragePath { get; set; }
        public string StoragePolicy { get; set; }

        public bool IsClone { get; set; }

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Deleteable")]
        public bool IsNotDeleteable { get; set; }

        /// <summary>
        /// Private setter: callers fill the list created in the constructor instead of assigning a
        /// new one.
        /// </summary>
        public IList<EditableCustomProperty> CustomProperties { get; private set; }

        public decimal AttachedSize
        {
            get { return ToBeAttached ? Size : 0; }
        }

        public StorageVolume ToAmazonStorageVolume()
        {
            // Id is a string here; when ToInt yields null, the AWS volume gets Id 0.
            return new StorageVolume()
            {
                Id = Id.ToInt() ?? 0,
                Description = Description,
                Device = Device,
                Location = Location,
                Name = Name,
                Owner = Owner,
                Size = Size,
                ToBeAttached = ToBeAttached,
                ToBeDeleted = ToBeDeleted,
                VolumeId = VolumeId
            };
        }

        public EvteToModel.Common.StorageVolume ToEvteToStorageVolume()
        {
            // The cast truncates the decimal size, so 10.7 becomes a CapacityInGB of 10. New
            // volumes send a null ExternalId so that no Id is passed for them.
            return new EvteToModel.Common.StorageVolume()
            {
                CapacityInGB = (int)Size,
                Device = Device,
                ExternalId = IsNew ? null : Id,
                Label = Label,
                StoragePolicy = StoragePolicy,
                StoragePath = StoragePath
            };
        }
    }
}

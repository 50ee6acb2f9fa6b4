/*
 * Serializable record describing one storage volume, with flags for whether it is to be attached
 * or deleted. IsNew is true only while VolumeId is null.
 */
using System;

namespace WellaNor.AmazonWSModel
{
    [Serializable]
    public class StorageVolume
    {
        public int Id { get; set; }
        public string VolumeId { get; set; }
        public decimal Size { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
        public string Device { get; set; }
        public string Description { get; set; }
        public bool ToBeAttached { get; set; }
        public bool ToBeDeleted { get; set; }
        public string Location { get; set; }

        /// <summary>
        /// An empty-string VolumeId counts as existing rather than new, because only null makes
        /// this true.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return VolumeId == null;
            }
        }
    }
}

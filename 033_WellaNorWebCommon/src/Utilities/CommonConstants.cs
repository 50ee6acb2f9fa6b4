using System;
using System.Collections.Generic;

namespace WellaNor.Web.Common.Utilities
{
    /// <summary>
    /// Values shared by the services and the portal.
    /// </summary>
    public static class CommonConstants
    {
        /// <summary>
        /// The disk properties (after "VirtualMachine.DiskN.") that a storage volume holds in its
        /// own fields, so they are not listed or sent as its custom properties.
        /// </summary>
        public static readonly ICollection<string> ReservedStorageVolumeProperties =
            new HashSet<string>(new[] { "Size", "Letter", "Label", "StorageReservationPolicy", "IsClone" }, StringComparer.OrdinalIgnoreCase);
    }
}

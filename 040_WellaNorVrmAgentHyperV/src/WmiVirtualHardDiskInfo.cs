/*
 * Typed read-only view of the VHD info string that GetVirtualHardDiskInfo returns. Each property
 * parses its named field again on every access, so a malformed value throws only when that
 * property is read.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    using System;

    public class WmiVirtualHardDiskInfo : HyperVEmbeddedInstanceData
    {
        public WmiVirtualHardDiskInfo(string virtualHardDiskInfo) : base(virtualHardDiskInfo)
        {
        }

        public UInt64 FileSize
        {
            get { return UInt64.Parse(this["FileSize"]); }
        }

        public UInt64 MaxInternalSize
        {
            get { return UInt64.Parse(this["MaxInternalSize"]); }
        }

        /// <summary>
        /// The field may be a member name or a number, since Enum.Parse accepts both.
        /// </summary>
        public WmiVirtualHardDiskImageType Type
        {
            get { return (WmiVirtualHardDiskImageType) Enum.Parse(typeof (WmiVirtualHardDiskImageType), this["Type"]); }
        }

        public Boolean InUse
        {
            get { return Boolean.Parse(this["InUse"]); }
        }

        public Boolean InSavedState
        {
            get { return Boolean.Parse(this["InSavedState"]); }
        }
    }
}

/*
 * Wraps Msvm_VirtualSystemManagementService around an object already fetched and exposes its
 * GetSummaryInformation method.
 */
using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_VirtualSystemManagementService: defines, changes and describes machines.
    /// </summary>
    public class VirtualSystemManagementService : WmiInstance
    {
        public VirtualSystemManagementService(ManagementBaseObject theObject) : base(theObject)
        {
        }

        /// <summary>
        /// The requested summary items (4 is the processor count) of each setting given.
        /// </summary>
        public uint GetSummaryInformation(uint[] RequestedInformation, ManagementPath[] SettingData, out ManagementBaseObject[] SummaryInformation)
        {
            // The WMI call is made directly on the underlying ManagementObject, so the cast throws
            // if the wrapped object is only a ManagementBaseObject.
            var managementObject = (ManagementObject)LateBoundObject;
            using (var inParameters = managementObject.GetMethodParameters("GetSummaryInformation"))
            {
                inParameters["RequestedInformation"] = RequestedInformation;
                // WMI takes the settings as path strings, so each ManagementPath becomes its Path
                // text; a null array throws from Array.ConvertAll.
                inParameters["SettingData"] = Array.ConvertAll(SettingData, path => path.Path);
                using (var outParameters = managementObject.InvokeMethod("GetSummaryInformation", inParameters, null))
                {
                    // A missing result becomes an empty array, so callers can loop over
                    // SummaryInformation without a null check.
                    SummaryInformation = (ManagementBaseObject[])outParameters["SummaryInformation"] ?? new ManagementBaseObject[0];
                    return Convert.ToUInt32(outParameters["ReturnValue"]);
                }
            }
        }
    }
}

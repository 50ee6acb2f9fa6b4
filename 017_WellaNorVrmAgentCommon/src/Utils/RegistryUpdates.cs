/*
 * Copies a work item into an offline Windows software hive. The hive file is loaded under
 * HKLM\_WellaNorTemp with reg.exe, and every property is written under VRM\AllProperties. The work
 * item ID, task type and VRMUrl then go into VRM itself, and the hive is unloaded.
 * GetLocalSoftwareHive finds the hive file on drive C: to supply the path for that call.
 */
using System;
using Microsoft.Win32;
using WellaNor.Common.WorkItems;

using WellaNor.Repository.Tracking;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    public class RegistryUpdates
    {
        /// <summary>
        /// The reg.exe form with the HKLM prefix, used for loading and unloading. MountPoint names
        /// the VRM key in the same place, relative to LocalMachine, for the RegistryKey writes.
        /// </summary>
        const string TempRegistryLocation = @"HKLM\_WellaNorTemp";
        const string MountPoint = @"_WellaNorTemp\VRM\";

        /// <summary>
        /// Used by executors that utilize the Offline Pre-OS.  The executor will mount the mounted hive, then call this
        /// method to prepare the registry so that the Staging Agent can pick it up and go on it's way
        /// </summary>
        /// <param name="workitem"></param>
        /// <param name="RegistryHiveLocation"></param>
        /// <param name="Message"></param>
        /// <returns></returns>
        public static bool WriteDataToGuestRegistry(WorkItem workitem, string RegistryHiveLocation, out string Message)
        {
            Message = String.Empty;
            Logs.WriteInfo("[Registry Action] Mounting software hive");

            // Nothing is written unless the load succeeds; otherwise the writes would create the
            // _WellaNorTemp key in the live HKLM instead.
            if (RegistryActions.MountRegistryHive(RegistryHiveLocation, TempRegistryLocation))
            {
                Logs.WriteInfo("[Registry Action] - Hive mounted OK");
            }
            else
            {
                Message = "[Registry Action] - Hive mount failed";
                Logs.WriteError(Message);
                return false;
            }

            foreach (var p in workitem.Properties)
            {
                if (!AddWorkitemPropertiestoRegistry(p.Key, p.Value))
                {
                    // On a failed write the hive is unloaded and nothing more is written.
                    Message = "[Registry Action] - Writing property " + p.Key + " failed";
                    Logs.WriteError(Message);
                    RegistryActions.UnMountRegistryHive(TempRegistryLocation); return false;
                }
            }
            RegistryActions.SetRegistryKey(MountPoint, "WorkItemID", workitem.WorkItemID, RegistryValueKind.String);
            RegistryActions.SetRegistryKey(MountPoint, "TaskType", workitem.TaskType, RegistryValueKind.String);
            RegistryActions.SetRegistryKey(MountPoint, "VRMUrl", workitem.Properties["VRMUrl"], RegistryValueKind.String);

            // Unloading comes only after every write, so all values are in the hive when it is
            // released.
            RegistryActions.UnMountRegistryHive(TempRegistryLocation);

            return true;
        }

        public static string GetLocalSoftwareHive(out string Message)
        {
            Message=String.Empty;

            string windir = SystemUtils.FindWindowsDirectory("C:");

            Logs.WriteInfo("Searching for Windows directory on drive C:");
            // When no Windows directory is found, the message is set and logged, but the method
            // carries on and returns "\system32\config\software" built from the empty path.
            if (windir.Length == 0)
            {
                Message = "Unable to find the Windows directory in the image";
                Logs.WriteError( Message);
            }
            
            Logs.WriteInfo( "Windows directory is " + windir);

            string SoftwareHivePath = windir + "\\system32\\config\\software";

            Logs.WriteInfo("Local Software Hive = " + SoftwareHivePath);
            
            return SoftwareHivePath;
        }

        static bool AddWorkitemPropertiestoRegistry(string key , string val )
        {
            bool RetVal = true;
            string Message=String.Empty;
            // Each property gets its own subkey named after it, holding one string value of the
            // same name; e.g. key VRMUrl lands in ...\AllProperties\VRMUrl. A backslash inside a
            // key creates nested subkeys.
            RetVal = RegistryActions.SetRegistryKey(MountPoint + @"\AllProperties\" + key, key, val, RegistryValueKind.String);
            return RetVal;
        }
    }
}

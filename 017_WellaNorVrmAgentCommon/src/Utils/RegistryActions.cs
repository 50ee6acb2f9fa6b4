using System;
using Microsoft.Win32;

using WellaNor.Repository;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Configuration;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    /// <summary>
    /// Helpers for reading and writing values under HKEY_LOCAL_MACHINE.
    /// </summary>
    public class RegistryActions
    {

        /// <summary>
        /// Try to retrieve a regisry value.  If it can't find the value, set it to the default specified
        /// </summary>
        /// <param name="RegistryKeyPath"></param>
        /// <param name="RegistryValueName"></param>
        /// <param name="DefaultIfBlank"></param>
        /// <returns></returns>
        public static string GetRegistryKeyOrSetDefault(string RegistryKeyPath, string RegistryValueName, string DefaultIfBlank)
        {
            RegistryKey theRegistryKey = Registry.LocalMachine;
            try
            {
                theRegistryKey = theRegistryKey.OpenSubKey(RegistryKeyPath, false);
                string returnValue = theRegistryKey.GetValue(RegistryValueName).ToString();
                theRegistryKey.Close();
                return returnValue;
            }
            catch
            {
                theRegistryKey = Registry.LocalMachine;
                theRegistryKey = theRegistryKey.CreateSubKey(RegistryKeyPath);
                theRegistryKey.SetValue(RegistryValueName, DefaultIfBlank);
                string returnValue = theRegistryKey.GetValue(RegistryValueName).ToString();
                theRegistryKey.Close();
                return returnValue;
            }
        }

        /// <summary>
        /// Creates the subkey if it does not exist. Returns false instead of throwing on any error,
        /// and always closes the key.
        /// </summary>
        public static bool SetRegistryKey(string RegistryKeyPath, string RegistryValueName, Object Value, RegistryValueKind RegType)
        {

            RegistryKey TempRegKey = null;
            bool RetVal = true;

            try
            {
                TempRegKey = Registry.LocalMachine.CreateSubKey(RegistryKeyPath);
                TempRegKey.SetValue(RegistryValueName, Value, RegType);
            }
            catch
            {
                RetVal = false;
            }
            finally
            {
                if (TempRegKey != null)
                    TempRegKey.Close();
            }
            return RetVal;
        }


        /// <summary>
        /// Using Reg.exe to do this particular action, because it doesn't appear to be supported by the registry object
        /// it requires two token privileges that I'm not sure we have by default
        /// </summary>
        /// <param name="PathToHiveFile">Path To where the hive file is , it should be the PE Windows/sytem32/config/software</param>
        /// <param name="MountPoint">Registry key you want it to be mounted</param>
        /// <returns></returns>
        public static bool MountRegistryHive(string PathToHiveFile, string MountPoint)
        {
            int resultCode = 0;
            string Output = "";

            bool FileExists = System.IO.File.Exists(PathToHiveFile);
            if (!FileExists)
                return false;

            // The whole command line goes in as the program name with empty arguments. The paths
            // are not quoted, so a path containing spaces splits into extra arguments.
            if (SystemUtils.RunConsoleApp("Reg.exe Load " + MountPoint + " " + PathToHiveFile, "",
                Environment.SystemDirectory, CommonSettings.Timeouts.registryTimeout, out resultCode, out Output))
            {
                return (resultCode == 0);
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Unmounts the registry before making any changes so that other processes are not using it
        /// </summary>
        /// <param name="MountPoint">Registry key path of where it is mounted</param>
        /// <returns></returns>
        public static bool UnMountRegistryHive(string MountPoint)
        {
            int resultCode = 0;
            string Output = ""; 
                
            if (SystemUtils.RunConsoleApp("Reg.exe UnLoad " + MountPoint,"",
                Environment.SystemDirectory, CommonSettings.Timeouts.registryTimeout, out resultCode, out Output)){
                return (resultCode == 0);
            }else {
                return false;
            }

        }
    }
}

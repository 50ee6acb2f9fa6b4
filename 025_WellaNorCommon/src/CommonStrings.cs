/*
 * Holds application-wide name constants and a product version string.
 */
using System;
using System.Reflection;

namespace WellaNor.Common
{
    public class CommonStrings
    {
        public const string ApplicationName = "vCAC";
        public const string ApplicationFullName = "vCloud Automation Center";
        public const string CompanyName = "EvteTo";
        public const string IsVirtualMachineOwnerAGroupManager = "IsVirtualMachineOwnerTheGroupManager";

        public static readonly string ProductVersion = Assembly.GetExecutingAssembly().GetName().Version.Major + "."
            + Assembly.GetExecutingAssembly().GetName().Version.Minor;
    }
}

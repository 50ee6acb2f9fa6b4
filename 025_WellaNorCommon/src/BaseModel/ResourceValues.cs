/*
 * Groups the agent type names as static read-only strings under ResourceValues.AgentTypes, so
 * callers compare and store one spelling of each type. Because these are static readonly fields
 * rather than const, their values are read at run time and cannot be used in switch case labels or
 * attribute arguments.
 */
namespace WellaNor.Common.BaseModel
{
    public static class ResourceValues
    {
        public static class AgentTypes
        {
            public static readonly string Hypervisor = "Hypervisor";
            public static readonly string Guest = "Guest";
            public static readonly string PowerShellIntegration = "PowerShellIntegration";
            public static readonly string VdiIntegration = "VdiIntegration";
            public static readonly string EpiIntegration = "EpiIntegration";
            public static readonly string EvteToHypervisor = "EvteToHypervisor";
            /// <summary>
            /// The stored text starts with a lowercase letter while the field name does not, so
            /// ordinal comparisons must use this field rather than a retyped literal.
            /// </summary>
            public static readonly string VSphereHypervisor = "vSphereHypervisor";
            public static readonly string HyperVHypervisor = "HyperVHypervisor";
            public static readonly string AmazonHypervisor = "AmazonHypervisor";
            public static readonly string XenHypervisor = "XenHypervisor";
            /// <summary>
            /// The field name and the stored text differ, so stored or received data carries the
            /// longer text, not the field name.
            /// </summary>
            public static readonly string MsvsHypervisor = "MicrosoftVirtualServer";
            public static readonly string XenDesktop = "XenDesktop";
            public static readonly string CitrixProvisioning  = "CitrixProvisioning";
            public static readonly string WMI = "WMI";
            public static readonly string VbScripts = "VBScripts";
            public static readonly string TestGuest = "TestGuest";
            public static readonly string TestHypervisor = "TestHypervisor";
        }
    }
}

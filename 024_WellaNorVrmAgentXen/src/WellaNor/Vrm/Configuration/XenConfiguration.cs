/*
 * Loads the Xen agent settings section from the named configuration file through the shared
 * custom-section loader.
 */
using WellaNor.Vrm.Agent.Common.Configuration;

namespace WellaNor.Vrm.Configuration
{
    public static class XenConfiguration
    {
        public static XenSection GetXenSection(string configurationFilename)
        {
            const string sectionName = "WellaNor.Vrm.Agent.Xen";
            return CustomConfigurationSection.GetSection<XenSection>(sectionName, configurationFilename);
        }
    }
}

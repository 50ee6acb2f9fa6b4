/*
 * Reads the agent's vSphere settings from a named custom configuration section. Some values are
 * returned as raw strings, while the history time span and the delete flag are parsed into
 * TimeSpan and bool.
 */
using System;
using System.Configuration;
using System.Linq;
using WellaNor.Vrm.Agent.Common.Configuration;

namespace WellaNor.Vrm.Configuration
{
    public class VSphereConfiguration
    {
        public static VSphereSection GetVSphereSection(string configurationFilename)
        {
            // Looks up the section by this fixed name in the given configuration file.
            return CustomConfigurationSection.GetSection<VSphereSection>("WellaNor.Vrm.Agent.vSphere", configurationFilename);
        }
    }

    /// <summary>
    /// Binds the agent's vSphere settings from the "WellaNor.Vrm.Agent.vSphere" section of the given
    /// configuration file.
    /// </summary>
    public class VSphereSection : ConfigurationSection
    {
        [ConfigurationProperty("managementEndpointName", IsRequired = true)]
        public string ManagementEndpointName
        {
            get { return (string)this["managementEndpointName"]; }
        }

        [ConfigurationProperty("statsInterval", IsRequired = false)]
        public string StatsInterval
        {
            get { return this["statsInterval"].ToString(); }
        }

        [ConfigurationProperty("statsNames", IsRequired = false)]
        public string StatsNames
        {
            get { return this["statsNames"].ToString(); }
        }

        [ConfigurationProperty("statsHistoryTimeSpan", IsRequired = false, DefaultValue = "1:00:00:00")]
        public TimeSpan StatsHistoryTimeSpan
        {
            get
            {
                // Fallback of 5 days; the declared default "1:00:00:00" is one day. When TryParse
                // fails it sets timeSpan to TimeSpan.Zero, so a malformed value yields zero rather
                // than the fallback.
                TimeSpan timeSpan = TimeSpan.FromDays(5);

                if (Properties.Contains("statsHistoryTimeSpan"))
                {
                    TimeSpan.TryParse(this["statsHistoryTimeSpan"].ToString(), out timeSpan);
                }

                return timeSpan;
            }
        }

        [ConfigurationProperty("doDeletes", DefaultValue = true, IsRequired = false)]
        public bool DoDeletes
        {
            get
            {
                // Same pattern as above: true by default, the parsed value otherwise, and false
                // when bool.TryParse rejects the text.
                var doDeletes = true;
                if (Properties.Contains("doDeletes"))
                {
                    bool.TryParse(this["doDeletes"].ToString(), out doDeletes);
                }

                return doDeletes;
            }
        }
        
        /// <summary>
        /// Returned as text; the default "00:05:00", read as a TimeSpan string, is five minutes.
        /// </summary>
        [ConfigurationProperty("shutdownTimeout", IsRequired = false, DefaultValue = "00:05:00")]
        public string ShutdownTimeout
        {
            get { return this["shutdownTimeout"].ToString(); }
        }
    }
}

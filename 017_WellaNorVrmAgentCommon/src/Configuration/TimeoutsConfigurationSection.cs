using System;
using System.Configuration;

namespace WellaNor.Vrm.Agent.Common.Configuration
{
    /// <summary>
    /// Limits for guest-side commands. Every value is optional with a default, and each getter
    /// casts the stored value straight to TimeSpan.
    /// </summary>
    public class TimeoutsConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Gets the diskpart timeout.
        /// </summary>
        /// <value>The diskpart timeout.</value>
        [ConfigurationProperty("diskPartTimeout", IsRequired = false, DefaultValue = "00:05:00")]
        public TimeSpan diskPartTimeout
        {
            get
            {
                // The default "00:05:00" is five minutes.
                return (TimeSpan)base["diskPartTimeout"];
            }
        }

        /// <summary>
        /// Gets the format timeout.
        /// </summary>
        /// <value>The format timeout.</value>
        [ConfigurationProperty("formatTimeout", IsRequired = false, DefaultValue = "00:05:00")]
        public TimeSpan formatTimeout
        {
            get
            {
                // The default "00:05:00" is five minutes.
                return (TimeSpan)base["formatTimeout"];
            }
        }

        /// <summary>
        /// Gets the network timeout.
        /// </summary>
        /// <value>The network timeout.</value>
        [ConfigurationProperty("networkTimeout", IsRequired = false, DefaultValue = "00:05:00")]
        public TimeSpan networkTimeout
        {
            get
            {
                // The default "00:05:00" is five minutes.
                return (TimeSpan)base["networkTimeout"];
            }
        }

        /// <summary>
        /// Gets the image apply timeout.
        /// </summary>
        /// <value>The image apply timeout.</value>
        [ConfigurationProperty("wimImageTimeout", IsRequired = false, DefaultValue = "1.00:00:00")]
        public TimeSpan wimImageTimeout
        {
            // The default "1.00:00:00" is one day, much longer than the five-minute defaults of
            // the other steps.
            get
            {
                return (TimeSpan)base["wimImageTimeout"];
            }
        }

        /// <summary>
        /// Gets the robocopy command timeout.
        /// </summary>
        /// <value>The robocopy command timeout.</value>
        [ConfigurationProperty("fileCopyTimeout", IsRequired = false, DefaultValue = "00:05:00")]
        public TimeSpan fileCopyTimeout
        {
            get
            {
                // The default "00:05:00" is five minutes.
                return (TimeSpan)base["fileCopyTimeout"];
            }
        }

        /// <summary>
        /// Gets the dhcp release timeout.
        /// </summary>
        /// <value>The dhcp release timeout.</value>
        [ConfigurationProperty("dhcpReleaseTimeout", IsRequired = false, DefaultValue = "00:00:30")]
        public TimeSpan dhcpReleaseTimeout
        {
            get
            {
                // The default "00:00:30" is thirty seconds.
                return (TimeSpan)base["dhcpReleaseTimeout"];
            }
        }

        /// <summary>
        /// Gets the regedit command timeout.
        /// </summary>
        /// <value>The regedit command timeout.</value>
        [ConfigurationProperty("registryTimeout", IsRequired = false, DefaultValue = "00:02:00")]
        public TimeSpan registryTimeout
        {
            get
            {
                // The default "00:02:00" is two minutes.
                return (TimeSpan)base["registryTimeout"];
            }
        }

        /// <summary>
        /// Gets the install software timeout.
        /// </summary>
        /// <value>The install software timeout.</value>
        [ConfigurationProperty("installSoftwareTimeout", IsRequired = false, DefaultValue = "02:00:00")]
        public TimeSpan InstallSoftwareTimeout
        {
            get
            {
                // The default "02:00:00" is two hours.
                return (TimeSpan)base["installSoftwareTimeout"];
            }
        }
    }
}

/*
 * Defines the Xen agent configuration section, with required credentials and a read-only flag plus
 * an optional shutdown timeout that is kept as text.
 */
using System.Configuration;

namespace WellaNor.Vrm.Configuration
{
    public class XenSection : ConfigurationSection
    {
        [ConfigurationProperty("username", IsRequired = true)]
        public string Username
        {
            get { return (string) this["username"]; }
        }

        [ConfigurationProperty("password", IsRequired = true)]
        public string Password
        {
            get { return (string) this["password"]; }
        }

        [ConfigurationProperty("read-only", IsRequired = true)]
        public bool ReadOnly
        {
            get { return (bool) this["read-only"]; }
        }

        /// <summary>
        /// Defaults to five minutes in hours:minutes:seconds form. It is returned as a string, so
        /// callers parse it themselves.
        /// </summary>
        [ConfigurationProperty("shutdownTimeout", IsRequired = false, DefaultValue = "00:05:00")]
        public string ShutdownTimeout
        {
            get { return this["shutdownTimeout"].ToString(); }
        }
    }
}

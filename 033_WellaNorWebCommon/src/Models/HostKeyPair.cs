/*
 * Pairs a key pair with a host and exposes pass-through properties over both for flat binding.
 * Each getter returns null when the object it reads from is missing, and each setter does nothing
 * in that case.
 */
using WellaNor.AmazonWSModel;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Models
{
    public class HostKeyPair
    {
        public KeyPair KeyPair { get; set; }
        public Host Host { get; set; }
        public string Name { get { return this.KeyPair == null ? null : this.KeyPair.Name; } set { if (this.KeyPair != null) this.KeyPair.Name = value; } }
        public string HostName { get { return this.Host == null ? null : this.Host.HostName; } }
        public string ManagementEndpointName { get { return this.Host == null || this.Host.ManagementEndpoint == null? null : this.Host.ManagementEndpoint.ManagementEndpointName; } }
        /// <summary>
        /// The getter passes the stored key through Unscramble whenever a key pair is present,
        /// while a null or empty value is stored as-is without going through
        /// ScramblerHelpersClient.
        /// </summary>
        public string SecretKey { get { return this.KeyPair == null ? null : ScramblerHelpersClient.Unscramble(this.KeyPair.SecretKey); } set { if (this.KeyPair != null) this.KeyPair.SecretKey = string.IsNullOrEmpty(value) ? value : ScramblerHelpersClient.Unscramble(value); } }
    }
}

/*
 * Holds the component registry's install values: the local server IP, SSO tenant, and certificate
 * thumbprint and subject, on top of the shared server settings.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using ComponentHelper;

    public class ComponentRegistryInstallSettings : InstallBasicServerSettings
    {
        public string RaldaVikServerLocalIp { get; set; }

        public string SSOTenant { get; set; }

        public string CertificateThumbprint { get; set; }

        public string CertificateSubject { get; set; }

        public ComponentRegistryInstallSettings()
        {
        }
    }
}

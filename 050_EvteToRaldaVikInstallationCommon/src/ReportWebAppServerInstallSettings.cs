/*
 * Report web application server settings, adding nothing to the shared server settings.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    public class ReportWebAppServerInstallSettings : InstallBasicServerSettings
    {
        public ReportWebAppServerInstallSettings()
        {           
        }       
    }
}

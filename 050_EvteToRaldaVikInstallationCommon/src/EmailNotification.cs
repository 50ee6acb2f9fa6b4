/*
 * Email notification settings with defaults for an unconfigured server: empty server and sender,
 * SSL off, anonymous sign-in on and no web server.
 */
namespace EvteTo.RaldaVik.Installation.Common 
{
    public class EmailNotification : InstallBasicServerSettings
    {
        public EmailNotification()
        {
            this.Server = string.Empty;
            this.FromAddress = string.Empty;
            this.Ssl = false;
            this.Anonymous = true;
            this.Webserver = null;
        }

        public bool Ssl { get; set; }

        public bool Anonymous { get; set; }

        public string FromAddress { get; set; }

        public string Webserver { get; set; }
    }
}

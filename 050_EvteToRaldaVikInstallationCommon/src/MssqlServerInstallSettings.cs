/*
 * SQL Server settings. Both constructors default to the local server, the vCAC catalog, Windows
 * authentication and encryption, and mark the component as the database.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using ComponentHelper;

    public class MssqlServerInstallSettings : InstallBasicServerSettings
    {
        private const string DefaultDatabaseServer = "localhost";
        private const string DefaultDatabaseCatalog = "vCAC";

        public MssqlServerInstallSettings()
        {
            Server = DefaultDatabaseServer;
            Catalog = DefaultDatabaseCatalog;
            WindowsAuthentication = true;
            UseEncryption = true;

            ComponentType = ComponentTypes.Database;
        }

        public MssqlServerInstallSettings(ComponentInfo componentInfo)
            : base(componentInfo)
        {
            // These run after the base constructor, so they replace whatever it assigned to Server
            // and ComponentType.
            Server = DefaultDatabaseServer;
            Catalog = DefaultDatabaseCatalog;
            WindowsAuthentication = true;
            UseEncryption = true;
            ComponentType = ComponentTypes.Database;
        }

        public string Catalog { get; set; }

        public bool WindowsAuthentication { get; set; }

        public bool UseEncryption { get; set; }
    }
}

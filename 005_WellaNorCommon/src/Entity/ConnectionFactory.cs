/*
 * Builds SQL Server connection strings: plain ADO.NET ones, either read from a named app-config
 * entry or assembled from server, catalog and credentials, and Entity Framework ones that wrap an
 * ADO string with the resource paths of a model's embedded .csdl, .ssdl and .msl files.
 * GetModelConnection chooses between returning the ADO string unchanged and wrapping it, based on
 * whether the context type's assembly embeds a .csdl resource. The five-argument overload passes
 * 200 as the timeout to the six-argument one.
 */
namespace WellaNor.Common.Entity
{
    using System;
    using System.Configuration;
    using System.Data.Entity;
    using System.Data.SqlClient;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Globalization;

    public static class ConnectionFactory
    {
        private const string AdoConnectionStringName = "vcac-repository";
        private const string EntityFrameworkConnectionString = "metadata=res://*/{0}.csdl|res://*/{0}.ssdl|res://*/{0}.msl;provider=System.Data.SqlClient;provider connection string=\"{1}\"";
        private const int DefaultConnectionTimeout = 200;

        public static string GetModelConnection(Type contextType, string connectionString)
        {
            if (contextType == null)
            {
                throw new ArgumentNullException("contextType");
            }

            // The query is lazy, so it is re-run each time it is counted or enumerated below.
            var edmxFile = contextType.Assembly.GetManifestResourceNames()
                                      .Where(name => name.EndsWith(".csdl", StringComparison.OrdinalIgnoreCase));

            // A DbContext whose assembly embeds no .csdl model is treated as code-first and gets
            // the ADO string as-is.
            if (typeof(DbContext).IsAssignableFrom(contextType) && edmxFile.Count() == 0)
            {
                return connectionString;
            }

            // Picks the resource ending in "<type name>.csdl" and strips the extension. For
            // example, type Repo with resource "Data.Repo.csdl" gives "Data.Repo". First throws if
            // nothing matches, which includes a non-DbContext type whose assembly has no .csdl at
            // all.
            string container = edmxFile.Where(name => name.EndsWith(string.Format(CultureInfo.InvariantCulture, "{0}.csdl", contextType.Name), StringComparison.OrdinalIgnoreCase))
                                       .First()  
                                       .Replace(".csdl", string.Empty);

            return GetEntityFrameworkConnectionString(container, connectionString);
        }

        public static string GetEntityFrameworkConnectionString(string container, string adoConnectionString)
        {
            // The ADO string is inserted unchanged between the double quotes of the provider
            // connection string.
            return string.Format(CultureInfo.InvariantCulture, EntityFrameworkConnectionString, container, adoConnectionString);
        }

        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly")]
        public static string GetAdoConnectionString()
        {
            // The indexer returns null when no entry has this name, which the next check covers.
            var settings = ConfigurationManager.ConnectionStrings[AdoConnectionStringName];
            // A missing entry or a blank value throws, with the XPath of the expected config
            // attribute as the message.
            if (settings != null && !String.IsNullOrWhiteSpace(settings.ConnectionString))
            {
                return settings.ConnectionString;
            }

            // There is not a great .net type for these exceptions.
            throw new ConfigurationErrorsException(string.Format(CultureInfo.InvariantCulture, "/configuration/connectionStrings/add[@name='{0}']/@connectionString", AdoConnectionStringName));
        }

        public static string GetAdoConnectionString(string server, string catalog, bool encrypt, string userName, string password)
        {
            // (default connection timeout is 200)
           return GetAdoConnectionString(server, catalog, encrypt, userName, password, DefaultConnectionTimeout);
        }

        public static string GetAdoConnectionString(string server, string catalog, bool encrypt, string userName, string password, int connectionTimeoutInSeconds)
        {
            // Both null and empty values count as missing.
            if (String.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("server");
            }

            if (string.IsNullOrEmpty(catalog))
            {
                throw new ArgumentNullException("catalog");
            }

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = server;
            builder.InitialCatalog = catalog;
            builder.MultipleActiveResultSets = true;
            builder.Pooling = true;
            builder.MaxPoolSize = DefaultConnectionTimeout;
            builder.ConnectTimeout = connectionTimeoutInSeconds;
            // With no user name the connection uses Windows integrated security, and the password
            // is not used.
            if (string.IsNullOrEmpty(userName))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = userName;
                builder.Password = password;
            }

            if (encrypt)
            {
                builder.Encrypt = true;
                bool trustCert;
                // A missing or unparseable setting leaves the builder's default of false.
                if (bool.TryParse(ConfigurationManager.AppSettings["TrustServerCertificate"], out trustCert))
                {
                    // Default for TrustServerCertificate is false. If we're using encryption, and we don't explicitly 
                    // set TrustServerCertificate to true, we have to rely on a CA-signed certificate. In most cases,
                    // this will be a self-signed certificate so we provide the override here.
                    builder.TrustServerCertificate = trustCert;
                }
            }

            return builder.ToString();
        }
    }
}

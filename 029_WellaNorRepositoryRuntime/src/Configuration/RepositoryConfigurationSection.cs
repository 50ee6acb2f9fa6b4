/*
 * Reads a "repository" section from the application configuration and turns its server, database
 * and optional credentials into connection strings. It builds strings for three Entity Framework
 * models, a plain ADO.NET connection and an authorization store. Each parameterless getter first
 * calls GetRepositoryConfigurationSection, which rejects a missing section or an empty server or
 * database. It then hands the values to the overload that takes explicit parameters. The Entity
 * Framework overloads all route through GetAdoConnectionString, which picks integrated security or
 * user and password by whether a user name is present, and then wrap its result in a metadata
 * string.
 */
using System;
using System.Globalization;
using System.Configuration;
using WellaNor.Repository;

namespace WellaNor.Repository.Runtime.Configuration
{
    /// <summary>
    /// Each property reads the indexer by its attribute name, so the string in this[...] must match
    /// the attribute's name. Callers test optional values with string.IsNullOrEmpty, so an absent
    /// or empty attribute counts as unset.
    /// </summary>
    public class RepositoryConfigurationSection : ConfigurationSection
    {
        private const string EntityFrameworkConnectionString = @"metadata=res://*/{0}.csdl|res://*/{0}.ssdl|res://*/{0}.msl;provider=System.Data.SqlClient;provider connection string=""{1}""";
        /// <summary>
        /// Arguments are {0} server, {1} catalog, {2} user and {3} password, the same order every
        /// builder passes them in.
        /// </summary>
        private const string AdoConnectionStringUserName = @"Data Source={0};Initial Catalog={1};User ID={2};Password={3};MultipleActiveResultSets=True";
        private const string AdoConnectionStringIntegrated = @"Data Source={0};Initial Catalog={1};Integrated Security=True;MultipleActiveResultSets=True";
        /// <summary>
        /// Doubled braces format to a literal {SQL Server}. The catalog {1} goes in the path
        /// segment after the server, while {2} and {3} carry the user and password.
        /// </summary>
        private const string AzManConnectionStringUserPassword = @"mssql://Driver={{SQL Server}};server={0};UID={2};PWD={3};/{1}/Repository";
        private const string AzManStringConnectionIntegrated = @"mssql://Driver={{SQL Server}};server={0};/{1}/Repository";

        [ConfigurationProperty("server", IsRequired = true)]
        public string Server
        {
            get { return (string)this["server"]; }
        }

        [ConfigurationProperty("database", IsRequired = true)]
        public string Database
        {
            get { return (string)this["database"]; }
        }

        [ConfigurationProperty("user", IsRequired = false)]
        public string UserName
        {
            get { return (string)this["user"];}
        }

        [ConfigurationProperty("password", IsRequired = false)]
        public string Password
        {
            get { return (string)this["password"]; }
        }

        [ConfigurationProperty("store", IsRequired = false)]
        public string Store
        {
            get { return (string)this["store"]; }
        }

        [ConfigurationProperty("sqlCommandTimeout", IsRequired = false)]
        public string SqlCommandTimeout
        {
            get { return (string)this["sqlCommandTimeout"]; }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static RepositoryConfigurationSection GetRepositoryConfigurationSection()
        {
            // The as cast makes a section of another type count the same as a missing one: both
            // reach the null check and throw.
            RepositoryConfigurationSection rcs = ConfigurationManager.GetSection("repository") as RepositoryConfigurationSection;

            if (rcs == null)
            {
                throw new ConfigurationErrorsException(string.Format(CultureInfo.InvariantCulture, RuntimeStrings.ConfigurationSectionNotFound, typeof(RepositoryConfigurationSection).AssemblyQualifiedName));
            }
            // Only server and database are checked here; user, password, store and timeout may be
            // empty.
            if (string.IsNullOrEmpty(rcs.Server))
            {
                throw new ConfigurationErrorsException(RuntimeStrings.ConfigurationSectionMissingServer);
            }
            if (string.IsNullOrEmpty(rcs.Database))
            {
                throw new ConfigurationErrorsException(RuntimeStrings.ConfigurationSectionMissingDatabase);
            }
            return rcs;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static int GetRepositorySqlCommandTimeout()
        {
            RepositoryConfigurationSection rcs = GetRepositoryConfigurationSection();
            if (string.IsNullOrEmpty(rcs.SqlCommandTimeout)) return -1; // this is default https://docs.microsoft.com/en-us/dotnet/api/system.data.sqlclient.sqlcommand.commandtimeout?view=netframework-4.8
            // Any non-empty value must parse as an invariant-culture integer: text such as "30s"
            // makes Convert.ToInt32 throw FormatException, and a value beyond Int32 range throws
            // OverflowException.
            return Convert.ToInt32(rcs.SqlCommandTimeout, CultureInfo.InvariantCulture);
        }

        public static string GetRepositoryConnectionString()
        {
            RepositoryConfigurationSection rcs = GetRepositoryConfigurationSection();
            return GetRepositoryConnectionString(rcs.Server, rcs.Database, rcs.UserName, rcs.Password);
        }

        /// <summary>
        /// The ADO.NET string is built first because the Entity Framework template embeds it as the
        /// provider connection string.
        /// </summary>
        public static string GetRepositoryConnectionString(string server, string catalog, string userName, string password)
        {
            string adoConnectionString = GetAdoConnectionString(server, catalog, userName, password);
            return string.Format(CultureInfo.InvariantCulture, EntityFrameworkConnectionString, "RepositoryModel.RepositoryModelEntities", adoConnectionString);
        }

        public static string GetTrackingConnectionString()
        {
            RepositoryConfigurationSection rcs = GetRepositoryConfigurationSection();
            return GetTrackingConnectionString(rcs.Server, rcs.Database, rcs.UserName, rcs.Password);
        }

        /// <summary>
        /// Same construction as the repository overload, differing only in the model name put into
        /// the resource paths.
        /// </summary>
        public static string GetTrackingConnectionString(string server, string catalog, string userName, string password)
        {
            string adoConnectionString = GetAdoConnectionString(server, catalog, userName, password);
            return string.Format(CultureInfo.InvariantCulture, EntityFrameworkConnectionString, "TrackingModel.TrackingModelEntities", adoConnectionString);
        }

        public static string GetCoreConnectionString()
        {
            RepositoryConfigurationSection rcs = GetRepositoryConfigurationSection();
            return GetCoreConnectionString(rcs.Server, rcs.Database, rcs.UserName, rcs.Password);
        }

        /// <summary>
        /// Same construction again, using the CoreModel container name.
        /// </summary>
        public static string GetCoreConnectionString(string server, string catalog, string userName, string password)
        {
            string adoConnectionString = GetAdoConnectionString(server, catalog, userName, password);
            return string.Format(CultureInfo.InvariantCulture, EntityFrameworkConnectionString, "CoreModel.CoreModelEntities", adoConnectionString);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Az")]
        public static string GetAzManConnectionString()
        {
            RepositoryConfigurationSection rcs = GetRepositoryConfigurationSection();
            // Precedence: a non-empty store attribute wins outright, then a non-empty connection
            // string from the cached SecurityModel, and only then a SQL string built from the
            // section's server, database and credentials.
            if (!string.IsNullOrEmpty(rcs.Store))
            {
                return rcs.Store;
            }
            else
            {
                RepositoryModel.Model storeModel = Common.RepositoryRuntime.GetCachedModel("SecurityModel");
                if (storeModel != null && !string.IsNullOrEmpty(storeModel.ConnectionString))
                {
                    return storeModel.ConnectionString;
                }
                else
                {
                    return GetAzManSqlConnectionString(rcs.Server, rcs.Database, rcs.UserName, rcs.Password);
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Az")]
        public static string GetAzManSqlConnectionString(string server, string catalog, string userName, string password)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return string.Format(CultureInfo.InvariantCulture, AzManStringConnectionIntegrated, server, catalog);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, AzManConnectionStringUserPassword, server, catalog, userName, password);
            }
        }

        public static string GetAdoConnectionString(string server, string catalog, string userName, string password)
        {
            // An empty user name selects integrated security and ignores any password. Example: S,
            // D, user u and password p give Data Source=S;Initial Catalog=D;User
            // ID=u;Password=p;MultipleActiveResultSets=True.
            if (string.IsNullOrEmpty(userName))
            {
                return string.Format(CultureInfo.InvariantCulture, AdoConnectionStringIntegrated, server, catalog);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, AdoConnectionStringUserName, server, catalog, userName, password);
            }
        }

        /// <summary>
        /// Reads and validates the section, then returns the bare ADO.NET string without any Entity
        /// Framework metadata.
        /// </summary>
        internal static string GetAdoConnectionString()
        {
            RepositoryConfigurationSection rcs = GetRepositoryConfigurationSection();
            return GetAdoConnectionString(rcs.Server, rcs.Database, rcs.UserName, rcs.Password);
        }
    }
}

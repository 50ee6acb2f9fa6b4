/*
 * Extends the general install parameters with the source and target details that a migration
 * needs. Each property tagged with MigrationUserData is copied by reflection into a PowerShell
 * session variable named by the attribute key. Changing a key therefore renames the variable the
 * migration script sees. PackageFile carries no tag and is passed to the download step instead.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System.Diagnostics.CodeAnalysis;

    public sealed class MigrationParameters : InstallParameters
    {
        public string PackageFile { get; set; }

        [MigrationUserData("sourceSqlServer")]
        public string SourceSqlServer { get; set; }

        [MigrationUserData("sourceSqlDatabase")]
        public string SourceSqlDatabase { get; set; }

        [MigrationUserData("sourceSqlUsername")]
        public string SourceSqlUserName { get; set; }

        /// <summary>
        /// Secrets such as this one are set in the session as plain string values, alongside the
        /// other properties.
        /// </summary>
        [MigrationUserData("sourceSqlPassword")]
        public string SourceSqlPassword { get; set; }

        /// <summary>
        /// Boolean properties are always copied, so false reaches the script as an explicit boolean
        /// variable rather than being left out.
        /// </summary>
        [MigrationUserData("sourceSqlIntegratedSecurity")]
        public bool SourceSqlIntegratedSecurity { get; set; }

        [MigrationUserData("sourceEncryptionKey")]
        public string SourceEncryptionKey { get; set; }

        [MigrationUserData("sourceVersion")]
        public string SourceVersion { get; set; }

        [MigrationUserData("targetSqlServer")]
        public string TargetSqlServer { get; set; }

        [MigrationUserData("targetSqlDatabase")]
        public string TargetSqlDatabase { get; set; }

        [MigrationUserData("targetSqlUsername")]
        public string TargetSqlUserName { get; set; }

        [MigrationUserData("targetSqlPassword")]
        public string TargetSqlPassword { get; set; }

        [MigrationUserData("targetSqlIntegratedSecurity")]
        public bool TargetSqlIntegratedSecurity { get; set; }

        [MigrationUserData("targetSqlEncryptConnection")]
        public bool TargetSqlEncryptConnection { get; set; }

        [MigrationUserData("targetEncryptionPassphrase")]
        public string TargetEncryptionPassphrase { get; set; }

        [MigrationUserData("targetEncryptionSalt")]
        public string TargetEncryptionSalt { get; set; }

        [MigrationUserData("targetVrvaRootUsername")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vrva")]
        public string TargetVrvaRootUserName { get; set; }

        [MigrationUserData("targetVrvaRootPassword")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vrva")]
        public string TargetVrvaRootPassword { get; set; }

        [MigrationUserData("targetTenant")]
        public string TargetTenant { get; set; }

        [MigrationUserData("targetAdministratorUsername")]
        public string TargetAdministratorUserName { get; set; }

        [MigrationUserData("targetAdministratorPassword")]
        public string TargetAdministratorPassword { get; set; }

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vrva")]
        [MigrationUserData("targetVrvaHostname")]
        public string TargetVrvaHostName { get; set; }

        /// <summary>
        /// The key spells RaldaVik with a capital V while the property name does not; only the key
        /// matters to the script.
        /// </summary>
        [MigrationUserData("targetRaldaVikWebHostname")]
        public string TargetRaldavikWebHostName { get; set; }
    }
}

/*
 * Holds string constants for the migration variable names. Apart from LogFile, each value matches
 * a MigrationUserData key on a MigrationParameters property. The attributes repeat these as
 * literals instead of referencing them, so editing one side does not change the other.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    internal static class MigrationUserDataKey
    {
        /// <summary>
        /// No MigrationParameters property carries this key; the log path reaches the script as the
        /// -Log argument of the sequence command.
        /// </summary>
        public const string LogFile = "logFile";

        public const string SourceEncryptionKey = "sourceEncryptionKey";

        public const string SourceSqlDatabase = "sourceSqlDatabase";

        public const string SourceSqlIntegratedSecurity = "sourceSqlIntegratedSecurity";

        public const string SourceSqlPassword = "sourceSqlPassword";

        public const string SourceSqlServer = "sourceSqlServer";

        /// <summary>
        /// The value uses Username with a lower-case n while the constant name uses UserName; only
        /// the value has to match the attribute key.
        /// </summary>
        public const string SourceSqlUserName = "sourceSqlUsername";

        public const string SourceVersion = "sourceVersion";

        public const string TargetAdministratorUserName = "targetAdministratorUsername";

        public const string TargetAdministratorPassword = "targetAdministratorPassword";

        public const string TargetEncryptionPassphrase = "targetEncryptionPassphrase";

        public const string TargetEncryptionSalt = "targetEncryptionSalt";

        public const string TargetSqlDatabase = "targetSqlDatabase";

        public const string TargetSqlEncryptConnection = "targetSqlEncryptConnection";

        public const string TargetSqlIntegratedSecurity = "targetSqlIntegratedSecurity";

        public const string TargetSqlPassword = "targetSqlPassword";

        public const string TargetSqlServer = "targetSqlServer";

        public const string TargetSqlUserName = "targetSqlUsername";

        public const string TargetTenant = "targetTenant";

        public const string TargetVrvaRootUserName = "targetVrvaRootUsername";

        public const string TargetVrvaRootPassword = "targetVrvaRootPassword";

        public const string TargetVrvaHostName = "targetVrvaHostname";

        public const string TargetRaldavikWebHostName = "targetRaldaVikWebHostname";
    }
}

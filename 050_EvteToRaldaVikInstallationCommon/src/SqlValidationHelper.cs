/*
 * Builds SQL Server connection strings and runs a set of separate installation checks against a
 * server, each returning a ValidationResult that is Success when the check passes or carries a
 * status code and message when it fails. Most checks open their own SqlConnection from the
 * caller's connection string and dispose it before returning, so they share no state and can run
 * in any order. Only SqlException, plus the transaction exceptions inside the coordinator check,
 * become failure results; other exceptions reach the caller. The TCP check rewrites the connection
 * string through the regex-based protocol detection before it connects.
 */
using EvteTo.RaldaVik.Utilities;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using WellaNor.Common.Entity;
using System.Transactions;

namespace EvteTo.RaldaVik.Installation.Common
{
    public static class SqlValidationHelper
    {   
        // The query to check DB system admin role
        private const string DbSysAdminRoleQuery = @"SELECT IS_SRVROLEMEMBER('sysadmin')";

        // The query to check DB snapshot isolation state
        private const string DbSnapshotIsolationQuery = @"SELECT snapshot_isolation_state_desc FROM sys.databases WHERE name = @databaseName";

        // The query to check DB name validity
        private const string DbNameQuery = @"SELECT count(*) FROM sys.databases WHERE name=@databaseName";

        // The query to check DB owner
        private const string DbOwnerRoleQuery = @"SELECT IS_MEMBER('db_owner')";
        
        // The query to check DTC
        private const string DistributedTransactionQuery = @"BEGIN DISTRIBUTED TRANSACTION Select 1 COMMIT TRANSACTION";

        public static string GetSqlConnectionString(
            bool useWindowsAuthentication,
            string databaseInstance,
            string databaseName,
            string userName,
            string password,
            bool encrypt)
        {
            if (useWindowsAuthentication)
            {
                // With integrated authentication the user name and password are replaced by null,
                // so any credentials passed in are ignored; both branches pass the same final
                // argument of 30.
                return ConnectionFactory.GetAdoConnectionString(databaseInstance, databaseName,
                                                                    encrypt ,null, null, 30);
            }
            return ConnectionFactory.GetAdoConnectionString(databaseInstance, databaseName,
                                                            encrypt,
                                                            userName, password, 30);
        }

        /// <summary>
        /// Returns true when the data source names the tcp: prefix or gives a port after a comma,
        /// and reports the matched prefix through protocol, which is empty when none is given.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        public static bool ConnectionStringRequiresTcp(string connectionString, out string protocol)
        {
            protocol = string.Empty;
            // Example: "Data Source=tcp:srv,1433;" gives protocol "tcp:" and a port, so the result
            // is true; "Data Source=np:srv;" gives "np:" with no port, so false; "Data
            // Source=srv\inst;" gives an empty protocol, so false. If the text has no "Data
            // Source=" key ending in a semicolon, the match fails, both groups are empty and the
            // result is false.
            Regex pattern = new Regex(@"Data Source=(?<protocol>\w+:)?[^,:;]+(?<port>,\d+)?[^;]*;");
            Match match = pattern.Match(connectionString);
            Group protocolGroup = match.Groups["protocol"];
            protocol = protocolGroup.Value;
            // The comparison is ordinal and case-sensitive, so only the lowercase "tcp:" counts as
            // TCP here.
            bool usesTcpProtocol = protocol.Equals("tcp:");
            Group portGroup = match.Groups["port"];
            bool usesPortNotation = portGroup.Success;
            return usesTcpProtocol || usesPortNotation;
        }

        /// <summary>
        /// Same test for callers that do not need the protocol prefix, which is discarded.
        /// </summary>
        public static bool ConnectionStringRequiresTcp(string connectionString)
        {
            string protocol;
            return ConnectionStringRequiresTcp(connectionString, out protocol);
        }

        /// <summary>
        /// The test passes only if Open completes; a SqlException becomes a failure whose message
        /// includes the server's text and whose detail holds the full exception.
        /// </summary>
        public static ValidationResult TestSqlConnection(string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    // If none of the above function throw an exception the test is successfull
                    return ValidationResult.Success;
                }
            }
            catch (SqlException ex)
            {
                return new ValidationResult(ValidationStatusCode.FailedToTestDatabaseConnection,
                    CommonStrings.DatabaseConnectionFailedMessage.FormatString(ex.Message), ex.ToString());
            }
        }

        public static ValidationResult VerifyTcpConnectivityToDatabase(string connectionString)
        {
            // The string is forced onto TCP first, so a server reachable only through shared
            // memory or named pipes fails here even if TestSqlConnection passes.
            string tcpCapableConnectionString = GetTcpConnectionString(connectionString);

            try
            {
                using (var connection = new SqlConnection(tcpCapableConnectionString))
                {
                    connection.Open();
                    return ValidationResult.Success;
                }
            }
            catch (SqlException ex)
            {
                return new ValidationResult(ValidationStatusCode.FailedToTestTcpDatabaseConnection,
                    CommonStrings.DatabaseTcpConnectionFailedMessage.FormatString(ex.Message), ex.ToString());
            }
        }

        /// <summary>
        /// Counts the rows in sys.databases with the given name; a count of exactly 1 passes and
        /// any other count reports the database as missing.
        /// </summary>
        public static ValidationResult IsDatabasePresent(string connectionString, string databaseName)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    object response;

                    using (var command = new SqlCommand(DbNameQuery, connection))
                    {
                        // The name is sent as a parameter rather than spliced into the query text.
                        var sqlParm = command.Parameters.Add("@databaseName", System.Data.SqlDbType.NChar);
                        sqlParm.Value = databaseName;
                        response = command.ExecuteScalar();
                        int nDatabaseName = response.ConvertFromDBValue<int>();
                        if (nDatabaseName == 1)
                        {
                            return ValidationResult.Success;
                        }

                        return new ValidationResult(ValidationStatusCode.DatabaseDoesNotExist,
                                                                                CommonStrings.SelectedDatabaseDoesNotExistMessage.FormatString(databaseName));
                    }
                }
            }
            catch (SqlException ex)
            {
                return new ValidationResult(ValidationStatusCode.SqlServerError, ex.Message, ex.ToString());
            }
        }

        /// <summary>
        /// Only a converted value of 0 fails; any other value, including 1, passes as sysadmin
        /// membership.
        /// </summary>
        public static ValidationResult IsMemberOfSysAdminRole(string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    object response;
                    using (SqlCommand sysAdminRoleCommand = new SqlCommand(DbSysAdminRoleQuery, connection))
                    {
                        response = sysAdminRoleCommand.ExecuteScalar();
                        int isSysAdminRole = response.ConvertFromDBValue<int>();
                        if (isSysAdminRole == 0)
                        {
                            return new ValidationResult(ValidationStatusCode.DatabaseUserNotSystemAdministrator,
                                CommonStrings.DatabaseUserNotSystemAdministratorMemberMessage);
                        }

                        return ValidationResult.Success;
                    }

                }
            }
            catch (SqlException ex)
            {
                return new ValidationResult(ValidationStatusCode.SqlServerError, ex.Message, ex.ToString());
            }
        }

        /// <summary>
        /// Reads the snapshot isolation state of the named database and passes only when it equals
        /// "ON" regardless of case; other states such as "OFF" or "IN_TRANSITION_TO_ON" fail.
        /// </summary>
        public static ValidationResult IsSnapshotIsolationOn(string connectionString, string databaseName)
        {
            const string ON = "ON";
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    object response;
                    using (SqlCommand siCommand = new SqlCommand(DbSnapshotIsolationQuery, connection))
                    {
                        var sqlParm = siCommand.Parameters.Add("@databaseName", System.Data.SqlDbType.NChar);
                        sqlParm.Value = databaseName;

                        response = siCommand.ExecuteScalar();
                        string status = response.ConvertFromDBValue<string>();
                        if (string.Compare(status, ON, System.StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return ValidationResult.Success;
                        }

                        return new ValidationResult(ValidationStatusCode.DatabaseSnapshotIsolationOff,
                                                                               CommonStrings.DatabaseSnapshotIsolationOffMessage);
                    }
                }
            }
            catch (SqlException ex)
            {
                return new ValidationResult(ValidationStatusCode.SqlServerError, ex.Message, ex.ToString());
            }
        }

        /// <summary>
        /// Checks whether the connecting login is db_owner of the given database; userName is used
        /// only in the failure message, not in the query.
        /// </summary>
        public static ValidationResult IsDatabaseOwner(string connectionString, string databaseName, string userName)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    // IS_MEMBER is evaluated in the current database, so without this switch the
                    // check would test the login's default database instead of databaseName.
                    connection.ChangeDatabase(databaseName);
                    object response;
                    using (SqlCommand sysAdminRoleCommand = new SqlCommand(DbOwnerRoleQuery, connection))
                    {
                        response = sysAdminRoleCommand.ExecuteScalar();
                        int isDbOwner = response.ConvertFromDBValue<int>();
                        if (isDbOwner == 0)
                        {
                            return new ValidationResult(ValidationStatusCode.SqlUserNotDbOwner,
                                CommonStrings.ServiceUserIsNotDatabaseOwner.FormatString(userName, databaseName));
                        }

                        return ValidationResult.Success;
                    }

                }
            }
            catch (SqlException ex)
            {
                return new ValidationResult(ValidationStatusCode.SqlServerError, ex.Message, ex.ToString());
            }
        }

        /// <summary>
        /// Runs two checks inside one ambient transaction: first that the server accepts a
        /// distributed transaction, then, unless skipped through the registry, that a second
        /// connection can join the same transaction.
        /// </summary>
        public static ValidationResult IsDistributedTransactionCoordinatorRunning(string connectionString)
        {
            try
            {
                // Connections opened inside this scope enlist in its ambient transaction, which
                // the second check depends on.
                using (var scope = new TransactionScope())
                {
                    using (var connection = new SqlConnection(connectionString))
                    {
                        connection.Open();

                        {
                            using (SqlCommand dtcCommand = new SqlCommand(DistributedTransactionQuery, connection))
                            {
                                try
                                {
                                    // A SqlException from BEGIN DISTRIBUTED TRANSACTION is
                                    // reported as the coordinator not running, not as a general
                                    // server error.
                                    dtcCommand.ExecuteScalar();
                                }
                                catch (SqlException exception)
                                {
                                    return new ValidationResult(ValidationStatusCode.DistributedTransactionCoordinatorNotRunning,
                                        CommonStrings.MSDTCNotRunningMessage.FormatString(exception.Message));
                                }
                            }
                        }

                        {
                            int value = 0;
                            // The second check runs when the registry value cannot be read or
                            // reads as 0; only a read that succeeds with a nonzero value skips it.
                            if (CommonUtilityHelper.GetRegistryValue<int>(Microsoft.Win32.RegistryHive.LocalMachine, string.Empty,
                                                                          "SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Management Agent",
                                                                          "SkipMsdtcSettingsValidation",
                                                                          Microsoft.Win32.RegistryValueKind.String, out value) == false ||
                                value == 0)
                            {
                                // Opening a second connection while the first is still open in the
                                // same scope promotes the transaction to a distributed one, which
                                // fails when the coordinator settings do not allow it.
                                using (var txesConn = new SqlConnection(connectionString))
                                {
                                    try
                                    {
                                        txesConn.Open();
                                    }
                                    catch (TransactionManagerCommunicationException e)
                                    {
                                        // Inner exception messages are joined with " Details: "
                                        // between them to build the text shown to the user.
                                        var innerMessages = string.Join(" Details: ", e.ListInnerMessages());
                                        return new ValidationResult(ValidationStatusCode.DistributedTransactionCoordinatorIncorrectSettings,
                                                                    CommonStrings.LocalOrRemoteMSDTCIncorrectSettings.FormatString(
                                                                        CommonStrings.MSDTCClonedMessage, innerMessages));
                                    }
                                    catch (TransactionException e)
                                    {
                                        var innerMessages = string.Join(" Details: ", e.ListInnerMessages());
                                        return new ValidationResult(ValidationStatusCode.RemoteDistributedTransactionCoordinatorIncorrectSettings,
                                                                    CommonStrings.RemoteMSDTCIncorrectSettings.FormatString(
                                                                        CommonStrings.MSDTCClonedMessage, innerMessages));
                                    }
                                }
                            }
                        }

                    }

                    // Reached only when every check passed; the earlier returns dispose the scope
                    // without Complete, so the transaction rolls back.
                    scope.Complete();
                    return ValidationResult.Success;
                }
                
            }
            catch (SqlException ex)
            {
                return new ValidationResult(ValidationStatusCode.SqlServerError, ex.Message, ex.ToString());
            }
        }

        public static ValidationResult VerifyModelManagerDataIsNotDeployed(string connectionString, string databaseName)
        {
            // The deployment test is delegated with only the connection string; databaseName is
            // used only to build the failure message.
            if (InstallationHelper.IsModelManagerDataDeployed(connectionString))
            {
                return new ValidationResult(ValidationStatusCode.ModelManagerDataDeployedInDatabase,
                                                            CommonStrings.DatabaseContainsModelManagerData.FormatString(databaseName));
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Returns the string unchanged when it already requires TCP; otherwise it inserts or
        /// substitutes the "tcp:" prefix.
        /// </summary>
        private static string GetTcpConnectionString(string connectionString)
        {
            string protocolName;
            if (ConnectionStringRequiresTcp(connectionString, out protocolName) == true)
            {
                return connectionString;
            }

            string updatedConnectionString;
            if (string.IsNullOrEmpty(protocolName))
            {
                // Example: "Data Source=srv;" becomes "Data Source=tcp:srv;". A string without the
                // "Data Source=" key also lands here and is returned unchanged, because Replace
                // finds nothing.
                updatedConnectionString = connectionString.Replace("Data Source=", "Data Source=tcp:");
            }
            else
            {
                // Example: "Data Source=np:srv;" becomes "Data Source=tcp:srv;"; string.Replace
                // rewrites every occurrence of the prefix text anywhere in the string.
                updatedConnectionString = connectionString.Replace(protocolName, "tcp:");
            }

            return updatedConnectionString;
        }
    }
}

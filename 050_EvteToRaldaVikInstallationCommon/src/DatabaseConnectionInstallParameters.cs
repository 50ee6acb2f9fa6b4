/*
 * Checks the SQL Server settings an installer collects and adds each result to ValidationOutput,
 * carrying on past failures instead of stopping at the first one. ExecuteValidation first checks
 * that the required values are present. It then runs a chain of live checks: host name resolution,
 * a test connection, the TCP and transaction coordinator checks, and finally whether the named
 * database exists, judged against UseExistingDatabase. A connection string is built only once the
 * server, the database name and any SQL credentials pass. It is kept in ConnectionString so
 * derived classes can reuse it after validation has run.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using EvteTo.RaldaVik.Utilities;

    public class DatabaseConnectionInstallParameters : InstallParameters
    {       
        /// <summary>
        /// Defaults favour Windows authentication against an existing database. SqlUser and
        /// SqlUserPassword start as empty strings rather than null, so their required-value checks
        /// fail until they are set, but those failures are reported only when
        /// UseWindowsAuthentication is turned off.
        /// </summary>
        public DatabaseConnectionInstallParameters()
        {
            this.UseEncryption = false;
            this.SqlUser = string.Empty;
            this.SqlUserPassword = string.Empty;
            this.UseWindowsAuthentication = true;
            this.UseExistingDatabase = true;
        }

        public string SqlServer { get; set; }

        public string DatabaseName { get; set; }

        public string SqlUser { get; set; }

        public string SqlUserPassword { get; set; }

        public bool UseWindowsAuthentication { get; set; }

        public bool UseEncryption { get; set; }

        public bool UseExistingDatabase { get; set; }

        /// <summary>
        /// Stays null until ExecuteValidation gets as far as building it; derived classes test it
        /// for empty before running database checks of their own.
        /// </summary>
        protected string ConnectionString { get; private set; }

#pragma warning disable 618

        protected override void ExecuteValidation()
        {
            base.ExecuteValidation();

            ValidationResult VerifySqlServer = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.SqlServer), this.SqlServer);
            this.ValidationOutput.Add(VerifySqlServer);

            ValidationResult VerifyDatabaseName = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.DatabaseName), this.DatabaseName);
            this.ValidationOutput.Add(VerifyDatabaseName);
            if (VerifyDatabaseName.IsSuccessful)
            {
                // The name's format is checked only when a value was given, so an empty name
                // yields one failure, not two.
                this.ValidationOutput.Add(CommonParameterValidations.VerifyDatabaseName(this.DatabaseName));
            }

            // SqlUser and SqlUserPassword are required only when Windows authentication is off;
            // in that case any connection test below runs only if both pass.
            ValidationResult VerifySqlUser = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.SqlUser), this.SqlUser);
            ValidationResult VerifySqlUserPassword = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.SqlUserPassword), this.SqlUserPassword);
            if (!this.UseWindowsAuthentication)
            {
                this.ValidationOutput.Add(VerifySqlUser);
                this.ValidationOutput.Add(VerifySqlUserPassword);
            }

            // Do database steps if all required parameters verified correctly.
            if (VerifySqlServer.IsSuccessful)
            {
                // Only the host part is resolved, because the port and instance name are stripped
                // off first.
                string sqlServerHostName = GetHostFromSQLServerInstance(this.SqlServer);

                ValidationResult verifyHostCanBeResolved = ConnectivityValidationHelper.VerifyHostNameCanBeResolved(sqlServerHostName, CommonStrings.SqlServerHostDetailsMessage);
                this.ValidationOutput.Add(verifyHostCanBeResolved);
                if (verifyHostCanBeResolved.IsSuccessful)
                {
                    // Every later check needs a connection string, which is built here only when
                    // the database name passed and, with SQL authentication, both credentials
                    // passed as well.
                    if (VerifyDatabaseName.IsSuccessful && (this.UseWindowsAuthentication || (VerifySqlUser.IsSuccessful && VerifySqlUserPassword.IsSuccessful)))
                    {
                        this.ConnectionString = this.GetConnectionString();

                        ValidationResult verifySqlConnection = SqlValidationHelper.TestSqlConnection(this.ConnectionString);
                        this.ValidationOutput.Add(verifySqlConnection);
                        if (verifySqlConnection.IsSuccessful)
                        {
                            if (!SqlValidationHelper.ConnectionStringRequiresTcp(this.ConnectionString))
                            {
                                this.ValidationOutput.Add(SqlValidationHelper.VerifyTcpConnectivityToDatabase(this.ConnectionString));
                            }

                            this.ValidationOutput.Add(SqlValidationHelper.IsDistributedTransactionCoordinatorRunning(this.ConnectionString));

                            // The presence result is not added directly; it is read against
                            // UseExistingDatabase to pick one of four outcomes. Present and wanted
                            // checks snapshot isolation. Present but meant to be created reports
                            // DatabaseAlreadyExists. Missing but wanted adds the failed presence
                            // result. Missing and meant to be created checks that the login is in
                            // the sysadmin role.
                            ValidationResult verifyDatabaseIsPresent = SqlValidationHelper.IsDatabasePresent(this.ConnectionString, this.DatabaseName);
                            if (verifyDatabaseIsPresent.IsSuccessful)
                            {
                                if (this.UseExistingDatabase)
                                {
                                    this.ValidationOutput.Add(SqlValidationHelper.IsSnapshotIsolationOn(this.ConnectionString, this.DatabaseName));
                                }
                                else
                                {
                                    ValidationResult DatabaseExistsWhenTryingInstallation = new ValidationResult(Utilities.ValidationStatusCode.DatabaseAlreadyExists, CommonStrings.DatabaseAlreadyExistsMessage.FormatString(this.DatabaseName));
                                    this.ValidationOutput.Add(DatabaseExistsWhenTryingInstallation);
                                }
                            }
                            else
                            {
                                if (this.UseExistingDatabase)
                                {
                                    // This means that an existing database has been specified but there is no database present.
                                    this.ValidationOutput.Add(verifyDatabaseIsPresent);
                                }
                                else
                                {
                                    this.ValidationOutput.Add(SqlValidationHelper.IsMemberOfSysAdminRole(this.ConnectionString));
                                }                                
                            }
                        }
                    }
                }
            }
        }

#pragma warning restore 618

        /// <summary>
        /// Reduces a server value to its host name. Example: "dbhost\INST,1433" is cut at the comma
        /// to "dbhost\INST", then split on the backslash, giving "dbhost". A plain "dbhost" comes
        /// back unchanged. It is called only after SqlServer passed its required check.
        /// </summary>
        private static string GetHostFromSQLServerInstance(string databaseInstance)
        {
            int commaIndex = databaseInstance.IndexOf(',');
            if (commaIndex > 0)
            {
                databaseInstance = databaseInstance.Substring(0, commaIndex);
            }

            // remove the instance path if there is one specified in the SQL server 
            return databaseInstance.Split('\\')[0];
        }

        private string GetConnectionString()
        {
            string initialCatalog;
            try
            {
                // A database that is still to be created can't be the initial catalog, so the
                // connection opens master unless UseExistingDatabase is set.
                initialCatalog = CommandConstants.MasterDatabaseName;

                if (this.UseExistingDatabase)
                {
                    initialCatalog = this.DatabaseName;
                }

                return SqlValidationHelper.GetSqlConnectionString(this.UseWindowsAuthentication, this.SqlServer, initialCatalog, this.SqlUser, this.SqlUserPassword, this.UseEncryption);
            }
            catch (Exception ex)
            {
                // Any failure while building the string is recorded with its message and full
                // exception text. A ValidationException carrying every result so far then ends the
                // validation run instead of returning a value.
                ValidationResult connectionString = new ValidationResult(Utilities.ValidationStatusCode.FailedToGetConnectionString, ex.Message, ex.ToString());
                this.ValidationOutput.Add(connectionString);
                throw new ValidationException(this.ValidationOutput);
            }
        }
    }
}

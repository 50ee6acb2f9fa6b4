namespace EvteTo.RaldaVik.Installation.Common
{
    using System.IO;
    using Utilities;

    /// <summary>
    /// Database command parameters
    /// </summary>
    public class DatabaseInstallParameters : DatabaseConnectionInstallParameters
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public DatabaseInstallParameters()
        {
            // Empty paths by default, so with neither path set the install counts as local and
            // path validation is skipped.
            this.DataPath = string.Empty;
            this.LogPath = string.Empty;
            this.UseExistingDatabase = false;
        }

        /// <summary>
        /// Gets or sets the SQL Server database data path
        /// </summary>
        public string DataPath { get; set; }

        /// <summary>
        /// Gets or sets the SQL Server database log path
        /// </summary>
        public string LogPath { get; set; }

        /// <summary>
        /// Execute command validation
        /// </summary>
        protected override void ExecuteValidation()
        {
            base.ExecuteValidation();

            // Verify server components not already installed
            this.ValidationOutput.Add(
                CommonParameterValidations.VerifyServerComponentNotAlreadyInstalled("SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\Database"));

            // The install counts as local only when both paths are empty; if just one is given,
            // the other then fails the required check.
            bool isLocalInstallation = string.IsNullOrEmpty(this.DataPath) && string.IsNullOrEmpty(this.LogPath);

            // Validate only when database paths are provided
            if (!isLocalInstallation)
            {
                // If we ad to use an existing database, these parameters are not required
                if (!this.UseExistingDatabase)
                {
                    // Captured once, so each existence check that needs a SQL connection can be
                    // skipped when the local connection has already failed.
                    bool localConnectionFailed = this.ValidationOutput.ContainsStatusCode(ValidationStatusCode.FailedToTestDatabaseConnection);

                    ValidationResult dataPathValidation = ParameterValidationHelper.VerifyRequiredParameter(
                        this.GetMemberName(x => x.DataPath),
                        this.DataPath);
                    this.ValidationOutput.Add(dataPathValidation);

                    if (dataPathValidation.IsSuccessful)
                    {
                        // The length is checked on the database file path built from the data
                        // folder and database name, not on the folder alone.
                        ValidationResult dbDataPathTooLongValidation = CommonParameterValidations.VerifyPathLength(
                            Path.Combine(this.DataPath, this.DatabaseName),
                            CommandConstants.DatabasePathMaxLength);
                        this.ValidationOutput.Add(dbDataPathTooLongValidation);

                        if (dbDataPathTooLongValidation.IsSuccessful && !localConnectionFailed)
                        {
                            this.ValidationOutput.Add(
                                CommonParameterValidations.VerifyPathExists(
                                    this.ConnectionString,
                                    this.DataPath,
                                    this.GetMemberName(x => x.DataPath)));
                        }
                    }

                    ValidationResult logPathValidation = ParameterValidationHelper.VerifyRequiredParameter(
                        this.GetMemberName(x => x.LogPath),
                        this.LogPath);
                    this.ValidationOutput.Add(logPathValidation);

                    if (logPathValidation.IsSuccessful)
                    {
                        // The log file name is the database name plus "_log", so for a database
                        // "vra" it is "vra_log", and that combined path must fit the same limit.
                        ValidationResult dbLogPathTooLongValidation = CommonParameterValidations.VerifyPathLength(
                            Path.Combine(this.LogPath, "{0}_log".FormatString(this.DatabaseName)),
                            CommandConstants.DatabasePathMaxLength);
                        this.ValidationOutput.Add(dbLogPathTooLongValidation);

                        if (dbLogPathTooLongValidation.IsSuccessful && !localConnectionFailed)
                        {
                            this.ValidationOutput.Add(
                                CommonParameterValidations.VerifyPathExists(this.ConnectionString, this.LogPath, this.GetMemberName(x => x.LogPath)));
                        }
                    }
                }
            }

            // Validate only the case in which we have an existing database
            if (this.UseExistingDatabase)
            {
                // A connection counts as possible only when a connection string exists and no
                // local connection failure has been recorded.
                bool canConnect = !string.IsNullOrEmpty(this.ConnectionString) && !this.ValidationOutput.ContainsStatusCode(ValidationStatusCode.FailedToTestDatabaseConnection);
                bool canRetrieveEntries = !this.ValidationOutput.ContainsStatusCode(ValidationStatusCode.FailedToTestTcpDatabaseConnection);

                // Validate only if we were able to connect to the database
                if (canConnect)
                {
                    // Validate only if we were able to open a connection
                    if (canRetrieveEntries)
                    {
                        // An existing database is accepted only if it holds no Model Manager data
                        // yet.
                        this.ValidationOutput.Add(
                            SqlValidationHelper.VerifyModelManagerDataIsNotDeployed(
                                this.ConnectionString,
                                this.DatabaseName));
                    }
                }
            }
        }
    }
}

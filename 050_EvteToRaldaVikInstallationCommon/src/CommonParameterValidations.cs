namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.ServiceProcess;
    using System.Text;
    using System.Text.RegularExpressions;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Contains helper methods for parameter validation
    /// </summary>
    public static class CommonParameterValidations
    {
        /// <summary>
        /// Verifies the allowed path length.
        /// </summary>
        /// <param name="path">Path that is being verified</param>
        /// <param name="length">Maximum allowed length</param>
        /// <returns>Success when path is valid; Otherwise - error message</returns>
        public static ValidationResult VerifyPathLength(string path, int length)
        {
            // A null path throws here, and a length exactly equal to the limit is allowed.
            if (path.Length > length)
            {
                return new ValidationResult(ValidationStatusCode.PathTooLong, CommonStrings.PathTooLongMessage.FormatString(path, length));
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Verifies the specified path exists.
        /// </summary>
        /// <param name="connectionString">Connection string</param>
        /// <param name="path">Path that is being verified</param>
        /// <param name="parameterKey">Name of entity being verified</param>
        /// <returns>Success when the path is existing; Otherwise - error message</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The xp_fileexist is a protected extended stored procedure")]
        public static ValidationResult VerifyPathExists(string connectionString, string path, string parameterKey)
        {
            // The check runs on the database server through xp_fileexist, so the path is resolved
            // on the server, not on the local machine.
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                try
                {
                    connection.Open();
                    using (SqlCommand cmd = new SqlCommand("xp_fileexist", connection))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@FileName", path);
                        using (SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                        {
                            reader.Read();
                            string isDirectory = reader["File is a Directory"].ToString();
                            // Only a directory counts as existing. An existing plain file fails
                            // this check.
                            if (int.Parse(isDirectory, CultureInfo.InvariantCulture) == 1)
                            {
                                return ValidationResult.Success;
                            }
                            else
                            {
                                string message = string.IsNullOrEmpty(parameterKey) ?
                                    CommonStrings.PathDoesNotExistOrNoPermissionMessage.FormatString(path) :
                                    CommonStrings.PathInParameterDoesNotExistOrNoPermissionMessage.FormatString(path, parameterKey);
                                return new ValidationResult(ValidationStatusCode.PathDoesNotExist, message);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Not existing xp_fileexist stored procedure and any other exception raised are validated successfully
                    return ValidationResult.Success;
                }
            }
        }

        /// <summary>
        /// Verifies the name of the DEM Agent
        /// </summary>
        /// <param name="name">Name of the agent that is being verified</param>
        /// <param name="maxLength">Maximum name length</param>
        /// <returns>Success when name is valid; Otherwise - error message</returns>
        public static ValidationResult VerifyDemAgentName(string name, int maxLength)
        {
            // The pattern matches invalid characters. A match anywhere makes the name invalid.
            Regex invalidNameCharactersRegex = new Regex(CommandConstants.DemAgentNameValidationRegex);
            
            // The length is checked first, so an overlong name is never reported for invalid
            // characters.
            if (name.Length > maxLength)
            {
                return new ValidationResult(ValidationStatusCode.InvalidName, CommonStrings.NameTooLongMessage.FormatString(name, maxLength));
            }

            if (invalidNameCharactersRegex.IsMatch(name))
            {
                // Put all invalid symbols in string
                string invalidSymbols = string.Empty;
                List<string> invalidSymbolsList = new List<string>();
                MatchCollection matchesCharacters = invalidNameCharactersRegex.Matches(name);
                foreach (System.Text.RegularExpressions.Match matchedChar in matchesCharacters)
                {
                    // Only the first character of each match is reported. Duplicates are removed
                    // below, and the rest are joined with ", ".
                    invalidSymbolsList.Add(matchedChar.Value.Substring(0, 1));
                }

                foreach (string matchedChar in invalidSymbolsList.Distinct())
                {
                    invalidSymbols += string.IsNullOrEmpty(invalidSymbols) ? matchedChar : ", " + matchedChar;
                }

                return new ValidationResult(ValidationStatusCode.InvalidName, CommonStrings.NameContainsInvalidSymbolsMessage.FormatString(name, invalidSymbols));
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Verifies the name of the database
        /// </summary>
        /// <param name="name">Name of the database</param>
        /// <returns>Success when database name is valid; otherwise - error message</returns>        
        public static ValidationResult VerifyDatabaseName(string name)
        {
            // A null name throws here, and a name made only of whitespace counts as empty.
            if (string.IsNullOrEmpty(name.Trim()))
            {
                return new ValidationResult(ValidationStatusCode.DatabaseNameInvalid, CommonStrings.DatabaseNameEmptyMessage);
            }

            try
            {
                string invalidMessage = null;

                // check maximum length
                if (name.Trim().Length > CommandConstants.DatabaseNameMaxLength)
                {
                    invalidMessage = CommonStrings.DatabaseNameIsInvalid.FormatString(name) + CommonStrings.DatabaseNameTooLongMessage;
                }

                // only US-ASCII are allowed - check count of symbols in bytes is equal to chars count
                if (Encoding.UTF8.GetByteCount(name) != name.Length)
                {
                    // Both problems are combined into one message with a single "invalid" prefix.
                    invalidMessage += string.IsNullOrEmpty(invalidMessage) ? CommonStrings.DatabaseNameIsInvalid.FormatString(name) + CommonStrings.DatabaseNameContainsInvalidSymbolsMessage : CommonStrings.DatabaseNameContainsInvalidSymbolsMessage;
                }

                if (string.IsNullOrEmpty(invalidMessage))
                {
                    return ValidationResult.Success;
                }

                return new ValidationResult(ValidationStatusCode.DatabaseNameInvalid, invalidMessage);
            }
            catch (EncoderFallbackException)
            {
                return new ValidationResult(ValidationStatusCode.DatabaseNameInvalid, CommonStrings.DatabaseNameContainsInvalidSymbolsMessage.FormatString(name));
            }
        }

        /// <summary>
        /// Verifies the Windows service does not exist.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns>Success when the Windows service is not installed on the machine; Otherwise - error message</returns>
        public static ValidationResult VerifyWindowsServiceDoesNotExist(string serviceName)
        {
            // The names are compared case-insensitively. If two services match, SingleOrDefault
            // throws before the try block.
            ServiceController serviceController = ServiceController.GetServices().SingleOrDefault(s => s.ServiceName.ToUpperInvariant() == serviceName.ToUpperInvariant());
            try
            {
                if (serviceController != null)
                {
                    return new ValidationResult(ValidationStatusCode.ServiceAlreadyExists, CommonStrings.ServiceAlreadyExistsMessage.FormatString(serviceName));
                }
            }
            finally
            {
                if (serviceController != null)
                {
                    serviceController.Dispose();
                }
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Verifies the Manager role
        /// </summary>
        /// <param name="role">Role value that is being verified</param>
        /// <returns>Success when role is valid (Worker or Orchestrator); Otherwise - error message</returns>
        public static ValidationResult VerifyDemRole(string role)
        {
            // The comparison is ordinal and case-sensitive, and a null role throws.
            if (!role.Equals(CommandConstants.DemRoleWorker) && !role.Equals(CommandConstants.DemRoleOrchestrator))
            {
                return new ValidationResult(ValidationStatusCode.InvalidRole, CommonStrings.InvalidRoleMessage.FormatString(role));
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Verifies the solution is not already installed
        /// </summary>
        /// <param name="componentsSubpath">Path where the components are</param>
        /// <returns>Success when the Solution is not installed on the machine; otherwise - error message</returns>
        public static ValidationResult VerifyServerComponentNotAlreadyInstalled(string componentsSubpath)
        {
            if (InstallationHelper.IsComponentDeployed(componentsSubpath))
            {
                return new ValidationResult(ValidationStatusCode.ComponentAlreadyInstalled, CommonStrings.ComponentAlreadyInstalled);
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Builds credentials for http requests.
        /// </summary>
        /// <param name="address">Address value that is being verified</param>
        /// <param name="userName">User name in a domain user format</param>
        /// <param name="password">User password</param>
        /// <returns>The credential cache</returns>
        public static CredentialCache BuildCredentials(string address, string userName, string password)
        {
            // The domain part of the user name becomes the credential's domain. The credential is
            // registered only for this address and Negotiate authentication.
            return new CredentialCache { { new Uri(address), CommandConstants.AuthenticationTypeNegotiate, new NetworkCredential(SyntaxHelper.ParseDomainUser(userName), password, SyntaxHelper.ParseDomainName(userName)) } };
        }

        /// <summary>
        /// Verifies the drive contains at least one GB free space.
        /// </summary>
        /// <param name="path">Path that is being verified</param>
        /// <returns>Success when the drive contains more than 1GB free space or the path is unavailable or not on a drive; Otherwise - the warning message</returns>
        public static ValidationResult VerifyMinimumDiskSpaceRequirement(string path)
        {
            // A relative path has an empty root, and the space check is then skipped.
            string driveLetter = Path.GetPathRoot(path);
            try
            {
                // not in drive if driveLetter is empty, but still, the drive should exist.
                if (!string.IsNullOrEmpty(driveLetter) && CommonUtilityHelper.GetDiskFreeSpace(path) < 1024L * 1024L * 1024L)
                {
                    // Passed to the message as the required size; its unit comes from the message
                    // text.
                    long sizeGB = 1024;
                    return new ValidationResult(ValidationStatusCode.NotEnoughDiskSpace, CommonStrings.NotEnoughDiskSpace.FormatString(driveLetter, sizeGB));
                }
            }
            catch (UnauthorizedAccessException)
            {
                // For someone denying access the path should be permissible.
            }
            catch (IOException)
            {
                // DriveInfo throws IOException if the path is unavailable.
            }        

            return ValidationResult.Success;
        }
    }
}

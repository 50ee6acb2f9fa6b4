/*
 * Validates Windows accounts for installation and reports outcomes as ValidationResult values,
 * catching the expected exceptions. Service credentials are checked in two stages. LookupAccount
 * resolves the name to a SID, then LogUser logs the account on interactively with the password.
 * The token from a successful logon goes back to the caller, who can pass it to
 * VerifyServiceUserHasDatabaseAccess or VerifyUserIsAdministrator. Other checks cover a user right
 * granted to an account and whether the current profile folder is temporary.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using System.Runtime.InteropServices;    
    using System.Security.Principal;
    using EvteTo.RaldaVik.Utilities;

    public static class UserValidationHelper
    {
        /// <summary>
        /// NetBIOS domain names are limited to 15 characters; a longer domain part selects the
        /// not-found-or-too-long message.
        /// </summary>
        private const int MaxDomainNameLength = 15;

        /// <summary>
        /// Value 2 is LOGON32_LOGON_INTERACTIVE as expected by LogonUser.
        /// </summary>
        private const int Logon32LogonInteractive = 2;

        /// <summary>
        /// Value 0 is LOGON32_PROVIDER_DEFAULT, letting Windows choose the logon provider.
        /// </summary>
        private const int Logon32ProviderDefault = 0;

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#")]
        public static ValidationResult VerifyServiceUserCredentials(string serviceDomainUserName, string serviceDomainUserPassword, out IntPtr userToken)
        {
            // Set before anything can throw, so the out value is defined even when an exception is
            // turned into a result below.
            userToken = IntPtr.Zero;

            try
            {
                Win32Exception win32Exception;
                IntPtr sid = IntPtr.Zero;
                string serviceUser;
                string domainName;
                // Throws ValidationException when the user or domain part is missing or the domain
                // is '.', and the first catch turns that into an invalid-user result.
                ParseDomainAndUser(serviceDomainUserName, out serviceUser, out domainName);
                // The lookup uses the full name as given, while the logon below uses the split
                // user and domain.
                if (LookupAccount(serviceDomainUserName, out win32Exception, out sid))
                {
                    // Only reached once the account resolves, so a wrong password is reported
                    // separately from an unknown account.
                    if (LogUser(serviceUser, domainName, serviceDomainUserPassword, out userToken, out win32Exception))
                    {
                        return ValidationResult.Success;
                    }
                    else
                    {
                        return new ValidationResult(ValidationStatusCode.DomainUserValidationFailed,
                            CommonStrings.ServiceUserValidationFailedMessage.FormatString(win32Exception.Message), win32Exception.ToString());
                    }
                }
                else
                {
                    // Example: CORPORATEDOMAIN01\svc has a 17-character domain, which is above 15,
                    // so the not-found-or-too-long message is chosen.
                    if(domainName.Length > MaxDomainNameLength)
                    {
                        return new ValidationResult(ValidationStatusCode.DomainUserValidationFailed,
                            CommonStrings.ServiceUserNotFoundOrTooLongMessage.FormatString(serviceUser, domainName, win32Exception.Message), win32Exception.ToString());
                    }
                    else
                    {
                        return new ValidationResult(ValidationStatusCode.DomainUserValidationFailed,
                            CommonStrings.ServiceUserNotFoundMessage.FormatString(serviceUser, domainName, win32Exception.Message), win32Exception.ToString());
                    }
                }
            }
            catch (ValidationException)
            {
                // No Win32 details exist at this point, so only the name as entered is reported.
                return new ValidationResult(ValidationStatusCode.DomainUserValidationFailed, CommonStrings.DomainUserIsInvalid.FormatString(serviceDomainUserName));
            }
            catch (System.Security.SecurityException sex)
            {
                return new ValidationResult(ValidationStatusCode.ValidationExecutionFailed,
                    CommonStrings.ServiceUserValidationFailedMessage.FormatString(sex.Message), sex.ToString());
            }
            catch (InvalidOperationException iox)
            {
                return new ValidationResult(ValidationStatusCode.ValidationExecutionFailed,
                    CommonStrings.ServiceUserValidationFailedMessage.FormatString(iox.Message), iox.ToString());
            }
        }

        public static ValidationResult VerifyServiceUserHasDatabaseAccess(string connectionString, IntPtr userToken)
        {
            try
            {
                // The SQL test runs as the validated service account, so integrated-security
                // connections authenticate as that user; impersonation ends when the context is
                // disposed, even if the test throws.
                using (WindowsIdentity.Impersonate(userToken))
                {
                    return SqlValidationHelper.TestSqlConnection(connectionString);
                }
            }
            catch (System.Security.SecurityException secx)
            {
                return new ValidationResult(ValidationStatusCode.ValidationExecutionFailed, secx.Message, secx.ToString());
            }
            catch (InvalidOperationException iox)
            {
                return new ValidationResult(ValidationStatusCode.ValidationExecutionFailed, iox.Message, iox.ToString());
            }
        }

        public static ValidationResult VerifyUserPolicyRights(string checkedPolicy, string domainUser, string password)
        {
            try
            {

                // A false result is a normal answer about the account; only the caught exceptions
                // become VerifyUserPolicyRightsFailed.
                if (OperatingSystemHelper.IsUserRightGranted(checkedPolicy, domainUser, password))
                {
                    return ValidationResult.Success;
                }
                else
                {
                    // The service logon message is the default for any policy; it is replaced only
                    // on an exact, case-sensitive match with the batch logon right.
                    string message = CommonStrings.ServiceLogOnRightMissingMessage.FormatString(domainUser);
                    
                    if (checkedPolicy.Equals(CommandConstants.BatchLogOnRight))
                    {
                        message = CommonStrings.BatchLogOnRightMissingMessage.FormatString(domainUser);
                    }

                    return new ValidationResult(ValidationStatusCode.MissingPolicyRights, message);
                }
            }
            catch (Win32Exception win32x)
            {
                return new ValidationResult(ValidationStatusCode.VerifyUserPolicyRightsFailed,
                    CommonStrings.VerifyUserPolicyRightsFailedMessage.FormatString(checkedPolicy, win32x.Message), win32x.ToString());
            }
            catch (ArgumentException arx)
            {
                return new ValidationResult(ValidationStatusCode.VerifyUserPolicyRightsFailed,
                    CommonStrings.VerifyUserPolicyRightsFailedMessage.FormatString(checkedPolicy, arx.Message), arx.ToString());
            }
            catch (UnauthorizedAccessException uax)
            {
                return new ValidationResult(ValidationStatusCode.VerifyUserPolicyRightsFailed,
                    CommonStrings.VerifyUserPolicyRightsFailedMessage.FormatString(checkedPolicy, uax.Message), uax.ToString());
            }
        }

        /// <summary>
        /// https://blogs.msdn.microsoft.com/oldnewthing/20130123-00/?p=6293
        /// </summary>
        /// <returns>Indication whether the user’s personal directory is temporary.</returns>
        public static ValidationResult VerifyUserProfileIsNotTemporary()
        {
            // Trimming the trailing separator matters: for C:\Users\name\ GetFileName would return
            // an empty string, but for C:\Users\name it gives name.
            string personal = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string personalFolderName = System.IO.Path.GetFileName(personal.TrimEnd(System.IO.Path.DirectorySeparatorChar));

            // The exact comparison is case-sensitive while the prefix test ignores case; a folder
            // named after the constant plus a dot and any suffix also counts as temporary.
            if (personalFolderName.Equals(CommandConstants.TemporaryUserProfileFolder) ||
                personalFolderName.StartsWith(CommandConstants.TemporaryUserProfileFolder + ".", StringComparison.OrdinalIgnoreCase))
            {
                return new ValidationResult(ValidationStatusCode.UserProfileIsTemporary, CommonStrings.UserProfileIsTemporaryMessage);
            }
            else
            {
                return ValidationResult.Success;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static ValidationResult VerifyUserIsAdministrator(IntPtr userToken, string userName, string additionalMessage)
        {
            try
            {
                // The token comes from the caller, for example the one returned by
                // VerifyServiceUserCredentials.
                if (OperatingSystemHelper.IsUserAdministrator(userToken))
                {
                    return ValidationResult.Success;
                }
                else
                {
                    string message = CommonStrings.UserNotAdministratorMessage.FormatString(userName);

                    // Extra text is added only when the caller supplies some.
                    if (!string.IsNullOrEmpty(additionalMessage))
                    {
                        message = message.AppendStrings(" ", additionalMessage);
                    }
                    
                    return new ValidationResult(ValidationStatusCode.UserNotAdministrator, message);
                }
            }
            catch(Exception ex)
            {
                return new ValidationResult(ValidationStatusCode.UserNotAdministrator, ex.Message, ex.ToString());
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#")]
        private static bool LookupAccount(string serviceDomainUserName, out Win32Exception win32Exception, out IntPtr sid)
        {
            sid = IntPtr.Zero;
            int cbSid = 0;
            StringBuilder domainName = new StringBuilder();
            int cchReferencedDomainName = 0;
            int peUse = 0;

            win32Exception = null;

            // The first call passes empty buffers to learn the required SID size and domain-name
            // length; it is expected to fail, so its result is ignored.
            NativeMethods.LookupAccountName(string.Empty,
                    serviceDomainUserName,
                    sid,
                    ref cbSid,
                    domainName,
                    ref cchReferencedDomainName,
                    ref peUse);

            // Both buffers are sized from what the first call reported before the real lookup
            // runs.
            domainName = new StringBuilder(cchReferencedDomainName);

            // The allocation is returned through sid, so its release is up to the caller.
            sid = Marshal.AllocHGlobal(cbSid);

            bool success = NativeMethods.LookupAccountName(string.Empty,
                    serviceDomainUserName,
                    sid,
                    ref cbSid,
                    domainName,
                    ref cchReferencedDomainName,
                    ref peUse);

            if (!success)
            {
                // Read right after the call, before other native calls can overwrite the error
                // code.
                win32Exception = new Win32Exception(Marshal.GetLastWin32Error());
            }

            return success;
        }

        private static void ParseDomainAndUser(string serviceDomainUserName, out string serviceUser, out string domain)
        {
            serviceUser = SyntaxHelper.ParseDomainUser(serviceDomainUserName);
            domain = SyntaxHelper.ParseDomainName(serviceDomainUserName);
            // A domain of '.' is rejected like an empty user or domain, so the name must carry an
            // explicit domain.
            if (string.IsNullOrEmpty(serviceUser) || string.IsNullOrEmpty(domain) || domain.Equals("."))
            {
                throw new ValidationException();
            }
        }

        private static bool LogUser(string serviceUser, string domainName, string serviceDomainUserPassword, out IntPtr userToken, out Win32Exception win32Exception)
        {
            userToken = IntPtr.Zero;
            win32Exception = null;

            // Interactive logon with the default provider checks the password and yields a token
            // usable for impersonation.
            bool retVal = NativeMethods.LogonUser(
                serviceUser,
                domainName,
                serviceDomainUserPassword,   
                Logon32LogonInteractive,
                Logon32ProviderDefault,
                out userToken);
            if (!retVal)
            {
                win32Exception = new Win32Exception(Marshal.GetLastWin32Error());
            }

            return retVal;
        }
    }
}

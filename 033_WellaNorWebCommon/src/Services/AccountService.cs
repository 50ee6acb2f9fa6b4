/*
 * Signs users in and out with ASP.NET forms authentication and builds the names of the configured
 * test accounts. LogOn passes the given name through the security model's normalization and issues
 * an auth cookie only when that yields a non-empty principal. LogOff removes the cookie and also
 * clears the self-service user profile kept in session state.
 */
using System;
using System.Collections.Generic;
using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Utilities;
using System.Diagnostics.CodeAnalysis;
using System.Web.Security;

namespace WellaNor.Web.Common.Services
{
    public class AccountService: IAccountService
    {

        /// <summary>
        /// Each test account is qualified with the local machine name, so a configured TestUser of
        /// "tuser" on machine "WEB01" gives "WEB01\tuser".
        /// </summary>
        public virtual string TestUser { get { return Environment.MachineName + "\\" + AppSettings.TestUser; } }
        public virtual string TestGroupAdministrator { get { return Environment.MachineName + "\\" + AppSettings.TestGroupAdministrator; } }
        public virtual string TestSupportUser { get { return Environment.MachineName + "\\" + AppSettings.TestSupportUser; } }
        public virtual string TestEnterpriseAdministrator { get { return Environment.MachineName + "\\" + AppSettings.TestEnterpriseAdministrator; } }

        public virtual IEnumerable<string> TestAccounts
        {
            get
            {
                return new List<string> { TestUser, TestSupportUser, TestGroupAdministrator, TestEnterpriseAdministrator };
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "WellaNor.Web.Common.Services.LoggingService.LogInfo(System.String,System.Object[])")]
        public virtual bool LogOn(string userName)
        {
            var p = SecurityModelContext.NormalizePrincipal(userName);
            
            // An unknown or empty name is logged and rejected without touching the cookie.
            if (string.IsNullOrEmpty(p))
            {
                LoggingService.LogInfo("User {0} not found", userName);
                return false;
            }
            
            // The cookie holds the normalized principal, not the raw input, and false makes it a
            // non-persistent cookie.
            FormsAuthentication.SetAuthCookie(p, false);
            return true;
        }

        public virtual void LogOff()
        {
            FormsAuthentication.SignOut();
            System.Web.HttpContext.Current.Session["SelfServiceUserProfile"] = null;
        }
    }
}

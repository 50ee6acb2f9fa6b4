using System.Collections.Generic;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// IAccountService provides for sign in, sign out, and other standard functions used
    /// for security and authorization.
    /// </summary>
    public interface IAccountService
    {
        /// <summary>
        /// Gets the well known "Basic User" account used for testing just the UI capabilities.
        /// </summary>
        string TestUser { get; }
        /// <summary>
        /// Gets the well known "Infrastructure Administrator" account used for testing just the UI capabilities.
        /// </summary>
        string TestSupportUser { get; }
        /// <summary>
        /// Gets the well known "Enterprise Administrator" account used for testing just the UI capabilities.
        /// </summary>
        string TestEnterpriseAdministrator { get; }
        /// <summary>
        /// Gets the well known "Group Administrator" account used for testing just the UI capabilities.
        /// </summary>
        string TestGroupAdministrator { get; }
        /// <summary>
        /// Gets a list of names that can be used with Web.Core.Test.Common.IEchoContextService to
        /// test the UI capabilities by changing your user context to one of these on-the-fly.
        /// </summary>
        IEnumerable<string> TestAccounts { get; }
        /// <summary>
        /// Logs in the given user and transfers them to the human interface.
        /// </summary>
        /// <param name="userName">Name of the user</param>
        /// <returns>Returns true if a redirect needs to occur after the login.</returns>
        bool LogOn(string userName);
        /// <summary>
        /// Logs out the currently signed in user and goes to the login page.
        /// </summary>
        void LogOff();
    }
}

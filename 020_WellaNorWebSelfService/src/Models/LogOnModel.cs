/*
 * Holds the log-on form's selected user name, a typed custom user name and the test accounts
 * offered for selection.
 */
#pragma warning disable 1591

namespace WellaNor.Web.SelfService.Models
{
    using System.Collections.Generic;
    
    public class LogOnModel
    {
        #region CONSTANTS
        public const string CustomUser = "__CUSTOM_USER__";
        #endregion CONSTANTS
    
        #region PUBLIC PROPERTIES
        public string UserName { get; set; }

        public string CustomUserName { get; set; }

        public IEnumerable<string> TestAccounts { get; set; }
        #endregion PUBLIC PROPERTIES
    }
}

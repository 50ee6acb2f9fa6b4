/*
 * Two data annotation validators: one checks a value against an e-mail pattern, and the other
 * checks user identifiers through SecurityModelContext.TryValidatePrincipals. The second keeps the
 * identifiers it rejects in InvalidUsers so that FormatInvalidUsersMessage can build an error text
 * from them. Because InvalidUsers is stored on the attribute instance, IsValid has to run before
 * FormatInvalidUsersMessage for the message to name anyone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using WellaNor.Repository.SecurityModel;

namespace WellaNor.Web.Common.Refactoring.Models.Validation
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class EmailAddressAttribute : RegularExpressionAttribute
    {
        /// <summary>
        /// The (?i) prefix makes the pattern case-insensitive, so the a-z ranges also match
        /// upper-case letters.
        /// </summary>
        public EmailAddressAttribute()
            : base(@"(?i)[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?")
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class UserAttribute : ValidationAttribute
    {
        public IList<string> InvalidUsers { get; private set; }

        public override bool IsValid(object value)
        {
            if (value != null)
            {
                // A single string implements IEnumerable<char> but not IEnumerable<string>, so a
                // plain string goes to the single-value branch below.
                var userIds = value as IEnumerable<string>;
                if (userIds == null)
                {
                    // not a list of users, so we'll treat it as a single value for validation
                    string userId = Convert.ToString(value, CultureInfo.CurrentCulture);
                    // The user object required attribute validation means that if it got this far, the
                    // validation attribute does not necessarily need to check empty contents
                    if (string.IsNullOrEmpty(userId))
                    {
                        return false;
                    }
                    else
                    {
                        userIds = new List<string>() { userId };
                    }
                }
                Collection<string> principals;
                Collection<string> invalidIdentifiers;
                SecurityModelContext.TryValidatePrincipals(new Collection<string>(userIds.ToList()), out principals, out invalidIdentifiers);
                // Only invalidIdentifiers decides the result; the principals output is not read
                // here.
                if (invalidIdentifiers != null && invalidIdentifiers.Any())
                {
                    InvalidUsers = invalidIdentifiers.ToList();
                    return false;
                }
            }
            return true;
        }

        public string FormatInvalidUsersMessage(string errorMessage)
        {
            // For example, InvalidUsers of "u1" and "u2" puts "u1,u2" in place of {0}; if IsValid
            // has recorded none, {0} becomes empty.
            string invalidIdentifiers = InvalidUsers != null ? string.Join(",", InvalidUsers.ToArray()) : string.Empty;
            return string.Format(CultureInfo.CurrentCulture, errorMessage, invalidIdentifiers);
        }
    }

}

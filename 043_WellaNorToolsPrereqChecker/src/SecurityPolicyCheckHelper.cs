using System;
using System.Globalization;

namespace WellaNor.Tools.PrereqChecker
{
    public static class SecurityPolicyCheckHelper
    {
        public static bool CheckSecurityPolicy(string domainUser, string ruleName)
        {
            char[] delimiterChars = { '\\' };
            var words = domainUser.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
            // Only an exact two-part name is rebuilt, so CORP\\alice becomes CORP\alice; names
            // with no separator or several separators pass through unchanged.
            if (words.Length == 2)
            {
                domainUser = String.Format(CultureInfo.InvariantCulture, @"{0}\{1}", words[0], words[1]);
            }

			return OperatingSystemCheckHelper.IsPolicyRightGranted(domainUser, ruleName);
        }
    }
}

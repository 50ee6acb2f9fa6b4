namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// Questions about Windows accounts: the rights the local security policy grants them and
    /// their membership of the local Administrators group.
    /// </summary>
    public static class OperatingSystemHelper
    {
        private const int Logon32LogonNetwork = 3;

        private const int Logon32ProviderDefault = 0;

        /// <summary>
        /// True when the policy grants the right (for example SeServiceLogonRight) to the user or
        /// to one of the groups the user belongs to. The user is logged on with the password to
        /// learn the groups; a failed logon or policy read throws Win32Exception.
        /// </summary>
        public static bool IsUserRightGranted(string right, string domainUser, string password)
        {
            IntPtr token;
            if (!NativeMethods.LogonUser(SyntaxHelper.ParseDomainUser(domainUser), SyntaxHelper.ParseDomainName(domainUser), password, Logon32LogonNetwork, Logon32ProviderDefault, out token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            try
            {
                using (var identity = new WindowsIdentity(token))
                {
                    var accounts = new List<SecurityIdentifier> { identity.User };
                    accounts.AddRange(identity.Groups.OfType<SecurityIdentifier>());

                    var attributes = new NativeMethods.LsaObjectAttributes();
                    IntPtr policy;
                    CheckStatus(NativeMethods.LsaOpenPolicy(IntPtr.Zero, ref attributes, NativeMethods.PolicyLookupNames, out policy));
                    try
                    {
                        return accounts.Any(account => GetAccountRights(policy, account).Contains(right, StringComparer.OrdinalIgnoreCase));
                    }
                    finally
                    {
                        NativeMethods.LsaClose(policy);
                    }
                }
            }
            finally
            {
                NativeMethods.CloseHandle(token);
            }
        }

        /// <summary>
        /// True when the logon token belongs to a member of the local Administrators group.
        /// </summary>
        public static bool IsUserAdministrator(IntPtr userToken)
        {
            using (var identity = new WindowsIdentity(userToken))
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        private static IEnumerable<string> GetAccountRights(IntPtr policy, SecurityIdentifier account)
        {
            var sid = new byte[account.BinaryLength];
            account.GetBinaryForm(sid, 0);

            IntPtr rights;
            uint count;
            uint status = NativeMethods.LsaEnumerateAccountRights(policy, sid, out rights, out count);
            if (status == NativeMethods.StatusObjectNameNotFound)
            {
                return Enumerable.Empty<string>();
            }

            CheckStatus(status);
            try
            {
                var result = new List<string>();
                int size = Marshal.SizeOf(typeof(NativeMethods.LsaUnicodeString));
                for (int i = 0; i < count; i++)
                {
                    var value = (NativeMethods.LsaUnicodeString)Marshal.PtrToStructure(new IntPtr(rights.ToInt64() + (i * size)), typeof(NativeMethods.LsaUnicodeString));
                    result.Add(Marshal.PtrToStringUni(value.Buffer, value.Length / 2));
                }

                return result;
            }
            finally
            {
                NativeMethods.LsaFreeMemory(rights);
            }
        }

        private static void CheckStatus(uint status)
        {
            if (status != 0)
            {
                throw new Win32Exception(NativeMethods.LsaNtStatusToWinError(status));
            }
        }
    }
}

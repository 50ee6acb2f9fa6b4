/*
 * Identifies the running Windows release and checks whether an account holds a given user right.
 * GetOSName maps Environment.OSVersion's platform and version numbers to a WinOSName value. For NT
 * 6.x it also uses the product type that GetVersionEx writes into OSVERSIONINFOEX, and it falls
 * back to Unknown. IsPolicyRightGranted resolves an account name to a SID with LookupAccountName,
 * opens the local LSA policy and enumerates the account's rights. It returns true at the first
 * right whose text matches the given pattern, with LSAUS2string turning each counted Unicode
 * string into a .NET string.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace WellaNor.Tools.PrereqChecker
{

    public static class OperatingSystemCheckHelper
    {
        /// <summary>
        /// Compared against the status codes returned by LsaOpenPolicy and
        /// LsaEnumerateAccountRights.
        /// </summary>
        private const uint STATUSACCESSDENIED = 0xC0000022;

        /// <summary>
        /// Managed mirror of the native version structure: the field order and widths must stay as
        /// they are because GetVersionEx writes into it by layout, and szCSDVersion is marshalled
        /// as a fixed 128-character inline buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "This should match the unmanaged API, which isn't capitalized.")]
        [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1307:AccessibleFieldsMustBeginWithUpperCaseLetter", Justification = "This should match the unmanaged API, which isn't capitalized.")]
        private struct OSVERSIONINFOEX
        {
            /// <summary>
            /// Must hold the marshalled size of this structure before the call so the native side
            /// knows which structure variant it was given.
            /// </summary>
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;

            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            /// <summary>
            /// Read by GetOSName on NT 6.x to tell client from server editions; the code treats 1
            /// as the client variant and anything else as a server.
            /// </summary>
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// Fills the passed structure in place; GetOSName ignores its boolean result.
        /// </summary>
        [DllImport("kernel32.dll")]
        [SuppressMessage("Microsoft.Interoperability", "CA1414:MarkBooleanPInvokeArgumentsWithMarshalAs")]
        [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "This should match the unmanaged API, which isn't capitalized.")]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [SuppressMessage("Microsoft.Usage", "CA2205:UseManagedEquivalentsOfWin32Api")]
        private static extern bool GetVersionEx(ref OSVERSIONINFOEX oSVersionInfo);

        /// <summary>
        /// Any platform, major or minor version not listed below yields Unknown, e.g. major version
        /// 10 hits no case and falls through to the final return.
        /// </summary>
        public static WinOSName GetOSName()
        {
            OperatingSystem os = Environment.OSVersion;
            OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
            // The size comes from the managed layout, so changing the struct changes what the
            // native call is told.
            osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
            // Called before the switch so wProductType is ready for the NT 6.x branches; the
            // Win32Windows branch does not use it.
            GetVersionEx(ref osVersionInfo);
            
            byte ntProductType;

            switch (os.Platform)
            {
                // Win9x family: only the minor version decides, and only 0, 10 and 90 are mapped;
                // any other minor breaks out to Unknown.
                case PlatformID.Win32Windows:
                    int minorVersion;
                    minorVersion = os.Version.Minor;

                    switch (minorVersion)
                    {
                        case 0:
                            return WinOSName.Win95;
                        case 10:
                            if (string.Equals(Convert.ToString(os.Version.Revision, CultureInfo.InvariantCulture), "2222A"))
                            {
                                return WinOSName.Win982ND;
                            }
                            else
                            {
                                return WinOSName.Win98;
                            }
                        case 90:
                            return WinOSName.WinME;
                    }

                    break;

                case PlatformID.Win32NT:
                    ntProductType = osVersionInfo.wProductType;

                    // For NT the major version picks the family, e.g. 5.0 is Win2000 and every
                    // other 5.x, such as 5.1 or 5.2, is reported as WinXP.
                    switch (os.Version.Major)
                    {
                        case 3:
                            return WinOSName.WinNT351;
                        case 4:
                            return WinOSName.WinNT40;
                        case 5:
                            if (os.Version.Minor == 0)
                            {
                                return WinOSName.Win2000;
                            }
                            else
                            {
                                return WinOSName.WinXP;
                            }

                        case 6:
                            if (os.Version.Minor == 0)
                            {
                                if (ntProductType != 1)
                                {
                                    return WinOSName.Win2008;
                                }
                                else if (ntProductType == 1)
                                {
                                    return WinOSName.WinVista;
                                }
                                else
                                {
                                    return WinOSName.Unknown;
                                }
                            }
                            else if (os.Version.Minor == 1)
                            {
                                // Minor 1 splits three ways: product type 1 gives Win7, while any
                                // other type gives Win2008R2SP1 when ServicePack equals "Service
                                // Pack 1" ignoring case, and Win2008R2 otherwise.
                                if (ntProductType != 1)
                                {
                                    if (string.Compare(os.ServicePack, "Service Pack 1", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        return WinOSName.Win2008R2SP1;
                                    }
                                    else
                                    {
                                        return WinOSName.Win2008R2;
                                    }
                                }
                                else if (ntProductType == 1)
                                {
                                    return WinOSName.Win7;
                                }
                                else
                                {
                                    return WinOSName.Unknown;
                                }
                            }
                            else if (os.Version.Minor == 2)
                            {
                                if (ntProductType != 1)
                                {
                                    return WinOSName.Win2012;
                                }
                                else if (ntProductType == 1)
                                {
                                    return WinOSName.Win8;
                                }
                                else
                                {
                                    return WinOSName.Unknown;
                                }
                            }
                            else
                            {
                                // Minor versions above 2 under major 6 are not mapped.
                                return WinOSName.Unknown;
                            }
                    }

                    break;
            }
            return WinOSName.Unknown;
        }

        // Declaration of the LSA accessor reference
        [StructLayout(LayoutKind.Sequential)]
		private struct LSA_OBJECT_ATTRIBUTES
		{
            public uint Length;
            public IntPtr RootDirectory;
            public LSA_UNICODE_STRING ObjectName;
            public uint Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
		}

		/// <summary>
		/// Counted UTF-16 string used by LSA: Length and MaximumLength are byte counts, not
		/// characters, and Buffer need not be null terminated.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		private struct LSA_UNICODE_STRING
		{
			public ushort Length;
            public ushort MaximumLength;
            public IntPtr Buffer;
		}

		/// <summary>
		/// Called twice. The first call passes no SID buffer and zero sizes so the function writes
		/// the required sizes into cbsid and cbdomainLength. The second call passes buffers of
		/// those sizes.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LookupAccountName(string systemName, string accountName, IntPtr psid, ref int cbsid, StringBuilder domainName, ref int cbdomainLength, ref int use);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern uint LsaOpenPolicy( ref LSA_UNICODE_STRING systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, uint desiredAccess, out IntPtr policyHandle );

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern uint LsaEnumerateAccountRights(IntPtr policyHandle, IntPtr accountSid, out IntPtr userRights, out ulong countOfRights);

		/// <summary>
		/// checkedPolicy is used as a case-insensitive regular expression, so a plain right name
		/// also matches any right that contains it. The result is false on lookup failure, on any
		/// nonzero LSA status, or when no right matches.
		/// </summary>
		public static bool IsPolicyRightGranted(string domainUser, string checkedPolicy)
		{
			// Open a handle to the local LSA Policy Object with no special access requests server
			// Find the SID for the target user, group, or service account
			string username = domainUser;
			IntPtr ptrSid = IntPtr.Zero;
			int cbSid = 0;			
			StringBuilder domainName = new StringBuilder();
			int cbDomainLength = 0;
			int accountType = 0;

			// Size probe: its return value is ignored and only the filled-in cbSid and
			// cbDomainLength are used.
			LookupAccountName(string.Empty, username, ptrSid, ref cbSid, domainName, ref cbDomainLength, ref accountType);
			domainName = new StringBuilder(cbDomainLength);
			// Unmanaged memory for the SID, sized from the probe; the same pointer is later passed
			// to LsaEnumerateAccountRights.
			ptrSid = Marshal.AllocHGlobal(cbSid);
			bool success = LookupAccountName(string.Empty, username, ptrSid, ref cbSid, domainName, ref cbDomainLength, ref accountType);

			if(success)
			{
				// Left zeroed so no system name is given to LsaOpenPolicy.
				LSA_UNICODE_STRING systemName = new LSA_UNICODE_STRING();
				// Requests every listed policy access bit at once; the thirteen flags OR together
				// to 0x1FFF.
				uint access = (uint)(
					0x00000001L | // POLICY_VIEW_LOCAL_INFORMATION
					0x00000002L | // POLICY_VIEW_AUDIT_INFORMATION
					0x00000004L | // POLICY_GET_PRIVATE_INFORMATION
					0x00000008L | // POLICY_TRUST_ADMIN
					0x00000010L | // POLICY_CREATE_ACCOUNT
					0x00000020L | // POLICY_CREATE_SECRET
					0x00000040L | // POLICY_CREATE_PRIVILEGE
					0x00000080L | // POLICY_SET_DEFAULT_QUOTA_LIMITS
					0x00000100L | // POLICY_SET_AUDIT_REQUIREMENTS
					0x00000200L | // POLICY_AUDIT_LOG_ADMIN
					0x00000400L | // POLICY_SERVER_ADMIN
					0x00000800L | // POLICY_LOOKUP_NAMES
					0x00001000L   // POLICY_NOTIFICATION
					);

				IntPtr policyHandle = IntPtr.Zero;

				// Object attributes are reserved, so initialize to zeroes.                    
				LSA_OBJECT_ATTRIBUTES objectAttributes = new LSA_OBJECT_ATTRIBUTES()
				{
					Length = 0,
					RootDirectory = IntPtr.Zero,
					Attributes = 0,
					SecurityDescriptor = IntPtr.Zero,
					SecurityQualityOfService = IntPtr.Zero,
				};

				// Get a policy handle
				uint resultPolicy = LsaOpenPolicy(ref systemName, ref objectAttributes, access, out policyHandle);
				// Any nonzero status ends the check with false, so the caller cannot tell a
				// failure from a right that is not held.
				if(resultPolicy !=0)			return false;	//ACCOUNT NOT FOUND
				if(resultPolicy == STATUSACCESSDENIED)	return false;	//ACCESS DENIED
				
				IntPtr userRightsPointer = IntPtr.Zero;
				ulong countOfRights;
				// On success userRightsPointer addresses an array of countOfRights
				// LSA_UNICODE_STRING entries, one per right assigned to the account.
				uint resultRights = LsaEnumerateAccountRights(policyHandle, ptrSid, out userRightsPointer, out countOfRights);

				if(resultRights !=0)			return false;	//ACCOUNT NOT FOUND
				if(resultRights == STATUSACCESSDENIED)	return false;	//ACCESS DENIED

				IntPtr structIntPtr = userRightsPointer;
				LSA_UNICODE_STRING userRight = new LSA_UNICODE_STRING();
				for(ulong i=0;  i<countOfRights; i++)
				{
					// Entry i lies i structure sizes past the array start. On 64-bit the struct is
					// 16 bytes (two ushorts padded to 8, then an 8-byte pointer), so entry 2
					// starts 32 bytes in; on 32-bit it is 8 bytes.
					IntPtr itemIntPtr = new IntPtr(structIntPtr.ToInt64() + Convert.ToInt64(i*((ulong)Marshal.SizeOf(userRight))));
					// Copies the entry into a managed struct; the previous userRight value only
					// supplies the type.
					userRight = (LSA_UNICODE_STRING)Marshal.PtrToStructure(itemIntPtr, userRight.GetType());
					string currentRight = LSAUS2string(userRight);
					Match nameMatch = Regex.Match (currentRight, checkedPolicy , RegexOptions.IgnoreCase);
					// if the input policy to check is found, return match as true.
					if (nameMatch.Success)
						return true;
				}
				// requested policy has not been found in this user policy list
				return false;
			}

			// if username has not been found in Windows account, return as false.
			return false;
		}

		/// <summary>
		/// Length is in bytes, so halving it gives the UTF-16 character count, e.g. a Length of 38
		/// copies 19 characters; the copy is bounded by the length, so no terminator is needed.
		/// </summary>
		private static string LSAUS2string(LSA_UNICODE_STRING lsaus)
		{
			char[] cvt = new char[lsaus.Length/2];
			Marshal.Copy(lsaus.Buffer, cvt, 0, lsaus.Length/2);
			return new string(cvt);
		}
    }
}

/*
 * Declares explicit server feature numbers, LSA policy access bits, a progress callback signature
 * and a numbered list of Windows versions.
 */
using NetFwTypeLib;
using System.Security.Principal;

namespace WellaNor.Tools.PrereqChecker
{
    /// <summary>
    /// Values are explicit and not contiguous: 220 has no member, and None is 0.
    /// </summary>
    public enum Win32ServerFeature : int
    {
        None = 0,
	    ConfigurationApi = 217,
        NetEnvironment = 218,
        ProcessModel = 219,
        WcfActivation = 221,
        HttpActivation = 222,
        NonHttpActivation = 223
    }

    /// <summary>
    /// Each non-zero member is one distinct bit, so members can be OR-ed into a single access mask,
    /// and POLICY_NONE sets no bits.
    /// </summary>
    public enum LSA_AccessPolicy : long
    {
        POLICY_VIEW_LOCAL_INFORMATION = 0x00000001L,
        POLICY_VIEW_AUDIT_INFORMATION = 0x00000002L,
        POLICY_GET_PRIVATE_INFORMATION = 0x00000004L,
        POLICY_TRUST_ADMIN = 0x00000008L,
        POLICY_CREATE_ACCOUNT = 0x00000010L,
        POLICY_CREATE_SECRET = 0x00000020L,
        POLICY_CREATE_PRIVILEGE = 0x00000040L,
        POLICY_SET_DEFAULT_QUOTA_LIMITS = 0x00000080L,
        POLICY_SET_AUDIT_REQUIREMENTS = 0x00000100L,
        POLICY_AUDIT_LOG_ADMIN = 0x00000200L,
        POLICY_SERVER_ADMIN = 0x00000400L,
        POLICY_LOOKUP_NAMES = 0x00000800L,
        POLICY_NOTIFICATION = 0x00001000L,
	    POLICY_NONE = 0x00000000L
    }

    public delegate void NotifyUIHandler(string message, int percent);

    /// <summary>
    /// Values follow declaration order from Win95 = 1 to Win8 = 16, so comparing by value follows
    /// this list. For example, WinVista (9) is below Win2003 (10), and Unknown stands apart at 99.
    /// </summary>
    public enum WinOSName
    {
        None = 0,
        Win95,
        Win98,
        Win982ND,
        WinME,
        WinNT351,
        WinNT40,
        Win2000,
        WinXP,
        WinVista,
        Win2003,
        Win2008,
		Win2008R2,
        Win7,
        Win2008R2SP1,
        Win2012,
        Win8,
        Unknown = 99
    }
}

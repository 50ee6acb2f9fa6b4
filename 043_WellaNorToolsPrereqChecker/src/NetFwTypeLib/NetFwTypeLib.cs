/*
 * Declares COM interop interfaces that lead from a firewall manager to its local policy, then to
 * the current profile, whose FirewallEnabled flag can be read or written.
 */
using System;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [ComImport]
    [TypeIdentifier]
    [Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { [DispId(1)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport]
    [Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
    [TypeIdentifier]
    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { [DispId(1)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
    public interface INetFwProfile
    {
        /// <summary>
        /// The getter and setter share DispId 2, so both address the same dispatch member.
        /// </summary>
        bool FirewallEnabled { [DispId(2)] get; [DispId(2)][param: In] set; }
    }
}

/*
 * Declares a late-bound COM interface for a Windows Installer database, exposing only OpenView,
 * which takes an SQL string and returns a View.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using WindowsInstaller;

namespace WindowsInstaller
{
    /// <summary>
    /// TypeIdentifier lets this declaration count as the same type as an interop type with this
    /// GUID from another assembly.
    /// </summary>
    [TypeIdentifier("000C109D-0000-0000-C000-000000000046", "WindowsInstaller.Database")]
    [ComImport]
    [Guid("000C109D-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Database
    {
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        View OpenView([In][MarshalAs(UnmanagedType.BStr)] string Sql);
    }
}

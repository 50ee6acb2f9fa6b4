using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace WindowsInstaller
{
    /// <summary>
    /// The Windows Installer Record automation interface (one row of a view), late-bound through
    /// IDispatch like <see cref="Database"/>.
    /// </summary>
    [TypeIdentifier("000C1093-0000-0000-C000-000000000046", "WindowsInstaller.Record")]
    [ComImport]
    [Guid("000C1093-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Record
    {
        /// <summary>
        /// The StringData property: the text of a field, numbered from 1.
        /// </summary>
        [DispId(1)]
        [IndexerName("StringData")]
        string this[int Field] { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}

using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace WindowsInstaller
{
    /// <summary>
    /// The Windows Installer View automation interface (a query over a database), late-bound
    /// through IDispatch like <see cref="Database"/>.
    /// </summary>
    [TypeIdentifier("000C109C-0000-0000-C000-000000000046", "WindowsInstaller.View")]
    [ComImport]
    [Guid("000C109C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface View
    {
        [DispId(1)]
        void Execute([In][MarshalAs(UnmanagedType.Interface)] Record Params = null);

        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Record Fetch();

        [DispId(4)]
        void Close();
    }
}

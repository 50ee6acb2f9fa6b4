using System;
using System.Runtime.InteropServices;

namespace WellaNor.Cdk.Tooling {
    /// <summary>
    /// Contains information about a newly created process and its primary thread.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ProcessInformation {
        /// <summary>
        /// Field order and types follow the native process information layout under sequential
        /// layout; reordering breaks marshaling.
        /// </summary>
        public IntPtr Process;
        public IntPtr Thread;
        public uint ProcessId;
        public uint ThreadId;
    }

    /// <summary>
    /// Represents SecurityAttributes security object.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SecurityAttributes {
        /// <summary>
        /// Set to the marshaled size of this struct before use.
        /// </summary>
        public int Length;
        public IntPtr SecurityDescriptor;
        /// <summary>
        /// Marshaled as a four-byte Win32 BOOL by default.
        /// </summary>
        public bool InheritHandle;
    }

    /// <summary>
    /// <para>
    /// Starting with Microsoft Windows Server 2003 and Microsoft Windows XP, the STARTUPINFO 
    /// structure and the STARTUPINFOEX structure have common members:
    /// </para>
    /// <para>
    /// Use the STARTUPINFO structure when calling the CreateProcess function.For more information 
    /// about when to use the STARTUPINFOEX structure, see the CreateProcess function.
    /// </para>
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct StartupInfo {
        /// <summary>
        /// Must be set to the marshaled size of this struct before it is passed to native code.
        /// </summary>
        public uint StructSize;
        /// <summary>
        /// Strings marshal as wide-character pointers to match the Unicode native structure.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Reserved;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Desktop;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Title;
        public uint X;
        public uint Y;
        public uint XSize;
        public uint YSize;
        public uint XCountChars;
        public uint YCountChars;
        public uint FillAttribute;
        public uint Flags;
        /// <summary>
        /// The two shorts keep the following pointer fields at their native offsets.
        /// </summary>
        public short ShowWindow;
        public short Reserved2Short;
        public IntPtr Reserved2IntPtr;
        public IntPtr StdInput;
        public IntPtr StdOutput;
        public IntPtr StdError;
    }
}

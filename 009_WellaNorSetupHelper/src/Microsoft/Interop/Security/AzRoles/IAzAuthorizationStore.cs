/*
 * Declares a COM interface, bound by GUID, that exposes only Initialize, which takes flags, a
 * policy URL as BSTR and an optional reserved VARIANT.
 */
namespace Microsoft.Interop.Security.AzRoles
{
    using System.Runtime.InteropServices;

    [ComImportAttribute()]
    [GuidAttribute("EDBD9CA9-9B82-4F6A-9E8B-98301E450F14")]
    [TypeIdentifierAttribute()]
    public interface IAzAuthorizationStore
    {
        /// <summary>
        /// Reserves the 23 preceding vtable slots so that Initialize maps to the right COM entry.
        /// </summary>
        void _VtblGap1_23();

        [DispId(1610743831)]
        void Initialize(
            [In]
            int lFlags,
            [In]
            [MarshalAs(UnmanagedType.BStr)]
            string bstrPolicyURL,
            [In, MarshalAs(UnmanagedType.Struct), Optional]
            object varReserved);
    }
}

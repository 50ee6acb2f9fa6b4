/*
 * Declares, for COM interop, the Authorization Manager collection and application interfaces, and
 * wraps the store object in a managed class that creates it by programmatic id and forwards every
 * member unchanged. The collections are enumerated through a GetEnumerator that a custom marshaler
 * turns from a COM enumerator into an IEnumerator, so foreach works over them. An application
 * reached through the store hands out scopes, tasks, roles and client contexts through the
 * interfaces declared here and in the other interop file.
 */
namespace AZROLESLib
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    // The Authorization Manager objects the security provider uses beyond those declared in
    // Interop.AzRoles.cs, with the members it calls, declared for COM interop as the ones there
    // are (interface ids and dispatch ids of the Authorization Manager type library).

    [ComImport()]
    [Guid("929B11A9-95C5-4A84-A29A-20AD42C2F16C")]
    [DefaultMember("Item")]
    public interface IAzApplications : IEnumerable
    {
        /// <summary>
        /// Read-only; the interface exposes no setter.
        /// </summary>
        int Count
        {
            [DispId(1610743809)]
            get;
        }

        /// <summary>
        /// The new modifier hides IEnumerable.GetEnumerator, so foreach calls this COM member, and
        /// EnumeratorToEnumVariantMarshaler returns its result as a managed IEnumerator.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    [ComImport()]
    [Guid("987BC7C7-B813-4D27-BEDE-6BA5AE867E95")]
    public interface IAzApplication
    {
        /// <summary>
        /// Get and set share one DispId, as a COM property's get and put do, and both marshal the
        /// name as a BStr.
        /// </summary>
        string Name
        {
            [DispId(1610743808)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1610743808)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        IAzScopes Scopes
        {
            [DispId(1610743831)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IAzTasks Tasks
        {
            [DispId(1610743839)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Every method taking varReserved marks it Optional and marshals it as a VARIANT
        /// (UnmanagedType.Struct); the name itself goes as a BStr.
        /// </summary>
        [DispId(1610743832)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAzScope OpenScope([In()][MarshalAs(UnmanagedType.BStr)] string bstrScopeName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        [DispId(1610743833)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAzScope CreateScope([In()][MarshalAs(UnmanagedType.BStr)] string bstrScopeName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        [DispId(1610743834)]
        void DeleteScope([In()][MarshalAs(UnmanagedType.BStr)] string bstrScopeName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        [DispId(1610743840)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAzTask OpenTask([In()][MarshalAs(UnmanagedType.BStr)] string bstrTaskName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        [DispId(1610743841)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAzTask CreateTask([In()][MarshalAs(UnmanagedType.BStr)] string bstrTaskName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        [DispId(1610743842)]
        void DeleteTask([In()][MarshalAs(UnmanagedType.BStr)] string bstrTaskName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        [DispId(1610743848)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAzRole OpenRole([In()][MarshalAs(UnmanagedType.BStr)] string bstrRoleName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        /// <summary>
        /// DefaultParameterValue(0) makes 0 the flag value when a caller leaves lFlags out.
        /// </summary>
        [DispId(1610743854)]
        void Submit([In()][DefaultParameterValue(0)][Optional()] int lFlags, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        /// <summary>
        /// The SID arrives as a string and lOptions as a plain int; the result comes back as an
        /// IAzClientContext interface.
        /// </summary>
        [DispId(1610743859)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAzClientContext InitializeClientContextFromStringSid([In()][MarshalAs(UnmanagedType.BStr)] string sidString, [In()] int lOptions, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);
    }

    [ComImport()]
    [Guid("B338CCAB-4C85-4388-8C0A-C58592BAD398")]
    [DefaultMember("Item")]
    public interface IAzTasks : IEnumerable
    {
        /// <summary>
        /// Same enumerator declaration as on IAzApplications, so tasks can be walked with foreach.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    [ComImport()]
    [Guid("95E0F119-13B4-4DAE-B65F-2F7D60D822E4")]
    [DefaultMember("Item")]
    public interface IAzRoles : IEnumerable
    {
        /// <summary>
        /// Same enumerator declaration as the other collections, so roles can be walked with
        /// foreach.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// The store object, created through its programmatic id; every call goes to that COM object.
    /// </summary>
    public sealed class AzAuthorizationStore : IAzAuthorizationStore
    {
        /// <summary>
        /// Passed to Type.GetTypeFromProgID with throwOnError set, so an unregistered id throws at
        /// construction instead of yielding a null type.
        /// </summary>
        private const string ProgId = "AzRoles.AzAuthorizationStore";

        /// <summary>
        /// The COM object every member forwards to; readonly and set only in the constructor.
        /// </summary>
        private readonly IAzAuthorizationStore store;

        public AzAuthorizationStore()
        {
            // Activator.CreateInstance makes the COM object, and the cast asks it for
            // IAzAuthorizationStore; a failed cast throws InvalidCastException here, before the
            // wrapper is usable.
            this.store = (IAzAuthorizationStore)Activator.CreateInstance(Type.GetTypeFromProgID(ProgId, true));
        }

        public string Description
        {
            get { return this.store.Description; }
            // Forwards without checks, so any COMException from the store reaches the caller
            // unchanged.
            set { this.store.Description = value; }
        }

        public IAzApplications Applications
        {
            // Returns the COM collection itself, not a snapshot.
            get { return this.store.Applications; }
        }

        public void Initialize(int lFlags, string bstrPolicyURL, object varReserved)
        {
            // Arguments pass through as given; the wrapper adds no defaults and no validation.
            this.store.Initialize(lFlags, bstrPolicyURL, varReserved);
        }

        public void UpdateCache(object varReserved)
        {
            this.store.UpdateCache(varReserved);
        }

        public IAzApplication OpenApplication(string bstrApplicationName, object varReserved)
        {
            // Returns the COM application interface directly, not wrapped.
            return this.store.OpenApplication(bstrApplicationName, varReserved);
        }

        public IAzApplication CreateApplication(string bstrApplicationName, object varReserved)
        {
            return this.store.CreateApplication(bstrApplicationName, varReserved);
        }

        public void DeleteApplication(string bstrApplicationName, object varReserved)
        {
            this.store.DeleteApplication(bstrApplicationName, varReserved);
        }

        public void Submit(int lFlags, object varReserved)
        {
            // Flags and reserved value go to the COM store unchanged.
            this.store.Submit(lFlags, varReserved);
        }
    }
}

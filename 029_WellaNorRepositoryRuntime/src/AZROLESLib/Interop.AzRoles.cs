/*
 * Declares managed views of COM interfaces for an authorization store and the scopes, roles and
 * tasks below it, so .NET code can call the native objects through runtime-callable wrappers. Each
 * interface is bound by its GUID, strings cross as BSTRs and loosely typed values as VARIANTs
 * boxed in object. Objects returned by one interface, such as an IAzApplication from the store or
 * an IAzRole from a scope, are the entry points to the next level down. Warning 1591 is suppressed
 * here and restored at the end because the public members carry no XML docs.
 */
#pragma warning disable 1591

namespace AZROLESLib
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    
    /// <summary>
    /// ComImport with a Guid makes the runtime query the native object for this interface id;
    /// members map to native slots in declaration order, so reordering or inserting members changes
    /// which native method a call reaches.
    /// </summary>
    [ComImport()]
    [Guid("EDBD9CA9-9B82-4F6A-9E8B-98301E450F14")]
    public interface IAzAuthorizationStore
    {
        /// <summary>
        /// Getter and setter share one DispId, the usual COM pattern for a read-write property.
        /// </summary>
        string Description
        {
            [DispId(1610743808)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1610743808)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// varReserved is marshaled as a VARIANT and marked Optional, so C# callers may leave it
        /// out; lFlags passes through as a plain 32-bit integer.
        /// </summary>
        [DispId(1610743831)]
        void Initialize([In()] int lFlags, [In()][MarshalAs(UnmanagedType.BStr)] string bstrPolicyURL, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);
        
        [DispId(1610743832)]
        void UpdateCache([In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);
        
        IAzApplications Applications
        {
            [DispId(1610743834)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The returned interface pointer is wrapped as IAzApplication; OpenApplication and
        /// CreateApplication both hand back that same wrapper type.
        /// </summary>
        [DispId(1610743835)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAzApplication OpenApplication([In()][MarshalAs(UnmanagedType.BStr)] string bstrApplicationName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        [DispId(1610743836)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAzApplication CreateApplication([In()][MarshalAs(UnmanagedType.BStr)] string bstrApplicationName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        [DispId(1610743837)]
        void DeleteApplication([In()][MarshalAs(UnmanagedType.BStr)] string bstrApplicationName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        /// <summary>
        /// DefaultParameterValue(0) together with Optional lets callers omit lFlags, in which case
        /// 0 is sent.
        /// </summary>
        [DispId(1610743842)]
        void Submit([In()][DefaultParameterValue(0)][Optional()] int lFlags, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);
    }

    [ComImport()]
    [Guid("EFF1F00B-488A-466D-AFD9-A401C5F9EEF5")]
    public interface IAzClientContext
    {
        /// <summary>
        /// The result VARIANT arrives boxed as object, so callers cast it to its concrete type;
        /// omitting the argument passes an empty string as the scope name.
        /// </summary>
        [DispId(1610743818)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetRoles([In()][MarshalAs(UnmanagedType.BStr)] string bstrScopeName = "");
    }

    [ComImport()]
    [Guid("CB94E592-2E0E-4A6C-A336-B89A6DC1E388")]
    public interface IAzTask
    {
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

        /// <summary>
        /// Typed as int rather than bool, so callers compare and assign numeric values.
        /// </summary>
        int IsRoleDefinition
        {
            [DispId(1610743820)]
            get;
            [DispId(1610743820)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// Read-only here; the VARIANT comes back as object and needs a cast before use.
        /// </summary>
        object Tasks
        {
            [DispId(1610743823)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        
        [DispId(1610743826)]
        void AddTask([In()][MarshalAs(UnmanagedType.BStr)] string bstrTask, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);
        
        [DispId(1610743833)]
        void Submit([In()][DefaultParameterValue(0)][Optional()] int lFlags, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);
    }
    
    [ComImport()]
    [Guid("78E14853-9F5E-406D-9B91-6BDBA6973510")]
    [DefaultMember("Item")]
    public interface IAzScopes : System.Collections.IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard new-enumerator id; the custom marshaler wraps the native
        /// IEnumVARIANT as an IEnumerator, and new hides IEnumerable.GetEnumerator so foreach over
        /// IAzScopes goes through this member.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
    }

    [ComImport()]
    [Guid("00E52487-E08D-4514-B62E-877D5645F5AB")]
    public interface IAzScope
    {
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

        /// <summary>
        /// Roles yields the collection interface, while OpenRole and CreateRole below return single
        /// IAzRole wrappers looked up or made by name.
        /// </summary>
        IAzRoles Roles
        {
            [DispId(1610743829)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(1610743830)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAzRole OpenRole([In()][MarshalAs(UnmanagedType.BStr)] string bstrRoleName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        [DispId(1610743831)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAzRole CreateRole([In()][MarshalAs(UnmanagedType.BStr)] string bstrRoleName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        [DispId(1610743832)]
        void DeleteRole([In()][MarshalAs(UnmanagedType.BStr)] string bstrRoleName, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);
        
        [DispId(1610743837)]
        void Submit([In()][DefaultParameterValue(0)][Optional()] int lFlags, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);
    }

    [ComImport()]
    [Guid("859E0D8D-62D7-41D8-A034-C0CD5D43FDFA")]
    public interface IAzRole
    {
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
        
        string Description
        {
            [DispId(1610743810)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1610743810)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// bstrProp is the name string sent as a BSTR; AddMember and DeleteMember below take their
        /// argument in the same form.
        /// </summary>
        [DispId(1610743816)]
        void AddTask([In()][MarshalAs(UnmanagedType.BStr)] string bstrProp, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);
        
        [DispId(1610743820)]
        void AddMember([In()][MarshalAs(UnmanagedType.BStr)] string bstrProp, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        [DispId(1610743821)]
        void DeleteMember([In()][MarshalAs(UnmanagedType.BStr)] string bstrProp, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);

        /// <summary>
        /// Members and Tasks both arrive as boxed VARIANTs with only getters, so changes go through
        /// AddMember, DeleteMember and AddTask instead.
        /// </summary>
        object Members
        {
            [DispId(1610743826)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        
        object Tasks
        {
            [DispId(1610743828)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        
        /// <summary>
        /// Same flag handling as the other Submit members: an omitted lFlags sends 0.
        /// </summary>
        [DispId(1610743831)]
        void Submit([In()][DefaultParameterValue(0)][Optional()] int lFlags, [In()][Optional()][MarshalAs(UnmanagedType.Struct)] object varReserved);
    }
}
#pragma warning restore 1591

namespace AZROLESLib
{
    using System;
    using System.Collections;

    // The Authorization Manager objects the security provider uses beyond those declared in
    // Interop.AzRoles.cs, with the members it calls. They are plain interfaces: no type library
    // identifiers are known for them here (and there is no Authorization Manager on Linux).

    public interface IAzApplications : IEnumerable
    {
        int Count { get; }
    }

    public interface IAzApplication
    {
        string Name { get; set; }

        IAzScopes Scopes { get; }

        IAzTasks Tasks { get; }

        IAzScope OpenScope(string bstrScopeName, object varReserved);

        IAzScope CreateScope(string bstrScopeName, object varReserved);

        void DeleteScope(string bstrScopeName, object varReserved);

        IAzTask OpenTask(string bstrTaskName, object varReserved);

        IAzTask CreateTask(string bstrTaskName, object varReserved);

        void DeleteTask(string bstrTaskName, object varReserved);

        IAzRole OpenRole(string bstrRoleName, object varReserved);

        IAzClientContext InitializeClientContextFromStringSid(string sidString, int lOptions, object varReserved);

        void Submit(int lFlags, object varReserved);
    }

    public interface IAzTasks : IEnumerable
    {
    }

    public interface IAzRoles : IEnumerable
    {
    }

    /// <summary>
    /// The store object, created through its programmatic id; every call goes to that COM object.
    /// </summary>
    public sealed class AzAuthorizationStore : IAzAuthorizationStore
    {
        private const string ProgId = "AzRoles.AzAuthorizationStore";

        private readonly IAzAuthorizationStore store;

        public AzAuthorizationStore()
        {
            this.store = (IAzAuthorizationStore)Activator.CreateInstance(Type.GetTypeFromProgID(ProgId, true));
        }

        public string Description
        {
            get { return this.store.Description; }
            set { this.store.Description = value; }
        }

        public IAzApplications Applications
        {
            get { return this.store.Applications; }
        }

        public void Initialize(int lFlags, string bstrPolicyURL, object varReserved)
        {
            this.store.Initialize(lFlags, bstrPolicyURL, varReserved);
        }

        public void UpdateCache(object varReserved)
        {
            this.store.UpdateCache(varReserved);
        }

        public IAzApplication OpenApplication(string bstrApplicationName, object varReserved)
        {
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
            this.store.Submit(lFlags, varReserved);
        }
    }
}

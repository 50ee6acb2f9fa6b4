// Stand-in for System.AddIn.dll's pipeline side (namespaces System.AddIn and System.AddIn.Pipeline),
// which Mono lacks: the segment attributes, ContractBase, ContractHandle and CollectionAdapters as
// the command pipeline's adapters use them. Everything runs in one application domain.
using System;
using System.AddIn.Contract;
using System.Collections;
using System.Collections.Generic;

namespace System.AddIn
{
    /// <summary>
    /// Marks an add-in class; the host finds it by this name and version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public AddInAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }

        public string Version { get; set; }
    }
}

namespace System.AddIn.Pipeline
{
    /// <summary>
    /// Marks a type in the AddInViews segment that add-ins implement.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class AddInBaseAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks an add-in-side adapter: it implements a contract and is built from an add-in view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAdapterAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a host-side adapter: it implements a host view and is built from a contract.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HostAdapterAttribute : Attribute
    {
    }

    /// <summary>
    /// Base of contract implementations: hands out and takes back lifetime tokens.
    /// </summary>
    public class ContractBase : MarshalByRefObject, IContract
    {
        private readonly HashSet<int> lifetimeTokens = new HashSet<int>();
        private int lastToken;

        public virtual int AcquireLifetimeToken()
        {
            lock (this.lifetimeTokens)
            {
                this.lifetimeTokens.Add(++this.lastToken);
                return this.lastToken;
            }
        }

        /// <summary>
        /// In this stub, revoking the last outstanding token only empties the set and triggers
        /// nothing more. The real System.AddIn ContractBase instead invokes its OnFinalRevoke
        /// method at that point, and this stub has no such method.
        /// </summary>
        public virtual void RevokeLifetimeToken(int token)
        {
            lock (this.lifetimeTokens)
            {
                if (!this.lifetimeTokens.Remove(token))
                {
                    throw new InvalidOperationException("The lifetime token " + token + " was not issued by this contract or was already revoked.");
                }
            }
        }
    }

    /// <summary>
    /// Holds a lifetime token on a contract until disposed.
    /// </summary>
    public class ContractHandle : IDisposable
    {
        private readonly int token;
        private bool disposed;

        public ContractHandle(IContract contract)
        {
            if (contract == null)
            {
                throw new ArgumentNullException("contract");
            }

            this.Contract = contract;
            this.token = contract.AcquireLifetimeToken();
        }

        public IContract Contract { get; }

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.disposed = true;
                this.Contract.RevokeLifetimeToken(this.token);
            }
        }
    }

    /// <summary>
    /// Turns lists into list contracts and back; each item is converted as it is read or written.
    /// </summary>
    public static class CollectionAdapters
    {
        public static IList<TView> ToIList<TContract, TView>(IListContract<TContract> collection, Converter<TContract, TView> contractViewAdapter, Converter<TView, TContract> viewContractAdapter)
        {
            return collection == null ? null : new ContractListAdapter<TContract, TView>(collection, contractViewAdapter, viewContractAdapter);
        }

        public static IListContract<TContract> ToIListContract<TView, TContract>(IList<TView> collection, Converter<TView, TContract> viewContractAdapter, Converter<TContract, TView> contractViewAdapter)
        {
            return collection == null ? null : new ListContractAdapter<TView, TContract>(collection, viewContractAdapter, contractViewAdapter);
        }

        private sealed class ListContractAdapter<TView, TContract> : ContractBase, IListContract<TContract>
        {
            private readonly IList<TView> list;
            private readonly Converter<TView, TContract> toContract;
            private readonly Converter<TContract, TView> toView;

            public ListContractAdapter(IList<TView> list, Converter<TView, TContract> toContract, Converter<TContract, TView> toView)
            {
                this.list = list;
                this.toContract = toContract;
                this.toView = toView;
            }

            public void Add(TContract item) => this.list.Add(this.toView(item));

            public void Clear() => this.list.Clear();

            public void Insert(int index, TContract item) => this.list.Insert(index, this.toView(item));

            public void RemoveAt(int index) => this.list.RemoveAt(index);

            public TContract GetItem(int index) => this.toContract(this.list[index]);

            public void SetItem(int index, TContract value) => this.list[index] = this.toView(value);

            public int GetCount() => this.list.Count;

            public bool GetIsReadOnly() => this.list.IsReadOnly;
        }

        private sealed class ContractListAdapter<TContract, TView> : IList<TView>
        {
            private readonly IListContract<TContract> contract;
            private readonly Converter<TContract, TView> toView;
            private readonly Converter<TView, TContract> toContract;
            private readonly ContractHandle handle;

            public ContractListAdapter(IListContract<TContract> contract, Converter<TContract, TView> toView, Converter<TView, TContract> toContract)
            {
                this.contract = contract;
                this.toView = toView;
                this.toContract = toContract;
                this.handle = new ContractHandle(contract);
            }

            public TView this[int index]
            {
                get { return this.toView(this.contract.GetItem(index)); }
                set { this.contract.SetItem(index, this.toContract(value)); }
            }

            public int Count => this.contract.GetCount();

            public bool IsReadOnly => this.contract.GetIsReadOnly();

            public void Add(TView item) => this.contract.Add(this.toContract(item));

            public void Clear() => this.contract.Clear();

            public void Insert(int index, TView item) => this.contract.Insert(index, this.toContract(item));

            public void RemoveAt(int index) => this.contract.RemoveAt(index);

            public int IndexOf(TView item)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (EqualityComparer<TView>.Default.Equals(this[i], item))
                    {
                        return i;
                    }
                }

                return -1;
            }

            public bool Contains(TView item) => this.IndexOf(item) >= 0;

            public bool Remove(TView item)
            {
                int index = this.IndexOf(item);
                if (index < 0)
                {
                    return false;
                }

                this.RemoveAt(index);
                return true;
            }

            public void CopyTo(TView[] array, int arrayIndex)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    array[arrayIndex + i] = this[i];
                }
            }

            public IEnumerator<TView> GetEnumerator()
            {
                for (int i = 0; i < this.Count; i++)
                {
                    yield return this[i];
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        }
    }
}

// Stand-in for System.AddIn.Contract.dll (the add-in pipeline's contract types), which Mono lacks.
// Kept in this one System.AddIn assembly: IContract with its lifetime tokens, IListContract<T>, and
// the [AddInContract] and [QualificationData] attributes.
using System;

namespace System.AddIn.Contract
{
    /// <summary>
    /// Base of every contract: the owner of a contract counts the handles that keep it alive.
    /// </summary>
    public interface IContract
    {
        int AcquireLifetimeToken();

        void RevokeLifetimeToken(int token);
    }

    /// <summary>
    /// A list passed across the pipeline boundary.
    /// </summary>
    public interface IListContract<T> : IContract
    {
        void Add(T item);

        void Clear();

        void Insert(int index, T item);

        void RemoveAt(int index);

        T GetItem(int index);

        void SetItem(int index, T value);

        int GetCount();

        bool GetIsReadOnly();
    }
}

namespace System.AddIn.Pipeline
{
    /// <summary>
    /// Marks an interface in the Contracts segment as a contract.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class AddInContractAttribute : Attribute
    {
    }

    /// <summary>
    /// A name/value pair a pipeline segment or add-in declares about itself; the host reads it
    /// from AddInToken.QualificationData.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
    public sealed class QualificationDataAttribute : Attribute
    {
        public QualificationDataAttribute(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}

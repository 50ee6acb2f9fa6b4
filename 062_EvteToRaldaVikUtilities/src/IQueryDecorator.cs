/*
 * Declares a contract that runs a supplied function and returns its result of type T.
 */
namespace EvteTo.RaldaVik.Utilities
{
    using System;

    public interface IQueryDecorator<T>
    {
        T Execute(Func<T> action);
    }
}

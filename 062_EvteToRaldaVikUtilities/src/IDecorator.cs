/*
 * Declares a contract for running a command of type T, without returning anything.
 */
namespace EvteTo.RaldaVik.Utilities
{
    public interface IDecorator<T>
    {
        void Execute(T command);
    }
}

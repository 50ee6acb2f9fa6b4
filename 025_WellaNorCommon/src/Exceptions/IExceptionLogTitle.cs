/*
 * Declares one read-only LogTitle string property for implementing types to expose.
 */
namespace WellaNor.Common.Exceptions
{
    public interface IExceptionLogTitle
    {
        string LogTitle { get; }
    }
}

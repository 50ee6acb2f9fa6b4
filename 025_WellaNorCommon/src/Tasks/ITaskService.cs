/*
 * Declares the Start and Stop pair that the agent, tracker and execution service interfaces
 * extend.
 */
namespace WellaNor.Common.Tasks
{
    public interface ITaskService
    {
        void Start();
        void Stop();
    }
}

/*
 * Declares a single queuing call with the shape of ThreadPool.QueueUserWorkItem.
 */
using System.Threading;

namespace WellaNor.Common.Tasks
{
    public interface IThreadPool
    {
        void QueueUserWorkItem(WaitCallback callback);
    }
}

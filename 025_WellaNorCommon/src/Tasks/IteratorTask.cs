/*
 * Task whose work is written as an iterator over IAsyncResult. BeginExecute runs it through
 * Asynchronous, using the IThreadPool taken from the service provider, and EndExecute waits for it
 * to finish.
 */
using System;
using System.Collections.Generic;

namespace WellaNor.Common.Tasks
{
    [Serializable]
    public abstract class IteratorTask : Task
    {
        protected abstract IEnumerable<IAsyncResult> Execute(IServiceProvider serviceProvider);

        public override IAsyncResult BeginExecute(IServiceProvider serviceProvider, AsyncCallback asyncCallback, object asyncState)
        {
            return Asynchronous.BeginExecute((IThreadPool) serviceProvider.GetService(typeof (IThreadPool)), Execute(serviceProvider), asyncCallback, asyncState);
        }

        public override void EndExecute(IAsyncResult asyncResult)
        {
            Asynchronous.EndExecute(asyncResult);
        }
    }
}

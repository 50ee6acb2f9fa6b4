/*
 * Resource manager backed by SqlTaskDatabase, which holds handler registrations and resource
 * requests. A handler waits for work with BeginSatisfyRequest, which records the pending call,
 * checks the database once and starts a timeout timer. Changes to requests, and removal of a
 * handler, call PulseAll, which completes every pending call so that the waiting handler calls
 * EndSatisfyRequest and queries the database again. The in-memory dictionary only maps handler ids
 * to their pending calls, under SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.Transactions;

namespace WellaNor.Common.Tasks
{
    public class SqlResourceManager : IResourceManager
    {
        public SqlResourceManager(SqlTaskDatabase sqlTaskDatabase, ITimerService timerService)
        {
            _sqlTaskDatabase = sqlTaskDatabase;
            _timerService = timerService;
        }

        private object SyncRoot
        {
            get { return _syncRoot; }
        }

        public void RegisterHandler(Guid requestHandlerId, Resource[] resources)
        {
            _sqlTaskDatabase.RegisterHandler(requestHandlerId, resources);
        }

        public void UnregisterHandler(Guid requestHandlerId)
        {
            _sqlTaskDatabase.UnregisterHandler(requestHandlerId);
            PulseAll();
        }

        public void AddRequest(Guid requestId, ResourceRequest[] resources)
        {
            _sqlTaskDatabase.AddRequest(requestId, resources);
            PulseAll();
        }

        public void RemoveRequest(Guid requestId)
        {
            _sqlTaskDatabase.RemoveRequest(requestId);
            PulseAll();
        }

        public bool DoRequestResourcesExist(Guid requestId)
        {
            return _sqlTaskDatabase.DoRequestResourcesExist(requestId);
        }

        public IAsyncResult BeginSatisfyRequest(Guid requestHandlerId, TimeSpan timeoutInterval, AsyncCallback asyncCallback, object asyncState)
        {
            var satisfyRequestAsyncResult = new SatisfyRequestAsyncResult(requestHandlerId, asyncCallback, asyncState);
            lock (SyncRoot)
            {
                // Keyed by handler id, so a second call for the same handler replaces the first
                // one in the map.
                _outstandingSatisfyCalls[requestHandlerId] = satisfyRequestAsyncResult;
            }

            try
            {
                Guid? requestId;
                // The scope is disposed without Complete, so database work inside it is rolled
                // back; this call only tests whether a request can be satisfied right now.
                using (var transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew))
                {
                    requestId = SatisfyRequest(requestHandlerId);
                }
                if (requestId.HasValue)
                {
                    satisfyRequestAsyncResult.CompleteSynchronously();
                }
                // Wakes the call after timeoutInterval even when no pulse comes. For 30 seconds,
                // the timer is due at UtcNow plus 30 s, and an AddRequest after 5 s would wake the
                // call earlier.
                _timerService.BeginTimer(_timerService.UtcNow.Add(timeoutInterval),
                                         delegate(IAsyncResult asyncResult)
                                             {
                                                 _timerService.EndTimer(asyncResult);
                                                 satisfyRequestAsyncResult.CompleteAsynchronously(_timerService);
                                             },
                                         null);
            }
            catch (Exception e)
            {
                // Errors from the database or the timer complete the call synchronously with the
                // exception.
                satisfyRequestAsyncResult.CompleteSynchronously(e);
            }
            return satisfyRequestAsyncResult;
        }

        public Guid? EndSatisfyRequest(IAsyncResult asyncResult)
        {
            var myAsyncResult = (SatisfyRequestAsyncResult) asyncResult;
            // Waits for the wake-up, whether it came from a pulse, a timeout or immediate success,
            // then drops the pending entry and queries again; the returned id is null when nothing
            // matched.
            myAsyncResult.WaitForResultAndCheckForException();
            lock (SyncRoot)
            {
                _outstandingSatisfyCalls.Remove(myAsyncResult.RequestHandlerId);
            }
            return SatisfyRequest(myAsyncResult.RequestHandlerId);
        }

        private Guid? SatisfyRequest(Guid requestHandlerId)
        {
            return _sqlTaskDatabase.SatisfyRequest(requestHandlerId);
        }

        public void PulseAll()
        {
            Dictionary<Guid, SatisfyRequestAsyncResult> outstandingSatisfyCalls;
            lock (SyncRoot)
            {
                // Swaps in a fresh dictionary under the lock, so calls registered during the loop
                // wait for the next pulse, and completions run without holding SyncRoot.
                outstandingSatisfyCalls = _outstandingSatisfyCalls;
                _outstandingSatisfyCalls = new Dictionary<Guid, SatisfyRequestAsyncResult>();
            }
            // Suppress keeps the completion work out of any ambient transaction the caller has
            // open.
            using (var transactionScope = new TransactionScope(TransactionScopeOption.Suppress))
            {
                foreach (SatisfyRequestAsyncResult satisfyRequestAsyncResult in outstandingSatisfyCalls.Values)
                {
                    satisfyRequestAsyncResult.CompleteAsynchronously(_timerService);
                }
                transactionScope.Complete();
            }
        }

        class SatisfyRequestAsyncResult : AsyncResult
        {
            public readonly Guid RequestHandlerId;

            public SatisfyRequestAsyncResult(Guid requestHandlerId, AsyncCallback asyncCallback, object asyncState) : base(asyncCallback, asyncState)
            {
                RequestHandlerId = requestHandlerId;
            }

            public new void CompleteAsynchronously(IThreadPool threadPool)
            {
                base.CompleteAsynchronously(threadPool);
            }

            public void CompleteSynchronously(Exception e)
            {
                Exception = e;
                base.CompleteSynchronously();
            }

            public new void CompleteSynchronously()
            {
                base.CompleteSynchronously();
            }

            public new void WaitForResultAndCheckForException()
            {
                base.WaitForResultAndCheckForException();
            }
        }

        private readonly object _syncRoot = new object();
        private Dictionary<Guid, SatisfyRequestAsyncResult> _outstandingSatisfyCalls = new Dictionary<Guid, SatisfyRequestAsyncResult>();
        private readonly SqlTaskDatabase _sqlTaskDatabase;
        private readonly ITimerService _timerService;
    }
}

/*
 * Runs iterator methods as asynchronous code: each yield returns an IAsyncResult whose completion
 * resumes the iterator. BeginExecute wraps the enumerator in a MyAsyncResult, and ExecuteNextStep
 * advances it one MoveNext at a time. The iterator starts each operation with Callback as the
 * callback and State as the state, and Callback queues the next step on the thread pool. When
 * MoveNext returns false or throws, the enumerator is disposed and the MyAsyncResult is completed
 * with any exception; EndExecute waits for that completion. Per-thread fields track the step in
 * progress, so Result and State work inside the iterator body.
 */
using System;
using System.Collections.Generic;

namespace WellaNor.Common.Tasks
{
    public static class Asynchronous
    {
        [ThreadStatic]
        static MyAsyncResult _myAsyncResult;
        [ThreadStatic]
        static Queue<MyAsyncResult> _queuedNextSteps;
        /// <summary>
        /// An empty sequence: its first MoveNext returns false, so running it completes at once.
        /// </summary>
        public static readonly IEnumerable<IAsyncResult> DoNothing = new IAsyncResult[0];

        public static void ExecuteAsynchronously(this IThreadPool threadPool, IEnumerable<IAsyncResult> asynchronousCode)
        {
            // Fire and forget: the completion callback only calls EndExecute.
            BeginExecute(threadPool, asynchronousCode, asyncResult => EndExecute(asyncResult), null);
        }

        public static IAsyncResult BeginExecute(this IThreadPool threadPool, IEnumerable<IAsyncResult> asynchronousCode, AsyncCallback asyncCallback, object asyncState)
        {
            var asyncResult = new MyAsyncResult(threadPool, asynchronousCode.GetEnumerator(), null, asyncCallback, asyncState);
            // Unlike the overload below, this one runs the first step on a pool thread rather than
            // the caller's thread, and the initial Result is null.
            threadPool.QueueUserWorkItem(param0 => ExecuteNextStep(asyncResult));
            return asyncResult;
        }

        public static IAsyncResult BeginExecute(IThreadPool threadPool, IEnumerable<IAsyncResult> asynchronousCode, object asynchronousState, AsyncCallback asyncCallback, object asyncState)
        {
            var asyncResult = new MyAsyncResult(threadPool, asynchronousCode.GetEnumerator(), asynchronousState, asyncCallback, asyncState);
            // Runs the first step synchronously on the calling thread, up to the iterator's first
            // yield.
            ExecuteNextStep(asyncResult);
            return asyncResult;
        }

        public static object EndExecute(IAsyncResult asyncResult)
        {
            var myAsyncResult = (MyAsyncResult) asyncResult;
            myAsyncResult.WaitForResultAndCheckForException();
            return myAsyncResult.AsynchronousCodeState;
        }

        public static T EndExecute<T>(IAsyncResult asyncResult)
        {
            return (T) EndExecute(asyncResult);
        }

        static void ExecuteNextStep(MyAsyncResult myAsyncResult)
        {
            if (_queuedNextSteps == null)
            {
                _queuedNextSteps = new Queue<MyAsyncResult>();
            }

            _queuedNextSteps.Enqueue(myAsyncResult);

            // Prevents recursion
            if (_myAsyncResult != null)
            {
                // The thread that is already processing will pick-up this work we have Equeued
                return;
            }

            do
            {
                // On first entry the queue holds only the item just enqueued; later passes take
                // steps that were enqueued by code running inside MoveNext.
                myAsyncResult = _queuedNextSteps.Dequeue();
                bool isDone = false;
                Exception e = null;
                try
                {
                    _myAsyncResult = myAsyncResult;

                    // The lock keeps two threads from advancing the same iterator at once.
                    lock (myAsyncResult)
                    {
                        isDone = !myAsyncResult.Enumerator.MoveNext();
                    }
                }
                catch (Exception ex)
                {
                    e = ex;
                    isDone = true;
                }
                finally
                {
                    _myAsyncResult = null;
                }

                if (isDone)
                {
                    try
                    {
                        // A failure while disposing replaces any exception from MoveNext.
                        myAsyncResult.Enumerator.Dispose();
                    }
                    catch (Exception exception)
                    {
                        e = exception;
                    }

                    myAsyncResult.Complete(e);
                }
            } while (_queuedNextSteps.Count > 0);
        }

        public static void Callback(IAsyncResult asyncResult)
        {
            var myAsyncResult = (MyAsyncResult) asyncResult.AsyncState;
            myAsyncResult.ThreadPool.QueueUserWorkItem(param0 => ExecuteNextStep(myAsyncResult));
        }

        public static object State
        {
            get { return _myAsyncResult; }
        }

        public static object Result
        {
            get { return _myAsyncResult.AsynchronousCodeState; }
            set { _myAsyncResult.AsynchronousCodeState = value; }
        }

        class MyAsyncResult : AsyncResult
        {
            public readonly IEnumerator<IAsyncResult> Enumerator;
            public readonly IThreadPool ThreadPool;
            public object AsynchronousCodeState;

            public MyAsyncResult(IThreadPool threadPool, IEnumerator<IAsyncResult> enumerator, object asynchronousCodeState, AsyncCallback asyncCallback, object asyncState) : base(asyncCallback, asyncState)
            {
                ThreadPool = threadPool;
                Enumerator = enumerator;
                AsynchronousCodeState = asynchronousCodeState;
            }

            public void Complete(Exception e)
            {
                Exception = e;
                CompleteAsynchronously(ThreadPool);
            }

            public new void WaitForResultAndCheckForException()
            {
                base.WaitForResultAndCheckForException();
            }
        }
    }
}

/*
 * Reruns a unit of work while it fails with a retryable transaction error, and also serves as the
 * exception that signals such a retry. Each RetryIfNecessary overload loops over its delegate.
 * When the delegate throws, IsRetryNeeded decides whether to rethrow at once or hand over to
 * DelayOrRethrow, which counts the attempt, sleeps, logs a debug trace and lets the loop go round
 * again. IsTimeoutOrDeadlock walks the inner-exception chain for the deadlock or timeout numbers
 * or a TimeoutException. Once the count reaches the limit, the last failure is wrapped in a new
 * RetryTransactionException, logged and thrown.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;
using System.Transactions;
using WellaNor.Common.Tracking;

namespace WellaNor.Common.Exceptions
{
    public class RetryTransactionException : Exception
    {
        /// <summary>
        /// Code inside the delegate can throw this to ask for another attempt, since IsRetryNeeded
        /// treats any RetryTransactionException as retryable.
        /// </summary>
        public RetryTransactionException(Exception innerException)
            : base(Resources.TransactionRetried, innerException)
        { }

        /// <summary>
        /// Used only by DelayOrRethrow to report that the retry limit was reached; the count is
        /// formatted into the message.
        /// </summary>
        private RetryTransactionException(Exception innerException, int retryCount) :
            base(string.Format(Resources.TransactionRetryExceeded, retryCount), innerException) 
        { }
        
        /// <summary>
        /// DelayOrRethrow throws when the counter reaches this value, so the delegate runs at most
        /// 40 times.
        /// </summary>
        private const int _maxRetries = 40;
        private const int _deadlock = 1205;
        private const int _timeout = -2;

        /// <summary>
        /// Determines if the exception e, or any of a series of inner exceptions contained
        /// within e are timeout or deadlock exceptions.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsTimeoutOrDeadlock(Exception e)
        {
            if (null == e) return false;

            SqlException sqlException = e as SqlException;
            if (null != sqlException)
            {
                if (_deadlock == sqlException.Number || _timeout == sqlException.Number) return true;
            }

            // Checks this level and the next for TimeoutException, then walks the series of inner
            // exceptions.
            if (e is TimeoutException || (null != e.InnerException && (e.InnerException is TimeoutException)))
            {
                return true;
            }

            // Recurses into the next inner exception; for example, a TransactionAbortedException
            // wrapping a SqlException numbered 1205 returns true on the second call.
            return IsTimeoutOrDeadlock(e.InnerException);
        }

        public static void RetryIfNecessary(Action action)
        {
            int retryCounter = 0;
            while (true)
            {
                try
                {
                    action.Invoke();
                    break;
                }
                catch (Exception ex)
                {
                    if (!IsRetryNeeded(ex))
                    {
                        // The bare throw keeps the original stack trace for errors that are not
                        // retryable.
                        throw;
                    }
                    DelayOrRethrow(ref retryCounter, ex);
                }
            }
        }

        public static void RetryIfNecessary(Action<object[]> functionToCall, object[] functionParameters)
        {
            int retryCounter = 0;
            while (true)
            {
                try
                {
                    functionToCall.Invoke(functionParameters);
                    break;
                }
                catch (Exception ex)
                {
                    if (!IsRetryNeeded(ex))
                    {
                        throw;
                    }
                    DelayOrRethrow(ref retryCounter, ex);
                }
            }
        }

        public static TResult RetryIfNecessary<TResult>(Func<TResult> action)
        {
            int retryCounter = 0;
            while (true)
            {
                try
                {
                    return action.Invoke();
                }
                catch (Exception ex)
                {
                    if (!IsRetryNeeded(ex))
                    {
                        throw;
                    }
                    DelayOrRethrow(ref retryCounter, ex);
                }
            }
        }

        public static TResult RetryIfNecessary<TResult>(Func<object[], TResult> action, object[] functionParameters)
        {
            int retryCounter = 0;
            while (true)
            {
                try
                {
                    return action.Invoke(functionParameters);
                }
                catch (Exception ex)
                {
                    if (!IsRetryNeeded(ex))
                    {
                        throw;
                    }
                    DelayOrRethrow(ref retryCounter, ex);
                }
            }
        }

        /// <summary>
        /// An exception is retryable if it is itself a RetryTransactionException, or a
        /// TransactionException (TransactionAbortedException included) whose chain holds a deadlock
        /// or timeout. A bare SqlException deadlock that is not wrapped in a TransactionException
        /// is rethrown.
        /// </summary>
        private static bool IsRetryNeeded(Exception exception)
        {
            if (exception is RetryTransactionException)
            {
                return true;
            }
            if ((exception is TransactionAbortedException || exception is TransactionException) && 
                IsTimeoutOrDeadlock(exception))
            {
                return true;
            }
            return false;

        }

        private static void DelayOrRethrow(ref int retryCounter, Exception exception)
        {
            // The counter is incremented before the test: the first failure makes it 1 and leads
            // to a one-second sleep, while the 40th failure throws instead, after 39 retries. The
            // thrown exception is a RetryTransactionException, so an enclosing RetryIfNecessary
            // would treat it as retryable.
            if (++retryCounter >= _maxRetries)
            {
                var retryManagerException = new RetryTransactionException(exception, retryCounter);
                Logs.WriteException(retryManagerException.Message, retryManagerException);
                throw retryManagerException;
            }

            Thread.Sleep(_retrySleepTimeout);

            // Captures the current stack with file information, so the debug log shows where the
            // retry came from.
            StackTrace stackTrace = new StackTrace(true);
            string messageRetry = string.Format(Resources.RetryingTransactionRetry, retryCounter);
            string message = string.Format("{0}=====> {1}:{2} {3}{4}{5}==> {6}:{7}", 
                Environment.NewLine, messageRetry, Environment.NewLine, Environment.NewLine, stackTrace.ToString(), 
                Environment.NewLine, Resources.RetryingTransactionExceptionDetails, Environment.NewLine);
            Logs.WriteDebug(message, exception, "");
        }

        private static TimeSpan _retrySleepTimeout = TimeSpan.FromSeconds(1);

    }
}

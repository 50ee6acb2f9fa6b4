/*
 * Runs an asynchronous operation repeatedly until it succeeds, its attempts run out, or it throws
 * an exception the caller does not want retried. The four shorter overloads only choose a retry
 * condition and then hand off to one of two core loops, one for operations returning a value and
 * one for operations returning none. The type-based overloads build the condition from TException,
 * and the others pass null, which the loops treat as "retry everything". Between attempts each
 * loop writes two info lines through Logs and waits retryInterval; the last failure propagates to
 * the caller unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using WellaNor.Common.Tracking;

namespace WellaNor.Common.Utils
{
    /// <summary>
    /// Provides helper utilities for asynchronous retries
    /// </summary>
    public static class TaskRetryHelper
    {
        /// <summary>
        /// Retries an asynchronous task for a specified number of times if the exception is of the specified exception type
        /// </summary>
        /// <typeparam name="TResult">The return type of the operation</typeparam> 
        /// <typeparam name="TException">The type of the Exception to retry for</typeparam>
        /// <param name="operation">The operation to execute</param>
        /// <param name="maxRetries">The maximum number of times the execute the operation</param>
        /// <param name="retryInterval">The amount of time between retries</param>
        /// <returns>A task with the return value of the async operation</returns> 
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static async Task<TResult> RetryAsyncOperationOnException<TResult, TException>(Func<Task<TResult>> operation, int maxRetries, TimeSpan retryInterval)
            where TException : Exception
        {
            // The condition uses "is", so exceptions derived from TException are retried too; any
            // other exception is rethrown the first time it occurs.
            return await TaskRetryHelper.RetryAsyncOperation(operation,
                maxRetries,
                retryInterval,
                ex => ex is TException);
        }

        /// <summary>
        /// Retries an asynchronous task for a specified number of times if the exception is of the specified exception type
        /// </summary>
        /// <typeparam name="TException">The type of the Exception to retry for</typeparam>
        /// <param name="operation">The operation to execute</param>
        /// <param name="maxRetries">The maximum number of times the execute the operation</param>
        /// <param name="retryInterval">The amount of time between retries</param>
        /// <returns>A task representing the asynchronous part of the method</returns> 
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static async Task RetryAsyncOperationOnException<TException>(Func<Task> operation, int maxRetries, TimeSpan retryInterval)
            where TException : Exception
        {
            // Uses the same type-based condition as the overload above, routed to the loop for
            // operations that return no value.
            await TaskRetryHelper.RetryAsyncOperation(operation,
                maxRetries,
                retryInterval,
                ex => ex is TException);
        }

        /// <summary>
        /// Retries an asynchronous task for a specified number of times
        /// </summary>
        /// <typeparam name="TResult">The return type of the operation</typeparam> 
        /// <param name="operation">The operation to execute</param>
        /// <param name="maxRetries">The maximum number of times the execute the operation</param>
        /// <param name="retryInterval">The amount of time between retries</param>
        /// <returns>A task with the return value of the async operation</returns> 
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static async Task<TResult> RetryAsyncOperation<TResult>(Func<Task<TResult>> operation, int maxRetries, TimeSpan retryInterval)
        {
            // The core loop replaces this null condition with one that accepts every exception.
            return await TaskRetryHelper.RetryAsyncOperation(operation, maxRetries, retryInterval, null);
        }

        /// <summary>
        /// Retries an asynchronous task for a specified number of times
        /// </summary>
        /// <param name="operation">The operation to execute</param>
        /// <param name="maxRetries">The maximum number of times the execute the operation</param>
        /// <param name="retryInterval">The amount of time between retries</param>
        /// <returns>A task representing the asynchronous part of the method</returns> 
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static async Task RetryAsyncOperation(Func<Task> operation, int maxRetries, TimeSpan retryInterval)
        {
            // Null means every exception is retried until the attempts run out.
            await TaskRetryHelper.RetryAsyncOperation(operation, maxRetries, retryInterval, null);
        }

        /// <summary>
        /// Retries an asynchronous task for a specified number of times if the exception is retryable
        /// </summary>
        /// <typeparam name="TResult">The return type of the operation</typeparam> 
        /// <param name="operation">The operation to execute</param>
        /// <param name="maxRetries">The maximum number of times the execute the operation</param>
        /// <param name="retryInterval">The amount of time between retries</param>
        /// <param name="retryCondition">A function that takes an Exception and determines if the operation should be retried</param>
        /// <returns>A task with the return value of the async operation</returns> 
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static async Task<TResult> RetryAsyncOperation<TResult>(Func<Task<TResult>> operation, int maxRetries, TimeSpan retryInterval, Func<Exception, bool> retryCondition)
        {
            // With no condition every exception counts as retryable, so only the attempt count
            // ends the loop.
            if (retryCondition == null)
            {
                retryCondition = exception => true;
            }
            // maxRetries is the total number of attempts, not the number of extra ones; zero or a
            // negative value still runs the operation once.
            int retries = maxRetries > 0 ? maxRetries : 1;

            while (true)
            {
                try
                {
                    // Decrementing before the call leaves retries equal to the attempts remaining
                    // after this one. With maxRetries = 3, attempt 1 leaves 2, attempt 2 leaves 1,
                    // and attempt 3 leaves 0, so its failure is rethrown: three runs with two
                    // delays.
                    retries -= 1;
                    return await operation().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // The && order means the condition is not evaluated once no attempts remain.
                    if (retries > 0 && retryCondition(ex))
                    {
                        // Log lines are written only for failures that will be retried; the second
                        // line reports the attempts left and the wait.
                        Logs.WriteInfoFormatted(CommonStrings.RetryErrorMessage, ex.Message, Environment.NewLine, ex);
                        Logs.WriteInfoFormatted(CommonStrings.RetryingMessage, retries, retryInterval);
                    }
                    else
                    {
                        // The bare throw rethrows the caught exception with its original stack
                        // trace.
                        throw;
                    }
                }

                // Only a retryable failure reaches this point, because success returns and any
                // other failure throws from inside the loop.
                await Task.Delay(retryInterval);
            }
        }

        /// <summary>
        /// Retries an asynchronous task for a specified number of times if the exception is retryable
        /// </summary>
        /// <param name="operation">The operation to execute</param>
        /// <param name="maxRetries">The maximum number of times the execute the operation</param>
        /// <param name="retryInterval">The amount of time between retries</param>
        /// <param name="retryCondition">A function that takes an Exception and determines if the operation should be retried</param>
        /// <returns>A task representing the asynchronous part of the method</returns> 
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static async Task RetryAsyncOperation(Func<Task> operation, int maxRetries, TimeSpan retryInterval, Func<Exception, bool> retryCondition)
        {
            // Same loop as the generic version, except that the operation returns no value.
            if (retryCondition == null)
            {
                retryCondition = exception => true;
            }
            int retries = maxRetries > 0 ? maxRetries : 1;

            while (true)
            {
                try
                {
                    retries -= 1;
                    // The await is inside the try, so a faulted or throwing operation is caught
                    // below; the return that follows ends the loop on the first success.
                    await operation().ConfigureAwait(false);
                    return;
                }
                catch (Exception ex)
                {
                    if (retries > 0 && retryCondition(ex))
                    {
                        Logs.WriteInfoFormatted(CommonStrings.RetryErrorMessage, ex.Message, Environment.NewLine, ex);
                        Logs.WriteInfoFormatted(CommonStrings.RetryingMessage, retries, retryInterval);
                    }
                    else
                    {
                        throw;
                    }
                }

                // As in the generic loop, the wait happens only between a retryable failure and
                // the next attempt.
                await Task.Delay(retryInterval);
            }
        }
    }
}

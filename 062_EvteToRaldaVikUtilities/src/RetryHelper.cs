#region Using Directives

using System;
using System.Threading;

#endregion

namespace EvteTo.RaldaVik.Utilities
{
	/// <summary>
	///   Runs an operation up to a number of attempts, waiting between them. Each failure raises
	///   <see cref="OnError" />; each new attempt after a failure raises <see cref="OnRetry" />.
	///   When the last attempt fails, its exception is thrown to the caller.
	/// </summary>
	public sealed class RetryHelper : IDisposable
	{
		#region Events

		/// <summary>
		///   Raised when an attempt fails.
		/// </summary>
		public event EventHandler<RetryEventArgs> OnError;

		/// <summary>
		///   Raised before an attempt that follows a failed one.
		/// </summary>
		public event EventHandler<RetryEventArgs> OnRetry;

		#endregion

		#region Public Methods

		/// <summary>
		///   Runs the action.
		/// </summary>
		/// <param name="action"> The action. </param>
		/// <param name="attempts"> The number of attempts (at least one is made). </param>
		/// <param name="retryInterval"> The wait between attempts. </param>
		public void Run(Action action, int attempts, TimeSpan retryInterval)
		{
			this.Run<object>(() =>
			{
				action();
				return null;
			}, attempts, retryInterval);
		}

		/// <summary>
		///   Runs the function and returns the result of the first attempt that succeeds.
		/// </summary>
		/// <typeparam name="T"> The result type. </typeparam>
		/// <param name="action"> The function. </param>
		/// <param name="attempts"> The number of attempts (at least one is made). </param>
		/// <param name="retryInterval"> The wait between attempts. </param>
		/// <returns> The function result. </returns>
		public T Run<T>(Func<T> action, int attempts, TimeSpan retryInterval)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}

			for (int attempt = 1; ; attempt++)
			{
				try
				{
					return action();
				}
				catch (Exception exception)
				{
					this.Raise(this.OnError, exception, attempt);
					if (attempt >= attempts)
					{
						throw;
					}
				}

				Thread.Sleep(retryInterval);
				this.Raise(this.OnRetry, null, attempt);
			}
		}

		/// <summary>
		///   Detaches the event handlers.
		/// </summary>
		public void Dispose()
		{
			this.OnError = null;
			this.OnRetry = null;
		}

		#endregion

		#region Methods

		private void Raise(EventHandler<RetryEventArgs> handler, Exception error, int retry)
		{
			if (handler != null)
			{
				handler(this, new RetryEventArgs { Error = error, Retry = retry });
			}
		}

		#endregion
	}
}

using System;

namespace EvteTo.RaldaVik.Utilities
{
	/// <summary>
	///   The decorator helper.
	/// </summary>
	public static class DecoratorHelper
	{
		#region Public Methods

		/// <summary>
		///   Gets the retry decorator.
		/// </summary>
		/// <param name="attempts"> </param>
		/// <param name="retryInterval"> The retry interval. </param>
		/// <returns> The <see cref="IDecorator{T}" /> . </returns>
		public static IDecorator<Action> GetRetryDecorator(int attempts, TimeSpan retryInterval)
		{
			// Retries wrap the plain action invoker, so with no callbacks the failures are not
			// observed by the caller.
			return new CommandRetryDecorator<Action>(new ActionDecorator(), attempts, retryInterval);
		}

		/// <summary>
		///   Gets the retry decorator.
		/// </summary>
		/// <param name="attempts"> </param>
		/// <param name="retryInterval"> The retry interval. </param>
		/// <param name="errorAction"> The error action. </param>
		/// <param name="retryAction"> The retry action. </param>
		/// <returns> The <see cref="IDecorator{T}" /> . </returns>
		public static IDecorator<Action> GetRetryDecorator(int attempts, TimeSpan retryInterval, Action<RetryEventArgs> errorAction, Action<RetryEventArgs> retryAction)
		{
			return new CommandRetryDecorator<Action>(new ActionDecorator(), attempts, retryInterval, errorAction, retryAction);
		}

		/// <summary>
		///   Gets the progress decorator.
		/// </summary>
		/// <param name="progressManager"> The progress manager. </param>
		/// <param name="key"> The key. </param>
		/// <returns> IDecorator of action. </returns>
		public static IDecorator<Action> GetProgressDecorator(ProgressManager progressManager, object key)
		{
			return new CommandProgressDecorator<Action>(new ActionDecorator(), progressManager, key);
		}

		/// <summary>
		///   Decorates the with progress.
		/// </summary>
		/// <param name="action"> The action. </param>
		/// <param name="progressManager"> The progress manager. </param>
		/// <param name="key"> The key. </param>
		public static void DecorateWithProgress(Action action, ProgressManager progressManager, object key)
		{
			// Runs the action at once and reports the key's step when it succeeds.
			new CommandProgressDecorator<Action>(new ActionDecorator(), progressManager, key).Execute(action);
		}

		/// <summary>
		///   Decorates the with progress.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="action"> The action. </param>
		/// <param name="progressManager"> The progress manager. </param>
		/// <param name="key"> The key. </param>
		public static void DecorateWithProgress(IDecorator<Action> decorator, Action action, ProgressManager progressManager, object key)
		{
			// The supplied decorator runs inside the progress one, so progress is reported after
			// its whole chain, for example after all retries, completes.
			new CommandProgressDecorator<Action>(decorator, progressManager, key).Execute(action);
		}

		/// <summary>
		/// Decorates method with progress monitoring.
		/// </summary>
		/// <typeparam name="T">The function type.</typeparam>
		/// <param name="action">The action.</param>
		/// <param name="progressManager">The progress manager.</param>
		/// <param name="key"> The key. </param>
		/// <returns>
		/// The function result.
		/// </returns>
		public static T DecorateWithProgress<T>(Func<T> action, ProgressManager progressManager, object key)
		{
			// The function's result is returned unchanged, and progress is reported only when it
			// does not throw.
			return new QueryProgressDecorator<T>(new QueryHandler<T>(), progressManager, key).Execute(action);
		}

		/// <summary>
		///   The decorate with intercept.
		/// </summary>
		/// <param name="action"> The action. </param>
		/// <param name="before"> The before. </param>
		/// <param name="after"> The after. </param>
		public static void DecorateWithIntercept(Action action, Action before, Action<bool> after)
		{
			// A null before or after hook is skipped; the after hook gets false when the action
			// throws.
			new CommandInterceptorDecorator<Action>(new ActionDecorator(), before, after).Execute(action);
		}

		/// <summary>
		///   Decorates the with retry.
		/// </summary>
		/// <param name="action"> The action. </param>
		/// <param name="attempts"> The attempts. </param>
		/// <param name="retryInterval"> The retry interval. </param>
		public static void DecorateWithRetry(Action action, int attempts, TimeSpan retryInterval)
		{
			new CommandRetryDecorator<Action>(new ActionDecorator(), attempts, retryInterval).Execute(action);
		}

		/// <summary>
		///   Decorates the with retry.
		/// </summary>
		/// <typeparam name="T"> </typeparam>
		/// <param name="action"> The action. </param>
		/// <param name="attempts"> The attempts. </param>
		/// <param name="retryInterval"> The retry interval. </param>
		/// <returns> The function result. </returns>
		public static T DecorateWithRetry<T>(Func<T> action, int attempts, TimeSpan retryInterval)
		{
			// Each retry calls the function again; the value returned is the one from the run the
			// helper treats as successful.
			return new QueryRetryDecorator<T>(new QueryHandler<T>(), attempts, retryInterval).Execute(action);
		}

		#endregion
	}
}

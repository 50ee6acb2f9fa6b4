#region Using Directives

using System;
using System.Diagnostics;

#endregion

namespace EvteTo.RaldaVik.Utilities
{
	/// <summary>
	///   The query decorator.
	/// </summary>
	/// <typeparam name="T"> </typeparam>
	public abstract class QueryDecorator<T>
	{
		#region Constructors and Destructors

		/// <summary>
		///   Initializes a new instance of the <see cref="QueryDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		protected QueryDecorator(IQueryDecorator<T> decorator)
		{
			this.Decorator = decorator;
		}

		#endregion

		#region Public Properties

		/// <summary>
		///   Gets the decorator.
		/// </summary>
		protected IQueryDecorator<T> Decorator { get; private set; }

		#endregion
	}

	/// <summary>
	///   The query execution decorator.
	/// </summary>
	/// <typeparam name="T"> </typeparam>
	public class QueryExecutionDecorator<T> : QueryDecorator<T>, IQueryDecorator<T>
	{
		#region Constructors and Destructors

		/// <summary>
		///   Initializes a new instance of the <see cref="QueryExecutionDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="callback"> The callback. </param>
		public QueryExecutionDecorator(IQueryDecorator<T> decorator, Action<TimeSpan> callback)
			: base(decorator)
		{
			this.callback = callback;
		}

		#endregion

		#region Fields

		/// <summary>
		///   The callback.
		/// </summary>
		private readonly Action<TimeSpan> callback;

		#endregion

		#region Public Methods

		/// <summary>
		///   The execute.
		/// </summary>
		/// <param name="action"> The action. </param>
		/// <returns> The function result. The <see cref="T" /> . </returns>
		public T Execute(Func<T> action)
		{
			// A failing inner call throws past the callback, so elapsed times are reported only
			// for successful results.
			Stopwatch timer = Stopwatch.StartNew();
			T result = this.Decorator.Execute(action);
			timer.Stop();

			if (this.callback != null)
			{
				this.callback(timer.Elapsed);
			}

			return result;
		}

		#endregion
	}

	/// <summary>
	///   The action decorator.
	/// </summary>
	/// <typeparam name="T"> </typeparam>
	public class QueryHandler<T> : IQueryDecorator<T>
	{
		#region Public Methods

		/// <summary>
		///   The execute.
		/// </summary>
		/// <param name="action"> The action. </param>
		/// <returns> The function result. The <see cref="T" /> . </returns>
		public T Execute(Func<T> action)
		{
			// The innermost handler simply invokes the function; decorators wrap this call.
			return action();
		}

		#endregion
	}

	/// <summary>
	///   The query progress decorator.
	/// </summary>
	/// <typeparam name="T"> </typeparam>
	public class QueryProgressDecorator<T> : QueryDecorator<T>, IQueryDecorator<T>
	{
		#region Constructors and Destructors

		/// <summary>
		///   Initializes a new instance of the <see cref="QueryProgressDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="progressManager"> The progress Manager. </param>
		/// <param name="key"> The key. </param>
		public QueryProgressDecorator(IQueryDecorator<T> decorator, ProgressManager progressManager, object key)
			: base(decorator)
		{
			this.key = key;
			this.progressManager = progressManager;
		}

		#endregion

		#region Fields

		/// <summary>
		///   The key.
		/// </summary>
		private readonly object key;

		/// <summary>
		///   The progress manager.
		/// </summary>
		private readonly ProgressManager progressManager;

		#endregion

		#region Public Methods

		/// <summary>
		///   The execute.
		/// </summary>
		/// <param name="action"> The action. </param>
		/// <returns> The function result. The <see cref="T" /> . </returns>
		public T Execute(Func<T> action)
		{
			// The result is computed first so that progress is only reported for a successful
			// query.
			T result = this.Decorator.Execute(action);

			// Without a manager or key, the query result is returned without any report.
			if (this.progressManager != null && this.key != null)
			{
				this.progressManager.Report(this.key);
			}

			return result;
		}

		#endregion
	}

	/// <summary>
	///   The query retry decorator.
	/// </summary>
	/// <typeparam name="T"> </typeparam>
	public class QueryRetryDecorator<T> : QueryDecorator<T>, IQueryDecorator<T>
	{
		#region Constructors and Destructors

		/// <summary>
		///   Initializes a new instance of the <see cref="QueryRetryDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="attempts"> The attempts. </param>
		/// <param name="retryInterval"> The retry interval. </param>
		public QueryRetryDecorator(IQueryDecorator<T> decorator, int attempts, TimeSpan retryInterval)
			: base(decorator)
		{
			this.attempts = attempts;
			this.retryInterval = retryInterval;
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="QueryRetryDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="attempts"> The attempts. </param>
		/// <param name="retryInterval"> The retry interval. </param>
		/// <param name="errorAction"> The error action. </param>
		public QueryRetryDecorator(IQueryDecorator<T> decorator, int attempts, TimeSpan retryInterval, Action<RetryEventArgs> errorAction)
			: base(decorator)
		{
			this.attempts = attempts;
			this.retryInterval = retryInterval;
			this.errorAction = errorAction;
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="QueryRetryDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="attempts"> The attempts. </param>
		/// <param name="retryInterval"> The retry interval. </param>
		/// <param name="errorAction"> The error action. </param>
		/// <param name="retryAction"> The retry action. </param>
		public QueryRetryDecorator(IQueryDecorator<T> decorator, int attempts, TimeSpan retryInterval, Action<RetryEventArgs> errorAction,
									Action<RetryEventArgs> retryAction)
			: base(decorator)
		{
			this.attempts = attempts;
			this.retryInterval = retryInterval;
			this.errorAction = errorAction;
			this.retryAction = retryAction;
		}

		#endregion

		#region Fields

		/// <summary>
		///   The attempts.
		/// </summary>
		private readonly int attempts;

		/// <summary>
		///   The error action.
		/// </summary>
		private readonly Action<RetryEventArgs> errorAction;

		/// <summary>
		///   The retry action.
		/// </summary>
		private readonly Action<RetryEventArgs> retryAction;

		/// <summary>
		///   The retry interval.
		/// </summary>
		private readonly TimeSpan retryInterval;

		#endregion

		#region Public Methods

		/// <summary>
		///   The execute.
		/// </summary>
		/// <param name="action"> The action. </param>
		/// <returns> The function result. The <see cref="T" /> . </returns>
		public T Execute(Func<T> action)
		{
			// Holds default(T) until the helper's Run assigns its result.
			T result = default(T);

			// A fresh helper per call keeps these handler subscriptions scoped to this execution.
			using (RetryHelper retryHelper = new RetryHelper())
			{
				retryHelper.OnError += this.OnError;
				retryHelper.OnRetry += this.OnRetry;
				result = retryHelper.Run(() => this.Decorator.Execute(action), this.attempts, this.retryInterval);
			}

			return result;
		}

		#endregion

		#region Methods

		private void OnError(object sender, RetryEventArgs e)
		{
			if (this.errorAction != null)
			{
				this.errorAction(e);
			}
		}

		private void OnRetry(object sender, RetryEventArgs e)
		{
			if (this.retryAction != null)
			{
				this.retryAction(e);
			}
		}

		#endregion
	}
}

#region Using Directives

using System;
using System.Diagnostics;

#endregion

namespace EvteTo.RaldaVik.Utilities
{
	/// <summary>
	///   The action decorator.
	/// </summary>
	public class ActionDecorator : IDecorator<Action>
	{
		#region Public Methods

		/// <summary>
		///   The execute.
		/// </summary>
		/// <param name="command"> The command. </param>
		public void Execute(Action command)
		{
			// A null command is ignored rather than raising an error.
			if (command != null)
			{
				command();
			}
		}

		#endregion
	}

	/// <summary>
	/// The command decorator.
	/// </summary>
	/// <typeparam name="T">
	/// The command type.
	/// </typeparam>
	public abstract class CommandDecorator<T>
	{
		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandDecorator{T}"/> class.
		/// </summary>
		/// <param name="decorator">
		/// The decorator.
		/// </param>
		protected CommandDecorator(IDecorator<T> decorator)
		{
			this.Decorator = decorator;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets Decorator.
		/// </summary>
		protected IDecorator<T> Decorator { get; private set; }

		#endregion
	}

	/// <summary>
	///   The command execution decorator.
	/// </summary>
	/// <typeparam name="T"> The command type </typeparam>
	public class CommandExecutionDecorator<T> : CommandDecorator<T>, IDecorator<T>
	{
		#region Constructors and Destructors

		/// <summary>
		///   Initializes a new instance of the <see cref="CommandExecutionDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="callback"> The callback. </param>
		public CommandExecutionDecorator(IDecorator<T> decorator, Action<TimeSpan> callback)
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
		/// <param name="command"> The command. </param>
		public virtual void Execute(T command)
		{
			// If the inner decorator throws, the stopwatch is abandoned and the callback is not
			// called, so only successful runs are timed.
			Stopwatch timer = Stopwatch.StartNew();
			Decorator.Execute(command);
			timer.Stop();

			if (this.callback != null)
			{
				this.callback(timer.Elapsed);
			}
		}

		#endregion
	}

	/// <summary>
	///   The command progress decorator.
	/// </summary>
	/// <typeparam name="T"> The command type. </typeparam>
	public class CommandProgressDecorator<T> : CommandDecorator<T>, IDecorator<T>
	{
		#region Constructors and Destructors

		/// <summary>
		///   Initializes a new instance of the <see cref="CommandProgressDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="progressManager"> The progress Manager. </param>
		/// <param name="key"> The key. </param>
		public CommandProgressDecorator(IDecorator<T> decorator, ProgressManager progressManager, object key)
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
		/// <param name="command"> The command. </param>
		public virtual void Execute(T command)
		{
			// Progress is reported only after the wrapped command returns; an exception skips the
			// report.
			this.Decorator.Execute(command);

			// Both a manager and a key are needed, so a decorator built without either runs the
			// command silently.
			if (this.progressManager != null && this.key != null)
			{
				this.progressManager.Report(this.key);
			}
		}

		#endregion
	}

	/// <summary>
	///   The command retry decorator.
	/// </summary>
	/// <typeparam name="T"> The command type </typeparam>
	public class CommandRetryDecorator<T> : CommandDecorator<T>, IDecorator<T>
	{
		#region Constructors and Destructors

		/// <summary>
		///   Initializes a new instance of the <see cref="CommandRetryDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="attempts"> The attempts. </param>
		/// <param name="retryInterval"> The retry interval. </param>
		public CommandRetryDecorator(IDecorator<T> decorator, int attempts, TimeSpan retryInterval)
			: base(decorator)
		{
			this.attempts = attempts;
			this.retryInterval = retryInterval;
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="CommandRetryDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="attempts"> The attempts. </param>
		/// <param name="retryInterval"> The retry interval. </param>
		/// <param name="errorAction"> The error action. </param>
		public CommandRetryDecorator(IDecorator<T> decorator, int attempts, TimeSpan retryInterval, Action<RetryEventArgs> errorAction)
			: base(decorator)
		{
			this.attempts = attempts;
			this.retryInterval = retryInterval;
			this.errorAction = errorAction;
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="CommandRetryDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="attempts"> The attempts. </param>
		/// <param name="retryInterval"> The retry interval. </param>
		/// <param name="errorAction"> The error action. </param>
		/// <param name="retryAction"> The retry action. </param>
		public CommandRetryDecorator(IDecorator<T> decorator, int attempts, TimeSpan retryInterval, Action<RetryEventArgs> errorAction, Action<RetryEventArgs> retryAction)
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
		/// <param name="command"> The command. </param>
		public virtual void Execute(T command)
		{
			// A new helper is created and disposed for each execution, so the event subscriptions
			// never outlive one call.
			using (RetryHelper retryHelper = new RetryHelper())
			{
				retryHelper.OnError += this.OnError;
				retryHelper.OnRetry += this.OnRetry;
				// Every attempt goes through the inner decorator, so anything wrapped inside it
				// also runs once per attempt.
				retryHelper.Run(() => this.Decorator.Execute(command), this.attempts, this.retryInterval);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Forwards the helper's error event to the optional caller callback.
		/// </summary>
		private void OnError(object sender, RetryEventArgs e)
		{
			if (this.errorAction != null)
			{
				this.errorAction(e);
			}
		}

		/// <summary>
		/// Forwards the helper's retry event to the optional caller callback.
		/// </summary>
		private void OnRetry(object sender, RetryEventArgs e)
		{
			if (this.retryAction != null)
			{
				this.retryAction(e);
			}
		}

		#endregion
	}

	/// <summary>
	///   The command interceptor decorator.
	/// </summary>
	/// <typeparam name="T"> </typeparam>
	public class CommandInterceptorDecorator<T> : CommandDecorator<T>, IDecorator<T>
	{
		#region Constructors and Destructors

		/// <summary>
		///   Initializes a new instance of the <see cref="CommandInterceptorDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		public CommandInterceptorDecorator(IDecorator<T> decorator)
			: base(decorator)
		{
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="CommandInterceptorDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="beforeExecuting"> The before executing. </param>
		public CommandInterceptorDecorator(IDecorator<T> decorator, Action beforeExecuting)
			: base(decorator)
		{
			this.beforeExecuting = beforeExecuting;
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="CommandInterceptorDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="afterExecuted"> The after executed. </param>
		public CommandInterceptorDecorator(IDecorator<T> decorator, Action<bool> afterExecuted)
			: base(decorator)
		{
			this.afterExecuted = afterExecuted;
		}

		/// <summary>
		///   Initializes a new instance of the <see cref="CommandInterceptorDecorator{T}" /> class.
		/// </summary>
		/// <param name="decorator"> The decorator. </param>
		/// <param name="beforeExecuting"> The before executing. </param>
		/// <param name="afterExecuted"> The after executed. </param>
		public CommandInterceptorDecorator(IDecorator<T> decorator, Action beforeExecuting, Action<bool> afterExecuted)
			: base(decorator)
		{
			this.beforeExecuting = beforeExecuting;
			this.afterExecuted = afterExecuted;
		}

		#endregion

		#region Fields

		/// <summary>
		///   The after executed.
		/// </summary>
		private readonly Action<bool> afterExecuted;

		/// <summary>
		///   The before executing.
		/// </summary>
		private readonly Action beforeExecuting;

		#endregion

		#region Public Methods

		/// <summary>
		///   The execute.
		/// </summary>
		/// <param name="command"> The command. </param>
		public void Execute(T command)
		{
			// Stays false unless the command completes, so the after hook learns whether the run
			// succeeded.
			bool result = false;

			// If the before hook throws, the command never runs, but the after hook still runs
			// with false.
			try
			{
				if (this.beforeExecuting != null)
				{
					this.beforeExecuting();
				}

				Decorator.Execute(command);
				result = true;
			}
			finally
			{
				// Runs in finally so the after hook fires on success and failure alike, while any
				// exception keeps propagating.
				if (this.afterExecuted != null)
				{
					this.afterExecuted(result);
				}
			}
		}

		#endregion
	}
}

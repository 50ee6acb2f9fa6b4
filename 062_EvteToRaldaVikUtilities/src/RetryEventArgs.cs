#region Using Directives

using System;

#endregion

namespace EvteTo.RaldaVik.Utilities
{
	/// <summary>
	///   The retry event args.
	/// </summary>
	public class RetryEventArgs : EventArgs
	{
		#region Public Properties

		/// <summary>
		///   Gets or sets the error.
		/// </summary>
		public Exception Error { get; set; }

		/// <summary>
		///   Gets or sets the retry.
		/// </summary>
		public int Retry { get; set; }

		#endregion
	}
}

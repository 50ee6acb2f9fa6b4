#region Using Directives

using System;

#endregion

namespace EvteTo.RaldaVik.Utilities
{
	/// <summary>
	///   The progress event
	/// </summary>
	public class ProgressEventArgs : EventArgs
	{
		#region Public Properties

		/// <summary>
		///   Gets or sets the Key.
		/// </summary>
		public object Key { get; set; }

		/// <summary>
		///   Gets or sets the step.
		/// </summary>
		public string Step { get; set; }

		/// <summary>
		///   Gets or sets the percentage.
		/// </summary>
		public int Percentage { get; set; }

		/// <summary>
		///   Gets or sets the description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		///   Gets or sets a value indicating whether the activity is IsCompleted
		/// </summary>
		public bool IsCompleted { get; set; }

		#endregion
	}
}

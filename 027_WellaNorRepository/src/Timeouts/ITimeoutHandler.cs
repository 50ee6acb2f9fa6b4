namespace WellaNor.Repository.Timeouts
{
	/// <summary>
	/// Workflow specific interface used to delegate the handling of timeout exceptions.
	/// </summary>
	public interface ITimeoutHandler
	{
		/// <summary>
		/// Handle timeout exception thrown by a workflow activity.
		/// </summary>
		void HandleTimeout();
	}
}

using System;
using System.Collections.Generic;

namespace EvteTo.RaldaVik.Management.Commands.HostViews
{
	/// <summary>
	/// Defines the interface required for a command to be processed by the
	/// PowerShell module host.
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// This is a convenient way for the command to qualify itself.  The
		/// PowerShell module host expects specific context parameters.  This
		/// property, QualificationData, will contain all of the needed
		/// context parameters.  Therefore, the PowerShell module host
		/// would not need to recreate them.
		/// </summary>
		IDictionary<string, string> QualificationData { get; }

		/// <summary>
		/// Method to perform the desired function from this command.
		/// </summary>
		/// <param name="context">
		/// Known context information, such as the session identifier and
		/// listing of endpoints to direct requests to.
		/// </param>
		/// <param name="parameters">
		/// Command specific values to subsequently instruct the command
		/// on the desired request(s).
		/// </param>
		/// <returns>results of the requested operation</returns>
		ICommandResult Execute(IExecutionContext context, IDictionary<string, string> parameters);
	}

	/// <summary>
	/// Defines the interface required for a specific - and long running -
	/// command to be processed by the PowerShell module host.
	/// </summary>
	public interface ICommandCallback : ICommand
	{
		/// <summary>
		/// Event handler to notify the processing layer that progress has
		/// occurred but the operation has not yet completed.  For example,
		/// This interface is used by the PowerShell module to perform
		/// file uploads and downloads asynchronously, in which case, the
		/// processing layer can be notified of the progress made.
		/// </summary>
		event EventHandler<CommandCallbackEventArgs> OnCallback;
	}

	/// <summary>
	/// Payload raised through OnCallback while a long running command is still in progress.
	/// </summary>
	public class CommandCallbackEventArgs : EventArgs
	{
		/// <summary>
		/// No range is enforced, so handlers should not assume values between 0 and 100.
		/// </summary>
		public int ProgressPercentage { get; set; }

		public string ProgressMessage { get; set; }
	}

	/// <summary>
	/// Structure that defines the desired endpoint(s) to interact with.
	/// </summary>
	[Serializable]
	public struct ManagementEndpoint
	{
		/// <summary>
		/// Network (or IP) address of the endpoint
		/// </summary>
		public string Address { get; set; }

		/// <summary>
		/// Thumbprint (or certificate) used to secure the endpoint
		/// </summary>
		public string Thumbprint { get; set; }

		/// <summary>
		/// Delegates to Equals, so equality is case-insensitive and accepts null fields.
		/// </summary>
		public static bool operator ==(ManagementEndpoint endpoint1, ManagementEndpoint endpoint2)
		{
			return endpoint1.Equals(endpoint2);
		}

		/// <summary>
		/// Always the exact negation of ==.
		/// </summary>
		public static bool operator !=(ManagementEndpoint endpoint1, ManagementEndpoint endpoint2)
		{
			return !endpoint1.Equals(endpoint2);
		}

		/// <summary>
		/// Uses the same case-insensitive ordinal comparer as Equals, so endpoints that differ only
		/// in letter case, such as "HOST" and "host", hash alike and match as dictionary keys. A
		/// null Address or Thumbprint, as on a default-constructed endpoint, hashes to zero.
		/// </summary>
		public override int GetHashCode()
		{
			return (this.Address == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.Address)) ^
				   (this.Thumbprint == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.Thumbprint));
		}

		/// <summary>
		/// A null or any other type returns false, not an exception.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (!(obj is ManagementEndpoint))
			{
				return false;
			}

			// The cast makes this call resolve to the typed overload, not back to this method.
			return Equals((ManagementEndpoint)obj);
		}

		/// <summary>
		/// Both fields are compared ordinally, ignoring case. A null Address or Thumbprint on
		/// either endpoint matches only a null in the same field.
		/// </summary>
		public bool Equals(ManagementEndpoint other)
		{
			return string.Equals(this.Address, other.Address, StringComparison.OrdinalIgnoreCase) &&
				   string.Equals(this.Thumbprint, other.Thumbprint, StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>
	/// Defines the interface required for a command processing result.
	/// </summary>
	public interface ICommandResult
	{
		/// <summary>
		/// Successful status of the command.
		/// </summary>
		bool IsSuccessful { get; }

		/// <summary>
		/// Toplevel command result value.
		/// </summary>
		string Message { get; }

		/// <summary>
		/// Specific reason(s) why the command failed.
		/// </summary>
		string ExecutionOutput { get; }

		/// <summary>
		/// Returned values from an executed command.
		/// </summary>
		IList<ICommandParameter> Outputs { get; }

		/// <summary>
		/// List of errors that occurred during processing of the command.
		/// </summary>
		IList<ICommandError> Errors { get; }
	}

	/// <summary>
	/// Defines the interface required for a command processing error.
	/// </summary>
	public interface ICommandError
	{
		/// <summary>
		/// Machine consumable identifier for the error.
		/// </summary>
		string Code { get; }

		/// <summary>
		/// Humar consumable message describing the error.
		/// </summary>
		string Message { get; }

		/// <summary>
		/// Humar consumable message describing technical details of the error.
		/// </summary>
		string TechnicalInformation { get; }
	}

	/// <summary>
	/// Settable implementation of ICommandParameter, so results can be filled in after
	/// construction. Neither Key nor Value is checked for null.
	/// </summary>
	public class CommandParameter : ICommandParameter
	{
		public string Key { get; set; }
		public string Value { get; set; }
	}

	/// <summary>
	/// Defines the interface required for an individual (key, value) pair.
	/// </summary>
	public interface ICommandParameter
	{
		/// <summary>
		/// Developer specific key/identifier.
		/// </summary>
		string Key { get; }

		/// <summary>
		/// Value encapsulated by the key.
		/// </summary>
		string Value { get; }
	}

	/// <summary>
	/// Defines the interace required for the processing layer to persisting
	/// context parameters into the PowerShell module host.
	/// </summary>
	public interface IExecutionContext
	{
		/// <summary>
		/// Helper method that is used to qualify if there is a valid
		/// management service session to be referencing.
		/// </summary>
		string Identifier { get; }

		/// <summary>
		/// Helper method that is used to set a specific thumbprint, if the
		/// processing layer has it available.
		/// </summary>
		string Thumbprint { get; }

		/// <summary>
		/// Command processing layer may have a path location with any needed
		/// configuration values, if needed.
		/// </summary>
		string InstallLocation { get; }

		/// <summary>
		/// Targeted endpoint to use.
		/// </summary>
		ManagementEndpoint AlternativeEndpoint { get; }

		/// <summary>
		/// List of endpoints that this authenticated command processing
		/// session is sucessfully negotiated with.
		/// </summary>
		IList<ManagementEndpoint> Endpoints { get; }
	}
}

/*
 * Extends the name/value resource with a usage amount, an allowed usage and an explicit flag, and
 * redefines equality so that all five fields must match. The == overload here takes precedence
 * over the base one only when both operands are statically typed as ResourceRequest. Equals routes
 * through this overload, and GetHashCode combines all five field hashes with XOR.
 */
using System;

namespace WellaNor.Common.Tasks
{
	/// <summary>
	/// Represents a request for a borrowed resource by a resource consumer
	/// </summary>
	[Serializable]
	public class ResourceRequest : Resource
	{
		private decimal _usage;
		private decimal _allowedUsage;
		private bool _explicit;

		public ResourceRequest() { }

		public ResourceRequest(string name, string value, decimal usage, decimal allowedUsage, bool @explicit)
			: base(name, value)
		{
			_usage = usage;
			_allowedUsage = allowedUsage;
			_explicit = @explicit;
		}

		/// <summary>
		/// The usage of a resource
		/// </summary>
		public decimal Usage
		{
			get { return _usage; }
			set { _usage = value; }
		}

		/// <summary>
		/// The allowed usage of a resource
		/// </summary>
		public decimal AllowedUsage
		{
			get { return _allowedUsage; }
			set { _allowedUsage = value; }
		}

		/// <summary>
		/// Is the resource explicit?
		/// </summary>
		public bool Explicit
		{
			get { return _explicit; }
			set { _explicit = value; }
		}

		#region Equality Operators

		public static bool operator ==(ResourceRequest resource1, ResourceRequest resource2)
		{
			if (ReferenceEquals(resource1, resource2))
				return true;
			if (ReferenceEquals(resource1, null))
				return false;
			if (ReferenceEquals(resource2, null))
				return false;

			// Decimal == compares numeric value, so usages of 1.0m and 1.00m count as equal.
			return resource1.Name == resource2.Name &&
				resource1.Value == resource2.Value &&
				resource1.Usage == resource2.Usage &&
				resource1.AllowedUsage == resource2.AllowedUsage &&
				resource1.Explicit == resource2.Explicit;
		}

		public static bool operator !=(ResourceRequest resource1, ResourceRequest resource2)
		{
			return !(resource1 == resource2);
		}

		#endregion

		#region By value equality

		public override bool Equals(object obj)
		{
			// A plain Resource argument gives null from the as-cast, so Equals returns false even
			// when its Name and Value match.
			return this == (obj as ResourceRequest);
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode() ^ (Value ?? string.Empty).GetHashCode() ^ Usage.GetHashCode() ^ AllowedUsage.GetHashCode() ^ Explicit.GetHashCode();
		}

		#endregion
	}
}

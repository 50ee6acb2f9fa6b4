/*
 * A serializable name/value pair compared by value. The == operator, Equals and GetHashCode all
 * treat two instances as equal when both Name and Value match.
 */
using System;

namespace WellaNor.Common.Tasks
{
	[Serializable]
	public class Resource
	{
		#region Constructors

		public Resource() { }

		public Resource(string name, string value)
		{
			Name = name;
			Value = value;
		}

		#endregion

		#region Properties

		public string Name { get; set; }

		public string Value { get; set; }

		#endregion

		#region Equality Operators

		public static bool operator ==(Resource resource1, Resource resource2)
		{
			if (ReferenceEquals(resource1, resource2))
				return true;
			if (ReferenceEquals(resource1, null))
				return false;
			if (ReferenceEquals(resource2, null))
				return false;

			return resource1.Name == resource2.Name &&
				resource1.Value == resource2.Value;
		}

		public static bool operator !=(Resource resource1, Resource resource2)
		{
			return !(resource1 == resource2);
		}
		
		#endregion

		#region By value equality

		public override bool Equals(object obj)
		{
			// The as-cast turns any non-Resource argument into null, so Equals returns false for
			// it. A ResourceRequest passed here is compared by Name and Value only, because the
			// base operator is chosen statically.
			return this == (obj as Resource);
		}

		public override int GetHashCode()
		{
			// A null Value is hashed as an empty string so that it does not throw here.
			return Name.GetHashCode() ^ (Value ?? string.Empty).GetHashCode();
		}

		#endregion
	}
}

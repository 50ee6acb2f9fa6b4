using System.Collections.ObjectModel;
using System.Linq;

namespace EvteTo.RaldaVik.Utilities
{
	/// <summary>
	/// Represents a collection of validation results that only stores failed results.
	/// </summary>
	public class NegativeValidationResultCollection : Collection<ValidationResult>
	{
		/// <summary>
		/// Determines whether a validation status with the passed-in numeric code exists in this collection.
		/// </summary>
		/// <param name="code">The code.</param>
		/// <returns>True is a matching status code is found; false, otherwise.</returns>
		public bool ContainsStatusCode(int code)
		{
			// Compares by the enum's integer value, for callers holding raw codes such as those
			// parsed from ignore lists.
			return this.Any(res => ((int) res.StatusCode).Equals(code));
		}

		/// <summary>
		/// Determines whether a validation status with the passed-in code exists in this collection.
		/// </summary>
		/// <param name="code">The code.</param>
		/// <returns>True is a matching status code is found; false, otherwise.</returns>
		public bool ContainsStatusCode(ValidationStatusCode code)
		{
			return this.Any(res => res.StatusCode.Equals(code));
		}

		/// <summary>
		/// Inserts an element into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The object to insert.</param>
		protected override void InsertItem(int index, ValidationResult item)
		{
			// Successful results are silently discarded on Add or Insert, which keeps the
			// collection to failures only.
			if (!item.IsSuccessful)
			{
				base.InsertItem(index, item);
			}
		}
	}
}

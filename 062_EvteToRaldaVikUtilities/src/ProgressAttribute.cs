using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace EvteTo.RaldaVik.Utilities
{
	/// <summary>
	/// Defines progress metadata information.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	[SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments", Justification = "Suppressed to not mark every endpoint controller constructor with CA1801 fix.")]
	public sealed class ProgressAttribute : Attribute
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ProgressAttribute"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="gravity">The step' gravity.</param>
		public ProgressAttribute(string value, int gravity)
			: this(value, gravity, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProgressAttribute"/> class.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="gravity">The step' gravity.</param>
		/// <param name="factors">The factors that can influence the progress.</param>
		public ProgressAttribute(string value, int gravity, string factors)
		{
			// A value "key#Name" splits into key "key" and name "Name"; without a '#', key and
			// name are both the whole value.
			string[] tokens = value.Split("#".ToArray());
			this.Key = tokens.First();
			this.Name = tokens.Last();
			this.Gravity = gravity;
			// A null factors string is treated as empty so the split never receives null.
			this.Factors = (factors ?? string.Empty).SplitDistinct(",");
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the command key.
		/// </summary>
		/// <value>The key.</value>
		public object Key { get; private set; }

		/// <summary>
		/// Gets the command Name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the command gravity.
		/// </summary>
		/// <value>The gravity.</value>
		public int Gravity { get; private set; }

		/// <summary>
		/// Gets the factors.
		/// </summary>
		/// <value>The factors.</value>
		public ICollection<string> Factors { get; private set; }

		#endregion
	}
}

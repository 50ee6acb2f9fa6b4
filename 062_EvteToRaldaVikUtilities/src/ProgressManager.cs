#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#endregion

namespace EvteTo.RaldaVik.Utilities
{
	/// <summary>
	///   The progress manager class.
	/// </summary>
	public class ProgressManager
	{
		#region Constructors and Destructors

		/// <summary>
		///   Initializes a new instance of the <see cref="ProgressManager" /> class.
		/// </summary>
		/// <param name="type"> The command type. </param>
		/// <param name="progressChanged"> The progress Changed. </param>
		public ProgressManager(Type type, Action<ProgressEventArgs> progressChanged)
		{
			this.type = type;
			this.progressChanged = progressChanged;
			this.factors = new Dictionary<string, double>();

			// Reflection over the type runs on first access; attributes with the same key make
			// ToDictionary throw at that point.
			this.metadata = new Lazy<Dictionary<object, ProgressAttribute>>(
				() => this.GetMetadata().ToDictionary(x => x.Key, x => x));
		}

		#endregion

		#region Constants and Fields

		/// <summary>
		///   The progress changed.
		/// </summary>
		private readonly Action<ProgressEventArgs> progressChanged;

		/// <summary>
		///   The type.
		/// </summary>
		private readonly Type type;

		/// <summary>
		///   The factors
		/// </summary>
		private Dictionary<string, double> factors;

		/// <summary>
		///   The metadata.
		/// </summary>
		private Lazy<Dictionary<object, ProgressAttribute>> metadata;

		/// <summary>
		///   The progress.
		/// </summary>
		private double progress;

		#endregion

		#region Public Properties

		/// <summary>
		///   Gets Total.
		/// </summary>
		public double Total
		{
			get
			{
				// The total weighs each step's gravity by its current factors, so changing a
				// factor changes the percentage of steps already reported.
				return this.Metadata.Values.Select(x => this.GetProgress(x, true)).Sum();
			}
		}

		/// <summary>
		/// Gets Progress.
		/// </summary>
		public int Progress
		{
			get
			{
				// Reported progress uses raw gravity but the total uses weighted gravity; for
				// example gravity 10 of a total of 40 gives 25. A total of zero divides to
				// infinity or NaN before the cast.
				return (int)Math.Ceiling(progress / Total * 100);
			}
		}

		/// <summary>
		/// Property that exposes metadata field.
		/// </summary>
		public Dictionary<object, ProgressAttribute> Metadata
		{
			get
			{
				return this.metadata.Value;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		///   The report.
		/// </summary>
		/// <param name="key"> The key. </param>
		/// <returns> The <see cref="bool" /> . </returns>
		public bool Report(object key)
		{
			return this.Report(key, isCompleted: true);
		}

		/// <summary>
		///   The report.
		/// </summary>
		/// <param name="key"> The key. </param>
		/// <param name="isCompleted"> Indicates if it is completed. </param>
		/// <returns> The <see cref="bool" /> . </returns>
		public bool Report(object key, bool isCompleted)
		{
			// Unknown keys return false without changing progress.
			if (Metadata.ContainsKey(key))
			{
				ProgressAttribute attribute = Metadata[key];
				// Steps whose factor product is zero or less are skipped but still count as known,
				// so true is returned.
				if (this.GetFactors(attribute.Factors) > 0)
				{
					// Repeated reports of the same key add its gravity again, so the percentage
					// can exceed 100.
					this.progress += this.GetProgress(attribute, false);

					// Notify all subscribers.
					if (progressChanged != null)
					{
						progressChanged(new ProgressEventArgs { IsCompleted = isCompleted, Key = key, Percentage = this.Progress, Step = attribute.Name });
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		///   The add factor.
		/// </summary>
		/// <param name="key"> The key. </param>
		/// <param name="value"> The value. </param>
		/// <returns> The <see cref="ProgressManager" /> . </returns>
		public ProgressManager AddFactor(string key, double value)
		{
			// Setting a key again replaces its value; the call returns this so calls can be
			// chained.
			this.factors.AddOrOverride(key, value);
			return this;
		}

		#endregion

		#region Methods

		/// <summary>
		///   The get metadata.
		/// </summary>
		/// <returns> The <see cref="IEnumerable{T}" /> . </returns>
		private IEnumerable<ProgressAttribute> GetMetadata()
		{
			// Only instance methods are scanned, public or not, and static methods are never
			// included.
			return this.type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
						.Select(method => new { method, attribute = method.GetCustomAttribute<ProgressAttribute>() })
						.Where(a => a.attribute != null)
						.Select(a => a.attribute);
		}

		/// <summary>
		///   The get factor.
		/// </summary>
		/// <param name="key"> The key. </param>
		/// <returns> The <see cref="double" /> . </returns>
		private double GetFactor(string key)
		{
			// Missing or unknown factor names weigh 1 and leave the product unchanged.
			if (string.IsNullOrEmpty(key) || !this.factors.ContainsKey(key))
			{
				return 1;
			}

			return this.factors[key];
		}

		/// <summary>
		///   The get factors.
		/// </summary>
		/// <param name="keys"> The keys. </param>
		/// <returns> The <see cref="double" /> . </returns>
		private double GetFactors(IEnumerable<string> keys)
		{
			// Starts at 1 so a step without factors keeps its full gravity; factors 0.5 and 2 give
			// 1.
			double value = 1;
			foreach (string key in keys)
			{
				value *= this.GetFactor(key);
			}

			return value;
		}

		/// <summary>
		///   The get progress.
		/// </summary>
		/// <param name="attribute"> The attribute. </param>
		/// <param name="includeFactor"> The include factor. </param>
		/// <returns> The <see cref="double" /> . </returns>
		private double GetProgress(ProgressAttribute attribute, bool includeFactor)
		{
			if (!includeFactor)
			{
				return attribute.Gravity;
			}

			return attribute.Gravity * this.GetFactors(attribute.Factors);
		}

		#endregion
	}
}

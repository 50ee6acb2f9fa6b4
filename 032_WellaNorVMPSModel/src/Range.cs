/*
 * A generic pair of Start and End values of one type T. Nothing relates the two, so End may come
 * before Start.
 */
using System;
using System.Runtime.Serialization;
namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class Range<T>
	{
		#region MEMBERS

		public T Start { get; set; }

		public T End { get; set; }

		#endregion
	}
}

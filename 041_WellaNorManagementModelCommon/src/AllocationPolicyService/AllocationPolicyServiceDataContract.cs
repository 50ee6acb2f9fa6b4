using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.ManagementModel.Common.AllocationPolicyService
{
	/// <summary>
	///   !!!CAUTION!!! This file is shared between InterOp and AllocationPolicyService !!!CAUTION!!!
	/// </summary>

	#region Data Contract Types
	/// <summary>
	///   Determines the allocation policy type
	/// </summary>
	[Serializable()]
	public enum AllocationPolicy : byte
	{
		/// <summary>
		/// Values are set explicitly and stored as a byte because this type is shared between
		/// InterOp and AllocationPolicyService. Renumbering or reusing a value would make the two
		/// sides read a stored or sent policy differently. RoundRobin is 0, so an unset field or
		/// default(AllocationPolicy) means round robin.
		/// </summary>
		[EnumMember]
		RoundRobin = 0,
		[EnumMember]
		Sequential = 1,
		[EnumMember]
		WeightedRoundRobin = 2,
		[EnumMember]
		SortedRoundRobin = 3,
		/// <summary>
		/// A new policy should take the next unused number, never a gap or an old value. A byte
		/// allows values up to 255.
		/// </summary>
		[EnumMember]
		PrioritizedRoundRobin = 4
	}

	/// <summary>
	///   Defines the interface to be implemented by weight getter of the weighted round robin
	/// </summary>
	/// <typeparam name="T"> item type </typeparam>
	public interface IAllocationPolicyWeightGetter<T>
	{
		/// <summary>
		///   Get the weight of the item.
		/// </summary>
		/// <param name="item"> item </param>
		/// <returns> weight of the item </returns>
		int GetWeight(T item);
	}

	/// <summary>
	///   Defines the interface to be implemented by priority getter of the prioritized round robin
	/// </summary>
	/// <typeparam name="T"> item type </typeparam>
	public interface IAllocationPolicyPriorityGetter<T>
	{
		/// <summary>
		///   gets the priority of the item.
		/// </summary>
		/// <param name="item"> item </param>
		/// <returns> priority of the item </returns>
		int GetPriority(T item);
	}

	/// <summary>
	///   Represents a function which gets next index
	/// </summary>
	/// <returns> next index </returns>
	public delegate int AllocationPolicyNextIndex();

	/// <summary>
	///   Defines the base interface of the indexed list allocation policy
	/// </summary>
	/// <typeparam name="T"> type of the items in the indexed list </typeparam>
	public interface IIndexedListAllocationPolicy<T>
	{
		/// <summary>
		///   Resets the allocation policy to initial state.
		/// </summary>
		void Reset();

		/// <summary>
		///   Sort the available list.
		/// </summary>
		/// <param name="availableChoices"> available indexed list </param>
		void Sort(List<T> availableChoices);

		/// <summary>
		///   calculates the iteration size of the one cycle of allocation.
		/// </summary>
		/// <param name="availableChoices"> available indexed list </param>
		/// <returns> iteration size of one cycle of allocation </returns>
		int IterationSize(List<T> availableChoices);

		/// <summary>
		///   Gets next from the indexed list using the allocation policy implementation.
		/// </summary>
		/// <param name="availableChoices"> available indexed list </param>
		/// <param name="getNextIndex"> function delegate which returns next index </param>
		/// <returns> the next item from the indexed list </returns>
		T GetNext(List<T> availableChoices, AllocationPolicyNextIndex getNextIndex);
	}
	#endregion
}

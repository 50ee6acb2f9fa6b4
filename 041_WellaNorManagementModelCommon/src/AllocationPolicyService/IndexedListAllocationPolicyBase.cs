using System;
using System.Collections.Generic;

namespace WellaNor.ManagementModel.Common.AllocationPolicyService
{
    /// <summary>
    /// Shared sorting helpers for the indexed list policies. Subclasses choose whether priority
    /// takes part in the order.
    /// </summary>
    public class IndexedListAllocationPolicyBase<T>
    {
        /// <summary>
        /// holds the strategy by which to sort 2 items when there is no "priority"
        /// </summary>
        protected IComparer<T> ConsistentComparer { get; private set; }

        /// <summary>
        /// Holds the method of retrieval of priority values of T instances
        /// </summary>
        protected IAllocationPolicyPriorityGetter<T> PriorityGetter { get; private set; }

        protected IndexedListAllocationPolicyBase(IComparer<T> consistentComparer, IAllocationPolicyPriorityGetter<T> priorityGetter)
        {
            this.ConsistentComparer = consistentComparer;
            this.PriorityGetter = priorityGetter;
        }

        /// <summary>
        /// Sorts ascending by priority and breaks ties with the consistent comparer, so equal
        /// priorities still give a repeatable order. Priorities are subtracted, so values far apart
        /// in sign can overflow int and flip the order. Needs a non-null priority getter.
        /// </summary>
        protected void PrioritizedConsistentSort(List<T> availableChoices)
        {
            availableChoices.Sort((T x, T y) => this.PriorityGetter.GetPriority(x) - this.PriorityGetter.GetPriority(y) == 0 ?
                                                                this.ConsistentComparer.Compare(x, y) :
                                                                this.PriorityGetter.GetPriority(x) - this.PriorityGetter.GetPriority(y));
        }

        protected void ConsistentSort(List<T> availableChoices)
        {
            // The consistent comparer alone decides the order, so the same set of items always
            // sorts the same way.
            availableChoices.Sort((T x, T y) => this.ConsistentComparer.Compare(x, y));
        }
    }
}

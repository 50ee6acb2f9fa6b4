using System.Diagnostics.Contracts;
using System.Collections.Generic;

namespace WellaNor.ManagementModel.Common.AllocationPolicyService
{
    /// <summary>
    /// Policy which returns the items of a consistently sorted list in a cyclic manner.
    /// </summary>
    public class RoundRobinAllocationPolicy<T> : IndexedListAllocationPolicyBase<T>, IIndexedListAllocationPolicy<T>
    {
        #region Constructor

        /// <param name="consistentComparer"> holds the strategy by which to sort 2 items when there is no "priority"</param>
        public RoundRobinAllocationPolicy(IComparer<T> consistentComparer)
            : this(consistentComparer, null)
        {
        }

        /// <summary>
        /// for internal use only!
        /// </summary>
        /// <param name="consistentComparer"> holds the strategy by which to sort 2 items when there is no "priority"</param>
        /// <param name="priorityGetter">Holds the method of retrieval of priority values of T instances</param>
        protected RoundRobinAllocationPolicy(IComparer<T> consistentComparer, IAllocationPolicyPriorityGetter<T> priorityGetter)
            : base(consistentComparer, priorityGetter)
        {
        }

        #endregion

        #region Implementation of IIndexedListAllocationPolicy<T>

        /// <summary>
        /// Resets the index
        /// </summary>
        /// <remarks>
        /// Because the RoundRobinAllocationPolicy has not index, This method does nothing.
        /// </remarks>
        public void Reset()
        {
        }

        /// <summary>
        /// Uses the comparer only; the priority getter is null when built through the public
        /// constructor, so priority must not be touched here.
        /// </summary>
        public virtual void Sort(List<T> availableChoices)
        {
            this.ConsistentSort(availableChoices);
        }

        public virtual int IterationSize(List<T> availableChoices)
        {
            return availableChoices.Count;
        }

        public virtual T GetNext(List<T> availableChoices, AllocationPolicyNextIndex getNextIndex)
        {
            // The caller's counter wraps over the list size. With 3 items, counter values
            // 0,1,2,3,4 give indexes 0,1,2,0,1. An empty list makes the modulo divide by zero.
            int nextIndex = getNextIndex() % this.IterationSize(availableChoices);
            return availableChoices[nextIndex];
        }

        #endregion
    }

    /// <summary>
    /// Policy which returns the items of a Prioritized Consistent list one after the other
    /// </summary>
    public class SequentialAllocationPolicy<T> : IndexedListAllocationPolicyBase<T>, IIndexedListAllocationPolicy<T>
    {
        #region Constructor

        /// <summary>
        /// The index starts at zero, so the first GetNext returns the first item after sorting.
        /// </summary>
        public SequentialAllocationPolicy(IComparer<T> consistentComparer, IAllocationPolicyPriorityGetter<T> priorityGetter)
            : base(consistentComparer, priorityGetter)
        {
            this.CurrentIndex = 0;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Holds the index of the item to return next. Only GetNext advances it and only Reset
        /// moves it back.
        /// </summary>
        private int CurrentIndex { get; set; }

        #endregion

        #region Implementation of IIndexedListAllocationPolicy<T>

        /// <summary>
        /// Resets the index holder to 0
        /// </summary>
        public void Reset()
        {
            this.CurrentIndex = 0;
        }

        public void Sort(List<T> availableChoices)
        {
            this.PrioritizedConsistentSort(availableChoices);
        }

        public int IterationSize(List<T> availableChoices)
        {
            return availableChoices.Count;
        }

        /// <summary>
        /// The main function of this class
        /// </summary>
        /// <param name="availableChoices">
        /// The list to return an item from
        /// </param>
        /// <param name="getNextIndex">
        /// Not used by this policy
        /// </param>
        /// <returns>
        /// An item from the list, the index is the one that follows the previous one returned
        /// </returns>
        public T GetNext(List<T> availableChoices, AllocationPolicyNextIndex getNextIndex)
        {
            // The index is never wrapped. Once it passes the end of the list this throws until
            // Reset is called. The caller's counter is ignored.
            return availableChoices[this.CurrentIndex++];
        }

        #endregion
    }

    /// <summary>
    /// Policy which is the same as the round robin policy except that is returns a Prioritized Consistent list
    /// </summary>
    public class SortedRoundRobinAllocationPolicy<T> : RoundRobinAllocationPolicy<T>
    {
        #region Constructor

        /// <summary>
        /// Same cycling as round robin, but the list is ordered by priority first.
        /// </summary>
        public SortedRoundRobinAllocationPolicy(IComparer<T> consistentComparer, IAllocationPolicyPriorityGetter<T> priorityGetter)
            : base(consistentComparer, priorityGetter)
        {
        }

        #endregion

        #region Overrides of RoundRobinAllocationPolicy<T>

        public override void Sort(List<T> availableChoices)
        {
            this.PrioritizedConsistentSort(availableChoices);
        }

        #endregion
    }
    

    /// <summary>
    /// Round robin in which each item takes as many slots of the cycle as its weight.
    /// </summary>
    public class WeightedPrioritizedRoundRobinAllocationPolicy<T> : SortedRoundRobinAllocationPolicy<T>
    {
        #region Constructor


        /// <param name="consistentComparer"> holds the strategy by which to sort 2 items when there is no "priority"</param>
        /// <param name="priorityGetter">Holds the method of retrieval of priority values of T instances</param>
        /// <param name="weightGetter">Holds the method of retrieval of weight values of T instances</param>
        public WeightedPrioritizedRoundRobinAllocationPolicy(IComparer<T> consistentComparer, IAllocationPolicyPriorityGetter<T> priorityGetter, IAllocationPolicyWeightGetter<T> weightGetter)
            : base(consistentComparer, priorityGetter)
        {
            this.WeightGetter = weightGetter;
        }

        #endregion

        #region Properties


        /// <summary>
        /// Holds the method of retrieval of weight values of T instances
        /// </summary>
        protected IAllocationPolicyWeightGetter<T> WeightGetter { get; private set; }


        #endregion

        #region Implementation of RoundRobinAllocationPolicy<T>


        public override int IterationSize(List<T> availableChoices)
        {
            int interationSize = 0;
            // Sums the non-negative weights only, since GetNext skips items with
            // negative weight. Weights 30 and 10 give a cycle of 40.
            availableChoices.ForEach(item =>
                                     {
                                         int weight = WeightGetter.GetWeight(item);
                                         if (weight >= 0)
                                         {
                                             interationSize += weight;
                                         }
                                     });
            return interationSize;
        }

        /// <summary>
        /// Returns the next item in a cyclic manner.
        /// The next item is Determined by the NextItem index until it reaches the total item iteration number,
        /// after which the NextItem index returns to 0.
        /// 
        /// The item of interest for this function is the Weight, so when for example an item weights 30 and not 10,
        /// it is as if the NextIndex is increased by 20 when that item is selected. And the list is looped only when the maximum weight is reached.
        /// 
        /// The method assumes that the list is already sorted by priority.
        /// </summary>
        public override T GetNext(List<T> availableChoices, AllocationPolicyNextIndex getNextIndex)
        {
            var nextIndex = getNextIndex();
            // A total weight of zero makes this modulo divide by zero. A negative counter can give a
            // negative index, and then the first item with a non-negative weight is chosen at
            // once.
            int currentIndex = nextIndex % this.IterationSize(availableChoices);

            T nextItem = availableChoices.Find(item =>
                                          {
                                              int weight = WeightGetter.GetWeight(item);
                                              //Negative weights are skipped without subtracting from the index
                                              if (weight >= 0)
                                              {
                                                 // Uses up the item's weight. With weights 30 and 10,
                                                 // indexes 0 to 29 pick the first item and 30 to 39
                                                 // pick the second.
                                                 currentIndex -= weight;
                                                 return currentIndex < 0;
                                              }
                                              else
                                              {
                                                  // Negative weights take no slot, so the item is
                                                  // never chosen.
                                                  return false;
                                              }
                                          });

            // Find returns default(T) if no item uses up the index.
            return nextItem;
        }

        #endregion          
    }
}

/*
 * Checks that an item with a negative weight takes no share of the picks in weighted round robin.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WellaNor.ManagementModel.Common.AllocationPolicyService;
using Xunit;

namespace WellaNor.ManagementModel.Common.Tests
{
    public class WeightedRoundRobinAllocationPolicyTests
    {
        /// <summary>An item "name:weight" weighs what follows the colon.</summary>
        private class Weights : IAllocationPolicyWeightGetter<string>
        {
            public int GetWeight(string item)
            {
                // The weight is the text after the first colon: "b:-1" weighs -1.
                return int.Parse(item.Split(':')[1], CultureInfo.InvariantCulture);
            }
        }

        [Fact]
        public void NegativeWeightTakesNoSlotFromTheOthers()
        {
            var policy = new WeightedPrioritizedRoundRobinAllocationPolicy<string>(StringComparer.Ordinal, null, new Weights());
            var choices = new List<string> { "a:2", "b:-1", "c:2" };
            var next = 0;

            // The counter returns 0, 1, 2 on successive calls; four picks over weights 2, -1 and 2
            // give a and c two each.
            var picked = Enumerable.Range(0, 4).Select(i => policy.GetNext(choices, () => next++)).ToArray();

            Assert.Equal(new[] { "a:2", "a:2", "c:2", "c:2" }, picked);
        }
    }
}

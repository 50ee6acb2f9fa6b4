namespace WellaNor.Web.Common.Utilities
{
    /// <summary>
    /// A range of daily costs. It starts empty (0 to 0): the first expansion sets both ends, later
    /// ones widen the range; an addition shifts both ends by the amounts given.
    /// </summary>
    public class CostRange
    {
        private bool isEmpty = true;

        /// <summary>
        /// Gets the lowest daily cost.
        /// </summary>
        public decimal MinDailyCost { get; private set; }

        /// <summary>
        /// Gets the highest daily cost.
        /// </summary>
        public decimal MaxDailyCost { get; private set; }

        /// <summary>
        /// Widens the range so that it also covers the given one.
        /// </summary>
        public void ExpandCostRange(decimal minCost, decimal maxCost)
        {
            if (isEmpty || minCost < MinDailyCost)
            {
                MinDailyCost = minCost;
            }

            if (isEmpty || maxCost > MaxDailyCost)
            {
                MaxDailyCost = maxCost;
            }

            isEmpty = false;
        }

        /// <summary>
        /// Adds the given costs to the ends of the range, as for one more machine.
        /// </summary>
        public void AddToCostRange(decimal minCost, decimal maxCost)
        {
            MinDailyCost += minCost;
            MaxDailyCost += maxCost;
            isEmpty = false;
        }
    }
}

using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model.Criteria
{
    /// <summary>
    /// Base type for all criterion.
    /// </summary>
    [DataContract]  // Needed to identify types wishing to serialize type hierarchy.
    [KnownType(typeof(UnionCriterion))]
    [KnownType(typeof(IntersectionCriterion))]
    [KnownType(typeof(NegationCriterion))]
    [KnownType(typeof(PropertyComparisonCriterion))]
    [KnownType(typeof(PropertyInSetCriterion))]
    public abstract class Criterion
    {
        /// <summary>
        /// Protected constructor to ensure this base class is abstract.
        /// </summary>
        protected Criterion() { }

        /// <summary>
        /// Implements the visitor pattern.
        /// </summary>
        /// <typeparam name="T">The type (if any) to return as a result of a visit.</typeparam>
        /// <param name="visitor">The object that is visiting the nodes within an expression tree.</param>
        /// <returns>The result produced by the visitor.</returns>
        public abstract T Accept<T>(ICriterionVisitor<T> visitor);
    }
}

using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model.Criteria
{
    /// <summary>
    /// Specifies an intersection between Criterion.
    /// </summary>
    [DataContract]
    public class IntersectionCriterion : ConnectionCriterion
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public IntersectionCriterion() { }

        /// <summary>
        /// Constructor that takes an IEnumerable of Criterion.
        /// </summary>
        /// <param name="criteria">A set of criteria that are combined into an intersection.</param>
        public IntersectionCriterion(IEnumerable<Criterion> criteria)
            : base(criteria)
        {
        }

        /// <summary>
        /// Returns a specified type of result.
        /// </summary>
        /// <typeparam name="T">Type to return as a result of a visit.</typeparam>
        /// <param name="visitor">An ICriterionVisitor.</param>
        /// <returns><typeparamref name="T"/></returns>
        public override T Accept<T>(ICriterionVisitor<T> visitor)
        {
            // Double dispatch picks the visitor overload for intersections.
            return visitor.Visit(this);
        }

        /// <summary>
        /// Overload of the base setting the connection operator to "and".
        /// </summary>
        protected override string ConnectionName
        {
            // Used only by ToString; the SQL builder passes its own " AND ".
            get { return " and "; }
        }
    }
}

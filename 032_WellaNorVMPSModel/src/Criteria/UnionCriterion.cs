using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model.Criteria
{
    /// <summary>
    /// Defines a syntactical union of criteria.
    /// </summary>
    [DataContract]
    public class UnionCriterion : ConnectionCriterion
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public UnionCriterion() { }

        /// <summary>
        /// Constructor that specifies an enumerable of criterion.
        /// </summary>
        /// <param name="criteria">Enumerable of criteria to create a union from.</param>
        public UnionCriterion(IEnumerable<Criterion> criteria)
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
            return visitor.Visit(this);
        }

        /// <summary>
        /// Sets the connection to use "or."
        /// </summary>
        protected override string ConnectionName
        {
            get { return " or "; }
        }
    }
}

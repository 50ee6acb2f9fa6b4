using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model.Criteria
{
    /// <summary>
    /// Defines a criterion that is a negation, or "not", type of criteria.
    /// </summary>
    [DataContract]
    [KnownType(typeof(UnionCriterion))]
    [KnownType(typeof(IntersectionCriterion))]
    [KnownType(typeof(PropertyComparisonCriterion))]
    [KnownType(typeof(PropertyInSetCriterion))]
    public class NegationCriterion : Criterion
    {
        /// <summary>
        /// Can be left null by the default constructor, and the SQL visitor then writes nothing for
        /// this node.
        /// </summary>
        private Criterion _negatedCriterion;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public NegationCriterion()
        {
        }

        /// <summary>
        /// Constructor that takes a singular Criterion.
        /// </summary>
        /// <param name="negatedCriterion">The criterion to negate.</param>
        public NegationCriterion(Criterion negatedCriterion)
        {
            _negatedCriterion = negatedCriterion;
        }

        /// <summary>
        /// Single Criterion to negate.
        /// </summary>
        [DataMember]
        public virtual Criterion NegatedCriterion
        {
            get { return _negatedCriterion; }
            set { _negatedCriterion = value; }
        }

        /// <summary>
        /// Returns a specified type of result.
        /// </summary>
        /// <typeparam name="T">Type to return as a result of a visit.</typeparam>
        /// <param name="visitor">An ICriterionVisitor.</param>
        /// <returns><typeparamref name="T"/></returns>
        public override T Accept<T>(ICriterionVisitor<T> visitor)
        {
            // Double dispatch picks the visitor overload for negations.
            return visitor.Visit(this);
        }

        public override string ToString()
        {
            // A null negated criterion still prints as "not ()".
            return string.Format("not ({0})", NegatedCriterion);
        }
    }
}

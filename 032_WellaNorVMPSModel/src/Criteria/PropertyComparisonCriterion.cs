using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace WellaNor.VMPS.Model.Criteria
{
    /// <summary>
    /// Defines a criterion that evaluates a predicate on a single property of an object.
    /// </summary>
    [DataContract]
    public class PropertyComparisonCriterion : PropertyCriterion
    {
        /// <summary>
        /// Its StringValue attribute text is placed in SQL as the operator.
        /// </summary>
        private ComparisonCondition _comparisonCondition;
        /// <summary>
        /// Left null by the two-argument constructor, which suits IsNull and IsNotNull; the SQL
        /// builder binds it as a parameter for every other condition.
        /// </summary>
        private IComparable _comparisonValue;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PropertyComparisonCriterion()
        {
        }

        /// <summary>
        /// Constructor that specifies the property and condition sans a value.
        /// </summary>
        /// <param name="propertyName">The property on which to apply the criterion.</param>
        /// <param name="comparisonCondition">A condition indicating how to compare values.</param>
        public PropertyComparisonCriterion(string propertyName, ComparisonCondition comparisonCondition)
            : this(propertyName, comparisonCondition, null, RegexOptions.None)
        {
        }

        /// <summary>
        /// Constructor that specifies all compare aspects.
        /// </summary>
        /// <param name="propertyName">The property on which to apply the criterion.</param>
        /// <param name="comparisonCondition">A condition indicating how to compare values.</param>
        /// <param name="comparisonValue">The value to compare the property value to.</param>
        public PropertyComparisonCriterion(string propertyName, ComparisonCondition comparisonCondition,
            IComparable comparisonValue)
            : this(propertyName, comparisonCondition, comparisonValue, RegexOptions.None)
        {
        }

        /// <summary>
        /// Constructor that specifies all compare aspects.
        /// </summary>
        /// <param name="propertyName">The property on which to apply the criterion.</param>
        /// <param name="comparisonCondition">A condition indicating how to compare values.</param>
        /// <param name="comparisonValue">The value to compare the property value to.</param>
        /// <param name="comparisonOptions">Regular expression options for the comparison.</param>
        public PropertyComparisonCriterion(string propertyName, ComparisonCondition comparisonCondition,
            IComparable comparisonValue, RegexOptions comparisonOptions)
            : base(propertyName, comparisonOptions)
        {
            // The value is stored as given; nothing here checks that it suits the condition.
            _comparisonCondition = comparisonCondition;
            _comparisonValue = comparisonValue;
        }

        /// <summary>
        /// The comparison method used to evaluate the criterion against values.
        /// </summary>    
        [DataMember]
        public virtual ComparisonCondition ComparisonCondition
        {
            get { return _comparisonCondition; }
            set { _comparisonCondition = value; }
        }

        /// <summary>
        /// The value to compare the property value to.
        /// </summary>
        [DataMember]
        public virtual IComparable ComparisonValue
        {
            get { return _comparisonValue; }
            set { _comparisonValue = value; }
        }

        /// <summary>
        /// Returns a specified type of result.
        /// </summary>
        /// <typeparam name="T">Type to return as a result of a visit.</typeparam>
        /// <param name="visitor">An ICriterionVisitor.</param>
        /// <returns><typeparamref name="T"/></returns>
        public override T Accept<T>(ICriterionVisitor<T> visitor)
        {
            // Double dispatch picks the visitor overload for property comparisons.
            return visitor.Visit(this);
        }

        public override string ToString()
        {
            // Braces are doubled so that the value prints inside literal braces; for example, Name
            // = {x}.
            return string.Format("{0} {1} {{{2}}}", PropertyName, StringEnum.GetStringValue(ComparisonCondition),
                ComparisonValue);
        }
    }
}

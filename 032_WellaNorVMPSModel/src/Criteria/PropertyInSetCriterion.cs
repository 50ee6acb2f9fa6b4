using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace WellaNor.VMPS.Model.Criteria
{
    /// <summary>
    /// Defines a criterion that evaluates if the value of a property is contained
    /// in a set of domain object values.
    /// </summary>
    [DataContract]
    public class PropertyInSetCriterion : PropertyCriterion
    {
        /// <summary>
        /// A set, so duplicate values collapse and each distinct value becomes a single SQL
        /// parameter.
        /// </summary>
        private HashSet<object> _comparisonValues = new HashSet<object>();

        /// <summary>
        /// Defaults constructor.
        /// </summary>
        public PropertyInSetCriterion()
        {
        }

        /// <summary>
        /// Constructors that simply specifies a property name.
        /// </summary>
        /// <param name="propertyName">The name of a property.</param>
        public PropertyInSetCriterion(string propertyName)
            : base(propertyName)
        {
        }

        /// <summary>
        /// Constructors that specifies a property name and set of comparison values.
        /// </summary>
        /// <param name="propertyName">The name of a property.</param>
        /// <param name="comparisonValues">An enumerable of comparison values, such as an array or a List&lt;object&gt;.</param>
        public PropertyInSetCriterion(string propertyName, IEnumerable comparisonValues)
            : base(propertyName)
        {
            if (comparisonValues != null)
            {
                // Each element is cast to IComparable, so an element that does not implement it
                // throws InvalidCastException.
                foreach (IComparable comparisonValue in comparisonValues)
                {
                    _comparisonValues.Add(comparisonValue);
                }
            }
        }

        /// <summary>
        /// Constructors that specifies a property name and set of comparison values.
        /// </summary>
        /// <param name="propertyName">The name of a property.</param>
        /// <param name="comparisonValues">An enumerable of comparison values, such as Arrays, List&lt;object&gt;, HashSet&lt;object&gt;, etc.</param>
        public PropertyInSetCriterion(string propertyName, IEnumerable<object> comparisonValues)
            : base(propertyName)
        {
            if (comparisonValues != null)
            {
                foreach (IComparable comparisonValue in comparisonValues)
                {
                    // A null element gets past the cast but is kept as null in the set.
                    _comparisonValues.Add(comparisonValue);
                }
            }
        }

        /// <summary>
        /// Not a data member, so these values are not part of the data contract.
        /// </summary>
        public virtual HashSet<object> ComparisonValues
        {
            get { return _comparisonValues; }
            internal set { _comparisonValues = value; }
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

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(PropertyName);
            builder.Append(" in (");

            int i = 0;

            foreach (IComparable value in ComparisonValues)
            {
                // A separator goes before every value except the first.
                if (i++ > 0)
                {
                    builder.Append(", ");
                }

                builder.AppendFormat("{{{0}}}", value);
            }

            builder.Append(')');

            return builder.ToString();
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace WellaNor.VMPS.Model.Criteria
{
    /// <summary>
    /// A Criterion that can contain other Criterion.
    /// </summary>
    [DataContract]
    [KnownType(typeof(List<Criterion>))]
    [KnownType(typeof(UnionCriterion))]
    [KnownType(typeof(IntersectionCriterion))]
    [KnownType(typeof(NegationCriterion))]
    [KnownType(typeof(PropertyComparisonCriterion))]
    [KnownType(typeof(PropertyInSetCriterion))]
    public abstract class ConnectionCriterion : Criterion, IEnumerable<Criterion>
    {
        /// <summary>
        /// Starts as an empty list, so Add and enumeration work on a new instance.
        /// </summary>
        private IList<Criterion> _criteria = new List<Criterion>();

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected ConnectionCriterion() { }

        /// <summary>
        /// Constructor that initializes the criterion from an IEnumerable.
        /// </summary>
        /// <param name="criteria">A list of criteria to add to this criterion.</param>
        protected ConnectionCriterion(IEnumerable<Criterion> criteria)
        {
            // A null criteria argument throws here; null elements are added as they are.
            foreach (Criterion criterion in criteria)
            {
                Add(criterion);
            }
        }

        public Criterion Add(Criterion criterion)
        {
            // Neither null nor a repeated child is rejected here.
            Criteria.Add(criterion);
            return criterion;
        }

        [DataMember]
        public virtual IList<Criterion> Criteria
        {
            get { return _criteria; }
            internal set { _criteria = value; }
        }

        /// <summary>
        /// String that can connect 2 Criterion. For example, " and " or " or ".
        /// </summary>
        protected abstract string ConnectionName { get; }

        /// <summary>
        /// Combine multiple criterion of a specified type.
        /// </summary>
        /// <typeparam name="T">A type that inherits from <see cref="ConnectionCriterion"/>.</typeparam>
        /// <param name="criteria">Any number of criteria to combine.</param>
        /// <remarks>
        ///     <flowdiagram>
        ///         <node title="All criteria are null" id="n1">
        ///             <edge title="true" toNode="return null" />
        ///             <edge title="false" toNode="n2" />
        ///         </node>
        ///         <node title="Only 1 criterion or a null" id="n2">
        ///             <edge title="true" toNode="return the non-null criteria" />
        ///             <edge title="false" toNode="return a new criteria of type T with added criteria" />
        ///         </node>
        ///     </flowdiagram>
        /// </remarks>
        public static Criterion Combine<T>(params Criterion[] criteria) where T : ConnectionCriterion, new()
        {
            // An empty or null argument list yields null, not an empty connection.
            if (criteria == null || criteria.Length == 0)
            {
                return null;
            }

            // With two items and a null second one the first is returned, even when it is also
            // null; that is the null result for (null, null).
            if (criteria.Length == 1 || (criteria.Length == 2 && criteria[1] == null))
            {
                return criteria[0];
            }

            if (criteria.Length == 2 && criteria[0] == null)
            {
                return criteria[1];
            }

            // For three or more items, or two non-null ones, the nulls are dropped into a new T;
            // for example, (a, null, b) gives T with children [a, b].
            T criterion = new T();
            IList<Criterion> list = criterion.Criteria;

            foreach (Criterion c in criteria)
            {
                if (c != null)
                {
                    list.Add(c);
                }
            }

            // After the nulls are dropped there may be no children or a single one left, so the
            // wrapper is only returned with two or more.
            switch (list.Count)
            {
                case 0:
                    return null;

                case 1:
                    return list[0];

                default:
                    return criterion;
            }
        }

        public virtual IEnumerator<Criterion> GetEnumerator()
        {
            return Criteria.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Builds a string representation of the criterion.
        /// </summary>
        /// <returns>String value of the criterion.</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append('(');

            foreach (Criterion criterion in Criteria)
            {
                // A length above 1 means a child has already been written after the opening
                // parenthesis; an empty child writes nothing, so no separator follows it.
                if (builder.Length > 1)
                {
                    builder.Append(ConnectionName);
                }

                builder.Append(criterion);
            }

            builder.Append(')');

            return builder.ToString();
        }
    }
}

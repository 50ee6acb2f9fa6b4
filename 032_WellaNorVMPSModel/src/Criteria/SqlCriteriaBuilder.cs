/*
 * Translates a criteria tree into a SQL boolean expression plus a list of SqlParameter objects.
 * The constructor runs the visit at once: each Visit overload appends its text to one shared
 * buffer, so recursion order decides where text lands, while comparison values go into the
 * parameter list under generated names. Callers then read SqlWhereClause or SqlCriteria for the
 * text and SqlParameters for the values, which must be bound to the same command because the text
 * refers to them only by name.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

namespace WellaNor.VMPS.Model.Criteria
{
    public class SqlCriteriaBuilder : ICriterionVisitor<StringBuilder>
    {
        /// <summary>
        /// Prefix written before each parameter name in the SQL text.
        /// </summary>
        private const char _parameterChar = '@';
        /// <summary>
        /// Filled with the current parameter count, so names run P0, P1, P2 in the order values are
        /// visited.
        /// </summary>
        private const string _parameterNameFormat = "P{0}";

        private readonly StringBuilder _expressionBuff = new StringBuilder();
        private readonly List<SqlParameter> _parameters = new List<SqlParameter>();
        /// <summary>
        /// Optional map from property name to column text; it may be null, in which case every
        /// property name is quoted as an identifier.
        /// </summary>
        private readonly IDictionary<string, string> _propertyToColumnNameMap;

        public SqlCriteriaBuilder(Criterion criteriaGraph)
            : this(criteriaGraph, null)
        {
        }

        public SqlCriteriaBuilder(Criterion criteriaGraph, IDictionary<string, string> propertyToColumnNameMap)
        {
            _propertyToColumnNameMap = propertyToColumnNameMap;

            if (criteriaGraph != null)
            {
                // The whole tree is walked here, so the properties can be read afterwards with no
                // further calls; a null graph leaves the buffer empty.
                criteriaGraph.Accept(this);
            }
        }

        #region Properties

        public string SqlWhereClause
        {
            get
            {
                // An empty buffer yields an empty string, so a caller can append the result to a
                // query without leaving a bare WHERE.
                return _expressionBuff.Length > 0
                    ? " WHERE " + _expressionBuff
                    : string.Empty;
            }
        }

        public string SqlCriteria
        {
            get { return _expressionBuff.ToString(); }
        }

        public IList<SqlParameter> SqlParameters
        {
            get { return _parameters; }
        }

        #endregion

        #region ICriterionVisitor<StringBuilder> Members

        StringBuilder ICriterionVisitor<StringBuilder>.Visit(IntersectionCriterion criterion)
        {
            if (criterion.Criteria.Count == 0)
            {
                // An empty intersection becomes 1=1, which matches every row.
                _expressionBuff.Append("1=1");
            }
            else
            {
                Visit(criterion, " AND ");
            }

            return _expressionBuff;
        }

        StringBuilder ICriterionVisitor<StringBuilder>.Visit(NegationCriterion criterion)
        {
            // A negation with no inner criterion contributes no text at all.
            if (criterion.NegatedCriterion != null)
            {
                _expressionBuff.Append("NOT (");
                criterion.NegatedCriterion.Accept(this);
                _expressionBuff.Append(")");
            }

            return _expressionBuff;
        }

        StringBuilder ICriterionVisitor<StringBuilder>.Visit(PropertyComparisonCriterion criterion)
        {
            string comparisonOpInSql = StringEnum.GetStringValue(criterion.ComparisonCondition);
            // For operators ending in LIKE, both the column and the parameter are wrapped in
            // LOWER, so the match ignores case; for example, property Name with such a condition
            // gives LOWER([Name]) followed by the operator and LOWER(@P0).
            string columnOpParamFormat = comparisonOpInSql.EndsWith("LIKE") ? "LOWER({0})" : "{0}";

            _expressionBuff.AppendFormat(columnOpParamFormat, GetColumnName(criterion.PropertyName));
            _expressionBuff.Append(' ');
            _expressionBuff.Append(comparisonOpInSql);

            switch (criterion.ComparisonCondition)
            {
                // Null tests take no right-hand operand, so no parameter is created for them.
                case ComparisonCondition.IsNull:
                case ComparisonCondition.IsNotNull:
                    break;

                default:
                    _expressionBuff.Append(' ');
                    // The name is taken before the parameter is added, so it reflects the number
                    // of parameters already present.
                    string name = MakeParameterName();
                    _expressionBuff.AppendFormat(columnOpParamFormat, string.Format("{0}{1}", _parameterChar, name));
                    _parameters.Add(new SqlParameter(name, criterion.ComparisonValue));
                    break;
            }

            return _expressionBuff;
        }

        StringBuilder ICriterionVisitor<StringBuilder>.Visit(PropertyInSetCriterion criterion)
        {
            _expressionBuff.Append(GetColumnName(criterion.PropertyName));
            _expressionBuff.Append(" IN (");

            // An empty set writes IN (NULL); since a comparison with NULL is never true, the test
            // matches no row.
            if (criterion.ComparisonValues.Count == 0)
            {
                _expressionBuff.Append("NULL");
            }
            else
            {
                // Remembering the count before the loop lets the comma test tell the first value
                // from later ones even when earlier criteria already added parameters; for
                // example, with three parameters present and values a and b, the text is IN (@P3,
                // @P4).
                int before = _parameters.Count;

                foreach (IComparable comparisonValue in criterion.ComparisonValues)
                {
                    if (before < _parameters.Count)
                    {
                        _expressionBuff.Append(", ");
                    }

                    string name = MakeParameterName();

                    _expressionBuff.AppendFormat("{0}{1}", _parameterChar, name);
                    // Null set members are sent as DBNull.Value.
                    _parameters.Add(new SqlParameter(name, (object)comparisonValue ?? DBNull.Value));
                }
            }

            _expressionBuff.Append(')');

            return _expressionBuff;
        }

        /// <summary>
        /// An empty union at the top level appends nothing; nested, it writes 1=0, which matches no row.
        /// </summary>
        StringBuilder ICriterionVisitor<StringBuilder>.Visit(UnionCriterion criterion)
        {
            if (criterion.Criteria.Count == 0 && _expressionBuff.Length > 0)
            {
                _expressionBuff.Append("1=0");
            }

            Visit(criterion, " OR ");
            return _expressionBuff;
        }

        #endregion

        /// <summary>
        /// Appends the child criteria of a connection criterion, joined by the given operator.
        /// </summary>
        /// <param name="criterion">The connection criterion to visit.</param>
        /// <param name="connectionOperator">The SQL operator placed between child criteria.</param>
        protected void Visit(ConnectionCriterion criterion, string connectionOperator)
        {
            // Children are wrapped in parentheses and joined by the operator, so A and B under an
            // intersection become (A AND B), and nesting keeps precedence; each child appends its
            // own text through Accept.
            if (criterion.Criteria.Count > 0)
            {
                _expressionBuff.Append("(");

                int i = 0;
                foreach (Criterion child in criterion.Criteria)
                {
                    if (i++ > 0)
                    {
                        _expressionBuff.Append(connectionOperator);
                    }

                    child.Accept(this);
                }

                _expressionBuff.Append(")");
            }
        }

        protected virtual string GetColumnName(string propertyName)
        {
            string colName;

            // A property with no entry in the map, or no map at all, is quoted with
            // SqlCommandBuilder.QuoteIdentifier, which by default wraps the name in square
            // brackets, so Name becomes [Name]; a mapped column name is used as given, without
            // quoting.
            if (_propertyToColumnNameMap == null || !_propertyToColumnNameMap.TryGetValue(propertyName, out colName))
            {
                using (SqlCommandBuilder commandBuilder = new SqlCommandBuilder())
                {
                    return commandBuilder.QuoteIdentifier(propertyName);
                }
            }

            return colName;
        }

        /// <summary>
        /// Virtual so subclasses can change naming; the default is based on the parameter count, so
        /// it must be called before the new parameter is added for each name to stay unique.
        /// </summary>
        protected virtual string MakeParameterName()
        {
            return string.Format(_parameterNameFormat, _parameters.Count);
        }
    }
}

/*
 * Checks the SQL text and parameter list SqlCriteriaBuilder produces from a criterion tree.
 * Property names become bracketed identifiers unless mapped to a column expression, values go out
 * as numbered parameters, and empty groups get fixed forms. SqlWhereClause is SqlCriteria with a
 * leading WHERE, and the ConnectionCriterion.Combine helper is covered too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.VMPS.Model.Criteria;
using Xunit;

namespace WellaNor.VMPS.Model.Tests
{
    public class SqlCriteriaBuilderTests
    {
        [Fact]
        public void BuildsParameterisedWhereFromNestedCriteria()
        {
            var criteria = new IntersectionCriterion(new Criterion[]
            {
                new PropertyComparisonCriterion("Name", ComparisonCondition.Matches, "web%"),
                new UnionCriterion(new Criterion[]
                {
                    new PropertyComparisonCriterion("Cpu", ComparisonCondition.GreaterThanOrEqualTo, 2),
                    new PropertyComparisonCriterion("Owner", ComparisonCondition.IsNull),
                }),
                new NegationCriterion(new PropertyInSetCriterion("State", new object[] { "Off", "Off", "Error" })),
            });

            // Only Cpu is mapped, so it is written as vm.CPUCount without brackets; the other
            // names are bracketed.
            var builder = new SqlCriteriaBuilder(criteria, new Dictionary<string, string> { { "Cpu", "vm.CPUCount" } });

            // Matches lowers both sides of LIKE, and IsNull takes no parameter. The set's repeated
            // Off is sent once, so four values fill @P0 to @P3 in the order they appear.
            Assert.Equal(" WHERE (LOWER([Name]) LIKE LOWER(@P0) AND (vm.CPUCount >= @P1 OR [Owner] IS NULL)"
                + " AND NOT ([State] IN (@P2, @P3)))", builder.SqlWhereClause);
            Assert.Equal(new[] { "P0", "P1", "P2", "P3" }, builder.SqlParameters.Select(p => p.ParameterName));
            Assert.Equal(new object[] { "web%", 2, "Off", "Error" }, builder.SqlParameters.Select(p => p.Value));
        }

        [Fact]
        public void EmptyTreesAndSetsGiveTheirFixedForms()
        {
            Assert.Equal(string.Empty, new SqlCriteriaBuilder(null).SqlWhereClause);
            Assert.Equal(string.Empty, new SqlCriteriaBuilder(new UnionCriterion()).SqlWhereClause);
            Assert.Equal(" WHERE 1=1", new SqlCriteriaBuilder(new IntersectionCriterion()).SqlWhereClause);

            var emptySet = new SqlCriteriaBuilder(new PropertyInSetCriterion("Id", new object[0]));
            // An empty set gives IN (NULL) with no parameters, a condition that is never true.
            Assert.Equal("[Id] IN (NULL)", emptySet.SqlCriteria);
            Assert.Empty(emptySet.SqlParameters);
        }

        [Fact]
        public void NestedEmptyUnionMatchesNoRow()
        {
            var builder = new SqlCriteriaBuilder(new IntersectionCriterion(new Criterion[]
            {
                new PropertyComparisonCriterion("A", ComparisonCondition.Equals, 1),
                new UnionCriterion(),
            }));

            // Inside an intersection an empty union becomes 1=0, so the whole AND matches no row.
            Assert.Equal("([A] = @P0 AND 1=0)", builder.SqlCriteria);
        }

        [Fact]
        public void UnmappedNamesAreQuotedAsIdentifiersNotInlined()
        {
            var builder = new SqlCriteriaBuilder(
                new PropertyComparisonCriterion("a]; DROP TABLE x--", ComparisonCondition.NotEquals, "'1'"));

            // The closing bracket in the name is doubled, so the whole text stays one identifier,
            // and the quoted value is passed unchanged as a parameter.
            Assert.Equal("[a]]; DROP TABLE x--] <> @P0", builder.SqlCriteria);
            Assert.Equal("'1'", builder.SqlParameters.Single().Value);
        }

        [Fact]
        public void NullPropertyNameIsRefused()
        {
            Assert.Throws<ArgumentNullException>(() =>
                new SqlCriteriaBuilder(new PropertyComparisonCriterion(null, ComparisonCondition.Equals, 1)));
        }

        [Fact]
        public void CombineDropsNullsAndUnwrapsSingleCriterion()
        {
            var a = new PropertyComparisonCriterion("A", ComparisonCondition.Equals, 1);
            var b = new PropertyComparisonCriterion("B", ComparisonCondition.Equals, 2);

            Assert.Null(ConnectionCriterion.Combine<UnionCriterion>(null, null));
            // Nulls are dropped; a single remaining criterion is returned itself, and none gives
            // null.
            Assert.Same(a, ConnectionCriterion.Combine<UnionCriterion>(null, a, null));

            var union = Assert.IsType<UnionCriterion>(ConnectionCriterion.Combine<UnionCriterion>(a, null, b));
            Assert.Equal(new Criterion[] { a, b }, union.Criteria);
        }
    }
}

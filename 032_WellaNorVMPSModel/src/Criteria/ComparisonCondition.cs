/*
 * Lists the comparison operators a criterion can use, each tagged through StringValue with its SQL
 * operator text, such as "LIKE" or "IS NULL".
 */
namespace WellaNor.VMPS.Model.Criteria
{
#pragma warning disable 1591
	public enum ComparisonCondition
  {
    [StringValue("=")] Equals,
    [StringValue("<>")] NotEquals,
    [StringValue("<")] LessThan,
    [StringValue("<=")] LessThanOrEqualTo,
    [StringValue(">")] GreaterThan,
    [StringValue(">=")] GreaterThanOrEqualTo,
    [StringValue("LIKE")] Matches,
    [StringValue("NOT LIKE")] DoesNotMatch,
    [StringValue("IS NULL")] IsNull,
    [StringValue("IS NOT NULL")] IsNotNull
  }
#pragma warning restore 1591
}

// ReSharper disable InconsistentNaming

namespace WellaNor.VMPS.Model.Criteria
{
#pragma warning disable 1591
	/// <summary>
	/// A visitor with one Visit overload for each of the five criterion kinds, so one
	/// implementation can turn any of them into a T.
	/// </summary>
	public interface ICriterionVisitor<T>
  {
    T Visit(IntersectionCriterion criterion);
    T Visit(NegationCriterion criterion);
    T Visit(PropertyComparisonCriterion criterion);
    T Visit(PropertyInSetCriterion criterion);
    T Visit(UnionCriterion criterion);
  }
#pragma warning restore 1591
}

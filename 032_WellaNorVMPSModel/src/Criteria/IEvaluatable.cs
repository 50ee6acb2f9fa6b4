/*
 * Marks objects that expose a Criterion as their root to evaluate.
 */
namespace WellaNor.VMPS.Model.Criteria
{
#pragma warning disable 1591
	public interface IEvaluatable
  {
    Criterion RootCriterion { get; }
  }
#pragma warning restore 1591
}

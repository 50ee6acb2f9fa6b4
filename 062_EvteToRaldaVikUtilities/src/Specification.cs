/*
 * Composable predicates over T: subclasses implement IsSatisfiedBy, and the And and Or forms wrap
 * two specifications into one, so condition trees can be built and tested.
 */
namespace EvteTo.RaldaVik.Utilities
{
	public abstract class Specification<T>
	{
		public abstract bool IsSatisfiedBy(T item);
	}

	public class AndSpecification<T> : Specification<T>
	{
		private Specification<T> left;
		private Specification<T> right;

		public AndSpecification(Specification<T> left, Specification<T> right)
		{
			this.left = left;
			this.right = right;
		}

		public override bool IsSatisfiedBy(T item)
		{
			// Short-circuits: right is skipped when left is false.
			return left.IsSatisfiedBy(item) && right.IsSatisfiedBy(item);
		}
	}

	public class OrSpecification<T> : Specification<T>
	{
		private Specification<T> left;
		private Specification<T> right;

		public OrSpecification(Specification<T> left, Specification<T> right)
		{
			this.left = left;
			this.right = right;
		}

		public override bool IsSatisfiedBy(T item)
		{
			// right is only checked when left fails.
			return left.IsSatisfiedBy(item) || right.IsSatisfiedBy(item);
		}
	}
}

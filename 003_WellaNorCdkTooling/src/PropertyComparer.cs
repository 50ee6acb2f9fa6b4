namespace WellaNor.Cdk.Tooling
{
	using System;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.Reflection;

	/// <summary>
	/// Equality comparer that uses either a supplied function or the value of one property.
	/// </summary>
	public class PropertyComparer<T> : EqualityComparer<T>
	{
		private Func<T, T, bool> comparisonFunction;
		private PropertyInfo propertyInfo;

		public PropertyComparer(Func<T, T, bool> comparerFunc)
		{
			comparisonFunction = comparerFunc;
		}

		public PropertyComparer(Expression<Func<T, object>> propertyExpression)
		{
			if (propertyExpression == null)
			{
				throw new ArgumentNullException("propertyExpression");
			}

			MemberExpression memberExpression;
			switch (propertyExpression.Body.NodeType)
			{
				// A value-type property in an object-returning lambda is wrapped in a conversion
				// node, which is unwrapped here to reach the member.
				case ExpressionType.Convert:
				case ExpressionType.ConvertChecked:
					var unaryExpression = propertyExpression.Body as UnaryExpression;
					memberExpression = unaryExpression != null ? unaryExpression.Operand as MemberExpression : null;
					break;
				default:
					memberExpression = propertyExpression.Body as MemberExpression;
					break;
			}

			var tempProp = memberExpression != null ? memberExpression.Member as PropertyInfo : null;
			if (tempProp == null)
			{
				throw new ArgumentException(ApplicationResources.PropertySupport_ExpressionNotProperty_Exception, "propertyExpression");
			}
			propertyInfo = tempProp;
		}

		public override bool Equals(T x, T y)
		{
			if (comparisonFunction != null)
			{
				return comparisonFunction(x, y);
			}
			else
			{
				// Throws if the property value of x is null.
				return propertyInfo.GetValue(x, null).Equals(propertyInfo.GetValue(y, null));
			}
		}

		public override int GetHashCode(T obj)
		{
			// The hash comes from ToString, not from the compared property, so two items equal by
			// property can land in different hash buckets.
			return obj.ToString()
				.GetHashCode();
		}
	}
}

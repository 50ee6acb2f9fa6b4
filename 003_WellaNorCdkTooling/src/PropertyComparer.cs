/*
 * Equality comparer that compares two objects either with a supplied function or by the value of
 * one property picked out by an expression. The expression constructor resolves that property once
 * and keeps its PropertyInfo. Equals and GetHashCode then read the property on each object by
 * reflection.
 */
namespace WellaNor.Cdk.Tooling
{
	using System;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.Reflection;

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
				// A value-type property boxed to object shows up as a Convert node around the
				// member access. For example, s => s.Id on an int Id gives such a node, so the
				// member is taken from its operand.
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
				// Null property values are compared without dereferencing them.
				return object.Equals(propertyInfo.GetValue(x, null), propertyInfo.GetValue(y, null));
			}
		}

		public override int GetHashCode(T obj)
		{
			if (propertyInfo != null)
			{
				var value = propertyInfo.GetValue(obj, null);
				return value != null ? value.GetHashCode() : 0;
			}

			// With a comparison function the hash comes from ToString.
			return obj.ToString()
				.GetHashCode();
		}
	}
}

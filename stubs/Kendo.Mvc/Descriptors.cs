// Stand-in for Kendo UI for ASP.NET MVC (Kendo.Mvc): the filter, sort and group descriptors of a
// grid's data source request. A filter descriptor builds its own predicate over a member path.
namespace Kendo.Mvc
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// The enum in this stub stops at IsNotNull, while Kendo's own FilterOperator also has members
    /// such as IsContainedIn, IsEmpty and IsNotEmpty, so a descriptor here cannot carry those
    /// operators.
    /// </summary>
    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        DoesNotContain,
        IsNull,
        IsNotNull,
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or,
    }

    public interface IFilterDescriptor
    {
        /// <summary>The predicate body over <paramref name="instance"/>.</summary>
        Expression CreateFilterExpression(Expression instance);
    }

    public class FilterDescriptor : IFilterDescriptor
    {
        public FilterDescriptor()
        {
        }

        public FilterDescriptor(string member, FilterOperator filterOperator, object filterValue)
        {
            this.Member = member;
            this.Operator = filterOperator;
            this.Value = filterValue;
        }

        public string Member { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }

        public Expression CreateFilterExpression(Expression instance)
        {
            var member = MemberPath.Access(instance, this.Member);
            switch (this.Operator)
            {
                case FilterOperator.IsNull:
                    return Expression.Equal(member, Expression.Constant(null, member.Type));
                case FilterOperator.IsNotNull:
                    return Expression.NotEqual(member, Expression.Constant(null, member.Type));
            }

            var value = Expression.Constant(MemberPath.ConvertValue(this.Value, member.Type), member.Type);
            if (member.Type == typeof(string))
            {
                switch (this.Operator)
                {
                    case FilterOperator.StartsWith:
                        return Expression.Call(member, "StartsWith", null, value);
                    case FilterOperator.EndsWith:
                        return Expression.Call(member, "EndsWith", null, value);
                    case FilterOperator.Contains:
                        return Expression.Call(member, "Contains", null, value);
                    case FilterOperator.DoesNotContain:
                        return Expression.Not(Expression.Call(member, "Contains", null, value));
                    case FilterOperator.IsEqualTo:
                    case FilterOperator.IsNotEqualTo:
                        break;
                    default:
                        // Strings order through string.Compare, as the query providers translate it.
                        var compare = Expression.Call(typeof(string).GetMethod("Compare", new[] { typeof(string), typeof(string) }), member, value);
                        return Compare(compare, Expression.Constant(0), this.Operator);
                }
            }

            return Compare(member, value, this.Operator);
        }

        private static Expression Compare(Expression left, Expression right, FilterOperator filterOperator)
        {
            switch (filterOperator)
            {
                case FilterOperator.IsEqualTo:
                    return Expression.Equal(left, right);
                case FilterOperator.IsNotEqualTo:
                    return Expression.NotEqual(left, right);
                case FilterOperator.IsLessThan:
                    return Expression.LessThan(left, right);
                case FilterOperator.IsLessThanOrEqualTo:
                    return Expression.LessThanOrEqual(left, right);
                case FilterOperator.IsGreaterThan:
                    return Expression.GreaterThan(left, right);
                case FilterOperator.IsGreaterThanOrEqualTo:
                    return Expression.GreaterThanOrEqual(left, right);
                default:
                    throw new NotSupportedException("The operator " + filterOperator + " does not apply to " + left.Type.Name + ".");
            }
        }
    }

    public class CompositeFilterDescriptor : IFilterDescriptor
    {
        public CompositeFilterDescriptor()
        {
            this.FilterDescriptors = new List<IFilterDescriptor>();
        }

        public FilterCompositionLogicalOperator LogicalOperator { get; set; }

        public IList<IFilterDescriptor> FilterDescriptors { get; set; }

        public Expression CreateFilterExpression(Expression instance)
        {
            return ExpressionBuilder.Combine(this.FilterDescriptors, instance, this.LogicalOperator);
        }
    }

    public class SortDescriptor
    {
        public SortDescriptor()
        {
        }

        public SortDescriptor(string member, ListSortDirection order)
        {
            this.Member = member;
            this.SortDirection = order;
        }

        public string Member { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }

    /// <summary>
    /// Empty in this stub, while Kendo's GroupDescriptor also carries the group's member type and
    /// aggregate functions, so a group here holds only a member and a sort direction.
    /// </summary>
    public class GroupDescriptor : SortDescriptor
    {
    }

    /// <summary>
    /// Turns filter descriptors into a predicate.
    /// </summary>
    public static class ExpressionBuilder
    {
        /// <summary>
        /// The predicate that holds when every descriptor holds (true when there are none).
        /// </summary>
        public static Expression<Func<T, bool>> Expression<T>(IList<IFilterDescriptor> filterDescriptors)
        {
            var parameter = System.Linq.Expressions.Expression.Parameter(typeof(T), "item");
            return System.Linq.Expressions.Expression.Lambda<Func<T, bool>>(Combine(filterDescriptors, parameter, FilterCompositionLogicalOperator.And), parameter);
        }

        internal static LambdaExpression Lambda(Type itemType, IList<IFilterDescriptor> filterDescriptors)
        {
            var parameter = System.Linq.Expressions.Expression.Parameter(itemType, "item");
            return System.Linq.Expressions.Expression.Lambda(Combine(filterDescriptors, parameter, FilterCompositionLogicalOperator.And), parameter);
        }

        internal static Expression Combine(IEnumerable<IFilterDescriptor> filters, Expression instance, FilterCompositionLogicalOperator logicalOperator)
        {
            Expression result = null;
            foreach (var filter in filters ?? Enumerable.Empty<IFilterDescriptor>())
            {
                var next = filter.CreateFilterExpression(instance);
                result = result == null ? next
                    : logicalOperator == FilterCompositionLogicalOperator.And ? System.Linq.Expressions.Expression.AndAlso(result, next)
                    : System.Linq.Expressions.Expression.OrElse(result, next);
            }

            return result ?? System.Linq.Expressions.Expression.Constant(true);
        }
    }

    internal static class MemberPath
    {
        /// <summary>
        /// The access to a dotted member path ("Owner.Name") on the instance.
        /// </summary>
        public static Expression Access(Expression instance, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("A descriptor needs a member.", "path");
            }

            return path.Split('.').Aggregate(instance, Expression.PropertyOrField);
        }

        /// <summary>
        /// The value as the member's type: a grid sends numbers, dates and flags that may come as
        /// text or as another numeric type.
        /// </summary>
        public static object ConvertValue(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || target.IsInstanceOfType(value))
            {
                return value;
            }

            if (target.IsEnum)
            {
                return value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, value);
            }

            if (target == typeof(Guid))
            {
                return new Guid(value.ToString());
            }

            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

/*
 * Builds LINQ expression trees at runtime from dotted property paths given as strings, so an
 * IQueryable can be sorted or filtered by a member name known only at runtime.
 * ToPropertyExpression turns a path into a typed selector lambda, which the OrderBy and ThenBy
 * variants hand to ApplyOrder; ApplyOrder finds the matching Queryable method by reflection and
 * invokes it. ToWhereContainsExpression and WhereContains walk the same kind of path and build a
 * filter predicate whose comparison depends on the final property type. Intersect and Distinct
 * wrap an equality delegate in LambdaComparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Web.Common.Utilities
{
    public static class LinqExtensions
    {
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static LambdaExpression ToPropertyExpression<T>(this string property)
        {
            if (property != null)
            {
                // A path such as "Customer.Name" splits into two segments, and each segment is
                // looked up on the type produced by the previous one, giving x => x.Customer.Name;
                // an unknown segment makes GetProperty return null, and Expression.Property then
                // throws.
                var properties = property.Split('.');
                var type = typeof(T);
                var arg = Expression.Parameter(type, "x");

                Expression expr = arg;
                PropertyInfo pi;
                foreach (var subProperty in properties)
                {
                    pi = type.GetProperty(subProperty);
                    expr = Expression.Property(expr, pi);
                    type = pi.PropertyType;
                }

                // Now build delegate of type Func<T, type> for dynamic property expression
                var delegateType = typeof(Func<,>).MakeGenericType(typeof(T), type);
                // The delegate type Func<T, TProp> is built from the last property's type, so the
                // lambda's ReturnType is exact; ApplyOrder uses it as the key type, for example
                // Func<Order, string> for "Customer.Name" on Order.
                return Expression.Lambda(delegateType, expr, arg);
            }

            // ApplyOrder reads ReturnType without checking, so this null must not be passed to the
            // ordering methods.
            return null;
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static Expression<Func<T, bool>> ToWhereContainsExpression<T>(this string property, string filterValue)
        {
            if (property != null && filterValue != null)
            {
                var type = typeof(T);
                var properties = property.Split('.');
                
                var arg = Expression.Parameter(type, "x");

                Expression expr = arg;
                PropertyInfo pi;
                foreach (var subProperty in properties)
                {
                    pi = type.GetProperty(subProperty);
                    expr = Expression.Property(expr, pi);
                    type = pi.PropertyType;
                }

                // Nullable and plain bool share this branch; bool.Parse accepts only true or false
                // in any letter case and throws FormatException on anything else.
                if (type == typeof(bool?) || type == typeof(bool))
                {
                    var filter = bool.Parse(filterValue);
                    var value = Expression.Constant(filter, typeof(bool));
                    // Equals(bool) is declared on bool, so the property is converted to bool for the
                    // call target; the filter value is always a non-nullable constant.
                    var call = Expression.Call(Expression.Convert(expr, typeof(bool)), typeof(bool).GetMethod("Equals", new[] { typeof(bool) }), value);
                    return Expression.Lambda<Func<T, bool>>(call, arg);
                }
                else if (type == typeof(byte?) || type == typeof(byte))
                {
                    // Parsed with the current culture; a number above 255 throws
                    // OverflowException.
                    var filter = byte.Parse(filterValue, CultureInfo.CurrentCulture);
                    var value = Expression.Constant(filter, typeof(byte));
                    var call = Expression.Call(Expression.Convert(expr, typeof(byte)), typeof(byte).GetMethod("Equals", new[] { typeof(byte) }), value);
                    return Expression.Lambda<Func<T, bool>>(call, arg);
                }
                else if (type == typeof(DateTime?) || type == typeof(DateTime))
                {
                    // The time of day is dropped: a filter of 14:30 on some day becomes the
                    // half-open range from that day's midnight up to the next midnight, so any
                    // timestamp on that calendar day matches.
                    var filter = DateTime.Parse(filterValue, CultureInfo.CurrentCulture);
                    var filterMin = filter.Date;
                    var filterMax = filterMin.AddDays(1);
                    var valueMin = Expression.Constant(filterMin, typeof(DateTime));
                    var valueMax = Expression.Constant(filterMax, typeof(DateTime));
                    // Converting to plain DateTime gives both comparison operands the same type as
                    // the constants, whether the property is nullable or not.
                    var nullableExp = Expression.Convert(expr, typeof(DateTime));
                    var greater = Expression.GreaterThanOrEqual(nullableExp, valueMin);
                    var less = Expression.LessThan(nullableExp, valueMax);
                    // Expression.And on two bools is a non-short-circuit logical AND, so both
                    // bounds are evaluated; the truth value is the same as with AndAlso.
                    var and = Expression.And(greater, less);
                    return Expression.Lambda<Func<T, bool>>(and, arg);
                }
                else
                {
                    // Every other type reaches this branch, which calls string's ToLower and
                    // Contains on the property, so the final property must be a string or
                    // Expression.Call throws ArgumentException.
                    var toLowerMethod = typeof(string).GetMethod("ToLower", new Type[] { });
                    var toLowerCall = Expression.Call(expr, toLowerMethod);
                    var method = typeof(string).GetMethod("Contains", new[] { typeof(string) });
                    // Both sides are lowered, which makes the match case-insensitive: property
                    // "Smith" with filter "MIT" compares "smith" against "mit" and matches.
                    var value = Expression.Constant(filterValue.ToLower(CultureInfo.CurrentCulture), typeof(string));
                    var call = Expression.Call(toLowerCall, method, value);
                    return Expression.Lambda<Func<T, bool>>(call, arg);
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the filter directly to the query, but handles only the date range and the string
        /// cases; bool or byte properties fall through to the string branch.
        /// </summary>
        public static IQueryable<T> WhereContains<T>(this IQueryable<T> query, string property, string filterValue)
        {
            if (query != null && property != null && filterValue != null)
            {
                var type = typeof(T);
                var properties = property.Split('.');
                
                var arg = Expression.Parameter(type, "x");

                Expression expr = arg;
                PropertyInfo pi;
                foreach (var subProperty in properties)
                {
                    pi = type.GetProperty(subProperty);
                    expr = Expression.Property(expr, pi);
                    type = pi.PropertyType;
                }

                if (type == typeof(DateTime?) || type == typeof(DateTime))
                {
                    var filter = DateTime.Parse(filterValue, CultureInfo.CurrentCulture);
                    var filterMin = filter.Date;
                    var filterMax = filterMin.AddDays(1);
                    var valueMin = Expression.Constant(filterMin, typeof(DateTime));
                    var valueMax = Expression.Constant(filterMax, typeof(DateTime));
                    var nullableExp = Expression.Convert(expr, typeof(DateTime));
                    var greater = Expression.GreaterThanOrEqual(nullableExp, valueMin);
                    var less = Expression.LessThan(nullableExp, valueMax);
                    var and = Expression.And(greater, less);
                    var where = Expression.Lambda<Func<T, bool>>(and, arg);
                    return query.Where(where);
                }
                else
                {
                    var toLowerMethod = typeof(string).GetMethod("ToLower", new Type[] { });
                    var toLowerCall = Expression.Call(expr, toLowerMethod);
                    var method = typeof(string).GetMethod("Contains", new[] { typeof(string) });
                    var value = Expression.Constant(filterValue.ToLower(CultureInfo.CurrentCulture), typeof(string));
                    var call = Expression.Call(toLowerCall, method, value);
                    var where = Expression.Lambda<Func<T, bool>>(call, arg);
                    return query.Where(where);
                }
            }

            // If the query, property or filter is null, null is returned rather than the
            // unfiltered query.
            return null;
        }

        /// <summary>
        /// Each ordering method only supplies the Queryable method name; the selector should come
        /// from ToPropertyExpression on the same T.
        /// </summary>
        public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> source, LambdaExpression propertyExpression)
        {
            return ApplyOrder<T>(source, propertyExpression, "OrderBy");
        }

        public static IOrderedQueryable<T> OrderByDescending<T>(this IQueryable<T> source, LambdaExpression propertyExpression)
        {
            return ApplyOrder<T>(source, propertyExpression, "OrderByDescending");
        }

        /// <summary>
        /// ThenBy and ThenByDescending take an IOrderedQueryable, so they can only follow an
        /// earlier OrderBy or OrderByDescending.
        /// </summary>
        public static IOrderedQueryable<T> ThenBy<T>(this IOrderedQueryable<T> source, LambdaExpression propertyExpression)
        {
            return ApplyOrder<T>(source, propertyExpression, "ThenBy");
        }

        public static IOrderedQueryable<T> ThenByDescending<T>(this IOrderedQueryable<T> source, LambdaExpression propertyExpression)
        {
            return ApplyOrder<T>(source, propertyExpression, "ThenByDescending");
        }

        public static IEnumerable<T> Intersect<T>(this IEnumerable<T> source, IEnumerable<T> source2, Func<T, T, bool> lambdaComparer)
        {
            // Uses the single-delegate LambdaComparer, so every element hashes to 0 and each one
            // is checked against the lambda.
            return source.Intersect(source2, new LambdaComparer<T>(lambdaComparer));
        }

        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source, Func<T, T, bool> lambdaComparer)
        {
            return source.Distinct(new LambdaComparer<T>(lambdaComparer));
        }

        private static IOrderedQueryable<T> ApplyOrder<T>(IQueryable<T> source, LambdaExpression propertyExpression, 
            string methodName)
        {
            // Matching two generic arguments and two parameters picks the (source, keySelector)
            // overload and skips the one taking an IComparer; Single throws unless exactly one
            // method matches. The method is then closed over T and the selector's return type.
            var method = typeof(Queryable).GetMethods()
                .Single(mi => mi.Name == methodName && mi.IsGenericMethodDefinition &&
                    mi.GetGenericArguments().Length == 2 && mi.GetParameters().Length == 2)
                .MakeGenericMethod(typeof(T), propertyExpression.ReturnType);

            // The Queryable methods are static, so the target is null; any exception inside
            // reaches the caller wrapped in TargetInvocationException.
            var result = method.Invoke(null, new object[] { source, propertyExpression });
            return (IOrderedQueryable<T>)result;
        }
    }
}

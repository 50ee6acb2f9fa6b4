/*
 * Builds LINQ predicate lambdas over entity types from three sources: the key values of a loaded
 * entity, permission filter rows tied to a user and scope, and event filter rows compared with a
 * record of original values. A filter row holds a dotted property path, an operator name and a
 * string value. GenerateFilterExpression walks the path one segment per recursive call, descends
 * into generic collections with an any-match test, and ends with a comparison against a value from
 * a caller-supplied resolver. Bracketed placeholder values are replaced by context values, and
 * other strings go through ConvertValue. Duplicate rows are dropped with the nested comparers
 * before the pieces are combined.
 */
namespace WellaNor.Repository.Runtime.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Data.Common;
    using System.Data.Objects.DataClasses;
    using System.Data.Services.Common;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;
    using RepositoryModel;

    static class ExpressionHelpers
    {
        /// <summary>
        /// Reflection handles for the "In" operator: Concat(string, string) wraps the leaf value in
        /// brackets, and Contains searches the filter value for the result.
        /// </summary>
        private static readonly MethodInfo stringContainsMethodInfo = typeof(string).GetMethod("Contains");
        private static readonly MethodInfo stringConcatMethodInfo = typeof(string).GetMethod("Concat", new Type[] { typeof(string), typeof(string) });
        /// <summary>
        /// The comparers hold no state, so one shared instance of each serves every Distinct call.
        /// </summary>
        private static readonly PermissionFilterComparer permissionFilterComparer = new PermissionFilterComparer();
        private static readonly EventFilterComparer eventFilterComparer = new EventFilterComparer();

        /// <summary>
        /// Constant true body, used when a permission set imposes no restriction, so the resulting
        /// lambda matches every entity.
        /// </summary>
        public static readonly Expression DefaultExpression = Expression.Constant(true);

        /// <summary>
        /// Returns a predicate that matches entities whose key properties equal the keys read from
        /// the given instance. For example, a type with an Id property of 5 gives entity =&gt;
        /// entity.Id == 5. Keys come from the first strategy that applies: Edm key scalar
        /// attributes for EntityObject instances, then the DataServiceKey attribute's names, then a
        /// property named Id or TypeName+Id, then properties carrying KeyAttribute. Values are read
        /// through TEntity's properties, so the instance must be of that type.
        /// </summary>
        public static Expression<Func<TEntity, bool>> GenerateEntityIdentityFunc<TEntity>(object entity) where TEntity : class
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            Type entityType = typeof(TEntity);
            Expression predicates = null;
            ParameterExpression entityParameter = Expression.Parameter(entityType, "entity");

            if (entity is EntityObject)
            {
                PropertyInfo[] properties = entityType.GetProperties();
                foreach (PropertyInfo property in
                    properties.Where(
                        property =>
                        property.GetCustomAttributes(typeof(EdmScalarPropertyAttribute), true).OfType<EdmScalarPropertyAttribute>().Any(
                            a => a.EntityKeyProperty)))
                {
                    // Each key becomes an equality against a constant typed as the property, so
                    // nullable keys compare without a conversion. Several keys are joined with
                    // And, so every key must match.
                    Expression predicate = Expression.Equal(
                        Expression.Property(entityParameter, property.Name),
                        Expression.Constant(property.GetValue(entity, null), property.PropertyType));
                    predicates = predicates == null ? predicate : Expression.And(predicates, predicate);
                }
            }
            else
            {
                var dataServiceKeyAttribute = entityType.GetCustomAttributes(typeof(DataServiceKeyAttribute), true).OfType<DataServiceKeyAttribute>().FirstOrDefault();
                PropertyInfo singleKeyProperty;

                if (dataServiceKeyAttribute != null)
                {
                    foreach (string propertyName in dataServiceKeyAttribute.KeyNames)
                    {
                        var property = entityType.GetProperty(propertyName);
                        var predicate = Expression.Equal(
                            Expression.Property(entityParameter, propertyName),
                            Expression.Constant(property.GetValue(entity, null), property.PropertyType));
                        predicates = predicates == null ? predicate : Expression.And(predicates, predicate);
                    }
                }
                else if((singleKeyProperty = (entityType.GetProperty("Id") ?? entityType.GetProperty(new StringBuilder(entityType.Name).Append("Id").ToString()))) != null)
                {
                    var predicate = Expression.Equal(
                        Expression.Property(entityParameter, singleKeyProperty.Name),
                        Expression.Constant(singleKeyProperty.GetValue(entity, null), singleKeyProperty.PropertyType));
                    predicates = predicates == null ? predicate : Expression.And(predicates, predicate);
                }
                else
                {
                    PropertyInfo[] properties = entityType.GetProperties();
                    foreach (PropertyInfo property in
                        properties.Where(
                            property => property.GetCustomAttributes(typeof(KeyAttribute), true).Length > 0))
                    {
                        Expression predicate = Expression.Equal(
                            Expression.Property(entityParameter, property.Name),
                            Expression.Constant(property.GetValue(entity, null), property.PropertyType));
                        predicates = predicates == null ? predicate : Expression.And(predicates, predicate);
                    }
                }
            }

            // If no key property was found, predicates is still null here, and Expression.Lambda
            // rejects the null body with an exception.
            return Expression.Lambda<Func<TEntity, bool>>(predicates, entityParameter);
        }

        /// <summary>
        /// Builds the row-level access predicate for a user from a set of permission scopes. Each
        /// tuple carries the permission plus the application, scope and task-data text used by
        /// placeholders. Filters within one scope are joined with And and scopes with Or, so an
        /// entity is visible when it meets every filter of at least one scope. For example, scope A
        /// (Status Equal Open, Owner Equal [Username]) and scope B (Region Equal North) give
        /// (Status == Open And Owner == user) Or (Region == North).
        /// </summary>
        public static Expression<Func<TEntity, bool>> GenerateEntityFilterExpressions<TEntity>(this IEnumerable<Tuple<EntityPermission, string, string, string>> permissionScopes, string userName)
            where TEntity : class
        {
            if (permissionScopes == null)
            {
                throw new ArgumentNullException("permissionScopes");
            }

            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException("userName");
            }

            Expression bodyExpression = null;
            ParameterExpression entityParameter = Expression.Parameter(typeof(TEntity), "entity");

            // If no scope defines any filter, the whole permission set is unrestricted and the
            // body is the constant true.
            if (permissionScopes.Any(p => p.Item1.EntityPermissionFilters.Any()))
            {
                foreach (Tuple<EntityPermission, string, string, string> permissionScope in permissionScopes)
                {
                    // The resolver closes over the current scope, so placeholders resolve to that
                    // scope's own values. Bracketed text other than these five placeholders goes
                    // to ConvertValue as a literal.
                    Func<string, Type, Expression> valueResolver = (value, type) =>
                    {
                        switch (value)
                        {
                            case "[Application]":
                                return Expression.Constant(permissionScope.Item2);
                            case "[Scopes]":
                                return Expression.Constant(permissionScope.Item3);
                            case "[TaskData]":
                                return Expression.Constant(permissionScope.Item4);
                            case "[Username]":
                                return Expression.Constant(userName);
                            case "[NULL]":
                                // [NULL] yields a null constant typed as the compared member, so
                                // it works with Equal or NotEqual on reference or nullable
                                // members.
                                return Expression.Constant(null, type);
                            default:
                                return ConvertValue(type, value);
                        }
                    };

                    Expression predicates = GenerateCombinedEntityFilterExpression(permissionScope.Item1.EntityPermissionFilters, entityParameter, valueResolver);

                    // A scope without filters grants access to everything, so any Or-ed result
                    // would be true anyway. The body becomes constant true and the remaining
                    // scopes are skipped.
                    if (predicates == null)
                    {
                        bodyExpression = DefaultExpression;
                        break;
                    }

                    bodyExpression = bodyExpression == null ? predicates : Expression.Or(bodyExpression, predicates);
                }
            }
            else
            {
                bodyExpression = DefaultExpression;
            }

            return Expression.Lambda<Func<TEntity, bool>>(bodyExpression, entityParameter);
        }

        /// <summary>
        /// Builds a predicate that an entity meets only when it satisfies every distinct event
        /// filter, joined with And. A value written as [Column] refers to the entity's prior state
        /// and is read from originalValues when that record is supplied. With an empty filter list
        /// the body stays null and Expression.Lambda throws.
        /// </summary>
        public static Expression<Func<TEntity, bool>> GenerateCombinedEntityEventFilterExpression<TEntity>(this IEnumerable<EntityEventFilter> entityFilters, DbDataRecord originalValues)
        {
            if (entityFilters == null)
            {
                throw new ArgumentNullException("entityFilters");
            }

            Expression bodyExpression = null;
            ParameterExpression entityParameter = Expression.Parameter(typeof(TEntity), "entity");

            foreach (EntityEventFilter filter in entityFilters.Distinct(eventFilterComparer))
            {
                IEnumerable<string> properties = filter.PropertyName.Split('.');
                Func<Type, Expression> valueResolver = type =>
                {
                    if (filter.Value == "[NULL]")
                    {
                        return Expression.Constant(null, type);
                    }

                    // The column is read now, while the expression is built, and embedded as a
                    // constant. For example, value [Status] with an original Status of 2 compares
                    // against 2, and a DBNull column becomes a typed null through the Condition.
                    if (originalValues != null && filter.Value.StartsWith("[", StringComparison.OrdinalIgnoreCase) && filter.Value.EndsWith("]", StringComparison.OrdinalIgnoreCase))
                    {
                        string columnName = filter.Value.Substring(1, filter.Value.Length - 2);
                        Expression columnValue = Expression.Constant(originalValues[columnName]);
                        return Expression.Condition(Expression.TypeIs(columnValue, typeof(DBNull)), Expression.Constant(null, type), Expression.Convert(columnValue, type));
                    }

                    // Without originalValues, a bracketed value is not treated as a column name
                    // and is converted as literal text.
                    return ConvertValue(type, filter.Value);
                };

                Expression filterExpression = GenerateFilterExpression(entityParameter, properties.GetEnumerator(), filter.Expression, valueResolver);
                bodyExpression = bodyExpression == null ? filterExpression : Expression.And(bodyExpression, filterExpression);
            }

            return Expression.Lambda<Func<TEntity, bool>>(bodyExpression, entityParameter);
        }

        /// <summary>
        /// Turns filter text into a constant of the requested type using that type's TypeConverter
        /// with the invariant culture. Nullable&lt;T&gt; is unwrapped to find the converter, but
        /// the constant keeps the nullable type so it matches the member. For example, int? with
        /// "42" goes through the Int32 converter and gives a constant 42 of type int?. A type whose
        /// converter cannot read strings raises InvalidOperationException.
        /// </summary>
        private static Expression ConvertValue(Type type, string value)
        {
            bool isNullable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
            var innerType = type;

            if (isNullable)
            {
                innerType = type.GetGenericArguments().First();
            }

            TypeConverter converter = TypeDescriptor.GetConverter(innerType);
            if (!converter.CanConvertFrom(typeof(string)))
            {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture, RuntimeStrings.InvalidExpressionValue, value, type.Name));
            }

            return Expression.Constant(converter.ConvertFrom(null, CultureInfo.InvariantCulture, value), type);
        }

        /// <summary>
        /// Joins a scope's distinct filters with And, and each filter resolves its own value
        /// through the scope's resolver. It returns null rather than a constant when there are no
        /// filters, and the caller reads null as an unrestricted scope.
        /// </summary>
        private static Expression GenerateCombinedEntityFilterExpression(
            IEnumerable<EntityPermissionFilter> entityFilters,
            ParameterExpression entityParameter,
            Func<string, Type, Expression> valueResolver)
        {
            Expression bodyExpression = null;

            foreach (EntityPermissionFilter filter in entityFilters.Distinct(permissionFilterComparer))
            {
                IEnumerable<string> properties = filter.PropertyName.Split('.');
                Expression filterExpression = GenerateFilterExpression(entityParameter, properties.GetEnumerator(), filter.Expression, type => valueResolver.Invoke(filter.Value, type));
                bodyExpression = bodyExpression == null ? filterExpression : Expression.And(bodyExpression, filterExpression);
            }

            return bodyExpression;
        }

        /// <summary>
        /// Consumes one segment of the dotted path per call from the shared enumerator, so each
        /// recursive call continues where the previous one stopped. When the path is used up,
        /// instance is the leaf member, and the resolver is asked for a value of that member's
        /// type. For example, Customer.Orders.Total, with Orders a List&lt;Order&gt;, becomes
        /// entity.Customer.Orders.FirstOrDefault(Order =&gt; Order.Total &gt; value) != null.
        /// </summary>
        private static Expression GenerateFilterExpression(Expression instance, IEnumerator<string> properties, string filterExpression, Func<Type, Expression> valueExpressionResolver)
        {
            if (properties.MoveNext())
            {
                var property = instance.Type.GetProperty(properties.Current);
                if (property == null)
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture, RuntimeStrings.InvalidExpressionProperty, properties.Current, instance.Type.Name));
                }
                if (property.PropertyType.IsGenericType && typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    //  Support properties that are generic lists by testing whether any element matches.
                    var type = property.PropertyType.GetGenericArguments().First();
                    var parameter = Expression.Parameter(type, type.Name);
                    var delegateType = typeof(Func<,>).MakeGenericType(type, typeof(bool));
                    // The same enumerator is passed in, so the rest of the path applies to the
                    // element parameter rather than to the collection.
                    var predicate = Expression.Lambda(delegateType, GenerateFilterExpression(parameter, properties, filterExpression, valueExpressionResolver), parameter);
                    // FirstOrDefault(...) != null serves as the any-match test, so the element
                    // type must allow comparison with null.
                    return Expression.NotEqual(
                        Expression.Call(typeof(Enumerable), "FirstOrDefault", new[] { type }, Expression.Property(instance, property.Name), predicate),
                        Expression.Constant(null));
                }

                return GenerateFilterExpression(Expression.Property(instance, property.Name), properties, filterExpression, valueExpressionResolver);
            }

            var valueExpression = valueExpressionResolver.Invoke(instance.Type);
            // In expects the filter value to be a bracketed list and the leaf to be a string. The
            // leaf is wrapped as [leaf] and searched for in the value, so [Open][Closed] matches
            // Open but not Ope.
            if (filterExpression == "In")
            {
                var searchExpression = Expression.Call(stringConcatMethodInfo, Expression.Constant("["), Expression.Call(stringConcatMethodInfo, instance, Expression.Constant("]")));
                return Expression.Call(valueExpression, stringContainsMethodInfo, searchExpression);
            }
            else
            {
                // Any other operator is the name of an ExpressionType member, such as Equal or
                // GreaterThan. Enum.Parse is case-sensitive here and throws for unknown names, and
                // MakeBinary throws if the operand types do not support the operator.
                var instanceBinaryExpression = (ExpressionType) Enum.Parse(typeof (ExpressionType), filterExpression);
                return Expression.MakeBinary(instanceBinaryExpression, instance, valueExpression);
            }
        }

        /// <summary>
        /// Treats permission filters as duplicates when property path, operator and value text are
        /// all equal. The hash is built from the same three parts, so equal filters hash alike.
        /// Null filters are rejected with ArgumentNullException.
        /// </summary>
        private class PermissionFilterComparer : IEqualityComparer<EntityPermissionFilter>
        {
            public int GetHashCode(EntityPermissionFilter filter)
            {
                if (filter == null)
                {
                    throw new ArgumentNullException("filter");
                }

                return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", filter.PropertyName, filter.Expression, filter.Value).GetHashCode();
            }

            public bool Equals(EntityPermissionFilter left, EntityPermissionFilter right)
            {
                if (left == null)
                {
                    throw new ArgumentNullException("left");
                }

                if (right == null)
                {
                    throw new ArgumentNullException("right");
                }

                return left.PropertyName == right.PropertyName && left.Expression == right.Expression && left.Value == right.Value;
            }
        }

        /// <summary>
        /// Applies the same duplicate rule as PermissionFilterComparer to event filters.
        /// </summary>
        private class EventFilterComparer : IEqualityComparer<EntityEventFilter>
        {
            public int GetHashCode(EntityEventFilter filter)
            {
                if (filter == null)
                {
                    throw new ArgumentNullException("filter");
                }

                return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", filter.PropertyName, filter.Expression, filter.Value).GetHashCode();
            }

            public bool Equals(EntityEventFilter left, EntityEventFilter right)
            {
                if (left == null)
                {
                    throw new ArgumentNullException("left");
                }

                if (right == null)
                {
                    throw new ArgumentNullException("right");
                }

                return left.PropertyName == right.PropertyName && left.Expression == right.Expression && left.Value == right.Value;
            }
        }
    }
}
